using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;

namespace ProTitration
{
	// Related with CaliLineList

	[Serializable]
	public class CaliLine : MBRObj
	{
		// slope of this calibration data. 
		public float slope = -1f;

		// interception of this calibration data. 
		public float interception = -1f;

		private CaliLineList ownerList = null;

		// Constructor of this class.
		public CaliLine(object parent)
			: base(parent)
		{
		} // constructor

		// Copy data from another instance.
		public void CopyFrom(CaliLine caliLine)
		{
			// Only slope and interception are copied. Name, descriptions, version and the change
			// log keep their own values, and no ItemChanged event is raised.
			slope = caliLine.slope;
			interception = caliLine.interception;
		} // CopyFrom

		// Serialize.
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);

			formatter.Serialize(stream, slope);
			formatter.Serialize(stream, interception);
		} // Serialize

		// DeSerialize.
		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			// base.DeSerialize() reads the stored version without comparing
			// it, and always returns true.
			base.DeSerialize(stream, formatter);

			// Values must be read in the same order Serialize writes them: base fields first, then
			// slope, then interception.
			slope = (float) formatter.Deserialize(stream);
			interception = (float) formatter.Deserialize(stream);

			// Set memberModfied to false.
			MemberModified = false;

			return true;
		} // DeSerialize

		// Tell the ownerList that record was changed.
		public void OnRecordChanged()
		{
			if (OwnerList != null)
				OwnerList.OnRecordChanged(
					new ListChangedEventArgs(ListChangedType.ItemChanged, OwnerList.IndexOf(this)));
		} // OnRecordChanged

		// Property: ownerList.
		internal CaliLineList OwnerList
		{
			get
			{
				return ownerList;
			}
			set
			{
				ownerList = value;
			}
		} // ownerList

		public int IndexInList
		{
			get
			{
				// Uses parent, not OwnerList, so the cast fails unless this line was created with
				// a CaliLineList as parent.
				return ((CaliLineList) parent).IndexOf(this);
			}
		}
		public int IndexInList_1_Based
		{
			get
			{
				// Gives 0 when this line is not in the list, because IndexOf returns -1.
				return ((CaliLineList) parent).IndexOf(this) + 1;
			}
		}

	} // class CaliLine
} // namespace ProTitration
