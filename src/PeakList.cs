/*
 * Holds an ordered list of Peak objects that reports each insert, removal and item change to a
 * grid through the ListChanged event, and writes and reads itself through a formatter. Peaks added
 * through List gain this list as their OwnerList in OnInsertComplete, so a peak's own change
 * reports come back here as ItemChanged events; InnerList additions skip that step. Remove, Clear
 * and Insert also set MemberModified and pass it upward through Do_InvokeParentMember. The
 * remaining members look peaks up by index or name, find neighbouring peaks, and share area and
 * height percentages among filtered peaks.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.Drawing.Drawing2D;

using DevExpress.Data;
using System.Runtime.CompilerServices;

namespace ProTitration
{
    [Serializable]
    public class PeakList : CC_CollectionBase, IXtraListNotify
    {
        /// <summary>
        /// Generic through Averaged_All take 0 to 7, and Averaged_GPC follows Generic_GPC as 21,
        /// while the other explicit values leave gaps. The value chosen is passed to
        /// DisplayedPeakColumnList and is written last by Serialize.
        /// </summary>
        public enum enum_Usage
        {
            Generic,
            Generic_Validation,
            Generic_Averaged,
            Averaged_Statistics,

            Generic_All,
            Averaged_Validation,
            Averaged_Validation_Statistics,
            Averaged_All,

            Generic_GPC = 20,
            Averaged_GPC,
            RetrievePeakList_peakList_Filtered = 30,
            Generic_Averaged_Summary = 40,
            CTCSampleList = 50
        }

        private PeakList ownerList = null;
        /// <summary>
        /// Set from outside this file; when non-null, OnRecordChanged() reports this list as a
        /// changed item of that owner.
        /// </summary>
        internal PeakList OwnerList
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

        /// <summary>
        /// Position of this list within its parent, which must be a PeakList or the cast throws; -1
        /// when the parent does not hold it.
        /// </summary>
        public int IndexInList
        {
            get
            {
                return ((PeakList)parent).IndexOf(this);
            }
        }

        /// <summary>
        /// Same position counted from one, so the first entry gives 1 and an absent one gives 0.
        /// </summary>
        public int IndexInList_1_Based
        {
            get
            {
                return ((PeakList)parent).IndexOf(this) + 1;
            }
        }

        /// <summary>
        /// Raises ItemChanged on the owner at this list's current index; without an owner nothing
        /// is sent.
        /// </summary>
        public void OnRecordChanged()
        {
            if (OwnerList != null)
                OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
        }


        public SampleRunForm sampleRunForm = null;
        public Mutex tobeExclusivelyUsed = new Mutex();

        #region Fields

        public int prevIndex_IntervalStorrings = -1;
        public enum_Usage usage = enum_Usage.Generic;
        public DisplayedPeakColumnList displayedPeakColumnList = null;
        #endregion

        #region Instantiation

        /// <summary>
        /// Leaves usage at Generic and displayedPeakColumnList null; the other constructor is the
        /// one that builds the column list.
        /// </summary>
        public PeakList ( object parent ) : base ( parent )
        {
        }


        public PeakList ( object parent, enum_Usage usage ) : base ( parent )
        {
            this.parent = parent;
            this.usage = usage;

            // Built after usage is stored, because the column list receives the same usage value.
            this.displayedPeakColumnList = new DisplayedPeakColumnList ( this, usage, true );
        }


		#endregion Instantiation

		#region Custom storing

        /// <summary>
        /// Writes in a fixed order: base data, the peak count, each peak, then usage. DeSerialize
        /// reads back in exactly this order, so any change here must be mirrored there.
        /// </summary>
        public void Serialize ( Stream stream, IFormatter formatter )
        {
            DetectorData prevDetectorData = ( DetectorData ) Get_ParentObject ( nameof (DetectorData) );

            base.Serialize( stream, formatter );

            formatter.Serialize(stream, Count);
            for (int i = 0; i < Count; ++i)
            {
                this[i].Serialize(stream, formatter);
            }

            formatter.Serialize ( stream, usage );
        }// end of void Serialize ( Stream stream, IFormatter formatter )
		
        public bool DeSerialize ( Stream stream, IFormatter formatter )
        {
            DetectorData prevDetectorData = ( DetectorData ) Get_ParentObject ( nameof (DetectorData) );
            base.DeSerialize( stream, formatter );
                            
            // Empties any existing peaks so index i below names the peak just added; this Clear
            // also sets MemberModified and passes it to the parent.
            Clear();
            int count = (int)formatter.Deserialize( stream );
            for ( int i = 0 ; i < count ; ++i )
            {
                // Added through List so OnInsertComplete sets the peak's OwnerList before the peak
                // reads its own data.
                Add( new Peak ( this ) );
                this [ i ].DeSerialize( stream, formatter );
            }
            
            // Usage is read last because Serialize writes it after the peaks.
            usage = ( PeakList.enum_Usage ) formatter.Deserialize ( stream );
              
            return true;
        }// end of bool DeSerialize ( Stream stream, IFormatter formatter )

		#endregion Custom storing
		
		#region Transmission of PeakListList events

		/// <summary>
		/// Runs after each List-based insert: the base hook first, then ownership so later peak
		/// changes reach this list, then ItemAdded with the insert index.
		/// </summary>
		protected override void OnInsertComplete ( int index, object value )
        {
            base.OnInsertComplete(index, value);
            Peak peak = value as Peak;
            if (peak != null)
            {
                peak.OwnerList = this;
            }
           	OnRecordChanged( new ListChangedEventArgs(ListChangedType.ItemAdded, index ) );
        }

        /// <summary>
        /// Sends ItemDeleted with the index the peak held before removal.
        /// </summary>
        protected override void OnRemoveComplete ( int index, object value )
        {
            
			base.OnRemoveComplete (index, value);
			OnRecordChanged( new ListChangedEventArgs(ListChangedType.ItemDeleted, index ) );
        }

		// Notifies the grid about record changes:
		private ListChangedEventHandler onListChanged;

		/// <summary>
		/// Delivers the event to every subscriber of ListChanged; with no subscriber nothing
		/// happens.
		/// </summary>
		protected internal void OnRecordChanged( ListChangedEventArgs e ) 
		{
			if (onListChanged != null)
				onListChanged(this, e);
		}


		#endregion Transmission of PeakListList events

		#region Public

		#region Public Manipulation

        /// <summary>
        /// Returns the new index; goes through List so the insert hooks set ownership and raise
        /// ItemAdded, but unlike Remove and Insert it leaves MemberModified as it was.
        /// </summary>
        public int Add ( Peak peak )
        {
            return List.Add( peak );
        }
        
        /// <summary>
        /// Stores the peak without the insert hooks, so its OwnerList is not changed and no
        /// ItemAdded event is raised.
        /// </summary>
        public int Add_Internal ( Peak peak )
        {
			return InnerList.Add( peak );
        }

        /// <summary>
        /// Returns the new index, or -1 when the peak is already present, so a drag never stores
        /// the same peak twice.
        /// </summary>
        public int Add_MoveBaseLine ( Peak peak )
        {
            int retValue = -1;
            if ( ! Contains ( peak ) == true )
            {
				// A drag's working list only holds the peak: through List.Add it would become the peak's OwnerList,
				// and the peak's later changes would no longer reach its detector's list (and the peak grid).
				retValue = InnerList.Add( peak );
            }
          	return retValue;
        }

        public bool Contains ( Peak peak )
        {
            return List.Contains( peak );
        }

		/// <summary>
		/// True on the first peak whose name field equals the given text, using case-sensitive
		/// ordinal string equality.
		/// </summary>
		public bool Contains ( String name )
		{
			for(int i = 0 ; i < Count ; ++i)
				if (this[i].name == name)
					return true;
            return false;
		}

		/// <summary>
		/// After removal the modified flag is set and then passed as the single argument of a
		/// SetProperty call for the member named MemberModified_InIndependentFiles through
		/// Do_InvokeParentMember. Clear and Insert repeat the same steps.
		/// </summary>
		public void Remove ( Peak peak )
        {
            List.Remove( peak );
            MemberModified = true;
            string MemberModified_InIndependentFiles               = "MemberModified_InIndependentFiles";
            BindingFlags Invocation_BindingFlags                   = BindingFlags.SetProperty;
            object[] Invocation_ParametersArray                    = new object[1];
            Invocation_ParametersArray[0]                          = MemberModified;

            Do_InvokeParentMember(MemberModified_InIndependentFiles, Invocation_BindingFlags, null, Invocation_ParametersArray);
        }// end of void Remove(Peak peak)

        /// <summary>
        /// Removes every peak through List, then marks and reports the modification as Remove does.
        /// </summary>
        public void Clear ()
        {
            List.Clear();
           	MemberModified = true;
            string MemberModified_InIndependentFiles               = "MemberModified_InIndependentFiles";
            BindingFlags Invocation_BindingFlags                   = BindingFlags.SetProperty;
            object[] Invocation_ParametersArray                    = new object[1];
            Invocation_ParametersArray[0]                          = MemberModified;

            Do_InvokeParentMember(MemberModified_InIndependentFiles, Invocation_BindingFlags, null, Invocation_ParametersArray);
       }// end of void Clear()

        /// <summary>
        /// Index may range from 0 to Count, where Count appends; the insert hooks set ownership and
        /// raise ItemAdded.
        /// </summary>
        public void Insert ( int index, Peak peak )
        {
            List.Insert( index, peak );
            MemberModified = true;
            string MemberModified_InIndependentFiles               = "MemberModified_InIndependentFiles";
            BindingFlags Invocation_BindingFlags                   = BindingFlags.SetProperty;
            object[] Invocation_ParametersArray                    = new object[1];
            Invocation_ParametersArray[0]                          = MemberModified;

            Do_InvokeParentMember(MemberModified_InIndependentFiles, Invocation_BindingFlags, null, Invocation_ParametersArray);
		}// end of void Insert(int index, Peak peak)
		
		public int IndexOf ( object value ) {
			return List.IndexOf( value );
		}

		#endregion Public Manipulation

		#region Public Properties

        /// <summary>
        /// Throws for an index outside 0 to Count-1; the setter replaces the element through List.
        /// </summary>
        public Peak this[ int index ]
        {
            get
            {
                return (Peak)List[ index ];
            }
            set { List[index] = value; }
        }
        
        /// <summary>
        /// Getter returns the first peak with that name, or null; setter replaces only that first
        /// match and adds nothing when the name is absent.
        /// </summary>
        public Peak this [ String name ] {
		
			get {
				for(int i = 0 ; i < Count ; ++i)
					if (this[i].name == name)
						return (Peak) List[i];
                return null;
			}
			set {
				for(int i = 0 ; i < Count ; ++i)
					if (this[i].name == name)
					{
					    List[i] = value;
					    break;
					}
			}
		
		}// end of Peak this [ String name ]
        #endregion Public Properties

        /// <summary>
        /// Compares against the Name property, whereas Contains and the name indexer compare the
        /// name field; returns the first match or null.
        /// </summary>
        public Peak GetPeak ( string newName )
        {
            for ( int i = 0 ; i < Count ; ++i ) 
				if ( this [ i ].Name == newName )
					return this [ i ];
            return null;
        }

        /// <summary>
        /// Synchronized accessors lock the instance while subscribers are added or removed;
        /// OnRecordChanged raises the stored delegate.
        /// </summary>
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

        #endregion Public

        #region Public

        public void ClearGraphicsPaths()
        {            
            for (int idxPeak = 0; idxPeak < Count; ++idxPeak)
            {
                Peak peak = this[idxPeak];
                peak.ClearGraphicsPaths();
            }
        }

        /// <summary>
        /// Only peaks whose function is Filtered take part, and the others keep their old
        /// percentages. Example: filtered areas 30 and 10 give a sum of 40, so PercentArea becomes
        /// 75 and 25. A zero sum yields NaN or infinity under float division rather than an
        /// exception.
        /// </summary>
        public void CalcPercentAreaAndPercentHeightOfFilteredPeaks()
        {
            float area_Sum = 0, height_Sum = 0;
            for (int idxPeak = 0; idxPeak < Count; ++idxPeak) // First add all area and height percents of all the filtered peaks individually
            {
                Peak peak = this[idxPeak];
                if ( peak.function == Peak.enum_SupportedFunctions.Filtered )
                {
                    area_Sum += peak.Area;
                    height_Sum += peak.Height;
                }
            }
            for (int idxPeak = 0; idxPeak < Count; ++idxPeak) // Now calc the percentage share of each peak
            {
                Peak peak = this[idxPeak];
                if ( peak.function == Peak.enum_SupportedFunctions.Filtered )
                {
                    peak.PercentArea = peak.Area / area_Sum * 100f;
                    peak.PercentHeight = peak.Height / height_Sum * 100f;
                }
            }
        }
        /// <summary>
        /// Returns the peak after the given one, or null when it is last or not in the list; with
        /// three peaks, index 2 gives 3, which is not below Count, so the result is null.
        /// </summary>
        public Peak NextPeak(Peak peak)
        {
            int index = IndexOf(peak);
            if (index >= 0 && index + 1 < this.Count)
                return this[index + 1];
            else
                return null;
        }

        /// <summary>
        /// An absent peak gives IndexOf -1 and so prevIndex -2, and the first peak gives -1; both
        /// return null.
        /// </summary>
        public Peak PreviousPeak(Peak peak)
        {
            int
                prevIndex = IndexOf(peak) - 1;
            if (prevIndex >= 0)
                return this[prevIndex];
            else
                return null;
        }

#endregion Public

        #region Public Retrieve

        /// <summary>
        /// Walks backwards from the peak, skipping any not marked Filtered, and returns the nearest
        /// Filtered one; null when none precedes it or when the peak is absent, since a start of -2
        /// skips the loop.
        /// </summary>
        public Peak PreviousPeak_Filtered(Peak peak)
        {
            int
                idxPeak = IndexOf(peak);
            for (int prevIdxPeak = idxPeak - 1; prevIdxPeak >= 0; prevIdxPeak--)
                if (this[prevIdxPeak].function == Peak.enum_SupportedFunctions.Filtered)
                    return this[prevIdxPeak];
            return null;
        }

        #endregion Public Retrieve

    }// end of class PeakList
}// end of namespace
