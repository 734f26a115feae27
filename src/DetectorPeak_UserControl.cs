/*
 * Shows one detector's peak list in a DevExpress banded grid, with a menu bar to export the peaks
 * to a text or Excel file and to open a PRCS dialog. The constructor stores the list and binds
 * update_peakList_Delegate to Update_peakList. Load runs at most once: it finds the parent sample
 * run, run form and sequence form through detectorData's peak list, binds the grid and builds
 * three bands of columns with their event handlers. Update_peakList rebinds, edits or clears the
 * bound list under a mutex held by detectorDataList. Cell edits of a peak's name, colour and
 * colored flag are written to the Peak and passed to the curve display. The owner must set
 * detectorData and detectorDataList before Load and the first resize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Columns;

namespace ProTitration
{
	public class DetectorPeak_UserControl : System.Windows.Forms.UserControl
	{

		/// <summary>
		/// Each value selects exactly one branch of Update_peakList.
		/// </summary>
		public enum enum_Update_peakList_Purposes
		{
			Retrieve_PeakList,
			DataSource_null,
			RefreshDataSource,
			Add_PeakList,
			Insert_PeakList,
			Remove_PeakList,
			Clear_PeakList,
			Refresh_DetectorCurve_UserControl
		};

		public PeakList_UserControl peakList_UserControl = null;

		/// <summary>
		/// Set in Load from the parent chain; the mouse-enter handlers and the colour picker read
		/// it, so it must be non-null before they run.
		/// </summary>
		public SampleRun sampleRun = null;
		/// <summary>
		/// Supplies the mutex that Update_peakList holds, and the detector count that picks the
		/// grid layout on resize.
		/// </summary>
		public DetectorDataList detectorDataList = null;
		/// <summary>
		/// Load walks up from this object's peakList to find the forms, Retrieve_PeakList rebinds
		/// the grid to its list, and the PRCS button overwrites it with the DetectorData parent of
		/// peakList.
		/// </summary>
		public DetectorData detectorData = null;
		/// <summary>
		/// Read only by dockPanel_SizeChanged, which sizes this control to the panel's client area.
		/// </summary>
		public DevExpress.XtraBars.Docking.DockPanel dockPanel = null;
		/// <summary>
		/// Repainted by the Refresh_DetectorCurve_UserControl purpose; name and colored edits pass
		/// the peak to it when it is set and not disposing.
		/// </summary>
		public DetectorCurve_UserControl detectorCurve_UserControl = null;
		public SequenceForm sequenceForm = null;
		public SampleRunForm sampleRunForm = null;


		/// <summary>
		/// Has the same signature as Update_peakList; holders of update_peakList_Delegate can
		/// request list changes without a reference to this control.
		/// </summary>
		public delegate void Update_peakList_Delegate(enum_Update_peakList_Purposes purpose, Peak peak, int index);

		/// <summary>
		/// The grid's data source. Handlers index it with grid row handles, which match list
		/// positions because DO_Load turns sorting off.
		/// </summary>
		public PeakList peakList = null;
		public Update_peakList_Delegate update_peakList_Delegate = null;

		private DevExpress.XtraBars.Bar bar2;
		public DevExpress.XtraGrid.GridControl gridControl_DetectorPeak;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarSubItem barSubItem_ExportData;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_TextFile;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_ExcelFile;
		private DevExpress.XtraBars.BarCheckItem barCheckItem_Searched;
		private DevExpress.XtraBars.BarCheckItem barCheckItem;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_ApplyToAllSampleRuns;
		private DevExpress.XtraBars.BarButtonItem barButtonItem_PRCS;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView_DetectorPeak;
		private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set by the first Load; a second run would subscribe the view's event handlers again and
		/// fire each of them twice.
		/// </summary>
		public bool loaded = false;
		public DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox_StdComponetNames = null;

		/// <summary>
		/// The in-place editor that editor_KeyDown is attached to, kept so ShownEditor can detach
		/// it before attaching to the next editor.
		/// </summary>
		public DevExpress.XtraEditors.BaseEdit editor = null;
		public KeyEventHandler keyEventHandler_KeyDown = null;


		/// <summary>
		/// detectorData is not set here; the owner must assign it before Load, which reads it right
		/// away.
		/// </summary>
		public DetectorPeak_UserControl(PeakList peakList)
		{
			InitializeComponent();
			update_peakList_Delegate = new Update_peakList_Delegate(this.Update_peakList);
			this.peakList = peakList;
		}


		/// <summary> 
		/// Clean up any resources being used.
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

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.bar2 = new DevExpress.XtraBars.Bar();
			this.gridControl_DetectorPeak = new DevExpress.XtraGrid.GridControl();
			this.bandedGridView_DetectorPeak = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
			this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
			this.barManager1 = new DevExpress.XtraBars.BarManager();
			this.bar1 = new DevExpress.XtraBars.Bar();
			this.barSubItem_ExportData = new DevExpress.XtraBars.BarSubItem();
			this.barButtonItem_TextFile = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem_ExcelFile = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem_PRCS = new DevExpress.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.barCheckItem_Searched = new DevExpress.XtraBars.BarCheckItem();
			this.barCheckItem = new DevExpress.XtraBars.BarCheckItem();
			this.barButtonItem_ApplyToAllSampleRuns = new DevExpress.XtraBars.BarButtonItem();
			((System.ComponentModel.ISupportInitialize)(this.gridControl_DetectorPeak)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bandedGridView_DetectorPeak)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// bar2
			// 
			this.bar2.BarName = "Custom 1";
			this.bar2.DockCol = 0;
			this.bar2.DockRow = 0;
			this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar2.OptionsBar.MultiLine = true;
			this.bar2.OptionsBar.UseWholeRow = true;
			this.bar2.Text = "Custom 1";
			// 
			// gridControl_DetectorPeak
			// 
			this.gridControl_DetectorPeak.EmbeddedNavigator.Name = "";
			this.gridControl_DetectorPeak.Location = new System.Drawing.Point(64, 40);
			this.gridControl_DetectorPeak.MainView = this.bandedGridView_DetectorPeak;
			this.gridControl_DetectorPeak.Name = "gridControl_DetectorPeak";
			this.gridControl_DetectorPeak.Size = new System.Drawing.Size(440, 280);
			this.gridControl_DetectorPeak.TabIndex = 0;
			this.gridControl_DetectorPeak.Text = "gridControl1";
			this.gridControl_DetectorPeak.Paint += new System.Windows.Forms.PaintEventHandler(this.gridControl_DetectorPeak_Paint);
			this.gridControl_DetectorPeak.MouseEnter += new System.EventHandler(this.gridControl_DetectorPeak_MouseEnter);
			// 
			// bandedGridView_DetectorPeak
			// 
			this.bandedGridView_DetectorPeak.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
																													this.gridBand1});
			this.bandedGridView_DetectorPeak.GridControl = this.gridControl_DetectorPeak;
			this.bandedGridView_DetectorPeak.Name = "bandedGridView_DetectorPeak";
			this.bandedGridView_DetectorPeak.OptionsView.ShowGroupedColumns = false;
			// 
			// gridBand1
			// 
			this.gridBand1.Caption = "gridBand1";
			this.gridBand1.Name = "gridBand1";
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
																				  this.barSubItem_ExportData,
																				  this.barButtonItem_TextFile,
																				  this.barButtonItem_ExcelFile,
																				  this.barCheckItem_Searched,
																				  this.barCheckItem,
																				  this.barButtonItem_ApplyToAllSampleRuns,
																				  this.barButtonItem_PRCS});
			this.barManager1.MainMenu = this.bar1;
			this.barManager1.MaxItemId = 15;
			// 
			// bar1
			// 
			this.bar1.BarName = "Custom 1";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem_ExportData),
																							  new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_PRCS)});
			this.bar1.OptionsBar.MultiLine = true;
			this.bar1.OptionsBar.UseWholeRow = true;
			this.bar1.Text = "Custom 1";
			// 
			// barSubItem_ExportData
			// 
			this.barSubItem_ExportData.Caption = "轉出成分峰數據";
			this.barSubItem_ExportData.Id = 1;
			this.barSubItem_ExportData.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																												new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_TextFile),
																												new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem_ExcelFile)});
			this.barSubItem_ExportData.Name = "barSubItem_ExportData";
			// 
			// barButtonItem_TextFile
			// 
			this.barButtonItem_TextFile.Caption = ".txt 檔";
			this.barButtonItem_TextFile.Id = 2;
			this.barButtonItem_TextFile.Name = "barButtonItem_TextFile";
			this.barButtonItem_TextFile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_TextFile_ItemClick);
			// 
			// barButtonItem_ExcelFile
			// 
			this.barButtonItem_ExcelFile.Caption = "Excel 檔";
			this.barButtonItem_ExcelFile.Id = 3;
			this.barButtonItem_ExcelFile.Name = "barButtonItem_ExcelFile";
			this.barButtonItem_ExcelFile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_ExcelFile_ItemClick);
			// 
			// barButtonItem_PRCS
			// 
			this.barButtonItem_PRCS.Caption = "PRCS";
			this.barButtonItem_PRCS.Id = 14;
			this.barButtonItem_PRCS.Name = "barButtonItem_PRCS";
			this.barButtonItem_PRCS.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_PRCS_ItemClick);
			// 
			// barDockControlTop
			// 
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(565, 24);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 290);
			this.barDockControlBottom.Size = new System.Drawing.Size(565, 24);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 266);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(565, 24);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 266);
			// 
			// barCheckItem_Searched
			// 
			this.barCheckItem_Searched.Caption = "Searched";
			this.barCheckItem_Searched.Id = 10;
			this.barCheckItem_Searched.Name = "barCheckItem_Searched";
			// 
			// barCheckItem
			// 
			this.barCheckItem.Caption = "Filtered";
			this.barCheckItem.Id = 12;
			this.barCheckItem.Name = "barCheckItem";
			// 
			// barButtonItem_ApplyToAllSampleRuns
			// 
			this.barButtonItem_ApplyToAllSampleRuns.Caption = "Apply To All SampleRuns";
			this.barButtonItem_ApplyToAllSampleRuns.Id = 13;
			this.barButtonItem_ApplyToAllSampleRuns.Name = "barButtonItem_ApplyToAllSampleRuns";
			// 
			// DetectorPeak_UserControl
			// 
			this.BackColor = System.Drawing.SystemColors.Info;
			this.Controls.Add(this.gridControl_DetectorPeak);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "DetectorPeak_UserControl";
			this.Size = new System.Drawing.Size(592, 344);
			this.Load += new System.EventHandler(this.DetectorPeak_UserControl_Load);
			this.SizeChanged += new System.EventHandler(this.DetectorPeak_UserControl_SizeChanged);
			this.MouseEnter += new System.EventHandler(this.DetectorPeak_UserControl_MouseEnter);
			((System.ComponentModel.ISupportInitialize)(this.gridControl_DetectorPeak)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bandedGridView_DetectorPeak)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Meant to be subscribed to dockPanel.SizeChanged; the new Size raises this control's own
		/// SizeChanged, which then lays out the grid.
		/// </summary>
		public void dockPanel_SizeChanged(object sender, EventArgs e)
		{
			this.Size = new Size(dockPanel.ClientSize.Width, dockPanel.ClientSize.Height);
		}

		/// <summary>
		/// Runs on every resize, both those caused by dockPanel_SizeChanged and the designer's
		/// initial sizing.
		/// </summary>
		private void DetectorPeak_UserControl_SizeChanged(object sender, System.EventArgs e)
		{
			// barHeight is the height of the top bar dock. The grid is placed just below it, so it never
			// sits under the menu bar.
			int barHeight = this.barDockControlTop.Size.Height;

			// With exactly one detector the grid is 7 pixels narrower and also leaves space at the
			// bottom. For example, with client 592x344 and barHeight = 24 it becomes 585x294. With any
			// other count it takes the full width and 344-24 = 320 in height. detectorDataList
			// must be set before the first resize, or this line throws.
			if (this.detectorDataList.Count==1)
			{
				this.gridControl_DetectorPeak.Size = new Size(this.ClientSize.Width-7, this.ClientSize.Height-(barHeight*2+2));
				this.gridControl_DetectorPeak.Location = new Point(0,barHeight);
			}
			else
			{
				this.gridControl_DetectorPeak.Size = new Size(this.ClientSize.Width, this.ClientSize.Height-barHeight);
				this.gridControl_DetectorPeak.Location = new Point(0,barHeight);
			}
		}

		/// <summary>
		/// Order matters: the parent objects are resolved before binding, and the grid is built
		/// before UpdatePhrases and the final sizing. The closing layout always uses the full-width
		/// case of the SizeChanged handler, whatever the detector count.
		/// </summary>
		public void DetectorPeak_UserControl_Load(object sender, System.EventArgs e)
		{
			if (loaded) return;
			loaded = true;

			bar1.Appearance.BackColor = Color.LightGray;
			bar1.Appearance.BackColor2 = Color.LightGray;


			// Get_ParentObject is asked for an ancestor by type name; each cast throws if the
			// object returned has another type, and gives null if none is returned.
			this.sampleRunForm = (SampleRunForm) this.detectorData.peakList.Get_ParentObject("SampleRunForm");
			this.sampleRun = (SampleRun) this.detectorData.peakList.Get_ParentObject("SampleRun");
			this.sequenceForm = (SequenceForm) this.detectorData.peakList.Get_ParentObject("SequenceForm");

			// Binds the list given to the constructor; only the Retrieve_PeakList purpose switches
			// the grid to detectorData.peakList.
			this.gridControl_DetectorPeak.DataSource = this.peakList;
			this.DO_Load_gridControl_DetectorPeak();
			this.Disposed += new System.EventHandler(this.DetectorPeak_UserControl_Disposed);
			this.UpdatePhrases();
			// Places the grid directly under the top bar dock, over the full width and the
			// remaining height.
			int barHeight = this.barDockControlTop.Size.Height;
			this.gridControl_DetectorPeak.Size = new Size(this.ClientSize.Width, this.ClientSize.Height-barHeight);
			this.gridControl_DetectorPeak.Location = new Point(0,barHeight);
		}

		/// <summary>
		/// Reassigns the three export captions; calling it again gives the same text.
		/// </summary>
		public void UpdatePhrases()
		{
			this.barSubItem_ExportData.Caption = " 轉出成分峰數據 ";
			this.barButtonItem_TextFile.Caption = ".txt 檔 ";
			this.barButtonItem_ExcelFile.Caption = " Excel 檔 ";
		}


		/// <summary>
		/// Changes the bound list or its display as purpose says, then focuses the affected row.
		/// The mutex is taken first and released once on every path: early returns release it
		/// before returning and the rest fall through to the release at the end. A Mutex is owned
		/// per thread, so a nested call from the same thread does not block.
		/// </summary>
		public void Update_peakList(enum_Update_peakList_Purposes purpose, Peak peak, int index)
		{
			detectorDataList.tobeExclusivelyUsed.WaitOne();

			// -1 means the focused row is not changed; only Add, Insert and Remove set a row.
			int focusedItem = -1;
				
			if (purpose==enum_Update_peakList_Purposes.Retrieve_PeakList)
			{
				// Detaching first makes the grid drop its cached rows, so the rebind below reads
				// the new list object even when it has the same row count.
				this.gridControl_DetectorPeak.DataSource=null;
				this.gridControl_DetectorPeak.RefreshDataSource();
				peakList = detectorData.peakList;
				this.gridControl_DetectorPeak.DataSource = peakList;
				this.gridControl_DetectorPeak.RefreshDataSource();
			}
			else
			if (purpose==enum_Update_peakList_Purposes.DataSource_null)
			{
				// Leaves the grid empty while peakList itself keeps its peaks; RefreshDataSource
				// or Retrieve_PeakList binds it again.
				this.gridControl_DetectorPeak.DataSource=null;
				this.gridControl_DetectorPeak.RefreshDataSource();
			}
			else
			if (purpose==enum_Update_peakList_Purposes.RefreshDataSource)
			{
				// Rebinds the current peakList without fetching it again from detectorData.
				this.gridControl_DetectorPeak.DataSource = peakList;
				this.gridControl_DetectorPeak.RefreshDataSource();
			}
			else
			if (purpose==enum_Update_peakList_Purposes.Add_PeakList)
			{
				// Adding is skipped when the peak is already in the list, and the skip releases the
				// mutex before returning.
				if (peakList.Contains(peak)) 
				{
					detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
					return;
				}
				peakList.Add(peak);
				// Focus goes to the new last row: with 3 peaks the new peak lands at index 3 and
				// row 3 is focused.
				focusedItem = peakList.Count-1;
			}
			else
			if (purpose==enum_Update_peakList_Purposes.Insert_PeakList)
			{
				if (peakList.Contains(peak)) 
				{
					detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
					return;
				}
				// index is the new peak's position, and the focus follows it.
				peakList.Insert(index,peak);
				focusedItem = index;
			}
			else
			if (purpose==enum_Update_peakList_Purposes.Remove_PeakList)
			{
				// Membership is checked by object but removal is by position, so the caller must
				// pass the index at which peak sits.
				if (!peakList.Contains(peak)) 
				{
					detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
					return;
				}
				peakList.RemoveAt(index);
				focusedItem = index;
				// Focus stays at the same position or steps back one: with 4 peaks, removing index
				// 3 leaves Count 3, so focus goes to 2; removing the only peak gives -1 and no row
				// is focused.
				if (focusedItem==peakList.Count) focusedItem = index-1;
				this.gridControl_DetectorPeak.RefreshDataSource();

			}
			else
			if (purpose == enum_Update_peakList_Purposes.Clear_PeakList)
			{
				// The grid is detached before the list is emptied and stays detached; a later
				// RefreshDataSource or Retrieve_PeakList purpose binds it again.
				this.gridControl_DetectorPeak.DataSource=null;
				this.gridControl_DetectorPeak.RefreshDataSource();
				peakList.Clear();
				focusedItem = -1;
				this.gridControl_DetectorPeak.RefreshDataSource();
			}
			else
			if(purpose == enum_Update_peakList_Purposes.Refresh_DetectorCurve_UserControl)
			{
				// Marks every displayed curve to rebuild its peak paths before the repaint, then
				// returns without touching the grid or focus.
				detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
				detectorCurve_UserControl.Refresh();
				detectorDataList.tobeExclusivelyUsed.ReleaseMutex();

				return;
			}

			// Checked against the Count after the change, so a stale index never reaches
			// FocusedRowHandle.
			if (focusedItem >-1 && focusedItem < peakList.Count)
				this.bandedGridView_DetectorPeak.FocusedRowHandle = focusedItem;

			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
		}
		
		private void DetectorPeak_UserControl_Disposed(object sender, EventArgs e)
		{

		}


		/// <summary>
		/// Builds the bands Common, Genric and Validation, one column per Peak property named by
		/// FieldName. Each band's MinWidth is the sum of its column widths: 60+100+50 = 210 for
		/// Common, 700 for Genric and 950 for Validation. VisibleIndex starts again in each band,
		/// because index is reset to 0 before each new band.
		/// </summary>
		private void DO_Load_gridControl_DetectorPeak()
		{

			// Paired with EndUpdate and ResumeLayout at the end, so the grid lays out and repaints
			// once after all columns are added.
			this.bandedGridView_DetectorPeak.BeginUpdate();
			this.gridControl_DetectorPeak.SuspendLayout();
			this.gridControl_DetectorPeak.Location = new Point(0, 0);

			this.bandedGridView_DetectorPeak.ColumnPanelRowHeight = 20;
			// Keeping the grid unsorted keeps row handle equal to list index, which the handlers
			// below rely on when they call peakList[rowHandle].
			this.bandedGridView_DetectorPeak.OptionsCustomization.AllowSort = false;
			this.bandedGridView_DetectorPeak.OptionsSelection.MultiSelect = false;
			this.bandedGridView_DetectorPeak.GroupPanelText = "";
			this.bandedGridView_DetectorPeak.OptionsView.ColumnAutoWidth = false;
			this.bandedGridView_DetectorPeak.OptionsView.ShowGroupPanel = false;

			// Drops the designer's placeholder gridBand1 before the three bands are added.
			this.bandedGridView_DetectorPeak.Bands.Clear();

			//------- Common -----------//
			GridBand gridBand = new GridBand();
			// The Common band is pinned left, so the number, name and time stay in view while the
			// other bands scroll sideways.
			gridBand.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
			gridBand.MinWidth = 0;
			gridBand.Caption = "Common";
			this.bandedGridView_DetectorPeak.Bands.Add(gridBand);

			int index = 0;

			index++;
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colNumber = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colNumber.FieldName = "IndexInList_1_Based";
			colNumber.VisibleIndex = index;
			colNumber.MinWidth = 10;
			colNumber.Width = 60;
			colNumber.Caption = "#";
			// Read-only, so the grid never writes the row number back to the peak.
			colNumber.Options |= DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
			gridBand.Columns.Add(colNumber);
			gridBand.MinWidth += colNumber.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colName = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colName.FieldName = "Name";
			index++;
			colName.VisibleIndex = index;
			colName.Width = 100;
			colName.Caption = "Name";
			gridBand.Columns.Add(colName);
			gridBand.MinWidth += colName.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colTime = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colTime.FieldName = "Time";
			index++;
			colTime.VisibleIndex = index;
			colTime.Width = 50;
			colTime.Caption = "Time";
			colTime.Options |= DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
			gridBand.Columns.Add(colTime);
			gridBand.MinWidth += colTime.Width;

			GridBand gridBand2 = new GridBand();
			gridBand2.MinWidth = 0;
			gridBand2.Caption = "Genric";
			this.bandedGridView_DetectorPeak.Bands.Add(gridBand2);

			index=0;


			//------- Genric -----------//
			index++;
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colArea = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colArea.FieldName = "Area";
			index++;
			colArea.VisibleIndex = index;
			colArea.Width = 50;
			colArea.Caption = "Area";
			gridBand2.Columns.Add(colArea);
			gridBand2.MinWidth += colArea.Width;
			
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colAreaPercentage = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colAreaPercentage.FieldName = "PercentArea";
			index++;
			colAreaPercentage.VisibleIndex = index;
			colAreaPercentage.Width = 100;
			colAreaPercentage.Caption = "PercentArea";
			gridBand2.Columns.Add(colAreaPercentage);
			gridBand2.MinWidth += colAreaPercentage.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colHeight = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colHeight.FieldName = "Height";
			index++;
			colHeight.VisibleIndex = index;
			colHeight.Width = 100;
			colHeight.Caption = "Height";
			gridBand2.Columns.Add(colHeight);
			gridBand2.MinWidth += colHeight.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colHeightPercentage = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colHeightPercentage.FieldName = "PercentHeight";
			index++;
			colHeightPercentage.VisibleIndex = index;
			colHeightPercentage.Width = 100;
			colHeightPercentage.Caption = "PercentHeight";
			gridBand2.Columns.Add(colHeightPercentage);
			gridBand2.MinWidth += colHeightPercentage.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colDescriptions = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colDescriptions.FieldName = "Descriptions";
			index++;
			colDescriptions.VisibleIndex = index;
			colDescriptions.Width = 100;
			colDescriptions.Caption = "Descriptions";
			gridBand2.Columns.Add(colDescriptions);
			gridBand2.MinWidth += colDescriptions.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colBackColor = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colBackColor.FieldName = "Color";
			index++;
			colBackColor.VisibleIndex = index;
			colBackColor.Width = 100;
			colBackColor.Caption = "Color";
			gridBand2.Columns.Add(colBackColor);
			gridBand2.MinWidth += colBackColor.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colColored = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colColored.FieldName = "Colored";
			index++;
			colColored.VisibleIndex = index;
			colColored.Width = 150;
			colColored.Caption = "Colored";
			gridBand2.Columns.Add(colColored);
			gridBand2.MinWidth += colColored.Width;



			GridBand gridBand3 = new GridBand();
			gridBand3.MinWidth = 0;
			gridBand3.Caption = "Validation";
			this.bandedGridView_DetectorPeak.Bands.Add(gridBand3);

			index=0;

			//------- Validation -----------//
			index++;
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colHalfHeightWidth = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colHalfHeightWidth.FieldName = "HalfHeightWidth";
			index++;
			colHalfHeightWidth.VisibleIndex = index;
			colHalfHeightWidth.Width = 100;
			colHalfHeightWidth.Caption = "HalfHeightWidth";
			gridBand3.Columns.Add(colHalfHeightWidth);
			gridBand3.MinWidth += colHalfHeightWidth.Width;

			
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colTenthHeightWidth = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colTenthHeightWidth.FieldName = "TenthHeightWidth";
			index++;
			colTenthHeightWidth.VisibleIndex = index;
			colTenthHeightWidth.Width = 100;
			colTenthHeightWidth.Caption = "TenthHeightWidth";
			gridBand3.Columns.Add(colTenthHeightWidth);
			gridBand3.MinWidth += colTenthHeightWidth.Width;
			
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colTweentyHeightWidth = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colTweentyHeightWidth.FieldName = "TweentyHeightWidth";
			index++;
			colTweentyHeightWidth.VisibleIndex = index;
			colTweentyHeightWidth.Width = 150;
			colTweentyHeightWidth.Caption = "TweentyHeightWidth";
			gridBand3.Columns.Add(colTweentyHeightWidth);
			gridBand3.MinWidth += colTweentyHeightWidth.Width;
			
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colAsysmentry = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colAsysmentry.FieldName = "Asysmentry";
			index++;
			colAsysmentry.VisibleIndex = index;
			colAsysmentry.Width = 100;
			colAsysmentry.Caption = "Asysmentry";
			gridBand3.Columns.Add(colAsysmentry);
			gridBand3.MinWidth += colAsysmentry.Width;
			
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colPlateNumbers = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colPlateNumbers.FieldName = "PlateNumbers";
			index++;
			colPlateNumbers.VisibleIndex = index;
			colPlateNumbers.Width = 100;
			colPlateNumbers.Caption = "PlateNumbers";
			gridBand3.Columns.Add(colPlateNumbers);
			gridBand3.MinWidth += colPlateNumbers.Width;
			
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colResolution = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colResolution.FieldName = "Resolution";
			index++;
			colResolution.VisibleIndex = index;
			colResolution.Width = 100;
			colResolution.Caption = "Resolution";
			gridBand3.Columns.Add(colResolution);
			gridBand3.MinWidth += colResolution.Width;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colCapacityFactor = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colCapacityFactor.FieldName = "CapacityFactor";
			index++;
			colCapacityFactor.VisibleIndex = index;
			colCapacityFactor.Width = 100;
			colCapacityFactor.Caption = "CapacityFactor";
			gridBand3.Columns.Add(colCapacityFactor);
			gridBand3.MinWidth += colCapacityFactor.Width;
			
			DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colSignalToNoiseRatio = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			colSignalToNoiseRatio.FieldName = "SignalToNoiseRatio";
			index++;
			colSignalToNoiseRatio.VisibleIndex = index;
			colSignalToNoiseRatio.Width = 200;
			colSignalToNoiseRatio.Caption = "SignalToNoiseRatio";
			gridBand3.Columns.Add(colSignalToNoiseRatio);
			gridBand3.MinWidth += colSignalToNoiseRatio.Width;

			// Subscribed once per DO_Load call, so Load's loaded guard keeps each handler from
			// firing twice.
			this.bandedGridView_DetectorPeak.ValidatingEditor+=new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.On_ValidatingEditor_bandedGridView_DetectorPeak);
			this.bandedGridView_DetectorPeak.CustomRowCellEdit+=new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.On_CustomRowCellEdit_bandedGridView_DetectorPeak);
			this.bandedGridView_DetectorPeak.CustomDrawCell+=new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.On_CustomDrawCell_bandedGridView_DetectorPeak);
			this.bandedGridView_DetectorPeak.MouseDown+=new MouseEventHandler(this.On_MouseDown_bandedGridView_DetectorPeak);

			this.bandedGridView_DetectorPeak.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.bandedGridView_DetectorPeak_ShowingEditor);
			this.bandedGridView_DetectorPeak.ShownEditor += new EventHandler(this.bandedGridView_DetectorPeak_ShownEditor);
			this.bandedGridView_DetectorPeak.MouseUp += new MouseEventHandler(this.bandedGridView_DetectorPeak_MouseUp);

			this.bandedGridView_DetectorPeak.DragObjectDrop += new DevExpress.XtraGrid.Views.Base.DragObjectDropEventHandler(this.bandedGridView_DetectorPeak_DragObjectDrop);
			
			// Keeps the view's DetailHeight in step with the grid's height.
			this.gridControl_DetectorPeak.SizeChanged += new System.EventHandler(this.gridControl_DetectorPeak_SizeChanged);

			this.bandedGridView_DetectorPeak.EndUpdate();
			this.gridControl_DetectorPeak.ResumeLayout();

		}

		private void DetectorPeak_UserControl_MouseEnter(object sender, System.EventArgs e)
		{
			// Records the time of the latest user activity on the sample run; the same happens
			// when the mouse enters the grid.
			sampleRun.latestUserInterActiveDateTime = System.DateTime.Now;
		}

		private void gridControl_DetectorPeak_MouseEnter(object sender, System.EventArgs e)
		{
			sampleRun.latestUserInterActiveDateTime = System.DateTime.Now;
		}

		/// <summary>
		/// Only the Name and Colored columns get extra handling; edits in other columns pass with
		/// no check here. The row check skips negative handles, such as the new-item row, and any
		/// handle past the list end.
		/// </summary>
		private void On_ValidatingEditor_bandedGridView_DetectorPeak(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
		{	
			DevExpress.XtraGrid.Views.Grid.GridView gridView = (DevExpress.XtraGrid.Views.Grid.GridView) sender;

			if (gridView.FocusedRowHandle < 0 || gridView.FocusedRowHandle >= peakList.Count) return;

			Peak peak = peakList[gridView.FocusedRowHandle];

			if (gridView.FocusedColumn.FieldName == "Name")
			{
				string tmp = Convert.ToString(e.Value);
				// Renaming is rejected when another peak already has that name. A name left as it
				// is passes, whichever peak the lookup finds.
				Peak p = this.peakList.GetPeak(tmp);
				if (p!=null && tmp!=peak.Name)
				{
					// For example, with peaks A and B, renaming A to "B" finds B and is refused,
					// while leaving A's name as "A" is accepted.
					e.Valid = false;
					e.ErrorText = "peak name already exist";
				}
				else
				{
					// The name itself is not assigned here; the grid writes the accepted value to
					// the bound Peak after validation.
					peak.MemberModified = true;
					if (detectorCurve_UserControl!=null && !detectorCurve_UserControl.Disposing)
					{
						detectorCurve_UserControl.detectorCurve_DPB.UpdatePeak(peak);
					}
				}
			}
			else
				if (gridView.FocusedColumn.FieldName == "Colored")
			{
				// Colored is written straight to the peak's field instead of waiting for the grid
				// to post the value, and the curve is updated right away.
				peak.colored = Convert.ToBoolean(e.Value);
				peak.MemberModified = true;
				if (detectorCurve_UserControl!=null && !detectorCurve_UserControl.Disposing)
				{
					detectorCurve_UserControl.detectorCurve_DPB.UpdatePeak(peak);
				}
			}
		}

		private void On_CustomRowCellEdit_bandedGridView_DetectorPeak(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
		{
			// Gives the Color column no in-place editor. Together with ShowingEditor and
			// CustomDrawCell this makes the column a colour swatch that is changed only through
			// the dialog in the MouseDown handler.
			if (e.Column.FieldName=="Color") e.RepositoryItem = null;
		}


		private void On_CustomDrawCell_bandedGridView_DetectorPeak(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			// The row handle is used directly as a list index (see AllowSort in DO_Load).
			Peak peak = this.peakList[e.RowHandle];

			if (e.Column.FieldName == "Color")
			{
				using (SolidBrush brush = new SolidBrush(peak.Color)) e.Graphics.FillRectangle(brush, e.Bounds);
				// Handled stops the grid from drawing its default text over the swatch; the brush
				// is disposed when the using block ends.
				e.Handled = true;
			}
		}


		private void On_MouseDown_bandedGridView_DetectorPeak(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Turns the click point into a grid row and column; a click outside the data cells
			// does nothing.
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = this.bandedGridView_DetectorPeak.CalcHitInfo(new Point(e.X, e.Y));

			if (!hi.InRowCell) return;

			if (hi.Column.FieldName == "Color")
			{
				Peak peak = this.peakList[hi.RowHandle];
				ColorDialog colorDialog = new ColorDialog();
				// The dialog opens on the peak's current colour; if it is cancelled the peak is
				// left as it was.
				colorDialog.Color = peak.Color;
				if (colorDialog.ShowDialog(this) == DialogResult.OK)
				{
					// Writes the color field while the swatch and dialog read the Color property.
					peak.color = colorDialog.Color;
					peak.MemberModified = true;
					// Repaints the swatch cell and posts the current row so the change reaches the
					// grid at once.
					this.bandedGridView_DetectorPeak.InvalidateRowCell(hi.RowHandle, hi.Column);
					this.bandedGridView_DetectorPeak.UpdateCurrentRow();
					// The curve is reached through the sample run's form, not through
					// detectorCurve_UserControl, so sampleRun.sampleRunForm and its curve control
					// must be set.
					sampleRun.sampleRunForm.detectorCurve_UC.detectorCurve_DPB.UpdatePeak(this.peakList[hi.RowHandle]);
				}
			}
		}

		private void bandedGridView_DetectorPeak_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.bandedGridView_DetectorPeak.FocusedColumn.FieldName == "Color")
			{
				// Cancelling keeps a text editor from opening over the Color swatch.
				e.Cancel = true;
			}
		}

		private void bandedGridView_DetectorPeak_ShownEditor(object sender, System.EventArgs e)
		{
			// Detaching from the last editor first means at most one editor has editor_KeyDown
			// attached.
			if (editor != null)
			{
				editor.KeyDown -= this.keyEventHandler_KeyDown;
				editor = null;
			}
			if (this.bandedGridView_DetectorPeak.FocusedColumn.FieldName == "Area" || this.bandedGridView_DetectorPeak.FocusedColumn.FieldName == "Height")
			{
				// Only Area and Height editors get the Ctrl-key handler; for other columns editor
				// stays null.
				editor = this.bandedGridView_DetectorPeak.ActiveEditor;
				this.keyEventHandler_KeyDown = new KeyEventHandler(this.editor_KeyDown);
				editor.KeyDown += this.keyEventHandler_KeyDown;
			}
		}

		/// <summary>
		/// On any key pressed with Ctrl held in an Area or Height editor, clears the focused
		/// column's ReadOnly flag. The XOR runs only when the flag is set, so it can only clear it,
		/// never set it.
		/// </summary>
		private void editor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control)
			{
				if (this.bandedGridView_DetectorPeak.FocusedColumn.FieldName == "Area" || this.bandedGridView_DetectorPeak.FocusedColumn.FieldName == "Height")
				{
					if ((this.bandedGridView_DetectorPeak.FocusedColumn.Options & DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly) == DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly)
						this.bandedGridView_DetectorPeak.FocusedColumn.Options ^= DevExpress.XtraGrid.Columns.ColumnOptions.ReadOnly;
				}
			}
		}

		private void bandedGridView_DetectorPeak_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = this.bandedGridView_DetectorPeak.CalcHitInfo(new Point(e.X, e.Y));

			if (!hi.InColumn) return;
		}

		private void bandedGridView_DetectorPeak_DragObjectDrop(object sender, DevExpress.XtraGrid.Views.Base.DragObjectDropEventArgs e)
		{
		}

		private void gridControl_DetectorPeak_HandleDestroyed(object sender, System.EventArgs e)
		{
			
		}

		private void gridControl_DetectorPeak_SizeChanged(object sender, System.EventArgs e)
		{
			int barHeight = this.barDockControlTop.Size.Height;
			// Sets DetailHeight to the grid's client height minus one and a half bar heights,
			// truncated: with client height 320 and barHeight 24, 320 - 36 = 284; with barHeight
			// 25, 37.5 truncates to 37.
			this.bandedGridView_DetectorPeak.DetailHeight = this.gridControl_DetectorPeak.ClientSize.Height - (int) (barHeight*1.5);

		}

		/// <summary>
		/// Steps run in order: pick the file, choose the properties to export, write the file and
		/// open it. Cancelling the save dialog returns before the property choice.
		/// </summary>
		private void barButtonItem_TextFile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			SaveFileDialog fdlg = new SaveFileDialog();
			fdlg.DefaultExt = "txt";
			// The dialog starts in the ExportedRawDataFiles_TXT folder under the main form's
			// system directory.
			fdlg.InitialDirectory = sequenceForm.mainForm.systemDirectory+"\\"+"ExportedRawDataFiles_TXT";
			fdlg.Title = "Please keyin or select a text file(ASCII file) name to save the Data";

			if (fdlg.ShowDialog(this) != DialogResult.OK)
			{return;}
			fdlg.Dispose();

			// The same list object is given to the selection form and then to Export_peakList, so
			// the choices made in the form decide which properties are written.
			DisplayedPeakPropertyList displayedPeakPropertyList = new DisplayedPeakPropertyList(null);
			displayedPeakPropertyList.sampleRunForm = this.sampleRunForm;

			displayedPeakPropertyList.UpdateDefaultList(PeakList.enum_Usage.Generic_All);
			displayedPeakPropertyList.Select(PeakList.enum_Usage.Generic);

			GenericListForMultiSelectionForm genericListForMultiSelectionForm = new GenericListForMultiSelectionForm();
			genericListForMultiSelectionForm.sampleRunForm = this.sampleRunForm;
			genericListForMultiSelectionForm.usage = GenericListForMultiSelectionForm.enum_Usage.SelectedDisplayedPeakProperty;
			genericListForMultiSelectionForm.dataSource = displayedPeakPropertyList;

			if (genericListForMultiSelectionForm.dataSource != null && genericListForMultiSelectionForm.ShowDialog() ==DialogResult.OK)
			{
				// The file is written only when the selection form returns OK.
				detectorData.Export_peakList(fdlg.FileName, GenericIOs.enum_FileFormats.ASCII, displayedPeakPropertyList);
				// The exported file is opened with the shell's default handler for .txt; Mono cannot
				// shell-open a document, so there the desktop's opener gets it.
				if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", "\"" + fdlg.FileName + "\"");
				else Process.Start(fdlg.FileName);
			}
		}

		/// <summary>
		/// Uses the same property selection as the text export, but shows no file dialog and passes
		/// an empty file name to Export_peakList.
		/// </summary>
		private void barButtonItem_ExcelFile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			DisplayedPeakPropertyList displayedPeakPropertyList = new DisplayedPeakPropertyList(null);
			displayedPeakPropertyList.sampleRunForm = this.sampleRunForm;
			displayedPeakPropertyList.UpdateDefaultList(PeakList.enum_Usage.Generic_All);
			displayedPeakPropertyList.Select(PeakList.enum_Usage.Generic);

			GenericListForMultiSelectionForm genericListForMultiSelectionForm = new GenericListForMultiSelectionForm();
			genericListForMultiSelectionForm.sampleRunForm = this.sampleRunForm;
			genericListForMultiSelectionForm.usage = GenericListForMultiSelectionForm.enum_Usage.SelectedDisplayedPeakProperty;
			genericListForMultiSelectionForm.dataSource = displayedPeakPropertyList;

			if (genericListForMultiSelectionForm.dataSource != null && genericListForMultiSelectionForm.ShowDialog() == DialogResult.OK)
			{
				detectorData.Export_peakList("", GenericIOs.enum_FileFormats.Excel, displayedPeakPropertyList);
			}
		}

		private void gridControl_DetectorPeak_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

		}

		/// <summary>
		/// Looks up detectorData again from peakList's parent chain before opening the modal PRCS
		/// dialog on it.
		/// </summary>
		private void barButtonItem_PRCS_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			detectorData = (DetectorData) peakList.Get_ParentObject("DetectorData");
			PRCSForm prcsForm = new PRCSForm(detectorData);
			prcsForm.ShowDialog(this);
		}
	}
}
