/*
 * Keeps an ordered collection of Sequence objects, saves and loads it through an IFormatter, and
 * reports changes to subscribers. The insert and remove completion overrides give each inserted
 * Sequence a back-reference to this list, raise ListChanged with the affected index and set
 * MemberModified. The typed Add, Insert, Remove and Clear methods also set that flag. DeSerialize
 * rebuilds the items and then clears MemberModified, so a freshly loaded list reads as unchanged.
 */
using System;
using System.IO;
using System.Collections.Generic;


using System.Runtime.Serialization;
using System.Runtime.CompilerServices;



using DevExpress.Data;





namespace ProTitration
{
    [Serializable]

    public class SequenceList : CC_CollectionBase, IXtraListNotify
    {
        public SequenceList( object parent )
            : base( parent )
        {
        }


        #region Data Storage
        /// <summary>
        /// Writes the base state, then the item count, then each Sequence in index order.
        /// DeSerialize reads the values in this same order, so the two methods must change
        /// together.
        /// </summary>
        public void Serialize( Stream stream, IFormatter formatter )
        {
            base.Serialize( stream, formatter );
            formatter.Serialize( stream, this.Count );
            for ( int i = 0; i < this.Count; i++ )
            {
                this[i].Serialize( stream, formatter );
            }
        }


        /// <summary>
        /// Expects the layout Serialize writes: the base state, an int count, then that many
        /// Sequence records. The list is cleared first, so afterwards it holds only the loaded
        /// items. The method always returns true.
        /// </summary>
        public bool DeSerialize( Stream stream, IFormatter formatter )
        {
            base.DeSerialize( stream, formatter );
            this.Clear();
            int count = ( int )formatter.Deserialize( stream );
            for ( int i = 0; i < count; i++ )
            {
                // The list was just cleared, so Add appends at index i and this[i] is the new
                // Sequence, which then reads its own data from the stream.
                this.Add( new Sequence( this ) );
                this[i].DeSerialize( stream, formatter );
            }

            // Clear and Add set the flag while loading, and resetting it here leaves the loaded
            // list marked as unmodified.
            this.MemberModified = false;


            return true;
        }

        #endregion

        protected override void OnInsertComplete( int index, Object value )
        {
            base.OnInsertComplete( index, value );

            // Items that are not a Sequence are still reported to subscribers but get no owner
            // link.
            Sequence sequence = value as Sequence;
            if ( sequence != null )
            {
                sequence.OwnerList = this;
            }

            this.OnRecordChanged( new System.ComponentModel.ListChangedEventArgs( System.ComponentModel.ListChangedType.ItemAdded, index ) );

            this.MemberModified = true;
        }
        protected override void OnRemoveComplete( int index, Object value )
        {
            base.OnRemoveComplete( index, value );

            this.OnRecordChanged( new System.ComponentModel.ListChangedEventArgs( System.ComponentModel.ListChangedType.ItemDeleted, index ) );

            this.MemberModified = true;
        }
        /// <summary>
        /// Backing delegate for the ListChanged event; it is null until a handler subscribes.
        /// </summary>
        System.ComponentModel.ListChangedEventHandler OnListChanged;
        protected internal void OnRecordChanged( System.ComponentModel.ListChangedEventArgs e )
        {

            // With no subscribers nothing is raised.
            if ( this.OnListChanged != null )
            {
                this.OnListChanged( this, e );
            }

        }


        public int Add( Sequence sequence )
        {
            this.MemberModified = true;
            // Returns the index at which the sequence was added.
            return ( List.Add( sequence ) );
        }


        public bool Contains( Sequence sequence )
        {
            return List.Contains( sequence );
        }

        public void Remove( Sequence sequence )
        {
            List.Remove( sequence );
            this.MemberModified = true;
        }

        public void Clear()
        {
            List.Clear();
            this.MemberModified = true;
        }
        public void Insert( int index, Sequence sequence )
        {
            List.Insert( index, sequence );
            this.MemberModified = true;
        }
        public int IndexOf( object value )
        {
            return List.IndexOf( value );

        }

        public Sequence this[int index]
        {
            get
            {
                return ( Sequence )List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Returns the item after the given one, or null when that item is last or not in the list
        /// (IndexOf gives -1).
        /// </summary>
        public Sequence NextSequence( Sequence sequence )
        {
            int indexOf = this.IndexOf( sequence );

            if ( ( indexOf >= 0 ) && ( indexOf + 1 < this.Count ) )
            {
                return this[indexOf + 1];
            }
            else
            {
                return null;
            }

        }

        public Sequence PreviousSequence( Sequence sequence )
        {
            int indexOf = this.IndexOf( sequence );

            // A sequence at index 0 gives -1, and a missing one (index -1) gives -2, so both
            // return null.
            if ( indexOf - 1 >= 0 )
            {
                return this[indexOf - 1];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adding and removing handlers is synchronized on the instance, so concurrent
        /// subscriptions cannot lose a handler.
        /// </summary>
        public event System.ComponentModel.ListChangedEventHandler ListChanged
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                this.OnListChanged += value;
            }

            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                this.OnListChanged -= value;
            }
        }


    }

}
