/*
 * Main window of a titration program that finds MP401 boards, keeps their settings in a binary
 * file and runs hardware jobs from its menus. The constructor builds both device lists, then calls
 * LoadDevice. LoadDevice probes the boards, merges the saved settings, creates one MP401 object
 * per configured board and signals devicesLoaded. Three menu buttons each start and stop a
 * background thread: purge, flush and continuous pH reading. Each thread drives the board's
 * digital and analog outputs, then waits on a ManualResetEvent that a second click on the same
 * button signals. Worker threads report back through UpdateControlCaption, posted with
 * BeginInvoke.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ProTitration
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Declares the Windows Beep function from Kernel32.dll, which sounds a tone of Freq hertz
        /// for Duration milliseconds.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool Beep(int Freq,int Duration);//引用dll

        /// <summary>
        /// Owns both the main menu bar1 and the status bar bar2, and every menu item and the status
        /// item below.
        /// </summary>
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarSubItem barSubItem_File;
        private DevExpress.XtraBars.BarSubItem barSubItem_New;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_NewSequence;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_NewSampleRun;
        private DevExpress.XtraBars.BarSubItem barSubItem_Open;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_OpenSequence;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_OpenSampleRun;
        private DevExpress.XtraBars.BarSubItem barSubItem_System;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_ConfigureInstrumentDevices;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_Purge;
        private DevExpress.XtraBars.BarSubItem barSubItem_Help;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_AboutProTitration;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_Manuals;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_Flush;
        private DevExpress.XtraBars.BarButtonItem barButtonItem_MeasurePH;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarStaticItem barStaticItem_Status;
		/// <summary>
		/// InitializeComponent gives this manager only the four dock controls; it has no bars and
		/// no items.
		/// </summary>
		private DevExpress.XtraBars.BarManager barManager2;
		private DevExpress.XtraBars.BarDockControl barDockControl1;
		private DevExpress.XtraBars.BarDockControl barDockControl2;
		private DevExpress.XtraBars.BarDockControl barDockControl3;
		private DevExpress.XtraBars.BarDockControl barDockControl4;
             
        private System.ComponentModel.Container components = null;


		public enum enum_ApplicationType 
		{
			Chromatography = 0,
			Titration = 1
		}


		/// <summary>
		/// Live device objects that LoadDevice builds, one for each used-device entry whose
		/// expected type is MP401.
		/// </summary>
		public DeviceList deviceList = null;
		/// <summary>
		/// Per-board settings, kept in the same order as the boards were detected and saved to and
		/// loaded from LocalInstrumentDevices.bin.
		/// </summary>
		public Used_DeviceList used_DeviceList = null;
		/// <summary>
		/// Signalled when LoadDevice has finished, and reset by UnLoadDevice. LoadDevice returns at
		/// once while it is signalled.
		/// </summary>
		public ManualResetEvent devicesLoaded = null;
		public enum_ApplicationType applicationType = enum_ApplicationType.Titration;
		/// <summary>
		/// The current directory at start-up; LoadDevice builds the settings file path from it.
		/// </summary>
		public string systemDirectory = "";

        /// <summary>
        /// The order matters. InitializeComponent creates the controls first. systemDirectory must
        /// be set before LoadDevice builds the file path from it. devicesLoaded and both lists must
        /// exist before LoadDevice uses them.
        /// </summary>
        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            //輸出檔案目錄路徑
            //
            systemDirectory = Directory.GetCurrentDirectory(); //得到檔路徑

            //---------------------------
            devicesLoaded = new ManualResetEvent(false);
            deviceList = new DeviceList(this);
            used_DeviceList = new Used_DeviceList(this);
            // WaitOne with zero timeout only polls. The event was created unsignalled just above,
            // so LoadDevice always runs from here.
            if (!devicesLoaded.WaitOne(0, true)) 
            {
                LoadDevice();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // disposing is true only on an explicit Dispose, not on finalization, so only then are
            // managed components released.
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
		    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
		    this.barManager1 = new DevExpress.XtraBars.BarManager();
		    this.bar1 = new DevExpress.XtraBars.Bar();
		    this.barSubItem_File = new DevExpress.XtraBars.BarSubItem();
		    this.barSubItem_New = new DevExpress.XtraBars.BarSubItem();
		    this.barButtonItem_NewSequence = new DevExpress.XtraBars.BarButtonItem();
		    this.barButtonItem_NewSampleRun = new DevExpress.XtraBars.BarButtonItem();
		    this.barSubItem_Open = new DevExpress.XtraBars.BarSubItem();
		    this.barButtonItem_OpenSequence = new DevExpress.XtraBars.BarButtonItem();
		    this.barButtonItem_OpenSampleRun = new DevExpress.XtraBars.BarButtonItem();
		    this.barSubItem_System = new DevExpress.XtraBars.BarSubItem();
		    this.barButtonItem_ConfigureInstrumentDevices = new DevExpress.XtraBars.BarButtonItem();
		    this.barButtonItem_Purge = new DevExpress.XtraBars.BarButtonItem();
		    this.barButtonItem_Flush = new DevExpress.XtraBars.BarButtonItem();
		    this.barSubItem_Help = new DevExpress.XtraBars.BarSubItem();
		    this.barButtonItem_AboutProTitration = new DevExpress.XtraBars.BarButtonItem();
		    this.barButtonItem_Manuals = new DevExpress.XtraBars.BarButtonItem();
		    this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
		    this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
		    this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
		    this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
		    this.barButtonItem_MeasurePH = new DevExpress.XtraBars.BarButtonItem();
		    this.bar2 = new DevExpress.XtraBars.Bar();
		    this.barStaticItem_Status = new DevExpress.XtraBars.BarStaticItem();
			this.barManager2 = new DevExpress.XtraBars.BarManager();
			this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager2)).BeginInit();
			this.SuspendLayout();
			// 
			// barManager1
			// 
			this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
																			 this.bar1,
																			 this.bar2});
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																				  this.barSubItem_File,
																				  this.barSubItem_New,
																				  this.barButtonItem_NewSequence,
																				  this.barButtonItem_NewSampleRun,
																				  this.barSubItem_Open,
																				  this.barButtonItem_OpenSequence,
																				  this.barButtonItem_OpenSampleRun,
																				  this.barSubItem_System,
																				  this.barButtonItem_ConfigureInstrumentDevices,
																				  this.barButtonItem_Purge,
																				  this.barSubItem_Help,
																				  this.barButtonItem_AboutProTitration,
																				  this.barButtonItem_Manuals,
																				  this.barButtonItem_Flush,
																				  this.barButtonItem_MeasurePH,
																				  this.barStaticItem_Status});
			this.barManager1.MainMenu = this.bar1;
			this.barManager1.MaxItemId = 16;
			this.barManager1.StatusBar = this.bar2;
			// 
			// bar1
			// 
			this.bar1.BarName = "Custom 1";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem_File),
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem_System),
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem_Help)});
			this.bar1.OptionsBar.MultiLine = true;
			this.bar1.OptionsBar.UseWholeRow = true;
			this.bar1.Text = "Custom 1";
			// 
			// barSubItem_File
			// 
			this.barSubItem_File.Caption = "檔案";
			this.barSubItem_File.Id = 0;
			this.barSubItem_File.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																										 new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem_New),
																										 new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem_Open)});
			this.barSubItem_File.Name = "barSubItem_File";
			this.barSubItem_File.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barSubItem_File.UseOwnFont = true;
			// 
			// barSubItem_New
			// 
			this.barSubItem_New.Caption = "新增";
			this.barSubItem_New.Id = 1;
			this.barSubItem_New.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																										new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_NewSequence),
																										new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_NewSampleRun)});
			this.barSubItem_New.Name = "barSubItem_New";
			this.barSubItem_New.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barSubItem_New.UseOwnFont = true;
			// 
			// barButtonItem_NewSequence
			// 
			this.barButtonItem_NewSequence.Caption = "批次序列";
			this.barButtonItem_NewSequence.Id = 2;
			this.barButtonItem_NewSequence.Name = "barButtonItem_NewSequence";
			this.barButtonItem_NewSequence.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_NewSequence.UseOwnFont = true;
			this.barButtonItem_NewSequence.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_NewSequence_ItemClick);
			// 
			// barButtonItem_NewSampleRun
			// 
			this.barButtonItem_NewSampleRun.Caption = "樣品測試";
			this.barButtonItem_NewSampleRun.Id = 3;
			this.barButtonItem_NewSampleRun.Name = "barButtonItem_NewSampleRun";
			this.barButtonItem_NewSampleRun.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			// 
			// barSubItem_Open
			// 
			this.barSubItem_Open.Caption = "開啟";
			this.barSubItem_Open.Id = 4;
			this.barSubItem_Open.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																										 new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_OpenSequence),
																										 new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_OpenSampleRun)});
			this.barSubItem_Open.Name = "barSubItem_Open";
			this.barSubItem_Open.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barSubItem_Open.UseOwnFont = true;
			// 
			// barButtonItem_OpenSequence
			// 
			this.barButtonItem_OpenSequence.Caption = "批次序列";
			this.barButtonItem_OpenSequence.Id = 5;
			this.barButtonItem_OpenSequence.Name = "barButtonItem_OpenSequence";
			this.barButtonItem_OpenSequence.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_OpenSequence.UseOwnFont = true;
			this.barButtonItem_OpenSequence.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_OpenSequence_ItemClick);
			// 
			// barButtonItem_OpenSampleRun
			// 
			this.barButtonItem_OpenSampleRun.Caption = "樣品測試";
			this.barButtonItem_OpenSampleRun.Id = 6;
			this.barButtonItem_OpenSampleRun.Name = "barButtonItem_OpenSampleRun";
			this.barButtonItem_OpenSampleRun.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
			// 
			// barSubItem_System
			// 
			this.barSubItem_System.Caption = "系統";
			this.barSubItem_System.Id = 7;
			this.barSubItem_System.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																											new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_ConfigureInstrumentDevices),
																											new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_Purge),
																											new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_Flush),
																											new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_MeasurePH)});
			this.barSubItem_System.Name = "barSubItem_System";
			this.barSubItem_System.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barSubItem_System.UseOwnFont = true;
			// 
			// barButtonItem_ConfigureInstrumentDevices
			// 
			this.barButtonItem_ConfigureInstrumentDevices.Caption = "現有儀器連接組態";
			this.barButtonItem_ConfigureInstrumentDevices.Id = 8;
			this.barButtonItem_ConfigureInstrumentDevices.Name = "barButtonItem_ConfigureInstrumentDevices";
			this.barButtonItem_ConfigureInstrumentDevices.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_ConfigureInstrumentDevices.UseOwnFont = true;
			this.barButtonItem_ConfigureInstrumentDevices.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_ConfigureInstrumentDevices_ItemClick);
			// 
			// barButtonItem_Purge
			// 
			this.barButtonItem_Purge.Caption = "快速運轉全部的滴定馬達";
			this.barButtonItem_Purge.Id = 9;
			this.barButtonItem_Purge.Name = "barButtonItem_Purge";
			this.barButtonItem_Purge.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_Purge.UseOwnFont = true;
			this.barButtonItem_Purge.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_Purge_ItemClick);
			// 
			// barButtonItem_Flush
			// 
			this.barButtonItem_Flush.Caption = "沖洗電極";
			this.barButtonItem_Flush.Id = 13;
			this.barButtonItem_Flush.Name = "barButtonItem_Flush";
			this.barButtonItem_Flush.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_Flush.UseOwnFont = true;
			this.barButtonItem_Flush.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_Flush_ItemClick);
			// 
			// barSubItem_Help
			// 
			this.barSubItem_Help.Caption = "Help";
			this.barSubItem_Help.Id = 10;
			this.barSubItem_Help.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																										 new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_AboutProTitration),
																										 new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_Manuals)});
			this.barSubItem_Help.Name = "barSubItem_Help";
			this.barSubItem_Help.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barSubItem_Help.UseOwnFont = true;
			// 
			// barButtonItem_AboutProTitration
			// 
			this.barButtonItem_AboutProTitration.Caption = "關於 ProTitration";
			this.barButtonItem_AboutProTitration.Id = 11;
			this.barButtonItem_AboutProTitration.Name = "barButtonItem_AboutProTitration";
			this.barButtonItem_AboutProTitration.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_AboutProTitration.UseOwnFont = true;
			this.barButtonItem_AboutProTitration.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_AboutProTitration_ItemClick);
			// 
			// barButtonItem_Manuals
			// 
			this.barButtonItem_Manuals.Caption = "Manuals";
			this.barButtonItem_Manuals.Id = 12;
			this.barButtonItem_Manuals.Name = "barButtonItem_Manuals";
			this.barButtonItem_Manuals.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_Manuals.UseOwnFont = true;
			this.barButtonItem_Manuals.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_Manuals_ItemClick);
			// 
			// barButtonItem_MeasurePH
			// 
			this.barButtonItem_MeasurePH.Caption = "測pH值";
			this.barButtonItem_MeasurePH.Id = 14;
			this.barButtonItem_MeasurePH.Name = "barButtonItem_MeasurePH";
			this.barButtonItem_MeasurePH.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barButtonItem_MeasurePH.UseOwnFont = true;
			this.barButtonItem_MeasurePH.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_MeasurePH_ItemClick);
			// 
			// bar2
			// 
			this.bar2.BarName = "Custom 2";
			this.bar2.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.bar2.DockCol = 0;
			this.bar2.DockRow = 0;
			this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem_Status)});
			this.bar2.OptionsBar.AllowQuickCustomization = false;
			this.bar2.OptionsBar.DrawDragBorder = false;
			this.bar2.OptionsBar.UseWholeRow = true;
			this.bar2.Text = "Custom 2";
			// 
			// barStaticItem_Status
			// 
			this.barStaticItem_Status.Caption = "Status";
			this.barStaticItem_Status.Id = 15;
			this.barStaticItem_Status.Name = "barStaticItem_Status";
			this.barStaticItem_Status.OwnFont = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(136)));
			this.barStaticItem_Status.TextAlignment = System.Drawing.StringAlignment.Near;
			this.barStaticItem_Status.UseOwnFont = true;
			// 
			// barManager2
			// 
			this.barManager2.DockControls.Add(this.barDockControl1);
			this.barManager2.DockControls.Add(this.barDockControl2);
			this.barManager2.DockControls.Add(this.barDockControl3);
			this.barManager2.DockControls.Add(this.barDockControl4);
			this.barManager2.Form = this;
			this.barManager2.MaxItemId = 0;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 15);
			this.ClientSize = new System.Drawing.Size(760, 286);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Controls.Add(this.barDockControl3);
			this.Controls.Add(this.barDockControl4);
			this.Controls.Add(this.barDockControl2);
			this.Controls.Add(this.barDockControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.Text = "MainForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

  
		/// <summary>
		/// Merges saved settings into the detected list, then always writes the current list back.
		/// For example, two boards are detected and the file holds one entry. Entry 0 is copied if
		/// its type matches, entry 1 keeps its detected defaults, and the file is rewritten with
		/// two entries. A missing file is simply created.
		/// </summary>
		public void LoadFromFile_Used_DeviceList(string filePathName)
		{
			 
			Used_DeviceList list = null;
            if (File.Exists(filePathName))
            {
                list = new Used_DeviceList(this);
                Stream stream = new FileStream(filePathName, FileMode.Open, FileAccess.Read, FileShare.Read);
                IFormatter formatter = new BinaryFormatter();
                // StoredTypesBinder resolves the type names stored in the file while reading. The
                // writer below sets no binder.
                formatter.Binder = new StoredTypesBinder();
                list.DeSerialize(stream, formatter); //解序撿列化
                stream.Close();
                // The delay is copied even when no entry matches.
                this.used_DeviceList.secondsDelayBeforeTitration = list.secondsDelayBeforeTitration;
				for (int i = 0; i < this.used_DeviceList.Count; i++)
				{
					// The saved list may be shorter than the detected one, so the remaining
					// detected entries keep their defaults.
					if (i >= list.Count)
					{
						break;
					}
                    //設備模式
					if (this.used_DeviceList[i].expectedDeviceType == list[i].expectedDeviceType)
					{
						// Copies only when the types match at the same index, so a reordered or
						// changed board setup falls back to defaults for that position.
						this.used_DeviceList[i].CopyFrom(list[i]);
					}
				}
			}

			// FileMode.Create truncates an existing file or creates a new one, so the merged
			// result replaces the old contents.
			Stream stream2 = new FileStream(filePathName, FileMode.Create, FileAccess.Write, FileShare.Read);
			IFormatter formatter2 = new BinaryFormatter();
			this.used_DeviceList.Serialize(stream2, formatter2);
			stream2.Close();
		}
		/// <summary>
		/// Returns true only if every created device has a handle other than -1. It returns false
		/// when no board was found or when any handle is -1.
		/// </summary>
		public bool LoadDevice()
		{
			if (devicesLoaded.WaitOne(0,true))
			{
				return true;
			}

			// Replaces the list the constructor built, so every call starts from an empty set of
			// entries.
			this.used_DeviceList = new Used_DeviceList(this);
			this.used_DeviceList.parent = this;
			//
			for (int i = 0; i < 12; i++)
			{
				// Probes interface positions 0 through 11. PCInterfacePos keeps the real position.
				// For example, boards at positions 2 and 5 become entries 0 and 1, holding 2 and
				// 5.
				if (MP401.ExistanceAndAvailable(i) == true)
				{
					Used_Device item = new Used_Device(used_DeviceList, Device.enum_DeviceType.MP401, MP401.enum_SubType.ch6_24bit, true);
					item.PCInterfacePos = i;
					this.used_DeviceList.Add(item);
				}
			}
            // The path uses a backslash separator and depends on the current directory read at
            // start-up.
            string sPath = systemDirectory + @"\LocalInstrumentDevices.bin";
			LoadFromFile_Used_DeviceList(sPath);
			for (int j = 0; j < this.used_DeviceList.Count; j++)
			{
				Device.enum_DeviceType expectedDeviceType = this.used_DeviceList[j].expectedDeviceType;
				if (expectedDeviceType == Device.enum_DeviceType.MP401)
				{
					// Each MP401 object is bound to its settings entry. Every object gets the same
					// Name, MP401_0.
					MP401 mP = new MP401(this.deviceList, this.used_DeviceList[j]);
					mP.Name = "MP401_0";
					this.deviceList.Add(mP);
				}
			}
			// The event is set before the checks below, so a later call returns true without
			// probing again even when this call returns false.
			this.devicesLoaded.Set();
			if (this.used_DeviceList.Count <= 0)
			{
				return false;
			}
			for (int k = 0; k < this.used_DeviceList.Count; k++)
			{
				// Indexes deviceList by position in used_DeviceList. This relies on each entry
				// having produced one device, in the same order.
				if (this.deviceList[k].hDevice == -1)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Disconnects the MP9401, MP401 and MP411 devices, empties deviceList and resets
		/// devicesLoaded, so that LoadDevice probes again next time. used_DeviceList is left as it
		/// is.
		/// </summary>
		public bool UnLoadDevice()
		{
			if (this.devicesLoaded.Handle == (System.IntPtr)(-1))
			{
				return true;
			}
			for (int i = 0; i < this.deviceList.Count; i++)
			{
				// The type is chosen by comparing the runtime class name with the enum member
				// name, so the class names must match those names exactly. Other types are skipped
				// without being disconnected.
				if (this.deviceList[i].GetType().Name == Device.enum_DeviceType.MP9401.ToString())
				{
					((MP9401)this.deviceList[i]).DisConnect();
				}
				else
				{
                    if (this.deviceList[i].GetType().Name == Device.enum_DeviceType.MP401.ToString())
                    {
                        ((MP401)this.deviceList[i]).DisConnect();
                    }
                    else
                    {
						if (this.deviceList[i].GetType().Name == Device.enum_DeviceType.MP411.ToString())
						{
							((MP411)this.deviceList[i]).DisConnect();
						}
					}

				}
			}
			this.deviceList.Clear();
			// Unsignalled again, so the next LoadDevice does not return early.
			this.devicesLoaded.Reset();
			return true;
		}
		/// <summary>
		/// Maximises the window, sets its title and creates the delegate that the worker threads
		/// post through. Those threads must therefore start only after Load has run.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			this.WindowState = FormWindowState.Maximized;
			this.Text = "ProTitration";
			this.updateControlCaption_Delegate = new UpdateControlCaption_Delegate(this.UpdateControlCaption); 
		}
		private void barButtonItem_NewSequence_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{

			  
			// Opens the form without blocking. If the form flagged itself for disposal while being
			// created or shown, it is disposed immediately.
			SequenceForm sequenceForm = new SequenceForm(this, SequenceForm.enum_OpenOrNew.New);
			sequenceForm.Show();
			if (sequenceForm.askedToBeDisposed) 
			{
				sequenceForm.Dispose();
			}
		}

	    private void barButtonItem_OpenSequence_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
	    {
		    // Same flow as New, with the form in Open mode.
		    SequenceForm sequenceForm = new SequenceForm(this, SequenceForm.enum_OpenOrNew.Open);
		    sequenceForm.Show();
		    if (sequenceForm.askedToBeDisposed) 
		    {
			    sequenceForm.Dispose();
		    }
	    }
		private void barButtonItem_ConfigureInstrumentDevices_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{		          
            // purge is non-null only while its thread runs, because Purge sets it back to null
            // when it ends.
            if (this.purge != null)
            {
                MessageBox.Show("正在進行 快速運轉全部的滴定馬達");
                return;
            }
            if (this.count_Running_DetectorDataList > 0)
            {
                MessageBox.Show("一個或一個以上的 樣品正在測試中");
                return;
            }
			// Modal dialog that edits used_DeviceList directly.
			Configure_LocalInstrumentDevices configure_LocalInstrumentDevices = new Configure_LocalInstrumentDevices(this.used_DeviceList,this);
			configure_LocalInstrumentDevices.ShowDialog(this);
		}

					 
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
        
		}
 
		/// <summary>
		/// Worker threads cannot set control captions themselves. They post this delegate with
		/// BeginInvoke so that UpdateControlCaption runs on the UI thread.
		/// </summary>
		public delegate void UpdateControlCaption_Delegate(string controlName, string caption);
		public UpdateControlCaption_Delegate updateControlCaption_Delegate = null; 
		/// <summary>
		/// Selects the control by its Name. Only the status item and the pH button are handled; any
		/// other name is ignored.
		/// </summary>
		public void UpdateControlCaption(string controlName, string caption)
		{
			//-----
			if (controlName == this.barStaticItem_Status.Name)
            {
				this.barStaticItem_Status.Caption = caption; 
				return;
			}
			//-----
            if (controlName == this.barButtonItem_MeasurePH.Name)
			{
				this.barButtonItem_MeasurePH.Caption = caption; 
				return;
			}

		}
        /// <summary>
        /// While this is above zero, the configure, purge, flush and pH handlers refuse to start.
        /// </summary>
        public int count_Running_DetectorDataList = 0;
        public Thread purge = null; //快速運轉泵浦
        /// <summary>
        /// Signalled by the second Purge click. Purge resets it when it ends, so the next run waits
        /// again.
        /// </summary>
        public ManualResetEvent isAskedToStop_purge = new ManualResetEvent(false);
        
        /// <summary>
        /// For each MP401 board, asks whether to lower the unit and, on Yes, drives Ch1 low and
        /// shows a countdown of about five seconds. Then asks whether to stir and drives Ch2 low on
        /// Yes. Then drives Ch0 high and writes through DA_Volt. After the stop signal, every board
        /// is returned to rest.
        /// </summary>
        void Purge()
        {
			for (int i = 0; i < this.deviceList.Count; i++)
			{
				if (this.deviceList[i].deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mp401 = (MP401)this.deviceList[i];

					if (MessageBox.Show("要下降滴定及攪拌器:", "請確認", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{

						// The whole output port is written each time: GetDoutState_Port packs the
						// dOutStates array and MP401_DO sends it. Each change must update the
						// array first.
						mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
						MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
						//提示請確認電極及攪拌器位置
						ProgressingForm progressingForm = new ProgressingForm();
						progressingForm.Show();
						progressingForm.totalCount = 5;
						progressingForm.Text = "請確認電極位置";
						progressingForm.UpdateProgressingControls(0);
						DateTime startTime = DateTime.Now;
						// Updates the progress form about once a second. The loop leaves once more
						// than five seconds have passed since startTime.
						while (true)
						{
							TimeSpan ts = DateTime.Now - startTime;
							if (ts.TotalSeconds > 5)
							{
								progressingForm.Dispose();
								break;
							}
							progressingForm.Text = "請確認電極位置";
							progressingForm.UpdateProgressingControls((int)ts.TotalSeconds);
							Thread.Sleep(1000);
						}
					
					}
					if (MessageBox.Show("要攪拌:", "請確認", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch2] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
						MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
					}

					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch0] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
					MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
					// Calls DA_Volt with arguments 0 and 100. The stop path below calls it with 0
					// and 0.
					MP401.DA_Volt(mp401, mp401.hDevice, 0, 100);
				}
			}
			//
			isAskedToStop_purge.WaitOne();
            //
			for (int i = 0; i < this.deviceList.Count; i++)
			{
				if (this.deviceList[i].deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mp401 = (MP401)this.deviceList[i];
					MP401.DA_Volt(mp401, mp401.hDevice, 0, 0);
					// Rest state: Ch0 low, Ch1 and Ch2 high, all written to the port in one call.
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch0] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch2] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
				
					MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
				}
			}
			//
			this.barButtonItem_Purge.Caption = "快速運轉全部的滴定馬達";
			// Reset comes before purge is cleared, so a new run cannot find the event still
			// signalled.
			this.isAskedToStop_purge.Reset();
			this.purge = null;
        }
        /// <summary>
        /// Toggle button. When no thread is running it changes the caption and starts Purge;
        /// otherwise it signals the running thread to stop.
        /// </summary>
        private void barButtonItem_Purge_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.count_Running_DetectorDataList > 0)
            {
                MessageBox.Show("一個或一個以上的 樣品正在測試中");
                return;
            }

            if (this.purge == null)
            {
                this.barButtonItem_Purge.Caption = "停止  快速運轉全部的滴定馬達";
                this.purge = new Thread(new ThreadStart(Purge));
                purge.Start();
            }
            else
            {
                isAskedToStop_purge.Set();
            }
        }



        private void barButtonItem_AboutProTitration_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            AboutProTitration aboutProTitration = new AboutProTitration();
            aboutProTitration.Show();
        }

        private void barButtonItem_Manuals_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // A relative path, resolved against the current directory; Mono cannot shell-open a document, so there the desktop's opener gets it.
            if (Environment.OSVersion.Platform == PlatformID.Unix) System.Diagnostics.Process.Start("xdg-open", "\"" + System.IO.Path.GetFullPath(@"Manuals/ProTitration 1.0 user manuals.htm") + "\"");
            else System.Diagnostics.Process.Start(@"Manuals\ProTitration 1.0 user manuals.htm");
        }





        /// <summary>
        /// Null when idle. Flush clears it when it ends, and the click handler uses that to choose
        /// between start and stop.
        /// </summary>
        public Thread flush = null; //沖洗電極
        public ManualResetEvent isAskedToStop_flush = new ManualResetEvent(false);
     
        /// <summary>
        /// Follows Purge's steps, but opens Ch3 low instead of driving Ch0 and the analog output.
        /// On stop it writes zero through DA_Volt and drives Ch1 to Ch3 high; Ch0 is not changed.
        /// </summary>
        void Flush()
        {
			for (int i = 0; i < this.deviceList.Count; i++)
			{
				if (this.deviceList[i].deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mp401 = (MP401)this.deviceList[i];

					if (MessageBox.Show("要下降滴定及攪拌器:", "請確認", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{

						mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
						MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
						//提示請確認電極及攪拌器位置
						ProgressingForm progressingForm = new ProgressingForm();
						progressingForm.Show();
						progressingForm.totalCount = 5;
						progressingForm.Text = "請確認電極位置";
						progressingForm.UpdateProgressingControls(0);
						DateTime startTime = DateTime.Now;
						while (true)
						{
							TimeSpan ts = DateTime.Now - startTime;
							if (ts.TotalSeconds > 5)
							{
								progressingForm.Dispose();
								break;
							}
							progressingForm.Text = "請確認電極位置";
							progressingForm.UpdateProgressingControls((int)ts.TotalSeconds);
							Thread.Sleep(1000);
						}
					
					}
					if (MessageBox.Show("要攪拌:", "請確認", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch2] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
						MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
					}

					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch3] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
					MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
				}
			}
			//
			isAskedToStop_flush.WaitOne();
			//
			for (int i = 0; i < this.deviceList.Count; i++)
			{
				if (this.deviceList[i].deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mp401 = (MP401)this.deviceList[i];
					MP401.DA_Volt(mp401, mp401.hDevice, 0, 0);
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch2] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch3] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;

					MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
				}
			}
			//
			this.barButtonItem_Flush.Caption = "沖洗電極";
			// Reset before clearing flush, so the next run waits for a new stop click.
			this.isAskedToStop_flush.Reset();
			this.flush = null;
        }
        /// <summary>
        /// Toggle button with the same start and stop pattern as Purge. Here the caption changes
        /// after the thread has started.
        /// </summary>
        private void barButtonItem_Flush_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.count_Running_DetectorDataList > 0)
            {
                MessageBox.Show("一個或一個以上的 樣品正在測試中");
                return;
            }
            //
            if (this.flush == null)
            {
                this.flush = new Thread(new ThreadStart(Flush));
                flush.Start();
                this.barButtonItem_Flush.Caption = "停止 沖洗電極";
                return;
            }
            else
            {
                isAskedToStop_flush.Set();
            }
        }





        public Thread continousMeasureElectrode = null; //連續測量電極值
        /// <summary>
        /// The polarity is the reverse of the other two events: signalled means keep running. A
        /// click resets it to stop the loop, and the thread signals it again on exit.
        /// </summary>
        public ManualResetEvent isNotAskedToStop_continousMeasureElectrode = new ManualResetEvent(true);

        /// <summary>
        /// Uses only the first device and the first calibration list. Every half second it posts
        /// one pH value per calibration entry to the status bar.
        /// </summary>
        void ContinousMeasureElectrode()
        {

			if (MessageBox.Show("要下降滴定及攪拌器:", "請確認", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{               
				MP401 mp401 = (MP401)this.deviceList[0];
				mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
				MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
				//提示請確認電極及攪拌器位置
				ProgressingForm progressingForm = new ProgressingForm();
				progressingForm.Show();
				progressingForm.totalCount = 5;
				progressingForm.Text = "請確認電極位置";
				progressingForm.UpdateProgressingControls(0);
				DateTime startTime = DateTime.Now;
				while (true)
				{
					TimeSpan ts = DateTime.Now - startTime;
					if (ts.TotalSeconds > 5)
					{
						progressingForm.Dispose();
						break;
					}
					progressingForm.Text = "請確認電極位置";
					progressingForm.UpdateProgressingControls((int)ts.TotalSeconds);
					Thread.Sleep(1000);
				}
					
			}
			if (MessageBox.Show("要攪拌:", "請確認", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				MP401 mp401 = (MP401)this.deviceList[0];
				mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch2] = (int)DeviceConstant.DioDevice_DOUT_State.LOW;
				MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
			}
            //
            DateTime timePre = DateTime.Now;
            //
            CalibrationDataList calibrationDataList = this.used_DeviceList[0].calibrationDataList;

            // The loop polls without sleeping. A reading round runs only once more than 0.5 s have
            // passed since the previous one.
            while (this.isNotAskedToStop_continousMeasureElectrode.WaitOne(0, true))
            {
                TimeSpan ts = DateTime.Now - timePre;
                if (ts.TotalSeconds > 0.5)
                {
                    timePre = DateTime.Now;

                    MP401 mp401 = (MP401)this.deviceList[0];
                    string str = "各pH電極測得的pH值: ";
                    for (int i = 0; i < calibrationDataList.Count; i++)
                    {
                        float fAD = mp401.GetAD(i);
                        // Converts the raw channel reading through that channel's calibration,
                        // then rounds it to four decimals.
                        float pH = calibrationDataList[i].GetPH(fAD);
                        pH = (float)System.Math.Round(pH, 4);
                        string s = pH.ToString();
                        // Pads with trailing zeros to six characters, after the decimal point that a
                        // whole number lacks. For example, 7.1 becomes "7.1000" and 7 "7.0000".
                        if (s.IndexOf('.') < 0) s += ".";
                        // The total is six characters, so values at or above 10 get fewer
                        // decimals. For example, 10.5 becomes "10.500".
                        for (; s.Length < 6; s += "0") ;
                        str += s + ",   ";
                    }
                    // BeginInvoke queues the status update on the UI thread without waiting for
                    // it.
                    this.BeginInvoke(this.updateControlCaption_Delegate, new object[] { this.barStaticItem_Status.Name, str });
                }
            }
            // Signalled again so the loop condition holds on the next run.
            isNotAskedToStop_continousMeasureElectrode.Set();
            this.continousMeasureElectrode = null;

			// Puts every MP401 board into the same rest state as the end of Flush.
			for (int i = 0; i < this.deviceList.Count; i++)
			{
				if (this.deviceList[i].deviceType == Device.enum_DeviceType.MP401)
				{
					MP401 mp401 = (MP401)this.deviceList[i];
					MP401.DA_Volt(mp401, mp401.hDevice, 0, 0);
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch1] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch2] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;
					mp401.dOutStates[(int)DeviceConstant.DeviceChannel1D_MP401.Ch3] = (int)DeviceConstant.DioDevice_DOUT_State.HIGH;

					MP401.MP401_DO(mp401.hDevice, mp401.GetDoutState_Port(mp401.dOutStates));
				}
			}
			// The caption reset is also posted to the UI thread because this code runs on the
			// worker thread.
			this.BeginInvoke(this.updateControlCaption_Delegate, new object[] { this.barButtonItem_MeasurePH.Name, "測pH值" });
			this.BeginInvoke(this.updateControlCaption_Delegate, new object[] { this.barStaticItem_Status.Name, "" });
        }
        /// <summary>
        /// Toggle button. It refuses to start while samples are running or when the device check
        /// fails. A second click resets the keep-running event to end the loop.
        /// </summary>
        private void barButtonItem_MeasurePH_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.count_Running_DetectorDataList > 0)
            {
                MessageBox.Show("一個或一個以上的 樣品正在測試中");
                return;
            }
            if (this.continousMeasureElectrode == null)
            {
                // The thread reads the first board and its calibration, so it needs a connected board.
                if (!this.deviceList.IsAllDeviceValid())
                {
                    MessageBox.Show(" 無偵檢器 ");
                    return;
                }
                this.continousMeasureElectrode = new Thread(new ThreadStart(ContinousMeasureElectrode));
                this.continousMeasureElectrode.Start();
                this.barButtonItem_MeasurePH.Caption = "停止 測pH值";
                return;
            }
            else
            {
                this.isNotAskedToStop_continousMeasureElectrode.Reset();
            }

        }
    }
}
