/*
 * Keeps an ordered sequence of time/response samples and reports changes to them through a
 * ListChanged event. Inserting a point links the point back to its list, so a later Response edit
 * on that point raises an ItemChanged event with the point's current index. Inserts raise
 * ItemAdded and removals raise ItemDeleted. Serialization writes the count and then each point's
 * time and response, and deserialization clears the list and reads them back in that same order.
 * The list also scans for its response range and for the index whose time or response is nearest a
 * given value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using System.Threading;// Threading
using DevExpress.Data;

namespace ProTitration
{
    public class DetectorPointList : CC_CollectionBase, IXtraListNotify
    {
        public DetectorPointList(object parent)
            : base(parent)
        { }

        /// <summary>
        /// The count is written first so that DeSerialize knows how many time/response pairs
        /// follow. Each pair is then written by its own point.
        /// </summary>
        public void Serialize(System.IO.Stream stream, IFormatter formatter)
        {
            formatter.Serialize(stream, this.Count);
            for (int i = 0; i < this.Count; ++i)
            {
                this[i].Serialize(stream, formatter);
            }
        }

        public void DeSerialize(System.IO.Stream stream, IFormatter formatter)
        {
            // Reads the count that Serialize wrote. The list is cleared before the points are
            // rebuilt, so old entries are never mixed with the loaded ones.
            int count = (int)formatter.Deserialize(stream);
            this.Clear();
            for (int i = 0; i < count; ++i)
            {
                // The point is added before its values are read, so this[i] is the new point and
                // the insert hook has already set its owner.
                this.Add(new DetectorPoint(this));
                this[i].DeSerialize(stream, formatter);
            }
        }

        /// <summary>
        /// This runs after inserts made through List, including the Add and Insert methods here.
        /// The owner link set here is what lets the point report its own later changes.
        /// </summary>
        protected override void OnInsertComplete(int index, Object value)
        {
            base.OnInsertComplete(index, value);
            DetectorPoint detectorPoint = value as DetectorPoint;
            if (detectorPoint != null)
                detectorPoint.OwnerList = this;
            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
        }
        protected override void OnRemoveComplete(int index, Object value)
        {
            base.OnRemoveComplete(index, value);
            // The event carries the index the point had before it was removed.
            OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        /// <summary>
        /// The insert hook, the remove hook and DetectorPoint.OnRecordChanged all raise their
        /// events here. Nothing is raised when no handler is attached.
        /// </summary>
        protected internal void OnRecordChanged(ListChangedEventArgs e)
        {
            if (ListChanged != null)
                ListChanged(this, e);
        }

        public int Add(DetectorPoint detectorPoint)
        {
            return base.List.Add(detectorPoint);
        }

        public ArrayList InnerList_Ext
        {
            get
            {
                return InnerList;
            }
        }

        public bool Contains(DetectorPoint detectorPoint)
        {
            return (base.List.Contains(detectorPoint));
        }

        public void Remove(DetectorPoint detectorPoint)
        {
             base.List.Remove(detectorPoint);
        }

        public new void Clear()
        {
            base.List.Clear();
        }

        public void Insert(int index, DetectorPoint detectorPoint)
        {
            base.List.Insert(index, detectorPoint);
        }

        public int IndexOf(Object value)
        {
            return (base.List.IndexOf(value));
        }
        public DetectorPoint this[int index]
        {
            get
            {
                // The getter casts the element, so an element that is not a DetectorPoint throws
                // InvalidCastException.
                return (DetectorPoint)base.List[index];
            }
            set
            {
                base.List[index] = value;
            }
        }
        public float GetMinimumTime()
        {
            if (this.Count == 0)
                return 0;
            DetectorDataList detectorDataList = (DetectorDataList)this.Get_ParentObject("DetectorDataList");
            return 0;
        }
        public float GetMaximumTime()
        {
            if (this.Count == 0)
                return 0;
            DetectorDataList detectorDataList = (DetectorDataList)this.Get_ParentObject("DetectorDataList");
            // This returns the last point's time, which is the largest time only when the points
            // are stored in ascending time order. An empty list gives 0.
            return this[Count - 1].Time;
        }
        public float GetMaximumResponse()
        {
            // Because the scan starts from -99999, an empty list returns -99999, and so does a
            // list whose responses all lie below that value.
            float returnValue = -99999;
            for (int i = 0; i < this.Count; ++i)
            {
                if (this[i].Response > returnValue)
                    returnValue = this[i].Response;
            }
            return returnValue;
        }

        public float GetMinimumResponse()
        {
            // Because the scan starts from 99999, an empty list returns 99999.
            float returnValue = 99999;
            for (int i = 0; i < this.Count; ++i)
            {
                if (this[i].Response < returnValue)
                    returnValue = this[i].Response;
            }
            return returnValue;
        }

        /// <summary>
        /// Scans the inclusive range from begin to end for the response nearest the reference. Only
        /// a strictly smaller distance replaces the current best, so ties keep the earliest index.
        /// If end is below begin, the result is -1. Example: responses 1, 4, 6 over 0..2 with
        /// reference 5 give distances 4, 1, 1, so index 1 is returned.
        /// </summary>
        public int GetNerestIndexInMatrix_Response(int indexInMatrix_Begin, int indexInMatrix_End, float response_Referenced)
        {
            float deltaReturnReponse = -1;
            int returnIndex = -1;
            float deltaResponse = -1;
            for (int i = indexInMatrix_Begin; i <= indexInMatrix_End; ++i)
            {
                deltaResponse = Math.Abs(response_Referenced - this[i].Response);
                if (returnIndex == -1)
                {
                    returnIndex = i; deltaReturnReponse = deltaResponse;
                }
                else
                {
                    if (deltaReturnReponse > deltaResponse)
                    {
                        returnIndex = i; deltaReturnReponse = deltaResponse;
                    }
                }
            }
            return returnIndex;
        }

        public int GetNerestIndexInMatrix_Time(float pointedValue_X)// 这个Value应该是X坐标的百分比
        {
            // Index 0 is read without a check, so the list must not be empty. Example: times 0, 2,
            // 5 with value 3 give distances 3, 1, 2, so index 1 is returned, and ties keep the
            // earlier index.
            float deltaTime = Math.Abs(this[0].Time - pointedValue_X);
            int returnIndex = 0;

            float newDelta = 0;
            for (int i = 1; i < this.Count; ++i)
            {
                newDelta = Math.Abs(this[i].Time - pointedValue_X);
                if (newDelta < deltaTime)
                {
                    deltaTime = newDelta;
                    returnIndex = i;
                }
            }
            return returnIndex;
        }
        public void CopyFrom(DetectorPointList detectorPointList)
        {
            // Only time and response are copied, into new points owned by this list. After the
            // Clear, each Add raises ItemAdded.
            this.Clear();
            for (int i = 0; i < detectorPointList.Count; ++i)
            {
                DetectorPoint detectorPointLocal = new DetectorPoint(this);
                detectorPointLocal.CopyFrom(detectorPointList[i]);
                this.Add(detectorPointLocal);
            }
        }
        public event ListChangedEventHandler ListChanged;
    }

    /// <summary>
    /// Holds one sample. amplitude_Der2 is neither serialized nor copied by CopyFrom.
    /// </summary>
    [Serializable]
    public class DetectorPoint : MBRObj
    {
        public virtual void OnRecordChanged()
        {
            // The index is looked up on every call, so the event reports the point's current
            // position. A point that was never inserted into a list raises nothing.
            if (this.OwnerList != null)
                this.OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, this.OwnerList.IndexOf(this)));
        }

        internal virtual DetectorPointList OwnerList
        {
            get
            {
                return this.ownerList;
            }
            set
            {
                this.ownerList = value;
            }
        } 
        /// <summary>
        /// This stays -1 until a constructor, DeSerialize or CopyFrom assigns a value.
        /// </summary>
        public float response = -1;
        public float amplitude_Der2 = 0;
        public DetectorPointList ownerList = null;
        public float time;
        public DetectorPoint(object parent)
            : base(parent)
        {
        }
        public DetectorPoint(object parent, float time, float response)
            : base(parent)
        {
            this.time = time;
            this.response = response;
        }

        public override void Serialize(System.IO.Stream stream, IFormatter formatter)
        {
            // Time is written before response, and DeSerialize reads them in the same order, so
            // the two methods must change together.
            formatter.Serialize(stream, time);
            formatter.Serialize(stream, response);
        }
        public override bool DeSerialize(System.IO.Stream stream, IFormatter formatter)
        {
            time = (float)formatter.Deserialize(stream);
            response = (float)formatter.Deserialize(stream);
            return true;
        }
        public void CopyFrom(DetectorPoint detectorPoint)
        {
            time = detectorPoint.time; response = detectorPoint.response;
        }
        #region Pubic Routine Of Property Get and Property Set
        public float Time
        {
            get { return time; }
            set {
                // An equal value returns early. Otherwise the time is stored without raising a
                // change event.
                if (this.Time == value)
                    return;
                this.time = value; }
        }
        public float Response
        {
            get
            {
                return response;
            }
            set
            {
                // Skipping equal values means ItemChanged is raised only for a real change.
                if (this.Response == value)
                    return;
                this.response = value;
                OnRecordChanged();
            }
        }
        public int IndexInList
        {
            get
            {
                // Both index properties need an owner list. IndexOf gives -1 for a point that has
                // been removed, so the 1-based form then returns 0.
                return this.ownerList.IndexOf(this);
            }
        }
        public int IndexInList_1_Based
        {
            get
            {
                return this.ownerList.IndexOf(this) + 1;
            }
        }
        #endregion
    }
}
