/*
 * Hosts one DevExpress dock panel per detector. Each panel holds a DetectorPeak_UserControl built
 * from that detector's peak list. On first load, or on UpdateContents, it walks detectorDataList,
 * adds a top-docked panel for each entry, hands the caller's form and data to the new control, and
 * stacks every panel after the first as a tab of the first. The panel group, or the single panel,
 * is kept in curDP and resized to this control whenever the control's size changes. Switching the
 * active tab copies the panel's Index to the owning form. Callers must set detectorDataList and
 * sampleRunForm before the Load event fires.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Win;


using DevExpress.XtraBars;


namespace ProTitration
{
    //====================
    // PeakList_UserControl
    //====================
    public class PeakList_UserControl : System.Windows.Forms.UserControl
	{
        //==========
        // 重要設定
        //==========
        DevExpress.XtraBars.Docking.DockManager dM;


        /// <summary>
        /// Dereferenced during Load and on tab switches, so it must be assigned before either
        /// happens.
        /// </summary>
        public SampleRunForm                    sampleRunForm                           = null;                                                     // 呼叫此元件的父母 Form

        //====================================================================
        // 偵檢器波峰的 DockPanel
        //====================================================================
        public DevExpress.XtraBars.Docking.DockPanel dockPanel                          = null;

        //===========
        // 偵檢器資料
        //===========
        public DetectorData                     detectorData                         = null;

        //================
        // 偵檢器資料清單
        //================
        public DetectorDataList                 detectorDataList                     = null;

        //=======
        // 工具列
        //=======
        public DevExpress.XtraBars.BarDockControl barDockControlTop                     = new DevExpress.XtraBars.BarDockControl();         // DevExpress.XtraBars.BarDockControl
   

        /// <summary>
        /// Either the tab container that groups all detector panels, or the lone panel when there
        /// is only one detector. SizeChanged resizes this object.
        /// </summary>
        private DevExpress.XtraBars.Docking.DockPanel curDP                             = null;         // 現下的 DockPanel

        private System.ComponentModel.Container  components                             = null;         // Required designer variable.


        //=================
        // 偵檢器波峰列表元件
        //=================
        public System.Collections.ArrayList    detectorPeak_UserControlList      = new System.Collections.ArrayList();

        /// <summary>
        /// Set after the first successful build, so later Load events do nothing. UpdateContents
        /// neither checks nor sets it.
        /// </summary>
        public Boolean                            loaded                               = false;

		public PeakList_UserControl()
		{
            InitializeComponent();
        }

        #region Component Designer generated code
        //==============================
        // 釋放此物件所佔記憶體空間的函數
        //==============================
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose( disposing );
        }

        //==================
        // 初始元件的相關設定
        //==================
        private void InitializeComponent()
        {
            this.dM = new DevExpress.XtraBars.Docking.DockManager();
            ((System.ComponentModel.ISupportInitialize)(this.dM)).BeginInit();
            this.dM.Form = this;
            this.dM.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "System.Windows.Forms.StatusBar"});
            this.dM.ActivePanelChanged += new DevExpress.XtraBars.Docking.ActivePanelChangedEventHandler(this.dM_ActivePanelChanged);
            // 
            // PeakList_UserControl
            // 
            this.Name = "PeakList_UserControl";
            this.Size = new System.Drawing.Size(312, 288);
            this.Load += new System.EventHandler(this.PeakList_UserControl_Load);
            this.SizeChanged += new System.EventHandler(this.PeakList_UserControl_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dM)).EndInit();

        }
        #endregion

        public void peakList_dP_SizeChanged(Object sender, EventArgs e)
        {
            // Makes this control match the host dock panel's client area. The dockPanel field must
            // be assigned before this handler runs.
            this.Size                                       = new System.Drawing.Size(dockPanel.ClientSize.Width, dockPanel.ClientSize.Height);
        }

        #region PeakList_UserControl_Load
        //=========================
        // PeakList_UserControl_Load
        //=========================
        public void PeakList_UserControl_Load(object sender, EventArgs e)
        {
            // Keeps a repeated Load from adding a second set of panels.
            if (this.loaded)
                return;

            this.dM.Form                                    = this;
            this.dM.BeginInit();

            // 初始化設定
            DevExpress.XtraBars.Docking.DockPanel firstDP = null;
            DevExpress.XtraBars.Docking.DockPanel dP = null;
            // Requires detectorDataList to be non-null and to hold at least one entry, because
            // firstDP is used after the loop. Panel titles count from 1, so the entry at index 0
            // gets the suffix 1.
            for (int i=0; i<this.detectorDataList.Count; i++)
            {
                dP                                          = new DevExpress.XtraBars.Docking.DockPanel();
                DetectorPeak_UserControl dpUC               = new DetectorPeak_UserControl(this.detectorDataList[i].peakList);
                // The panel actually used is the one returned by AddPanel. The object created on
                // the line above is replaced.
                dP                                          = this.dM.AddPanel(DevExpress.XtraBars.Docking.DockingStyle.Top);
                dP.Text                                     = " 偵檢器 " + (i + 1);
                dP.TabText                                  = " 偵檢器 " + (i + 1);
                SettingDockPanel(dP);
                {
                    dpUC.sampleRunForm                      = this.sampleRunForm;
                    dpUC.detectorDataList                   = this.detectorDataList;
                    dpUC.detectorData                       = this.detectorDataList[i];
                    // Reads the curve control from sampleRunForm, so that form must already be
                    // built at this point.
                    dpUC.detectorCurve_UserControl          = this.sampleRunForm.detectorCurve_UC;
                    dpUC.dockPanel                          = dP;
                    // Each detector control follows its own panel's size through this
                    // subscription.
                    dP.SizeChanged                          += new System.EventHandler(dpUC.dockPanel_SizeChanged);
                }
                dP.Controls.Add(dpUC);

                // Kept in the same order as detectorDataList, so entry i belongs to detector i.
                this.detectorPeak_UserControlList.Add(dpUC);

                // 其餘偵檢器波峰合併為第一個面板的分頁
                if (firstDP == null)
                    firstDP                                 = dP;
                else
                    dP                 .DockAsTab(firstDP, i);
            }

            // After a DockAsTab, the first panel's parent is the tab container, and that container
            // is the object to size. With a single detector no container exists, so the panel
            // itself is used.
            if (firstDP.ParentPanel != null)
            {
                this.curDP                                  = firstDP.ParentPanel;
                SettingDockPanel(curDP);
            }
            else
            {
                this.curDP                                  = firstDP;
                SettingDockPanel(curDP);
            }

            dM.EndInit();


            this.loaded = true;
        }
        #endregion PeakList_UserControl_Load


        #region Update peak list
        //===================
        // 刷新內容
        //===================
        public void UpdateContents()
        {
            // Rebuilds everything from the current detectorDataList. Existing panels and the
            // control list are discarded first. Unlike Load, the new controls'
            // detectorCurve_UserControl is not assigned here.
            this.dM.BeginInit();

            this.dM.Clear();
            this.detectorPeak_UserControlList.Clear();
            // 初始化設定
            DevExpress.XtraBars.Docking.DockPanel firstDP = null;
            DevExpress.XtraBars.Docking.DockPanel dP = null;
            for (int i=0; i<this.detectorDataList.Count; i++)
            {
                dP                                          = new DevExpress.XtraBars.Docking.DockPanel();
                DetectorPeak_UserControl dpUC               = new DetectorPeak_UserControl(this.detectorDataList[i].peakList);
                dP                                          = this.dM.AddPanel(DevExpress.XtraBars.Docking.DockingStyle.Top);
                dP.Text                                     = " 偵檢器 " + (i + 1);
                dP.TabText                                  = " 偵檢器 " + (i + 1);
                SettingDockPanel(dP);
                {
                    dpUC.sampleRunForm                      = this.sampleRunForm;
                    dpUC.detectorDataList                   = this.detectorDataList;
                    dpUC.detectorData                       = this.detectorDataList[i];
                    dpUC.dockPanel                          = dP;
                    dP.SizeChanged                          += new System.EventHandler(dpUC.dockPanel_SizeChanged);
                }
                dP.Controls.Add(dpUC);

                this.detectorPeak_UserControlList.Add(dpUC);

                // 其餘偵檢器波峰合併為第一個面板的分頁
                if (firstDP == null)
                    firstDP                                 = dP;
                else
                    dP                 .DockAsTab(firstDP, i);
            }

            // Has the same empty-list precondition as Load, since firstDP is used after the loop.
            if (firstDP.ParentPanel != null)
            {
                this.curDP                                  = firstDP.ParentPanel;
                SettingDockPanel(curDP);
            }
            else
            {
                this.curDP                                  = firstDP;
                SettingDockPanel(curDP);
            }

            dM.EndInit();
        }
        #endregion Update peak list


        private void PeakList_UserControl_SizeChanged(object sender, EventArgs e)
        {
            // Before the first build curDP is still null, so resizing then changes nothing.
            if (this.curDP != null)
                SettingDockPanel(this.curDP);
        }

        #region SettingDockPanel
        //=======================
        // 設定 DockPanel 的相關屬性
        //=======================
        void SettingDockPanel(DevExpress.XtraBars.Docking.DockPanel dockPanel)
        {
            // Fills the control's client width. The height loses barDockControlTop's height, so a
            // 312 x 288 control with a toolbar of height h gives a 312 x (288 - h) panel.
            dockPanel.Size                                  = new System.Drawing.Size(this.ClientSize.Width,            this.ClientSize.Height - barDockControlTop.Height);
            dockPanel.Location                              = new System.Drawing.Point(0, 0);
            // Hides auto-hide and close, and forbids floating and bottom docking, so users cannot
            // detach or lose a detector panel.
            dockPanel.Options.ShowAutoHideButton            = false;
            dockPanel.Options.AllowFloating                 = false;
            dockPanel.Options.ShowCloseButton               = false;
            dockPanel.Options.ShowAutoHideButton            = false;
            dockPanel.Options.AllowDockBottom               = false;
            dockPanel.Options.AllowDockFill                 = true;
        }
        #endregion SettingDockPanel

        //===============================
        // 當換頁之後，發生的相關執行動作
        //===============================
        private void dM_ActivePanelChanged(object sender, DevExpress.XtraBars.Docking.ActivePanelChangedEventArgs e)
        {
            // ActivePanelChanged can report no active panel. That case is ignored so the form's
            // current index stays as it was.
            if(e.Panel == null)
                return;

            // Copies the activated panel's Index to the form, so the form's indexDetectorData
            // follows the selected tab.
            this.sampleRunForm.indexDetectorData          = e.Panel.Index;
        }
	}
}
