/*
 * Wraps one selected object with a usage string and optional curve, detector and context slots,
 * and lets it tell the SelectedObjectList that owns it when it has changed.
 */
using System;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Layout;

using System.Data.OleDb;
using System.ComponentModel;

namespace ProTitration
{
	[Serializable]
	public class SelectedObject:MBRObj
	{
		private SelectedObjectList ownerList = null;
		/// <summary>
		/// Stays null until assigned, and while null OnRecordChanged raises nothing.
		/// </summary>
		virtual internal SelectedObjectList OwnerList
		{
			set { ownerList = value; }
			get { return ownerList; }
		}
		public object selectedObject = null;
		public string usage = "";
		public object displayedCurve = null;
		public object detectorData = null;
		public object contextObject_2 = null;
		 
		public SelectedObject(object parent):base(parent)
		{
		}
		public SelectedObject(object parent, object selectedObject, string usage):base(parent)
		{
			this.selectedObject = selectedObject;
			this.usage = usage;
		}

		/// <summary>
		/// The list gets an ItemChanged notice at this item's own position, found with IndexOf.
		/// </summary>
		public virtual void OnRecordChanged()
		{
			if(OwnerList != null)
			{
				OwnerList.OnRecordChanged( new ListChangedEventArgs( ListChangedType.ItemChanged,OwnerList.IndexOf(this)));
			}
		}

	}
}
