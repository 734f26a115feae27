using System;
using System.ComponentModel;
using DevExpress.Data;

namespace ProTitration
{
	/// <summary>
	/// List of IndexedFloatValue: the recent displayed ranges of an axis, and the grid copies of a
	/// device's sampling rates and gains (RemotableFloatList).
	/// </summary>
	[Serializable]
	public class IndexedFloatValueList : CC_CollectionBase, IXtraListNotify
	{
		public event ListChangedEventHandler ListChanged;

		#region Constructor
		public IndexedFloatValueList(object parent)
			: base(parent)
		{
		}
		#endregion

		#region Copy
		// Each float becomes a new IndexedFloatValue parented to this list.
		public void CopyFrom(RemotableFloatList remotableFloatList)
		{
			Clear();
			for (int i = 0; i < remotableFloatList.Count; i++)
			{
				List.Add(new IndexedFloatValue(this, remotableFloatList[i].floatValue));
			}
		} // CopyFrom
		#endregion

		#region methods
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			IndexedFloatValue indexedFloatValue = value as IndexedFloatValue;
			if (indexedFloatValue != null)
			{
				indexedFloatValue.OwnerList = this;
			}
			OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
			MemberModified = true;
		} // OnInsertComplete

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
				ListChanged(this, e);
		} // OnRecordChanged
		#endregion

		#region Collection implement
		// Appends the value and keeps only the newest maxCount entries.
		public void Add(IndexedFloatValue indexedFloatValue, int maxCount)
		{
			List.Add(indexedFloatValue);
			while (Count > maxCount)
			{
				RemoveAt(0);
			}
		} // Add

		public int IndexOf(object value)
		{
			return List.IndexOf(value);
		} // IndexOf

		public IndexedFloatValue this[int index]
		{
			get { return (IndexedFloatValue) List[index]; }
			set { List[index] = value; }
		} // this
		#endregion
	} // class IndexedFloatValueList
} // namespace ProTitration
