using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ProTitration
{
	/// <summary>
	/// Lays out and paints a DisplayedCurveList and hands the mouse jobs of the curve box on to each
	/// DisplayedCurve and to the DisplayedTimeAxis. Coordinates: the list's translateMatrix moves to
	/// the plot, each curve's to its axis strip (same Top and Height as the plot), the time axis's to
	/// its strip under the plot (same Left and Width as the plot).
	/// </summary>
	public static class GraphicRelateds
	{
		#region Layout
		/// <summary>
		/// With a picture box, the curves and the time axis are linked to it and their scroll bars,
		/// zoom buttons and tip boxes are created once, then placed. Without one (print, thumbnail)
		/// only the geometry is set and existing links are kept. A list whose time axis is linked to
		/// a box keeps the bands for those controls, so both calls give the same geometry.
		/// </summary>
		public static void ReArrangeLayOut_DisplayedCurveList(DisplayedCurveList displayedCurveList, DetectorCurvePictureBox detectorCurvePictureBox, PictureBox pictureBox_ToDisplay, Rectangle providedRectangle, DetectorData detectorData)
		{
			DisplayedCurveList curves = displayedCurveList;
			if (curves == null)
			{
				curves = detectorData.displayedCurveList;
			}
			DisplayedTimeAxis timeAxis = curves.displayedTimeAxis;
			int band = 0;
			if (detectorCurvePictureBox != null || timeAxis.detectorCurvePictureBox != null)
			{
				band = SystemInformation.VerticalScrollBarWidth;
			}
			int axisWidth = Math.Min(50, providedRectangle.Width / (curves.DisplayedAxisesCount + 4));
			int timeAxisHeight = 0;
			int timeAxisBand = 0;
			if (curves.TimeAxisDisplayed)
			{
				timeAxisHeight = Math.Min(50, providedRectangle.Height / 5);
				timeAxisBand = band;
			}
			int top = providedRectangle.Top;
			int plotHeight = providedRectangle.Height - timeAxisHeight - timeAxisBand;
			int left = providedRectangle.Left;
			int right = providedRectangle.Right;

			// Axis strips go outward from the plot, each with its control band on the outer side.
			for (int i = 0; i < curves.Count; i++)
			{
				DisplayedCurve curve = curves[i];
				if (!(curve.CurveDisplayed && curve.AxisDisplayed))
					continue;
				if (curve.AxisLocatedLeft)
				{
					curve.locatedRectangle = new Rectangle(left + band, top, axisWidth, plotHeight);
					left += band + axisWidth;
				}
				else
				{
					right -= band + axisWidth;
					curve.locatedRectangle = new Rectangle(right, top, axisWidth, plotHeight);
				}
			}
			curves.locatedRectangle = new Rectangle(left, top, right - left, plotHeight);
			curves.translateMatrix = new Matrix(1, 0, 0, 1, left, top);
			timeAxis.locatedRectangle = new Rectangle(left, top + plotHeight, right - left, timeAxisHeight);
			timeAxis.translateMatrix = new Matrix(1, 0, 0, 1, left, top + plotHeight);

			for (int i = 0; i < curves.Count; i++)
			{
				DisplayedCurve curve = curves[i];
				bool axisShown = curve.CurveDisplayed && curve.AxisDisplayed;
				if (!axisShown)
				{
					curve.locatedRectangle = new Rectangle(left, top, 0, plotHeight);
				}
				curve.translateMatrix = new Matrix(1, 0, 0, 1, curve.locatedRectangle.Left, top);
				if (detectorCurvePictureBox != null)
				{
					curve.detectorCurvePictureBox = detectorCurvePictureBox;
					if (axisShown)
					{
						if (curve.vScrollBar == null)
						{
							curve.vScrollBar = new DevExpress.XtraEditors.VScrollBar();
							curve.vScrollBar.Scroll += new ScrollEventHandler(curve.vScrollBar_Scroll);
							curve.simpleButton_ZoomIn = NewZoomButton(detectorCurvePictureBox, "+", new EventHandler(curve.simpleButton_ZoomIn_Click));
							curve.simpleButton_ZoomOut = NewZoomButton(detectorCurvePictureBox, "-", new EventHandler(curve.simpleButton_ZoomOut_Click));
							curve.pictureBox_Slider = NewSlider(detectorCurvePictureBox);
							detectorCurvePictureBox.Controls.Add(curve.vScrollBar);
						}
						int x = curve.locatedRectangle.Right;
						if (curve.AxisLocatedLeft)
						{
							x = curve.locatedRectangle.Left - band;
						}
						curve.simpleButton_ZoomIn.Bounds = new Rectangle(x, top, band, band);
						curve.simpleButton_ZoomOut.Bounds = new Rectangle(x, top + band, band, band);
						curve.vScrollBar.Bounds = new Rectangle(x, top + band * 2, band, Math.Max(0, plotHeight - band * 2));
						// False means the range was reset; the second call then sets the bar.
						for (int k = 0; k < 4 && !curve.SetData_vScrollBar(); k++)
						{
						}
					}
				}
				curve.UpdateMappingData();
			}

			if (detectorCurvePictureBox != null && curves.TimeAxisDisplayed)
			{
				timeAxis.detectorCurvePictureBox = detectorCurvePictureBox;
				if (timeAxis.hScrollBar == null)
				{
					timeAxis.hScrollBar = new DevExpress.XtraEditors.HScrollBar();
					timeAxis.hScrollBar.Scroll += new ScrollEventHandler(timeAxis.hScrollBar_Scroll);
					timeAxis.simpleButton_ZoomIn = NewZoomButton(detectorCurvePictureBox, "+", new EventHandler(timeAxis.simpleButton_ZoomIn_Click));
					timeAxis.simpleButton_ZoomOut = NewZoomButton(detectorCurvePictureBox, "-", new EventHandler(timeAxis.simpleButton_ZoomOut_Click));
					timeAxis.pictureBox_Slider = NewSlider(detectorCurvePictureBox);
					detectorCurvePictureBox.Controls.Add(timeAxis.hScrollBar);
				}
				int y = timeAxis.locatedRectangle.Bottom;
				timeAxis.hScrollBar.Bounds = new Rectangle(left, y, Math.Max(0, right - left - band * 2), band);
				timeAxis.simpleButton_ZoomIn.Bounds = new Rectangle(right - band * 2, y, band, band);
				timeAxis.simpleButton_ZoomOut.Bounds = new Rectangle(right - band, y, band, band);
				// Each false return clamps one end of the range; a few calls settle it.
				for (int k = 0; k < 4 && !timeAxis.SetData_hScrollBar(); k++)
				{
				}
			}
			timeAxis.UpdateMappingData();
		}

		private static DevExpress.XtraEditors.SimpleButton NewZoomButton(DetectorCurvePictureBox detectorCurvePictureBox, string text, EventHandler click)
		{
			DevExpress.XtraEditors.SimpleButton simpleButton = new DevExpress.XtraEditors.SimpleButton();
			simpleButton.Text = text;
			simpleButton.Click += click;
			detectorCurvePictureBox.Controls.Add(simpleButton);
			return simpleButton;
		}

		private static PictureBox NewSlider(DetectorCurvePictureBox detectorCurvePictureBox)
		{
			PictureBox pictureBox_Slider = new PictureBox();
			pictureBox_Slider.Visible = false;
			detectorCurvePictureBox.Controls.Add(pictureBox_Slider);
			return pictureBox_Slider;
		}
		#endregion

		#region Painting
		/// <summary>
		/// Background, each shown value axis, the time axis, then the curves. The Graphics clip and
		/// transform are kept across each axis; an axis that returns false has reset its range and
		/// asked for a relayout, and painting stops.
		/// </summary>
		public static void PaintObjects_DisplayedCurveList(DisplayedCurveList displayedCurveList, DetectorCurvePictureBox detectorCurvePictureBox, Graphics gf, Rectangle clippedRectangle, DetectorData detectorData, Rectangle primaryScreen_Bounds, bool forPrint)
		{
			DisplayedCurveList curves = displayedCurveList;
			if (curves == null)
			{
				curves = detectorData.displayedCurveList;
			}
			// Paper stays white.
			if (!forPrint)
			{
				gf.FillRectangle(new SolidBrush(curves.BackColor), clippedRectangle);
			}
			Region regionBackup;
			Matrix matrix_Backup;
			bool drawn;
			for (int i = 0; i < curves.Count; i++)
			{
				DisplayedCurve curve = curves[i];
				// An empty range has no axis to draw.
				if (!(curve.CurveDisplayed && curve.AxisDisplayed) || curve.displayedEnd == curve.displayedBegin)
					continue;
				regionBackup = gf.Clip;
				matrix_Backup = gf.Transform;
				drawn = curve.DisplayAxis(gf, detectorData);
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				if (!drawn)
					return;
			}
			if (curves.TimeAxisDisplayed)
			{
				regionBackup = gf.Clip;
				matrix_Backup = gf.Transform;
				drawn = curves.displayedTimeAxis.DisplayAxis(gf, detectorData);
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				if (!drawn)
					return;
			}
			for (int i = 0; i < curves.Count; i++)
			{
				if (curves[i].CurveDisplayed)
				{
					curves[i].DisplayCurve(gf, clippedRectangle, detectorData, primaryScreen_Bounds);
				}
			}
		}
		#endregion

		#region Position tips
		/// <summary>
		/// curvesElseTimeAxis picks the tips of the value axes or the tip of the time axis; the
		/// caller alternates it on each move. toDisplay false hides the tips instead.
		/// </summary>
		public static void Display_PositionTips(DetectorData detectorData, Point point, bool toDisplay, bool curvesElseTimeAxis)
		{
			if (!toDisplay)
			{
				Invisible_PositionTips(detectorData);
				return;
			}
			DisplayedCurveList curves = detectorData.displayedCurveList;
			if (curvesElseTimeAxis)
			{
				for (int i = 0; i < curves.Count; i++)
				{
					if (curves[i].CurveDisplayed && curves[i].AxisDisplayed)
					{
						curves[i].Display_PositionTip(point);
					}
				}
			}
			else if (curves.displayedTimeAxis.pictureBox_Slider != null)
			{
				curves.displayedTimeAxis.Display_PositionTip(point);
			}
		}

		public static void Invisible_PositionTips(DetectorData detectorData)
		{
			DisplayedCurveList curves = detectorData.displayedCurveList;
			for (int i = 0; i < curves.Count; i++)
			{
				curves[i].Invisible_PositionTip();
			}
			curves.displayedTimeAxis.Invisible_PositionTip();
		}
		#endregion

		#region Mouse jobs on peaks
		public static bool CheckToAddNewPeakToPointedDetectorData(Graphics gf, Rectangle clippedRectangle, DetectorData detectorData, Point point, SelectedObjectList selectedObjectList)
		{
			DisplayedCurveList curves = detectorData.displayedCurveList;
			for (int i = 0; i < curves.Count; i++)
			{
				if (curves[i].CurveDisplayed && curves[i].CheckToAddNewPeakToPointedDetectorData(gf, clippedRectangle, detectorData, point, selectedObjectList))
					return true;
			}
			return false;
		}

		public static SelectedObjectList CheckToSelectPointedObjects(Graphics gf, Rectangle clippedRectangle, DetectorData detectorData, Point point, bool toToggleSelection)
		{
			SelectedObjectList selectedObjectList = new SelectedObjectList(null);
			DisplayedCurveList curves = detectorData.displayedCurveList;
			for (int i = 0; i < curves.Count; i++)
			{
				curves[i].CheckToSelectPointedObjects(gf, clippedRectangle, detectorData, point, selectedObjectList, toToggleSelection);
			}
			return selectedObjectList;
		}

		/// <summary>
		/// Every curve is asked, because each call also clears the hover flags of its own peaks.
		/// </summary>
		public static bool CheckToDisplayPeak_DrawPath(Graphics gf, Rectangle clippedRectangle, DetectorData detectorData, Point point, SelectedObjectList selectedObjectList)
		{
			bool refreshed = false;
			DisplayedCurveList curves = detectorData.displayedCurveList;
			for (int i = 0; i < curves.Count; i++)
			{
				refreshed |= curves[i].CheckToDisplayPeak_DrawPath(gf, clippedRectangle, detectorData, point, selectedObjectList);
			}
			return refreshed;
		}

		public static void CheckToUpdatePeak(Graphics gf, Rectangle clippedRectangle, DetectorData detectorData, Peak peak, Rectangle primaryScreen_Bounds)
		{
			DisplayedCurveList curves = detectorData.displayedCurveList;
			for (int i = 0; i < curves.Count; i++)
			{
				curves[i].CheckToUpdatePeak(gf, clippedRectangle, detectorData, peak, primaryScreen_Bounds);
			}
		}

		public static Rectangle GetNormalizedRectangle(int point0_X, int point0_Y, int point1_X, int point1_Y)
		{
			return SampleRunForm.GetNormalizedRectangle(point0_X, point0_Y, point1_X, point1_Y);
		}
		#endregion

		#region Displayed ranges
		/// <summary>
		/// The rectangle is in picture box coordinates: its width sets the time range, its height
		/// the range of each shown curve.
		/// </summary>
		public static void UpdateDisplayedDataRanges(DetectorCurvePictureBox detectorCurvePictureBox, Rectangle selectedRectangle)
		{
			DisplayedCurveList curves = detectorCurvePictureBox.detectorData.displayedCurveList;
			curves.displayedTimeAxis.UpdateDisplayedDataRange(selectedRectangle);
			for (int i = 0; i < curves.Count; i++)
			{
				if (curves[i].CurveDisplayed)
				{
					curves[i].UpdateDisplayedDataRange(selectedRectangle);
				}
			}
		}

		public static void ExpandDisplayedDataRanges_Vertically(DetectorCurvePictureBox detectorCurvePictureBox, float factor)
		{
			DisplayedCurveList curves = detectorCurvePictureBox.detectorData.displayedCurveList;
			for (int i = 0; i < curves.Count; i++)
			{
				if (curves[i].CurveDisplayed)
				{
					curves[i].ExpandDisplayedDataRange(factor);
				}
			}
		}
		#endregion

		#region Fonts
		/// <summary>
		/// The largest font, from 72 pt down to 1 pt, whose text fits in width x height. For
		/// vertical text the callers pass the length along the text as width.
		/// </summary>
		public static Font CalculateFontHeightAndWidth(Graphics gf, string text, int width, int height)
		{
			return GetFont(gf, new Rectangle(0, 0, width, height), text, 0, null);
		}

		public static Font GetFont(Graphics gf, Rectangle rectangle, string text)
		{
			return GetFont(gf, rectangle, text, 0, null);
		}

		/// <summary>
		/// Same with a margin kept free on each side, and the family and style of templateFont
		/// (Arial regular when null).
		/// </summary>
		public static Font GetFont(Graphics gf, Rectangle rectangle, string text, int margin, Font templateFont)
		{
			string familyName = "Arial";
			FontStyle fontStyle = FontStyle.Regular;
			if (templateFont != null)
			{
				familyName = templateFont.FontFamily.Name;
				fontStyle = templateFont.Style;
			}
			int fontHeight = 72;
			Font font = null;
			while (true)
			{
				font = new Font(familyName, fontHeight, fontStyle, GraphicsUnit.Point, (byte)136);
				if (fontHeight == 1)
					break;
				SizeF sizef = gf.MeasureString(text, font);
				if (sizef.Width <= rectangle.Width - margin * 2 && sizef.Height <= rectangle.Height - margin * 2)
					break;
				font.Dispose();
				fontHeight--;
			}
			return font;
		}

		/// <summary>
		/// DrawString with StringFormatFlags.DirectionVertical (text turned a quarter clockwise in
		/// the rectangle), drawn through a rotation, because libgdiplus (Mono) places such text
		/// wrongly or not at all.
		/// </summary>
		public static void DrawString_Vertical(Graphics gf, string text, Font font, Brush brush, RectangleF rectangle, StringFormat format)
		{
			GraphicsState state = gf.Save();
			gf.TranslateTransform(rectangle.Right, rectangle.Top);
			gf.RotateTransform(90f);
			format.FormatFlags &= ~StringFormatFlags.DirectionVertical;
			gf.DrawString(text, font, brush, new RectangleF(0, 0, rectangle.Height, rectangle.Width), format);
			gf.Restore(state);
		}

		public static Font CalculateVerticalPeakFontHeight(Graphics gf, Peak peak, int allowedLength, ref int y_Beg, ref int y_Fin, Rectangle primaryScreen_Bounds, DisplayedCurve displayedCurve, ref string text)
		{
			return CalculateVerticalFontHeightFrom_PrimaryScreen_Bounds_And_AllowedLength(gf, peak, allowedLength, ref y_Beg, ref y_Fin, primaryScreen_Bounds, displayedCurve, ref text);
		}

		/// <summary>
		/// Builds the peak label from the curve's peak*Displayed flags, in a font scaled to the
		/// screen (or page) bounds, with its size in pixels because the callers use it as a width.
		/// y_Beg..y_Fin (peak top to bottom) is kept within 0..allowedLength and the label is cut to
		/// that length.
		/// </summary>
		public static Font CalculateVerticalFontHeightFrom_PrimaryScreen_Bounds_And_AllowedLength(Graphics gf, Peak peak, int allowedLength, ref int y_Beg, ref int y_Fin, Rectangle primaryScreen_Bounds, DisplayedCurve displayedCurve, ref string text)
		{
			text = "";
			if (displayedCurve.peakNumberDisplayed)
				text += peak.IndexInList_1_Based.ToString() + " ";
			if (displayedCurve.peakTimeDisplayed)
				text += peak.Time.ToString("0.###") + " ";
			if (displayedCurve.peakNameDisplayed)
				text += peak.Name + " ";
			if (displayedCurve.peakAreaDisplayed)
				text += peak.Area.ToString("0.###") + " ";
			if (displayedCurve.peakHeightDisplayed)
				text += peak.Height.ToString("0.###") + " ";
			if (displayedCurve.peakConcentrationDisplayed)
				text += peak.Assay_ByArea.ToString("0.###");
			text = text.Trim();

			Font font = new Font("Arial", Math.Max(1, Math.Min(primaryScreen_Bounds.Width, primaryScreen_Bounds.Height) / 60), FontStyle.Regular, GraphicsUnit.Pixel, (byte)136);
			if (y_Beg < 0)
				y_Beg = 0;
			if (y_Fin > allowedLength)
				y_Fin = allowedLength;
			while (text.Length > 0 && gf.MeasureString(text, font).Width > y_Fin - y_Beg)
			{
				text = text.Substring(0, text.Length - 1);
			}
			return font;
		}
		#endregion
	}
}
