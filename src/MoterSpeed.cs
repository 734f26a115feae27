using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;

namespace ProTitration
{
	[Serializable]
	public class MoterSpeed : MBRObj
	{
		// pH.
		public float pH = -1f;

		// Speed.
		public float speed = -1f;

		// speed is applied in the MBR or not.
		public bool speedApplied = false;

		private MoterSpeedList ownerList = null;

		// Constructor of this class.
		public MoterSpeed(object parent)
			: base(parent)
		{
		} // constructor

		// Copy data from another instance.
		public void CopyFrom(MoterSpeed moterSpeed)
		{
			// speedApplied is not copied, and no change event is raised.
			pH = moterSpeed.pH;
			speed = moterSpeed.speed;
		} // CopyFrom

		// Serialize.
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);

			formatter.Serialize(stream, pH);
			// speedApplied is not written, so it reads back as false after loading.
			formatter.Serialize(stream, speed);
		}

		// DeSerialize.
		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			// base.DeSerialize() reads the stored version without comparing
			// it, and always returns true.
			base.DeSerialize(stream, formatter);

			pH = (float) formatter.Deserialize(stream);
			speed = (float) formatter.Deserialize(stream);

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
		internal MoterSpeedList OwnerList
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
				// The cast fails unless parent is a MoterSpeedList.
				return ((MoterSpeedList) parent).IndexOf(this);
			}
		}
		public int IndexInList_1_Based
		{
			get
			{
				return ((MoterSpeedList) parent).IndexOf(this) + 1;
			}
		}

		// Property: PH.
		public float PH
		{
			get
			{
				return pH;
			}
			set
			{
				// An equal value changes nothing: no event is raised and the flag stays as it is.
				// NaN never equals itself, so assigning NaN always counts as a change.
				if (PH == value) return;

				pH = value;
				// Listeners are notified before MemberModified is set.
				OnRecordChanged();

				MemberModified = true;
			}
		} // PH

		// Property: Speed.
		public float Speed
		{
			get
			{
				return speed;
			}
			set
			{
				if (Speed == value)	return;

				speed = value;
				OnRecordChanged();

				MemberModified = true;
			}
		} // Speed

		// Property: FlowRate.
		public float FlowRate
		{
			get
			{
				// A CalibrationData ancestor is required. Without one, Get_ParentObject returns
				// null and the next line throws.
				CalibrationData tmpCaliData = (CalibrationData) Get_ParentObject("CalibrationData");
				return (tmpCaliData.GetFlowRate(speed));
			}
		}
	} // class MoterSpeed
} // namespace ProTitration
