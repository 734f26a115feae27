/*
 * Dialog that edits the quantitation parameters of one sample run: titrant concentration, unit,
 * name and factor, sample amount and unit, conversion and calculation factors, and assay lower and
 * upper limits. The constructor copies the run's settings into a private working
 * QuantitationSettings. Load fills each combo box with preset choices, and UpdateControls then
 * pushes the working values into the editors. Every editor follows one chain: picking an item
 * calls DoValidate, the Validating handler rejects bad input, and the Validated handler writes the
 * value back into the working copy. OK and apply-to-all copy the working copy outward and close
 * the dialog, while the toolbar saves it to or loads it from a binary file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository ;
using DevExpress.XtraBars ;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ProTitration
{
	public class QuantitationSettings_Form : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static label that shows the formula the edited values feed into; no handler reads or
		/// changes it.
		/// </summary>
		private System.Windows.Forms.Label label_Formula;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_Assay_MaxLimit;
		private System.Windows.Forms.Label label_Assay_MaxLimit;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_Assay_MinLimitUnit;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_Assay_MinLimit;
		private System.Windows.Forms.Label label_Assay_MinLimit;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_SampleAmount;
		private System.Windows.Forms.Label label_SampleAmount;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_TiratorConc;
		private System.Windows.Forms.Label label_TiratorConc;
		private DevExpress.XtraEditors.SimpleButton simpleButton_Cancel;
		private DevExpress.XtraEditors.SimpleButton simpleButton_applyToAllSamples;
		private DevExpress.XtraEditors.SimpleButton simpleButton_OK;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_SampleUnit;
		private System.Windows.Forms.Label label_ConversionFactor;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_TiratorFactor;
		private System.Windows.Forms.Label label_TiratorFactor;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_TitratorName;
		private System.Windows.Forms.Label label_CalculationFactor;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_ConversionFactor;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_CalculationFactor;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_ConversionName;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_ConversionUnit;
		/// <summary>
		/// Hosts the top toolbar that carries the save-as and load-from items.
		/// </summary>
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_SaveAs;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_LoadFrom;
		private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit_TitratorUnit;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_SampleAmount;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_SampleUnit;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_TiratorConc;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_TitratorUnit;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_TitratorName;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_TiratorFactor;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_ConversionFactor;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_ConversionName;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_ConversionUnit;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_CalculationFactor;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_Assay_MinLimit;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_Assay_MinLimitUnit;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_Assay_MaxLimit;
		/// <summary>
		/// Read only for systemDirectory, to build the initial folder of both file dialogs.
		/// </summary>
		public MainForm mainForm = null ;
		/// <summary>
		/// Taken from sequenceForm.curSequence in the constructor; OK and apply-to-all copy the
		/// edited settings into its quantitationSettings.
		/// </summary>
		public Sequence sequence = null ;
		public SequenceForm sequenceForm = null ;
		/// <summary>
		/// The run whose settings this dialog edits; OK copies the working copy into it and
		/// recalculates its assay.
		/// </summary>
		public SampleRun sampleRun = null ;
		public SampleRunForm sampleRunForm = null ;
		/// <summary>
		/// Working copy that every Validated handler and a file load write into, so edits reach
		/// sampleRun or sequence only through OK or apply-to-all.
		/// </summary>
		public QuantitationSettings quantitationSettings = null ;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by the first Load so the preset lists are filled once.
		/// </summary>
		public bool loaded = false ;

		/// <summary>
		/// Both sequenceForm and sampleRunForm are dereferenced at once, so neither may be null.
		/// </summary>
		public QuantitationSettings_Form(MainForm mainForm, SequenceForm sequenceForm, SampleRunForm sampleRunForm)
		{
			// Runs first so the editors exist before any handler or UpdateControls can touch them.
			InitializeComponent();
			this.mainForm = mainForm ;
			this.sequenceForm = sequenceForm ;
			sequence = sequenceForm.curSequence ;
			this.sampleRunForm = sampleRunForm ;
			sampleRun = sampleRunForm.sampleRun ;	
			// The working copy is built with this form as its owner and then filled from the run's
			// current settings, so editing starts from the run's values.
			quantitationSettings = new QuantitationSettings(this) ;
			quantitationSettings.CopyFrom(sampleRun.quantitationSettings) ;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the designer container; a finalizer pass goes
			// straight to the base class.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label_Formula = new System.Windows.Forms.Label();
			this.comboBoxEdit_Assay_MaxLimit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_Assay_MaxLimit = new System.Windows.Forms.Label();
			this.comboBoxEdit_Assay_MinLimitUnit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_Assay_MinLimit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_Assay_MinLimit = new System.Windows.Forms.Label();
			this.comboBoxEdit_CalculationFactor = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_CalculationFactor = new System.Windows.Forms.Label();
			this.comboBoxEdit_ConversionFactor = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_ConversionFactor = new System.Windows.Forms.Label();
			this.comboBoxEdit_TiratorFactor = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_TiratorFactor = new System.Windows.Forms.Label();
			this.comboBoxEdit_SampleUnit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_SampleAmount = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_SampleAmount = new System.Windows.Forms.Label();
			this.comboBoxEdit_TitratorUnit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_TiratorConc = new DevExpress.XtraEditors.ComboBoxEdit();
			this.label_TiratorConc = new System.Windows.Forms.Label();
			this.simpleButton_Cancel = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButton_applyToAllSamples = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButton_OK = new DevExpress.XtraEditors.SimpleButton();
			this.comboBoxEdit_TitratorName = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_ConversionName = new DevExpress.XtraEditors.ComboBoxEdit();
			this.comboBoxEdit_ConversionUnit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.barManager1 = new DevExpress.XtraBars.BarManager();
			this.bar1 = new DevExpress.XtraBars.Bar();
			this.barButtonItem_SaveAs = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem_LoadFrom = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_Assay_MaxLimit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_Assay_MinLimitUnit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_Assay_MinLimit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_CalculationFactor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_ConversionFactor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TiratorFactor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_SampleUnit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_SampleAmount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TitratorUnit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TiratorConc.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TitratorName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_ConversionName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_ConversionUnit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// label_Formula
			// 
			this.label_Formula.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_Formula.Location = new System.Drawing.Point(56, 232);
			this.label_Formula.Name = "label_Formula";
			this.label_Formula.Size = new System.Drawing.Size(848, 24);
			this.label_Formula.TabIndex = 102;
			this.label_Formula.Text = "定量結果 = (滴定液濃度 x 滴定液F值 x 滴定量)  /  樣品量(體積) x %(100) x 運算係數 x 換算種類(係數" +
				")";
			// 
			// comboBoxEdit_Assay_MaxLimit
			// 
			this.comboBoxEdit_Assay_MaxLimit.EditValue = "";
			this.comboBoxEdit_Assay_MaxLimit.Location = new System.Drawing.Point(200, 304);
			this.comboBoxEdit_Assay_MaxLimit.Name = "comboBoxEdit_Assay_MaxLimit";
			this.comboBoxEdit_Assay_MaxLimit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																												new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_Assay_MaxLimit.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_Assay_MaxLimit.Size = new System.Drawing.Size(64, 26);
			this.comboBoxEdit_Assay_MaxLimit.TabIndex = 101;
			this.comboBoxEdit_Assay_MaxLimit.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_Assay_MaxLimit_Validating);
			this.comboBoxEdit_Assay_MaxLimit.Validated += new System.EventHandler(this.comboBoxEdit_Assay_MaxLimit_Validated);
			this.comboBoxEdit_Assay_MaxLimit.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_Assay_MaxLimit_SelectedIndexChanged);
			// 
			// label_Assay_MaxLimit
			// 
			this.label_Assay_MaxLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_Assay_MaxLimit.Location = new System.Drawing.Point(56, 304);
			this.label_Assay_MaxLimit.Name = "label_Assay_MaxLimit";
			this.label_Assay_MaxLimit.Size = new System.Drawing.Size(128, 24);
			this.label_Assay_MaxLimit.TabIndex = 100;
			this.label_Assay_MaxLimit.Text = "定量上限";
			// 
			// comboBoxEdit_Assay_MinLimitUnit
			// 
			this.comboBoxEdit_Assay_MinLimitUnit.EditValue = "%";
			this.comboBoxEdit_Assay_MinLimitUnit.Location = new System.Drawing.Point(280, 272);
			this.comboBoxEdit_Assay_MinLimitUnit.Name = "comboBoxEdit_Assay_MinLimitUnit";
			this.comboBoxEdit_Assay_MinLimitUnit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																													 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_Assay_MinLimitUnit.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_Assay_MinLimitUnit.Size = new System.Drawing.Size(80, 26);
			this.comboBoxEdit_Assay_MinLimitUnit.TabIndex = 99;
			this.comboBoxEdit_Assay_MinLimitUnit.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_Assay_MinLimitUnit_Validating);
			this.comboBoxEdit_Assay_MinLimitUnit.Validated += new System.EventHandler(this.comboBoxEdit_Assay_MinLimitUnit_Validated);
			this.comboBoxEdit_Assay_MinLimitUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_Assay_MinLimitUnit_SelectedIndexChanged);
			// 
			// comboBoxEdit_Assay_MinLimit
			// 
			this.comboBoxEdit_Assay_MinLimit.EditValue = "";
			this.comboBoxEdit_Assay_MinLimit.Location = new System.Drawing.Point(200, 272);
			this.comboBoxEdit_Assay_MinLimit.Name = "comboBoxEdit_Assay_MinLimit";
			this.comboBoxEdit_Assay_MinLimit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																												new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_Assay_MinLimit.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_Assay_MinLimit.Size = new System.Drawing.Size(64, 26);
			this.comboBoxEdit_Assay_MinLimit.TabIndex = 98;
			this.comboBoxEdit_Assay_MinLimit.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_Assay_MinLimit_Validating);
			this.comboBoxEdit_Assay_MinLimit.Validated += new System.EventHandler(this.comboBoxEdit_Assay_MinLimit_Validated);
			this.comboBoxEdit_Assay_MinLimit.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_Assay_MinLimit_SelectedIndexChanged);
			// 
			// label_Assay_MinLimit
			// 
			this.label_Assay_MinLimit.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_Assay_MinLimit.Location = new System.Drawing.Point(56, 272);
			this.label_Assay_MinLimit.Name = "label_Assay_MinLimit";
			this.label_Assay_MinLimit.Size = new System.Drawing.Size(128, 24);
			this.label_Assay_MinLimit.TabIndex = 97;
			this.label_Assay_MinLimit.Text = "定量下限";
			// 
			// comboBoxEdit_CalculationFactor
			// 
			this.comboBoxEdit_CalculationFactor.EditValue = "";
			this.comboBoxEdit_CalculationFactor.Location = new System.Drawing.Point(200, 176);
			this.comboBoxEdit_CalculationFactor.Name = "comboBoxEdit_CalculationFactor";
			this.comboBoxEdit_CalculationFactor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																														new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_CalculationFactor.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_CalculationFactor.Size = new System.Drawing.Size(64, 26);
			this.comboBoxEdit_CalculationFactor.TabIndex = 96;
			this.comboBoxEdit_CalculationFactor.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_CalculationFactor_Validating);
			this.comboBoxEdit_CalculationFactor.Validated += new System.EventHandler(this.comboBoxEdit_CalculationFactor_Validated);
			this.comboBoxEdit_CalculationFactor.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_CalculationFactor_SelectedIndexChanged);
			// 
			// label_CalculationFactor
			// 
			this.label_CalculationFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_CalculationFactor.Location = new System.Drawing.Point(56, 176);
			this.label_CalculationFactor.Name = "label_CalculationFactor";
			this.label_CalculationFactor.Size = new System.Drawing.Size(128, 24);
			this.label_CalculationFactor.TabIndex = 95;
			this.label_CalculationFactor.Text = "運算係數";
			// 
			// comboBoxEdit_ConversionFactor
			// 
			this.comboBoxEdit_ConversionFactor.EditValue = "";
			this.comboBoxEdit_ConversionFactor.Location = new System.Drawing.Point(200, 144);
			this.comboBoxEdit_ConversionFactor.Name = "comboBoxEdit_ConversionFactor";
			this.comboBoxEdit_ConversionFactor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																														new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_ConversionFactor.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_ConversionFactor.Size = new System.Drawing.Size(64, 26);
			this.comboBoxEdit_ConversionFactor.TabIndex = 94;
			this.comboBoxEdit_ConversionFactor.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_ConversionFactor_Validating);
			this.comboBoxEdit_ConversionFactor.Validated += new System.EventHandler(this.comboBoxEdit_ConversionFactor_Validated);
			this.comboBoxEdit_ConversionFactor.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_ConversionFactor_SelectedIndexChanged);
			// 
			// label_ConversionFactor
			// 
			this.label_ConversionFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_ConversionFactor.Location = new System.Drawing.Point(56, 144);
			this.label_ConversionFactor.Name = "label_ConversionFactor";
			this.label_ConversionFactor.Size = new System.Drawing.Size(128, 24);
			this.label_ConversionFactor.TabIndex = 93;
			this.label_ConversionFactor.Text = "換算種類係數";
			// 
			// comboBoxEdit_TiratorFactor
			// 
			this.comboBoxEdit_TiratorFactor.EditValue = "";
			this.comboBoxEdit_TiratorFactor.Location = new System.Drawing.Point(200, 104);
			this.comboBoxEdit_TiratorFactor.Name = "comboBoxEdit_TiratorFactor";
			this.comboBoxEdit_TiratorFactor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																													new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_TiratorFactor.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_TiratorFactor.Size = new System.Drawing.Size(64, 26);
			this.comboBoxEdit_TiratorFactor.TabIndex = 92;
			this.comboBoxEdit_TiratorFactor.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_TiratorFactor_Validating);
			this.comboBoxEdit_TiratorFactor.Validated += new System.EventHandler(this.comboBoxEdit_TiratorFactor_Validated);
			this.comboBoxEdit_TiratorFactor.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_TiratorFactor_SelectedIndexChanged);
			// 
			// label_TiratorFactor
			// 
			this.label_TiratorFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_TiratorFactor.Location = new System.Drawing.Point(56, 104);
			this.label_TiratorFactor.Name = "label_TiratorFactor";
			this.label_TiratorFactor.Size = new System.Drawing.Size(128, 24);
			this.label_TiratorFactor.TabIndex = 91;
			this.label_TiratorFactor.Text = "滴定液 F 值";
			// 
			// comboBoxEdit_SampleUnit
			// 
			this.comboBoxEdit_SampleUnit.EditValue = "mL";
			this.comboBoxEdit_SampleUnit.Location = new System.Drawing.Point(280, 32);
			this.comboBoxEdit_SampleUnit.Name = "comboBoxEdit_SampleUnit";
			this.comboBoxEdit_SampleUnit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																												new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_SampleUnit.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_SampleUnit.Size = new System.Drawing.Size(80, 26);
			this.comboBoxEdit_SampleUnit.TabIndex = 90;
			this.comboBoxEdit_SampleUnit.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_SampleUnit_Validating);
			this.comboBoxEdit_SampleUnit.Validated += new System.EventHandler(this.comboBoxEdit_SampleUnit_Validated);
			this.comboBoxEdit_SampleUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_SampleUnit_SelectedIndexChanged);
			// 
			// comboBoxEdit_SampleAmount
			// 
			this.comboBoxEdit_SampleAmount.EditValue = "";
			this.comboBoxEdit_SampleAmount.Location = new System.Drawing.Point(200, 32);
			this.comboBoxEdit_SampleAmount.Name = "comboBoxEdit_SampleAmount";
			this.comboBoxEdit_SampleAmount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																														 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_SampleAmount.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_SampleAmount.Size = new System.Drawing.Size(64, 26);
			this.comboBoxEdit_SampleAmount.TabIndex = 89;
			this.comboBoxEdit_SampleAmount.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_SampleAmount_Validating);
			this.comboBoxEdit_SampleAmount.Validated += new System.EventHandler(this.comboBoxEdit_SampleAmount_Validated);
			this.comboBoxEdit_SampleAmount.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_SampleAmount_SelectedIndexChanged);
			// 
			// label_SampleAmount
			// 
			this.label_SampleAmount.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_SampleAmount.Location = new System.Drawing.Point(56, 32);
			this.label_SampleAmount.Name = "label_SampleAmount";
			this.label_SampleAmount.Size = new System.Drawing.Size(128, 24);
			this.label_SampleAmount.TabIndex = 88;
			this.label_SampleAmount.Text = "樣品量";
			// 
			// comboBoxEdit_TitratorUnit
			// 
			this.comboBoxEdit_TitratorUnit.EditValue = "N";
			this.comboBoxEdit_TitratorUnit.Location = new System.Drawing.Point(280, 64);
			this.comboBoxEdit_TitratorUnit.Name = "comboBoxEdit_TitratorUnit";
			this.comboBoxEdit_TitratorUnit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																													new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_TitratorUnit.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_TitratorUnit.Size = new System.Drawing.Size(80, 26);
			this.comboBoxEdit_TitratorUnit.TabIndex = 84;
			this.comboBoxEdit_TitratorUnit.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_TitratorUnit_Validating);
			this.comboBoxEdit_TitratorUnit.Validated += new System.EventHandler(this.comboBoxEdit_TitratorUnit_Validated);
			this.comboBoxEdit_TitratorUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_TitratorUnit_SelectedIndexChanged);
			// 
			// comboBoxEdit_TiratorConc
			// 
			this.comboBoxEdit_TiratorConc.EditValue = "";
			this.comboBoxEdit_TiratorConc.Location = new System.Drawing.Point(200, 64);
			this.comboBoxEdit_TiratorConc.Name = "comboBoxEdit_TiratorConc";
			this.comboBoxEdit_TiratorConc.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																														 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_TiratorConc.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_TiratorConc.Size = new System.Drawing.Size(64, 26);
			this.comboBoxEdit_TiratorConc.TabIndex = 83;
			this.comboBoxEdit_TiratorConc.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_TiratorConc_Validating);
			this.comboBoxEdit_TiratorConc.Validated += new System.EventHandler(this.comboBoxEdit_TiratorConc_Validated);
			this.comboBoxEdit_TiratorConc.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_TiratorConc_SelectedIndexChanged);
			// 
			// label_TiratorConc
			// 
			this.label_TiratorConc.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.label_TiratorConc.Location = new System.Drawing.Point(56, 63);
			this.label_TiratorConc.Name = "label_TiratorConc";
			this.label_TiratorConc.Size = new System.Drawing.Size(128, 24);
			this.label_TiratorConc.TabIndex = 82;
			this.label_TiratorConc.Text = "滴定液濃度";
			// 
			// simpleButton_Cancel
			// 
			this.simpleButton_Cancel.Location = new System.Drawing.Point(560, 360);
			this.simpleButton_Cancel.Name = "simpleButton_Cancel";
			this.simpleButton_Cancel.Size = new System.Drawing.Size(135, 32);
			this.simpleButton_Cancel.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Control, System.Drawing.SystemColors.ControlText);
			this.simpleButton_Cancel.TabIndex = 81;
			this.simpleButton_Cancel.Text = "Cancel";
			this.simpleButton_Cancel.Click += new System.EventHandler(this.simpleButton_Cancel_Click);
			// 
			// simpleButton_applyToAllSamples
			// 
			this.simpleButton_applyToAllSamples.Location = new System.Drawing.Point(216, 360);
			this.simpleButton_applyToAllSamples.Name = "simpleButton_applyToAllSamples";
			this.simpleButton_applyToAllSamples.Size = new System.Drawing.Size(135, 32);
			this.simpleButton_applyToAllSamples.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Control, System.Drawing.SystemColors.ControlText);
			this.simpleButton_applyToAllSamples.TabIndex = 80;
			this.simpleButton_applyToAllSamples.Text = "套用到全部";
			this.simpleButton_applyToAllSamples.Click += new System.EventHandler(this.simpleButton_applyToAllSamples_Click);
			// 
			// simpleButton_OK
			// 
			this.simpleButton_OK.Location = new System.Drawing.Point(384, 360);
			this.simpleButton_OK.Name = "simpleButton_OK";
			this.simpleButton_OK.Size = new System.Drawing.Size(135, 32);
			this.simpleButton_OK.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Center, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Control, System.Drawing.SystemColors.ControlText);
			this.simpleButton_OK.TabIndex = 79;
			this.simpleButton_OK.Text = "OK";
			this.simpleButton_OK.Click += new System.EventHandler(this.simpleButton_OK_Click);
			// 
			// comboBoxEdit_TitratorName
			// 
			this.comboBoxEdit_TitratorName.EditValue = "NaOH";
			this.comboBoxEdit_TitratorName.Location = new System.Drawing.Point(368, 64);
			this.comboBoxEdit_TitratorName.Name = "comboBoxEdit_TitratorName";
			this.comboBoxEdit_TitratorName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																														  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_TitratorName.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_TitratorName.Size = new System.Drawing.Size(80, 26);
			this.comboBoxEdit_TitratorName.TabIndex = 103;
			this.comboBoxEdit_TitratorName.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_TitratorName_Validating);
			this.comboBoxEdit_TitratorName.Validated += new System.EventHandler(this.comboBoxEdit_TitratorName_Validated);
			this.comboBoxEdit_TitratorName.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_TitratorName_SelectedIndexChanged);
			// 
			// comboBoxEdit_ConversionName
			// 
			this.comboBoxEdit_ConversionName.EditValue = "檸檬酸";
			this.comboBoxEdit_ConversionName.Location = new System.Drawing.Point(280, 144);
			this.comboBoxEdit_ConversionName.Name = "comboBoxEdit_ConversionName";
			this.comboBoxEdit_ConversionName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																														   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_ConversionName.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_ConversionName.Size = new System.Drawing.Size(88, 26);
			this.comboBoxEdit_ConversionName.TabIndex = 104;
			this.comboBoxEdit_ConversionName.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_ConversionName_Validating);
			this.comboBoxEdit_ConversionName.Validated += new System.EventHandler(this.comboBoxEdit_ConversionName_Validated);
			this.comboBoxEdit_ConversionName.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_ConversionName_SelectedIndexChanged);
			// 
			// comboBoxEdit_ConversionUnit
			// 
			this.comboBoxEdit_ConversionUnit.EditValue = "%";
			this.comboBoxEdit_ConversionUnit.Location = new System.Drawing.Point(376, 144);
			this.comboBoxEdit_ConversionUnit.Name = "comboBoxEdit_ConversionUnit";
			this.comboBoxEdit_ConversionUnit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																														  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.comboBoxEdit_ConversionUnit.Properties.Style = new DevExpress.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136))), "", DevExpress.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Utils.VertAlignment.Center, ((System.Drawing.Image)(null)), System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText);
			this.comboBoxEdit_ConversionUnit.Size = new System.Drawing.Size(80, 26);
			this.comboBoxEdit_ConversionUnit.TabIndex = 105;
			this.comboBoxEdit_ConversionUnit.Tag = "";
			this.comboBoxEdit_ConversionUnit.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxEdit_ConversionUnit_Validating);
			this.comboBoxEdit_ConversionUnit.Validated += new System.EventHandler(this.comboBoxEdit_ConversionUnit_Validated);
			this.comboBoxEdit_ConversionUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit_ConversionUnit_SelectedIndexChanged);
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
			this.bar1.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			this.barButtonItem_SaveAs.Caption = "另存設定";
			this.barButtonItem_SaveAs.Id = 0;
			this.barButtonItem_SaveAs.Name = "barButtonItem_SaveAs";
			this.barButtonItem_SaveAs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_SaveAs_ItemClick);
			// 
			// barButtonItem_LoadFrom
			// 
			this.barButtonItem_LoadFrom.Caption = "載入設定";
			this.barButtonItem_LoadFrom.Id = 1;
			this.barButtonItem_LoadFrom.Name = "barButtonItem_LoadFrom";
			this.barButtonItem_LoadFrom.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_LoadFrom_ItemClick);
			// 
			// QuantitationSettings_Form
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(912, 470);
			this.ControlBox = false;
			this.Controls.Add(this.comboBoxEdit_ConversionUnit);
			this.Controls.Add(this.comboBoxEdit_ConversionName);
			this.Controls.Add(this.comboBoxEdit_TitratorName);
			this.Controls.Add(this.label_Formula);
			this.Controls.Add(this.comboBoxEdit_Assay_MaxLimit);
			this.Controls.Add(this.label_Assay_MaxLimit);
			this.Controls.Add(this.comboBoxEdit_Assay_MinLimitUnit);
			this.Controls.Add(this.comboBoxEdit_Assay_MinLimit);
			this.Controls.Add(this.label_Assay_MinLimit);
			this.Controls.Add(this.comboBoxEdit_CalculationFactor);
			this.Controls.Add(this.label_CalculationFactor);
			this.Controls.Add(this.comboBoxEdit_ConversionFactor);
			this.Controls.Add(this.label_ConversionFactor);
			this.Controls.Add(this.comboBoxEdit_TiratorFactor);
			this.Controls.Add(this.label_TiratorFactor);
			this.Controls.Add(this.comboBoxEdit_SampleUnit);
			this.Controls.Add(this.comboBoxEdit_SampleAmount);
			this.Controls.Add(this.label_SampleAmount);
			this.Controls.Add(this.comboBoxEdit_TitratorUnit);
			this.Controls.Add(this.comboBoxEdit_TiratorConc);
			this.Controls.Add(this.label_TiratorConc);
			this.Controls.Add(this.simpleButton_Cancel);
			this.Controls.Add(this.simpleButton_applyToAllSamples);
			this.Controls.Add(this.simpleButton_OK);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "QuantitationSettings_Form";
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Text = "定量運算數據設定";
			this.Load += new System.EventHandler(this.QuantitationSettings_Form_Load);
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_Assay_MaxLimit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_Assay_MinLimitUnit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_Assay_MinLimit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_CalculationFactor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_ConversionFactor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TiratorFactor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_SampleUnit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_SampleAmount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TitratorUnit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TiratorConc.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_TitratorName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_ConversionName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit_ConversionUnit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the preset lists and then shows the working values; it must run before the editors
		/// are used, because UpdateControls is called at its end.
		/// </summary>
		private void QuantitationSettings_Form_Load(object sender, System.EventArgs e)
		{
			// Items.Add appends, so a second pass without this guard would list every preset
			// twice.
			if (loaded)
				return ;
			loaded = true ;

			//
			// SampleAmount
			//
			repositoryItemComboBox_SampleAmount = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			// Adds 5, 10, … 50; for example, i = 3 adds 15.
			for (int i = 1; i <= 10; i++)
				comboBoxEdit_SampleAmount.Properties.Items.Add(i*5);
			this.repositoryItemComboBox_SampleAmount.AutoHeight = false;
			this.repositoryItemComboBox_SampleAmount.Name = "repositoryItemComboBox_SampleAmount";

			//
			// SampleUnit
			//
			repositoryItemComboBox_SampleUnit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			comboBoxEdit_SampleUnit.Properties.Items.Add("mL");
			comboBoxEdit_SampleUnit.Properties.Items.Add("mg");
			this.repositoryItemComboBox_SampleUnit.AutoHeight = false;
			this.repositoryItemComboBox_SampleUnit.Name = "repositoryItemComboBox_SampleUnit";

			//
			// TiratorConc
			//
			repositoryItemComboBox_TiratorConc = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			// The cast comes before the division, so i = 3 gives 0.3f; integer division would give
			// 0 for every i below 10.
			for (int i = 1; i <= 10; i++)
				comboBoxEdit_TiratorConc.Properties.Items.Add((float)i/10);
			this.repositoryItemComboBox_TiratorConc.AutoHeight = false;
			this.repositoryItemComboBox_TiratorConc.Name = "repositoryItemComboBox_TiratorConc";

			//
			// TitratorUnit
			//
			repositoryItemComboBox_TitratorUnit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			comboBoxEdit_TitratorUnit.Properties.Items.Add("N");
			comboBoxEdit_TitratorUnit.Properties.Items.Add("M");
			this.repositoryItemComboBox_TitratorUnit.AutoHeight = false;
			this.repositoryItemComboBox_TitratorUnit.Name = "repositoryItemComboBox_TitratorUnit";

			//
			// TitratorName
			//
			repositoryItemComboBox_TitratorName = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			comboBoxEdit_TitratorName.Properties.Items.Add("NaOH");
			comboBoxEdit_TitratorName.Properties.Items.Add("HCl");
			this.repositoryItemComboBox_TitratorName.AutoHeight = false;
			this.repositoryItemComboBox_TitratorName.Name = "repositoryItemComboBox_TitratorName";

			//
			// TiratorFactor
			//
			repositoryItemComboBox_TiratorFactor = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			// Adds 1 ahead of the loop, so the list reads 1, 5, 10, … 50, which is 11 items.
			comboBoxEdit_TiratorFactor.Properties.Items.Add(1);
			for (int i = 1; i <= 10; i++)
				comboBoxEdit_TiratorFactor.Properties.Items.Add(i*5);
			this.repositoryItemComboBox_TiratorFactor.AutoHeight = false;
			this.repositoryItemComboBox_TiratorFactor.Name = "repositoryItemComboBox_TiratorFactor";

			//
			// ConversionFactor
			//
			repositoryItemComboBox_ConversionFactor = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			// A single preset; any other value must be typed and pass the numeric check in
			// Validating.
			comboBoxEdit_ConversionFactor.Properties.Items.Add(0.0064F);
			this.repositoryItemComboBox_ConversionFactor.AutoHeight = false;
			this.repositoryItemComboBox_ConversionFactor.Name = "repositoryItemComboBox_ConversionFactor";

			//
			// ConversionName
			//
			repositoryItemComboBox_ConversionName = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			comboBoxEdit_ConversionName.Properties.Items.Add("檸檬酸");
			this.repositoryItemComboBox_ConversionName.AutoHeight = false;
			this.repositoryItemComboBox_ConversionName.Name = "repositoryItemComboBox_ConversionName";

			//
			// ConversionUnit
			//
			repositoryItemComboBox_ConversionUnit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			comboBoxEdit_ConversionUnit.Properties.Items.Add("%");
			this.repositoryItemComboBox_ConversionUnit.AutoHeight = false;
			this.repositoryItemComboBox_ConversionUnit.Name = "repositoryItemComboBox_ConversionUnit";

			//
			// CalculationFactor
			//
			repositoryItemComboBox_CalculationFactor = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			comboBoxEdit_CalculationFactor.Properties.Items.Add(1);
			for (int i = 1; i <= 10; i++)
				comboBoxEdit_CalculationFactor.Properties.Items.Add(i*5);
			this.repositoryItemComboBox_CalculationFactor.AutoHeight = false;
			this.repositoryItemComboBox_CalculationFactor.Name = "repositoryItemComboBox_CalculationFactor";

			//
			// Assay_MinLimit
			//
			repositoryItemComboBox_Assay_MinLimit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			// Adds 10, 20, … 100; the upper-limit list below uses the same steps.
			for (int i = 1; i <= 10; i++)
				comboBoxEdit_Assay_MinLimit.Properties.Items.Add(i*10);
			this.repositoryItemComboBox_Assay_MinLimit.AutoHeight = false;
			this.repositoryItemComboBox_Assay_MinLimit.Name = "repositoryItemComboBox_Assay_MinLimit";

			//
			// Assay_MaxLimit
			//
			repositoryItemComboBox_Assay_MaxLimit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			for (int i = 1; i <= 10; i++)
				comboBoxEdit_Assay_MaxLimit.Properties.Items.Add(i*10);
			this.repositoryItemComboBox_Assay_MaxLimit.AutoHeight = false;
			this.repositoryItemComboBox_Assay_MaxLimit.Name = "repositoryItemComboBox_Assay_MaxLimit";

			//
			// Assay_MinLimitUnit
			//
			repositoryItemComboBox_Assay_MinLimitUnit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			comboBoxEdit_Assay_MinLimitUnit.Properties.Items.Add("%");
			this.repositoryItemComboBox_Assay_MinLimitUnit.AutoHeight = false;
			this.repositoryItemComboBox_Assay_MinLimitUnit.Name = "repositoryItemComboBox_Assay_MinLimitUnit";

			// Runs after the lists are filled, so the shown values can line up with the preset
			// items.
			UpdateControls();
		}


		/// <summary>
		/// Copies each field of the working copy into its editor, setting EditValue directly; it is
		/// called at the end of Load and again after a settings file is loaded, so the editors
		/// always show quantitationSettings rather than the run's own copy.
		/// </summary>
		public void UpdateControls()
		{
			comboBoxEdit_SampleAmount.EditValue = quantitationSettings.sampleAmount ;
			comboBoxEdit_SampleUnit.EditValue = quantitationSettings.sampleUnit ;
			comboBoxEdit_TiratorConc.EditValue	= quantitationSettings.titratorConc ;
			comboBoxEdit_TitratorUnit.EditValue = quantitationSettings.titratorUnit ;
			comboBoxEdit_TitratorName.EditValue = quantitationSettings.titratorName ;
			
			comboBoxEdit_TiratorFactor.EditValue = quantitationSettings.titratorFactor ;
			comboBoxEdit_ConversionFactor.EditValue = quantitationSettings.conversionFactor ;
			comboBoxEdit_ConversionName.EditValue = quantitationSettings.conversionName ;
			comboBoxEdit_ConversionUnit.EditValue = quantitationSettings.conversionUnit;
			comboBoxEdit_CalculationFactor.EditValue = quantitationSettings.calculationFactor ;
			comboBoxEdit_Assay_MinLimit.EditValue = quantitationSettings.assay_MinLimit ;
			comboBoxEdit_Assay_MaxLimit.EditValue = quantitationSettings.assay_MaxLimit ;
			comboBoxEdit_Assay_MinLimitUnit.EditValue = quantitationSettings.assayUnit ;
		}

		/// <summary>
		/// Convert.ToString turns either typed text or a numeric list item into text for TryParse;
		/// empty text, which is the designer default, fails the parse. For example, "0" and "-2"
		/// are rejected, while "2.5" passes.
		/// </summary>
		private void comboBoxEdit_SampleAmount_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float val ;
			if (float.TryParse(Convert.ToString(comboBoxEdit_SampleAmount.EditValue), out val) == false || val <= 0)
			{
				MessageBox.Show("數值須大於 0") ;
				// Cancelling keeps focus in the editor and suppresses Validated, so the working
				// copy keeps its previous value.
				e.Cancel = true ;
			}
		}

		private void comboBoxEdit_SampleAmount_Validated(object sender, System.EventArgs e)
		{
			// Runs only after Validating passed, so the text is already known to be numeric; it is
			// parsed as a double and narrowed to float.
			quantitationSettings.sampleAmount = (float)Convert.ToDouble(comboBoxEdit_SampleAmount.EditValue) ;
		}

		private void comboBoxEdit_SampleAmount_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// DoValidate runs the Validating and Validated pair at once, so a value picked from
			// the list is stored without the user leaving the editor.
			comboBoxEdit_SampleAmount.DoValidate() ;
		}

		/// <summary>
		/// Left empty, so any text, including an empty one, is accepted as the sample unit.
		/// </summary>
		private void comboBoxEdit_SampleUnit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void comboBoxEdit_SampleUnit_Validated(object sender, System.EventArgs e)
		{
			// Stored exactly as shown, with no check that it is one of the listed units.
			quantitationSettings.sampleUnit = Convert.ToString(comboBoxEdit_SampleUnit.EditValue) ;
		}

		private void comboBoxEdit_SampleUnit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_SampleUnit.DoValidate() ;
		}

		private void comboBoxEdit_TiratorConc_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float val ;
			// This check only requires a number, so zero and negative concentrations pass, unlike
			// the sample amount.
			if (float.TryParse(Convert.ToString(comboBoxEdit_TiratorConc.EditValue), out val) == false)
			{
				MessageBox.Show("請輸入數值") ;
				e.Cancel = true ;
			}
		}

		private void comboBoxEdit_TiratorConc_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.titratorConc = (float)Convert.ToDouble(comboBoxEdit_TiratorConc.EditValue) ;
		}

		private void comboBoxEdit_TiratorConc_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_TiratorConc.DoValidate() ;
		}

		/// <summary>
		/// Left empty, so any text is accepted as the titrant unit.
		/// </summary>
		private void comboBoxEdit_TitratorUnit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void comboBoxEdit_TitratorUnit_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.titratorUnit = Convert.ToString(comboBoxEdit_TitratorUnit.EditValue) ;
		}

		private void comboBoxEdit_TitratorUnit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_TitratorUnit.DoValidate() ;
		}

		/// <summary>
		/// Left empty, so any text is accepted as the titrant name.
		/// </summary>
		private void comboBoxEdit_TitratorName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		
		}

		private void comboBoxEdit_TitratorName_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.titratorName = Convert.ToString(comboBoxEdit_TitratorName.EditValue) ;
		}

		private void comboBoxEdit_TitratorName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_TitratorName.DoValidate() ;
		}

		private void comboBoxEdit_TiratorFactor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float val ;
			// Same numeric-only rule as the concentration: "0" passes and "abc" is rejected.
			if (float.TryParse(Convert.ToString(comboBoxEdit_TiratorFactor.EditValue), out val) == false)
			{
				MessageBox.Show("請輸入數值") ;
				e.Cancel = true ;
			}
		}

		private void comboBoxEdit_TiratorFactor_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.titratorFactor = (float)Convert.ToDouble(comboBoxEdit_TiratorFactor.EditValue) ;
		}

		private void comboBoxEdit_TiratorFactor_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_TiratorFactor.DoValidate() ;
		}
	
		private void comboBoxEdit_ConversionFactor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float val ;
			// Numeric-only rule; a typed value such as "0.0125" passes, as does the single preset.
			if (float.TryParse(Convert.ToString(comboBoxEdit_ConversionFactor.EditValue), out val) == false)
			{
				MessageBox.Show("請輸入數值") ;
				e.Cancel = true ;
			}
		}

		private void comboBoxEdit_ConversionFactor_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.conversionFactor = (float)Convert.ToDouble(comboBoxEdit_ConversionFactor.EditValue) ;
		}

		private void comboBoxEdit_ConversionFactor_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_ConversionFactor.DoValidate() ;
		}

		private void comboBoxEdit_CalculationFactor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float val ;
			// Numeric-only rule, shared with the titrant and conversion factors.
			if (float.TryParse(Convert.ToString(comboBoxEdit_CalculationFactor.EditValue), out val) == false)
			{
				MessageBox.Show("請輸入數值") ;
				e.Cancel = true ;
			}
		}

		private void comboBoxEdit_CalculationFactor_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.calculationFactor = (float)Convert.ToDouble(comboBoxEdit_CalculationFactor.EditValue) ;
		}

		private void comboBoxEdit_CalculationFactor_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_CalculationFactor.DoValidate() ;
		}

		private void comboBoxEdit_Assay_MinLimit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float val ;
			// The lower limit allows zero: "0" passes, while "-1" and an empty box are rejected.
			if (float.TryParse(Convert.ToString(comboBoxEdit_Assay_MinLimit.EditValue), out val) == false || val < 0)
			{
				MessageBox.Show("數值須 >= 0") ;
				e.Cancel = true ;
			}
		}

		private void comboBoxEdit_Assay_MinLimit_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.assay_MinLimit = (float)Convert.ToDouble(comboBoxEdit_Assay_MinLimit.EditValue) ;
		}

		private void comboBoxEdit_Assay_MinLimit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_Assay_MinLimit.DoValidate() ;
		}

		/// <summary>
		/// Left empty, so any text is accepted as the assay unit.
		/// </summary>
		private void comboBoxEdit_Assay_MinLimitUnit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void comboBoxEdit_Assay_MinLimitUnit_Validated(object sender, System.EventArgs e)
		{
			// This editor sits beside the lower limit, but its value is stored as the single
			// assayUnit field.
			quantitationSettings.assayUnit = Convert.ToString(comboBoxEdit_Assay_MinLimitUnit.EditValue) ;
		}

		private void comboBoxEdit_Assay_MinLimitUnit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_Assay_MinLimitUnit.DoValidate() ;
		}

		private void comboBoxEdit_Assay_MaxLimit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float val ;
			// Unlike the lower limit, the upper limit must be strictly positive, so "0" is
			// rejected.
			if (float.TryParse(Convert.ToString(comboBoxEdit_Assay_MaxLimit.EditValue), out val) == false || val <= 0)
			{
				MessageBox.Show("數值須大於 0") ;
				e.Cancel = true ;
			}
		}

		private void comboBoxEdit_Assay_MaxLimit_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.assay_MaxLimit = (float)Convert.ToDouble(comboBoxEdit_Assay_MaxLimit.EditValue) ;
		}

		private void comboBoxEdit_Assay_MaxLimit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_Assay_MaxLimit.DoValidate() ;
		}

		/// <summary>
		/// Left empty, so any text is accepted as the conversion name.
		/// </summary>
		private void comboBoxEdit_ConversionName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void comboBoxEdit_ConversionName_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.conversionName = Convert.ToString(comboBoxEdit_ConversionName.EditValue) ;
		}

		private void comboBoxEdit_ConversionName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_ConversionName.DoValidate() ;
		}

		/// <summary>
		/// Left empty, so any text is accepted as the conversion unit.
		/// </summary>
		private void comboBoxEdit_ConversionUnit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		private void comboBoxEdit_ConversionUnit_Validated(object sender, System.EventArgs e)
		{
			quantitationSettings.conversionUnit = Convert.ToString(comboBoxEdit_ConversionUnit.EditValue) ;
		}

		private void comboBoxEdit_ConversionUnit_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			comboBoxEdit_ConversionUnit.DoValidate() ;
		}

		/// <summary>
		/// Writes the edits to the sequence's shared settings and then hands the spreading to the
		/// sequence; this handler itself does not copy into sampleRun.
		/// </summary>
		private void simpleButton_applyToAllSamples_Click(object sender, System.EventArgs e)
		{
			sequence.quantitationSettings.CopyFrom(quantitationSettings) ;
			sequence.CheckToUpdate_QuantitationSettings_ForAll_SampleRuns() ;

			// Setting DialogResult closes the modal dialog and reports OK to the code that showed
			// it.
			DialogResult = DialogResult.OK ;
		}

		private void simpleButton_OK_Click(object sender, System.EventArgs e)
		{
			// The copy must happen before RecalculateAssay so that the recalculation uses the new
			// values.
			sampleRun.quantitationSettings.CopyFrom(quantitationSettings) ;
			sampleRun.RecalculateAssay() ;
			// The run's form is refreshed only when one is attached to the run.
			if (sampleRun.sampleRunForm != null)
				sampleRun.sampleRunForm.UpdateContents() ;
			// The sequence's settings also take the values just confirmed for this run.
			sequence.quantitationSettings.CopyFrom(quantitationSettings) ;

			DialogResult = DialogResult.OK ;
		}

		private void simpleButton_Cancel_Click(object sender, System.EventArgs e)
		{
			// Nothing is copied out, so the edits stay in the working copy and are dropped with
			// the dialog.
			DialogResult = DialogResult.Cancel ;
		}

		private void barButtonItem_SaveAs_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Writes the working copy, including values loaded or edited but not yet confirmed, to
			// a file the user picks.
			Stream OpenFileStream = null ;	
			// Create a new SaveFileDialog instance, configure it, and open it.
			SaveFileDialog SaveFileDialog1 = new SaveFileDialog();
			SaveFileDialog1.Filter = "Setting & Calibration files (*.set_qua)|*.set_qua";
			SaveFileDialog1.FilterIndex = 1;
			SaveFileDialog1.RestoreDirectory = false;
			// Starts browsing in the UserSettings folder under the program's system directory.
			SaveFileDialog1.InitialDirectory = mainForm.systemDirectory + @"\UserSettings" ;
			if (SaveFileDialog1.ShowDialog()== DialogResult.OK)
			{
				// Retrieves the stream associated with the file selected by the user in the 
				// SaveFileDialog; request write permission to the file.
				OpenFileStream = SaveFileDialog1.OpenFile();
				// Serialization runs only when the dialog returned a writable stream.
				if(OpenFileStream != null)
				{
					// Get the binary formatter 
					IFormatter Formatter = new BinaryFormatter();
					// Serialize to disk
					quantitationSettings.Serialize(OpenFileStream, Formatter) ;
					OpenFileStream.Close();
				}
				// Shown after any accepted dialog, outside the null check.
				MessageBox.Show("已儲存") ;
			}
		}

		/// <summary>
		/// Replaces the working copy with the contents of a saved settings file; the run is not
		/// changed until OK or apply-to-all.
		/// </summary>
		private void barButtonItem_LoadFrom_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			// Create a new OpenFileDialog instance, configure it, and open it.
			OpenFileDialog OpenFileDialog1 = new OpenFileDialog();
			OpenFileDialog1.Filter = "Setting & Calibration files (*.set_qua)|*.set_qua";
			OpenFileDialog1.FilterIndex = 1;
			OpenFileDialog1.RestoreDirectory = false;
			OpenFileDialog1.DefaultExt = "set_qua";
			OpenFileDialog1.InitialDirectory = mainForm.systemDirectory + @"\UserSettings" ;
			if (OpenFileDialog1.ShowDialog()== DialogResult.OK)
			{
				string FileName ;
				Stream OpenFileStream ;
				FileName = OpenFileDialog1.FileName;
				// Opens the file read-only and lets other readers share it while it is being read.
				OpenFileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					
				// Get the binary formatter 
				IFormatter Formatter = new BinaryFormatter();
				// The binder decides which type each stored type name is resolved to during
				// deserialization.
				Formatter.Binder = new StoredTypesBinder();
				quantitationSettings.DeSerialize(OpenFileStream, Formatter) ;
				OpenFileStream.Close();
				// Refreshes the editors so they show the loaded values.
				UpdateControls() ;
			}
		}

	}
}
