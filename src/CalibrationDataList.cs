/*
 * Keeps an ordered list of CalibrationData records and reports additions and removals through
 * ListChanged. Add, Insert, Remove and Clear mark the list as modified. Serialize writes the
 * MBRObj header, then a count, then each record, and DeSerialize reads that same layout back in
 * order. The two calibration-constant methods at the end pass each call on to every record in list
 * order.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using DevExpress.LookAndFeel;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;

namespace ProTitration
{
	[Serializable]
	public class CalibrationDataList : CC_CollectionBase, IXtraListNotify
	{
		public event ListChangedEventHandler ListChanged;

		// Constructor.
		public CalibrationDataList(object parent)
			: base(parent)
		{}

		// Copy data from another list.
		public void CopyFrom(CalibrationDataList calibrationDataList)
		{
			// Clearing first makes the result a copy rather than an append. Each new record gets
			// this list as its parent.
			Clear();

			for (int i=0; i<calibrationDataList.Count; i++)
			{
				CalibrationData calibrationData = new CalibrationData(this);
				// The record is added while it still holds default values, and its data is copied
				// from the source record afterwards.
				Add(calibrationData);
				calibrationData.CopyFrom(calibrationDataList[i]);
			}
		} // CopyFrom

		// Serialize calibration data to file.
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);

			// For example, three records are written as header, 3, record 0, record 1, record 2.
			// DeSerialize needs the count to know how many to read.
			formatter.Serialize(stream, Count);
			for (int i=0; i<Count; i++)
			{
				this[i].Serialize(stream, formatter);
			}
		} // Serialize

		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			// base.DeSerialize() reads the stored version without comparing
			// it, and always returns true.
			base.DeSerialize(stream, formatter);

			// The old records are dropped first, so on each pass this[i] is the record just added,
			// and the stream data is read into it.
			Clear();
			int count = (int) formatter.Deserialize(stream);
			for (int i = 0; i < count; i++)
			{
				Add(new CalibrationData(this));
				this[i].DeSerialize(stream, formatter);
			}

			// Set memberModfied to false.
			MemberModified = false;

			return true;
		} // DeSerialize

		// OnInsertComplete.
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			CalibrationData calibrationData = value as CalibrationData;
			if (calibrationData != null)
			{
				// With the owner set, a record can report its own changes through this list.
				calibrationData.OwnerList = this;
			}
			// Consumers get the index where the record was inserted.
			OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			MemberModified = true;
		} // OnInsertComplete

		// OnRemoveComplete.
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
			MemberModified = true;
		} // OnRemoveComplete

		// Invoke ListChanged event.
		protected internal void OnRecordChanged(ListChangedEventArgs e)
		{
			if (ListChanged != null)
			{
				ListChanged(this, e);
			}
		} // OnRecordChanged

		public int Add(CalibrationData calibrationData)
		{
			// Setting this to true also marks the parent as modified, through MBRObj, if the
			// parent has a MemberModified member.
			MemberModified = true;

			return (List.Add(calibrationData));
		} // Add

		public bool Contains(CalibrationData calibrationData)
		{
			return (List.Contains(calibrationData));
		} // Contains

		public void Remove(CalibrationData calibrationData)
		{
			List.Remove(calibrationData);
			MemberModified = true;
		} // Remove

		public void Clear()
		{
			List.Clear();
			MemberModified = true;
		} // Clear

		public void Insert(int index, CalibrationData calibrationData)
		{
			List.Insert(index, calibrationData);
			MemberModified = true;
		} // Insert

		public int IndexOf(object value)
		{
			return (List.IndexOf(value));
		} // IndexOf

		public CalibrationData this[int index]
		{
			get
			{
				return ((CalibrationData) List[index]);
			}
			set
			{
				List[index] = value;
			}
		} // this

		public CalibrationData NextCalibrationData(CalibrationData calibrationData)
		{
			int t = IndexOf(calibrationData);
			if (t >= 0)
			{
				// Returns null for a record not in the list and for the last record. With 4
				// records, index 3 gives 4, which is not below Count.
				if ((t + 1) < Count) return this[t + 1];
			}
			return null;
		} // NextCalibrationData

		public CalibrationData PreviousCalibrationData(CalibrationData calibrationData)
		{
			int t = IndexOf(calibrationData);
			if (t >= 0)
			{
				// Index 0 gives -1, so the first record has no previous one and the method returns
				// null.
				if ((t - 1) >= 0) return this[t - 1];
			}
			return null;
		} // PreviousCalibrationData

		public void InitialCalibrationConstants()
		{
			// Each record resets its own constants. An empty list does nothing.
			for (int i=0; i<Count; i++)
			{
				this[i].InitialCalibrationConstants();
			}
		} // InitialCalibratonConstants

		public bool IsCalibrationConstantsReasonable()
		{
			for (int i=0; i<Count; i++)
			{
				// Stops at the first record whose constants fail its own check. An empty list
				// returns true.
				if (!this[i].IsCalibrationConstantsReasonable()) return false;
			}
			return true;
		} // IsCalibrationConstantsReasonable
	} // class CalibrationDataList
} // namespace ProTitration
