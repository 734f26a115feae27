/*
 * A document window for one sample run. It shows the run's detector curve, a titration data grid
 * and a peak list in dock panels, and its menus start or simulate acquisition, import and export
 * raw data, and save or reopen the run with BinaryFormatter. The constructor finds the owning
 * sequence and main forms and selects the first detector data. Load builds the panels once, links
 * the run back to this form, and signals both `loaded` and the run's own loaded event. Acquisition
 * runs on a thread stored in `DetectorDataList.startToRun`. Most commands check that reference,
 * and the sequence form's `deviceIsRunning` flag, before doing anything; Dispose detaches the form
 * while holding the detector list's mutex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;

namespace ProTitration
{
    /// <summary>
    /// Form bound to a single SampleRun. Its fields are public so the hosted user controls, the
    /// sequence form and the settings dialog can reach the run, the panels and the status bar.
    /// </summary>
    public class SampleRunForm : System.Windows.Forms.Form
    {
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.Bar bar1;
        /// <summary>
        /// Bar manager that owns `bar1` as the main menu and `bar2` as the status bar;
        /// `bm.DockManager` links it to `dm`.
        /// </summary>
        private DevExpress.XtraBars.BarManager bm;
        /// <summary>
        /// Dock manager left empty by the designer; SampleRunForm_Load adds every panel to it at
        /// runtime.
        /// </summary>
        private DevExpress.XtraBars.Docking.DockManager dm;
        private DevExpress.XtraBars.BarSubItem File_barSubItem;
        private DevExpress.XtraBars.BarSubItem Edit_barSubItem;
        private DevExpress.XtraBars.BarSubItem Acquisition_barSubItem;
        private DevExpress.XtraBars.BarButtonItem Start_barButtonItem;
        private DevExpress.XtraBars.BarButtonItem OpenNewFile;
        private DevExpress.XtraBars.BarButtonItem OpenFile;
        private DevExpress.XtraBars.BarButtonItem SaveFile;
        private DevExpress.XtraBars.BarSubItem RawData;
        private DevExpress.XtraBars.BarButtonItem ImportRawData;
        private DevExpress.XtraBars.BarButtonItem SaveAs;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarSubItem Print_barSubItem;
        private DevExpress.XtraBars.BarSubItem Export_barSubItem;
        private DevExpress.XtraBars.BarButtonItem ExportRawDataByNote;
        private DevExpress.XtraBars.BarButtonItem ExportRawDataByExcel;
        private DevExpress.XtraBars.BarButtonItem Copy;
        private DevExpress.XtraBars.BarButtonItem SimplePrint;
        /// <summary>
        /// Progress bar hosted in the status bar; the link added in InitializeComponent gives it a
        /// user-defined width of 96.
        /// </summary>
        private DevExpress.XtraBars.BarEditItem progressbarControl_barEditItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
        /// <summary>
        /// Public so code outside the form can set the status text directly, as well as through
        /// `status_barStaticItemCaptionChange_Delegate`.
        /// </summary>
        public DevExpress.XtraBars.BarStaticItem Status_barStaticItem;
        private DevExpress.XtraBars.BarSubItem View_barSubItem;
        private DevExpress.XtraBars.BarButtonItem originalRanges_barButtonItem;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_UpdateEndPoint;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_SimulateTitrationProcess;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_QuantitationSettings;

        /// <summary>
        /// Native entry points in Win32PInvoke.dll take the raster mode and the pen as strings. If
        /// the library cannot be loaded, the call throws DllNotFoundException, which
        /// Win32_DrawGraphicsPath catches and reports.
        /// </summary>
        [DllImport("Win32PInvoke.dll", EntryPoint = "SetROP2_Win32PInvoke")]
        private static extern int SetROP2_Win32PInvoke(IntPtr hdc, string fnDrawMode);
        [DllImport("Win32PInvoke.dll", EntryPoint = "LineTo_Win32PInvoke")]
        public static extern bool LineTo_Win32PInvoke(IntPtr hdc, int nXEnd, int nYEnd, string penColor, string penStyle, int penWidth);
        [DllImport("Win32PInvoke.dll", EntryPoint = "MoveToEx_Win32PInvoke")]
        private static extern bool MoveToEx_Win32PInvoke(IntPtr hdc, int X, int Y, string penColor, string penStyle, int penWidth);

        /// <summary>
        /// Returns null instead of throwing when the file is missing or is not a readable image, so
        /// callers must check the result for null.
        /// </summary>
        public static System.Drawing.Image Image_FromFile(string fileName)
        {
            try
            {
                return System.Drawing.Image.FromFile(fileName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Draws the path's points as a polyline in a NOTXOR raster mode. Drawing the same path
        /// twice with the same pen therefore restores the pixels underneath. Only PathPoints are
        /// used, so curve segments in the path are drawn as straight lines between their points.
        /// </summary>
        public static void Win32_DrawGraphicsPath(Graphics g, GraphicsPath graphicsPath, bool toBeClosed, string penColor, string penStyle, int penWidth)
        {
            try
            {
                // While the HDC is held, GDI+ calls on `g` are not allowed; ReleaseHdc is the last
                // step of the try block.
                IntPtr hdc = g.GetHdc();
                SetROP2_Win32PInvoke(hdc, "R2_NOTXORPEN");
                if (graphicsPath.PointCount > 0)
                {
                    PointF firstPoint = graphicsPath.PathPoints[0];
                    // The casts truncate toward zero, so a point at (12.7, 3.9) is drawn at (12,
                    // 3).
                    MoveToEx_Win32PInvoke(hdc, (int)firstPoint.X, (int)firstPoint.Y, penColor, penStyle, penWidth);
                }
                if (graphicsPath.PointCount > 1)
                {
                    // Each later point is joined to the previous one, so a path of n points draws
                    // n-1 segments.
                    for (int index = 1; index < graphicsPath.PathPoints.Length; index++)
                    {
                        PointF point = graphicsPath.PathPoints[index];
                        LineTo_Win32PInvoke(hdc, (int)point.X, (int)point.Y, penColor, penStyle, penWidth);
                    }
                }
                // The closing segment is drawn only for three or more points. With two points it
                // would retrace the only segment, and under the XOR mode that would erase it.
                if (graphicsPath.PointCount > 2)
                {
                    if (toBeClosed)
                    {
                        PointF startPoint = graphicsPath.PathPoints[0];
                        LineTo_Win32PInvoke(hdc, (int)startPoint.X, (int)startPoint.Y, penColor, penStyle, penWidth);
                    }
                }
                // The normal copy mode is restored before the HDC is released, so later drawing on
                // the same device context is not XORed.
                SetROP2_Win32PInvoke(hdc, "R2_COPYPEN");
                g.ReleaseHdc(hdc);
            }
            catch (Exception ex)
            {
                // Errors are reported in a message box and are not rethrown; the caller carries on
                // as though the drawing happened.
                MessageBox.Show("Win32_DrawGraphicsPath Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Orders two corner points so the rectangle always has a non-negative width and height,
        /// whichever way the user dragged. Example: (50,40) and (10,90) give left 10, right 50, top
        /// 40, bottom 90, which is Rectangle(10, 40, 40, 50). Equal coordinates give a width or
        /// height of zero.
        /// </summary>
        public static Rectangle GetNormalizedRectangle(int point0_X, int point0_Y, int point1_X, int point1_Y)
        {
            int left, top, right, bottom;
            if (point0_X >= point1_X)
            {
                left = point1_X;
                right = point0_X;
            }
            else
            {
                left = point0_X;
                right = point1_X;
            }
            if (point0_Y >= point1_Y)
            {
                top = point1_Y;
                bottom = point0_Y;
            }
            else
            {
                top = point0_Y;
                bottom = point1_Y;
            }
            return new Rectangle(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Resolved in the constructor, either from the sequence form or from the run's parent
        /// chain.
        /// </summary>
        public MainForm mainForm = null;
        public SequenceForm sequenceForm = null;
        public SampleRun sampleRun = null;
        /// <summary>
        /// Starts as the run's detector list. OpenFile_ItemClick re-reads it from `sampleRun` after
        /// deserializing.
        /// </summary>
        public DetectorDataList curDetectorDataList = null;
        public DetectorData curDetectorData = null;
        /// <summary>
        /// Index into curDetectorDataList. The raw-data exports read it; only OpenFile_ItemClick
        /// resets it, to 0.
        /// </summary>
        public int indexDetectorData = 0;

        /// <summary>
        /// The dock panels and their user controls are created in SampleRunForm_Load and are null
        /// until then.
        /// </summary>
        public DockPanel detectorCurve_dP = null;
        public DockPanel titrationData_dP = null;
        public DetectorCurve_UserControl detectorCurve_UC = null;
        public TitrationData_UserControl titrationData_UC = null;

        /// <summary>
        /// Window title without the modified marker. Load sets it, and MemberModified adds or
        /// removes the trailing '*' relative to it.
        /// </summary>
        private string originalText = null;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private bool memberModified = false; 
        /// <summary>
        /// Setting true appends '*' to the title and also marks the owning sequence as modified.
        /// Setting false only restores the title and leaves the sequence flag as it is. Setting the
        /// current value returns at once, so the '*' is never appended twice. Setting true requires
        /// `sequenceForm` to be non-null.
        /// </summary>
        public bool MemberModified
        {
            get { return memberModified; }
            set
            {
                if (this.MemberModified == value) return; 
                memberModified = value;
                if (memberModified)
                {
                    this.Text = originalText + "*";
                    sequenceForm.curSequence.MemberModified = true ; 
                }
                else
                    this.Text = originalText;
            }
        }
        /// <summary>
        /// Write-only alias that forwards to MemberModified, so it has the same title and sequence
        /// side effects.
        /// </summary>
        public bool MemberModified_InIndependentFiles
        {
            set
            {
                this.MemberModified = value;
            }
        }

        /// <summary>
        /// Manual-reset event that is set at the end of SampleRunForm_Load and stays set. It makes
        /// a second call to Load return at once.
        /// </summary>
        public ManualResetEvent loaded = new ManualResetEvent(false);
        /// <summary>
        /// The run is asked to load its file content before DetectorDataList is read. The run's
        /// detector list must hold at least one entry, because index 0 is read straight away.
        /// </summary>
        public SampleRunForm(SampleRun sampleRun)
        {
            //
            // Windows Form Designer 支援所需的
            //
            InitializeComponent();

            this.sampleRun = sampleRun;
            this.sampleRun.CheckToLoadedFormFile(); 
            // When no SequenceForm is found among the run's parents, the main form is looked up
            // directly. Load and the command handlers still use `sequenceForm` without a null
            // check.
            sequenceForm = (SequenceForm)sampleRun.Get_ParentObject("SequenceForm");
            if (sequenceForm != null)
            {
                mainForm = sequenceForm.mainForm;
            }
            else
            {
                mainForm = (MainForm)sampleRun.Get_ParentObject("MainForm");
            }
            curDetectorDataList = sampleRun.DetectorDataList;
            curDetectorData = sampleRun.DetectorDataList[indexDetectorData];
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        ///
        protected override void Dispose(bool disposing)
        {
            // The run is detached while holding the detector list's mutex, so other holders of
            // that mutex never see a half-detached run. Resetting `loaded_sampleRunForm` makes
            // waiters block again until a new form finishes loading.
            sampleRun.detectorDataList.tobeExclusivelyUsed.WaitOne();
            sampleRun.CheckToReleaseFromFile();
            sampleRun.loaded_sampleRunForm.Reset();
            sampleRun.sampleRunForm = null;
            // The mutex is released only after `sampleRun.sampleRunForm` has been cleared, and
            // before the components are disposed.
            sampleRun.detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計器產生的程式碼
        /// <summary>
        /// 此為設計器支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>

        private void InitializeComponent()
        {
            this.bm = new DevExpress.XtraBars.BarManager();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.File_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.SaveFile = new DevExpress.XtraBars.BarButtonItem();
            this.SaveAs = new DevExpress.XtraBars.BarButtonItem();
            this.RawData = new DevExpress.XtraBars.BarSubItem();
            this.ImportRawData = new DevExpress.XtraBars.BarButtonItem();
            this.Export_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.ExportRawDataByNote = new DevExpress.XtraBars.BarButtonItem();
            this.ExportRawDataByExcel = new DevExpress.XtraBars.BarButtonItem();
            this.Edit_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.Copy = new DevExpress.XtraBars.BarButtonItem();
            this.Acquisition_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.Start_barButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_UpdateEndPoint = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_SimulateTitrationProcess = new DevExpress.XtraBars.BarButtonItem();
            this.Print_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.SimplePrint = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem_QuantitationSettings = new DevExpress.XtraBars.BarButtonItem();
            this.View_barSubItem = new DevExpress.XtraBars.BarSubItem();
            this.originalRanges_barButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.Status_barStaticItem = new DevExpress.XtraBars.BarStaticItem();
            this.progressbarControl_barEditItem = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.dm = new DevExpress.XtraBars.Docking.DockManager();
            this.OpenNewFile = new DevExpress.XtraBars.BarButtonItem();
            this.OpenFile = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.bm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dm)).BeginInit();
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
            this.bm.DockManager = this.dm;
            this.bm.Form = this;
            this.bm.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.File_barSubItem,
            this.Edit_barSubItem,
            this.Acquisition_barSubItem,
            this.Start_barButtonItem,
            this.OpenNewFile,
            this.OpenFile,
            this.SaveFile,
            this.RawData,
            this.ExportRawDataByNote,
            this.ImportRawData,
            this.SaveAs,
            this.Status_barStaticItem,
            this.Print_barSubItem,
            this.SimplePrint,
            this.Export_barSubItem,
            this.ExportRawDataByExcel,
            this.Copy,
            this.progressbarControl_barEditItem,
            this.barButtonItem_QuantitationSettings,
            this.View_barSubItem,
            this.originalRanges_barButtonItem,
            this.barButtonItem_UpdateEndPoint,
            this.barButtonItem_SimulateTitrationProcess});
            this.bm.MainMenu = this.bar1;
            this.bm.MaxItemId = 30;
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
            new DevExpress.XtraBars.LinkPersistInfo(this.Print_barSubItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_QuantitationSettings),
            new DevExpress.XtraBars.LinkPersistInfo(this.View_barSubItem)});
            this.bar1.OptionsBar.MultiLine = true;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Custom 1";
            // 
            // File_barSubItem
            // 
            this.File_barSubItem.Caption = "檔案";
            this.File_barSubItem.Id = 1;
            this.File_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.SaveFile),
            new DevExpress.XtraBars.LinkPersistInfo(this.SaveAs),
            new DevExpress.XtraBars.LinkPersistInfo(this.RawData)});
            this.File_barSubItem.Name = "File_barSubItem";
            // 
            // SaveFile
            // 
            this.SaveFile.Caption = "儲存";
            this.SaveFile.Id = 10;
            this.SaveFile.Name = "SaveFile";
            this.SaveFile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveFile_ItemClick);
            // 
            // SaveAs
            // 
            this.SaveAs.Caption = "另存";
            this.SaveAs.Id = 15;
            this.SaveAs.Name = "SaveAs";
            this.SaveAs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveAs_ItemClick);
            // 
            // RawData
            // 
            this.RawData.Caption = "原始數據";
            this.RawData.Id = 12;
            this.RawData.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.ImportRawData),
            new DevExpress.XtraBars.LinkPersistInfo(this.Export_barSubItem)});
            this.RawData.Name = "RawData";
            // 
            // ImportRawData
            // 
            this.ImportRawData.Caption = "轉入原始數據";
            this.ImportRawData.Id = 14;
            this.ImportRawData.Name = "ImportRawData";
            this.ImportRawData.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ImportRawData_ItemClick);
            // 
            // Export_barSubItem
            // 
            this.Export_barSubItem.Caption = "轉出原始數據";
            this.Export_barSubItem.Id = 20;
            this.Export_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.ExportRawDataByNote),
            new DevExpress.XtraBars.LinkPersistInfo(this.ExportRawDataByExcel)});
            this.Export_barSubItem.Name = "Export_barSubItem";
            // 
            // ExportRawDataByNote
            // 
            this.ExportRawDataByNote.Caption = ".txt 檔";
            this.ExportRawDataByNote.Id = 13;
            this.ExportRawDataByNote.Name = "ExportRawDataByNote";
            this.ExportRawDataByNote.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportRawDataByNote_ItemClick);
            // 
            // ExportRawDataByExcel
            // 
            this.ExportRawDataByExcel.Caption = "Excel檔";
            this.ExportRawDataByExcel.Id = 21;
            this.ExportRawDataByExcel.Name = "ExportRawDataByExcel";
            this.ExportRawDataByExcel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportRawDataByExcel_ItemClick);
            // 
            // Edit_barSubItem
            // 
            this.Edit_barSubItem.Caption = "編輯";
            this.Edit_barSubItem.Id = 2;
            this.Edit_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.Copy)});
            this.Edit_barSubItem.Name = "Edit_barSubItem";
            this.Edit_barSubItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // Copy
            // 
            this.Copy.Caption = "複製";
            this.Copy.Id = 22;
            this.Copy.Name = "Copy";
            this.Copy.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Copy.UseOwnFont = true;
            // 
            // Acquisition_barSubItem
            // 
            this.Acquisition_barSubItem.Caption = "進行";
            this.Acquisition_barSubItem.Id = 5;
            this.Acquisition_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.Start_barButtonItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_UpdateEndPoint),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_SimulateTitrationProcess)});
            this.Acquisition_barSubItem.Name = "Acquisition_barSubItem";
            // 
            // Start_barButtonItem
            // 
            this.Start_barButtonItem.Caption = "開始進行單一樣品測試";
            this.Start_barButtonItem.Id = 6;
            this.Start_barButtonItem.Name = "Start_barButtonItem";
            this.Start_barButtonItem.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Start_barButtonItem.UseOwnFont = true;
            this.Start_barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Start_ItemClick);
            // 
            // barButtonItem_UpdateEndPoint
            // 
            this.barButtonItem_UpdateEndPoint.Caption = "重新計算滴定當量點";
            this.barButtonItem_UpdateEndPoint.Id = 28;
            this.barButtonItem_UpdateEndPoint.Name = "barButtonItem_UpdateEndPoint";
            this.barButtonItem_UpdateEndPoint.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.barButtonItem_UpdateEndPoint.UseOwnFont = true;
            this.barButtonItem_UpdateEndPoint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_UpdateEndPoint_ItemClick);
            // 
            // barButtonItem_SimulateTitrationProcess
            // 
            this.barButtonItem_SimulateTitrationProcess.Caption = "模擬已滴定過程";
            this.barButtonItem_SimulateTitrationProcess.Id = 29;
            this.barButtonItem_SimulateTitrationProcess.Name = "barButtonItem_SimulateTitrationProcess";
            this.barButtonItem_SimulateTitrationProcess.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.barButtonItem_SimulateTitrationProcess.UseOwnFont = true;
            this.barButtonItem_SimulateTitrationProcess.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonItem_SimulateTitrationProcess.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_SimulateTitrationProcess_ItemClick);
            // 
            // Print_barSubItem
            // 
            this.Print_barSubItem.Caption = "列印";
            this.Print_barSubItem.Id = 18;
            this.Print_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.SimplePrint)});
            this.Print_barSubItem.Name = "Print_barSubItem";
            // 
            // SimplePrint
            // 
            this.SimplePrint.Caption = "簡單列印";
            this.SimplePrint.Id = 19;
            this.SimplePrint.Name = "SimplePrint";
            this.SimplePrint.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.SimplePrint.UseOwnFont = true;
            // 
            // barButtonItem_QuantitationSettings
            // 
            this.barButtonItem_QuantitationSettings.Caption = "定量運算數據設定";
            this.barButtonItem_QuantitationSettings.Id = 25;
            this.barButtonItem_QuantitationSettings.Name = "barButtonItem_QuantitationSettings";
            this.barButtonItem_QuantitationSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_QuantitationSettings_ItemClick);
            // 
            // View_barSubItem
            // 
            this.View_barSubItem.Caption = "檢視";
            this.View_barSubItem.Id = 26;
            this.View_barSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.originalRanges_barButtonItem)});
            this.View_barSubItem.Name = "View_barSubItem";
            // 
            // originalRanges_barButtonItem
            // 
            this.originalRanges_barButtonItem.Caption = "顯示原始範圍";
            this.originalRanges_barButtonItem.Id = 27;
            this.originalRanges_barButtonItem.Name = "originalRanges_barButtonItem";
            this.originalRanges_barButtonItem.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.originalRanges_barButtonItem.UseOwnFont = true;
            this.originalRanges_barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.originalRanges_barButtonItem_ItemClick);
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
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.progressbarControl_barEditItem, "", false, true, true, 96)});
            this.bar2.OptionsBar.AllowQuickCustomization = false;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Custom 2";
            // 
            // Status_barStaticItem
            // 
            this.Status_barStaticItem.Caption = "Status";
            this.Status_barStaticItem.Id = 16;
            this.Status_barStaticItem.Name = "Status_barStaticItem";
            this.Status_barStaticItem.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // progressbarControl_barEditItem
            // 
            this.progressbarControl_barEditItem.Caption = "ProgressBar";
            this.progressbarControl_barEditItem.Edit = this.repositoryItemProgressBar1;
            this.progressbarControl_barEditItem.Id = 24;
            this.progressbarControl_barEditItem.Name = "progressbarControl_barEditItem";
            // 
            // repositoryItemProgressBar1
            // 
            this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // dm
            // 
            this.dm.Form = this;
            this.dm.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "System.Windows.Forms.StatusBar"});
            // 
            // OpenNewFile
            // 
            this.OpenNewFile.Caption = "新增";
            this.OpenNewFile.Id = 8;
            this.OpenNewFile.Name = "OpenNewFile";
            // 
            // OpenFile
            // 
            this.OpenFile.Caption = "開啟";
            this.OpenFile.Id = 9;
            this.OpenFile.Name = "OpenFile";
            // 
            // SampleRunForm
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
            this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.ClientSize = new System.Drawing.Size(791, 466);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "SampleRunForm";
            this.Text = "Practice";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SampleRunForm_Closing);
            this.SizeChanged += new System.EventHandler(this.SampleRunForm_SizeChanged);
            this.Load += new System.EventHandler(this.SampleRunForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dm)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Public so it can be called directly as well as through the Load event; the non-blocking
        /// WaitOne makes any later call a no-op. The sequence's modified flag is saved here and
        /// written back at the end, so any change made to it during setup is undone.
        /// </summary>
        public void SampleRunForm_Load(object sender, System.EventArgs e)
        {
            if (loaded.WaitOne(0,true)) // 已經執行過
            {
                return; 
            }
            bool memberModified_old = sequenceForm.curSequence.MemberModified ; 
            // Set before the panels are built so the user controls created below can already reach
            // the run's form.
            sampleRun.sampleRunForm = this;
            
            //
            // dm
            //
            this.dm.Form = this;
            // BeginInit and EndInit wrap all panel creation so the dock layout is applied once.
            dm.BeginInit();

            //
            // detectorCurve_dP
            //
            this.detectorCurve_dP = dm.AddPanel(DockingStyle.Top);
            this.detectorCurve_dP.Text = "DetectorCurve";
            this.detectorCurve_dP.TabText = "DetectorCurve";
            // The curve panel takes half the client height; with the designer size of 791x466 that
            // is 233 pixels.
            this.detectorCurve_dP.Size = new Size(ClientSize.Width, ClientSize.Height / 2);
            this.detectorCurve_dP.Options.ShowAutoHideButton = false;
            this.detectorCurve_dP.Options.AllowFloating = false;
            this.detectorCurve_dP.Options.ShowCloseButton = false;
            this.detectorCurve_dP.Options.ShowAutoHideButton = false;
            this.detectorCurve_dP.Options.AllowDockBottom = false;
            this.detectorCurve_dP.Options.AllowDockFill = true;

            //
            // titrationData_dP
            //
            this.titrationData_dP= dm.AddPanel(DockingStyle.Bottom);
            this.titrationData_dP.Text = "滴定數據列表";
            this.titrationData_dP.TabText = "數據";
            // The data panel takes what is left after the curve panel, minus 48. With a client
            // height of 466 that is 466 - 233 - 48 = 185 pixels.
            this.titrationData_dP.Size = new Size(ClientSize.Width, ClientSize.Height - detectorCurve_dP.Height - 48);
            this.titrationData_dP.Options.ShowAutoHideButton = false;
            this.titrationData_dP.Options.AllowFloating = false;
            this.titrationData_dP.Options.ShowCloseButton = false;
            this.titrationData_dP.Options.ShowAutoHideButton = false;
            this.titrationData_dP.Options.AllowDockBottom = false;
            this.titrationData_dP.Options.AllowDockFill = true;

            //
            // detectorCurve_UC
            //
            this.detectorCurve_UC = new DetectorCurve_UserControl(sampleRun.detectorDataList[0]);
            this.detectorCurve_UC.dockPanel = detectorCurve_dP;
            this.detectorCurve_UC.Size = new Size(this.detectorCurve_dP.ClientSize.Width , this.detectorCurve_dP.ClientSize.Height);
            this.detectorCurve_UC.Location = new System.Drawing.Point(0, 0);
            this.detectorCurve_UC.Name = "DetectorCurve_UserControl";
            this.detectorCurve_UC.sampleRunForm = this;
            // Each user control handles its own panel's SizeChanged event, so it resizes with the
            // panel.
            this.detectorCurve_dP.SizeChanged += detectorCurve_UC.detectorCurve_dP_SizeChanged;
            this.detectorCurve_dP.Controls.Add(detectorCurve_UC); // 加入dock panel

            //
            // titrationData_UC
            //
            this.titrationData_UC = new TitrationData_UserControl();
            this.titrationData_UC.Location = new System.Drawing.Point(0, 0);
            this.titrationData_UC.Name = "titrationData_UserControl";
            this.titrationData_UC.dockPanel = titrationData_dP;
            this.titrationData_UC.sampleRunForm = this;
            // The titration grid gets the whole detector list, not just the current detector data.
            this.titrationData_UC.detectorDataList = sampleRun.detectorDataList ; 
            this.titrationData_dP.SizeChanged += titrationData_UC.On_SizeChanged_DockPanel;
            this.titrationData_UC.Size = new Size(titrationData_dP.ClientSize.Width, titrationData_dP.ClientSize.Height );
            this.titrationData_dP.Controls.Add(this.titrationData_UC); // 加入dock panel

            //
            // peakList_UC
            //
            DockPanel peakList_dP = dm.AddPanel(DockingStyle.Bottom);
            peakList_dP.Text = "成分峰列表";
            peakList_dP.TabText = "成分峰";
            PeakList_UserControl peakList_UC = new PeakList_UserControl();
            peakList_UC.dockPanel = peakList_dP;
            peakList_UC.sampleRunForm = this;
            peakList_UC.detectorDataList = sampleRun.detectorDataList;
            peakList_dP.SizeChanged += peakList_UC.peakList_dP_SizeChanged;
            peakList_dP.Controls.Add(peakList_UC); // 加入dock panel
            peakList_dP.DockAsTab(titrationData_dP, 1);

            // Created here, not in the constructor, so it stays null until Load has run.
            this.status_barStaticItemCaptionChange_Delegate = new Status_barStaticItemCaptionChange_Delegate(this.Status_barStaticItemCaptionChange);

            // The print handler belongs to the curve control, so it can only be attached once that
            // control exists.
            this.SimplePrint.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.detectorCurve_UC.SimplePrint_ItemClick);
            dm.EndInit();
            // Title built from `fileName` and saved as `originalText`, so MemberModified appends
            // '*' to this text.
            this.Text = "SampleRun - " + Path.GetFileName(sampleRun.fileName);
            originalText = this.Text;

            // A run with a parent gets no Save item; Save As stays available.
            if (sampleRun.parent != null)
                SaveFile.Visibility = BarItemVisibility.Never; 

            this.Status_barStaticItem.Caption = "準備";
            // The run's event is set before `loaded`, and both are set only once the panels,
            // delegate and title are ready.
            sampleRun.loaded_sampleRunForm.Set();
            loaded.Set();
            sequenceForm.curSequence.MemberModified = memberModified_old ; 
            
            // Like the status delegate, this stays null until Load has completed.
            this.update_Contents_Delegate = new Update_Contents_Delegate(this.UpdateContents);

            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        }

        public delegate void Update_Contents_Delegate(); 
        public Update_Contents_Delegate update_Contents_Delegate = null;
        /// <summary>
        /// Redraws the curve control and then rebuilds the titration data. It takes no lock itself.
        /// </summary>
        public void UpdateContents()
        {
            this.detectorCurve_UC.UpdateContents(); 

            this.titrationData_UC.Update_titrationData();
        }

        private void SampleRunForm_SizeChanged(object sender, System.EventArgs e)
        {
            // The panels exist only after Load has run; until then resizing is ignored.
            if (this.detectorCurve_dP == null) 
                return; 
            // Uses the same sizing rule as Load, so the split is kept whenever the window is
            // resized.
            this.detectorCurve_dP.Size = new Size(ClientSize.Width, ClientSize.Height / 2);
            this.titrationData_dP.Size = new Size(ClientSize.Width, ClientSize.Height - detectorCurve_dP.Height - 48);
        }

        public void SampleRunForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Checks only whether the thread reference is set, not whether the thread is alive,
            // unlike the save handlers.
            if (sampleRun.DetectorDataList.startToRun != null)
            {
                MessageBox.Show(" 樣品進行中 ");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Toggles single-sample acquisition. When the sequence form reports a running device, this
        /// handler either stops this sample's own run or reports that a sequence is running.
        /// Otherwise it clears every detector's points and peaks, resets the display and starts
        /// StartToRun on a new thread.
        /// </summary>
        private void Start_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            #region 偵測器沒有初始化完成
            if (!mainForm.deviceList.IsAllDeviceValid())
            {
                MessageBox.Show(" 無偵檢器 ");
                return;
            }
            #endregion 偵測器沒有初始化完成
            if (sequenceForm.deviceIsRunning)
            {
                // A stop is allowed only when this sample owns the running thread and no sequence
                // thread exists.
                if (sequenceForm.curSequence.startToRun == null && sampleRun.DetectorDataList.startToRun != null)
                {
                    sampleRun.detectorDataList.StopToRun();
                    Start_barButtonItem.Caption = "開始進行單一樣品測試";
                    sequenceForm.deviceIsRunning = false; 
                }
                if (sequenceForm.curSequence.startToRun != null )
                {
                    MessageBox.Show("批次樣品序列測試進行中"); 
                }
                return; 
            }
            
            // Both thread references must be null to start. If only one is set while
            // `deviceIsRunning` is false, the click does nothing.
            if (sequenceForm.curSequence.startToRun == null && sampleRun.DetectorDataList.startToRun == null)
            {
                for (int i = 0; i < sampleRun.DetectorDataList.Count; i++)
                {
                    // The mutex is taken and released once per detector, so the lists are never
                    // cleared while another holder of the same mutex is reading them.
                    sampleRun.DetectorDataList.tobeExclusivelyUsed.WaitOne();
                    DetectorData detectorData = sampleRun.DetectorDataList[i];
                    detectorData.detectorPointList.Clear();
                    detectorData.peakList.Clear();
                    sampleRun.DetectorDataList.tobeExclusivelyUsed.ReleaseMutex();
                }
                curDetectorDataList.InitialDisplayedRanges();
                // The relayout flag is set before Refresh so the next paint rebuilds the layout
                // for the emptied data.
                detectorCurve_UC.detectorCurve_DPB.haveToReArrangeLayOut.Set();
                detectorCurve_UC.detectorCurve_DPB.Refresh();
                sampleRun.DetectorDataList.startToRun = new System.Threading.Thread(sampleRun.DetectorDataList.StartToRun);
                // The acquisition thread runs at AboveNormal priority. Its reference stays in
                // `startToRun`, which the other commands test.
                sampleRun.DetectorDataList.startToRun.Priority = ThreadPriority.AboveNormal;
                sampleRun.DetectorDataList.startToRun.Start();
                this.Status_barStaticItem.Caption = "單一樣品測試進行中";
                this.Start_barButtonItem.Caption = "停止進行中的單一樣品測試";

                // Set last, so a second click on the same button goes to the stop branch above.
                sequenceForm.deviceIsRunning = true; 
            }
        }
        /// <summary>
        /// Stops the run without changing the button caption, the status text or `deviceIsRunning`.
        /// </summary>
        private void Stop_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            sampleRun.detectorDataList.StopToRun();
        }

        /// <summary>
        /// Replays recorded data. Every detector must already hold points. Each point list is
        /// copied into `detectorPointList_Simulation` and the live lists are cleared; then the same
        /// StartToRun thread is started.
        /// </summary>
        private void barButtonItem_SimulateTitrationProcess_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (sequenceForm.deviceIsRunning)
            {
                if (sampleRun.DetectorDataList.startToRun != null)
                {
                    MessageBox.Show(" 已啟動 ");
                }
                else
                {
                    MessageBox.Show("已有序列或樣品已啟動");
                }
                return;
            }
            #region 偵測器沒有初始化完成
            if (!mainForm.deviceList.IsAllDeviceValid())
            {
                MessageBox.Show(" 無偵檢器 ");
                return;
            }
            #endregion 偵測器沒有初始化完成
            #region 樣品正在模擬中
            if (sampleRun.DetectorDataList.startToRun == null)
            {
                bool toBeNext = true;
                for (int i = 0; i < sampleRun.DetectorDataList.Count; i++)
                {   //每個偵檢器都要有數據, 才清除數據
                    // This first pass reads the counts without taking the mutex, and only decides
                    // whether the copying pass runs at all.
                    if (sampleRun.DetectorDataList[i].detectorPointList.Count == 0) toBeNext = false;
                }
                // The second pass checks each count again under the mutex and stops at the first
                // empty list.
                for (int i = 0; toBeNext && i < sampleRun.DetectorDataList.Count; i++)
                {
                    sampleRun.DetectorDataList.tobeExclusivelyUsed.WaitOne();
                    DetectorData detectorData = sampleRun.DetectorDataList[i];
                    if (detectorData.detectorPointList.Count == 0)
                    {
                        toBeNext = false; 
                    }
                    else
                    {
                        detectorData.detectorPointList_Simulation = new DetectorPointList(detectorData);
                        detectorData.detectorPointList_Simulation.CopyFrom(detectorData.detectorPointList);
                        // The simulation read index is reset to -1 for each detector before the
                        // thread starts.
                        detectorData.IndexForGetAD_detectorPointList_Simulation = -1;
                        detectorData.detectorPointList.Clear();
                        detectorData.peakList.Clear();
                    }
                    sampleRun.DetectorDataList.tobeExclusivelyUsed.ReleaseMutex();
                    if (!toBeNext) break; 
                }
                if (toBeNext)
                {
                    curDetectorDataList.InitialDisplayedRanges();
                    detectorCurve_UC.detectorCurve_DPB.haveToReArrangeLayOut.Set();
                    detectorCurve_UC.detectorCurve_DPB.Refresh();
                    sampleRun.DetectorDataList.startToRun = new System.Threading.Thread(sampleRun.DetectorDataList.StartToRun);
                    sampleRun.DetectorDataList.startToRun.Priority = ThreadPriority.AboveNormal;
                    sampleRun.DetectorDataList.startToRun.Start();
                    // Unlike Start, this leaves the button caption unchanged and only sets the
                    // status text and `deviceIsRunning`.
                    this.Status_barStaticItem.Caption = "等待啟動訊號";
                    sequenceForm.deviceIsRunning = true;
                    return; 

                }
                else
                {
                    MessageBox.Show("沒有數據供模擬 ");
                    return;
                }
               
            }
            #endregion 正在模擬中
            // Reached only when a thread reference exists while `deviceIsRunning` is false.
            MessageBox.Show(" 已啟動 "); 
        }

        private void barButtonItem_UpdateEndPoint_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Recomputes the end point from the data already held; it does not check for a running
            // thread.
            sampleRun.detectorDataList.UpdateEndPoint();
        }

        /// <summary>
        /// Refused while an acquisition thread reference exists. The target detector comes from the
        /// focused row of the selection dialog. If that dialog is cancelled or has no focused row,
        /// the first detector is used and the import still goes ahead.
        /// </summary>
        private void ImportRawData_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (sampleRun.DetectorDataList.startToRun != null)
            {
                MessageBox.Show(" 正在接收訊號 ");
                return;
            }
            DetectorData selectedDetectorData = null;
            GenericListForMultiSelectionForm genericListForMultiSelectionForm = new GenericListForMultiSelectionForm();
            genericListForMultiSelectionForm.sampleRunForm = this;
            genericListForMultiSelectionForm.usage = GenericListForMultiSelectionForm.enum_Usage.DetectorDataList;
            genericListForMultiSelectionForm.dataSource = sampleRun.detectorDataList;
            if (genericListForMultiSelectionForm.dataSource != null && genericListForMultiSelectionForm.ShowDialog() == DialogResult.OK
                && genericListForMultiSelectionForm.focusedRowHandle >= 0)
            {
                selectedDetectorData = curDetectorDataList[genericListForMultiSelectionForm.focusedRowHandle];
            }
            else
            {
                selectedDetectorData = curDetectorDataList[0];
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = "txt";
            openFileDialog.InitialDirectory = mainForm.systemDirectory + @"\RawDataFiles_TXT_ToBeImported";
            openFileDialog.Filter = "Note files (*.txt)|*.txt";
            openFileDialog.Title = "Please select a Raw Data Points text file(ASCII file)";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The peak-path flags are set both before the import and again afterwards through
                // SetAll_haveToFillGraphPathOfPeaks.
                for (int index = 0; index < selectedDetectorData.displayedCurveList.Count; index++)
                {
                    selectedDetectorData.displayedCurveList[index].haveToFillGraphPathOfPeaks.Set();
                }
                // The path is handed over through a field, which ImportRawData then reads.
                selectedDetectorData.importRawData_FilaPathName = openFileDialog.FileName;
                openFileDialog.Dispose();
                selectedDetectorData.ImportRawData();
                // Drops the image held by the run after its data has been replaced.
                sampleRun.image = null;
                curDetectorDataList.InitialDisplayedRanges();
                selectedDetectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
                detectorCurve_UC.detectorCurve_DPB.haveToReArrangeLayOut.Set();
                selectedDetectorData.detectorDataList.InitialDisplayedRanges();
                detectorCurve_UC.detectorCurve_DPB.Refresh();
                // The end point is recalculated from the imported data before the titration grid
                // is rebuilt from it.
                sampleRun.detectorDataList.UpdateEndPoint();
                titrationData_UC.Update_titrationData();
                // Marks the run itself as modified; this form's MemberModified property is not set
                // here.
                sampleRun.MemberModified = true;
            }
        }

        private void OpenFile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Refused only while the thread is alive; a finished thread whose reference is still
            // set does not block.
            if (sampleRun.detectorDataList.startToRun != null
                && sampleRun.detectorDataList.startToRun.IsAlive)
            {
                MessageBox.Show("Running Data Collection");
                return;
            }

            Stream stream;
            DialogResult dlg = MessageBox.Show(this, "The file is already alteration, do You want to save ?", "Save File",
                MessageBoxButtons.YesNoCancel);
            // Yes saves first, Cancel aborts, and No goes straight on to choosing a file to open.
            if (dlg == DialogResult.Yes)
            {
                if (sampleRun.name != "")
                {
                    // FileMode.Create truncates an existing file before Do_Save writes the run.
                    stream = new FileStream(sampleRun.name, FileMode.Create, FileAccess.Write, FileShare.Read);
                    Do_Save(stream);
                    stream.Close();
                }
                else Do_SaveAs();
            }
            else if (dlg == DialogResult.Cancel)
                return;
            

            Stream myStream;

            //get filename
            OpenFileDialog opendlg = new OpenFileDialog();

            opendlg.Filter = "SampleRun files (*.sru)|*.sru";
            opendlg.FilterIndex = 1;
            opendlg.RestoreDirectory = true;
            opendlg.InitialDirectory = @"c:\";

            if (opendlg.ShowDialog() == DialogResult.OK)
            {
                if ((myStream = opendlg.OpenFile()) != null)
                {
                    sampleRun.name = opendlg.FileName;
                    int index;
                    // Every detector's lists are emptied before the list itself is cleared and
                    // refilled by DeSerialize.
                    for (index = 0; index < curDetectorDataList.Count; index++)
                    {
                        curDetectorData = curDetectorDataList[index];
                        curDetectorData.detectorPointList.Clear();
                        curDetectorData.peakList.Clear();
                        curDetectorData.displayedCurveList.Clear();
                    }
                    curDetectorDataList.Clear();
                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder is consulted for each stored type name while the run is read
                    // back.
                    bf.Binder = new StoredTypesBinder();
                    sampleRun.DeSerialize(myStream, bf);
                    myStream.Close();
                    indexDetectorData = 0;
                    // Re-read from `sampleRun`, because the cleared list is refilled by
                    // DeSerialize.
                    curDetectorDataList = sampleRun.detectorDataList;
                    curDetectorData = sampleRun.detectorDataList[indexDetectorData];
                    detectorCurve_UC.detectorCurve_DPB.detectorData = curDetectorData;
                    this.Text = "Practice: " + Path.GetFileName(sampleRun.name);
                    // Display ranges and the peak identification steps run only for the first
                    // detector. The steps must run in the order Initial_, DO_ and Finallize_.
                    curDetectorData.InitialDisplayedRanges(sampleRun.DetectorDataList[0].displayedCurveList);
                    curDetectorData.Initial_DO_PeakIdentification();
                    curDetectorData.DO_PeakIdentification();
                    curDetectorData.Finallize_DO_PeakIdentification();
                    curDetectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
                    detectorCurve_UC.detectorCurve_DPB.haveToReArrangeLayOut.Set();
                    detectorCurve_UC.detectorCurve_DPB.Refresh();

                    // Setting DataSource to null first forces the grid to rebind, even if the same
                    // list object is assigned again.
                    this.titrationData_UC.gridControl_TitrationData.DataSource = null;
                    this.titrationData_UC.gridControl_TitrationData.DataSource = curDetectorDataList;
                    this.titrationData_UC.gridControl_TitrationData.RefreshDataSource();
                }
            }
        }

        private void SaveFile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (sampleRun.detectorDataList.startToRun != null
                          && sampleRun.detectorDataList.startToRun.IsAlive)
            {
                MessageBox.Show(" 正在接收偵檢器訊號,無法儲存 ");
                return;
            }

            // A non-empty `fileName` is overwritten in place; an empty one goes through Save As.
            if (sampleRun.fileName != "")
            {
                Stream stream = new FileStream(sampleRun.fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                Do_Save(stream);
                stream.Close();
            }
            else Do_SaveAs();
        }

        private void SaveAs_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (sampleRun.detectorDataList.startToRun != null
                        && sampleRun.detectorDataList.startToRun.IsAlive)
            {
                MessageBox.Show(" 正在接收偵檢器訊號,無法儲存 ");
                return;
            }
            Do_SaveAs();
        }

        /// <summary>
        /// Serializes the run and closes the stream itself, so the callers' later Close is a repeat
        /// call on an already closed stream. The title is rewritten directly, not through
        /// MemberModified, so `memberModified` keeps its value.
        /// </summary>
        public void Do_Save(Stream stream)
        {
            BinaryFormatter bf = new BinaryFormatter();
            sampleRun.Serialize(stream, bf);
            stream.Close();
            this.Text = "SampleRun - " + Path.GetFileName(sampleRun.fileName);
        }

        public void Do_SaveAs()
        {
            Stream myStream = null;
            SaveFileDialog savedlg = new SaveFileDialog();

            savedlg.Filter = "SampleRun files (*.sru)|*.sru";
            savedlg.FilterIndex = 1;
            savedlg.RestoreDirectory = true;
            savedlg.InitialDirectory = @"c:\";
            if (savedlg.ShowDialog() == DialogResult.OK)
            {
                // The dialog's OpenFile creates or truncates the chosen file. If the dialog is
                // cancelled, nothing is written.
                myStream = savedlg.OpenFile();
                if (myStream != null)
                {
                    sampleRun.name = savedlg.FileName;
                    Do_Save(myStream);
                    sampleRun.name = savedlg.FileName;
                    this.Text = "Practice: " + Path.GetFileName(sampleRun.fileName);
                }
            }
        }

        public delegate void Status_barStaticItemCaptionChange_Delegate(string str);
        public Status_barStaticItemCaptionChange_Delegate status_barStaticItemCaptionChange_Delegate = null;
        /// <summary>
        /// Target of `status_barStaticItemCaptionChange_Delegate`; it only replaces the status bar
        /// text.
        /// </summary>
        public void Status_barStaticItemCaptionChange(string str)
        {
            this.Status_barStaticItem.Caption = str;
        }

        private void ExportRawDataByNote_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Exports the detector chosen by `indexDetectorData`; this local hides the field of
            // the same name.
            DetectorData curDetectorData = curDetectorDataList[indexDetectorData];
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "txt";
            saveFileDialog.InitialDirectory = mainForm.systemDirectory + @"\ExportedRawDataFiles_TXT";
            saveFileDialog.Title = "Please keyin or select a text file(ASCII file) name to save the Raw Data Points";
            // A cancelled dialog is disposed and nothing is exported.
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                saveFileDialog.Dispose();
                return;
            }
            // After the ASCII export, the new file is opened with the system's default program.
            curDetectorData.ExportRawData_Txt(saveFileDialog.FileName, GenericIOs.enum_FileFormats.ASCII);
            // Mono cannot shell-open a document, so there the desktop's opener gets it.
            if (Environment.OSVersion.Platform == PlatformID.Unix) System.Diagnostics.Process.Start("xdg-open", "\"" + saveFileDialog.FileName + "\"");
            else System.Diagnostics.Process.Start(saveFileDialog.FileName);
            saveFileDialog.Dispose();
        }

        private void ExportRawDataByExcel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DetectorData curDetectorData = curDetectorDataList[indexDetectorData];
            // Passes an empty path; ExportRawData_Txt decides where the Excel output goes.
            curDetectorData.ExportRawData_Txt("", GenericIOs.enum_FileFormats.Excel);
        }

        private void originalRanges_barButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Forces a relayout and restores the initial display ranges for every detector before
            // repainting.
            detectorCurve_UC.detectorCurve_DPB.haveToReArrangeLayOut.Set();
            curDetectorDataList.InitialDisplayedRanges();
            detectorCurve_UC.detectorCurve_DPB.Refresh();
        }

        private void barButtonItem_QuantitationSettings_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Modal dialog that gets the main, sequence and run forms, so it can reach the same
            // shared state as this form.
            QuantitationSettings_Form qs_Form = new QuantitationSettings_Form(mainForm, sequenceForm, this);
            qs_Form.ShowDialog();
        }
    }
}
