/*
 * Lets the user edit one detector's PRCS settings (noise amplitude, noise frequency, baseline
 * drift, and minimum and maximum peak area, width and height) through nine combo boxes. On load
 * the form copies the detector's values into a PRCS object of its own through
 * CopyFrom_NoiseLevels, and UpdateControls fills each combo's drop-down list and shows the current
 * value. Every combo follows the same chain: a value change calls DoValidate, the Validating
 * handler parses and range-checks the value and cancels on bad input, and the Validated handler
 * stores the accepted value in the working PRCS. OK (only when something changed) and Apply hand
 * the working object to the detector and rerun peak identification. The Edit menu copies the
 * settings to a file in the system directory, pastes them back, or pushes them to the same
 * detector in every sample run on the sequence form.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using DevExpress.XtraGrid.Columns;

namespace ProTitration
{
	/// <summary>
	/// PRCS 的摘要描述。
	/// </summary>
	public class PRCSForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Found through the detector's parent chain in the constructor; its mainForm supplies the
        /// directory for Copy and Paste, and its curSampleRunList drives apply-to-all.
        /// </summary>
        public SequenceForm sequenceForm = null;
        /// <summary>
        /// Read only by the two MouseEnter handlers, which stamp the time of the latest user
        /// interaction on it.
        /// </summary>
        public SampleRun sampleRun = null;

		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarSubItem Edit_barSubItem;
        
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_MaxPeakHeight;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_MaxPeakWidth;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_MaxPeakArea;
		private System.Windows.Forms.Label label_MaxPeakHeight_Unit;
		private System.Windows.Forms.Label label_MaxPeakWidth_Unit;
		private System.Windows.Forms.Label label_MaxPeakArea_Unit;
		private System.Windows.Forms.Label label_MaxPeakHeight;
		private System.Windows.Forms.Label label_MaxPeakArea;
		private System.Windows.Forms.Label label_MaxPeakWidth;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_MinPeakHeight;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_MinPeakWidth;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_MinPeakArea;
		private System.Windows.Forms.Label label_MinPeakHeight_Unit;
		private System.Windows.Forms.Label label_MinPeakWidth_Unit;
		private System.Windows.Forms.Label label_MinPeakArea_Unit;
		private System.Windows.Forms.Label label_MinPeakHeight;
		private System.Windows.Forms.Label label_MinPeakArea;
		private System.Windows.Forms.Label label_MinPeakWidth;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_BaseLineDrift;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_NoiseFrequency;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_NoiseAmplititude;
		private System.Windows.Forms.Label label_BaseLineDrift_Unit;
		private System.Windows.Forms.Label label_NoiseFrequency_Unit;
		private System.Windows.Forms.Label label_NoiseAmplititude_Unit;
		private System.Windows.Forms.Label label_BaseLineDrift;
		private System.Windows.Forms.Label label_NoiseFrequency;
		private System.Windows.Forms.Label label_NoiseAmplititude;


        /// <summary>
        /// Working copy edited by the combo boxes; it is created in PRCSForm_Load, so it is null
        /// until the form has loaded. The Validated handlers write here, and the min/max
        /// cross-checks read the opposite bound from here rather than from the other combo.
        /// </summary>
        public PRCS pRCS = null;

        /// <summary>
        /// The detector being edited; its pRCS is replaced only by OK or Apply, and its IndexInList
        /// selects the matching detector in each sample run during apply-to-all.
        /// </summary>
        public DetectorData detectorData = null;
        public SampleRunForm sampleRunForm = null;
		private DevExpress.XtraEditors.SimpleButton OK_simpleButton;
		private DevExpress.XtraEditors.SimpleButton Cancel_simpleButton;
		private DevExpress.XtraEditors.SimpleButton Apply_simpleButton;
        private DevExpress.XtraBars.BarButtonItem Copy_barButtonItem;
        private DevExpress.XtraBars.BarButtonItem Paste_barButtonItem;
        private DevExpress.XtraBars.BarButtonItem ApplyToAllSamples_barButtonItem;
		/// <summary>
		/// Backing field for MemberModified; it starts false for each new form.
		/// </summary>
		private bool memberModified = false;

		/// <summary>
		/// 設計工具所需的變數。
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Set on the first Load so that a repeated Load event does not rebuild the working copy
        /// and discard edits already made.
        /// </summary>
        public bool loaded = false;

		public delegate void UpdateControls_Delegate();
        /// <summary>
        /// Bound to UpdateControls in PRCSForm_Load and null before that.
        /// </summary>
        public UpdateControls_Delegate updateControls_Delegate = null;

        /// <summary>
        /// detectorData must not be null, since its parent lookup runs at once; the working PRCS
        /// copy is made later, in the Load event.
        /// </summary>
        public PRCSForm(DetectorData detectorData)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.detectorData = detectorData;

            sequenceForm = (SequenceForm)detectorData.Get_ParentObject("SequenceForm");
        }

		/// <summary>
		/// 清除任何使用中的資源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// 此為設計工具所需的方法 - 勿使用程式碼編輯器
		/// 修改這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{
			this.barManager1 = new DevExpress.XtraBars.BarManager();
			this.bar1 = new DevExpress.XtraBars.Bar();
			this.Edit_barSubItem = new DevExpress.XtraBars.BarSubItem();
			this.Copy_barButtonItem = new DevExpress.XtraBars.BarButtonItem();
			this.Paste_barButtonItem = new DevExpress.XtraBars.BarButtonItem();
			this.ApplyToAllSamples_barButtonItem = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.comboBoxEdit_MaxPeakHeight = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_MaxPeakWidth = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_MaxPeakArea = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_MaxPeakHeight_Unit = new System.Windows.Forms.Label();
			this.label_MaxPeakWidth_Unit = new System.Windows.Forms.Label();
			this.label_MaxPeakArea_Unit = new System.Windows.Forms.Label();
			this.label_MaxPeakHeight = new System.Windows.Forms.Label();
			this.label_MaxPeakArea = new System.Windows.Forms.Label();
			this.label_MaxPeakWidth = new System.Windows.Forms.Label();
			this.comboBoxEdit_MinPeakHeight = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_MinPeakWidth = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_MinPeakArea = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_MinPeakHeight_Unit = new System.Windows.Forms.Label();
			this.label_MinPeakWidth_Unit = new System.Windows.Forms.Label();
			this.label_MinPeakArea_Unit = new System.Windows.Forms.Label();
			this.label_MinPeakHeight = new System.Windows.Forms.Label();
			this.label_MinPeakArea = new System.Windows.Forms.Label();
			this.label_MinPeakWidth = new System.Windows.Forms.Label();
			this.comboBoxEdit_BaseLineDrift = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_NoiseFrequency = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_NoiseAmplititude = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_BaseLineDrift_Unit = new System.Windows.Forms.Label();
			this.label_NoiseFrequency_Unit = new System.Windows.Forms.Label();
			this.label_NoiseAmplititude_Unit = new System.Windows.Forms.Label();
			this.label_BaseLineDrift = new System.Windows.Forms.Label();
			this.label_NoiseFrequency = new System.Windows.Forms.Label();
			this.label_NoiseAmplititude = new System.Windows.Forms.Label();
			this.OK_simpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.Cancel_simpleButton = new DevExpress.XtraEditors.SimpleButton();
			this.Apply_simpleButton = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MaxPeakHeight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MaxPeakWidth.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MaxPeakArea.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MinPeakHeight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MinPeakWidth.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MinPeakArea.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_BaseLineDrift.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_NoiseFrequency.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_NoiseAmplititude.Properties)).BeginInit();
			this.SuspendLayout();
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
																				  this.Edit_barSubItem,
																				  this.Copy_barButtonItem,
																				  this.Paste_barButtonItem,
																				  this.ApplyToAllSamples_barButtonItem});
			this.barManager1.MainMenu = this.bar1;
			this.barManager1.MaxItemId = 5;
			// 
			// bar1
			// 
			this.bar1.BarName = "Custom 1";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																							  new DevExpress.XtraBars.LinkPersistInfo(this.Edit_barSubItem)});
			this.bar1.OptionsBar.MultiLine = true;
			this.bar1.OptionsBar.UseWholeRow = true;
			this.bar1.Text = "Custom 1";
			// 
			// Edit_barSubItem
			// 
			this.Edit_barSubItem.Caption = "編輯";
			this.Edit_barSubItem.Id = 1;
			this.Edit_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																										 new DevExpress.XtraBars.LinkPersistInfo(this.Copy_barButtonItem),
																										 new DevExpress.XtraBars.LinkPersistInfo(this.Paste_barButtonItem),
																										 new DevExpress.XtraBars.LinkPersistInfo(this.ApplyToAllSamples_barButtonItem)});
			this.Edit_barSubItem.Name = "Edit_barSubItem";
			// 
			// Copy_barButtonItem
			// 
			this.Copy_barButtonItem.Caption = "複製";
			this.Copy_barButtonItem.Id = 2;
			this.Copy_barButtonItem.Name = "Copy_barButtonItem";
			this.Copy_barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_Copy_ItemClick);
			// 
			// Paste_barButtonItem
			// 
			this.Paste_barButtonItem.Caption = "貼上";
			this.Paste_barButtonItem.Id = 3;
			this.Paste_barButtonItem.Name = "Paste_barButtonItem";
			this.Paste_barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_Paste_ItemClick);
			// 
			// ApplyToAllSamples_barButtonItem
			// 
			this.ApplyToAllSamples_barButtonItem.Caption = "套用到全部";
			this.ApplyToAllSamples_barButtonItem.Id = 4;
			this.ApplyToAllSamples_barButtonItem.Name = "ApplyToAllSamples_barButtonItem";
			this.ApplyToAllSamples_barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_ApplyToAllSamples_ItemClick);
			// 
			// comboBoxEdit_MaxPeakHeight
			// 
			this.comboBoxEdit_MaxPeakHeight.EditValue = "Max Peak Height";
			this.comboBoxEdit_MaxPeakHeight.Location = new System.Drawing.Point(648, 112);
			this.comboBoxEdit_MaxPeakHeight.Name = "comboBoxEdit_MaxPeakHeight";
			this.comboBoxEdit_MaxPeakHeight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_MaxPeakHeight.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_MaxPeakHeight.TabIndex = 55;
			this.comboBoxEdit_MaxPeakHeight.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_MaxPeakHeight_Validating);
			this.comboBoxEdit_MaxPeakHeight.Validated += new System.EventHandler(this.comboBoxEdit_MaxPeakHeight_Validated);
			this.comboBoxEdit_MaxPeakHeight.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_MaxPeakHeight_SelectedValueChanged);
			// 
			// comboBoxEdit_MaxPeakWidth
			// 
			this.comboBoxEdit_MaxPeakWidth.EditValue = "Max Peak Width";
			this.comboBoxEdit_MaxPeakWidth.Location = new System.Drawing.Point(648, 80);
			this.comboBoxEdit_MaxPeakWidth.Name = "comboBoxEdit_MaxPeakWidth";
			this.comboBoxEdit_MaxPeakWidth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_MaxPeakWidth.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_MaxPeakWidth.TabIndex = 54;
			this.comboBoxEdit_MaxPeakWidth.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_MaxPeakWidth_Validating);
			this.comboBoxEdit_MaxPeakWidth.Validated += new System.EventHandler(this.comboBoxEdit_MaxPeakWidth_Validated);
			this.comboBoxEdit_MaxPeakWidth.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_MaxPeakWidth_SelectedValueChanged);
			// 
			// comboBoxEdit_MaxPeakArea
			// 
			this.comboBoxEdit_MaxPeakArea.EditValue = "MaxPeakArea";
			this.comboBoxEdit_MaxPeakArea.Location = new System.Drawing.Point(648, 48);
			this.comboBoxEdit_MaxPeakArea.Name = "comboBoxEdit_MaxPeakArea";
			this.comboBoxEdit_MaxPeakArea.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_MaxPeakArea.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_MaxPeakArea.TabIndex = 53;
			this.comboBoxEdit_MaxPeakArea.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_MaxPeakArea_Validating);
			this.comboBoxEdit_MaxPeakArea.Validated += new System.EventHandler(this.comboBoxEdit_MaxPeakArea_Validated);
			this.comboBoxEdit_MaxPeakArea.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_MaxPeakArea_SelectedValueChanged);
			// 
			// label_MaxPeakHeight_Unit
			// 
			this.label_MaxPeakHeight_Unit.Location = new System.Drawing.Point(736, 112);
			this.label_MaxPeakHeight_Unit.Name = "label_MaxPeakHeight_Unit";
			this.label_MaxPeakHeight_Unit.Size = new System.Drawing.Size(40, 23);
			this.label_MaxPeakHeight_Unit.TabIndex = 52;
			this.label_MaxPeakHeight_Unit.Text = "(毫伏)";
			// 
			// label_MaxPeakWidth_Unit
			// 
			this.label_MaxPeakWidth_Unit.Location = new System.Drawing.Point(736, 80);
			this.label_MaxPeakWidth_Unit.Name = "label_MaxPeakWidth_Unit";
			this.label_MaxPeakWidth_Unit.Size = new System.Drawing.Size(48, 23);
			this.label_MaxPeakWidth_Unit.TabIndex = 51;
			this.label_MaxPeakWidth_Unit.Text = "(分)";
			// 
			// label_MaxPeakArea_Unit
			// 
			this.label_MaxPeakArea_Unit.Location = new System.Drawing.Point(736, 48);
			this.label_MaxPeakArea_Unit.Name = "label_MaxPeakArea_Unit";
			this.label_MaxPeakArea_Unit.Size = new System.Drawing.Size(56, 23);
			this.label_MaxPeakArea_Unit.TabIndex = 50;
			this.label_MaxPeakArea_Unit.Text = "(毫伏*秒)";
			// 
			// label_MaxPeakHeight
			// 
			this.label_MaxPeakHeight.Location = new System.Drawing.Point(552, 112);
			this.label_MaxPeakHeight.Name = "label_MaxPeakHeight";
			this.label_MaxPeakHeight.Size = new System.Drawing.Size(104, 23);
			this.label_MaxPeakHeight.TabIndex = 49;
			this.label_MaxPeakHeight.Text = "最大成分峰高度";
			// 
			// label_MaxPeakArea
			// 
			this.label_MaxPeakArea.Location = new System.Drawing.Point(552, 48);
			this.label_MaxPeakArea.Name = "label_MaxPeakArea";
			this.label_MaxPeakArea.Size = new System.Drawing.Size(104, 23);
			this.label_MaxPeakArea.TabIndex = 48;
			this.label_MaxPeakArea.Text = "最大成分峰面積";
			// 
			// label_MaxPeakWidth
			// 
			this.label_MaxPeakWidth.Location = new System.Drawing.Point(552, 80);
			this.label_MaxPeakWidth.Name = "label_MaxPeakWidth";
			this.label_MaxPeakWidth.Size = new System.Drawing.Size(112, 23);
			this.label_MaxPeakWidth.TabIndex = 47;
			this.label_MaxPeakWidth.Text = "最大成分峰寬度";
			// 
			// comboBoxEdit_MinPeakHeight
			// 
			this.comboBoxEdit_MinPeakHeight.EditValue = "Min Peak Height";
			this.comboBoxEdit_MinPeakHeight.Location = new System.Drawing.Point(408, 112);
			this.comboBoxEdit_MinPeakHeight.Name = "comboBoxEdit_MinPeakHeight";
			this.comboBoxEdit_MinPeakHeight.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_MinPeakHeight.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_MinPeakHeight.TabIndex = 46;
			this.comboBoxEdit_MinPeakHeight.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_MinPeakHeight_Validating);
			this.comboBoxEdit_MinPeakHeight.Validated += new System.EventHandler(this.comboBoxEdit_MinPeakHeight_Validated);
			this.comboBoxEdit_MinPeakHeight.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_MinPeakHeight_SelectedValueChanged);
			// 
			// comboBoxEdit_MinPeakWidth
			// 
			this.comboBoxEdit_MinPeakWidth.EditValue = "Min Peak Width";
			this.comboBoxEdit_MinPeakWidth.Location = new System.Drawing.Point(408, 80);
			this.comboBoxEdit_MinPeakWidth.Name = "comboBoxEdit_MinPeakWidth";
			this.comboBoxEdit_MinPeakWidth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_MinPeakWidth.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_MinPeakWidth.TabIndex = 45;
			this.comboBoxEdit_MinPeakWidth.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_MinPeakWidth_Validating);
			this.comboBoxEdit_MinPeakWidth.Validated += new System.EventHandler(this.comboBoxEdit_MinPeakWidth_Validated);
			this.comboBoxEdit_MinPeakWidth.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_MinPeakWidth_SelectedValueChanged);
			// 
			// comboBoxEdit_MinPeakArea
			// 
			this.comboBoxEdit_MinPeakArea.EditValue = "MinPeakArea";
			this.comboBoxEdit_MinPeakArea.Location = new System.Drawing.Point(408, 48);
			this.comboBoxEdit_MinPeakArea.Name = "comboBoxEdit_MinPeakArea";
			this.comboBoxEdit_MinPeakArea.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_MinPeakArea.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_MinPeakArea.TabIndex = 44;
			this.comboBoxEdit_MinPeakArea.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_MinPeakArea_Validating);
			this.comboBoxEdit_MinPeakArea.Validated += new System.EventHandler(this.comboBoxEdit_MinPeakArea_Validated);
			this.comboBoxEdit_MinPeakArea.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_MinPeakArea_SelectedValueChanged);
			// 
			// label_MinPeakHeight_Unit
			// 
			this.label_MinPeakHeight_Unit.Location = new System.Drawing.Point(496, 112);
			this.label_MinPeakHeight_Unit.Name = "label_MinPeakHeight_Unit";
			this.label_MinPeakHeight_Unit.Size = new System.Drawing.Size(40, 23);
			this.label_MinPeakHeight_Unit.TabIndex = 43;
			this.label_MinPeakHeight_Unit.Text = "(毫伏)";
			// 
			// label_MinPeakWidth_Unit
			// 
			this.label_MinPeakWidth_Unit.Location = new System.Drawing.Point(496, 80);
			this.label_MinPeakWidth_Unit.Name = "label_MinPeakWidth_Unit";
			this.label_MinPeakWidth_Unit.Size = new System.Drawing.Size(48, 23);
			this.label_MinPeakWidth_Unit.TabIndex = 42;
			this.label_MinPeakWidth_Unit.Text = "(分)";
			// 
			// label_MinPeakArea_Unit
			// 
			this.label_MinPeakArea_Unit.Location = new System.Drawing.Point(496, 48);
			this.label_MinPeakArea_Unit.Name = "label_MinPeakArea_Unit";
			this.label_MinPeakArea_Unit.Size = new System.Drawing.Size(56, 23);
			this.label_MinPeakArea_Unit.TabIndex = 41;
			this.label_MinPeakArea_Unit.Text = "(毫伏*秒)";
			// 
			// label_MinPeakHeight
			// 
			this.label_MinPeakHeight.Location = new System.Drawing.Point(272, 112);
			this.label_MinPeakHeight.Name = "label_MinPeakHeight";
			this.label_MinPeakHeight.Size = new System.Drawing.Size(112, 23);
			this.label_MinPeakHeight.TabIndex = 40;
			this.label_MinPeakHeight.Text = "最小成分峰高度";
			// 
			// label_MinPeakArea
			// 
			this.label_MinPeakArea.Location = new System.Drawing.Point(272, 48);
			this.label_MinPeakArea.Name = "label_MinPeakArea";
			this.label_MinPeakArea.Size = new System.Drawing.Size(128, 23);
			this.label_MinPeakArea.TabIndex = 39;
			this.label_MinPeakArea.Text = "最小成分峰面積";
			// 
			// label_MinPeakWidth
			// 
			this.label_MinPeakWidth.Location = new System.Drawing.Point(272, 80);
			this.label_MinPeakWidth.Name = "label_MinPeakWidth";
			this.label_MinPeakWidth.Size = new System.Drawing.Size(120, 23);
			this.label_MinPeakWidth.TabIndex = 38;
			this.label_MinPeakWidth.Text = "最小成分峰寬度";
			// 
			// comboBoxEdit_BaseLineDrift
			// 
			this.comboBoxEdit_BaseLineDrift.EditValue = "BaseLineDrift";
			this.comboBoxEdit_BaseLineDrift.Location = new System.Drawing.Point(80, 112);
			this.comboBoxEdit_BaseLineDrift.Name = "comboBoxEdit_BaseLineDrift";
			this.comboBoxEdit_BaseLineDrift.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_BaseLineDrift.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_BaseLineDrift.TabIndex = 64;
			this.comboBoxEdit_BaseLineDrift.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_BaseLineDrift_Validating);
			this.comboBoxEdit_BaseLineDrift.Validated += new System.EventHandler(this.comboBoxEdit_BaseLineDrift_Validated);
			this.comboBoxEdit_BaseLineDrift.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_BaseLineDrift_SelectedValueChanged);
			// 
			// comboBoxEdit_NoiseFrequency
			// 
			this.comboBoxEdit_NoiseFrequency.EditValue = "NoiseFrequency";
			this.comboBoxEdit_NoiseFrequency.Location = new System.Drawing.Point(80, 80);
			this.comboBoxEdit_NoiseFrequency.Name = "comboBoxEdit_NoiseFrequency";
			this.comboBoxEdit_NoiseFrequency.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																														  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_NoiseFrequency.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_NoiseFrequency.TabIndex = 63;
			this.comboBoxEdit_NoiseFrequency.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_NoiseFrequency_Validating);
			this.comboBoxEdit_NoiseFrequency.Validated += new System.EventHandler(this.comboBoxEdit_NoiseFrequency_Validated);
			this.comboBoxEdit_NoiseFrequency.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_NoiseFrequency_SelectedValueChanged);
			// 
			// comboBoxEdit_NoiseAmplititude
			// 
			this.comboBoxEdit_NoiseAmplititude.EditValue = "NoiseAmplititude";
			this.comboBoxEdit_NoiseAmplititude.Location = new System.Drawing.Point(80, 48);
			this.comboBoxEdit_NoiseAmplititude.Name = "comboBoxEdit_NoiseAmplititude";
			this.comboBoxEdit_NoiseAmplititude.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																															new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_NoiseAmplititude.Size = new System.Drawing.Size(80, 21);
			this.comboBoxEdit_NoiseAmplititude.TabIndex = 62;
			this.comboBoxEdit_NoiseAmplititude.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_NoiseAmplititude_Validating);
			this.comboBoxEdit_NoiseAmplititude.Validated += new System.EventHandler(this.comboBoxEdit_NoiseAmplititude_Validated);
			this.comboBoxEdit_NoiseAmplititude.SelectedValueChanged += new System.EventHandler(this.comboBoxEdit_NoiseAmplititude_SelectedValueChanged);
			// 
			// label_BaseLineDrift_Unit
			// 
			this.label_BaseLineDrift_Unit.Location = new System.Drawing.Point(176, 112);
			this.label_BaseLineDrift_Unit.Name = "label_BaseLineDrift_Unit";
			this.label_BaseLineDrift_Unit.Size = new System.Drawing.Size(88, 23);
			this.label_BaseLineDrift_Unit.TabIndex = 61;
			this.label_BaseLineDrift_Unit.Text = "(毫伏/分)";
			// 
			// label_NoiseFrequency_Unit
			// 
			this.label_NoiseFrequency_Unit.Location = new System.Drawing.Point(176, 80);
			this.label_NoiseFrequency_Unit.Name = "label_NoiseFrequency_Unit";
			this.label_NoiseFrequency_Unit.Size = new System.Drawing.Size(88, 23);
			this.label_NoiseFrequency_Unit.TabIndex = 60;
			this.label_NoiseFrequency_Unit.Text = "(次/分)";
			// 
			// label_NoiseAmplititude_Unit
			// 
			this.label_NoiseAmplititude_Unit.Location = new System.Drawing.Point(176, 48);
			this.label_NoiseAmplititude_Unit.Name = "label_NoiseAmplititude_Unit";
			this.label_NoiseAmplititude_Unit.Size = new System.Drawing.Size(88, 23);
			this.label_NoiseAmplititude_Unit.TabIndex = 59;
			this.label_NoiseAmplititude_Unit.Text = "(毫伏)";
			// 
			// label_BaseLineDrift
			// 
			this.label_BaseLineDrift.Location = new System.Drawing.Point(16, 112);
			this.label_BaseLineDrift.Name = "label_BaseLineDrift";
			this.label_BaseLineDrift.Size = new System.Drawing.Size(64, 23);
			this.label_BaseLineDrift.TabIndex = 58;
			this.label_BaseLineDrift.Text = "基線飄移";
			// 
			// label_NoiseFrequency
			// 
			this.label_NoiseFrequency.Location = new System.Drawing.Point(16, 80);
			this.label_NoiseFrequency.Name = "label_NoiseFrequency";
			this.label_NoiseFrequency.Size = new System.Drawing.Size(56, 23);
			this.label_NoiseFrequency.TabIndex = 57;
			this.label_NoiseFrequency.Text = "雜訊頻率";
			// 
			// label_NoiseAmplititude
			// 
			this.label_NoiseAmplititude.Location = new System.Drawing.Point(16, 48);
			this.label_NoiseAmplititude.Name = "label_NoiseAmplititude";
			this.label_NoiseAmplititude.Size = new System.Drawing.Size(64, 23);
			this.label_NoiseAmplititude.TabIndex = 56;
			this.label_NoiseAmplititude.Text = "雜訊振幅";
			// 
			// OK_simpleButton
			// 
			this.OK_simpleButton.Location = new System.Drawing.Point(125, 170);
			this.OK_simpleButton.Name = "OK_simpleButton";
			this.OK_simpleButton.Size = new System.Drawing.Size(120, 40);
			this.OK_simpleButton.TabIndex = 65;
			this.OK_simpleButton.Text = "確定";
			this.OK_simpleButton.Click += new System.EventHandler(this.OK_simpleButton_Click);
			// 
			// Cancel_simpleButton
			// 
			this.Cancel_simpleButton.CausesValidation = false;
			this.Cancel_simpleButton.Location = new System.Drawing.Point(345, 170);
			this.Cancel_simpleButton.Name = "Cancel_simpleButton";
			this.Cancel_simpleButton.Size = new System.Drawing.Size(120, 40);
			this.Cancel_simpleButton.TabIndex = 66;
			this.Cancel_simpleButton.Text = "取消";
			this.Cancel_simpleButton.Click += new System.EventHandler(this.Cancel_simpleButton_Click);
			// 
			// Apply_simpleButton
			// 
			this.Apply_simpleButton.Location = new System.Drawing.Point(565, 170);
			this.Apply_simpleButton.Name = "Apply_simpleButton";
			this.Apply_simpleButton.Size = new System.Drawing.Size(120, 40);
			this.Apply_simpleButton.TabIndex = 67;
			this.Apply_simpleButton.Text = "套用";
			this.Apply_simpleButton.Click += new System.EventHandler(this.Apply_simpleButton_Click);
			// 
			// PRCSForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(801, 224);
			this.Controls.Add(this.Apply_simpleButton);
			this.Controls.Add(this.Cancel_simpleButton);
			this.Controls.Add(this.OK_simpleButton);
			this.Controls.Add(this.comboBoxEdit_BaseLineDrift);
			this.Controls.Add(this.comboBoxEdit_NoiseFrequency);
			this.Controls.Add(this.comboBoxEdit_NoiseAmplititude);
			this.Controls.Add(this.label_BaseLineDrift_Unit);
			this.Controls.Add(this.label_NoiseFrequency_Unit);
			this.Controls.Add(this.label_NoiseAmplititude_Unit);
			this.Controls.Add(this.label_BaseLineDrift);
			this.Controls.Add(this.label_NoiseFrequency);
			this.Controls.Add(this.label_NoiseAmplititude);
			this.Controls.Add(this.comboBoxEdit_MaxPeakHeight);
			this.Controls.Add(this.comboBoxEdit_MaxPeakWidth);
			this.Controls.Add(this.comboBoxEdit_MaxPeakArea);
			this.Controls.Add(this.label_MaxPeakHeight_Unit);
			this.Controls.Add(this.label_MaxPeakWidth_Unit);
			this.Controls.Add(this.label_MaxPeakArea_Unit);
			this.Controls.Add(this.label_MaxPeakHeight);
			this.Controls.Add(this.label_MaxPeakArea);
			this.Controls.Add(this.label_MaxPeakWidth);
			this.Controls.Add(this.comboBoxEdit_MinPeakHeight);
			this.Controls.Add(this.comboBoxEdit_MinPeakWidth);
			this.Controls.Add(this.comboBoxEdit_MinPeakArea);
			this.Controls.Add(this.label_MinPeakHeight_Unit);
			this.Controls.Add(this.label_MinPeakWidth_Unit);
			this.Controls.Add(this.label_MinPeakArea_Unit);
			this.Controls.Add(this.label_MinPeakHeight);
			this.Controls.Add(this.label_MinPeakArea);
			this.Controls.Add(this.label_MinPeakWidth);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.MaximizeBox = false;
			this.Name = "PRCSForm";
			this.Text = "PRCS(成分峰確認準則)";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PRCSForm_Closing);
			this.Load += new System.EventHandler(this.PRCSForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MaxPeakHeight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MaxPeakWidth.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MaxPeakArea.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MinPeakHeight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MinPeakWidth.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_MinPeakArea.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_BaseLineDrift.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_NoiseFrequency.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_NoiseAmplititude.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Set to true by all nine SelectedValueChanged handlers; OK reads it to decide whether to
        /// write back, and Closing passes it on to the detector. The setter only stores the value.
        /// </summary>
        public bool MemberModified
        {
            set
            {
                if (MemberModified == value) return;
                memberModified = value;
            }
            get
            {
                return memberModified;
            }
        }

        private void PRCSForm_Load(object sender, System.EventArgs e)
        {
            // A second Load returns here, keeping the current working copy and its edits.
            if (loaded == true) return;
            loaded = true;

            // PRCS(null) builds a separate object filled through CopyFrom_NoiseLevels, the same
            // call Paste and apply-to-all use, so the detector's own object stays untouched until
            // OK or Apply.
            pRCS = new PRCS(null);
            pRCS.CopyFrom_NoiseLevels(detectorData.pRCS);

            // UpdateControls must run after pRCS exists, because it reads every value from it.
            updateControls_Delegate = new UpdateControls_Delegate(UpdateControls);
            UpdateControls();

            // Apply-to-all is offered only when the detector has a parent Sequence.
            Sequence sequence = (Sequence)detectorData.Get_ParentObject("Sequence");
            if (sequence == null)
                this.ApplyToAllSamples_barButtonItem.Enabled = false;
        }

        /// <summary>
        /// Runs for OK, Cancel and the window's close box alike, so a pending modification is
        /// reported to the detector even on Cancel, though its pRCS is replaced only by OK or
        /// Apply.
        /// </summary>
        private void PRCSForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MemberModified == true)
                detectorData.MemberModified = true;
        }

      

        /// <summary>
        /// Rebuilds every combo's list of suggested values, then shows the working PRCS value. The
        /// lists are only suggestions: a typed number that is not listed, such as 0.25, still
        /// passes if it falls inside the Validating range. Called on Load, after Paste and after
        /// apply-to-all.
        /// </summary>
        public void UpdateControls()
        {
            this.comboBoxEdit_NoiseAmplititude.Properties.Items.Clear();
            // 100 entries from 0.1 to 10.0 in steps of 0.1 (n = 1 gives 0.1, n = 100 gives 10).
            for (int n = 1; n <= 100; n++)
                this.comboBoxEdit_NoiseAmplititude.Properties.Items.Add(n * 0.1);
            this.comboBoxEdit_NoiseAmplititude.EditValue = pRCS.NoiseAmplititude;

            this.comboBoxEdit_NoiseFrequency.Properties.Items.Clear();
            // 100 whole-number entries from 10 to 1000 in steps of 10.
            for (int n = 1; n <= 100; n++)
                this.comboBoxEdit_NoiseFrequency.Properties.Items.Add(n * 10);
            this.comboBoxEdit_NoiseFrequency.EditValue = pRCS.NoiseFrequency;

            this.comboBoxEdit_BaseLineDrift.Properties.Items.Clear();
            // The two loops give 21 entries symmetric about zero: n = 10 down to 0 yields -100,
            // -90, ..., 0, then n = 1 to 10 yields 10, ..., 100.
            for (int n = 10; n >= 0; n--)
                this.comboBoxEdit_BaseLineDrift.Properties.Items.Add(n * (-10));
            for (int n = 1; n <= 10; n++)
                this.comboBoxEdit_BaseLineDrift.Properties.Items.Add(n * 10);
            this.comboBoxEdit_BaseLineDrift.EditValue = pRCS.BaseLineDrift;


            this.comboBoxEdit_MinPeakArea.Properties.Items.Clear();
            // 118 entries over three ranges: 0.1 to 0.9, then 1 to 9, then 10 to 1000 in steps of
            // 10.
            for (int n = 1; n < 10; n++)
                this.comboBoxEdit_MinPeakArea.Properties.Items.Add(n * 0.1);
            for (int n = 1; n < 10; n++)
                this.comboBoxEdit_MinPeakArea.Properties.Items.Add(n);
            for (int n = 1; n <= 100; n++)
                this.comboBoxEdit_MinPeakArea.Properties.Items.Add(n * 10);
            this.comboBoxEdit_MinPeakArea.EditValue = pRCS.MinPeakArea;


            this.comboBoxEdit_MaxPeakArea.Properties.Items.Clear();
            // 1000 to 100000 in steps of 1000.
            for (int n = 1; n <= 100; n++)
                this.comboBoxEdit_MaxPeakArea.Properties.Items.Add(n * 1000);
            this.comboBoxEdit_MaxPeakArea.EditValue = pRCS.MaxPeakArea;

            this.comboBoxEdit_MinPeakWidth.Properties.Items.Clear();
            // 0.1 to 0.9, then 1 to 10.
            for (int n = 1; n < 10; n++)
                this.comboBoxEdit_MinPeakWidth.Properties.Items.Add(n * 0.1);
            for (int n = 1; n <= 10; n++)
                this.comboBoxEdit_MinPeakWidth.Properties.Items.Add(n);
            this.comboBoxEdit_MinPeakWidth.EditValue = pRCS.MinPeakWidth;

            this.comboBoxEdit_MaxPeakWidth.Properties.Items.Clear();
            // 1 to 100 in steps of 1.
            for (int n = 1; n <= 100; n++)
                this.comboBoxEdit_MaxPeakWidth.Properties.Items.Add(n);
            this.comboBoxEdit_MaxPeakWidth.EditValue = pRCS.MaxPeakWidth;

            this.comboBoxEdit_MinPeakHeight.Properties.Items.Clear();
            // 0.1 to 0.9, then 1 to 100.
            for (int n = 1; n <= 9; n++)
                this.comboBoxEdit_MinPeakHeight.Properties.Items.Add(n * 0.1);
            for (int n = 1; n <= 100; n++)
                this.comboBoxEdit_MinPeakHeight.Properties.Items.Add(n);
            this.comboBoxEdit_MinPeakHeight.EditValue = pRCS.MinPeakHeight;

            this.comboBoxEdit_MaxPeakHeight.Properties.Items.Clear();
            // 100 to 1000 in steps of 100.
            for (int n = 1; n <= 10; n++)
                this.comboBoxEdit_MaxPeakHeight.Properties.Items.Add(n * 100);
            this.comboBoxEdit_MaxPeakHeight.EditValue = pRCS.MaxPeakHeight;
        }

       
        /// <summary>
        /// Runs the editor's validation on each key release, which goes through the Validating and
        /// Validated handlers below; the same pattern repeats for each combo.
        /// </summary>
        private void comboBoxEdit_NoiseAmplititude_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_NoiseAmplititude.DoValidate();
        }

        /// <summary>
        /// Validates the new value at once and marks the form modified; the flag is set whatever
        /// DoValidate returns.
        /// </summary>
        private void comboBoxEdit_NoiseAmplititude_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_NoiseAmplititude.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_NoiseAmplititude_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_NoiseAmplititude.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            if ((value < 0.0001) || (value > 2500))
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        /// <summary>
        /// Reached only after Validating passed, so this parse succeeds; the double is narrowed to
        /// float for storage. The other Validated handlers work the same way.
        /// </summary>
        private void comboBoxEdit_NoiseAmplititude_Validated(object sender, System.EventArgs e)
        {
            pRCS.NoiseAmplititude = (float)Convert.ToDouble(this.comboBoxEdit_NoiseAmplititude.EditValue);
        }

        private void comboBoxEdit_NoiseFrequency_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_NoiseFrequency.DoValidate();
        }

        private void comboBoxEdit_NoiseFrequency_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_NoiseFrequency.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_NoiseFrequency_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_NoiseFrequency.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // Accepts 0.01 to 1000, so the list's top entry, 1000, is also the largest legal
            // value.
            if ((value < 0.01) || (value > 1000))
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_NoiseFrequency_Validated(object sender, System.EventArgs e)
        {
            pRCS.NoiseFrequency = (float)Convert.ToDouble(this.comboBoxEdit_NoiseFrequency.EditValue);
        }

        private void comboBoxEdit_BaseLineDrift_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_BaseLineDrift.DoValidate();
        }

        private void comboBoxEdit_BaseLineDrift_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_BaseLineDrift.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_BaseLineDrift_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_BaseLineDrift.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // Drift may be negative and runs from -250 to 250; unlike the other fields, zero is
            // legal, so a null EditValue (converted to 0) passes here.
            if ((value < -250) || (value > 250))
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_BaseLineDrift_Validated(object sender, System.EventArgs e)
        {
            pRCS.BaseLineDrift = (float)Convert.ToDouble(this.comboBoxEdit_BaseLineDrift.EditValue);
        }

        /// <summary>
        /// Records the time of the latest user interaction on sampleRun, which must be set before
        /// this handler runs.
        /// </summary>
        private void NoiseLevels_PRCS_UserControl_MouseEnter(object sender, System.EventArgs e)
        {
            sampleRun.latestUserInterActiveDateTime = DateTime.Now;
        }

        private void comboBoxEdit_MinPeakArea_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_MinPeakArea.DoValidate();
        }

        private void comboBoxEdit_MinPeakArea_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_MinPeakArea.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_MinPeakArea_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_MinPeakArea.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // Besides the absolute range of 0.0001 to 1E+11, the minimum may not exceed the stored
            // maximum: with MaxPeakArea 1000, typing 5000 here is rejected, while equal values
            // pass.
            if ((value < 0.0001) || (value > 1E+11) || (value > pRCS.MaxPeakArea) )
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_MinPeakArea_Validated(object sender, System.EventArgs e)
        {
            pRCS.MinPeakArea = (float)Convert.ToDouble(this.comboBoxEdit_MinPeakArea.EditValue);
        }

        private void comboBoxEdit_MaxPeakArea_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_MaxPeakArea.DoValidate();
        }

        private void comboBoxEdit_MaxPeakArea_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_MaxPeakArea.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_MaxPeakArea_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_MaxPeakArea.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // Mirror of the minimum check. Because each side compares against the stored pRCS
            // value, raising both bounds past the old maximum must start with the maximum: with
            // min 10 and max 1000, moving to min 2000 and max 5000 fails if the minimum is entered
            // first.
            if ((value < 0.0001) || (value > 1E+11) || (value < pRCS.MinPeakArea) )
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_MaxPeakArea_Validated(object sender, System.EventArgs e)
        {
            pRCS.MaxPeakArea = (float)Convert.ToDouble(this.comboBoxEdit_MaxPeakArea.EditValue);
        }

        private void comboBoxEdit_MinPeakWidth_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_MinPeakWidth.DoValidate();
        }

        private void comboBoxEdit_MinPeakWidth_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_MinPeakWidth.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_MinPeakWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_MinPeakWidth.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // Same rule for width: 0.0001 to 1E+11, and no larger than the stored MaxPeakWidth.
            if ((value < 0.0001) || (value > 1E+11) || (value > pRCS.MaxPeakWidth) )
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_MinPeakWidth_Validated(object sender, System.EventArgs e)
        {
            pRCS.MinPeakWidth = (float)Convert.ToDouble(this.comboBoxEdit_MinPeakWidth.EditValue);
        }

        private void comboBoxEdit_MaxPeakWidth_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_MaxPeakWidth.DoValidate();
        }

        private void comboBoxEdit_MaxPeakWidth_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_MaxPeakWidth.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_MaxPeakWidth_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_MaxPeakWidth.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // The maximum width may not fall below the stored MinPeakWidth; with MinPeakWidth 5,
            // entering 2 is rejected.
            if ((value < 0.0001) || (value > 1E+11) || (value < pRCS.MinPeakWidth) )
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_MaxPeakWidth_Validated(object sender, System.EventArgs e)
        {
            pRCS.MaxPeakWidth = (float)Convert.ToDouble(this.comboBoxEdit_MaxPeakWidth.EditValue);
        }

        private void comboBoxEdit_MinPeakHeight_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_MinPeakHeight.DoValidate();
        }

        private void comboBoxEdit_MinPeakHeight_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_MinPeakHeight.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_MinPeakHeight_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_MinPeakHeight.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // Same rule for height: 0.0001 to 1E+11, and no larger than the stored MaxPeakHeight.
            if ((value < 0.0001) || (value > 1E+11) || (value > pRCS.MaxPeakHeight) )
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_MinPeakHeight_Validated(object sender, System.EventArgs e)
        {
            pRCS.MinPeakHeight = (float)Convert.ToDouble(this.comboBoxEdit_MinPeakHeight.EditValue);
        }

        private void comboBoxEdit_MaxPeakHeight_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.comboBoxEdit_MaxPeakHeight.DoValidate();
        }

        private void comboBoxEdit_MaxPeakHeight_SelectedValueChanged(object sender, System.EventArgs e)
        {
            this.comboBoxEdit_MaxPeakHeight.DoValidate();
            MemberModified = true;
        }

        private void comboBoxEdit_MaxPeakHeight_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            float value = 0;
            try
            {
                value = (float)Convert.ToDouble(this.comboBoxEdit_MaxPeakHeight.EditValue);
            }
            catch
            {
                e.Cancel = true;
                MessageBox.Show(" 錯誤的值 ");
                return;
            }
            // The maximum height may not fall below the stored MinPeakHeight; with MinPeakHeight
            // 50, entering 10 is rejected.
            if ((value < 0.0001) || (value > 1E+11) || (value < pRCS.MinPeakHeight) )
            {
                e.Cancel = true;
                MessageBox.Show(" 過大或過小的值 ");
                return;
            }
        }

        private void comboBoxEdit_MaxPeakHeight_Validated(object sender, System.EventArgs e)
        {
            pRCS.MaxPeakHeight = (float)Convert.ToDouble(this.comboBoxEdit_MaxPeakHeight.EditValue);
        }

        /// <summary>
        /// Same timestamp update as the other MouseEnter handler; it also needs sampleRun to be
        /// set.
        /// </summary>
        private void PeakSizeFilters_PRCS_UserControl_MouseEnter(object sender, System.EventArgs e)
        {
            sampleRun.latestUserInterActiveDateTime = DateTime.Now;
        }

        private void barButtonItem_Copy_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Copy and Paste share this fixed file under the main form's system directory, so a
            // copy made from any detector's form can be pasted into any other.
            string fileN = this.sequenceForm.mainForm.systemDirectory + "\\NoiseLevels.bin";

            // FileMode.Create overwrites an earlier copy; the working pRCS is written with any
            // edits not yet applied.
            Stream fs = new FileStream(fileN, FileMode.Create, FileAccess.Write, FileShare.Read);
            BinaryFormatter formatter = new BinaryFormatter();
            pRCS.Serialize(fs, formatter);
            fs.Close();
        }

        private void barButtonItem_Paste_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string fileN = this.sequenceForm.mainForm.systemDirectory + "\\NoiseLevels.bin";
            // With no earlier Copy there is nothing to read, so Paste does nothing and shows no
            // message.
            if (!System.IO.File.Exists(fileN))
            {
                return;
            }

            Stream fs = new FileStream(fileN, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryFormatter formatter = new BinaryFormatter();
            // BinaryFormatter asks the binder to resolve each type name read from the stream, so
            // the stored types are mapped through StoredTypesBinder.
            formatter.Binder = new StoredTypesBinder();
            // Reading into a temporary object and then copying into pRCS keeps the working
            // object's identity; after an Apply that object is also the detector's, so a paste
            // changes the detector directly.
            PRCS origPRCS = new PRCS(null);
            try
            {
                origPRCS.DeSerialize(fs, formatter);
                pRCS.CopyFrom_NoiseLevels(origPRCS);
            }
            finally
            {
                // The file is closed even when deserialization throws; the exception still
                // propagates, and UpdateControls is then skipped.
                fs.Close();
            }

            // Shows the pasted values in the combos.
            UpdateControls();
        }

        private void barButtonItem_ApplyToAllSamples_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Sequence sequence = (Sequence)detectorData.Get_ParentObject("Sequence");
            // Visits every sample run currently listed on the sequence form.
            for (int n = 0; n < sequenceForm.curSampleRunList.Count; n++)
            {
                SampleRun sampleRun = sequenceForm.curSampleRunList[n];

                // Called before detectorDataList is read, and paired with CheckToReleaseFromFile
                // below.
                sampleRun.CheckToLoadedFormFile();

                // The same IndexInList picks the corresponding detector in each run, so every run
                // must list its detectors in the same order as this one.
                DetectorData detectorData1 = sampleRun.detectorDataList[detectorData.IndexInList];
                // Values are copied, not shared, so later edits in this form do not reach the
                // other runs.
                detectorData1.pRCS.CopyFrom_NoiseLevels(pRCS);

                // While a run's startToRun is set, its peaks are not re-identified and it is not
                // released; only the new settings are stored on it.
                if (sampleRun.detectorDataList.startToRun == null)
                {
                    detectorData1.UpdatePeakIdentification();
                    sampleRun.CheckToReleaseFromFile();
                }


            }

            // Refreshes the combos from pRCS after the loop.
            UpdateControls();
        }

        private void OK_simpleButton_Click(object sender, System.EventArgs e)
        {
            // Writes back only when a combo value changed; the working object itself is handed
            // over, not a copy.
            if (MemberModified == true)
            {
                detectorData.pRCS = pRCS;
                detectorData.UpdatePeakIdentification();
            }

            // Close raises Closing, which passes the modified flag on to the detector.
            this.Close();
        }

        /// <summary>
        /// The Cancel button has CausesValidation off, so a combo holding invalid text cannot block
        /// closing. Nothing is written back here, but after an earlier Apply the detector already
        /// shares pRCS.
        /// </summary>
        private void Cancel_simpleButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Writes back whether or not anything changed and reruns peak identification. From then on
        /// detectorData.pRCS and this form's pRCS are the same object, so further edits reach the
        /// detector without another Apply.
        /// </summary>
        private void Apply_simpleButton_Click(object sender, System.EventArgs e)
        {
            detectorData.pRCS = pRCS;
            detectorData.UpdatePeakIdentification();
        }
	}
}
