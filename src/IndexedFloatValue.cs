using System;
using System.ComponentModel;

namespace ProTitration
{
	/// <summary>
	/// One float in an IndexedFloatValueList, shown in a grid as IndexInList_1_Based and FloatValue.
	/// </summary>
	[Serializable]
	public class IndexedFloatValue : MBRObj
	{
		public float floatValue = 0f;

		private IndexedFloatValueList ownerList = null;

		// Constructor of this class.
		public IndexedFloatValue(object parent, float floatValue)
			: base(parent)
		{
			this.floatValue = floatValue;
		} // constructor

		// Tell the ownerList that record was changed.
		public void OnRecordChanged()
		{
			if (OwnerList != null)
				OwnerList.OnRecordChanged(
					new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
		} // OnRecordChanged

		// Property: ownerList.
		internal IndexedFloatValueList OwnerList
		{
			get { return ownerList; }
			set { ownerList = value; }
		} // ownerList

		public int IndexInList_1_Based
		{
			get { return ((IndexedFloatValueList) parent).IndexOf(this) + 1; }
		}

		// Property: FloatValue.
		public float FloatValue
		{
			get { return floatValue; }
			set
			{
				if (FloatValue == value) return;

				floatValue = value;
				OnRecordChanged();

				MemberModified = true;
			}
		} // FloatValue
	} // class IndexedFloatValue
} // namespace ProTitration
