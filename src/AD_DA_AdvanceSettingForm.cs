/*
 * Shows a dialog for editing a device's per-channel sampling rate and gain values on working
 * copies, limits each value to the choices allowed for the device type, and writes the copies back
 * when OK is clicked. The constructor copies the device's two lists into local lists and binds
 * them to the two grids. The Load handler fills a combo box per list from expectedDeviceType, then
 * configures each grid view. The grid's CustomRowCellEdit event hands the value column that combo
 * box, and ValidatingEditor rejects any value the combo box does not hold. The device's lists
 * change only in the OK handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils.Menu;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;


namespace ProTitration {
	/// <summary>
	/// Summary description for AD_DA_AdvanceSettingForm.
	/// </summary>
	public class AD_DA_AdvanceSettingForm : System.Windows.Forms.Form {
		private DevExpress.XtraEditors.SimpleButton simpleButton_Ok;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
		private System.Windows.Forms.GroupBox groupBox_SamplingRateList;
		private DevExpress.XtraGrid.GridControl gridControl_SamplingRateList;
		private System.Windows.Forms.GroupBox groupBox_GainList;
		private DevExpress.XtraGrid.GridControl gridControl_GainList;
		public DevExpress.XtraGrid.Views.Grid.GridView gridView_SamplingRateList;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_SamplingRate;
		public DevExpress.XtraGrid.Views.Grid.GridView gridView_GainList;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_Gain;

		public MainForm mainForm = null;
		public Used_Device used_Device = null;
		/// <summary>
		/// Working copy shown in the sampling rate grid; edits stay here until OK copies them back
		/// to used_Device.
		/// </summary>
		public IndexedFloatValueList samplingRateList = null;
		/// <summary>
		/// Working copy shown in the gain grid, with the same copy-back rule as samplingRateList.
		/// </summary>
		public IndexedFloatValueList gainList = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private void InitializeComponent() {
            this.simpleButton_Ok = new DevExpress.XtraEditors.SimpleButton();
            this.groupBox_SamplingRateList = new System.Windows.Forms.GroupBox();
            this.gridControl_SamplingRateList = new DevExpress.XtraGrid.GridControl();
            this.groupBox_GainList = new System.Windows.Forms.GroupBox();
            this.gridControl_GainList = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.groupBox_SamplingRateList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_SamplingRateList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.groupBox_GainList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_GainList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleButton_Ok
            // 
            this.simpleButton_Ok.Location = new System.Drawing.Point(213, 333);
            this.simpleButton_Ok.Name = "simpleButton_Ok";
            this.simpleButton_Ok.Size = new System.Drawing.Size(100, 20);
            this.simpleButton_Ok.TabIndex = 12;
            this.simpleButton_Ok.Text = "OK";
            this.simpleButton_Ok.Click += new System.EventHandler(this.simpleButton_Ok_Click);
            // 
            // groupBox_SamplingRateList
            // 
            this.groupBox_SamplingRateList.Controls.Add(this.gridControl_SamplingRateList);
            this.groupBox_SamplingRateList.Location = new System.Drawing.Point(20, 13);
            this.groupBox_SamplingRateList.Name = "groupBox_SamplingRateList";
            this.groupBox_SamplingRateList.Size = new System.Drawing.Size(467, 140);
            this.groupBox_SamplingRateList.TabIndex = 11;
            this.groupBox_SamplingRateList.TabStop = false;
            this.groupBox_SamplingRateList.Text = "Sampling Rate List";
            // 
            // gridControl_SamplingRateList
            // 
            this.gridControl_SamplingRateList.EmbeddedNavigator.Name = "";
            this.gridControl_SamplingRateList.Location = new System.Drawing.Point(13, 20);
            this.gridControl_SamplingRateList.MainView = this.gridView1;
            this.gridControl_SamplingRateList.Name = "gridControl_SamplingRateList";
            this.gridControl_SamplingRateList.Size = new System.Drawing.Size(440, 113);
            this.gridControl_SamplingRateList.TabIndex = 2;
            this.gridControl_SamplingRateList.Text = "SamplingRateList";
            this.gridView1.GridControl = this.gridControl_SamplingRateList;
            this.gridView1.Name = "gridView1";
            // 
            // groupBox_GainList
            // 
            this.groupBox_GainList.Controls.Add(this.gridControl_GainList);
            this.groupBox_GainList.Location = new System.Drawing.Point(20, 167);
            this.groupBox_GainList.Name = "groupBox_GainList";
            this.groupBox_GainList.Size = new System.Drawing.Size(467, 140);
            this.groupBox_GainList.TabIndex = 13;
            this.groupBox_GainList.TabStop = false;
            this.groupBox_GainList.Text = "Gain List";
            // 
            // gridControl_GainList
            // 
            this.gridControl_GainList.EmbeddedNavigator.Name = "";
            this.gridControl_GainList.Location = new System.Drawing.Point(13, 20);
            this.gridControl_GainList.MainView = this.gridView2;
            this.gridControl_GainList.Name = "gridControl_GainList";
            this.gridControl_GainList.Size = new System.Drawing.Size(440, 113);
            this.gridControl_GainList.TabIndex = 2;
            this.gridControl_GainList.Text = "GainList";
            this.gridView2.GridControl = this.gridControl_GainList;
            this.gridView2.Name = "gridView2";
            // 
            // AD_DA_AdvanceSettingForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
            this.ClientSize = new System.Drawing.Size(499, 379);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox_GainList);
            this.Controls.Add(this.simpleButton_Ok);
            this.Controls.Add(this.groupBox_SamplingRateList);
            this.Name = "AD_DA_AdvanceSettingForm";
            this.Text = "AD_DA_AdvanceSettingForm";
            this.Load += new System.EventHandler(this.AD_DA_AdvanceSettingForm_Load);
            this.groupBox_SamplingRateList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_SamplingRateList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.groupBox_GainList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_GainList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            this.ResumeLayout(false);

		} // InitializeComponent()

		/// <summary>
		/// The grids are bound in the constructor so that their columns exist by the time the Load
		/// handler looks them up by field name.
		/// </summary>
		public AD_DA_AdvanceSettingForm(Used_Device used_Device, MainForm mainForm) {
			InitializeComponent();

			this.used_Device = used_Device;
			this.mainForm = mainForm;

			samplingRateList = new IndexedFloatValueList(this);
			// The grid edits this copy, not the device's own list, so the device is untouched
			// unless OK is clicked.
			samplingRateList.CopyFrom(used_Device.samplingRateList);

			gainList = new IndexedFloatValueList(this);
			gainList.CopyFrom(used_Device.gainList);

			// The configuration methods look up the IndexInList_1_Based and FloatValue columns by
			// name, so the bound list's items must expose properties with those names.
			gridControl_SamplingRateList.DataSource = samplingRateList;
			gridControl_GainList.DataSource = gainList;
		} // AD_DA_AdvanceSettingForm

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		} // Dispose()

		/// <summary>
		/// Copies both working lists into the device, then sets DialogResult, which closes the form
		/// when it is shown modally.
		/// </summary>
		private void simpleButton_Ok_Click(object sender, System.EventArgs e) {
			used_Device.samplingRateList.CopyFrom(samplingRateList);

			used_Device.gainList.CopyFrom(gainList);

			// sets DialogResult
			this.DialogResult = DialogResult.OK;
		} // method

		//	======================
		private void AD_DA_AdvanceSettingForm_Load(object sender, System.EventArgs e) {
			// samplingRateList
			// ready repositoryItemComboBox_SamplingRate
			repositoryItemComboBox_SamplingRate = new RepositoryItemComboBox();
			// The choices depend on the device type. MP9401 offers 10 and 80, MP401 offers 1 and
			// 8, and any other type offers only 10. Items are added as boxed ints, which the
			// validator relies on.
			if (used_Device.expectedDeviceType == Device.enum_DeviceType.MP9401) {
				repositoryItemComboBox_SamplingRate.Items.Add(10);
				repositoryItemComboBox_SamplingRate.Items.Add(80);
			} else if (used_Device.expectedDeviceType == Device.enum_DeviceType.MP401) {
				repositoryItemComboBox_SamplingRate.Items.Add(1);
				repositoryItemComboBox_SamplingRate.Items.Add(8);
			} else {
				repositoryItemComboBox_SamplingRate.Items.Add(10);
			} // if-else
			repositoryItemComboBox_SamplingRate.AutoHeight = false;
			repositoryItemComboBox_SamplingRate.Name = "repositoryItemComboBox_SamplingRate";

			// ready gridView_SamplingRateList
			gridView_SamplingRateList = (GridView)(gridControl_SamplingRateList.MainView);

			// configure gridControl_SamplingRateList
			DO_Load_gridControl_SamplingRateList();

			// gainList
			// ready repositoryItemComboBox_Gain
			repositoryItemComboBox_Gain = new RepositoryItemComboBox();
			// Gain choices are 1, 2 and 64 for MP401, and 1 for every other type.
			if (used_Device.expectedDeviceType == Device.enum_DeviceType.MP9401) {
				repositoryItemComboBox_Gain.Items.Add(1);
			} else if (used_Device.expectedDeviceType == Device.enum_DeviceType.MP401) {
				repositoryItemComboBox_Gain.Items.Add(1);
				repositoryItemComboBox_Gain.Items.Add(2);
				repositoryItemComboBox_Gain.Items.Add(64);
			} else {
				repositoryItemComboBox_Gain.Items.Add(1);
			} // if-else
			repositoryItemComboBox_Gain.AutoHeight = false;
			repositoryItemComboBox_Gain.Name = "repositoryItemComboBox_Gain";

			// ready gridView_GainList
			gridView_GainList = (GridView)(gridControl_GainList.MainView);

			// configure gridControl_GainList
			DO_Load_gridControl_GainList();
		} // method


//	======================
// [AD_DA_AdvanceSettingForm.samplingRateList]

		private void DO_Load_gridControl_SamplingRateList() {
			// configure gridView_SamplingRateList
			GridView g = gridView_SamplingRateList;
			// Sorting is turned off so that rows stay in list order, matching each channel's
			// position.
			g.OptionsCustomization.AllowSort = false;
			g.OptionsSelection.MultiSelect = false;
			g.GroupPanelText = "";
			g.OptionsView.ColumnAutoWidth = true;
			g.OptionsView.ShowGroupPanel = false;

			gridView_SamplingRateList.DetailHeight = 100;
			// Every column is hidden first, so that only the two columns set visible below appear,
			// whatever other properties the list items expose.
			for (int i = 0; i < gridView_SamplingRateList.Columns.Count; i++) {
				gridView_SamplingRateList.Columns[i].VisibleIndex = -1;	// Do not show any columns initially
			} // for

			g.Columns["IndexInList_1_Based"].VisibleIndex = 0;
			g.Columns["IndexInList_1_Based"].Width = 30;
			g.Columns["IndexInList_1_Based"].Caption = "Channel";

			g.Columns["FloatValue"].VisibleIndex = 1;
			g.Columns["FloatValue"].Width = 160;
			g.Columns["FloatValue"].Caption = "Sampling Rate";
			// editing should be done with repositoryItemComboBox_SamplingRate
			gridView_SamplingRateList.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.On_CustomRowCellEdit_gridView_SamplingRateList);

			g.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.On_ValidatingEditor_gridView_SamplingRateList);
		} // method

		/// <summary>
		/// Called for each cell as it is drawn or edited. Only the value column gets the combo box;
		/// the channel column keeps its default editor.
		/// </summary>
		private void On_CustomRowCellEdit_gridView_SamplingRateList(
			object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e) {
			if (e.Column.FieldName != "FloatValue") {
				return;
			} // if

			e.RepositoryItem = repositoryItemComboBox_SamplingRate;
		} // method

		/// <summary>
		/// Checks an edited value before the grid commits it to samplingRateList.
		/// </summary>
		private void On_ValidatingEditor_gridView_SamplingRateList(object sender, BaseContainerValidateEditorEventArgs e) {
			GridView g = (GridView)sender;
			int i = g.FocusedRowHandle;
			if (i < 0 || i >= samplingRateList.Count) {
				// addNew state
				return;
			} // if

			if (g.FocusedColumn.FieldName == "FloatValue") {
				// Typed text or the cell's float can reach this point, so the value is compared by
				// number with the integer combo items; any other value is refused and the editor
				// stays open with the message.
				float value;
				// The value is cast to int because Contains compares boxed values by Equals, and a
				// float 80 would not equal the stored int 80. For MP9401, "80" passes, 12.5 fails
				// the whole-number test, and 8 fails Contains.
				if (!float.TryParse(Convert.ToString(e.Value), out value) || value != (int)value || !repositoryItemComboBox_SamplingRate.Items.Contains((int)value)) {
					e.ErrorText = "The specified Sampling Rate is not supported, use available one instead";
					e.Valid = false;
				} // if
			} // if
		} // method

//	======================
// [AD_DA_AdvanceSettingForm.gainList]

		private void DO_Load_gridControl_GainList() {
			// configure gridView_GainList
			GridView g = gridView_GainList;
			// Same view setup as the sampling rate grid; only the value column caption differs.
			g.OptionsCustomization.AllowSort = false;
			g.OptionsSelection.MultiSelect = false;
			g.GroupPanelText = "";
			g.OptionsView.ColumnAutoWidth = true;
			g.OptionsView.ShowGroupPanel = false;

			gridView_GainList.DetailHeight = 100;
			for (int i = 0; i < gridView_GainList.Columns.Count; i++) {
				gridView_GainList.Columns[i].VisibleIndex = -1;	// Do not show any columns initially
			} // for

			g.Columns["IndexInList_1_Based"].VisibleIndex = 0;
			g.Columns["IndexInList_1_Based"].Width = 30;
			g.Columns["IndexInList_1_Based"].Caption = "Channel";

			g.Columns["FloatValue"].VisibleIndex = 1;
			g.Columns["FloatValue"].Width = 160;
			g.Columns["FloatValue"].Caption = "Gain";
			// editing should be done with repositoryItemComboBox_Gain
			gridView_GainList.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.On_CustomRowCellEdit_gridView_GainList);

			g.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.On_ValidatingEditor_gridView_GainList);
		} // method

		/// <summary>
		/// Mirrors the sampling rate handler, with the gain combo box supplied for the value
		/// column.
		/// </summary>
		private void On_CustomRowCellEdit_gridView_GainList(
			object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e) {
			if (e.Column.FieldName != "FloatValue") {
				return;
			} // if

			e.RepositoryItem = repositoryItemComboBox_Gain;
		} // method

		/// <summary>
		/// Checks an edited gain before the grid commits it to gainList.
		/// </summary>
		private void On_ValidatingEditor_gridView_GainList(object sender, BaseContainerValidateEditorEventArgs e) {
			GridView g = (GridView)sender;
			int i = g.FocusedRowHandle;
			if (i < 0 || i >= gainList.Count) {
				// addNew state
				return;
			} // if

			if (g.FocusedColumn.FieldName == "FloatValue") {
				// The gain must be one of the combo items for this device type, compared by number
				// as on the sampling rate side.
				float value;
				// For MP401, 64 passes; for MP9401, 2 is rejected because only 1 is listed.
				if (!float.TryParse(Convert.ToString(e.Value), out value) || value != (int)value || !repositoryItemComboBox_Gain.Items.Contains((int)value)) {
					e.ErrorText = "The specified Gain is not supported, use available one instead";
					e.Valid = false;
				} // if
			} // if
		} // method

	} // class
} // namespace
