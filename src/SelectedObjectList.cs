using System;
using System.ComponentModel;
using DevExpress.Data;

namespace ProTitration
{
	/// <summary>
	/// The objects picked in a DetectorCurvePictureBox, each wrapped in a SelectedObject.
	/// </summary>
	[Serializable]
	public class SelectedObjectList : CC_CollectionBase, IXtraListNotify
	{
		public event ListChangedEventHandler ListChanged;

		#region Constructor
		public SelectedObjectList(object parent)
			: base(parent)
		{
		}
		#endregion

		#region methods
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			SelectedObject selectedObject = value as SelectedObject;
			if (selectedObject != null)
			{
				selectedObject.OwnerList = this;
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
		public int Add(SelectedObject selectedObject)
		{
			MemberModified = true;
			return List.Add(selectedObject);
		} // Add

		// True for a SelectedObject of this list, and also for the object one of them wraps
		// (the callers pass a Peak).
		public bool Contains(object value)
		{
			for (int i = 0; i < Count; i++)
			{
				if ((object)this[i] == value || this[i].selectedObject == value) return true;
			}
			return false;
		} // Contains

		public void Remove(SelectedObject selectedObject)
		{
			List.Remove(selectedObject);
			MemberModified = true;
		} // Remove

		public new void Clear()
		{
			List.Clear();
			MemberModified = true;
		} // Clear

		public int IndexOf(object value)
		{
			return List.IndexOf(value);
		} // IndexOf

		public SelectedObject this[int index]
		{
			get { return (SelectedObject) List[index]; }
			set { List[index] = value; }
		} // this
		#endregion
	} // class SelectedObjectList
} // namespace ProTitration
