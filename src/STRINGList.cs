/*
 * Keeps an ordered list of named STRING items for a grid, raising ListChanged on each add,
 * removal, clear or rename, and storing itself through a formatter. Adding through List makes the
 * list the item's OwnerList, which lets a STRING's Name setter report ItemChanged back at its own
 * index. Every mutating method sets MemberModified, and DeSerialize clears it after a load. STRING
 * also offers a static length count that adds one per non-spacing mark.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using DevExpress.Data;
using System.Runtime.CompilerServices;

namespace ProTitration
{
	public class STRINGList : CC_CollectionBase, IXtraListNotify
	{
		// Notifies the grid about record changes:
		private ListChangedEventHandler onListChanged;

		public STRINGList(object parent) : base(parent)
		{
		}

		/// <summary>
		/// Writes base data, then the count, then each item; DeSerialize reads them back in the
		/// same order.
		/// </summary>
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);
			formatter.Serialize(stream, Count); 
			for (int i = 0; i < Count; ++i)
			{
				this[i].Serialize(stream, formatter);
			}
		}
		
		/// <summary>
		/// Items are appended without clearing first, and each is read through this[i], so the list
		/// must start empty for i to name the item just added.
		/// </summary>
		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream, formatter);
			int count = (int)formatter.Deserialize(stream);
			for (int i = 0; i < count; ++i)
			{
				// Added before reading so the insert hook sets OwnerList; the empty STRING then
				// loads its own data.
				this.Add(new STRING(this));
				this[i].DeSerialize(stream, formatter);
			}
			// Reset because each Add above set the flag, and a freshly loaded list counts as
			// unchanged.
			MemberModified = false;
			return true;
		}

		/// <summary>
		/// Base hook first, then ownership, then ItemAdded at the insert index.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			STRING sTRING = value as STRING;
			if(sTRING != null)
			{
				sTRING.OwnerList = this;				
			}
			this.OnRecordChanged( new ListChangedEventArgs(ListChangedType.ItemAdded, index ) );
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete (index, value);
			this.OnRecordChanged( new ListChangedEventArgs(ListChangedType.ItemDeleted, index ) );
		}

		/// <summary>
		/// Reset with index -1 tells the grid to reload the whole list.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete ();
			this.OnRecordChanged( new ListChangedEventArgs(ListChangedType.Reset, -1 ) );
		}

		protected internal void OnRecordChanged( ListChangedEventArgs e ) 
			{
			if (onListChanged != null)
				onListChanged(this, e);
		}

        public int Add(STRING sTRING)
        {
            int retValue = List.Add(sTRING);
            MemberModified = true;
            return retValue;
        }
        
        /// <summary>
        /// Name is set before insertion, while OwnerList is still null, so only the ItemAdded from
        /// the insert hook reaches the grid.
        /// </summary>
        public int Add(string name)
        {
            STRING newSTRING = new STRING(this);
            newSTRING.Name = name;
            int retValue = List.Add(newSTRING);
            MemberModified = true;
            return retValue;
        }

        public bool Contains(STRING sTRING)
        {
            return List.Contains(sTRING);
        }

        public bool Contains(string name)
        {
            for (int i = 0; i < Count; ++i)
                if (this[i].name == name)
                    return true;
            return false;
        }

        public void Remove(STRING sTRING)
        {
            List.Remove(sTRING);
            MemberModified = true;
        }

        /// <summary>
        /// Removes only the first item whose name matches; no match leaves both the list and
        /// MemberModified unchanged.
        /// </summary>
        public void Remove(string name)
        {
            for (int i = 0; i < Count; ++i)
                if (this[i].name == name)
                {
                    List.Remove(this[i]);
                    MemberModified = true;
                    break;
                }
        }

        public void Clear()
        {
            List.Clear();
            MemberModified = true;
        }

        public void Insert(int index, STRING sTRING)
        {
            List.Insert(index, sTRING);
            MemberModified = true;
        }

        public int IndexOf(object value) {
            return List.IndexOf(value);
        }

        public STRING this[int index]
        {
            get
            {
                return (STRING)List[index];
            }
            set { List[index] = value; }
        }

        /// <summary>
        /// Getter returns the first match or null; setter replaces only the first match and does
        /// nothing when the name is absent.
        /// </summary>
        public STRING this[string name]
        {

            get
            {
                for (int i = 0; i < Count; ++i)
                    if (this[i].name == name)
                        return (STRING)List[i];
                return null;
            }
            set
            {
                for (int i = 0; i < Count; ++i)
                    if (this[i].name == name)
                    {
                        List[i] = value;
                        break;
                    }
            }
        }
        
        public event ListChangedEventHandler ListChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onListChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onListChanged -= value;
            }
        }
    }
 
    [Serializable]
	public class STRING : MBRObj
	{
        internal STRINGList OwnerList
        {
            get
            {
                return ownerList;
            }
            set
            {
                ownerList = value;
            }
        }

        private STRINGList ownerList = null;

		public STRING(object parent ): base( parent )
		{
		}

        /// <summary>
        /// Counts each char once and each NonSpacingMark char a second time; for 'e' followed by a
        /// combining acute accent the result is 2 + 1 = 3. A null argument throws on Length.
        /// </summary>
        public static int GetLength_UnicodeCategory(string drawedString)
        {
            int retValue = 0;
            for (int i = 0; i < drawedString.Length; ++i)
            {
                UnicodeCategory uc = Char.GetUnicodeCategory(drawedString, i);
                if (uc == UnicodeCategory.NonSpacingMark)
                    ++retValue;
            }
            retValue = drawedString.Length + retValue;
            return retValue;
        }

        /// <summary>
        /// Only items held by a list report; the index is looked up at call time.
        /// </summary>
        public void OnRecordChanged()
        {
            if (OwnerList != null)
                OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
        }

        public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);
		}
		
		/// <summary>
		/// Clears MemberModified after loading so restored data counts as unchanged.
		/// </summary>
		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream, formatter);
			MemberModified = false;
			return true;
		}

		public String Name
		{
			get
			{
				return name;
			}
			set
			{
                // An equal value returns early, so no event is raised and the flag stays as it
                // was; otherwise the field is updated before the owner is notified, so the grid
                // reads the new name.
                if (Name == value)
					return;
				name = value; 
                OnRecordChanged();
                MemberModified = true;
			}
		}

	}
}
