/*
 * Shows a titration sequence as a banded grid with one row per sample run, where the rows are the
 * runs of every sample in the sequence, flattened into curSampleRunList. On load the form either
 * builds a new sequence in an empty folder, using the sample and run counts from
 * SetNewSequenceForm, or deserializes sequence_structure.bin from an existing folder. It then
 * binds curSampleRunList to the grid. The edit handlers add, insert or remove samples and runs and
 * keep the numbered <sample>_R<n>.sru files on disk in step. After each change they serialize the
 * sequence and rebind a freshly collected list. Starting a run puts Sequence.StartToRun on a
 * worker thread, and curSequence.startToRun and deviceIsRunning then block saving, closing and new
 * starts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Threading;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;

namespace ProTitration
{
	/// <summary>
	/// Summary description for SequenceForm.
	/// </summary>
	public class SequenceForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Win32 Beep imported from Kernel32; Freq is the tone in hertz and Duration the length in
		/// milliseconds.
		/// </summary>
		[DllImport("Kernel32.dll")]
		public static extern bool Beep(int Freq, int Duration);

		/// <summary>
		/// Do_Start sets this to true when it launches the sequence thread. While it is true,
		/// Do_Start stops a running sequence instead of starting one, and SequenceForm_Closing
		/// refuses to close.
		/// </summary>
		public bool deviceIsRunning = false;
		/// <summary>
		/// Owning main window, passed to the two-argument constructor. Do_Start asks its deviceList
		/// whether all devices are valid, and the summary report receives it, so both need it to be
		/// non-null.
		/// </summary>
		public MainForm mainForm = null;
		/// <summary>
		/// Lets SequenceForm_Load run its grid setup and its New/Open dialog at most once per form.
		/// </summary>
		public bool loaded = false;
		//控制項變數

		public Sequence curSequence = null;
		/// <summary>
		/// Every run of every sample, in the order GetCollectedSampleRunList returns them. Grid row
		/// handle i is used directly as an index into this list, so it must be rebuilt and rebound
		/// after any structural change.
		/// </summary>
		public SampleRunList curSampleRunList = null;
		/// <summary>
		/// Window title without the "*" marker. The MemberModified setter restores or extends this
		/// string, so it has to be updated every time Text is given a new folder name.
		/// </summary>
		private string originalText = null;
		private System.ComponentModel.Container components = null;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarSubItem File_barSubItem;
		private DevExpress.XtraBars.BarSubItem OpenFile;
		private DevExpress.XtraBars.BarButtonItem Save;
		private DevExpress.XtraBars.BarButtonItem SaveAs;
		private DevExpress.XtraBars.BarSubItem Edit_barSubItem;
		private DevExpress.XtraBars.BarSubItem Acquisition_barSubItem;
		private DevExpress.XtraBars.BarSubItem OpenNewFile;
		private DevExpress.XtraBars.BarButtonItem OpenFile_SampleRun;
		public DevExpress.XtraGrid.GridControl gridControl_Sequence;
		public DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView_Sequence;
		private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand1;
		private DevExpress.XtraBars.BarButtonItem NewFile_SampleRun;
		private DevExpress.XtraBars.BarButtonItem Insert_Sample;
		private DevExpress.XtraBars.BarButtonItem Insert_SampleRun;
		private DevExpress.XtraBars.BarButtonItem Delete_Sample;
		private DevExpress.XtraBars.BarButtonItem Delete_SampleRun;
		private DevExpress.XtraBars.BarButtonItem Copy;
		private DevExpress.XtraBars.BarManager bm;
		private DevExpress.XtraBars.Bar bar2;
		private DevExpress.XtraBars.BarStaticItem Status_barStaticItem;
		private DevExpress.XtraBars.BarEditItem progressbarControl_barEditItem;
		private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
		private DevExpress.XtraBars.BarButtonItem Add_Sample;
		private DevExpress.XtraBars.BarButtonItem Add_SampleRun;

		/// <summary>
		/// Each column's width is grid width × its ratio × Ratio_AllColumn, and the five ratios add
		/// up to 1.0. For an 848-pixel grid this gives widths of 84, 84, 169, 169 and 339.
		/// </summary>
		private float ratio_SampleName = 0.1f;//注意 Grid欄位的最大寬度為16384
		private float ratio_RunTime_Sample = 0.1f;
		private float ratio_OpenSampleRun = 0.2f;
		private float ratio_SampleRumINF = 0.2f;
		private float ratio_SampleRum_Image = 0.4f;
		private DevExpress.XtraBars.BarButtonItem AboutProTitration;
		/// <summary>
		/// NewFile_Sequence and OpenFile_Sequence set this when the user cancels or loading fails.
		/// The form does not close itself on those paths, so this flag is the only record that it
		/// came up empty.
		/// </summary>
		public bool askedToBeDisposed = false;

		/// <summary>
		/// Modal dialog whose sampleCount, sampleRunCount and sampleRunTime drive the loops in
		/// NewFile_Sequence.
		/// </summary>
		public SetNewSequenceForm setNewSequenceForm;

		public enum enum_OpenOrNew { Open, New };
		/// <summary>
		/// Chooses which branch SequenceForm_Load takes, either building a new sequence or opening
		/// one. Defaults to New.
		/// </summary>
		public enum_OpenOrNew openOrNew = enum_OpenOrNew.New;

		private BarButtonItem SequenceConfigurations_barButtonItem;
		private BarButtonItem barButtonItem_TitrationDataList;
		/// <summary>
		/// Do_Start switches this item's caption between start and stop text, so one menu entry
		/// both starts and stops the sequence.
		/// </summary>
		private BarButtonItem barStaticItem_Start;
		private BarButtonItem barButtonItem_Start_MeasureOnly;

		/// <summary>
		/// Leaves mainForm null and openOrNew at New.
		/// </summary>
		public SequenceForm()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Stores the owner and the New/Open choice that SequenceForm_Load acts on later.
		/// </summary>
		public SequenceForm(MainForm mainForm, enum_OpenOrNew openOrNew)
		{
			InitializeComponent();
			this.mainForm = mainForm;
			this.openOrNew = openOrNew;	
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes designer components only on an explicit Dispose call, not from the
			// finalizer path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SequenceForm));
            this.bm = new DevExpress.XtraBars.BarManager();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.File_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.OpenFile = new DevExpress.XtraBars.BarSubItem();
            this.OpenFile_SampleRun = new DevExpress.XtraBars.BarButtonItem();
            this.Save = new DevExpress.XtraBars.BarButtonItem();
            this.SaveAs = new DevExpress.XtraBars.BarButtonItem();
            this.OpenNewFile = new DevExpress.XtraBars.BarSubItem();
            this.NewFile_SampleRun = new DevExpress.XtraBars.BarButtonItem();
            this.Edit_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.Copy = new DevExpress.XtraBars.BarButtonItem();
            this.Add_Sample = new DevExpress.XtraBars.BarButtonItem();
            this.Insert_Sample = new DevExpress.XtraBars.BarButtonItem();
            this.Delete_Sample = new DevExpress.XtraBars.BarButtonItem();
            this.Add_SampleRun = new DevExpress.XtraBars.BarButtonItem();
            this.Insert_SampleRun = new DevExpress.XtraBars.BarButtonItem();
            this.Delete_SampleRun = new DevExpress.XtraBars.BarButtonItem();
            this.Acquisition_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.barStaticItem_Start = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_TitrationDataList = new DevExpress.XtraBars.BarButtonItem();
            this.SequenceConfigurations_barButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.Status_barStaticItem = new DevExpress.XtraBars.BarStaticItem();
            this.progressbarControl_barEditItem = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.AboutProTitration = new DevExpress.XtraBars.BarButtonItem();
            this.gridControl_Sequence = new DevExpress.XtraGrid.GridControl();
            this.bandedGridView_Sequence = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.barButtonItem_Start_MeasureOnly = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.bm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_Sequence)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView_Sequence)).BeginInit();
            this.SuspendLayout();
            // 
            // bm
            // 
            this.bm.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar2});
            this.bm.DockControls.Add(this.barDockControlTop);
            this.bm.DockControls.Add(this.barDockControlBottom);
            this.bm.DockControls.Add(this.barDockControlLeft);
            this.bm.DockControls.Add(this.barDockControlRight);
            this.bm.Form = this;
            this.bm.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.File_barSubItem,
            this.NewFile_SampleRun,
            this.OpenFile,
            this.Save,
            this.SaveAs,
            this.Edit_barSubItem,
            this.Acquisition_barSubItem,
            this.barStaticItem_Start,
            this.OpenNewFile,
            this.OpenFile_SampleRun,
            this.Insert_Sample,
            this.Insert_SampleRun,
            this.Delete_Sample,
            this.Delete_SampleRun,
            this.Copy,
            this.Status_barStaticItem,
            this.progressbarControl_barEditItem,
            this.Add_Sample,
            this.Add_SampleRun,
            this.AboutProTitration,
            this.SequenceConfigurations_barButtonItem,
            this.barButtonItem_TitrationDataList,
            this.barButtonItem_Start_MeasureOnly});
            this.bm.MainMenu = this.bar1;
            this.bm.MaxItemId = 34;
            this.bm.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemProgressBar1});
            this.bm.StatusBar = this.bar2;
            // 
            // bar1
            // 
            this.bar1.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bar1.Appearance.Options.UseFont = true;
            this.bar1.BarName = "Custom 1";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.File_barSubItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.Edit_barSubItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.Acquisition_barSubItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_TitrationDataList),
            new DevExpress.XtraBars.LinkPersistInfo(this.SequenceConfigurations_barButtonItem)});
            this.bar1.OptionsBar.MultiLine = true;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Custom 1";
            // 
            // File_barSubItem
            // 
            this.File_barSubItem.Caption = "檔案";
            this.File_barSubItem.Id = 0;
            this.File_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.OpenFile),
            new DevExpress.XtraBars.LinkPersistInfo(this.Save),
            new DevExpress.XtraBars.LinkPersistInfo(this.SaveAs),
            new DevExpress.XtraBars.LinkPersistInfo(this.OpenNewFile)});
            this.File_barSubItem.Name = "File_barSubItem";
            // 
            // OpenFile
            // 
            this.OpenFile.Caption = "開啟";
            this.OpenFile.Id = 2;
            this.OpenFile.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.OpenFile_SampleRun)});
            this.OpenFile.Name = "OpenFile";
            this.OpenFile.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.OpenFile.UseOwnFont = true;
            // 
            // OpenFile_SampleRun
            // 
            this.OpenFile_SampleRun.Caption = "開啟樣品測試";
            this.OpenFile_SampleRun.Id = 13;
            this.OpenFile_SampleRun.Name = "OpenFile_SampleRun";
            this.OpenFile_SampleRun.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenFile_SampleRun_ItemClick);

            // 
            // Save
            // 
            this.Save.Caption = "儲存";
            this.Save.Id = 3;
            this.Save.Name = "Save";
            this.Save.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Save.UseOwnFont = true;
            this.Save.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Save_ItemClick);
            // 
            // SaveAs
            // 
            this.SaveAs.Caption = "另存";
            this.SaveAs.Id = 4;
            this.SaveAs.Name = "SaveAs";
            this.SaveAs.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.SaveAs.UseOwnFont = true;
            this.SaveAs.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.SaveAs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveAs_ItemClick);
            // 
            // OpenNewFile
            // 
            this.OpenNewFile.Caption = "新增";
            this.OpenNewFile.Id = 10;
            this.OpenNewFile.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.NewFile_SampleRun)});
            this.OpenNewFile.Name = "OpenNewFile";
            this.OpenNewFile.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.OpenNewFile.UseOwnFont = true;
            // 
            // NewFile_SampleRun
            // 
            this.NewFile_SampleRun.Caption = "新增樣品測試";
            this.NewFile_SampleRun.Id = 1;
            this.NewFile_SampleRun.Name = "NewFile_SampleRun";
            this.NewFile_SampleRun.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.NewFile_SampleRun.UseOwnFont = true;
            this.NewFile_SampleRun.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.NewFile_SampleRun_ItemClick);
            // 
            // Edit_barSubItem
            // 
            this.Edit_barSubItem.Caption = "編輯";
            this.Edit_barSubItem.Id = 5;
            this.Edit_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.Copy),
            new DevExpress.XtraBars.LinkPersistInfo(this.Add_Sample),
            new DevExpress.XtraBars.LinkPersistInfo(this.Insert_Sample),
            new DevExpress.XtraBars.LinkPersistInfo(this.Delete_Sample),
            new DevExpress.XtraBars.LinkPersistInfo(this.Add_SampleRun),
            new DevExpress.XtraBars.LinkPersistInfo(this.Insert_SampleRun),
            new DevExpress.XtraBars.LinkPersistInfo(this.Delete_SampleRun)});
            this.Edit_barSubItem.Name = "Edit_barSubItem";
            // 
            // Copy
            // 
            this.Copy.Caption = "複製";
            this.Copy.Id = 18;
            this.Copy.Name = "Copy";
            this.Copy.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.Copy.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Copy_ItemClick);
            // 
            // Add_Sample
            // 
            this.Add_Sample.Caption = "新增批次";
            this.Add_Sample.Id = 25;
            this.Add_Sample.Name = "Add_Sample";
            this.Add_Sample.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Add_Sample.UseOwnFont = true;
            this.Add_Sample.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Add_Sample_ItemClick);
            // 
            // Insert_Sample
            // 
            this.Insert_Sample.Caption = "插入批次";
            this.Insert_Sample.Id = 14;
            this.Insert_Sample.Name = "Insert_Sample";
            this.Insert_Sample.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Insert_Sample.UseOwnFont = true;
            this.Insert_Sample.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Insert_Sample_ItemClick);
            // 
            // Delete_Sample
            // 
            this.Delete_Sample.Caption = "移除批次";
            this.Delete_Sample.Id = 16;
            this.Delete_Sample.Name = "Delete_Sample";
            this.Delete_Sample.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Delete_Sample.UseOwnFont = true;
            this.Delete_Sample.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Delete_Sample_ItemClick);
            // 
            // Add_SampleRun
            // 
            this.Add_SampleRun.Caption = "新增批次重複測試";
            this.Add_SampleRun.Id = 26;
            this.Add_SampleRun.Name = "Add_SampleRun";
            this.Add_SampleRun.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Add_SampleRun_ItemClick);
            // 
            // Insert_SampleRun
            // 
            this.Insert_SampleRun.Caption = "插入批次重複測試";
            this.Insert_SampleRun.Id = 15;
            this.Insert_SampleRun.Name = "Insert_SampleRun";
            this.Insert_SampleRun.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.Insert_SampleRun.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Insert_SampleRun_ItemClick);
            // 
            // Delete_SampleRun
            // 
            this.Delete_SampleRun.Caption = "移除批次重複測試";
            this.Delete_SampleRun.Id = 17;
            this.Delete_SampleRun.Name = "Delete_SampleRun";
            this.Delete_SampleRun.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Delete_SampleRun_ItemClick);
            // 
            // Acquisition_barSubItem
            // 
            this.Acquisition_barSubItem.Caption = "進行";
            this.Acquisition_barSubItem.Id = 7;
            this.Acquisition_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem_Start),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_Start_MeasureOnly)});
            this.Acquisition_barSubItem.Name = "Acquisition_barSubItem";
            // 
            // barStaticItem_Start
            // 
            this.barStaticItem_Start.Caption = "進行現在的批次序列_滴定";
            this.barStaticItem_Start.Id = 8;
            this.barStaticItem_Start.Name = "barStaticItem_Start";
            this.barStaticItem_Start.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.barStaticItem_Start.UseOwnFont = true;
            this.barStaticItem_Start.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Start_ItemClick);
            // 
            // barButtonItem_TitrationDataList
            // 
            this.barButtonItem_TitrationDataList.Caption = "定量數據結果摘要報表";
            this.barButtonItem_TitrationDataList.Id = 32;
            this.barButtonItem_TitrationDataList.Name = "barButtonItem_TitrationDataList";
            this.barButtonItem_TitrationDataList.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_TitrationDataList_ItemClick);
            // 
            // SequenceConfigurations_barButtonItem
            // 
            this.SequenceConfigurations_barButtonItem.Caption = "選擇儀器連接組態設定";
            this.SequenceConfigurations_barButtonItem.Id = 29;
            this.SequenceConfigurations_barButtonItem.Name = "SequenceConfigurations_barButtonItem";
            this.SequenceConfigurations_barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SequenceConfigurations_barButtonItem_ItemClick);
            // 
            // bar2
            // 
            this.bar2.BarName = "Custom 2";
            this.bar2.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.Status_barStaticItem),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.progressbarControl_barEditItem, "", false, true, true, 102)});
            this.bar2.OptionsBar.AllowQuickCustomization = false;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Custom 2";
            // 
            // Status_barStaticItem
            // 
            this.Status_barStaticItem.Caption = "Status ";
            this.Status_barStaticItem.Id = 21;
            this.Status_barStaticItem.Name = "Status_barStaticItem";
            this.Status_barStaticItem.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // progressbarControl_barEditItem
            // 
            this.progressbarControl_barEditItem.Caption = "progressbar";
            this.progressbarControl_barEditItem.Edit = this.repositoryItemProgressBar1;
            this.progressbarControl_barEditItem.Id = 22;
            this.progressbarControl_barEditItem.Name = "progressbarControl_barEditItem";
            // 
            // repositoryItemProgressBar1
            // 
            this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // AboutProTitration
            // 
            this.AboutProTitration.Caption = "關於 ProTitration";
            this.AboutProTitration.Id = 28;
            this.AboutProTitration.Name = "AboutProTitration";
            // 
            // gridControl_Sequence
            // 
            this.gridControl_Sequence.EmbeddedNavigator.Name = "";
            this.gridControl_Sequence.Location = new System.Drawing.Point(100, 100);
            this.gridControl_Sequence.MainView = this.bandedGridView_Sequence;
            this.gridControl_Sequence.Name = "gridControl_Sequence";
            this.gridControl_Sequence.Size = new System.Drawing.Size(400, 250);
            this.gridControl_Sequence.Styles.AddReplace("Row", new DevExpress.Utils.ViewStyleEx("Row", "Grid", new System.Drawing.Font("PMingLiU", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136))), DevExpress.Utils.StyleOptions.StyleEnabled, System.Drawing.SystemColors.Window, System.Drawing.SystemColors.WindowText, System.Drawing.Color.Empty, System.Drawing.Drawing2D.LinearGradientMode.Horizontal));
            this.gridControl_Sequence.Styles.AddReplace("SelectedRow", new DevExpress.Utils.ViewStyleEx("SelectedRow", "Grid", new System.Drawing.Font("PMingLiU", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136))), ((DevExpress.Utils.StyleOptions)((((((DevExpress.Utils.StyleOptions.StyleEnabled | DevExpress.Utils.StyleOptions.UseBackColor) 
            | DevExpress.Utils.StyleOptions.UseDrawFocusRect) 
            | DevExpress.Utils.StyleOptions.UseFont) 
            | DevExpress.Utils.StyleOptions.UseForeColor) 
            | DevExpress.Utils.StyleOptions.UseImage))), System.Drawing.SystemColors.Highlight, System.Drawing.SystemColors.HighlightText, System.Drawing.Color.Empty, System.Drawing.Drawing2D.LinearGradientMode.Horizontal));
            this.gridControl_Sequence.TabIndex = 4;
            this.gridControl_Sequence.Text = "gridControl1";
            this.gridControl_Sequence.SizeChanged += new System.EventHandler(this.gridControl_Sequence_SizeChanged);
            // 
            // bandedGridView_Sequence
            // 
            this.bandedGridView_Sequence.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand1});
            this.bandedGridView_Sequence.GridControl = this.gridControl_Sequence;
            this.bandedGridView_Sequence.HorzScrollStep = 10;
            this.bandedGridView_Sequence.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            this.bandedGridView_Sequence.Name = "bandedGridView_Sequence";
            this.bandedGridView_Sequence.OptionsView.ShowGroupedColumns = false;
            this.bandedGridView_Sequence.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bandedGridView_Sequence_MouseDown);
            // 
            // gridBand1
            // 
            this.gridBand1.Caption = "gridBand1";
            this.gridBand1.Name = "gridBand1";
            // 
            // barButtonItem_Start_MeasureOnly
            // 
            this.barButtonItem_Start_MeasureOnly.Caption = "進行現在的批次序列_只量測(不滴定)";
            this.barButtonItem_Start_MeasureOnly.Id = 33;
            this.barButtonItem_Start_MeasureOnly.Name = "barButtonItem_Start_MeasureOnly";
            this.barButtonItem_Start_MeasureOnly.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.barButtonItem_Start_MeasureOnly.UseOwnFont = true;
            this.barButtonItem_Start_MeasureOnly.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_Start_MeasureOnly_ItemClick);
            // 
            // SequenceForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
            this.ClientSize = new System.Drawing.Size(848, 466);
            this.Controls.Add(this.gridControl_Sequence);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SequenceForm";
            this.Text = "ProTitration";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SequenceForm_Closing);
            this.SizeChanged += new System.EventHandler(this.SequenceForm_SizeChanged);
            this.Load += new System.EventHandler(this.SequenceForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl_Sequence)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView_Sequence)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// Windows Forms dialogs such as FolderBrowserDialog need a single-threaded apartment on
		/// the UI thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The process starts with MainForm, not with this form.
			Application.Run(new MainForm());
		}

		private bool memberModified = false;
		#region 參數
		/// <summary>
		/// The setter returns early when the value does not change, so the title is rewritten only
		/// on a real transition: true gives originalText followed by "*", and false gives
		/// originalText alone.
		/// </summary>
		public bool MemberModified
		{
			get{ return memberModified;}
			set
			{
				if( this.MemberModified == value) return;
				this.memberModified = value;
				if(this.memberModified == true)
				{
					this.Text = this.originalText + "*";
				}
				else
				{
					this.Text = this.originalText;
				}
			}
		}
		/// <summary>
		/// Write-only alias that forwards to MemberModified, so the title marker updates the same
		/// way.
		/// </summary>
		public bool MemberModified_InIndependentFiles
		{
			set{this.MemberModified = value;}
		}
		#endregion
		#region  讀檔, 儲存
		/// <summary>
		/// Asks for an empty folder, then the sample and run counts. Either cancel returns false
		/// with askedToBeDisposed set. Otherwise it builds the samples and their runs, serializes
		/// everything into the folder, and binds the collected runs to the grid. For example, 2
		/// samples with 3 runs each give Batch 1_R1.sru to Batch 1_R3.sru and Batch 2_R1.sru to
		/// Batch 2_R3.sru.
		/// </summary>
		public bool NewFile_Sequence()
		{
			string folderSelected = GetNewSequenceFolder("New");
			if(folderSelected == "")
			{
				this.askedToBeDisposed = true;
				return false;
			}
			this.Status_barStaticItem.Caption = "建構中.....";
			this.Update();

			// With no data source the grid shows no rows, so CustomDrawCell is not asked to index
			// curSampleRunList while the sequence is being rebuilt.
			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			this.setNewSequenceForm = new SetNewSequenceForm(this);
			if(this.setNewSequenceForm.ShowDialog() == DialogResult.Cancel)
			{
				this.askedToBeDisposed = true;
				return false;
			}
			this.curSequence = new Sequence(this);
			this.curSequence.sequenceForm = this;

			// Serialize writes into FolderToSaveTo, so the folder must be set before the serialize
			// call below.
			this.curSequence.FolderToSaveTo = folderSelected;

			this.curSequence.MemberModified = true;

			for( int i=0; i<this.setNewSequenceForm.sampleCount; i++)
			{
				Sample newSample = new Sample(this.curSequence.sampleList);
				this.curSequence.sampleList.Add(newSample);
				// The name is read after the sample is in the list, from IndexInList_1_Based; the
				// third sample becomes "Batch 3".
				newSample.Name = "Batch " + newSample.IndexInList_1_Based.ToString();

				for( int j=0; j<this.setNewSequenceForm.sampleRunCount; j++)
				{
					SampleRun newSampleRun = new SampleRun(newSample.sampleRunList);
					// Run file names follow <sample name>_R<run index>.sru, for example "Batch
					// 2_R1.sru". The insert and delete handlers rebuild paths from the same
					// pattern to move and delete files, so the two must stay in step.
					newSampleRun.fileName = newSample.Name + "_R" + newSampleRun.IndexInList_1_Based.ToString() +  ".sru";
					newSampleRun.MemberModified = true;
					newSample.sampleRunList.Add(newSampleRun);
				}
				newSample.RunTime = this.setNewSequenceForm.sampleRunTime;

				int progress = 1;
				this.progressbarControl_barEditItem.EditValue = 10 * progress;
				this.Update();
				if(progress == 10)
				{
					progress = 1;
					this.progressbarControl_barEditItem.EditValue = 0;
					this.Update();
				}
			}
			this.progressbarControl_barEditItem.EditValue = 100;
			// Writes the new structure and its runs to FolderToSaveTo before the grid is bound.
			this.curSequence.Serialize();

			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();

			this.Text = "ProTitration - " + folderSelected;
			// Copied after Text so that later "*" toggling keeps the folder in the title.
			this.originalText = this.Text;
			this.Status_barStaticItem.Caption = "準備";
			this.progressbarControl_barEditItem.EditValue = 0;
			return true;
		}

		/// <summary>
		/// Shows a folder chooser for the mode given in str. It returns the chosen path, or "" on
		/// cancel, on a rejected folder, or for any other mode string, and every caller treats ""
		/// as an abort. New and SaveAs accept only a folder without sequence_structure.bin; Open
		/// accepts only a folder that has one. Only the file's existence is checked.
		/// </summary>
		private string GetNewSequenceFolder(string str)
		{
			if( str == "New" )
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
				folderBrowserDialog.Description = " 請新增一個資料夾,新增後,選擇該資料夾,以儲存新樣品序列的全部檔案 ";
				folderBrowserDialog.ShowNewFolderButton = true; 
				if( folderBrowserDialog.ShowDialog() == DialogResult.OK )
				{
					// The marker file's presence means the folder already holds a sequence, so it
					// is refused here to keep an existing one from being overwritten.
					if( File.Exists ( folderBrowserDialog.SelectedPath + "\\sequence_structure.bin"))
					{
						MessageBox.Show (this,"檔案已存在, 請選擇其他資料夾或新增資料夾", "檔案位置" );
						return "";
					}
					else
					{
						return folderBrowserDialog.SelectedPath;
					}
				}
				else
				{
					return "";
				}
			}
			else if( str == "Open" )
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
				folderBrowserDialog.Description = " 請選擇一個樣品序列資料夾 ";
				folderBrowserDialog.ShowNewFolderButton = false;
				if( folderBrowserDialog.ShowDialog() == DialogResult.OK )
				{
					// Only the existence of the structure file is checked here; whether it can
					// actually be read is found out later by DeSerialize.
					if( File.Exists ( folderBrowserDialog.SelectedPath + "\\sequence_structure.bin"))
					{
						return folderBrowserDialog.SelectedPath;
					}
					else
					{
						MessageBox.Show (this,"檔案不存在或已毀損", "錯誤" );
						return "";
					}
				}
				else
				{
					return "";
				}
			}
			else if( str == "SaveAs" )
			{
				FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
				folderBrowserDialog.Description = " 請新增一個資料夾,新增後,選擇該資料夾,以儲存樣品序列的全部檔案 ";
				folderBrowserDialog.ShowNewFolderButton = true; 
				if( folderBrowserDialog.ShowDialog() == DialogResult.OK )
				{
					if( File.Exists ( folderBrowserDialog.SelectedPath + "\\sequence_structure.bin"))
					{
						MessageBox.Show (this,"檔案已存在, 請選擇其他資料夾或新增資料夾", "檔案位置" );
						return "";
					}
					else
					{
						return folderBrowserDialog.SelectedPath;
					}
				}
				else
				{
					return "";
				}
			}
			return "";
		}

		#endregion
		#region form events
		/// <summary>
		/// Order matters. The grid columns are built first. Both delegates are created before
		/// NewFile_Sequence or OpenFile_Sequence run, because MouseDown and the .sru menu handlers
		/// pass them to BeginInvoke. The modal New/Open dialogs come last.
		/// </summary>
		private void SequenceForm_Load(object sender, System.EventArgs e)
		{
			if (this.loaded == true) return;
			this.DO_Load_gridControl_Sequence();

			this.openOrCloseSampleRunForm_Delegate = new OpenOrCloseSampleRunForm_Delegate(OpenOrCloseSampleRunForm);
			this.gridControl_Sequence_InvalidateRow_Delegate = new GridControl_Sequence_InvalidateRow_Delegate(GridControl_Sequence_InvalidateRow);

			this.Status_barStaticItem.Caption = "準備";
			// In the New/Open flow curSequence is still null at this point; rows are bound here
			// only if the sequence was assigned before the form loaded.
			if(this.curSequence != null)
			{
				this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
				this.gridControl_Sequence.DataSource = this.curSampleRunList;
				this.gridControl_Sequence.RefreshDataSource();
			}

			this.loaded = true;
			if(this.openOrNew == enum_OpenOrNew.New)
			{
				this.NewFile_Sequence();
			}
			else if( this.openOrNew == enum_OpenOrNew.Open)
			{
				this.OpenFile_Sequence();
			}
			this.BringToFront();
			this.WindowState = FormWindowState.Maximized;
		}

		/// <summary>
		/// Sum of the five width ratios: 0.1 + 0.1 + 0.2 + 0.2 + 0.4 = 1.0. If the ratios were
		/// changed to add up to 1.2, every column would become 20% wider than its own ratio alone
		/// would give.
		/// </summary>
		public float Ratio_AllColumn
		{
			get{return ratio_SampleName + ratio_RunTime_Sample + ratio_OpenSampleRun + ratio_SampleRumINF + ratio_SampleRum_Image;} 
		}
	
		/// <summary>
		/// Rebuilds the single fixed band and its five columns from scratch. It runs on load and on
		/// every grid SizeChanged, so the widths follow the grid. The event handlers are removed
		/// before being added again so that each one stays subscribed exactly once.
		/// </summary>
		private void DO_Load_gridControl_Sequence()
		{
			this.SuspendLayout();
			// The 23 and 22 pixels are the menu and status bar heights noted below. Changing the
			// size raises the grid's SizeChanged, which calls this method again. That second pass
			// sets the same size, so no further event follows.
			this.gridControl_Sequence.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height - 23- 22);
			this.gridControl_Sequence.Location = new System.Drawing.Point(0, 23);//22為下方狀態列的高度 //23為上方menu的高度

			this.bandedGridView_Sequence.ColumnPanelRowHeight = 20;
			this.bandedGridView_Sequence.GroupPanelText = "";
			this.bandedGridView_Sequence.OptionsCustomization.AllowSort = false;
			this.bandedGridView_Sequence.OptionsSelection.MultiSelect= false;

			this.bandedGridView_Sequence.OptionsView.ColumnAutoWidth = false;

			this.bandedGridView_Sequence.OptionsView.ShowGroupPanel = false;


			// Clearing the bands also drops the previous pass's columns, so repeated calls do not
			// pile up duplicate columns.
			this.bandedGridView_Sequence.Bands.Clear();


			this.bandedGridView_Sequence.RowHeight = 30;

			// visibleIndex is incremented once and then shared by all five columns, so the order
			// they appear in follows the order they are added to the band.
			int visibleIndex = 0;

			visibleIndex++;
			// The band starts at a width of 0 and grows by each column's width. It ends exactly as
			// wide as its columns: 845 pixels for an 848-pixel grid, because each width is
			// truncated to an int.
			GridBand band = new GridBand();
			band.Fixed = FixedStyle.Left;
			band.MinWidth = 0;
			band.Width = 0;
			band.Caption = "一般";
			bandedGridView_Sequence.Bands.Add(band);

			BandedGridColumn column = new BandedGridColumn();
			column.FieldName = "SampleName";
			column.VisibleIndex = visibleIndex;
			column.MinWidth = 10;
			column.Caption = "樣品名稱";
			band.Columns.Add(column);
			column.Width = (int)(this.gridControl_Sequence.Size.Width * this.ratio_SampleName * this.Ratio_AllColumn);
			band.MinWidth += column.Width;

			column = new BandedGridColumn();
			column.FieldName = "RunTime_Sample";
			column.VisibleIndex = visibleIndex;
			column.MinWidth = 10;
			column.Caption = "滴定體積上限";
			band.Columns.Add(column);
			column.Width = (int)(this.gridControl_Sequence.Size.Width * this.ratio_RunTime_Sample* this.Ratio_AllColumn);
			band.MinWidth += column.Width;

			column = new BandedGridColumn();
			column.FieldName = "SampleRumINF";
			column.VisibleIndex = visibleIndex;
			column.MinWidth = 10;
			column.Caption = "樣品測試資訊";
			// Marked read-only because this cell is painted by CustomDrawCell; ShowingEditor also
			// cancels editing on it.
			column.Options  = column.Options | ColumnOptions.ReadOnly;
			band.Columns.Add(column);
			column.Width = (int)(this.gridControl_Sequence.Size.Width * this.ratio_SampleRumINF * this.Ratio_AllColumn);
			band.MinWidth += column.Width;

			column = new BandedGridColumn();
			column.FieldName = "SampleRum_Image";
			column.VisibleIndex = visibleIndex;
			column.MinWidth = 10;
			column.Caption = "縮圖";
			column.Options  = column.Options | ColumnOptions.ReadOnly;
			band.Columns.Add(column);
			column.Width = (int)(this.gridControl_Sequence.Size.Width * this.ratio_SampleRum_Image* this.Ratio_AllColumn);
			band.MinWidth += column.Width;


			column = new BandedGridColumn();
			column.FieldName = "OpenSampleRun";
			column.VisibleIndex = visibleIndex;
			column.MinWidth = 10;
			column.Caption = "開啟";
			column.Options  = column.Options | ColumnOptions.ReadOnly;
			band.Columns.Add(column);
			column.Width = (int)(this.gridControl_Sequence.Size.Width * this.ratio_OpenSampleRun * this.Ratio_AllColumn);
			band.MinWidth += column.Width;

			band.Width = band.MinWidth;

			// Removing before adding keeps one subscription per event however many times this
			// method is called.
			this.bandedGridView_Sequence.CustomRowCellEdit -= new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.On_CustomRowCellEdit_bandedGridView_Sequence);
			this.bandedGridView_Sequence.CustomDrawCell -= new RowCellCustomDrawEventHandler(this.bandedGridView_Sequence_CustomDrawCell);
			this.bandedGridView_Sequence.ValidatingEditor -= new BaseContainerValidateEditorEventHandler(this.On_ValidatingEditor_bandedGridView_Sequence);
			this.bandedGridView_Sequence.ShowingEditor -= new System.ComponentModel.CancelEventHandler(this.bandedGridView_Sequence_ShowingEditor);
			this.bandedGridView_Sequence.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.On_CustomRowCellEdit_bandedGridView_Sequence);
			this.bandedGridView_Sequence.CustomDrawCell += new RowCellCustomDrawEventHandler(this.bandedGridView_Sequence_CustomDrawCell);
			this.bandedGridView_Sequence.ValidatingEditor += new BaseContainerValidateEditorEventHandler(this.On_ValidatingEditor_bandedGridView_Sequence);
			this.bandedGridView_Sequence.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.bandedGridView_Sequence_ShowingEditor);
			this.ResumeLayout();
			return;
		}

		/// <summary>
		/// Sets no repository editor for the three custom-painted columns. SampleName and
		/// RunTime_Sample keep the grid's default editor.
		/// </summary>
		private void On_CustomRowCellEdit_bandedGridView_Sequence(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
		{
			if( e.Column.FieldName == "OpenSampleRun")
			{
				e.RepositoryItem = null;
				return;
			}
			if(e.Column.FieldName == "SampleRum_Image")
			{
				e.RepositoryItem = null;
				return;
			}
			if(e.Column.FieldName == "SampleRumINF")
			{
				e.RepositoryItem = null;
				return;
			}
		}

		/// <summary>
		/// Cancels in-place editing for the three display columns, so only SampleName and
		/// RunTime_Sample can be edited. Clicks on the open column are handled in
		/// bandedGridView_Sequence_MouseDown instead.
		/// </summary>
		private void bandedGridView_Sequence_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.bandedGridView_Sequence.FocusedColumn == null) return;
			if(this.bandedGridView_Sequence.FocusedColumn.FieldName == "OpenSampleRun")
			{
				e.Cancel = true;
				return;
			}
			if(this.bandedGridView_Sequence.FocusedColumn.FieldName == "SampleRum_Image" )
			{
				e.Cancel = true;
				return;
			}
			if(this.bandedGridView_Sequence.FocusedColumn.FieldName == "SampleRumINF")
			{
				e.Cancel = true;
				return;
			}
		}
		/// <summary>
		/// Uses e.RowHandle directly as an index into curSampleRunList. This works because sorting
		/// is turned off in DO_Load_gridControl_Sequence and grouping is not shown, so the row
		/// handle equals the list position.
		/// </summary>
		private void bandedGridView_Sequence_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			SampleRun sampleRun = this.curSampleRunList[e.RowHandle];

			if(e.Column.FieldName == "SampleRum_Image")//如果到了Image 欄位
			{
				// The sequence's modified flag is saved here and restored below, so whatever
				// GetImage does to it, painting a thumbnail leaves it as it was.
				bool old_MemberModified = this.curSequence.MemberModified;

				Image image = sampleRun.GetImage(new Rectangle(0, 0, e.Bounds.Width, e.Bounds.Height));
				if( image != null)
				{
					e.Graphics.DrawImage(image, e.Bounds);
				}
				e.Handled= true;

				this.curSequence.MemberModified = old_MemberModified;
				return;
			}
			if(e.Column.FieldName == "OpenSampleRun")
			{
				Graphics g = e.Graphics;
				string str = " 開啟 ";
				// Picks a font size whose text fits inside the cell's width and height.
				Font font = GraphicRelateds.CalculateFontHeightAndWidth(g, str, e.Bounds.Width, e.Bounds.Height);

				e.Graphics.DrawString(str, font, new SolidBrush(Color.Blue), e.Bounds);
				e.Handled= true;
				return;
			}
			// Background colour shows the run's state. Pink plus a running suffix means its
			// detector thread exists and it is not waiting. Light blue plus a waiting suffix means
			// the thread exists and it is waiting. White with no suffix means no thread.
			if( e.Column.FieldName == "SampleRumINF")
			{
				string subStr = null;
				if(sampleRun.detectorDataList.startToRun != null)
				{
					if( sampleRun.isInWaitingState == false )
					{
						e.Graphics.FillRectangle(new SolidBrush(Color.Pink), new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height));
						subStr = "進行中";
					}
					else
					{
						e.Graphics.FillRectangle(new SolidBrush(Color.LightBlue), new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height));
						subStr = "等待中"; 
					}
				}
				else
				{
					e.Graphics.FillRectangle(new SolidBrush(Color.White), new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height));
					subStr = "";
				}
				Graphics g = e.Graphics;
				string str = sampleRun.SampleRumINF + subStr;
				Font font = GraphicRelateds.CalculateFontHeightAndWidth(g, str, e.Bounds.Width, e.Bounds.Height);

				e.Graphics.DrawString(sampleRun.SampleRumINF+subStr,font, new SolidBrush(Color.Black), e.Bounds);
				e.Handled= true;
				return;
			}
			// Columns without custom painting fall back to the grid's own drawing.
			e.Handled= false;
		}

		/// <summary>
		/// RunTime_Sample must convert to an int from 0 to 200 inclusive, so 200 passes and 250 or
		/// -1 are rejected. A SampleName edit is refused while the sequence has unsaved changes. It
		/// must then be confirmed, must not match any existing sample name, and must pass
		/// Sequence.ValidFileName, since the name becomes part of the run file names.
		/// </summary>
		private void On_ValidatingEditor_bandedGridView_Sequence(object sender, BaseContainerValidateEditorEventArgs e)
		{


			if(this.bandedGridView_Sequence.FocusedColumn.FieldName == "RunTime_Sample")
			{
				try
				{
					int convertedValue = System.Convert.ToInt32(e.Value);
					if( (convertedValue < 0) ||  (convertedValue > 200) )
					{
						e.ErrorText = "值過小( < 0 )或過大( > 200)";
						e.Valid = false;
					}
					return;
				}
				catch
				{
					e.ErrorText = "無效的參數";
				}
			}

			if( this.bandedGridView_Sequence.FocusedColumn.FieldName == "SampleName")
			{
				if(this.curSequence.MemberModified == true)
				{
					MessageBox.Show("請先儲存檔案再更改樣品名稱");
					e.Valid = false;
					return;
				}
				if(MessageBox.Show("確定要改名？", "更名確認", MessageBoxButtons.YesNo) == DialogResult.No)
				{
					e.Valid = false;
				}

				string str = System.Convert.ToString(e.Value);
				// The comparison covers every sample, including the one being edited, so entering
				// that sample's current name again is also rejected as a duplicate.
				for(int i=0; i<this.curSequence.sampleList.Count; i++)
				{
					Sample sample = this.curSequence.sampleList[i];
					if( str == sample.Name)
					{
						e.ErrorText = " 已有相同之名稱 ";
						e.Valid = false;
					}
				}

				if( Sequence.ValidFileName(str) == false )
				{
					e.ErrorText = "錯誤的名稱";
					e.Valid = false;
				}
				return;
			}
		}

		/// <summary>
		/// Hit-tests the click and acts only on a data cell in the OpenSampleRun column. Opening
		/// the run's window is queued with BeginInvoke, so it happens after the mouse event has
		/// finished.
		/// </summary>
		private void bandedGridView_Sequence_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
				GridHitInfo hitInfo = bandedGridView_Sequence.CalcHitInfo(new Point(e.X, e.Y));
				if( hitInfo.InRowCell == false) return;


				if( hitInfo.Column.FieldName == "OpenSampleRun")
				{
					this.BeginInvoke(this.openOrCloseSampleRunForm_Delegate, new object[] {this.curSampleRunList[hitInfo.RowHandle], true});
					return;
				}
				return;
			}

		/// <summary>
		/// Resizing the grid here raises its SizeChanged. DO_Load_gridControl_Sequence then sets
		/// the final layout: y at 23 and height equal to client height minus 45.
		/// </summary>
		private void SequenceForm_SizeChanged(object sender, System.EventArgs e)
		{
			this.gridControl_Sequence.Location = new Point(0, barDockControlTop.Height);
			this.gridControl_Sequence.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height);
		}

		/// <summary>
		/// Each grid resize rebuilds the columns so that their widths keep the set ratios.
		/// </summary>
		private void gridControl_Sequence_SizeChanged(object sender, System.EventArgs e)
		{
			this.DO_Load_gridControl_Sequence();
		}

		/// <summary>
		/// Closing is refused while a sequence thread exists or deviceIsRunning is set. With
		/// unsaved changes, Yes saves and closes, No closes without saving, and Cancel keeps the
		/// form open.
		/// </summary>
		private void SequenceForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.curSequence != null)
			{
				if(this.curSequence.startToRun != null || this.deviceIsRunning == true)
				{
					MessageBox.Show("尚有序列或樣品測試進行中");
					e.Cancel = true;
					return;
				}
				if(this.curSequence.MemberModified == true)
				{
					DialogResult showResult = MessageBox.Show( "檔案已有變更,請問是否儲存？","ProTitration",MessageBoxButtons.YesNoCancel );
					if( showResult == DialogResult.Yes)
					{
						this.curSequence.Serialize();
					}
					else if(showResult == DialogResult.Cancel)
					{
						e.Cancel = true;
					}
				}
			}
		}
			


		#endregion
		#region 進行Run
		private void Start_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Do_Start(Sequence.enum_StartType.Titration);
		}
		/// <summary>
		/// Acts as a toggle. The start type is recorded first, even on a call that will stop. When
		/// a run is active and the sequence thread exists, it stops the thread and resets the
		/// captions; when the thread does not exist, it reports that a single run is busy. When
		/// nothing is running, it requires every device to be valid and then starts
		/// Sequence.StartToRun on a new thread.
		/// </summary>
		private void Do_Start(Sequence.enum_StartType startType)
		{
			if(this.curSequence != null) this.curSequence.startType = startType;

			if(this.deviceIsRunning == true)
			{
				if( this.curSequence != null)
				{
					if(this.curSequence.startToRun != null)
					{
						this.curSequence.StopToRun();
						this.barStaticItem_Start.Caption = "進行現在的批次序列";
						this.Status_barStaticItem.Caption = "準備";
						return;
					}
					MessageBox.Show("已有單一樣品進行中");
				}

				return;
			}
			if( this.curSequence != null)
			{
				if(this.mainForm.deviceList.IsAllDeviceValid() == false)
				{
					MessageBox.Show(" 無偵檢器 ");
					return;
				}
				if(this.curSequence.startToRun == null)
				{
					this.curSequence.startToRun = new Thread(new ThreadStart(this.curSequence.StartToRun));

					this.curSequence.startToRun.Start();
					this.deviceIsRunning = true;
					this.barStaticItem_Start.Caption = "停止進行中的批次序列";
					this.Status_barStaticItem.Caption = "序列進行中";
					return;
				}
			}
		}
		/// <summary>
		/// Stops the sequence thread when curSequence has one; with no sequence or no thread it
		/// does nothing.
		/// </summary>
		private void Stop_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if( this.curSequence != null)
			{
				if(this.curSequence.startToRun != null)
				{
					this.curSequence.StopToRun();
					this.Status_barStaticItem.Caption = "準備";
					return;
				}
			}
		}

		private void barButtonItem_Start_MeasureOnly_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			Do_Start(Sequence.enum_StartType.MeasureOnly);
		}
		#endregion		
		#region  onclick events

		public delegate void GridControl_Sequence_InvalidateRow_Delegate(SampleRun sampleRun);

		/// <summary>
		/// Holds GridControl_Sequence_InvalidateRow; SequenceForm_Load creates it.
		/// </summary>
		public GridControl_Sequence_InvalidateRow_Delegate gridControl_Sequence_InvalidateRow_Delegate = null;

		/// <summary>
		/// Finds the run by reference through a linear search and repaints only that row, for
		/// example so its status colour updates. A run that is not in the list causes no repaint.
		/// </summary>
		public void GridControl_Sequence_InvalidateRow(SampleRun sampleRun)
		{
			for( int i=0; i<this.curSampleRunList.Count; i++)
			{
				if(this.curSampleRunList[i] == sampleRun)
				{
					this.bandedGridView_Sequence.InvalidateRow(i);
					return;
				}
			}
		}

		public delegate void OpenOrCloseSampleRunForm_Delegate(SampleRun sampleRun, bool toOpen);

		/// <summary>
		/// Created in SequenceForm_Load. MouseDown and the .sru menu handlers queue it with
		/// BeginInvoke.
		/// </summary>
		public OpenOrCloseSampleRunForm_Delegate openOrCloseSampleRunForm_Delegate = null;

		/// <summary>
		/// When opening, it brings an existing window for the run to the front maximized, or
		/// otherwise creates and shows a new non-modal SampleRunForm. When closing, it disposes the
		/// window only if the run's detector thread is not running, and any exception from Dispose
		/// is swallowed.
		/// </summary>
		public void OpenOrCloseSampleRunForm(SampleRun sampleRun, bool toOpen)
		{
			if(toOpen == true)
			{
				if(sampleRun.sampleRunForm != null)
				{
					sampleRun.sampleRunForm.BringToFront();
					sampleRun.sampleRunForm.WindowState = FormWindowState.Maximized;
				}
				else
				{
					SampleRunForm sampleRunForm = new SampleRunForm(sampleRun);
					sampleRunForm.Text = "SampleRun - " + sampleRunForm.sampleRun.fileName;
					sampleRunForm.Show();
				}
				return;
			}
			else
			{
				if((sampleRun.sampleRunForm != null) && (sampleRun.detectorDataList.startToRun == null))
				{
					try{sampleRun.sampleRunForm.Dispose();}catch{}
				}

				return;
			}
		}



		/// <summary>
		/// Creates a standalone .sru file outside the sequence. It does nothing while the sequence
		/// thread is running. The file the dialog opens receives an empty serialized run, and then
		/// that run's window is opened.
		/// </summary>
		private void NewFile_SampleRun_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.curSequence != null)
			{
				if(this.curSequence.startToRun != null)
				{return;}
			}

			Stream fileStream = null;

			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "SampleRun files (*.sru)|*.sru";
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.InitialDirectory = "c:\\";
			if(saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.Status_barStaticItem.Caption = "建構中.....";
				this.Update();

				if((fileStream = saveFileDialog.OpenFile()) != null)
				{
					// Built with the form rather than a sample's run list, and it is added to no
					// sample in curSequence.
					SampleRun sampleRun = new SampleRun(this);
					sampleRun.fileName = saveFileDialog.FileName;

					BinaryFormatter formatter = new BinaryFormatter();
					sampleRun.Serialize(fileStream, formatter);
					fileStream.Close();
					this.BeginInvoke(this.openOrCloseSampleRunForm_Delegate, new Object[]{sampleRun, true});
				}
			}
			this.Status_barStaticItem.Caption = "準備";
		}

		/// <summary>
		/// Unbinds the grid, asks for a sequence folder, and deserializes sequence_structure.bin
		/// through StoredTypesBinder. The progress bar shows 30, 80 and 100 along the way and then
		/// resets to 0. A failed read shows a message, sets askedToBeDisposed and returns false.
		/// </summary>
		private bool OpenFile_Sequence()
		{
			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			string folderSelected = GetNewSequenceFolder("Open");
			if(folderSelected == "")
			{
				this.askedToBeDisposed = true;
				return false;
			}

			string fileName = folderSelected + "\\sequence_structure.bin";
			this.Text = "ProTitration : " + folderSelected;
			this.originalText = this.Text;
			this.Status_barStaticItem.Caption = "載入中.....";
			this.Update();
			Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);

			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new StoredTypesBinder();
			this.curSequence = new Sequence(this);

			this.progressbarControl_barEditItem.EditValue = 30;
			this.Update();

			if(this.curSequence.DeSerialize(stream, formatter) == false)
			{
				MessageBox.Show("載入檔案錯誤，檔案無法完整開啟");
				this.askedToBeDisposed = true;
				return false;
			}
			// Set from the folder chosen now, after DeSerialize, so later saves go to where the
			// sequence currently sits.
			this.curSequence.FolderToSaveTo = folderSelected;


			this.curSequence.sequenceForm = this;
			stream.Close();
			this.progressbarControl_barEditItem.EditValue = 80;
			this.Update();

			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();

			this.progressbarControl_barEditItem.EditValue = 100;
			this.Update();
			this.Status_barStaticItem.Caption = " 準備 ";
			this.progressbarControl_barEditItem.EditValue = 0;
			return true;
		}

		/// <summary>
		/// Loads a standalone .sru file into a new SampleRun and opens its window. The full path is
		/// used as both its file name and its name. It does nothing while the sequence thread is
		/// running.
		/// </summary>
		private void OpenFile_SampleRun_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.curSequence != null)
			{
				if(this.curSequence.startToRun != null){return;}
			}
			Stream fileStream = null;
			SampleRun sampleRun = null;
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "SampleRun files (*.sru)|*.sru";
			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.InitialDirectory = "c:\\";
			if(openFileDialog.ShowDialog() == DialogResult.OK)
			{
				sampleRun = new SampleRun(this);
				this.Status_barStaticItem.Caption = "載入中.....";
				this.Update();
				if((fileStream = openFileDialog.OpenFile()) != null)
				{
					sampleRun.fileName = openFileDialog.FileName;
					sampleRun.name = openFileDialog.FileName;
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.Binder = new StoredTypesBinder();
					sampleRun.DeSerialize(fileStream, formatter);
					fileStream.Close();
					this.BeginInvoke(this.openOrCloseSampleRunForm_Delegate, new Object[]{sampleRun, true});
				}
			}
			this.Status_barStaticItem.Caption = "準備";
		}
		/// <summary>
		/// Refused when there is no sequence or while its thread is running; otherwise it
		/// serializes to the current folder.
		/// </summary>
		public void Save_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.curSequence == null)
			{
				MessageBox.Show("無資料");
				return;
			}

			if(this.curSequence.startToRun != null)
			{
				MessageBox.Show(" 正在接收偵檢器訊號,無法儲存 ");
				return;
			}

			this.Status_barStaticItem.Caption = "儲存中.....";
			this.Update();

			this.curSequence.Serialize();
			this.Status_barStaticItem.Caption = "準備";
		}

		/// <summary>
		/// Its menu item is hidden, but the handler works. It picks a folder that has no
		/// sequence_structure.bin, points FolderToSaveTo there, serializes, and retitles the window
		/// with the new folder.
		/// </summary>
		private void SaveAs_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.curSequence == null)
			{
				MessageBox.Show("無資料");
				return;
			}

			if(this.curSequence != null)
			{
				if(this.curSequence.startToRun != null)
				{
					MessageBox.Show(" 正在接收偵檢器訊號,無法儲存 ");
					return;
				}
			}

			string folderSelected = GetNewSequenceFolder("SaveAs");
			if(folderSelected == "")
			{
				return;
			}
			this.Status_barStaticItem.Caption = "儲存中.....";
			this.Update();

			this.curSequence.FolderToSaveTo = folderSelected;
			this.curSequence.Serialize();

			this.Text = "ProTitration - " + folderSelected;
			this.originalText = this.Text;

			this.Status_barStaticItem.Caption = "準備";
			this.progressbarControl_barEditItem.EditValue = 0;
		}
		#endregion
		private void Copy_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{

		}

		/// <summary>
		/// Appends a sample with a unique name and as many runs as the focused row's sample, then
		/// saves straight away and rebinds. For the name, with "New" and "New2" taken: "New"
		/// matches, so it tries "New2"; that matches, so it tries "New3"; a full pass with no match
		/// then ends the loop.
		/// </summary>
		private void Add_Sample_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.bandedGridView_Sequence.FocusedRowHandle < 0) return;
			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			// The focused row is a run; Get_ParentObject("Sample") gives the sample that owns it.
			Sample selectedSample = (Sample)this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle].Get_ParentObject("Sample");

			Sample newSample = new Sample(this.curSequence.sampleList);
			newSample.Name = "New";

			bool IsOK = false;
			int i = 1;
			while(IsOK == false)
			{
				for( int j=0; j<this.curSequence.sampleList.Count; j++)
				{
					Sample nextInListSample = this.curSequence.sampleList[j];
					if(newSample.Name == nextInListSample.Name)
					{
						i++;
						newSample.Name = "New" + i;
						break;
					}
					if((j+1 == this.curSequence.sampleList.Count)&&(newSample.Name != nextInListSample.Name))
					{IsOK = true;}
				}
			}
			this.curSequence.sampleList.Add(newSample);

			for( int k=0; k<selectedSample.sampleRunList.Count; k++)
			{
				SampleRun newSampleRun = new SampleRun(newSample.sampleRunList);
				newSample.sampleRunList.Add(newSampleRun);
				newSampleRun.fileName = newSample.Name + "_R" + newSampleRun.IndexInList_1_Based.ToString() + ".sru";
			}

			// The structure is saved immediately, so the modified flag is cleared to match what is
			// on disk.
			this.curSequence.Serialize();
			this.curSequence.MemberModified = false;

			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();
		}

		/// <summary>
		/// Refused while any window of the focused sample's runs is open. It appends one run at the
		/// end, so a sample with 3 runs gets &lt;name&gt;_R4.sru, then it saves and rebinds.
		/// </summary>
		private void Add_SampleRun_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.bandedGridView_Sequence.FocusedRowHandle < 0) return;

			Sample selectedSample = (Sample)this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle].Get_ParentObject("Sample");

			bool isAnyFormOpened = false;
			for( int j=0; j<selectedSample.sampleRunList.Count; j++)
			{
				SampleRun sampleRun = selectedSample.sampleRunList[j];
				if(sampleRun.sampleRunForm != null) isAnyFormOpened = true;
			}
			if(isAnyFormOpened == true)
			{
				MessageBox.Show(" 請先關閉樣品所屬之樣品測試之視窗,再行新增樣品測試 ");
				return;
			}

			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			Sample theSampleOfTheSelectedSampleRun = (Sample)this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle].Get_ParentObject("Sample");

			SampleRun newSampleRun = new SampleRun(theSampleOfTheSelectedSampleRun.sampleRunList);
			theSampleOfTheSelectedSampleRun.sampleRunList.Add(newSampleRun);
			newSampleRun.fileName = theSampleOfTheSelectedSampleRun.Name + "_R" + newSampleRun.IndexInList_1_Based.ToString() + ".sru";

			newSampleRun.MemberModified = true;
			this.curSequence.Serialize();
			this.curSequence.MemberModified = false;


			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();
		}
		/// <summary>
		/// Inserts a uniquely named sample in front of the focused row's sample.
		/// IndexInList_1_Based - 1 is that sample's 0-based position: if the selected sample is
		/// 3rd, the new one goes in at index 2 and the selected one moves to 4th. Run files are
		/// named after the sample, not its position, so no files are renamed.
		/// </summary>
		private void Insert_Sample_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.bandedGridView_Sequence.FocusedRowHandle < 0) return;

			Sample selectedSample = (Sample)this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle].Get_ParentObject("Sample");

			bool isAnyFormOpened = false;
			for( int j=0; j<selectedSample.sampleRunList.Count; j++)
			{
				SampleRun sampleRun = selectedSample.sampleRunList[j];
				if(sampleRun.sampleRunForm != null) isAnyFormOpened = true;
			}
			if(isAnyFormOpened == true)
			{
				MessageBox.Show(" 請先關閉樣品所屬之樣品測試之視窗,再行插入樣品 ");
				return;
			}

			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			Sample newSample = new Sample(this.curSequence.sampleList);
			newSample.Name = "New";

			bool IsOK = false;
			int i = 1;
			while(IsOK == false)
			{
				for( int j=0; j<this.curSequence.sampleList.Count; j++)
				{
					Sample nextInListSample = this.curSequence.sampleList[j];
					if(newSample.Name == nextInListSample.Name)
					{
						i++;
						newSample.Name = "New" + i;
						break;
					}
					if((j+1 == this.curSequence.sampleList.Count)&&(newSample.Name != nextInListSample.Name))
					{IsOK = true;}
				}
			}

			this.curSequence.sampleList.Insert(selectedSample.IndexInList_1_Based - 1, newSample);

			for( int k=0; k<selectedSample.sampleRunList.Count; k++)
			{
				SampleRun newSampleRun = new SampleRun(newSample.sampleRunList);
				newSample.sampleRunList.Add(newSampleRun);
				newSampleRun.fileName = newSample.Name + "_R" + newSampleRun.IndexInList_1_Based.ToString() + ".sru";
			}

			this.curSequence.Serialize();
			this.curSequence.MemberModified = false;

			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();
		}
		/// <summary>
		/// Its menu item is hidden. It inserts a new run at the focused run's position and moves
		/// the later run files up by one before saving. With 3 runs and the 2nd selected, the count
		/// becomes 4 and the new run takes index 2. The loop then moves R3 to R4 first and R2 to R3
		/// second.
		/// </summary>
		private void Insert_SampleRun_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.bandedGridView_Sequence.FocusedRowHandle < 0) return;

			Sample selectedSample = (Sample)this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle].Get_ParentObject("Sample");

			bool isAnyFormOpened = false;
			for( int j=0; j<selectedSample.sampleRunList.Count; j++)
			{
				SampleRun sampleRun = selectedSample.sampleRunList[j];
				if(sampleRun.sampleRunForm != null) isAnyFormOpened = true;
			}
			if(isAnyFormOpened == true)
			{
				MessageBox.Show(" 請先關閉樣品所屬之樣品測試之視窗,再行插入樣品測試 ");
				return;
			}

			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			SampleRun sampleRunSelected = this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle];

			SampleRun newSampleRun = new SampleRun(selectedSample.sampleRunList);
			selectedSample.sampleRunList.Insert(sampleRunSelected.IndexInList_1_Based - 1, newSampleRun);

			newSampleRun.fileName = selectedSample.Name + "_R" + newSampleRun.IndexInList_1_Based.ToString() + ".sru";
			// Works from the highest index down, because File.Move throws when the destination
			// exists; each target is freed by the previous step.
			for( int i=selectedSample.sampleRunList.Count; i>newSampleRun.IndexInList_1_Based; i--)//後面的樣品測試檔名往後移
				File.Move(this.curSequence.FolderToSaveTo + "\\" + selectedSample.Name + "_R" + (i-1) + ".sru", this.curSequence.FolderToSaveTo + "\\" + selectedSample.Name + "_R" + i + ".sru");
			newSampleRun.MemberModified = true;
			this.curSequence.Serialize();
			this.curSequence.MemberModified = false;

			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();
		}
		/// <summary>
		/// Refused on the last remaining sample, while any of its run windows is open, or when the
		/// confirmation is declined. It deletes &lt;name&gt;_R1.sru to &lt;name&gt;_R&lt;n&gt;.sru,
		/// removes the sample, saves and rebinds. File.Delete does not throw for a file that does
		/// not exist.
		/// </summary>
		private void Delete_Sample_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.bandedGridView_Sequence.FocusedRowHandle < 0) return;

			if(this.curSequence.sampleList.Count == 1) return;


			Sample selectedSample = (Sample)this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle].Get_ParentObject("Sample");
			bool isAnyFormOpened = false;
			for( int j=0; j<selectedSample.sampleRunList.Count; j++)
			{
				SampleRun sampleRun = selectedSample.sampleRunList[j];
				if(sampleRun.sampleRunForm != null) isAnyFormOpened = true;
			}
			if(isAnyFormOpened == true)
			{
				MessageBox.Show(" 請先關閉樣品所屬之樣品測試之視窗,再行刪除樣品 ");
				return;
			}
			if(MessageBox.Show(" 確定要移除樣品？(移除後無法回復)", " 移除確認 ", MessageBoxButtons.YesNo)== DialogResult.No) return;
			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			for( int i=0; i<selectedSample.sampleRunList.Count; i++)
			{
				string fileTodelete = this.curSequence.FolderToSaveTo + "\\" + selectedSample.Name + "_R" + (i+1) + ".sru"; 
				File.Delete(fileTodelete);
			}
			this.curSequence.sampleList.Remove(selectedSample);

			MessageBox.Show(" 請至資料夾檢查是否已移除 ");

			this.curSequence.Serialize();
			this.curSequence.MemberModified = false;

			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();
		}
		/// <summary>
		/// Refused on a sample's last run, while any of its run windows is open, or when the
		/// confirmation is declined. It deletes the run's file and shifts the later files down.
		/// With 4 runs and #2 removed, R2 is deleted, the list drops to 3, and the loop moves R3 to
		/// R2 and then R4 to R3.
		/// </summary>
		private void Delete_SampleRun_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.bandedGridView_Sequence.FocusedRowHandle < 0) return;

			Sample selectedSample = (Sample)this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle].Get_ParentObject("Sample");

			if(selectedSample.sampleRunList.Count == 1) return;

			bool isAnyFormOpened = false;
			for( int j=0; j<selectedSample.sampleRunList.Count; j++)
			{
				SampleRun sampleRun = selectedSample.sampleRunList[j];
				if(sampleRun.sampleRunForm != null) isAnyFormOpened = true;
			}
			if(isAnyFormOpened == true)
			{
				MessageBox.Show(" 請先關閉樣品所屬之樣品測試之視窗,再行刪除樣品測試 ");
				return;
			}
			if(MessageBox.Show(" 確定要移除樣品測試？(移除後無法回復)", " 移除確認 ", MessageBoxButtons.YesNo)== DialogResult.No) return;

			this.gridControl_Sequence.DataSource = null;
			this.gridControl_Sequence.RefreshDataSource();

			SampleRun sampleRunToDelete = this.curSampleRunList[this.bandedGridView_Sequence.FocusedRowHandle];

			string fileTodelete = this.curSequence.FolderToSaveTo + "\\" + selectedSample.Name + "_R" + sampleRunToDelete.IndexInList_1_Based + ".sru"; 
			File.Delete(fileTodelete);

			int indexDeleted = sampleRunToDelete.IndexInList_1_Based;
			selectedSample.sampleRunList.Remove(sampleRunToDelete);
			// Works upward, because each destination was freed by the delete or by the previous
			// move.
			for( int i=indexDeleted; i<=selectedSample.sampleRunList.Count; i++)//後面的樣品測試檔名往前移
				File.Move(this.curSequence.FolderToSaveTo + "\\" + selectedSample.Name + "_R" + (i+1) + ".sru", this.curSequence.FolderToSaveTo + "\\" + selectedSample.Name + "_R" + i + ".sru");
			MessageBox.Show(" 請至資料夾檢查是否已移除 ");

			this.curSequence.Serialize();
			this.curSequence.MemberModified = false;

			this.curSampleRunList = this.curSequence.GetCollectedSampleRunList();
			this.gridControl_Sequence.DataSource = this.curSampleRunList;
			this.gridControl_Sequence.RefreshDataSource();
		}

		/// <summary>
		/// Kept in a field so the configuration dialog stays reachable after ShowDialog returns.
		/// </summary>
		public SequenceConfigurations_Form sequenceConfigurations_Form = null;

		/// <summary>
		/// Requires a loaded sequence. Opens the instrument configuration dialog modally with this
		/// form as its owner argument.
		/// </summary>
		private void SequenceConfigurations_barButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if(this.curSequence == null)
			{
				MessageBox.Show("無樣品序列 ");
				return;
			}
            this.sequenceConfigurations_Form = new SequenceConfigurations_Form(this);
			this.sequenceConfigurations_Form.ShowDialog();
		}

		/// <summary>
		/// Opens the summary report modally for the current sequence and the main form.
		/// </summary>
		private void barButtonItem_TitrationDataList_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			SummaryTitrationData_Form summaryTitrationData_Form = new SummaryTitrationData_Form(this.curSequence, this.mainForm);
			summaryTitrationData_Form.ShowDialog();
		}
	}
}
