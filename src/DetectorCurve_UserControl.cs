/*
 * Hosts a picture box that draws the curves of one DetectorData, keeps that box sized to the
 * control, and prints a one-page report for the detector. On the first Load it looks up the owning
 * SampleRun, SequenceForm and SampleRunForm through the detector data. It then creates the picture
 * box, links it to the time axis, resets the displayed ranges of every detector in the run and
 * marks their peak paths for refilling. UpdateContents and SetDisplayedDataRanges set the picture
 * box's re-layout flag and repaint it, and the delegate field lets other code reach the second
 * one. Printing draws a header, the curve and a peak table, then lays the curve out again for the
 * on-screen box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProTitration
{
	public class DetectorCurve_UserControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Stays null until Load runs; Dispose, UpdateContents and printing all read it through
		/// this field.
		/// </summary>
		public SampleRun sampleRun = null;
		public SequenceForm sequenceForm = null;
		public SampleRunForm sampleRunForm = null;
		/// <summary>
		/// Not assigned in this control; the SizeChanged handler below resizes the picture box only
		/// once outside code has set it, and detectorCurve_dP_SizeChanged dereferences it without a
		/// check.
		/// </summary>
		public DevExpress.XtraBars.Docking.DockPanel dockPanel = null;
		public DetectorData detectorData = null;
		/// <summary>
		/// Created in Load, so it is null before the first Load and the SizeChanged handler tests
		/// it.
		/// </summary>
		public DetectorCurvePictureBox detectorCurve_DPB = null;

		/// <summary>
		/// Set once the first Load completes so a later Load event does not add a second picture
		/// box.
		/// </summary>
		public bool loaded = false;

		/// <summary>
		/// Bound to SetDisplayedDataRanges in Load; before that it is null.
		/// </summary>
		public DetectorCurve_UserControl.UpdateDisplayedDataRanges_Delegate updateDisplayedDataRanges_Delegate = null;
	
		/// <summary>
		/// Its PrintPage event is wired in InitializeComponent to printDocument1_PrintPage, which
		/// draws the whole report.
		/// </summary>
		private System.Drawing.Printing.PrintDocument printDocument1;
		private System.ComponentModel.Container components = null;

		public DetectorCurve_UserControl(DetectorData detectorData)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Stored before Load because Load finds every parent object through this instance.
			this.detectorData = detectorData;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(sampleRun != null)
				{
					// The zoom and scroll controls belong to the run's detector list, so they are
					// released only if Load found a run.
					sampleRun.detectorDataList.DisposeZommingAndScrollingControls();
				}
				if(components != null)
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
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // DetectorCurve_UserControl
            // 
            this.Name = "DetectorCurve_UserControl";
            this.Size = new System.Drawing.Size(560, 416);
            this.Load += new System.EventHandler(this.DetectorCurve_UserControl_Load);
            this.SizeChanged += new System.EventHandler(this.DetectorCurve_UserControl_SizeChanged);

		}
		#endregion

		/// <summary>
		/// Makes this control fill the dock panel's client area, which in turn raises this
		/// control's SizeChanged and resizes the picture box.
		/// </summary>
		public void detectorCurve_dP_SizeChanged(object sender, System.EventArgs e)
		{
			this.Size = new Size(dockPanel.ClientSize.Width, dockPanel.ClientSize.Height);
		}

		public void DetectorCurve_UserControl_Load(object sender, System.EventArgs e)
		{
			// Returns early so the picture box and the range reset are not created or repeated a
			// second time.
			if(loaded == true)return;
            // Parents are looked up by type name as a string and cast; a missing parent would make
            // the following uses of sampleRun fail.
            sampleRun = (SampleRun)detectorData.Get_ParentObject("SampleRun");
            sequenceForm = (SequenceForm)detectorData.Get_ParentObject("SequenceForm");
			this.sampleRunForm = sampleRun.sampleRunForm;

			// The picture box gets a back-reference to this control in the next line.
			this.detectorCurve_DPB = new DetectorCurvePictureBox(detectorData);
			this.detectorCurve_DPB.detectorCurve_UC = this;
			this.Controls.Add(this.detectorCurve_DPB);

			// Gives the time axis of this detector's displayed curves access to the box it is
			// drawn in.
			detectorData.displayedCurveList.displayedTimeAxis.detectorCurvePictureBox = detectorCurve_DPB;

			this.updateDisplayedDataRanges_Delegate = new DetectorCurve_UserControl.UpdateDisplayedDataRanges_Delegate(this.SetDisplayedDataRanges);

			// Resets displayed ranges for every detector in the run, not only the one this control
			// shows.
			sampleRun.detectorDataList.InitialDisplayedRanges();

			for(int i = 0; i < sampleRun.detectorDataList.Count; i ++)
			{
				// This local hides the field of the same name inside the loop only.
				DetectorData detectorData = sampleRun.detectorDataList[ i ];

                detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
			}

			// Set before the last sizing step, so the picture box starts at the full client size,
			// while SizeChanged later leaves 24 pixels free.
			loaded = true;

			detectorCurve_DPB.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height);
		} // End of DetectorCurve_UserControl_Load

		/// <summary>
		/// Needs Load to have run, since sampleRun and detectorCurve_DPB are used without checks;
		/// it repeats Load's range reset and then forces a new layout and repaint.
		/// </summary>
		public void UpdateContents()
		{
			sampleRun.detectorDataList.InitialDisplayedRanges();

			for(int i = 0; i < sampleRun.detectorDataList.Count; i ++)
			{
				DetectorData detectorData = sampleRun.detectorDataList[ i ];
				detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
			}
			// Layout is redone on the next paint only when this flag is set, so it must come
			// before Refresh.
			this.detectorCurve_DPB.haveToReArrangeLayOut.Set();
			this.detectorCurve_DPB.Refresh();
		}

		private void DetectorCurve_UserControl_SizeChanged(object sender, System.EventArgs e)
		{
			if(this.dockPanel != null
				&& this.detectorCurve_DPB != null)
			{
				// Leaves a 24-pixel strip below the picture box; a 560 x 416 control gives a 560 x
				// 392 box.
				int verticalGridHeight = 24;
				this.detectorCurve_DPB.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height - verticalGridHeight);
			}
		}

		public delegate void UpdateDisplayedDataRanges_Delegate();

		/// <summary>
		/// Unlike UpdateContents it does not reset displayed ranges, so the current view ranges are
		/// kept and only layout and paint are redone.
		/// </summary>
		public void SetDisplayedDataRanges()
		{
			this.detectorCurve_DPB.haveToReArrangeLayOut.Set();
			this.detectorCurve_DPB.Refresh();
		} // End of SetDisplayedDataRanges

		public void SimplePrint_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
            // Limits the print range to the single page the PrintPage handler draws.
            printDocument1.PrinterSettings.MinimumPage = 1;
            printDocument1.PrinterSettings.MaximumPage = 1;
            printDocument1.PrinterSettings.FromPage = printDocument1.PrinterSettings.MinimumPage;
            printDocument1.PrinterSettings.ToPage = printDocument1.PrinterSettings.MaximumPage;
			PrintDialog printDialog = new PrintDialog();
            printDialog.AllowPrintToFile = false;
            // The dialog shares the document's PrinterSettings object, so the printer chosen in it
            // is used by Print.
            printDialog.PrinterSettings = this.printDocument1.PrinterSettings;
			// Any result other than Cancel starts printing.
			if(printDialog.ShowDialog() != DialogResult.Cancel)
			{
				this.printDocument1.Print();
			}
			printDialog.Dispose();
			Sequence sequence = (Sequence)this.detectorData.Get_ParentObject("Sequence");
			Sample sample = (Sample)this.detectorData.Get_ParentObject("Sample");

			SampleRun sampleRun = (SampleRun)this.detectorData.Get_ParentObject("SampleRun");
		} // End of SimplePrint_ItemClick

		/// <summary>
		/// Page layout from top: two header rows, the curve, then a bordered peak table that fills
		/// the rest of the margin area.
		/// </summary>
		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			Font font;
			SolidBrush fontBrush = new SolidBrush(Color.Black);
			Rectangle boundingRectangle;
			Rectangle secondBoundingRectangle;
			String dataString;

			PeakList peakList = detectorData.peakList;

			// Curve height shrinks as peaks grow to leave table room: more than 40 peaks gives a
			// quarter, 31 to 40 a third, otherwise half; with a 1000-pixel margin height and 35
			// peaks it is 333.
			int heightToShowCurve = e.MarginBounds.Height / 2;

			if(peakList.Count > 40)
			{
				heightToShowCurve = e.MarginBounds.Height / 4;
			}
			else if(peakList.Count > 30)
			{
				heightToShowCurve = e.MarginBounds.Height / 3;
			}
			else
			{
				heightToShowCurve = e.MarginBounds.Height / 2;
			}

			// Each header row is one fortieth of the margin height, 25 pixels for a 1000-pixel
			// margin.
			boundingRectangle = new Rectangle(e.MarginBounds.Left, e.MarginBounds.Top, e.MarginBounds.Width, e.MarginBounds.Height / 40);
			dataString = sampleRun.SampleName + " (" + sampleRun.SampleRumINF + " ) ";
			// GetFont picks a font for this string and rectangle; every text cell below does the
			// same.
			font = GraphicRelateds.GetFont(e.Graphics, boundingRectangle, dataString);
			e.Graphics.DrawString(dataString, font, fontBrush, boundingRectangle);

			secondBoundingRectangle = new Rectangle(e.MarginBounds.Left, boundingRectangle.Bottom, e.MarginBounds.Width, boundingRectangle.Height);
			dataString = " Run Date Time: " + sampleRun.runDateTime;
			font = GraphicRelateds.GetFont(e.Graphics, secondBoundingRectangle, dataString);
			e.Graphics.DrawString(dataString, font, fontBrush, secondBoundingRectangle);

			// Curve sits 3 pixels below the second header row.
			Rectangle curveRectangle = new Rectangle(e.MarginBounds.Left, secondBoundingRectangle.Bottom + 3, e.MarginBounds.Width, heightToShowCurve);

			// Peak paths are marked for refilling so they are rebuilt for the print rectangle
			// before painting.
			detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
			GraphicRelateds.ReArrangeLayOut_DisplayedCurveList(null, null, null, curveRectangle, this.detectorData);
			GraphicRelateds.PaintObjects_DisplayedCurveList(null, null, e.Graphics, curveRectangle, detectorData, curveRectangle, true);

			// Lays the curve out again for the picture box's client rectangle so the layout kept
			// in the detector data matches the screen, not the page.
			detectorData.displayedCurveList.SetAll_haveToFillGraphPathOfPeaks();
			Rectangle detectorCurveSizeInPictureBox = this.detectorCurve_DPB.ClientRectangle;
			GraphicRelateds.ReArrangeLayOut_DisplayedCurveList(null, null, null, detectorCurveSizeInPictureBox, this.detectorData);

			// Table height is whatever remains from 3 pixels below the curve to the bottom margin.
			Rectangle peakInformationRectangle = new Rectangle(e.MarginBounds.Left, curveRectangle.Bottom + 3, e.MarginBounds.Width, e.MarginBounds.Bottom - (curveRectangle.Bottom + 3));

			Pen rectangleBorderPen = new Pen(Color.Black, 1);
			e.Graphics.DrawRectangle(rectangleBorderPen, peakInformationRectangle);

			// One header row plus one row per peak share the table height; 600 pixels and 20 peaks
			// give 600 / 21 = 28, which the next check caps at the header row height, e.g. 25.
			// With no peaks the header row alone gets the full height before the cap.
			int peakInformationLinesHeight = (int)(peakInformationRectangle.Height / (float)(peakList.Count + 1));
			
			if(peakInformationLinesHeight > boundingRectangle.Height)
			{
				peakInformationLinesHeight = boundingRectangle.Height;
			}

			// Column widths are in 25ths of the table width: 1 for the number, 3 each for the five
			// value columns, 9 for the name, totalling 25, with 1-pixel gaps between columns.
			Rectangle peakInformationTableRectangle_Peak = new Rectangle(e.MarginBounds.Left, peakInformationRectangle.Top, peakInformationRectangle.Width / 25, peakInformationLinesHeight);
			// Each column's right edge is drawn as a line over the full table height.
			e.Graphics.DrawLine(rectangleBorderPen, peakInformationTableRectangle_Peak.Right, peakInformationRectangle.Top, peakInformationTableRectangle_Peak.Right, peakInformationRectangle.Bottom);
			dataString = "#";
			e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInformationTableRectangle_Peak, dataString), fontBrush, peakInformationTableRectangle_Peak);

			Rectangle peakInformationTableRectangle_RT = new Rectangle(peakInformationTableRectangle_Peak.Right + 1, peakInformationRectangle.Top, peakInformationRectangle.Width * 3 / 25, peakInformationLinesHeight);
			e.Graphics.DrawLine(rectangleBorderPen, peakInformationTableRectangle_RT.Right, peakInformationRectangle.Top, peakInformationTableRectangle_RT.Right, peakInformationRectangle.Bottom);
			dataString = "R.T.";
			e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInformationTableRectangle_RT, dataString), fontBrush, peakInformationTableRectangle_RT);

			Rectangle peakInformationTableRectangle_Area = new Rectangle(peakInformationTableRectangle_RT.Right + 1, peakInformationRectangle.Top, peakInformationRectangle.Width * 3 / 25, peakInformationLinesHeight);
			e.Graphics.DrawLine(rectangleBorderPen, peakInformationTableRectangle_Area.Right, peakInformationRectangle.Top, peakInformationTableRectangle_Area.Right, peakInformationRectangle.Bottom);
			dataString = "Area";
			e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInformationTableRectangle_Area, dataString), fontBrush, peakInformationTableRectangle_Area);

			Rectangle peakInformationTableRectangle_PercArea = new Rectangle(peakInformationTableRectangle_Area.Right + 1, peakInformationRectangle.Top, peakInformationRectangle.Width * 3 / 25, peakInformationLinesHeight);
			e.Graphics.DrawLine(rectangleBorderPen, peakInformationTableRectangle_PercArea.Right, peakInformationRectangle.Top, peakInformationTableRectangle_PercArea.Right, peakInformationRectangle.Bottom);
			dataString = "Percent Area";
			e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInformationTableRectangle_PercArea, dataString), fontBrush, peakInformationTableRectangle_PercArea);

			Rectangle peakInformationTableRectangle_Height = new Rectangle(peakInformationTableRectangle_PercArea.Right + 1, peakInformationRectangle.Top, peakInformationRectangle.Width * 3 / 25, peakInformationLinesHeight);
			e.Graphics.DrawLine(rectangleBorderPen, peakInformationTableRectangle_Height.Right, peakInformationRectangle.Top, peakInformationTableRectangle_Height.Right, peakInformationRectangle.Bottom);
			dataString = "Height";
			e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInformationTableRectangle_Height, dataString), fontBrush, peakInformationTableRectangle_Height);

			Rectangle peakInformationTableRectangle_PercHeight = new Rectangle(peakInformationTableRectangle_Height.Right + 1, peakInformationRectangle.Top, peakInformationRectangle.Width * 3 / 25, peakInformationLinesHeight);
			e.Graphics.DrawLine(rectangleBorderPen, peakInformationTableRectangle_PercHeight.Right, peakInformationRectangle.Top, peakInformationTableRectangle_PercHeight.Right, peakInformationRectangle.Bottom);
			dataString = "Percent Height";
			e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInformationTableRectangle_PercHeight, dataString), fontBrush, peakInformationTableRectangle_PercHeight);

			// The last column has no separator line; the table border closes it.
			Rectangle peakInformationTableRectangle_Name = new Rectangle(peakInformationTableRectangle_PercHeight.Right + 1, peakInformationRectangle.Top, peakInformationRectangle.Width * 9 / 25, peakInformationLinesHeight);
			dataString = "Peak Name";
			e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInformationTableRectangle_Name, dataString), fontBrush, peakInformationTableRectangle_Name);
			// Data rows start just under the header row.
			int actualY = peakInformationTableRectangle_Peak.Bottom + 1;
			for(int i = 0; i < peakList.Count; i ++)
			{
				// A rule is drawn above each data row, separating it from the one before.
				e.Graphics.DrawLine(rectangleBorderPen, peakInformationRectangle.Left, actualY, peakInformationRectangle.Right, actualY);

				Rectangle peakInfoRectangle_PeakTemp = new Rectangle(peakInformationTableRectangle_Peak.Left, 
					actualY, peakInformationTableRectangle_Peak.Width, peakInformationLinesHeight);
				// Shows the peak's 1-based position in its list.
				dataString = peakList[i].IndexInList_1_Based.ToString();
				e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInfoRectangle_PeakTemp, dataString), fontBrush, peakInfoRectangle_PeakTemp);

				Rectangle peakInfoRectangle_RTTemp = new Rectangle(peakInformationTableRectangle_RT.Left, 
					actualY, peakInformationTableRectangle_RT.Width, peakInformationLinesHeight);
				// Retention time is rounded to 2 decimals; area, height and both percentages use
				// 3.
				dataString = Math.Round(peakList[i].Time, 2).ToString();
				e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInfoRectangle_RTTemp, dataString), fontBrush, peakInfoRectangle_RTTemp);

				Rectangle peakInfoRectangle_AreaTemp = new Rectangle(peakInformationTableRectangle_Area.Left, 
					actualY, peakInformationTableRectangle_Area.Width, peakInformationLinesHeight);
				dataString = Math.Round(peakList[i].Area, 3).ToString();
				e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInfoRectangle_AreaTemp, dataString), fontBrush, peakInfoRectangle_AreaTemp);

				Rectangle peakInfoRectangle_PercAreaTemp = new Rectangle(peakInformationTableRectangle_PercArea.Left, 
					actualY, peakInformationTableRectangle_PercArea.Width, peakInformationLinesHeight);
				dataString = Math.Round(peakList[i].PercentArea, 3).ToString();
				e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInfoRectangle_PercAreaTemp, dataString), fontBrush, peakInfoRectangle_PercAreaTemp);

				Rectangle peakInfoRectangle_HeightTemp = new Rectangle(peakInformationTableRectangle_Height.Left, 
					actualY, peakInformationTableRectangle_Height.Width, peakInformationLinesHeight);
				dataString = Math.Round(peakList[i].Height, 3).ToString();
				e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInfoRectangle_HeightTemp, dataString), fontBrush, peakInfoRectangle_HeightTemp);

				Rectangle peakInfoRectangle_PercHeightTemp = new Rectangle(peakInformationTableRectangle_PercHeight.Left, 
					actualY, peakInformationTableRectangle_PercHeight.Width, peakInformationLinesHeight);
				dataString = Math.Round(peakList[i].PercentHeight, 3).ToString();
				e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInfoRectangle_PercHeightTemp, dataString), fontBrush, peakInfoRectangle_PercHeightTemp);

				Rectangle peakInfoRectangle_NameTemp = new Rectangle(peakInformationTableRectangle_Name.Left, 
					actualY, peakInformationTableRectangle_Name.Width, peakInformationLinesHeight);
				dataString = peakList[i].Name.ToString();
				e.Graphics.DrawString(dataString, GraphicRelateds.GetFont(e.Graphics, peakInfoRectangle_NameTemp, dataString), fontBrush, peakInfoRectangle_NameTemp);

				actualY = actualY + peakInformationLinesHeight;

				// The closing rule goes under the last row only, so with no peaks the table has no
				// row lines.
				if(i == (peakList.Count - 1))
				{
					e.Graphics.DrawLine(rectangleBorderPen, peakInformationRectangle.Left, actualY, peakInformationRectangle.Right, actualY);
				}
			} // End of for
			// The pen and brush made at the start of this handler are released once the page is
			// drawn.
			rectangleBorderPen.Dispose();
			fontBrush.Dispose();
		}
	}
}
