/*
 * Shows a DetectorDataList in a DevExpress grid that fills a host dock panel. On its first Load it
 * binds the list and sets up the view. All generated columns are hidden, six are shown in a fixed
 * order with captions, every shown column except Name is read-only, and editor event handlers are
 * attached. Update_titrationData rebinds the grid while holding the list's tobeExclusivelyUsed
 * mutex, and update_titrationData_Delegate wraps that method for callers that need a delegate.
 * Edits made in the Name cell are written back into the list item by the validating handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.Data.Filtering;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;


namespace ProTitration
{
	public class TitrationData_UserControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Must be assigned before Load runs, because the column setup looks up columns by field
		/// names that only exist once this list is bound.
		/// </summary>
		public DetectorDataList detectorDataList = null;
		public DevExpress.XtraGrid.GridControl gridControl_TitrationData;
		public DevExpress.XtraGrid.Views.Grid.GridView gridView_TitrationData;
		public SampleRunForm sampleRunForm = null;
		/// <summary>
		/// Must be assigned before On_SizeChanged_DockPanel runs, since that handler reads its
		/// client size without a null check.
		/// </summary>
		public DevExpress.XtraBars.Docking.DockPanel dockPanel = null;

		public delegate void Update_titrationData_Delegate();
		public Update_titrationData_Delegate update_titrationData_Delegate = null;

		private System.ComponentModel.Container components = null;

		public TitrationData_UserControl()
		{
			InitializeComponent();

			// Created once here so the same delegate instance can be handed out and invoked later
			// to refresh the grid.
			update_titrationData_Delegate = new Update_titrationData_Delegate(this.Update_titrationData);
		}
		/// <summary>
		/// Has the EventHandler signature so it can be attached to the dock panel's SizeChanged
		/// event. Copying the panel's client size into this control raises this control's
		/// SizeChanged, which then stretches the grid to match.
		/// </summary>
		public void On_SizeChanged_DockPanel(object sender, System.EventArgs e)
		{
			this.Size = new System.Drawing.Size(dockPanel.ClientSize.Width, dockPanel.ClientSize.Height);
		}

		/// <summary>
		/// Guards the one-time setup in Load, so the grid is not configured twice and its event
		/// handlers are not attached twice.
		/// </summary>
		public bool loaded = false;

		public void Update_titrationData()
		{
			// Blocks until the mutex is acquired, so the list cannot be changed by another holder
			// of the mutex while the grid rereads it.
			detectorDataList.tobeExclusivelyUsed.WaitOne();

			// Clearing the data source and then assigning it again makes the grid drop its cached
			// rows and reread the list, for example after items have been added.
			gridControl_TitrationData.DataSource = null;
			gridControl_TitrationData.RefreshDataSource();

			gridControl_TitrationData.DataSource = detectorDataList;
			gridControl_TitrationData.RefreshDataSource();

			// A Mutex has to be released by the thread that acquired it, so this method must
			// finish on the thread that called WaitOne.
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gridControl_TitrationData = new DevExpress.XtraGrid.GridControl();
			this.gridView_TitrationData = new DevExpress.XtraGrid.Views.Grid.GridView();
			((System.ComponentModel.ISupportInitialize)(this.gridControl_TitrationData)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView_TitrationData)).BeginInit();
			this.SuspendLayout();
			// 
			// gridControl_TitrationData.EmbeddedNavigator
			// 
			this.gridControl_TitrationData.EmbeddedNavigator.Name = "";
			this.gridControl_TitrationData.Location = new System.Drawing.Point(16, 32);
			this.gridControl_TitrationData.MainView = this.gridView_TitrationData;
			this.gridControl_TitrationData.Name = "gridControl_TitrationData";
			this.gridControl_TitrationData.Size = new System.Drawing.Size(488, 240);
			this.gridControl_TitrationData.TabIndex = 0;
			this.gridControl_TitrationData.Text = "gridControl_TitrationData";
			// 
			// gridView_TitrationData
			// 
			this.gridView_TitrationData.GridControl = this.gridControl_TitrationData;
			this.gridView_TitrationData.Name = "gridView_TitrationData";
			this.gridView_TitrationData.OptionsView.ShowGroupPanel = false;
			// 
			// TitrationData_UserControl
			// 
			this.Controls.Add(this.gridControl_TitrationData);
			this.Name = "TitrationData_UserControl";
			this.Size = new System.Drawing.Size(560, 312);
			this.Load += new System.EventHandler(this.TitrationData_UserControl_Load);
			this.SizeChanged += new System.EventHandler(this.TitrationData_UserControl_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.gridControl_TitrationData)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView_TitrationData)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void TitrationData_UserControl_Load(object sender, System.EventArgs e)
		{
			if (loaded)
			{
				return;
			}
			loaded = true;

			gridControl_TitrationData.DataSource = detectorDataList;

			DO_Load_gridControl_TitrationData();

			loaded = true;
		}
		private void TitrationData_UserControl_SizeChanged(object sender, System.EventArgs e)
		{
			// Places the grid at the origin with the control's full client size, so it fills the
			// control after every resize.
			gridControl_TitrationData.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height);
			gridControl_TitrationData.Location = new System.Drawing.Point(0, 0);
		}

		#region gridView_TitrationData
		private void DO_Load_gridControl_TitrationData()
		{
			gridView_TitrationData.OptionsCustomization.AllowSort = false;

			gridView_TitrationData.OptionsSelection.MultiSelect = false;

			gridView_TitrationData.GroupPanelText = "";
			gridView_TitrationData.OptionsView.ColumnAutoWidth = true;
			gridView_TitrationData.OptionsView.ShowGroupPanel = false;

			gridView_TitrationData.DetailHeight = 100;

			// A VisibleIndex of -1 hides a column, so every generated column stays hidden unless
			// it is explicitly shown below.
			for (int i = 0; i < gridView_TitrationData.Columns.Count; i++)
			{
				gridView_TitrationData.Columns[i].VisibleIndex = -1;
			}


			#region IndexInList_1_Based
			gridView_TitrationData.Columns["IndexInList_1_Based"].VisibleIndex = 0;
			gridView_TitrationData.Columns["IndexInList_1_Based"].Width = 50;
			gridView_TitrationData.Columns["IndexInList_1_Based"].Caption = "#";
			// ORing in ReadOnly adds the flag and keeps any option flags the column already had.
			gridView_TitrationData.Columns["IndexInList_1_Based"].Options = gridView_TitrationData.Columns["IndexInList_1_Based"].Options | DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
			#endregion
			#region EndPointDetected
			gridView_TitrationData.Columns["EndPointDetected"].VisibleIndex = 1;
			gridView_TitrationData.Columns["EndPointDetected"].Width = 50;
			gridView_TitrationData.Columns["EndPointDetected"].Caption = "有當量點";
			gridView_TitrationData.Columns["EndPointDetected"].Options = gridView_TitrationData.Columns["EndPointDetected"].Options | DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
			#endregion
			#region EndPointTitrationVolume
			gridView_TitrationData.Columns["EndPointTitrationVolume"].VisibleIndex = 2;
			gridView_TitrationData.Columns["EndPointTitrationVolume"].Width = 80;
			gridView_TitrationData.Columns["EndPointTitrationVolume"].Caption = "當量點體積";
			gridView_TitrationData.Columns["EndPointTitrationVolume"].Options = gridView_TitrationData.Columns["EndPointTitrationVolume"].Options | DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
			#endregion

			#region PH_Original
			gridView_TitrationData.Columns["PH_Original"].VisibleIndex = 3;
			gridView_TitrationData.Columns["PH_Original"].Width = 80;
			gridView_TitrationData.Columns["PH_Original"].Caption = "原始 PH 值";
			gridView_TitrationData.Columns["PH_Original"].Options = gridView_TitrationData.Columns["PH_Original"].Options | DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
			#endregion
			#region Assay
			gridView_TitrationData.Columns["Assay"].VisibleIndex = 4;
			gridView_TitrationData.Columns["Assay"].Width = 60;
			gridView_TitrationData.Columns["Assay"].Caption = "定量結果";
			gridView_TitrationData.Columns["Assay"].Options = gridView_TitrationData.Columns["Assay"].Options | DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
			#endregion

			#region Name
			// Name is the only shown column that is not made read-only, so it is the one cell the
			// user can edit.
			gridView_TitrationData.Columns["Name"].VisibleIndex = 5;
			gridView_TitrationData.Columns["Name"].Width = 80;
			gridView_TitrationData.Columns["Name"].Caption = "名稱";
			#endregion

			#region ColumnWidth
			// These values replace the widths set above, making the "#" column 40 wide instead of
			// 50 and EndPointDetected 80 wide instead of 50.
			gridView_TitrationData.Columns["IndexInList_1_Based"].Width = 40;
			gridView_TitrationData.Columns["EndPointDetected"].Width = 80;
			#endregion

			gridView_TitrationData.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.gridView_TitrationData_ValidatingEditor);
			gridView_TitrationData.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView_TitrationData_CustomDrawCell);
			gridView_TitrationData.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_TitrationData_CustomRowCellEdit);
		}
		private void gridView_TitrationData_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
		{
		}
		private void gridView_TitrationData_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
		{
			GridView g = (GridView)sender;


			// Uses the focused row handle directly as an index into the list. With sorting
			// switched off, handles follow list order, and out-of-range handles are ignored.
			if (g.FocusedRowHandle < 0 || g.FocusedRowHandle >= detectorDataList.Count)
			{
				return;
			}

			DetectorData detectorData = detectorDataList[g.FocusedRowHandle];

			if (g.FocusedColumn.FieldName == "Name")
			{
				// Copies the edited value into the list item as a string. Convert.ToString turns a
				// null value into an empty string.
				detectorDataList[g.FocusedRowHandle].Name = System.Convert.ToString(e.Value);
			}
		}
		private void gridView_TitrationData_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
		}
		#endregion
	}
}
