/*
 * Draws one detector's curves and turns mouse input into peak highlighting, new-peak placement,
 * dragging baseline ends, rectangle zoom and wheel scaling. The mouseStatus field drives the mouse
 * handlers: MouseDown picks a mode, MouseMove either drags baseline ends or grows a rubber-band
 * rectangle, and MouseUp commits the change and returns to Pointer. Painting and the strip redraws
 * in Update_DPB share the detectorDataList.tobeExclusivelyUsed mutex. The haveToReArrangeLayOut
 * event marks that layout must be rebuilt on the next paint. The inMouseProcessing event makes
 * Update_DPB do nothing while a left-button gesture or a wheel step is in progress.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;

namespace ProTitration {
    public class DetectorCurvePictureBox : System.Windows.Forms.PictureBox {
        /// <summary>
        /// The constructor fills these references from the detector's parent chain.
        /// detectorCurve_UC is not set there, yet Paint reads its loaded flag without a null check,
        /// so it has to be assigned before the control first paints.
        /// </summary>
        public SequenceForm sequenceForm = null;
        public SampleRunForm sampleRunForm = null;
        public DetectorCurve_UserControl detectorCurve_UC = null;
        public SampleRun sampleRun = null;
        public DetectorDataList detectorDataList = null;
        public DetectorData detectorData = null;

        //***key variables for forceing to redraw
        public SelectedObjectList selectedObjectList = new SelectedObjectList(null);
        /// <summary>
        /// Starts signaled so the first Paint builds the layout. Paint resets it after rebuilding
        /// the layout. SizeChanged, the wheel, double-click, a finished zoom rectangle and a
        /// (-1,-1) call to Update_DPB set it again.
        /// </summary>
        public ManualResetEvent haveToReArrangeLayOut = new ManualResetEvent(true);

        /// <summary>
        /// Flipped after every Display_PositionTips call, so consecutive mouse moves pass
        /// alternating values as that call's last argument.
        /// </summary>
        public bool displayedCurveList_or_displayedTimeAxis = true;
        public DateTime latestTime_Display_PositionTips = DateTime.Now;
        /// <summary>
        /// Starts unsignaled. It is set on a left-button down in Pointer mode and for the length of
        /// a wheel step, and reset at the end of MouseUp and of the wheel handler. While it is set,
        /// Update_DPB returns at once.
        /// </summary>
        public ManualResetEvent inMouseProcessing = new ManualResetEvent(false);

        /**********************************************
          Cursor variables
        **********************************************/ 
        public Cursor cursor_Default = null;
        /// <summary>
        /// Backing fields for the lazily loaded cursor properties below. Each stays null until its
        /// property is first read.
        /// </summary>
        public Cursor cursor_Move = null;
        public Point point_PreviousMoveCursor = new Point();

        /// <summary>
        /// Left-button down position. It anchors the rubber-band rectangle and the first segment of
        /// the mouse trail recorded during a baseline drag.
        /// </summary>
        public Point mouseDownPoint = new Point();
        public Cursor cursor_Current = null;
        public Cursor cursor_NewPeak = null;
        public Cursor cursor_TRCKWE = null;
        public Cursor cursor_TRCKNS = null;
        public Cursor cursor_TRCKNWSE = null;
        public Cursor cursor_TRCKNESW = null;

        /// <summary>
        /// This class assigns Pointer, AfterLButtomDown, SelectRect and MoveBaseLine itself.
        /// NewPeak and MoveCursor are only tested here: the code leaves them for Pointer and never
        /// enters them.
        /// </summary>
        public enum enum_MouseStatus {Pointer, AfterLButtomDown, SelectRect, MoveCursor , MoveBaseLine , NewPeak , AddRemark , AddImage };
        /// <summary>
        /// Serves two modes. In SelectRect it holds the current outline rectangle. In MoveBaseLine
        /// it collects the mouse trail as line segments, and its bounds decide which strip gets
        /// invalidated.
        /// </summary>
        public GraphicsPath selectRectGraphicsPath = new GraphicsPath();
        /// <summary>
        /// Created when a baseline drag starts and passed by ref to DisplayedCurve.MoveBaseLine on
        /// every move, which fills them. MouseUp reads them to recalculate peaks, then sets them
        /// back to null.
        /// </summary>
        private PeakList peakList_CalcBasicPeakData_MoveBaseLine = null;
        private PeakList peakList_Remove_MoveBaseLine = null;
        /// <summary>
        /// SelectedObject.usage is a string, so hit results are matched by comparing against these
        /// names through ToString().
        /// </summary>
        public enum enum_SelectedObject_Usage {Peak, Peak_graphicsPath_BaselineRight , Peak_graphicsPath_BaselineLeft , PeakData , Remark};
        public enum_MouseStatus mouseStatus = enum_MouseStatus.Pointer;

        /// <summary>
        /// Bound to Update_DPB in the constructor, so the strip redraw can be passed around and
        /// called as a delegate.
        /// </summary>
        public delegate void Update_DPB_Delegate(Int32 beginvalue, Int32 endvalue);
        public Update_DPB_Delegate update_DPB_Delegate = null;
        /// <summary>
        /// Remembers the begin index of the first strip update that was skipped because the mutex
        /// wait timed out. Later skips do not overwrite it. The next update that gets through
        /// widens its strip back to it: a skipped (100,120) followed by (120,140) redraws from
        /// index 100 to 140.
        /// </summary>
        public bool have_beginvalue_Latest = false;
        public Int32 beginvalue_Latest = -1;

        /// <summary>
        /// sampleRun must resolve to a non-null value, because its sampleRunForm is read right
        /// away. All mouse handlers depend on that form's loaded event.
        /// </summary>
        public DetectorCurvePictureBox(DetectorData detectorData) {
            this.detectorDataList = (DetectorDataList)detectorData.Get_ParentObject("DetectorDataList");
            this.sampleRun = (SampleRun)detectorData.Get_ParentObject("SampleRun");
            this.sequenceForm = (SequenceForm)detectorData.Get_ParentObject("SequenceForm");
            this.sampleRunForm = sampleRun.sampleRunForm;

            /**********************************************
              Event handler registration
            **********************************************/ 
            this.SizeChanged += new EventHandler(DetectorCurvePictureBox_SizeChanged);
            this.Paint += new PaintEventHandler(DetectorCurvePictureBox_Paint);
            this.MouseEnter += new EventHandler(DetectorCurvePictureBox_MouseEnter);
            this.MouseLeave += new EventHandler(DetectorCurvePictureBox_MouseLeave);
            this.MouseDown += new MouseEventHandler(DetectorCurvePictureBox_MouseDown);
		    this.MouseMove += new MouseEventHandler(DetectorCurvePictureBox_MouseMove);
		    this.MouseUp += new MouseEventHandler(DetectorCurvePictureBox_MouseUp);
            this.MouseWheel += new MouseEventHandler(DetectorCurvePictureBox_MouseWheel);
            this.DoubleClick += new EventHandler(DetectorCurvePictureBox_DoubleClick);

            this.detectorData = detectorData;

            this.update_DPB_Delegate = new Update_DPB_Delegate(this.Update_DPB);
        }

        /// <summary>
        /// Setting the property also sets the global Cursor.Current, so the on-screen pointer
        /// changes at once and not only the stored field.
        /// </summary>
        public Cursor Cursor_Current { 
            get { return cursor_Current; } 
            set { cursor_Current = value; Cursor.Current = this.cursor_Current; } 
        }

        /// <summary>
        /// Loads the cursor file from the Icons folder under mainForm.systemDirectory on first
        /// access and keeps it. Later reads return the same instance. The properties below follow
        /// the same pattern with their own files.
        /// </summary>
        public Cursor Cursor_Move { 
            get {
                if(cursor_Move == null) {
                    cursor_Move = new Cursor(sequenceForm.mainForm.systemDirectory + @"\Icons\lmove.cur");
                }
                return cursor_Move; 
            } 
        }
        public Cursor Cursor_NewPeak {
            get {
                if (cursor_NewPeak == null) {
                    cursor_NewPeak = new Cursor(sequenceForm.mainForm.systemDirectory + @"\Icons\NewPeak.cur");
                }
                return cursor_NewPeak;
            }
        }
        public Cursor Cursor_TRCKWE {
            get {
                if (cursor_TRCKWE == null) {
                    cursor_TRCKWE = new Cursor(sequenceForm.mainForm.systemDirectory + @"\Icons\TRCKWE.cur");
                }
                return cursor_TRCKWE;
            }
        }
        public Cursor Cursor_TRCKNS {
            get {
                if (cursor_TRCKNS == null) {
                    cursor_TRCKNS = new Cursor(sequenceForm.mainForm.systemDirectory + @"\Icons\TRCKNS.cur");
                }
                return cursor_TRCKNS;
            }
        }
        public Cursor Cursor_TRCKNWSE {
            get {
                if (cursor_TRCKNWSE == null) {
                    cursor_TRCKNWSE = new Cursor(sequenceForm.mainForm.systemDirectory + @"\Icons\TRCKNWSE.cur");
                }
                return cursor_TRCKNWSE;
            }
        }
        public Cursor Cursor_TRCKNESW {
            get {
                if (cursor_TRCKNESW == null) {
                    cursor_TRCKNESW = new Cursor(sequenceForm.mainForm.systemDirectory + @"\Icons\TRCKNESW.cur");
                }
                return cursor_TRCKNESW;
            }
        }

        /// <summary>
        /// Layout depends on ClientRectangle, so a resize flags a rebuild, and Refresh repaints
        /// right away so the new layout is drawn.
        /// </summary>
        private void DetectorCurvePictureBox_SizeChanged(object sender, EventArgs e) { 
            this.haveToReArrangeLayOut.Set();
            this.Refresh();
        }
        /// <summary>
        /// Holds tobeExclusivelyUsed for the whole paint, so drawing never overlaps other holders
        /// of the same mutex, including Update_DPB.
        /// </summary>
        private void DetectorCurvePictureBox_Paint(object sender, PaintEventArgs e) {
            this.detectorDataList.tobeExclusivelyUsed.WaitOne();
            // Until the user control reports loaded, the mutex is released and nothing is drawn.
            if (!detectorCurve_UC.loaded) {
                this.detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
                return;
            }

            // WaitOne(0, true) only tests the event without blocking. When it is set, peak paths
            // are marked for refill, the layout is rebuilt for the full client area, and the flag
            // is cleared so later paints skip this work.
            if (this.haveToReArrangeLayOut.WaitOne(0, true)) {
                this.detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
                GraphicRelateds.ReArrangeLayOut_DisplayedCurveList(null , this, null, this.ClientRectangle, this.detectorData);
                this.haveToReArrangeLayOut.Reset();
            }

            // Paints only objects within e.ClipRectangle, which keeps the narrow invalidations
            // from Update_DPB and the baseline drag cheap.
            GraphicRelateds.PaintObjects_DisplayedCurveList(null , this, e.Graphics, e.ClipRectangle, this.detectorData, Screen.PrimaryScreen.Bounds, false);
            
            this.detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
        }
        private void DetectorCurvePictureBox_MouseEnter(object sender, EventArgs e) {
            // Taking focus on entry lets this control receive the MouseWheel events handled below.
            this.Focus();
        }
        private void DetectorCurvePictureBox_MouseLeave(object sender, EventArgs e) {
            // Hides the position tips, drops MoveCursor or NewPeak mode with the default cursor
            // restored, and hands focus back to the run form.
            GraphicRelateds.Invisible_PositionTips(this.detectorData);
            
            if (mouseStatus == enum_MouseStatus.MoveCursor || mouseStatus == enum_MouseStatus.NewPeak) {
                this.Cursor_Current = this.cursor_Default;
                this.mouseStatus = enum_MouseStatus.Pointer;
            }
            sampleRunForm.Focus();
        }

        /// <summary>
        /// Every mouse handler first tests, without blocking, whether the run form has finished
        /// loading, and ignores input until it has.
        /// </summary>
        private void DetectorCurvePictureBox_MouseDown(object sender, MouseEventArgs e) {
            if (!sampleRunForm.loaded.WaitOne(0, true)) {
                return;
            }

            /**********************************************
              New Peak
            **********************************************/ 
            this.selectedObjectList = new SelectedObjectList(null);
            // In new-peak mode one click tries to add a peak at the point and then returns to
            // Pointer. Because the Pointer block below runs in the same call, that click is also
            // hit-tested for selection.
            if (this.mouseStatus == enum_MouseStatus.NewPeak) {
                Graphics g = this.CreateGraphics();
                // On success the selection list receives the result and the control is refreshed.
                // When nothing is added, Refresh still runs to clear the new-peak feedback.
                if (GraphicRelateds.CheckToAddNewPeakToPointedDetectorData(g, this.ClientRectangle, this.detectorData, new Point(e.X, e.Y), this.selectedObjectList)) {
                    for (Int32 d = 0; d < this.sampleRun.detectorDataList.Count; d++) {
                        DetectorData detectorData_Temp = this.sampleRun.detectorDataList[d];
                        this.detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
                        if (this.detectorCurve_UC != null && !this.detectorCurve_UC.Disposing) {
                            this.Refresh();
                        }
                    }
                }
                else {
                    this.Refresh();
                }
                this.Cursor_Current = this.cursor_Default;
                this.mouseStatus = enum_MouseStatus.Pointer;
            }

            /**********************************************
              Peak Selection
            **********************************************/ 
            if (this.mouseStatus == enum_MouseStatus.Pointer) {
                /**********************************************
                  MouseDown when BaseLineMove Mode
                **********************************************/ 
                if (e.Button == MouseButtons.Left) {
                    Graphics g = this.CreateGraphics();
                    // Left-button hit test. The true argument selects the left-button variant. The
                    // outcome decides between starting a baseline drag and a plain click or
                    // rubber-band gesture.
                    this.selectedObjectList = GraphicRelateds.CheckToSelectPointedObjects(g, this.ClientRectangle, detectorData, new Point(e.X, e.Y), true);
                    if (this.selectedObjectList.Count > 0) {
                        // When the first hit is a peak itself, the selection is dropped and the
                        // handler returns before recording the down point or setting
                        // inMouseProcessing. No drag or rectangle follows from such a click.
                        if (this.selectedObjectList[0].usage == enum_SelectedObject_Usage.Peak.ToString()) {
                            this.selectedObjectList.Clear();
                            this.Update();
                            this.mouseStatus = enum_MouseStatus.Pointer;
                            return;
                        }
                        else if (this.selectedObjectList.Count == 1) {
                            // A single baseline end handle starts a drag only when its peak is
                            // Filtered. Otherwise the selection is cleared, and the click still
                            // goes on to record the down point below.
                            if (this.selectedObjectList[0].usage == enum_SelectedObject_Usage.Peak_graphicsPath_BaselineLeft.ToString() 
                             || this.selectedObjectList[0].usage == enum_SelectedObject_Usage.Peak_graphicsPath_BaselineRight.ToString()) {
                                Peak peak = (Peak)this.selectedObjectList[0].selectedObject;
                                if (peak.function == Peak.enum_SupportedFunctions.Filtered) {
                                    this.mouseStatus = enum_MouseStatus.MoveBaseLine;
                                    this.peakList_CalcBasicPeakData_MoveBaseLine = new PeakList(this.detectorData , PeakList.enum_Usage.Generic);
                                    this.peakList_Remove_MoveBaseLine = new PeakList(this.detectorData , PeakList.enum_Usage.Generic);
                                }
                                else {
                                    this.selectedObjectList.Clear();
                                }
                            }
                        }
                        else if (this.selectedObjectList.Count == 2) {
                            // Two hits start a drag only when both are baseline handles on the
                            // same detector data and at least one of their peaks is Filtered. Any
                            // other pair clears the selection.
                            if ((this.selectedObjectList[0].usage == enum_SelectedObject_Usage.Peak_graphicsPath_BaselineLeft.ToString() 
                              || this.selectedObjectList[0].usage == enum_SelectedObject_Usage.Peak_graphicsPath_BaselineRight.ToString())
                             && (this.selectedObjectList[1].usage == enum_SelectedObject_Usage.Peak_graphicsPath_BaselineLeft.ToString() 
                              || this.selectedObjectList[1].usage == enum_SelectedObject_Usage.Peak_graphicsPath_BaselineRight.ToString())) {
                                DetectorData firstDetectorData = (DetectorData)this.selectedObjectList[0].detectorData;
                                DetectorData secondDetectorData = (DetectorData)this.selectedObjectList[1].detectorData;
                                if (firstDetectorData == secondDetectorData) {
                                    Peak firstPeak = (Peak)this.selectedObjectList[0].selectedObject;
                                    Peak secondPeak = (Peak)this.selectedObjectList[1].selectedObject;
                                    if (firstPeak.function == Peak.enum_SupportedFunctions.Filtered || secondPeak.function == Peak.enum_SupportedFunctions.Filtered) {
                                        this.mouseStatus = enum_MouseStatus.MoveBaseLine;
                                        this.peakList_CalcBasicPeakData_MoveBaseLine = new PeakList(this.detectorData , PeakList.enum_Usage.Generic);
                                        this.peakList_Remove_MoveBaseLine = new PeakList(this.detectorData , PeakList.enum_Usage.Generic);
                                    }
                                    else {
                                        this.selectedObjectList.Clear();
                                    }
                                }
                                else {
                                    this.selectedObjectList.Clear();
                                }
                            }
                        }
                        else {
                            // Three or more hits are not dragged. The selection is cleared.
                            this.selectedObjectList.Clear();
                        }
                    }

                    // Marks a left-button gesture as active so Update_DPB stops invalidating
                    // strips. The empty path and the stored down point give MouseMove a fresh
                    // start.
                    this.inMouseProcessing.Set();
                    this.selectRectGraphicsPath.Reset();
                    this.mouseDownPoint.X = e.X;
                    this.mouseDownPoint.Y = e.Y;
                }
                
                /**********************************************
                  RButtomDown on a peak
                **********************************************/ 
                else if (e.Button == MouseButtons.Right) {
                    // Right-click runs the hit test with false, discards the result and returns.
                    // The status stays Pointer.
                    Graphics g = this.CreateGraphics();
                    this.selectedObjectList = GraphicRelateds.CheckToSelectPointedObjects(g, this.ClientRectangle, detectorData, new Point(e.X, e.Y), false);
                    if (this.selectedObjectList.Count > 0 && selectedObjectList[0].usage == enum_SelectedObject_Usage.Peak.ToString()) {
                        Peak peak = (Peak)this.selectedObjectList[0].selectedObject;
                    }
                    this.selectedObjectList.Clear();
                    this.mouseStatus = enum_MouseStatus.Pointer;
                    return;
                }

                /**********************************************
                  Yello Mark to apeear at DetectorCurve_UserControl
                **********************************************/ 
                if (this.mouseStatus == enum_MouseStatus.Pointer) {
                    this.mouseStatus = enum_MouseStatus.AfterLButtomDown;
                }
            }
        }

        private void DetectorCurvePictureBox_MouseMove(object sender, MouseEventArgs e) {
            if (!this.sampleRunForm.loaded.WaitOne(0, true)) {
                return;
            }

            //**********************************************
            //  Get Graphics
            //**********************************************
            Graphics graphics = this.CreateGraphics();

            //**********************************************
            //  when Cursor Mode ---> cahging mouseCursor
            //**********************************************
            if (this.mouseStatus == enum_MouseStatus.NewPeak) {
                this.Cursor_Current = this.Cursor_NewPeak;
            }

            //**********************************************
            //  MouseMove when moveBaseLine Mode
            //**********************************************
            if (mouseStatus == enum_MouseStatus.MoveBaseLine) {
                // Each selected handle is moved to the pointer. A positive return is treated as
                // the number of entries that left the list, so i steps back by that many and the
                // next entry is not skipped.
                for (Int32 i = 0; i < selectedObjectList.Count; i++) {
                    SelectedObject selectedObject = selectedObjectList[i];
                    DisplayedCurve displayedCurve = (DisplayedCurve)selectedObject.displayedCurve;
                    Int32 rcount = displayedCurve.MoveBaseLine(graphics, this.ClientRectangle, selectedObject, new Point(e.X, e.Y), detectorData, Screen.PrimaryScreen.Bounds, ref peakList_Remove_MoveBaseLine, ref peakList_CalcBasicPeakData_MoveBaseLine);
                    if (rcount > 0) {
                        i -= rcount;
                    }
                }

                // The path gains one segment per move: first from the down point, then from its
                // last point. Its bounds therefore cover every position since the button went
                // down.
                if (this.selectRectGraphicsPath.PointCount == 0) {
                    this.selectRectGraphicsPath.AddLine(this.mouseDownPoint.X , this.mouseDownPoint.Y , e.X , e.Y);
                }
                else {
                    PointF pointF = this.selectRectGraphicsPath.GetLastPoint();
                    this.selectRectGraphicsPath.AddLine((Int32)pointF.X , (Int32)pointF.Y , e.X , e.Y);
                }

                RectangleF adjustedRect = this.selectRectGraphicsPath.GetBounds();
                // Invalidates a full-height strip around the trail, widened by two baseline-edge
                // radii on each side. With bounds left 100, width 30 and radius 5, the strip spans
                // x 90 to 140.
                base.Invalidate(new Rectangle((Int32)adjustedRect.Left - Peak.graphicsPath_BaselineEdgesRadious * 2 , 0 , (Int32)adjustedRect.Width + Peak.graphicsPath_BaselineEdgesRadious * 4, this.ClientRectangle.Height));
                // Paints the invalidated strip now instead of waiting for the message queue, so
                // the dragged baseline follows the pointer.
                base.Update();
            }

            //**********************************************
            //  MouseMove when LButtonDown
            //**********************************************
            else if (e.Button == MouseButtons.Left) {
                this.selectedObjectList = new SelectedObjectList(null);
                // A drag counts only once the normalized rectangle is wider or taller than 2
                // pixels. From a down point of (10,10), moving to (12,14) gives width 2 and height
                // 4, which starts rectangle selection.
                Rectangle rect = GraphicRelateds.GetNormalizedRectangle(this.mouseDownPoint.X , this.mouseDownPoint.Y , e.X , e.Y);
                if (rect.Width > 2 || rect.Height > 2) {
                    if (this.mouseStatus == enum_MouseStatus.AfterLButtomDown) {
                        this.mouseStatus = enum_MouseStatus.SelectRect;
                    }
                    if (this.mouseStatus == enum_MouseStatus.SelectRect) {
                        // The previous outline is passed to Win32_DrawGraphicsPath again before
                        // the path is rebuilt, and then the new outline is drawn. MouseUp repeats
                        // the first step, so each outline is drawn a second time before the next
                        // one appears.
                        SampleRunForm.Win32_DrawGraphicsPath (graphics ,  this.selectRectGraphicsPath , true , "Yellow" , "PS_SOLID" , 1);
                        this.selectRectGraphicsPath.Reset();
                        rect = SampleRunForm.GetNormalizedRectangle(this.mouseDownPoint.X , this.mouseDownPoint.Y , e.X , e.Y);
                        this.selectRectGraphicsPath.AddRectangle(rect);
                        SampleRunForm.Win32_DrawGraphicsPath (graphics ,  this.selectRectGraphicsPath , true , "Yellow" , "PS_SOLID" , 1);
                    }
                }
            }

            //**********************************************
            //  Display positionTips on DetectorCurve_UserControls
            //**********************************************
            if (this.detectorDataList.startToRun == null) {
                TimeSpan timespan = DateTime.Now - this.latestTime_Display_PositionTips;
                GraphicRelateds.Display_PositionTips(this.detectorData , new Point(e.X , e.Y) , true , this.displayedCurveList_or_displayedTimeAxis);
                this.displayedCurveList_or_displayedTimeAxis = !this.displayedCurveList_or_displayedTimeAxis;
                this.latestTime_Display_PositionTips = DateTime.Now;

                //**********************************************
                //  Display Yellow Peak
                //**********************************************
                if (mouseStatus == enum_MouseStatus.Pointer) {
                    // In Pointer mode the hover test rebuilds the selection from scratch. Update
                    // runs only when the test reports that it redrew something.
                    this.selectedObjectList.Clear();
                    Boolean refreshed = GraphicRelateds.CheckToDisplayPeak_DrawPath(graphics , this.ClientRectangle , this.detectorData , new Point(e.X , e.Y) , this.selectedObjectList);
                    if (refreshed) {
                        base.Update();
                    }
                }
            }
            graphics.Dispose();
        }


        ///////////////////////////////////////////////////////
        // DetectorCurvePictureBox_MouseUp
        ///////////////////////////////////////////////////////
		private void DetectorCurvePictureBox_MouseUp(object sender , MouseEventArgs e) {
            if (!this.sampleRunForm.loaded.WaitOne(0, true)) {
                return;
            }

            // In the MoveBaseLine branch the selection is replaced with an empty list before the
            // drag is committed.
            this.selectedObjectList = new SelectedObjectList(null);
            //**********************************************
            //  MouseUp of BaseLineMove Mode
            //**********************************************
            if (mouseStatus == enum_MouseStatus.MoveBaseLine) {
                // Peaks that were removed during the drag are taken out of the recalculation list,
                // so they are not recalculated. Stepping i back after RemoveAt keeps the entry
                // that shifted into slot i from being skipped.
                for (Int32 i = 0; i < this.peakList_CalcBasicPeakData_MoveBaseLine.Count; i++) {
                    if (this.peakList_Remove_MoveBaseLine.Contains(this.peakList_CalcBasicPeakData_MoveBaseLine[i])) {
                        this.peakList_CalcBasicPeakData_MoveBaseLine.RemoveAt(i);
                        i--;
                    }
                }

                /**********************************************
                  Recalculate percent data of detectorDatas holding removed peaks
                **********************************************/ 
                SampleRun sampleRun = (SampleRun)this.detectorData.Get_ParentObject("SampleRun");
                DetectorDataList detectorDataList_Removed = null;
                // Collects each detector data that lost peaks, once only, and then recalculates
                // percent area and height for each of them.
                for (Int32 i = 0; i < this.peakList_Remove_MoveBaseLine.Count; i++) {
                    Peak peak = this.peakList_Remove_MoveBaseLine[i];
                    DetectorData detectorData_Temp = (DetectorData)peak.Get_ParentObject("DetectorData");
                    if (detectorDataList_Removed == null) {
                        detectorDataList_Removed = new DetectorDataList(sampleRun);
                    }
                    if (!detectorDataList_Removed.Contains(detectorData_Temp)) {
                        detectorDataList_Removed.Add(detectorData_Temp);
                    }
                }
                if (detectorDataList_Removed != null) {
                    for (Int32 i = 0; i < detectorDataList_Removed.Count; i++) {
                        detectorDataList_Removed[i].peakList.CalcPercentAreaAndPercentHeightOfFilteredPeaks();
                    }
                }
                // Cleared so the second pass builds its own set of detector data from the changed
                // peaks.
                detectorDataList_Removed = null;

                /**********************************************
                  Recalculate BasicPeakData of peaks of Changed Baselines
                **********************************************/ 
                PRCS.enum_BaseLineType baseLinetype = PRCS.enum_BaseLineType.Baseline;
                // Recomputes each surviving changed peak against its own detector's point list.
                // The percent pass for each detector runs only after all of these, so it uses the
                // updated values.
                for (Int32 i = 0; i < this.peakList_CalcBasicPeakData_MoveBaseLine.Count; i++) {
                    Peak peak = this.peakList_CalcBasicPeakData_MoveBaseLine[i];
                    DetectorData detectorData_Temp = (DetectorData)peak.Get_ParentObject("DetectorData");
                    peak.CalcBasicPeakData(detectorData_Temp.detectorPointList , false , baseLinetype);
                    if (detectorDataList_Removed == null) {
                        detectorDataList_Removed = new DetectorDataList(sampleRun);
                    }
                    if (!detectorDataList_Removed.Contains(detectorData_Temp)) {
                        detectorDataList_Removed.Add(detectorData_Temp);
                    }
                }
                if (detectorDataList_Removed != null) {
                    for (Int32 i = 0; i < detectorDataList_Removed.Count; i++) {
                        detectorDataList_Removed[i].peakList.CalcPercentAreaAndPercentHeightOfFilteredPeaks();
                    }
                }

                /*******************
                 * Redraw following detectorData.curveChart
                 * * detectorData
                 * * detectorDatas belonging to same SampleRun
                 *******************/
                for (Int32 i = 0; i < sampleRun.detectorDataList.Count; i++) {
                    DetectorData detectorData_Temp = sampleRun.detectorDataList[i];
                    this.detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
                    if (this.detectorCurve_UC != null && !this.detectorCurve_UC.Disposing) {
                        this.Refresh();
                    }
                    if (detectorData_Temp != this.detectorData) {
                        detectorData_Temp.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
                        if (detectorData_Temp.detectorCurve_UserControl != null && !detectorData_Temp.detectorCurve_UserControl.Disposing) {
                            detectorData_Temp.detectorCurve_UserControl.detectorCurve_DPB.Refresh();
                        }
                    }
                }

                // Ends the drag: the working lists are dropped and the status returns to Pointer,
                // so later moves no longer move baselines.
                this.selectedObjectList.Clear();
                this.peakList_CalcBasicPeakData_MoveBaseLine = null;
                this.peakList_Remove_MoveBaseLine = null;
                this.mouseStatus = enum_MouseStatus.Pointer;
            }

            else if (this.mouseStatus == enum_MouseStatus.AfterLButtomDown) {
                // A left click without a drag simply returns to Pointer.
                this.mouseStatus = enum_MouseStatus.Pointer;
            }
            else if (this.mouseStatus == enum_MouseStatus.SelectRect) {
                Graphics graphics = this.CreateGraphics();
                // Draws the last outline once more and clears the path. Only a rectangle larger
                // than 10 pixels in both directions zooms, so a rectangle 8 wide and 50 tall is
                // ignored.
                SampleRunForm.Win32_DrawGraphicsPath (graphics ,  this.selectRectGraphicsPath , true , "Yellow" , "PS_SOLID" , 1);
                this.selectRectGraphicsPath.Reset();
                Rectangle rect = SampleRunForm.GetNormalizedRectangle(this.mouseDownPoint.X , this.mouseDownPoint.Y , e.X , e.Y);
                if (rect.Width > 10 && rect.Height > 10) {
                    // Narrows the displayed ranges to the rectangle, then flags a layout rebuild
                    // so the refresh draws the new ranges.
                    GraphicRelateds.UpdateDisplayedDataRanges(this , rect);
                    this.haveToReArrangeLayOut.Set();
                    this.Refresh();
                }
                this.mouseStatus = enum_MouseStatus.Pointer;
            }
            // Every MouseUp that passes the load check clears this flag, which lets Update_DPB
            // resume strip redraws.
            this.inMouseProcessing.Reset();
		}

        private void DetectorCurvePictureBox_MouseWheel(object sender, MouseEventArgs e) {
            if (!this.sampleRunForm.loaded.WaitOne(0, true)) {
                return;
            }

            // Strip updates are held off for the whole step. A positive delta calls the vertical
            // expand with 0.5, and a zero or negative delta calls it with 2.0.
            this.inMouseProcessing.Set();
            if (e.Delta > 0) {
                //**********************************************
                //  wheelForward
                //**********************************************
                GraphicRelateds.ExpandDisplayedDataRanges_Vertically(this, 0.5f);
            }
            else {
                //**********************************************
                //  wheelBackward
                //**********************************************
                GraphicRelateds.ExpandDisplayedDataRanges_Vertically(this, 2.0f);
            }
            // Peak paths and layout depend on the changed ranges, so both are rebuilt in the
            // synchronous Refresh before updates are allowed again.
            this.detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
            this.haveToReArrangeLayOut.Set();
            this.Refresh();
            this.inMouseProcessing.Reset();
        }

        private void DetectorCurvePictureBox_DoubleClick(object sender, EventArgs e) {
            // Restores the initial displayed ranges of every detector in the list. The layout flag
            // makes the refresh rebuild with them.
            this.haveToReArrangeLayOut.Set();
            this.detectorData.detectorDataList.InitialDisplayedRanges();
            this.Refresh();
        }

        /// <summary>
        /// Redraws only the vertical strip between point indices beginvalue and endvalue, using the
        /// first detector's time axis. It returns without drawing during mouse gestures, after a
        /// stop request, when the run form is not loaded, or when there are no points yet.
        /// </summary>
        public void Update_DPB(Int32 beginvalue , Int32 endvalue) {
            if (this.inMouseProcessing.WaitOne(0, true)) {
                return ; 
            }
            DetectorDataList detectorDataList = (DetectorDataList)this.detectorData.Get_ParentObject("DetectorDataList");
            SampleRun sampleRun = (SampleRun)this.detectorData.Get_ParentObject("SampleRun");
            // When isNotAskedToStop is not signaled, a stop has been requested and nothing is
            // redrawn.
            if (!detectorDataList.isNotAskedToStop.WaitOne(0, true)) {
                return; 
            }

            // A pending layout rebuild calls for a full refresh, which covers any remembered begin
            // index, so that index is discarded.
            if (this.haveToReArrangeLayOut.WaitOne(0, true)) {
                this.have_beginvalue_Latest = false;
                this.beginvalue_Latest = -1;
                this.Refresh();
            }
            else {
                // A (-1,-1) call asks for a full relayout and repaint instead of a strip.
                if (beginvalue == -1 && endvalue == -1) {
                    this.beginvalue_Latest = -1;
                    this.have_beginvalue_Latest = false;
                    this.haveToReArrangeLayOut.Set();
                    this.Refresh();
                    return;
                }

                // Waits up to one second for the shared mutex. On timeout no strip is drawn, but
                // the first skipped begin index is kept so a later call can redraw from it.
                if (!detectorDataList.tobeExclusivelyUsed.WaitOne(1000, true)) {
                    if (!this.have_beginvalue_Latest) {
                        this.have_beginvalue_Latest = true;
                        this.beginvalue_Latest = beginvalue;
                    }
                    return;
                }
                if (!sampleRun.loaded_sampleRunForm.WaitOne(0 , true)) {
                    detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
                    return;
                }
                // Returns when the first detector has no points, since no index can be mapped to a
                // position yet.
                if (detectorDataList[0].detectorPointList.Count == 0) {
                    detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
                    return;
                }

                float x_Beg = 0;
                float x_End = 0;
                float translateX = 0;
                try {
                    translateX = detectorDataList[0].displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX;
                    // x_Beg and x_End are pixel positions of the begin and end times, both shifted by the
                    // axis translation. Example: if begin maps to 40, end to 55 and OffsetX is 10,
                    // the strip runs from 50 to 65 and is 15 wide.
                    x_Beg = translateX + detectorDataList[0].displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorDataList[0].detectorPointList[beginvalue].time);
                    x_End = translateX + detectorDataList[0].displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorDataList[0].detectorPointList[endvalue].time);
                }
                catch (Exception exc) {
                    MessageBox.Show(exc.Message);
                    MessageBox.Show("detectorDataList[0].displayedCurveList == null---" + (detectorDataList[0].displayedCurveList == null).ToString());
                    MessageBox.Show("detectorDataList[0].displayedCurveList.displayedTimeAxis == null---" + (detectorDataList[0].displayedCurveList.displayedTimeAxis == null).ToString());
                    MessageBox.Show("detectorDataList[0].displayedCurveList.displayedTimeAxis.translateMatrix == null---" + (detectorDataList[0].displayedCurveList.displayedTimeAxis.translateMatrix == null).ToString());
                }
                // Both ends are truncated to whole pixels before the width is taken, and the strip
                // always spans the full control height.
                Rectangle rect = new Rectangle((Int32)x_Beg, 0, (Int32)x_End - (Int32)x_Beg, this.Height);

                // Replaces the begin edge with the remembered index, so one invalidation covers
                // the skipped range and the current one.
                if (this.have_beginvalue_Latest) {
                    beginvalue = this.beginvalue_Latest;
                    x_Beg = translateX + detectorDataList[0].displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorDataList[0].detectorPointList[beginvalue].time);
                    rect = new Rectangle((Int32)x_Beg, 0, (Int32)x_End - (Int32)x_Beg, this.Height);
                }
                this.have_beginvalue_Latest = false;
                this.beginvalue_Latest = -1;

                // Paint takes the same mutex, so the synchronous paint from base.Update happens
                // after this method has released it.
                this.Invalidate(rect);
                detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
                base.Update();
            }
        }

        /// <summary>
        /// Rebuilds the drawing of one peak on a temporary Graphics. base.Update then pushes any
        /// pending invalidation of this control to the screen. The loop repeats that call for each
        /// detector that has a live user control.
        /// </summary>
        public void UpdatePeak(Peak peak) {
            DetectorDataList detectorDataList = (DetectorDataList)this.detectorData.Get_ParentObject("DetectorDataList");
            Graphics graphics = this.CreateGraphics();
            GraphicRelateds.CheckToUpdatePeak(graphics , this.ClientRectangle , this.detectorData , peak, Screen.PrimaryScreen.Bounds);
            
            /**********************************************
              Redraw for detectorDatas belonging to same SampleRun
            **********************************************/ 
            for (Int32 i = 0; i < detectorDataList.Count; i++) {
                DetectorData detectorData_Temp = detectorDataList[i];
                if (detectorData_Temp.detectorCurve_UserControl != null && !detectorData_Temp.detectorCurve_UserControl.Disposing) {
                    base.Update();
                }
            }
        }
    }
}
