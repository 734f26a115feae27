/*
 * Keeps an ordered list of CaliLine records, each a slope and intercept pair, and reports changes
 * to the list through ListChanged. Add, Insert, Remove and Clear mark the list as modified. The
 * insert, remove and clear hooks raise ItemAdded, ItemDeleted or Reset events. Serialize writes
 * the MBRObj header, then a count, then each record, and DeSerialize must read them back in that
 * same order. A CaliLine reaches ListChanged through its OwnerList, which the insert hook sets.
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
	public class CaliLineList : CC_CollectionBase, IXtraListNotify
	{
		public event ListChangedEventHandler ListChanged;

		// Constructor.
		public CaliLineList(object parent)
			: base(parent)
		{}

		// Copy data from another list.
		public void CopyFrom(CaliLineList caliLineList)
		{
			// Clearing first makes the result a copy rather than an append. Each new record gets
			// this list as its parent, so the cast in CaliLine.IndexInList works.
			Clear();

			for (int i=0; i<caliLineList.Count; i++)
			{
				CaliLine caliLine = new CaliLine(this);
				Add(caliLine);
				// CaliLine.CopyFrom copies only slope and interception, so the new record keeps an
				// empty name and description.
				caliLine.CopyFrom(caliLineList[i]);
			}
		} // CopyFrom

		// Serialize calibration data to file.
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);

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
				Add(new CaliLine(this));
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

			CaliLine caliLine = value as CaliLine;
			if (caliLine != null)
			{
				// With the owner set, CaliLine.OnRecordChanged can raise ItemChanged with its own
				// index through this list.
				caliLine.OwnerList = this;
			}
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

		// OnClearComplete.
		protected override void OnClearComplete()
		{
			base.OnClearComplete();

			// A Reset event uses index -1 because it refers to no single record.
			OnRecordChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		} // OnClearComplete

		// Invoke ListChanged event.
		protected internal void OnRecordChanged(ListChangedEventArgs e)
		{
			// ListChanged is null while nothing is subscribed.
			if (ListChanged != null)
			{
				ListChanged(this, e);
			}
		} // OnRecordChanged

		public int Add(CaliLine caliLine)
		{
			// Setting this to true also sets MemberModified on the parent through MBRObj's
			// reflection, if the parent has that member.
			MemberModified = true;

			return (List.Add(caliLine));
		} // Add

		public bool Contains(CaliLine caliLine)
		{
			return (List.Contains(caliLine));
		} // Contains

		public void Remove(CaliLine caliLine)
		{
			List.Remove(caliLine);
			MemberModified = true;
		} // Remove

		public void Clear()
		{
			List.Clear();
			MemberModified = true;
		} // Clear

		public void Insert(int index, CaliLine caliLine)
		{
			List.Insert(index, caliLine);
			MemberModified = true;
		} // Insert

		public int IndexOf(object value)
		{
			return (List.IndexOf(value));
		} // IndexOf

		public CaliLine this[int index]
		{
			get
			{
				return ((CaliLine) List[index]);
			}
			set
			{
				List[index] = value;
			}
		} // this

		public CaliLine NextCaliLine(CaliLine caliLine)
		{
			int t = IndexOf(caliLine);
			if (t >= 0)
			{
				// Returns null for a record not in the list, where IndexOf gives -1, and for the
				// last record. With 3 records, index 2 gives 3, which is not below Count.
				if ((t + 1) < Count) return this[t + 1];
			}
			return null;
		} // NextCaliLine

		public CaliLine PreviousCaliLine(CaliLine caliLine)
		{
			int t = IndexOf(caliLine);
			if (t >= 0)
			{
				// Index 0 gives -1, so the first record has no previous one and the method returns
				// null.
				if ((t - 1) >= 0) return this[t - 1];
			}
			return null;
		} // PreviousCaliLine
	} // class CaliLineList
} // namespace ProTitration
