using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using System.ComponentModel;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary; 
using System.Runtime.Serialization; 



namespace ProTitration
{
	public class Configure_LocalInstrumentDevices : System.Windows.Forms.Form
	{
		#region localVariableDeclarations
			/// <summary>
			/// The list being edited, shared by reference with the caller; grid edits, additions,
			/// removals and the delay value all change this object directly.
			/// </summary>
			public Used_DeviceList  			used_DeviceList = null;
			/// <summary>
			/// Editor for the device-type column; its items are filled in the Load handler and also
			/// serve as the allowed values in validation.
			/// </summary>
			public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_DeviceType; 
		/// <summary>
		/// One instance shared by every row; its items are cleared and refilled for whichever row
		/// the grid asks about, so at any moment they reflect the last row drawn or edited.
		/// </summary>
		public	DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_PCPortType; 	
		/// <summary>
		/// Holds the boxed ints 1 to 20, which are the only positions validation accepts.
		/// </summary>
		public	DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_PCInterfacePos; 	
		/// <summary>
		/// Used for the system directory, its font in cell drawing, its device list on save, and
		/// its loader for files opened from the menu.
		/// </summary>
		public	MainForm mainForm = null;
		private System.Windows.Forms.GroupBox groupBox_DeviceList;
		private DevExpress.XtraGrid.GridControl gridControl_DeviceList;
		private DevExpress.XtraEditors.SimpleButton simpleButton_Remove_Device;
		private DevExpress.XtraEditors.SimpleButton simpleButton_Add_Device;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		/// <summary>
		/// Assigned in the Load handler from the grid's MainView, which InitializeComponent sets to
		/// gridView1, so both fields refer to the same view.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView gridView_DeviceList;
		private DevExpress.XtraEditors.SimpleButton simpleButton_Ok;
		private System.Windows.Forms.Label label_CloseAndRestartTheSoftwareToUpdateAvailableDevices;
		private System.Windows.Forms.Label label_SecondsDelayBeforeTitration;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_SecondsDelayBeforeTitration;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_SaveAs;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_LoadFrom;
		
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor
		/// <summary>
		/// The data source is bound here, before Load runs, so the grid can generate one column per
		/// item property; the Load handler relies on those columns existing by name.
		/// </summary>
		public Configure_LocalInstrumentDevices(Used_DeviceList used_DeviceList, MainForm mainForm) {
			InitializeComponent();
			this.used_DeviceList =  used_DeviceList;
			gridControl_DeviceList.DataSource = used_DeviceList;
			this.mainForm	=	mainForm;
		}
		
		
		/// <summary>
		/// Disposes the designer component container only when called from Dispose(), not from the
		/// finalizer, and then lets the base form release the controls.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing )  {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		
		 
		#region  InitializeComponent
		#region InitializeComponent
		/// <summary>
		/// Builds the layout and attaches event handlers for the delay combo, the two hidden add
		/// and remove buttons, OK, and the Save As and Load From menu items.
		/// </summary>
		private void InitializeComponent() {
			this.groupBox_DeviceList = new System.Windows.Forms.GroupBox();
			this.label_SecondsDelayBeforeTitration = new System.Windows.Forms.Label();
			this.comboBoxEdit_SecondsDelayBeforeTitration = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices = new System.Windows.Forms.Label();
			this.gridControl_DeviceList = new DevExpress.XtraGrid.GridControl();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.simpleButton_Remove_Device = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButton_Add_Device = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButton_Ok = new DevExpress.XtraEditors.SimpleButton();
			this.barManager1 = new DevExpress.XtraBars.BarManager();
			this.bar1 = new DevExpress.XtraBars.Bar();
			this.barButtonItem_SaveAs = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem_LoadFrom = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.groupBox_DeviceList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_SecondsDelayBeforeTitration.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl_DeviceList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox_DeviceList
			// 
			this.groupBox_DeviceList.Controls.Add(this.label_SecondsDelayBeforeTitration);
			this.groupBox_DeviceList.Controls.Add(this.comboBoxEdit_SecondsDelayBeforeTitration);
			this.groupBox_DeviceList.Controls.Add(this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices);
			this.groupBox_DeviceList.Controls.Add(this.gridControl_DeviceList);
			this.groupBox_DeviceList.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(136)));
			this.groupBox_DeviceList.Location = new System.Drawing.Point(8, 40);
			this.groupBox_DeviceList.Name = "groupBox_DeviceList";
			this.groupBox_DeviceList.Size = new System.Drawing.Size(857, 259);
			this.groupBox_DeviceList.TabIndex = 9;
			this.groupBox_DeviceList.TabStop = false;
			this.groupBox_DeviceList.Text = "設備列表";
			// 
			// label_SecondsDelayBeforeTitration
			// 
			this.label_SecondsDelayBeforeTitration.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(136)));
			this.label_SecondsDelayBeforeTitration.Location = new System.Drawing.Point(72, 168);
			this.label_SecondsDelayBeforeTitration.Name = "label_SecondsDelayBeforeTitration";
			this.label_SecondsDelayBeforeTitration.Size = new System.Drawing.Size(184, 23);
			this.label_SecondsDelayBeforeTitration.TabIndex = 5;
			this.label_SecondsDelayBeforeTitration.Text = "滴定前的延遲秒數";
			// 
			// comboBoxEdit_SecondsDelayBeforeTitration
			// 
			this.comboBoxEdit_SecondsDelayBeforeTitration.EditValue = "SecondsDelayBeforeTitration";
			this.comboBoxEdit_SecondsDelayBeforeTitration.Location = new System.Drawing.Point(288, 168);
			this.comboBoxEdit_SecondsDelayBeforeTitration.Name = "comboBoxEdit_SecondsDelayBeforeTitration";
			this.comboBoxEdit_SecondsDelayBeforeTitration.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																			  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_SecondsDelayBeforeTitration.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_SecondsDelayBeforeTitration.Size = new System.Drawing.Size(160, 26);
			this.comboBoxEdit_SecondsDelayBeforeTitration.TabIndex = 4;
			this.comboBoxEdit_SecondsDelayBeforeTitration.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_SecondsDelayBeforeTitration_Validating);
			this.comboBoxEdit_SecondsDelayBeforeTitration.Validated += new System.EventHandler(this.comboBoxEdit_SecondsDelayBeforeTitration_Validated);
			this.comboBoxEdit_SecondsDelayBeforeTitration.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_SecondsDelayBeforeTitration_SelectedIndexChanged);
			// 
			// label_CloseAndRestartTheSoftwareToUpdateAvailableDevices
			// 
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices.Enabled = false;
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(136)));
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices.Location = new System.Drawing.Point(8, 216);
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices.Name = "label_CloseAndRestartTheSoftwareToUpdateAvailableDevices";
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices.Size = new System.Drawing.Size(760, 23);
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices.TabIndex = 3;
			this.label_CloseAndRestartTheSoftwareToUpdateAvailableDevices.Text = "關閉並重新執行程式可更新的設備內容";
			// 
			// gridControl_DeviceList
			// 
			this.gridControl_DeviceList.EmbeddedNavigator.Name = "";
			this.gridControl_DeviceList.Location = new System.Drawing.Point(13, 20);
			this.gridControl_DeviceList.MainView = this.gridView1;
			this.gridControl_DeviceList.Name = "gridControl_DeviceList";
			this.gridControl_DeviceList.Size = new System.Drawing.Size(819, 124);
			this.gridControl_DeviceList.TabIndex = 2;
			this.gridControl_DeviceList.Text = "Device List";
			// 
			// gridView1
			// 
			this.gridView1.GridControl = this.gridControl_DeviceList;
			this.gridView1.Name = "gridView1";
			this.gridView1.OptionsView.ShowGroupPanel = false;
			// 
			// simpleButton_Remove_Device
			// 
			this.simpleButton_Remove_Device.Location = new System.Drawing.Point(200, 336);
			this.simpleButton_Remove_Device.Name = "simpleButton_Remove_Device";
			this.simpleButton_Remove_Device.Size = new System.Drawing.Size(140, 24);
			this.simpleButton_Remove_Device.TabIndex = 1;
			this.simpleButton_Remove_Device.Text = "Remove Device";
			this.simpleButton_Remove_Device.Visible = false;
			this.simpleButton_Remove_Device.Click += new System.EventHandler(this.simpleButton_Remove_usedDetector_Click);
			// 
			// simpleButton_Add_Device
			// 
			this.simpleButton_Add_Device.Location = new System.Drawing.Point(16, 336);
			this.simpleButton_Add_Device.Name = "simpleButton_Add_Device";
			this.simpleButton_Add_Device.Size = new System.Drawing.Size(133, 24);
			this.simpleButton_Add_Device.TabIndex = 0;
			this.simpleButton_Add_Device.Text = "Add Device";
			this.simpleButton_Add_Device.Visible = false;
			this.simpleButton_Add_Device.Click += new System.EventHandler(this.simpleButton_Add_usedDetector_Click);
			// 
			// simpleButton_Ok
			// 
			this.simpleButton_Ok.Location = new System.Drawing.Point(416, 328);
			this.simpleButton_Ok.Name = "simpleButton_Ok";
			this.simpleButton_Ok.Size = new System.Drawing.Size(100, 32);
			this.simpleButton_Ok.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.ControlText);
			this.simpleButton_Ok.TabIndex = 10;
			this.simpleButton_Ok.Text = "OK";
			this.simpleButton_Ok.Click += new System.EventHandler(this.simpleButton_Ok_Click);
			// 
			// barManager1
			// 
			this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
																			 this.bar1});
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																				  this.barButtonItem_SaveAs,
																				  this.barButtonItem_LoadFrom});
			this.barManager1.MainMenu = this.bar1;
			this.barManager1.MaxItemId = 2;
			// 
			// bar1
			// 
			this.bar1.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.bar1.Appearance.Options.UseFont = true;
			this.bar1.BarName = "Custom 1";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_SaveAs),
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_LoadFrom)});
			this.bar1.OptionsBar.MultiLine = true;
			this.bar1.OptionsBar.UseWholeRow = true;
			this.bar1.Text = "Custom 1";
			// 
			// barButtonItem_SaveAs
			// 
			this.barButtonItem_SaveAs.Caption = "另存設定及校正資料";
			this.barButtonItem_SaveAs.Id = 0;
			this.barButtonItem_SaveAs.Name = "barButtonItem_SaveAs";
			this.barButtonItem_SaveAs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_SaveAs_ItemClick);
			// 
			// barButtonItem_LoadFrom
			// 
			this.barButtonItem_LoadFrom.Caption = "載入設定及校正資料";
			this.barButtonItem_LoadFrom.Id = 1;
			this.barButtonItem_LoadFrom.Name = "barButtonItem_LoadFrom";
			this.barButtonItem_LoadFrom.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_LoadFrom_ItemClick);
			// 
			// Configure_LocalInstrumentDevices
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(880, 382);
			this.ControlBox = false;
			this.Controls.Add(this.simpleButton_Ok);
			this.Controls.Add(this.groupBox_DeviceList);
			this.Controls.Add(this.simpleButton_Add_Device);
			this.Controls.Add(this.simpleButton_Remove_Device);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Configure_LocalInstrumentDevices";
			this.Text = "Configure_LocalInstrumentDevices";
			this.Load += new System.EventHandler(this.Configure_LocalInstrumentDevices_Load);
			this.groupBox_DeviceList.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_SecondsDelayBeforeTitration.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl_DeviceList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		// **********************************************************
		#region Form_Load


		void Configure_LocalInstrumentDevices_Load(object sender, System.EventArgs e) {

			// The three device names are taken from Device.Get_OEM_DeviceName, so validation
			// compares the cell value against those same strings.
			repositoryItemComboBox_DeviceType = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox(); 
			repositoryItemComboBox_DeviceType.Items.Add(Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP9401));
			repositoryItemComboBox_DeviceType.Items.Add(Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP401));
			repositoryItemComboBox_DeviceType.Items.Add(Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP411));
			repositoryItemComboBox_DeviceType.AutoHeight = false;
			repositoryItemComboBox_DeviceType.Name = "repositoryItemComboBox_DeviceType";


			repositoryItemComboBox_PCPortType = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox(); 
			// Lists every name in enum_PCPortType, but the CustomRowCellEdit handler replaces
			// these items per row before the editor is used.
			repositoryItemComboBox_PCPortType.Items.AddRange(System.Enum.GetNames(typeof(Device.enum_PCPortType)));
			repositoryItemComboBox_PCPortType.AutoHeight = false;
			repositoryItemComboBox_PCPortType.Name = "repositoryItemComboBox_PCPortType";


			repositoryItemComboBox_PCInterfacePos = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox(); 
			// Items are ints, not strings, so the validation handler's Contains check, which uses
			// Equals, matches only boxed int values.
			for(int i=1; i<=20; i++) {
				repositoryItemComboBox_PCInterfacePos.Items.Add(i);				
			} 
			repositoryItemComboBox_PCInterfacePos.AutoHeight = false;
			repositoryItemComboBox_PCInterfacePos.Name = "repositoryItemComboBox_PCInterfacePos";

			
			// The delay choices are the ints 0 to 60 inclusive; a stored delay of 30 matches item
			// 30 and passes the Validating check.
			for(int i=0; i<=60; i++) {
				comboBoxEdit_SecondsDelayBeforeTitration.Properties.Items.Add(i);				
			} 
			// Replaces the placeholder text set in InitializeComponent with the list's stored
			// delay, which must be one of the ints 0 to 60 to pass the Validating check later.
			comboBoxEdit_SecondsDelayBeforeTitration.EditValue  =  used_DeviceList.secondsDelayBeforeTitration;
			
			gridView_DeviceList	=	(DevExpress.XtraGrid.Views.Grid.GridView) gridControl_DeviceList.MainView;
			this.gridControl_DeviceList.CreateControl();
			
			// Must follow the assignment of gridView_DeviceList and the repository items above,
			// since the configuration and the handlers it attaches read them.
			this.DO_Load_gridControl_DeviceList(); // DO LAST
		}
		#endregion

		// **********************************************************
		#region gridControl DeviceList

		void DO_Load_gridControl_DeviceList() {
			// With sorting off, visible row order follows the list order, which the MouseDown
			// handler relies on when it uses the row handle as a list index.
			gridView_DeviceList.OptionsCustomization.AllowSort								=	false;
			gridView_DeviceList.OptionsSelection.MultiSelect								=	false;
			gridView_DeviceList.GroupPanelText												=	"";
			gridView_DeviceList.OptionsView.ColumnAutoWidth												=	true;
			gridView_DeviceList.OptionsView.ShowGroupPanel									=	false;
			gridView_DeviceList.OptionsView.ShowGroupPanel									=	false;

			gridView_DeviceList.DetailHeight												=	100;

			// Hides every generated column first, so only the eight named below are shown and any
			// other property of the list items stays hidden.
			for (int i=0; i<gridView_DeviceList.Columns.Count; i++) {
				gridView_DeviceList.Columns[i].VisibleIndex =  -1;
			}





			// Each name must match a property of the list items that the grid turned into a
			// column; a misspelt name would leave the indexer with no column to return.
			gridView_DeviceList.Columns["IndexInList_1_Based"].VisibleIndex						=	0;
			gridView_DeviceList.Columns["IndexInList_1_Based"].Width						=	30;
			gridView_DeviceList.Columns["IndexInList_1_Based"].Caption						=	"#";
			
			gridView_DeviceList.Columns["PCInterfacePos_1_Based"].VisibleIndex						=	1;
			gridView_DeviceList.Columns["PCInterfacePos_1_Based"].Width						=	120;
			gridView_DeviceList.Columns["PCInterfacePos_1_Based"].Caption						=	"位置";
			
			gridView_DeviceList.Columns["ExpectedDeviceType"].VisibleIndex				=	2;
			gridView_DeviceList.Columns["ExpectedDeviceType"].Width						=	120;
			gridView_DeviceList.Columns["ExpectedDeviceType"].Caption					=	"設備型式";
			
			gridView_DeviceList.Columns["PCPortType"].VisibleIndex						=	3;
			gridView_DeviceList.Columns["PCPortType"].Width								=	120;
			gridView_DeviceList.Columns["PCPortType"].Caption							=	"PC連線型式";
			
			gridView_DeviceList.Columns["SubType"].VisibleIndex							=	4;
			gridView_DeviceList.Columns["SubType"].Width								=	180;
			gridView_DeviceList.Columns["SubType"].Caption								=	"設備細分型式";

			gridView_DeviceList.Columns["NeedConfirmToStart"].VisibleIndex				=	5;
			gridView_DeviceList.Columns["NeedConfirmToStart"].Width						=	50;
			gridView_DeviceList.Columns["NeedConfirmToStart"].Caption					=	"滴定前確認";

			gridView_DeviceList.Columns["CalibrationData"].VisibleIndex				=	6;
			gridView_DeviceList.Columns["CalibrationData"].Width						=	150;
			gridView_DeviceList.Columns["CalibrationData"].Caption					=	"校正資料及滴定設定";

			gridView_DeviceList.Columns["AdvanceSetting"].VisibleIndex				=	7;
			gridView_DeviceList.Columns["AdvanceSetting"].Width						=	100;
			gridView_DeviceList.Columns["AdvanceSetting"].Caption					=	"AD/DA 進階設定";


			// These handlers are attached here and not in the designer because the view's columns
			// and the repository items only exist after loading.
			gridView_DeviceList.CustomRowCellEdit		+=	new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.On_CustomRowCellEdit_gridView_DeviceList);
			gridView_DeviceList.ValidatingEditor		+=	new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.On_ValidatingEditor_gridView_DeviceList);
			
			gridView_DeviceList.CustomDrawCell			+=	new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView_DeviceList_CustomDrawCell);
			gridView_DeviceList.MouseDown				+=	new System.Windows.Forms.MouseEventHandler(this.gridView_DeviceList_MouseDown);
			gridView_DeviceList.ShownEditor				+=	new System.EventHandler(this.gridView_DeviceList_ShownEditor);
			gridView_DeviceList.ShowingEditor			+=	new System.ComponentModel.CancelEventHandler(this.gridView_DeviceList_ShowingEditor);

						
			// These widths are set after the ones above and override them; with ColumnAutoWidth
			// on, the grid treats them as proportions of the available width.
			gridView_DeviceList.Columns["IndexInList_1_Based"].		Width			= 	20;
			gridView_DeviceList.Columns["ExpectedDeviceType"].		Width			= 	50;
			gridView_DeviceList.Columns["PCPortType"].				Width			= 	50;
			
			gridView_DeviceList.Columns["PCInterfacePos_1_Based"].	Width			= 	30;
			gridView_DeviceList.Columns["SubType"].					Width			= 	50;
			gridView_DeviceList.Columns["NeedConfirmToStart"].		Width			= 	50;
			gridView_DeviceList.Columns["CalibrationData"].			Width			= 	150;
		}

		
		/// <summary>
		/// Chooses the editor per cell; columns not listed here keep the grid's default editor.
		/// </summary>
		void On_CustomRowCellEdit_gridView_DeviceList(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e) {
			#region On_DataStandardSample_CustomRowCellEdit
			DevExpress.XtraGrid.Views.Grid.GridView view =  (DevExpress.XtraGrid.Views.Grid.GridView) sender;
			
			Used_Device device  =  (Used_Device) view.GetRow(e.RowHandle);
					
			if (e.Column.FieldName == "ExpectedDeviceType") {
				e.RepositoryItem = this.repositoryItemComboBox_DeviceType;	
			} else if (e.Column.FieldName == "SubType") {
				// The sub-type choices depend on the device's type, so the device builds its own
				// combo for each row.
				DevExpress.XtraEditors.Repository.RepositoryItemComboBox comboBoxEdit = device.Get_repositoryItemComboBox_SubType();
				e.RepositoryItem = comboBoxEdit;		
			} else if (e.Column.FieldName == "PCPortType") {
				// Negative or out-of-range handles get no custom editor, because device would not
				// be an entry of the list.
				if (e.RowHandle >= 0 && e.RowHandle < used_DeviceList.Count)	{
					this.repositoryItemComboBox_PCPortType.Items.Clear();
					// Each of the three device types currently offers only USB; a device of any
					// other type leaves the list empty.
					if (device.expectedDeviceType == Device.enum_DeviceType.MP9401) {
						this.repositoryItemComboBox_PCPortType.Items.Add(Device.enum_PCPortType.USB);
					} else if (device.expectedDeviceType == Device.enum_DeviceType.MP401) {
						this.repositoryItemComboBox_PCPortType.Items.Add(Device.enum_PCPortType.USB);
					} else if (device.expectedDeviceType == Device.enum_DeviceType.MP411) {
						this.repositoryItemComboBox_PCPortType.Items.Add(Device.enum_PCPortType.USB);
					}
					e.RepositoryItem = this.repositoryItemComboBox_PCPortType;
				}
			} else if (e.Column.FieldName == "PCInterfacePos_1_Based") {
				e.RepositoryItem = this.repositoryItemComboBox_PCInterfacePos;		
			} else if (e.Column.FieldName == "CalibrationData") {
				// The calibration cell is drawn by CustomDrawCell and opens a dialog on click;
				// ShowingEditor also cancels editing for it.
				e.RepositoryItem = null;
			}
			
			#endregion
		}

	    /// <summary>
	    /// Runs on every keystroke or selection because the editor events call ValidateEditor;
	    /// setting Valid to false keeps the editor open and shows ErrorText.
	    /// </summary>
	    void On_ValidatingEditor_gridView_DeviceList(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e) {
			#region On_ValidatingEditor_gridView_DeviceList
			
			DevExpress.XtraGrid.Views.Grid.GridView view = (DevExpress.XtraGrid.Views.Grid.GridView) sender;
			// Outside 0 to Count minus one, such as for a negative row handle, no device exists to
			// update, so the value is neither checked nor applied.
			if (view.FocusedRowHandle < 0 || view.FocusedRowHandle >= used_DeviceList.Count) {
				return;
			}
			Used_Device device  =  (Used_Device) view.GetRow(view.FocusedRowHandle);
			
			if (view.FocusedColumn.FieldName == "ExpectedDeviceType") {
				// The value must equal one of the three OEM names exactly; anything typed that is
				// not in the list is rejected.
				if  (!this.repositoryItemComboBox_DeviceType.Items.Contains(e.Value))	{
					e.ErrorText = "The specified Device type is not supported, use available one instead";
					e.Valid = false;
				} else {
					string deviceTypeString = System.Convert.ToString(e.Value);
					if (deviceTypeString == Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP9401)) {
						// Changing the device type also resets the port to USB and then recomputes
						// the sub-type data, so a type change never keeps settings from the old
						// type.
						device.ExpectedDeviceType  =  Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP9401);
						device.PCPortType = Device.enum_PCPortType.USB.ToString();
					} else if (deviceTypeString == Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP401)) {
						device.ExpectedDeviceType  =  Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP401);
						device.PCPortType = Device.enum_PCPortType.USB.ToString();
					} else if (deviceTypeString == Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP411)) {
						device.ExpectedDeviceType  =  Device.Get_OEM_DeviceName(Device.enum_DeviceType.MP411);
						device.PCPortType = Device.enum_PCPortType.USB.ToString();
					}
					device.SetSubTypeData();
				}

			} else if (view.FocusedColumn.FieldName == "SubType") {
				// Checked against the focused device's own sub-type list, built for its current
				// type.
				DevExpress.XtraEditors.Repository.RepositoryItemComboBox comboBoxEdit = device.Get_repositoryItemComboBox_SubType();
				
				if  (!comboBoxEdit.Items.Contains(e.Value))	{
					e.ErrorText = "The specified Device Sub type is not supported, use available one instead";
					e.Valid = false;
					return;
				}
				device.SubType  =  System.Convert.ToString(e.Value);
				device.SetSubTypeData();
			} else if (view.FocusedColumn.FieldName == "PCPortType") {
				// Only checked here; no field of the device is set in this branch.
				if  (!this.repositoryItemComboBox_PCPortType.Items.Contains(e.Value))	{
					e.ErrorText = "The specified PC Port type is not supported, use available one instead";
					e.Valid = false;
					return;
				}
			} else if (view.FocusedColumn.FieldName == "PCInterfacePos_1_Based") {
				if  (!this.repositoryItemComboBox_PCInterfacePos.Items.Contains(e.Value))	{
					e.ErrorText = "The specified PC Interface Position is not supported, use available one instead";
					e.Valid = false;
					return;
				}
				// Convert.ToInt32 turns the boxed item, for example 5, into position 5 on the
				// device.
				device.PCInterfacePos_1_Based  =  System.Convert.ToInt32(e.Value);
			} else {
				return;
			}
			#endregion
		}

		
		/// <summary>
		/// Paints the word Edit in blue over the calibration cell, and Handled stops the grid
		/// drawing its own content there; other cells draw normally.
		/// </summary>
		private void gridView_DeviceList_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e) {
			if (e.Column.FieldName == "CalibrationData") {
				#region CalibrationData
					Font  	font			=	GraphicRelateds.GetFont(e.Graphics, e.Bounds, "Edit", 2, this.mainForm.Font);
					e.Graphics.DrawString("Edit",   font,   new System.Drawing.SolidBrush(Color.Blue),   e.Bounds);
					e.Handled = true;
				#endregion
			} else {
				e.Handled = false;
			}
		}


		/// <summary>
		/// Hit-testing uses the mouse position relative to the grid, and only clicks inside a data
		/// cell are handled.
		/// </summary>
		private void gridView_DeviceList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo 	gridHitInfo 	= 	gridView_DeviceList.CalcHitInfo(new Point(e.X, e.Y));
			if (!gridHitInfo.InRowCell) {
				return;
			}
			if (gridHitInfo.Column.FieldName == "CalibrationData") {
				// The row handle is used directly as an index into used_DeviceList; the sub-dialog
				// gets that device's calibration list and edits it in place.
				CalibrationDataForm calibrationDataForm  =  new CalibrationDataForm(this.used_DeviceList[gridHitInfo.RowHandle].calibrationDataList, mainForm);
				calibrationDataForm.ShowDialog();
			} else if (gridHitInfo.Column.FieldName == "AdvanceSetting") {
				AD_DA_AdvanceSettingForm aD_DA_AdvanceSettingForm  =  new AD_DA_AdvanceSettingForm(this.used_DeviceList[gridHitInfo.RowHandle], mainForm);
				aD_DA_AdvanceSettingForm.ShowDialog();
			}
		}
		
			
		private void simpleButton_Add_usedDetector_Click(object sender, System.EventArgs e) {
			// Each added device starts as an MP401 with the ch6_24bit sub-type and is added to the
			// bound list, which the grid shows as a new row.
			Used_Device device  =  new Used_Device(this.used_DeviceList, Device.enum_DeviceType.MP401, MP401.enum_SubType.ch6_24bit, true);
			used_DeviceList.Add(device);
		}
		

		private void simpleButton_Remove_usedDetector_Click(object sender, System.EventArgs e) {
			// Removal is refused while only one device remains, so the list is never emptied from
			// here.
			if (used_DeviceList.Count == 1) {
				MessageBox.Show("At least One Detector have to be used");
				return;
			}
			
			if (gridView_DeviceList.FocusedRowHandle < 0) {
				MessageBox.Show("No Used Device selected");
				return;
			}
			
			DevExpress.XtraGrid.Views.Grid.GridView 	view	=	gridView_DeviceList;
			Used_Device 				device  = 	(Used_Device) view.GetRow(view.FocusedRowHandle);
			used_DeviceList.Remove(device);
			// Refreshes the grid so the removed row disappears.
			gridControl_DeviceList.RefreshDataSource();
		}
		
		
		/// <summary>
		/// Subscribes the active editor each time one opens, so every change re-runs validation
		/// while the user types or picks.
		/// </summary>
		private void gridView_DeviceList_ShownEditor(object sender, System.EventArgs e) {
			#region gridView_ShownEditor
			
			DevExpress.XtraEditors.BaseEdit editor = gridView_DeviceList.ActiveEditor;
			editor.TextChanged               += new System.EventHandler(this.gridView_DeviceList_editor_TextChanged);
			editor.EditValueChanged			+=	editor_EditValueChanged;
			// The type is checked by name, so only an editor whose type is exactly ComboBoxEdit
			// gets the SelectedIndexChanged hook.
			if (editor.GetType().Name == "ComboBoxEdit") {
				((DevExpress.XtraEditors.ComboBoxEdit) editor).SelectedIndexChanged +=	this.editor_SelectedIndexChanged;
			}
			#endregion
		}
        
		
		/// <summary>
		/// Editing is blocked in the two columns that act as buttons, so a click there opens a
		/// dialog and no text editor.
		/// </summary>
		void gridView_DeviceList_ShowingEditor(object sender, CancelEventArgs e) {
			if (gridView_DeviceList.FocusedColumn.FieldName == "CalibrationData" || gridView_DeviceList.FocusedColumn.FieldName == "AdvanceSetting")
				e.Cancel = true;
		}
			
		
		/// <summary>
		/// ValidateEditor raises ValidatingEditor, which checks the value and, for most columns,
		/// writes it into the device.
		/// </summary>
		private void gridView_DeviceList_editor_TextChanged(object sender, System.EventArgs e) {
			gridView_DeviceList.ValidateEditor(); 
		}

		void editor_EditValueChanged(object sender, System.EventArgs e) {
			gridView_DeviceList.ValidateEditor(); 
		}

		void  editor_SelectedIndexChanged(object sender, EventArgs e)  {
			gridView_DeviceList.ValidateEditor(); 
		}

		/// <summary>
		/// DoValidate runs Validating and then, if not cancelled, Validated, so choosing from the
		/// list stores the delay at once instead of when focus leaves.
		/// </summary>
		private void comboBoxEdit_SecondsDelayBeforeTitration_SelectedIndexChanged(object sender, EventArgs e) {
			// this to call ValidateEditor ...
			this.comboBoxEdit_SecondsDelayBeforeTitration.DoValidate();
		}
		

		/// <summary>
		/// Rejects any edit value not equal to one of the ints 0 to 60; cancelling keeps focus in
		/// the combo until a listed value is chosen.
		/// </summary>
		private void comboBoxEdit_SecondsDelayBeforeTitration_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			if  (!comboBoxEdit_SecondsDelayBeforeTitration.Properties.Items.Contains(comboBoxEdit_SecondsDelayBeforeTitration.EditValue))	{
				MessageBox.Show("須使用選單有提供的數值");
				e.Cancel = true;
			} 
		}

		/// <summary>
		/// Validated follows only a Validating that was not cancelled, so the value converted here
		/// is always one of the listed ints.
		/// </summary>
		private void comboBoxEdit_SecondsDelayBeforeTitration_Validated(object sender, System.EventArgs e) {
			// confirm done, so save to the retain list
			used_DeviceList.secondsDelayBeforeTitration = System.Convert.ToInt32(comboBoxEdit_SecondsDelayBeforeTitration.EditValue);
		}
		#endregion

		// **********************************************************
		#region simpleButton_Ok
		private void simpleButton_Ok_Click(object sender, System.EventArgs e) {
			// Writes to a fixed file name in the system directory; FileMode.Create replaces any
			// existing file, and FileShare.Read lets other readers open it meanwhile.
			string 	fileName 	= 	this.mainForm.systemDirectory + "\\" + "LocalInstrumentDevices.bin";
			Stream		stream		=	new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);

			IFormatter 	formatter 	= 	new BinaryFormatter(); 
			// Serializes the main form's device list, not the list passed to this dialog.
			mainForm.used_DeviceList.Serialize(stream, formatter); 
			stream.Close();

			// Setting DialogResult closes the modal dialog; with the control box hidden, OK is the
			// only visible way to close it.
			this.DialogResult = DialogResult.OK;
		}
		#endregion

		// **********************************************************
		#region Save / Load
		private void barButtonItem_SaveAs_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
			Stream 	myStream 	= 	null;
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();
			
			// The filter limits the dialog to the .set_cal extension, the same one Load From looks
			// for.
			saveFileDialog1.Filter = "Setting & Calibration files (*.set_cal)|*.set_cal";
			saveFileDialog1.FilterIndex = 1 ;
			saveFileDialog1.RestoreDirectory = false;
			// Starts in the UserSettings folder under the system directory; RestoreDirectory false
			// leaves the process's current folder wherever the user navigated.
			saveFileDialog1.InitialDirectory = this.mainForm.systemDirectory + "\\" + "UserSettings";
			
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)	{
				myStream = saveFileDialog1.OpenFile();
				if(myStream != null) {
					IFormatter 	formatter 	= 	new BinaryFormatter(); 
					this.mainForm.used_DeviceList.Serialize(myStream, formatter); 
					myStream.Close();
				}
				// This message is shown whenever the user confirms the dialog, whether or not a
				// stream was returned.
				MessageBox.Show("已儲存");
			}
		}

		/// <summary>
		/// Loading is handed to the main form; this dialog then refreshes the grid and re-reads the
		/// delay from its own used_DeviceList.
		/// </summary>
		private void barButtonItem_LoadFrom_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			
			openFileDialog1.Filter = "Setting & Calibration files (*.set_cal)|*.set_cal";
			openFileDialog1.FilterIndex = 1 ;
			openFileDialog1.RestoreDirectory = false;
			openFileDialog1.DefaultExt = "set_cal";
			openFileDialog1.InitialDirectory = this.mainForm.systemDirectory + "\\" + "UserSettings";
			
			if(openFileDialog1.ShowDialog() == DialogResult.OK)	{
				string  fileName = openFileDialog1.FileName;
				this.mainForm.LoadFromFile_Used_DeviceList(fileName);
				this.gridControl_DeviceList.RefreshDataSource();
				// Setting EditValue in code makes the combo show the loaded delay.
				this.comboBoxEdit_SecondsDelayBeforeTitration.EditValue  =  used_DeviceList.secondsDelayBeforeTitration;
			}
		}

		#endregion

	}
}
