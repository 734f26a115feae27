/*
 * Holds the view settings of one vertical value axis in a stack of plotted detector curves, and
 * draws that curve, its peaks and its numbered scale into a shared Graphics. UpdateMappingData
 * turns the value range displayedBegin..displayedEnd into a linear pixel mapping. DisplayAxis,
 * DisplayCurve and every hit test call it before converting values to y and back, while the x
 * direction comes from the owning list's time axis. DisplayCurve also rebuilds each peak's
 * GraphicsPath shapes, and the hover, select, add-peak and baseline-drag methods later hit-test
 * the mouse against those stored paths, so peaks must have been drawn before those methods can
 * find them. The curve's position in its parent list picks the DetectorData at the same position,
 * and the methods that read points or peaks hold that data list's mutex while they do. Settings
 * are written and read field by field in a fixed order, and each property setter raises a list
 * change event only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace ProTitration
{
	/// <summary>
	/// The drawing code reads the settings directly from public fields, and the matching properties
	/// add change notification on top. Assigning a field directly therefore skips both the
	/// ListChanged event and MemberModified.
	/// </summary>
	[Serializable()]
	public class DisplayedCurve : MBRObj
	{
		/// <summary>
		/// Held for the whole of DisplayCurve, so two draws of the same curve never overlap. It is
		/// separate from the detector data list's mutex, which DisplayCurve takes while already
		/// holding this one.
		/// </summary>
		public System.Threading.Mutex tobeExclusivelyUsed = null;

		/// <summary>
		/// Each _DeviceMonitor value is its plain counterpart plus 10; for example, DetectorCurve
		/// is 1 and DetectorCurve_DeviceMonitor is 11.
		/// </summary>
		public enum enum_Usages
		{
			Generic = 0,
			DetectorCurve = 1,
			GPC_PolarcularWeight = 2,
			PumpSetFlowRate = 3,
			PumpSetComposition = 4,
			PumpSetTotalFlowRate = 5,
			CE_Voltage = 6,
			CE_Current = 7,

			Generic_DeviceMonitor = 10,
			DetectorCurve_DeviceMonitor = 11,
			GPC_PolarcularWeight_DeviceMonitor = 12,
			PumpSetFlowRate_DeviceMonitor = 13,
			PumpSetComposition_DeviceMonitor = 14,
			PumpSetTotalFlowRate_DeviceMonitor = 15,
			CE_Voltage_DeviceMonitor = 16,
			CE_Current_DeviceMonitor = 17,
		}

		/// <summary>
		/// Created signalled, so the first DisplayCurve rebuilds the hit-test paths of every
		/// visible peak and clears those of peaks out of view. DisplayCurve resets it after one
		/// full pass. Setting it again forces another full rebuild, while Peak.haveToFillGraphPath
		/// requests the same for a single peak.
		/// </summary>
		public System.Threading.ManualResetEvent haveToFillGraphPathOfPeaks = null;

		/// <summary>
		/// When this is null, DisplayCurve still draws, but most of the hit-test and editing
		/// methods return at once without touching any peak.
		/// </summary>
		public DetectorCurvePictureBox detectorCurvePictureBox = null;
		/// <summary>
		/// Small box that shows the value under the pointer. Display_PositionTip moves, sizes and
		/// paints it. pictureBox_Slider_Font holds the font last fitted to it, and each call
		/// disposes that font and replaces it.
		/// </summary>
		public PictureBox pictureBox_Slider = null;
		public Font pictureBox_Slider_Font = null;
		public DevExpress.XtraEditors.VScrollBar vScrollBar = null;
		public DevExpress.XtraEditors.SimpleButton simpleButton_ZoomIn = null;
		public DevExpress.XtraEditors.SimpleButton simpleButton_ZoomOut = null;
		public object sourceObject = null;
		/// <summary>
		/// Area of this axis strip. Its Height is the pixel span the value range is mapped onto,
		/// and its Width drives the tick and label layout in DisplayAxis.
		/// </summary>
		public Rectangle locatedRectangle = new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// DisplayAxis uses this as the Graphics transform and draws at coordinates from 0,0 up to
		/// the width and height of locatedRectangle.
		/// </summary>
		public Matrix translateMatrix = null;

		public int sourceIndex = -1;
		public int sourceRandomID = -1;
		public enum_Usages usage = enum_Usages.Generic;
		/// <summary>
		/// The flags from curveDisplayed through peakConcentrationDisplayed are copied by CopyFrom
		/// and written by Serialize as one block, in this order.
		/// </summary>
		public bool curveDisplayed = true;
		public bool axisDisplayed = false;
		public bool peakBaseLineDisplayed = true;
		public bool peakDataDisplayed = false;
		public bool peakNumberDisplayed = false;
		public bool peakTimeDisplayed = false;
		public bool peakNameDisplayed = false;
		public bool peakAreaDisplayed = false;
		public bool peakHeightDisplayed = false;
		public bool peakConcentrationDisplayed = false;

		public bool axisLocatedLeft = false;
		public String axisText = "";
		public Color axisColor = Color.Black;

		public int curveLineWidth = 1;

		/// <summary>
		/// displayedBegin maps to the bottom of locatedRectangle and displayedEnd to its top (see
		/// UpdateMappingData). Assign through DisplayedBegin and DisplayedEnd so the owning list is
		/// notified.
		/// </summary>
		public float displayedBegin = 0;
		public float displayedEnd = 0;
		/// <summary>
		/// Absolute width of the range. Only DisplayAxis refreshes it, at its start.
		/// </summary>
		public float displayedRange = 0;

		/// <summary>
		/// Linear map from a value to a local y: y = mappingFactor * value + mappingDisplace. The
		/// pair is stale after a range or size change until UpdateMappingData runs again.
		/// </summary>
		public float mappingFactor = 0;
		public float mappingDisplace = 0;

		/// <summary>
		/// Created on the first DisplayCurve. Each draw then appends the range it used to these
		/// lists.
		/// </summary>
		public IndexedFloatValueList displayedBegin_RecentList = null;
		public IndexedFloatValueList displayedEnd_RecentList = null;

		/// <summary>
		/// Full value extent. DisplayAxis falls back to it when neighbouring labels repeat, and
		/// SetData_vScrollBar uses it as the scroll bar limits.
		/// </summary>
		public float maximum = 0;
		public float minimum = 0;

		public float maximum_DaqDefault = 0;
		public float minimum_DaqDefault = 0;

		/// <summary>
		/// Target of OnRecordChanged only. IndexInList, DeSerialize and the drawing code reach the
		/// list through the base parent instead, cast to DisplayedCurveList.
		/// </summary>
		DisplayedCurveList ownerList = null;
		internal DisplayedCurveList OwnerList
		{
			get
			{
				return this.ownerList;
			}
			set
			{
				this.ownerList = value;
			}
		}

		SampleRunForm sampleRunForm = null;

		/// <summary>
		/// minimum/maximum are neither serialized nor copied, so a curve read back from a file or
		/// copied keeps this pH range.
		/// </summary>
		public DisplayedCurve(object parent) : base(parent)
		{
			// The mutex starts unowned and the event starts signalled, so the first DisplayCurve
			// neither waits nor skips the peak-path rebuild.
			tobeExclusivelyUsed = new System.Threading.Mutex();
			haveToFillGraphPathOfPeaks = new System.Threading.ManualResetEvent(true);
			minimum = -16f;
			maximum = 16f;
		}

		/// <summary>
		/// Raises ItemChanged on the owning list, carrying this curve's position, so bound views
		/// refresh. Nothing happens while the curve has no owner list.
		/// </summary>
		public void OnRecordChanged()
		{
			if (this.OwnerList != null)
			{
				this.OwnerList.OnRecordChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, this.OwnerList.IndexOf(this)));
			}
		}

		/// <summary>
		/// Copies exactly the settings that Serialize writes, in the same order. Controls, the
		/// mutex, the event, locatedRectangle, translateMatrix and displayedRange keep this
		/// instance's own values.
		/// </summary>
		public void CopyFrom(DisplayedCurve displayedCurve)
		{
			sourceIndex = displayedCurve.sourceIndex;
			sourceRandomID = displayedCurve.sourceRandomID;
			usage = displayedCurve.usage;
			curveDisplayed = displayedCurve.curveDisplayed;
			axisDisplayed = displayedCurve.axisDisplayed;
			peakBaseLineDisplayed = displayedCurve.peakBaseLineDisplayed;
			peakDataDisplayed = displayedCurve.peakDataDisplayed;
			peakNumberDisplayed = displayedCurve.peakNumberDisplayed;
			peakTimeDisplayed = displayedCurve.peakTimeDisplayed;
			peakNameDisplayed = displayedCurve.peakNameDisplayed;
			peakAreaDisplayed = displayedCurve.peakAreaDisplayed;
			peakHeightDisplayed = displayedCurve.peakHeightDisplayed;
			peakConcentrationDisplayed = displayedCurve.peakConcentrationDisplayed;
			axisLocatedLeft = displayedCurve.axisLocatedLeft;
			axisText = displayedCurve.axisText;
			axisColor = displayedCurve.axisColor;
			curveLineWidth = displayedCurve.curveLineWidth;
			displayedBegin = displayedCurve.displayedBegin;
			displayedEnd = displayedCurve.displayedEnd;
			mappingFactor = displayedCurve.mappingFactor;
			mappingDisplace = displayedCurve.mappingDisplace;
		}

		/// <summary>
		/// Writes the base state, then 21 values in a fixed order. DeSerialize reads them back
		/// purely by position, so adding, removing or reordering a value here needs the same change
		/// there. Otherwise later values land in the wrong fields or a cast throws.
		/// </summary>
		public override void Serialize(Stream stream, IFormatter formatter)
		{
			base.Serialize(stream, formatter);
			formatter.Serialize(stream, sourceIndex);
			formatter.Serialize(stream, sourceRandomID);
			formatter.Serialize(stream, usage);
			formatter.Serialize(stream, curveDisplayed);
			formatter.Serialize(stream, axisDisplayed);
			formatter.Serialize(stream, peakBaseLineDisplayed);
			formatter.Serialize(stream, peakDataDisplayed);
			formatter.Serialize(stream, peakNumberDisplayed);
			formatter.Serialize(stream, peakTimeDisplayed);
			formatter.Serialize(stream, peakNameDisplayed);
			formatter.Serialize(stream, peakAreaDisplayed);
			formatter.Serialize(stream, peakHeightDisplayed);
			formatter.Serialize(stream, peakConcentrationDisplayed);
			formatter.Serialize(stream, axisLocatedLeft);
			formatter.Serialize(stream, axisText);
			formatter.Serialize(stream, axisColor);
			formatter.Serialize(stream, curveLineWidth);
			formatter.Serialize(stream, displayedBegin);
			formatter.Serialize(stream, displayedEnd);
			formatter.Serialize(stream, mappingFactor);
			formatter.Serialize(stream, mappingDisplace);
		}

		/// <summary>
		/// Reads the values back in the order Serialize wrote them. The parent must already be the
		/// owning DisplayedCurveList, because its DisplayedRangeSaved decides whether the stored
		/// range is applied or dropped.
		/// </summary>
		public override bool DeSerialize(Stream stream, IFormatter formatter)
		{
			base.DeSerialize(stream, formatter);
			sourceIndex = (int)formatter.Deserialize(stream);
			sourceRandomID = (int)formatter.Deserialize(stream);
			usage = (enum_Usages)formatter.Deserialize(stream);
			curveDisplayed = (bool)formatter.Deserialize(stream);
			axisDisplayed = (bool)formatter.Deserialize(stream);
			peakBaseLineDisplayed = (bool)formatter.Deserialize(stream);
			peakDataDisplayed = (bool)formatter.Deserialize(stream);
			peakNumberDisplayed = (bool)formatter.Deserialize(stream);
			peakTimeDisplayed = (bool)formatter.Deserialize(stream);
			peakNameDisplayed = (bool)formatter.Deserialize(stream);
			peakAreaDisplayed = (bool)formatter.Deserialize(stream);
			peakHeightDisplayed = (bool)formatter.Deserialize(stream);
			peakConcentrationDisplayed = (bool)formatter.Deserialize(stream);
			axisLocatedLeft = (bool)formatter.Deserialize(stream);
			axisText = (string)formatter.Deserialize(stream);
			axisColor = (Color)formatter.Deserialize(stream);
			curveLineWidth = (int)formatter.Deserialize(stream);
			DisplayedCurveList displayedCurveList = (DisplayedCurveList)this.parent;
			if (displayedCurveList.DisplayedRangeSaved == true)
			{
				displayedBegin = (float)formatter.Deserialize(stream);
				displayedEnd = (float)formatter.Deserialize(stream);
			}
			else
			{
				// The two range values are read and discarded rather than skipped. The stream is
				// positional, so leaving them unread would shift mappingFactor and mappingDisplace
				// onto the range slots.
				float skipped_DisplayedBegin = (float)formatter.Deserialize(stream);
				float skipped_DisplayedEnd = (float)formatter.Deserialize(stream);
			}
			mappingFactor = (float)formatter.Deserialize(stream);
			mappingDisplace = (float)formatter.Deserialize(stream);
			// Clears the modified mark, so a curve just read from a stream is not reported as
			// changed.
			this.MemberModified = false;
			return true;
		}

		/// <summary>
		/// Copies only the axis styling. With the Default purpose, the four main display flags are
		/// set to the same values as the field initializers instead of being copied; any other
		/// purpose leaves the flags as they are.
		/// </summary>
		public void CopyFrom(DisplayedCurve displayedCurve, DisplayedCurveList.enum_Purposes_CopyFrom purposes_CopyFrom)
		{
			if (purposes_CopyFrom == DisplayedCurveList.enum_Purposes_CopyFrom.Default)
			{
				curveDisplayed = true;
				axisDisplayed = false;
				peakBaseLineDisplayed = true;
				peakDataDisplayed = false;
			}
			axisLocatedLeft = displayedCurve.axisLocatedLeft;
			axisText = displayedCurve.axisText;
			axisColor = displayedCurve.axisColor;
			curveLineWidth = displayedCurve.curveLineWidth;
		}

		/// <summary>
		/// Like the other setters below, this returns early on an equal value, so assigning the
		/// current value raises no ListChanged event and leaves MemberModified untouched. When the
		/// value does change, the event fires before MemberModified is set.
		/// </summary>
		public string AxisText
		{
			get { return this.axisText; }
			set
			{
				if (this.AxisText == value)
					return;
				this.axisText = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		public Color AxisColor
		{
			get { return this.axisColor; }
			set
			{
				if (this.AxisColor == value)
					return;
				this.axisColor = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		public int CurveLineWidth
		{
			get { return this.curveLineWidth; }
			set
			{
				if (this.CurveLineWidth == value)
					return;
				this.curveLineWidth = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		public bool AxisLocatedLeft
		{
			get { return this.axisLocatedLeft; }
			set
			{
				if (this.AxisLocatedLeft == value)
					return;
				this.axisLocatedLeft = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		public bool CurveDisplayed
		{
			get { return this.curveDisplayed; }
			set
			{
				if (this.CurveDisplayed == value)
					return;
				this.curveDisplayed = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		public bool AxisDisplayed
		{
			get { return this.axisDisplayed; }
			set
			{
				if (this.AxisDisplayed == value)
					return;
				this.axisDisplayed = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		public bool PeakBaseLineDisplayed
		{
			get { return this.peakBaseLineDisplayed; }
			set
			{
				if (this.PeakBaseLineDisplayed == value)
					return;
				this.peakBaseLineDisplayed = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		public bool PeakDataDisplayed
		{
			get { return this.peakDataDisplayed; }
			set
			{
				if (this.PeakDataDisplayed == value)
					return;
				this.peakDataDisplayed = value;
				this.OnRecordChanged();
				this.MemberModified = true;
			}
		}

		/// <summary>
		/// Position in the parent list. The drawing and hit-test methods use it to pick the
		/// DetectorData at the same position, so curves and detector data must stay in matching
		/// order.
		/// </summary>
		public int IndexInList
		{
			get
			{
				DisplayedCurveList displayedCurveList = (DisplayedCurveList)this.parent;
				return displayedCurveList.IndexOf(this);
			}
		}

		/// <summary>
		/// The same position counted from 1, so the first curve in the list gives 1.
		/// </summary>
		public int IndexInList_1_Based
		{
			get
			{
				DisplayedCurveList displayedCurveList = (DisplayedCurveList)this.parent;
				return displayedCurveList.IndexOf(this) + 1;
			}
		}

		/// <summary>
		/// Unlike the other setters, this marks the curve modified only when the owning list saves
		/// display ranges, which matches DeSerialize ignoring a stored range otherwise. The
		/// ListChanged event is raised in both cases.
		/// </summary>
		public float DisplayedBegin
		{
			get { return this.displayedBegin; }
			set
			{
				if (this.DisplayedBegin == value)
					return;
				this.displayedBegin = value;
				this.OnRecordChanged();
				DisplayedCurveList displayedCurveList = (DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
				if (displayedCurveList.DisplayedRangeSaved == true)
				{
					this.MemberModified = true;
				}
			}
		}

		public float DisplayedEnd
		{
			get { return this.displayedEnd; }
			set
			{
				if (this.DisplayedEnd == value)
					return;
				this.displayedEnd = value;
				this.OnRecordChanged();
				DisplayedCurveList displayedCurveList = (DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
				if (displayedCurveList.DisplayedRangeSaved == true)
				{
					this.MemberModified = true;
				}
			}
		}

		/// <summary>
		/// Disposes each zoom and scroll control that exists and nulls its field. A second call
		/// therefore does nothing, and the null checks elsewhere treat the controls as gone.
		/// </summary>
		public void DisposeZommingAndScrollingControls()
		{
			if (vScrollBar != null)
			{
				this.vScrollBar.Dispose();
				vScrollBar = null;
			}

			if (pictureBox_Slider != null)
			{
				this.pictureBox_Slider.Dispose();
				this.pictureBox_Slider = null;
			}

			if (simpleButton_ZoomIn != null)
			{
				this.simpleButton_ZoomIn.Dispose();
				this.simpleButton_ZoomIn = null;
			}

			if (simpleButton_ZoomOut != null)
			{
				this.simpleButton_ZoomOut.Dispose();
				this.simpleButton_ZoomOut = null;
			}
		}

		/// <summary>
		/// Draws the value scale: the axis line, numbered ticks spread so no two labels overlap,
		/// and the title written vertically. It returns false only when repeated labels forced a
		/// reset of the range to minimum..maximum, and true otherwise. Both drawing exits restore
		/// the caller's clip and transform.
		/// </summary>
		public bool DisplayAxis(Graphics gf, DetectorData detectorData)
		{
			DisplayedCurveList displayedCurveList = (DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
			displayedRange = Math.Abs(displayedEnd - displayedBegin);
			// An empty range has no ticks to draw, and the loop below that picks their step would
			// never end on it.
			if (displayedRange == 0)
			{
				return true;
			}
			Rectangle rectangle = new Rectangle(0, 0, locatedRectangle.Width, locatedRectangle.Height);

			// The mapping is recomputed first so tick y positions match the current range and
			// strip height.
			UpdateMappingData();
			Region regionBackup = gf.Clip;
			Matrix matrix_Backup = gf.Transform;
			gf.Transform = translateMatrix;
			// Labels may reach 20 pixels past either side of the strip and into the time-axis band
			// below the curve area. The clip is therefore widened and joined with a rectangle as
			// tall as the time axis, placed under the strip.
			Region region_Clip = new Region(new RectangleF(rectangle.Left - 20, rectangle.Top, rectangle.Width + 40, rectangle.Height));
			Rectangle displayedTimeAxis_LocatedRectangle = displayedCurveList.displayedTimeAxis.locatedRectangle;
			Rectangle timeAxisRectangle = new Rectangle(0, 0, displayedTimeAxis_LocatedRectangle.Width, displayedTimeAxis_LocatedRectangle.Height);

			Rectangle region_Clip_Union_Rectangle = new Rectangle(0, rectangle.Bottom, rectangle.Width, timeAxisRectangle.Height);
			region_Clip.Union(region_Clip_Union_Rectangle);
			gf.Clip = region_Clip;

			int axisTextMaxHeight = 0;
			int numberTextMaxHeight = 0;
			int axis_Bottom_X = 0;
			int partitionLen = 0;
			int axis_Partition_X = 0;
			int axisText_X = 0;
			int numberText_X = 0;
			// The layout depends on the axis side. With a width of 80, a left axis puts its line
			// at x 80 with ticks from 72, numbers at 40 and the title at 4. A right axis puts its
			// line at 0 with ticks up to 8, numbers at 12 and the title at 44. Both sides cap the
			// title and number text height at 32.
			if (AxisLocatedLeft == true)
			{
				axis_Bottom_X = rectangle.Left + rectangle.Width;
				partitionLen = (rectangle.Width / 2) * 2 / 10;
				axis_Partition_X = axis_Bottom_X - partitionLen;
				axisTextMaxHeight = (rectangle.Width) / 2 * 8 / 10;
				numberText_X = (rectangle.Width) / 2;
				numberTextMaxHeight = (rectangle.Width) / 2 * 8 / 10;
				axisText_X = (rectangle.Width) / 2 / 10;
			}
			else
			{
				axis_Bottom_X = rectangle.Left;
				partitionLen = (rectangle.Width / 2) * 2 / 10;
				axis_Partition_X = axis_Bottom_X;
				axisTextMaxHeight = (rectangle.Width) / 2 * 8 / 10;
				numberText_X = axis_Bottom_X + partitionLen + (rectangle.Width / 2) / 10;
				numberTextMaxHeight = (rectangle.Width) / 2 * 8 / 10;
				axisText_X = rectangle.Width - (rectangle.Width) / 2 * 9 / 10;
			}

			SizeF strSizef;
			int axisTextFontHeight = 72;
			Font fontLevel_axisTextFont = null;
			string measuredString = axisText;
			// Steps the font down from 72 pt until the measured text height is below axisTextMaxHeight,
			// stopping at 1 pt. With vertical text, this height is the horizontal space the title
			// takes up.
			while (true)
			{
				fontLevel_axisTextFont = new Font("Arial", axisTextFontHeight, FontStyle.Regular, GraphicsUnit.Point, (byte)136);
				if (axisTextFontHeight == 1)
				{
					break;
				}
				strSizef = gf.MeasureString(measuredString, fontLevel_axisTextFont);

				if (strSizef.Height < axisTextMaxHeight)
					break;
				fontLevel_axisTextFont.Dispose();
				axisTextFontHeight--;
			}

			int numberTextFontHeight = 72;
			Font fontLevel_NumberFont = null;
			while (true)
			{
				fontLevel_NumberFont = new Font("Arial", numberTextFontHeight, FontStyle.Regular, GraphicsUnit.Point, (byte)136);
				if (numberTextFontHeight == 1)
				{
					break;
				}
				// The number font is sized with the axis title string as well, because
				// measuredString still holds axisText at this point.
				strSizef = gf.MeasureString(measuredString, fontLevel_NumberFont);
				if (strSizef.Height < numberTextMaxHeight)
					break;
				fontLevel_NumberFont.Dispose();
				numberTextFontHeight--;
			}

			SolidBrush solidBrush = new SolidBrush(AxisColor);

			// Picks a power of ten that makes one unit of the scaled range equal one tick step.
			// For a range above 1, it finds the first power of ten above the whole-number range. A
			// range of 18 stops at 10^2 and gives 0.1, so ticks fall every 10 units. A range of 5
			// stops at 10^1 and gives 1, so ticks fall on whole units.
			float displayedRange_Multier = 1;
			if (displayedRange > 1)
			{
				double exponent = 1;
				while (true)
				{
					if (((int)(displayedRange) / (int)(Math.Pow(10, exponent))) == 0)
					{
						displayedRange_Multier = (float)(1 / (Math.Pow(10, exponent - 1)));
						break;
					}
					exponent++;
				}
			}
			else
			{
				// Here the range is at most 1, so the loop always starts from 10 and never yields
				// a multiplier below 10. The range is not 0 here (it returned above), so some
				// product exceeds 1.
				double exponent = 1;
				while (true)
				{
					// For example, a range of 0.05 fails at 10 (0.5) and passes at 100 (5), so
					// ticks fall every 0.01.
					if (displayedRange * Math.Pow(10, exponent) > 1)
					{
						displayedRange_Multier = (float)(Math.Pow(10, exponent));
						break;
					}
					exponent++;
				}
			}

			// Integer tick indices. With multiplier 0.1 and a range of 3 to 21 they run from 0 to
			// 2. The loop below widens this by one index on each side, trying scales -10 to 30,
			// and then drops any scale outside 3..21, leaving 10 and 20.
			int beginScaler = (int)(displayedBegin * displayedRange_Multier);
			int endScaler = (int)(displayedEnd * displayedRange_Multier);

			SizeF sizef_CurrentDisplayed;
			Region region_Displayed = new Region();
			region_Displayed.MakeEmpty();
			int count = 0;
			float scale_Movement = 0;
			bool shorterScale = false;
			int shorterScaleDevidedTime = 1;
			int shorterScaleStep = 0;
			string old_MeasuredString = "";
			// Each pass tries every tick shifted by scale_Movement steps. The offsets run 0, 0,
			// 0.1, 0.2 up to 0.9 of a step: after the first pass the divisor becomes 10 without
			// any shift, and each later pass adds a tenth. Drawing stops once 61 labels exist in
			// total or all offsets have been tried.
			while (true)
			{
				for (int i = beginScaler - 1; i <= endScaler + 1; i++)
				{
					float scale = (i + scale_Movement) / displayedRange_Multier;
					if (scale < displayedBegin || scale > displayedEnd)
					{
						continue;
					}

					// response is the label's y within the strip, from the same mapping the curve
					// itself uses.
					float response = GetMappedDisplayedValue(scale);
					float float_value = scale;
					int roundingDigits = 3;

					// Rounds to 3 decimals and, while that gives 0, to 5, 7 and so on, so small
					// values still show a digit. For example, 0.00012 becomes 0 at 3 decimals and
					// 0.00012 at 5. A tick at exactly 0 skips the loop and shows 0.
					while (scale != 0)
					{
						float_value = (float)Math.Round(scale, roundingDigits);
						if (float_value != 0)
						{
							break;
						}
						roundingDigits += 2;
					}
					measuredString = float_value.ToString();
					sizef_CurrentDisplayed = gf.MeasureString(measuredString, fontLevel_NumberFont);

					// The text is written vertically, so its box is as wide as the text is tall
					// and as tall as the text is wide. The box is centred on response, but pushed
					// back inside the strip when it would cross the bottom or the top.
					RectangleF rectf_Current;
					if ((int)(response - sizef_CurrentDisplayed.Width / 2 + sizef_CurrentDisplayed.Width) > rectangle.Height)
						rectf_Current = new RectangleF(numberText_X, rectangle.Height - sizef_CurrentDisplayed.Width, sizef_CurrentDisplayed.Height, sizef_CurrentDisplayed.Width);

					else if ((int)(response - sizef_CurrentDisplayed.Width / 2) < 0)
						rectf_Current = new RectangleF(numberText_X, 0, sizef_CurrentDisplayed.Height, sizef_CurrentDisplayed.Width);
					else
						rectf_Current = new RectangleF(numberText_X, response - sizef_CurrentDisplayed.Width / 2, sizef_CurrentDisplayed.Height, sizef_CurrentDisplayed.Width);

					RectangleF rectf_Current_Centering = rectf_Current;
					float height = rectf_Current_Centering.Height;
					float centerY = rectf_Current_Centering.Top + rectf_Current_Centering.Height / 2F;
					rectf_Current_Centering.Y = centerY - height / 2F;
					rectf_Current_Centering.Height = height;

					// A label is drawn only when its box misses every box drawn so far, which is
					// what spreads the numbers out. Each drawn box is then added to
					// region_Displayed.
					Region region_Current = new Region(rectf_Current_Centering);
					bool drawn_Current = false;
					if (region_Displayed.IsEmpty(gf))
					{
						GraphicRelateds.DrawString_Vertical(gf, measuredString, fontLevel_NumberFont, solidBrush, rectf_Current, new StringFormat(StringFormatFlags.DirectionVertical | StringFormatFlags.NoClip));
						region_Displayed = region_Current;

						count++;
						// Two consecutive drawn labels with the same text mean the range is too
						// narrow for the rounding to tell ticks apart. The range is then reset to
						// the data extent, layout is requested, the Graphics clip and transform are
						// put back, and drawing stops with false.
						if (measuredString == old_MeasuredString)
						{
							DisplayedBegin = minimum;
							DisplayedEnd = maximum;
							if (detectorCurvePictureBox != null)
							{
								this.detectorCurvePictureBox.haveToReArrangeLayOut.Set();
								this.detectorCurvePictureBox.Refresh();
							}
							gf.Clip = regionBackup;
							gf.Transform = matrix_Backup;
							return false;
						}
						old_MeasuredString = measuredString;
						drawn_Current = true;
					}
					else
					{
						region_Current.Intersect(region_Displayed);
						if (region_Current.IsEmpty(gf))
						{
							GraphicRelateds.DrawString_Vertical(gf, measuredString, fontLevel_NumberFont, solidBrush, rectf_Current, new StringFormat(StringFormatFlags.DirectionVertical));
							region_Displayed.Union(new Region(rectf_Current_Centering));

							count++;
							if (measuredString == old_MeasuredString)
							{
								DisplayedBegin = minimum;
								DisplayedEnd = maximum;
								if (detectorCurvePictureBox != null)
								{
									this.detectorCurvePictureBox.haveToReArrangeLayOut.Set();
									this.detectorCurvePictureBox.Refresh();
								}
								gf.Clip = regionBackup;
								gf.Transform = matrix_Backup;
								return false;
							}
							old_MeasuredString = measuredString;
							drawn_Current = true;
						}
					}
					// Tick marks are drawn only for labels that were drawn, each partitionLen
					// long. A left axis draws them against its right edge and a right axis against
					// its left edge.
					if (drawn_Current == true)
					{
						if (AxisLocatedLeft == true)
						{
							gf.DrawLine(new Pen(new SolidBrush(AxisColor), 1), axis_Partition_X, response, axis_Bottom_X, response);
						}
						else
						{
							gf.DrawLine(new Pen(new SolidBrush(AxisColor), 1), axis_Partition_X, response, axis_Partition_X + partitionLen, response);
						}
					}
				}

				if (count >= 61)
				{
					break;
				}
				if (shorterScale == false)
				{
					shorterScaleDevidedTime *= 10;
					shorterScaleStep = 0;
					shorterScale = true;
				}
				else
				{
					shorterScaleStep++;
					scale_Movement = (1F / shorterScaleDevidedTime) * shorterScaleStep;
					if (shorterScaleStep == shorterScaleDevidedTime)
					{
						break;
					}
				}
			}

			// Draws the axis line over the full strip height, then the title centred vertically at
			// the side position chosen above, using the font fitted by the first loop.
			gf.DrawLine(new Pen(new SolidBrush(AxisColor), 1), axis_Bottom_X, 0, axis_Bottom_X, rectangle.Height);
			measuredString = axisText;
			strSizef = gf.MeasureString(measuredString, fontLevel_axisTextFont);

			RectangleF rectf_AxisText = new RectangleF(axisText_X, rectangle.Height / 2 - strSizef.Width / 2, strSizef.Height, strSizef.Width);
			GraphicRelateds.DrawString_Vertical(gf, measuredString, fontLevel_axisTextFont, solidBrush, rectf_AxisText, new StringFormat(StringFormatFlags.DirectionVertical));
			fontLevel_axisTextFont.Dispose();
			fontLevel_NumberFont.Dispose();

			gf.Clip = regionBackup;
			gf.Transform = matrix_Backup;
			return true;
		}

		/// <summary>
		/// Shows the value under the pointer in the slider box. The box is 50 pixels tall with its
		/// top 50 pixels above the pointer, is half the strip wide, and sits in the half of the
		/// strip that holds the axis line.
		/// </summary>
		public void Display_PositionTip(Point point)
		{
			DetectorDataList detectorDataList = (DetectorDataList)Get_ParentObject("DetectorDataList");
			bool toStopDrawIfNoData = false;
			// Any exception inside is swallowed, so a failed update just leaves the tip as it was.
			try
			{
				if (detectorCurvePictureBox == null)
				{
					return;
				}
				Graphics g = null;

				Rectangle rect = new Rectangle(0, 0, 0, 0);
				SolidBrush brush_Rect = null;
				Pen pen_Rect = null;
				// Keeps the box from going above the control. For example, a pointer at y 30 puts
				// the box at 0 rather than -20.
				int pointYBy50 = point.Y - 50;
				if (point.Y - 50 < 0)
				{
					pointYBy50 = 0;
				}
				if (toStopDrawIfNoData == false)
				{
					this.pictureBox_Slider.Visible = true;
					if (AxisLocatedLeft == true)
					{
						this.pictureBox_Slider.Location = new Point(this.locatedRectangle.Left + this.locatedRectangle.Width / 2 + 1, pointYBy50);
					}
					else
					{
						this.pictureBox_Slider.Location = new Point(this.locatedRectangle.Left + 1, pointYBy50);
					}
					this.pictureBox_Slider.Size = new Size(this.locatedRectangle.Width / 2 - 1, 50);
					// Refresh repaints the box first. The outline and text are then drawn straight
					// onto it through CreateGraphics, so they last only until the box's next
					// repaint.
					this.pictureBox_Slider.Refresh();
					rect = new Rectangle(0, 0, pictureBox_Slider.ClientRectangle.Width - 1, pictureBox_Slider.ClientRectangle.Height - 1);
					g = pictureBox_Slider.CreateGraphics();
					brush_Rect = new SolidBrush(this.AxisColor);
					pen_Rect = new Pen(brush_Rect, 1);
					g.DrawRectangle(pen_Rect, rect);
				}

				// The pointer's y, made relative to the strip top, is turned back into a value and
				// rounded with the same rule as the axis labels.
				float scale = GetPointedValue(point.Y - locatedRectangle.Top);
				float float_value = scale;
				int roundingDigits = 3;
				while (scale != 0)
				{
					float_value = (float)Math.Round(scale, roundingDigits);
					if (float_value != 0)
					{
						break;
					}
					roundingDigits += 2;
				}
				if (toStopDrawIfNoData == false)
				{
					if (this.pictureBox_Slider_Font != null)
					{
						this.pictureBox_Slider_Font.Dispose();
					}
					// The previous fitted font is disposed before a new one is fitted to the box,
					// so only one such font is held at a time.
					this.pictureBox_Slider_Font = GraphicRelateds.CalculateFontHeightAndWidth(g, float_value.ToString(),
						rect.Height, rect.Width);
					GraphicRelateds.DrawString_Vertical(g, float_value.ToString(), pictureBox_Slider_Font,
						brush_Rect, rect, new StringFormat(StringFormatFlags.DirectionVertical));
					pen_Rect.Dispose();
					brush_Rect.Dispose();
					g.Dispose();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Hides the tip box but keeps it for the next Display_PositionTip call. Errors are
		/// swallowed.
		/// </summary>
		public void Invisible_PositionTip()
		{
			try
			{
				if (detectorCurvePictureBox == null)
				{
					return;
				}
				this.pictureBox_Slider.Visible = false;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sets the range from a rubber-band selection: its bottom edge becomes begin and its top
		/// edge end, since begin maps to the strip bottom. Both edges are converted with the old
		/// mapping, because the setters do not refresh it. For example, with 0..10 over 200 pixels
		/// and the strip top at 0, a selection from y 50 to 150 gives 2.5..7.5.
		/// </summary>
		public void UpdateDisplayedDataRange(Rectangle selectedRectangle)
		{
			DisplayedBegin = GetPointedValue(selectedRectangle.Bottom - locatedRectangle.Top);
			DisplayedEnd = GetPointedValue(selectedRectangle.Top - locatedRectangle.Top);
		}

		/// <summary>
		/// Rescales the window. Below 1, begin stays fixed and the width is scaled, so 0..8 with
		/// factor 0.5 becomes 0..4. Above 1, the end is raised by the old width times the factor. A
		/// factor of exactly 1 changes nothing. The mapping is then refreshed.
		/// </summary>
		public void ExpandDisplayedDataRange(float factor)
		{
			float displayedRange = displayedEnd - displayedBegin;
			displayedRange *= factor;
			if (factor < 1)
			{
				DisplayedEnd = displayedBegin + displayedRange;
			}
			else if (factor > 1)
			{
				DisplayedEnd = displayedEnd + displayedRange;
			}
			UpdateMappingData();
		}

		/// <summary>
		/// Shifts the window by displacement value units, keeping its width, and refreshes the
		/// mapping. For example, 0..10 moved by 2 shows 2..12.
		/// </summary>
		public void TranslateDisplayedDataRange(float displacement)
		{
			DisplayedBegin = displayedBegin + displacement;
			DisplayedEnd = displayedEnd + displacement;
			UpdateMappingData();
		}

		/// <summary>
		/// Builds the value-to-y map so that displayedBegin lands on y = Height (the bottom) and
		/// displayedEnd on y = 0 (the top). With Height 200 and 0..10, the factor is 200 / (0 - 10)
		/// = -20 and the displace is 200, so value 5 maps to 100. A zero-width range gets factor 1
		/// instead of a division by zero.
		/// </summary>
		public void UpdateMappingData()
		{
			if (displayedEnd - displayedBegin != 0)
			{
				mappingFactor = (locatedRectangle.Height) / (displayedBegin - displayedEnd);
			}
			else
			{
				mappingFactor = 1;
			}
			mappingDisplace = locatedRectangle.Height - mappingFactor * displayedBegin;
		}

		/// <summary>
		/// Converts a value to a local y. With the example mapping, 2.5 gives -20 * 2.5 + 200 =
		/// 150.
		/// </summary>
		public float GetMappedDisplayedValue(float rawValue)
		{
			return mappingFactor * rawValue + mappingDisplace;
		}

		/// <summary>
		/// Inverse of GetMappedDisplayedValue: with the example mapping, y 50 gives (50 - 200) /
		/// -20 = 7.5. A zero factor, for example from a strip of height 0, returns 0 instead of
		/// dividing.
		/// </summary>
		public float GetPointedValue(float pointed_Y)
		{
			if (mappingFactor != 0)
			{
				return (pointed_Y - mappingDisplace) / mappingFactor;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Loads the scroll bar from the value extent and the current window. If the window is
		/// wider than the extent, empty, or has an end outside the bar limits, the range is reset
		/// to fixed bounds and false is returned. In that case Value and the step sizes are left
		/// untouched.
		/// </summary>
		public bool SetData_vScrollBar()
		{
			// The limits are the extent truncated toward zero; for example, -16.5 becomes -16.
			vScrollBar.Maximum = (int)maximum;
			vScrollBar.Minimum = (int)minimum;
			float value = displayedEnd - displayedBegin;
			if (value > maximum - minimum || value == 0 || 
				(int)displayedBegin < vScrollBar.Minimum || (int)displayedBegin > vScrollBar.Maximum ||
				(int)displayedEnd > vScrollBar.Maximum || (int)displayedEnd < vScrollBar.Minimum)
			{
				this.DisplayedBegin = -2;
				this.DisplayedEnd = 16;
				return false;
			}

			// The bar holds the negated begin, which vScrollBar_Scroll negates back; for example,
			// begin -2 gives a value of 2.
			vScrollBar.Value = -(int)displayedBegin;

			value = displayedEnd - displayedBegin;
			// Step sizes follow the window width: above 8 units they are 2 and 6, above 4 units 1
			// and 3, otherwise 1 and 1. A width of 6 therefore gives 1 and 3.
			if (value > 8)
			{
				vScrollBar.SmallChange = 2;
				vScrollBar.LargeChange = 6;
			}
			else if (value > 4)
			{
				vScrollBar.SmallChange = 1;
				vScrollBar.LargeChange = 3;
			}
			else
			{
				vScrollBar.SmallChange = 1;
				vScrollBar.LargeChange = 1;
			}
			return true;
		}

		/// <summary>
		/// Keeps the window width and moves begin to the negated bar value; for example, bar value
		/// 3 with width 10 shows -3..7. The picture box is then told to redo its layout and
		/// repaint, since the mapping changed.
		/// </summary>
		public void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			float temHeight = displayedEnd - displayedBegin;
			DisplayedBegin = -vScrollBar.Value;
			DisplayedEnd = displayedBegin + temHeight;

			if (detectorCurvePictureBox != null)
			{
				this.detectorCurvePictureBox.haveToReArrangeLayOut.Set();
				this.detectorCurvePictureBox.Refresh();
			}
		}

		/// <summary>
		/// Halves the window width above a fixed begin through ExpandDisplayedDataRange, then asks
		/// the picture box for a new layout and a repaint.
		/// </summary>
		public void simpleButton_ZoomIn_Click(object sender, EventArgs e)
		{
			this.ExpandDisplayedDataRange(0.5f);
			if (detectorCurvePictureBox != null)
			{
				this.detectorCurvePictureBox.haveToReArrangeLayOut.Set();
				this.detectorCurvePictureBox.Refresh();
			}
		}

		/// <summary>
		/// Widens the window through ExpandDisplayedDataRange with factor 2, then asks the picture
		/// box for a new layout and a repaint.
		/// </summary>
		public void simpleButton_ZoomOut_Click(object sender, EventArgs e)
		{
			this.ExpandDisplayedDataRange(2f);
			if (detectorCurvePictureBox != null)
			{
				this.detectorCurvePictureBox.haveToReArrangeLayOut.Set();
				this.detectorCurvePictureBox.Refresh();
			}
		}

		/// <summary>
		/// Draws the curve and its peaks into the painted area and, when requested, rebuilds each
		/// peak's hit-test paths for later mouse handling. It holds this curve's mutex for the
		/// whole call and the detector data list's mutex while reading points and peaks. The
		/// caller's clip and transform are restored at the end.
		/// </summary>
		public void DisplayCurve(Graphics gf, Rectangle clippedRectangle, DetectorData mainDetectorData, Rectangle primaryScreen_Bounds)
		{
			this.tobeExclusivelyUsed.WaitOne();
			DisplayedCurveList displayedCurveList = (DisplayedCurveList)this.Get_ParentObject("DisplayedCurveList");
			Pen axisColorPen = new Pen(new SolidBrush(AxisColor), CurveLineWidth);
			Pen redPen = new Pen(new SolidBrush(Color.Red), 1);
			Pen normalPen = new Pen(new SolidBrush(AxisColor), 1);
			Pen baseLinePen = null;
			// The painted rectangle in coordinates relative to the list's area, the same frame
			// used by the list's translateMatrix and by the peak paths.
			Rectangle rectangle_Clip = new Rectangle(clippedRectangle.Left - displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height);

			UpdateMappingData();
			displayedCurveList.displayedTimeAxis.UpdateMappingData();
			// These locals hold the time range visible in the painted area, and displayedEnd here
			// shadows the field of the same name. Every later use of displayedEnd in this method
			// means this time bound, not the axis value range.
			float dispayedBegin = displayedCurveList.displayedTimeAxis.GetPointedValue(rectangle_Clip.Left);
			float displayedEnd = displayedCurveList.displayedTimeAxis.GetPointedValue(rectangle_Clip.Left + rectangle_Clip.Width);
			Region regionBackup = gf.Clip;
			Matrix matrix_Backup = gf.Transform;
			gf.Transform = displayedCurveList.translateMatrix;
			// Clamps the painted rectangle to the list's area. Only the left edge moves here; the
			// next check trims the width if the rectangle then overruns the right edge.
			if (clippedRectangle.X < displayedCurveList.locatedRectangle.Left)
			{
				clippedRectangle.X = displayedCurveList.locatedRectangle.Left;
			}
			if (clippedRectangle.X + clippedRectangle.Width > displayedCurveList.locatedRectangle.Right)
			{
				clippedRectangle.Width = displayedCurveList.locatedRectangle.Right - clippedRectangle.Left;
			}

			if (clippedRectangle.Y < displayedCurveList.locatedRectangle.Top)
			{
				clippedRectangle.Y = displayedCurveList.locatedRectangle.Top;
			}
			if (clippedRectangle.Y + clippedRectangle.Height > displayedCurveList.locatedRectangle.Bottom)
			{
				clippedRectangle.Height = displayedCurveList.locatedRectangle.Bottom - clippedRectangle.Top;
			}
			gf.Clip = new Region(new Rectangle(clippedRectangle.Left - displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height));
			// Every segment below passes through this clipper, built on the same rectangle as the
			// Graphics clip, before it is drawn or added to a path.
			CEO_RectangleClip cEO_RectangleClip = new CEO_RectangleClip(clippedRectangle.Left - displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height);

			DetectorDataList detectorDataList = (DetectorDataList)mainDetectorData.parent;
			DetectorData detectorData = null;
			if (this.detectorCurvePictureBox != null)
			{
				detectorData = detectorDataList[IndexInList];
			}
			else
			{
				SampleRun sampleRun = (SampleRun)mainDetectorData.Get_ParentObject("SampleRun");
				detectorData = detectorDataList[IndexInList];
			}
			this.sourceObject = detectorData;
			// Guards the point and peak reads that follow.
			detectorDataList.tobeExclusivelyUsed.WaitOne();
			DetectorPointList detectorPointList = detectorData.detectorPointList;
			DetectorPoint newDetectorPoint = null;
			DetectorPoint oldDetectorPoint = null;
			PointF pointTemp = new PointF(0, 0);
			bool toEndDrawing = false;
			PointF point0ForCurve;
			PointF point1ForCurve;
			PointF pointSwap;
			// Walks consecutive point pairs. Pairs wholly before the visible time window are
			// skipped, and the walk stops at the first pair wholly after it, which relies on the
			// points being in ascending time order. A pair that straddles either edge is still
			// drawn, so the line reaches the border.
			for (int i = 0; i < detectorPointList.Count; i++)
			{
				newDetectorPoint = detectorPointList[i];
				if (oldDetectorPoint == null)
				{
					oldDetectorPoint = newDetectorPoint;
					continue;
				}
				if (oldDetectorPoint.Time < dispayedBegin && newDetectorPoint.Time < dispayedBegin)
				{
					oldDetectorPoint = newDetectorPoint;
					continue;
				}
				if (newDetectorPoint.Time > displayedEnd && oldDetectorPoint.Time > displayedEnd)
				{
					break;
				}
				point0ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(oldDetectorPoint.Time), this.GetMappedDisplayedValue(oldDetectorPoint.Response));
				point1ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(newDetectorPoint.Time), this.GetMappedDisplayedValue(newDetectorPoint.Response));
				cEO_RectangleClip.GetClippedLineToDraw(ref point0ForCurve, ref point1ForCurve, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics);
				// An exception from one segment's draw is ignored, and the walk goes on with the
				// next pair.
				try
				{
					gf.DrawLine(axisColorPen, point0ForCurve.X, point0ForCurve.Y, point1ForCurve.X, point1ForCurve.Y);
				}
				catch
				{
				}
				oldDetectorPoint = newDetectorPoint;
			}
			// This thread already owns the mutex, so this call returns at once and raises its
			// ownership count by one.
			detectorDataList.tobeExclusivelyUsed.WaitOne();

			for (int i = 0; i < detectorData.peakList.Count; i++)
			{
				Peak currentPeakOfList = detectorData.peakList[i];

				// Baseline pieces are drawn only for Filtered peaks, and only while
				// PeakBaseLineDisplayed is on.
				if (currentPeakOfList.function == Peak.enum_SupportedFunctions.Filtered)
				{
					baseLinePen = redPen;
				}
				else
				{
					baseLinePen = normalPen;
				}

				// The peak's begin and end indices point into detectorPointList, and their times
				// give the peak's horizontal extent.
				float time_Begin = detectorPointList[currentPeakOfList.indexInMatrix_Begin].Time;
				float time_End = detectorPointList[currentPeakOfList.indexInMatrix_End].Time;

				// A peak wholly outside the visible time window is not drawn. If paths are being
				// rebuilt, its old ones are cleared, so a shape from an earlier view cannot be hit
				// after scrolling.
				if ((time_Begin < dispayedBegin && time_End < dispayedBegin) || (time_End > displayedEnd && time_Begin > displayedEnd))
				{
					if (haveToFillGraphPathOfPeaks.WaitOne(0, true) || currentPeakOfList.haveToFillGraphPath == true)
					{
						currentPeakOfList.ClearGraphicsPaths();
					}
					continue;
				}

				// A rebuild runs when the curve-wide event is signalled (WaitOne(0, true) only
				// tests it) or when this peak asked for one. CreateGraphicsPaths starts fresh
				// paths, which the steps below fill.
				if (haveToFillGraphPathOfPeaks.WaitOne(0, true) || currentPeakOfList.haveToFillGraphPath == true)
				{
					currentPeakOfList.CreateGraphicsPaths();
				}

				newDetectorPoint = null;
				oldDetectorPoint = null;
				toEndDrawing = false;
				// The first part of the boundary follows the curve from the peak's begin point to
				// its end point, with the same window skipping as the main curve.
				for (int j = currentPeakOfList.indexInMatrix_Begin; j <= currentPeakOfList.indexInMatrix_End; j++)
				{
					newDetectorPoint = detectorPointList[j];
					if (oldDetectorPoint == null)
					{
						oldDetectorPoint = newDetectorPoint;
						continue;
					}
					if (oldDetectorPoint.Time < dispayedBegin && newDetectorPoint.Time < dispayedBegin)
					{
						oldDetectorPoint = newDetectorPoint;
						continue;
					}
					if (newDetectorPoint.Time > displayedEnd && oldDetectorPoint.Time > displayedEnd)
					{
						break;
					}
					PointF point0ForBoundary = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(oldDetectorPoint.Time), this.GetMappedDisplayedValue(oldDetectorPoint.Response));
					PointF point1ForBoundary = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(newDetectorPoint.Time), this.GetMappedDisplayedValue(newDetectorPoint.Response));
					cEO_RectangleClip.GetClippedLineToDraw(ref point0ForBoundary, ref point1ForBoundary, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics);
					if (haveToFillGraphPathOfPeaks.WaitOne(0, true) || currentPeakOfList.haveToFillGraphPath == true)
					{
						currentPeakOfList.graphicsPath_Boundary.AddLine(point0ForBoundary, point1ForBoundary);
					}
					oldDetectorPoint = newDetectorPoint;
				}

				// Right edge: a vertical line at the end time, from the curve point to the
				// baseline end, plus a grab circle of radius graphicsPath_BaselineEdgesRadious
				// around the baseline end.
				toEndDrawing = false;
				point0ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End), this.GetMappedDisplayedValue(detectorPointList[currentPeakOfList.indexInMatrix_End].Response));
				point1ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End), this.GetMappedDisplayedValue(currentPeakOfList.baseLineEndResponse));
				cEO_RectangleClip.GetClippedLineToDraw(ref point0ForCurve, ref point1ForCurve, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.BaseLineSection_Right);
				if (currentPeakOfList.function == Peak.enum_SupportedFunctions.Filtered)
				{
					if (PeakBaseLineDisplayed == true)
					{
						try
						{
							gf.DrawLine(baseLinePen, point0ForCurve.X, point0ForCurve.Y, point1ForCurve.X, point1ForCurve.Y);
						}
						catch
						{
						}
					}
				}
				if (haveToFillGraphPathOfPeaks.WaitOne(0, true) || currentPeakOfList.haveToFillGraphPath == true)
				{
					currentPeakOfList.graphicsPath_Boundary.AddLine(point0ForCurve, point1ForCurve);
					currentPeakOfList.graphicsPath_BaselineRight.AddEllipse(new RectangleF(point1ForCurve.X - Peak.graphicsPath_BaselineEdgesRadious, point1ForCurve.Y - Peak.graphicsPath_BaselineEdgesRadious, Peak.graphicsPath_BaselineEdgesRadious * 2, Peak.graphicsPath_BaselineEdgesRadious * 2));
				}

				// The baseline from begin to end is swapped so the boundary path runs from end
				// back to begin. This keeps the boundary one continuous loop: curve forward, right
				// edge, baseline back, left edge.
				toEndDrawing = false;
				point0ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin), this.GetMappedDisplayedValue(currentPeakOfList.baseLineBeginResponse));
				point1ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End), this.GetMappedDisplayedValue(currentPeakOfList.baseLineEndResponse));
				cEO_RectangleClip.GetClippedLineToDraw(ref point0ForCurve, ref point1ForCurve, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics);
				pointSwap = point0ForCurve;
				point0ForCurve = point1ForCurve;
				point1ForCurve = pointSwap;
				if (currentPeakOfList.function == Peak.enum_SupportedFunctions.Filtered)
				{
					if (PeakBaseLineDisplayed == true)
					{
						try
						{
							gf.DrawLine(baseLinePen, point0ForCurve.X, point0ForCurve.Y, point1ForCurve.X, point1ForCurve.Y);
						}
						catch
						{
						}
					}
				}
				if (haveToFillGraphPathOfPeaks.WaitOne(0, true) || currentPeakOfList.haveToFillGraphPath == true)
				{
					currentPeakOfList.graphicsPath_Boundary.AddLine(point0ForCurve, point1ForCurve);
				}

				// Left edge: from the baseline begin to the curve's begin point, which closes the
				// loop, plus a grab circle around the baseline begin.
				toEndDrawing = false;
				point0ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin), this.GetMappedDisplayedValue(currentPeakOfList.baseLineBeginResponse));
				point1ForCurve = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin), this.GetMappedDisplayedValue(detectorPointList[currentPeakOfList.indexInMatrix_Begin].Response));
				cEO_RectangleClip.GetClippedLineToDraw(ref point0ForCurve, ref point1ForCurve, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.BaseLineSection_Left);
				if (currentPeakOfList.function == Peak.enum_SupportedFunctions.Filtered)
				{
					if (PeakBaseLineDisplayed == true)
					{
						try
						{
							gf.DrawLine(baseLinePen, point0ForCurve.X, point0ForCurve.Y, point1ForCurve.X, point1ForCurve.Y);
						}
						catch
						{
						}
					}
				}
				if (haveToFillGraphPathOfPeaks.WaitOne(0, true) || currentPeakOfList.haveToFillGraphPath == true)
				{
					currentPeakOfList.graphicsPath_Boundary.AddLine(point0ForCurve, point1ForCurve);
					currentPeakOfList.graphicsPath_BaselineLeft.AddEllipse(new RectangleF(point0ForCurve.X - Peak.graphicsPath_BaselineEdgesRadious, point0ForCurve.Y - Peak.graphicsPath_BaselineEdgesRadious, Peak.graphicsPath_BaselineEdgesRadious * 2, Peak.graphicsPath_BaselineEdgesRadious * 2));
				}

				// Selected peaks are filled blue and coloured peaks with their own colour. The
				// fill uses the stored boundary path, so it matches the view only if that path was
				// rebuilt for it.
				if (currentPeakOfList.Selected == true)
				{
					gf.FillPath(new SolidBrush(Color.Blue), currentPeakOfList.graphicsPath_Boundary);
				}
				else if (currentPeakOfList.Colored == true)
				{
					gf.FillPath(new SolidBrush(currentPeakOfList.Color), currentPeakOfList.graphicsPath_Boundary);
				}

				// Outlines and edge circles appear only when their _Drawed flags are set, which
				// CheckToDisplayPeak_DrawPath and MoveBaseLine do. Filtered peaks use a red
				// 2-pixel pen and the others yellow, and edge circles are drawn only for Filtered
				// peaks.
				Pen red2Pen = new Pen(new SolidBrush(Color.Red), 2);
				Pen yellowPen = new Pen(new SolidBrush(Color.Yellow), 1);
				Pen outlinePen = null;
				if (currentPeakOfList.function == Peak.enum_SupportedFunctions.Filtered)
				{
					outlinePen = red2Pen;
				}
				else
				{
					outlinePen = yellowPen;
				}

				if (currentPeakOfList.graphicsPath_Boundary_Drawed == true)
				{
					gf.DrawPath(outlinePen, currentPeakOfList.graphicsPath_Boundary);
				}
				if (currentPeakOfList.function == Peak.enum_SupportedFunctions.Filtered)
				{
					if (currentPeakOfList.graphicsPath_Boundary_Drawed == true || currentPeakOfList.graphicsPath_BaselineLeft_Drawed == true)
					{
						gf.DrawPath(outlinePen, currentPeakOfList.graphicsPath_BaselineLeft);
					}
					if (currentPeakOfList.graphicsPath_Boundary_Drawed == true || currentPeakOfList.graphicsPath_BaselineRight_Drawed == true)
					{
						gf.DrawPath(outlinePen, currentPeakOfList.graphicsPath_BaselineRight);
					}
					// The peak label is placed between the y of the peak's maximum point and its
					// minimum point, and only when that span overlaps the strip height. It is
					// drawn only if it meets the painted area, but its path is rebuilt regardless.
					if (PeakDataDisplayed == true)
					{
						PointF point0 = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorPointList[currentPeakOfList.indexInMatrix_Min].Time), this.GetMappedDisplayedValue(detectorPointList[currentPeakOfList.indexInMatrix_Min].Response));
						PointF point1 = new PointF(displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorPointList[currentPeakOfList.indexInMatrix_Max].Time), this.GetMappedDisplayedValue(detectorPointList[currentPeakOfList.indexInMatrix_Max].Response));
						RectangleF rectangleF_Row = new RectangleF(0, 0, this.locatedRectangle.Width, this.locatedRectangle.Height);
						if ((point1.Y <= 0 && point0.Y >= 0) || (point1.Y <= this.locatedRectangle.Height && point0.Y >= this.locatedRectangle.Height) || (point1.Y >= 0 && point0.Y <= this.locatedRectangle.Height))
						{
							int y_Beg = (int)point1.Y;
							int y_Fin = (int)point0.Y;
							string peakLabel = "";
							Font fontLevel_Peak = GraphicRelateds.CalculateVerticalPeakFontHeight(gf, currentPeakOfList, this.locatedRectangle.Height, ref y_Beg, ref y_Fin, primaryScreen_Bounds, this, ref peakLabel);
							SolidBrush solidBrush = new SolidBrush(this.AxisColor);
							// The label box starts half a font size left of the maximum point and
							// is two font sizes wide; for example, a 10 pt font at x 100 spans 95
							// to 115.
							RectangleF rectf_PeakData = new RectangleF(point1.X - fontLevel_Peak.Size / 2, y_Beg, fontLevel_Peak.Size * 2, y_Fin - y_Beg);
							Rectangle rectanlge_Peak = new Rectangle((int)(point1.X - fontLevel_Peak.Size / 2), y_Beg, (int)(fontLevel_Peak.Size * 2), y_Fin - y_Beg);
							if (rectangle_Clip.IntersectsWith(rectanlge_Peak) == true)
							{
								gf.DrawString(peakLabel, fontLevel_Peak, solidBrush, rectf_PeakData, new StringFormat(StringFormatFlags.DirectionVertical));
							}
							if (haveToFillGraphPathOfPeaks.WaitOne(0, true) || currentPeakOfList.haveToFillGraphPath == true)
							{
								currentPeakOfList.graphicsPath_PeakData.AddString(peakLabel, fontLevel_Peak.FontFamily, (int)fontLevel_Peak.Style, fontLevel_Peak.Size, rectf_PeakData, new StringFormat(StringFormatFlags.DirectionVertical));
							}
						}
					}
				}

				// A per-peak rebuild request is served once and then cleared. The curve-wide event
				// is reset only after the loop.
				if (currentPeakOfList.haveToFillGraphPath == true)
				{
					currentPeakOfList.haveToFillGraphPath = false;
				}
			}
			// Two releases match the two WaitOne calls above.
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
			gf.Clip = regionBackup;
			gf.Transform = matrix_Backup;
			// The curve-wide rebuild request is reset only after every peak has had its turn, so
			// one draw serves it completely.
			if (haveToFillGraphPathOfPeaks.WaitOne(0, true) == true)
			{
				haveToFillGraphPathOfPeaks.Reset();
			}

			// Records the range used by this draw in the two recent-value lists, creating them on
			// first use.
			if (displayedBegin_RecentList == null)
			{
				displayedBegin_RecentList = new IndexedFloatValueList(null);
				displayedEnd_RecentList = new IndexedFloatValueList(null);
			}
			displayedBegin_RecentList.Add(new IndexedFloatValue(displayedBegin_RecentList, DisplayedBegin), 5);
			displayedEnd_RecentList.Add(new IndexedFloatValue(displayedEnd_RecentList, DisplayedEnd), 5);
			tobeExclusivelyUsed.ReleaseMutex();
		}

		/// <summary>
		/// Adds a Filtered peak at the click when the click is near the curve and not on an
		/// existing peak. It returns true only when a peak was added. A click on an existing peak
		/// puts that peak into selectedObjectList and returns false. Each exit restores the
		/// Graphics state and releases the data list mutex if it was taken.
		/// </summary>
		public bool CheckToAddNewPeakToPointedDetectorData(Graphics gf, Rectangle clippedRectangle, DetectorData mainDetectorData, Point point, SelectedObjectList selectedObjectList)
		{
			if (detectorCurvePictureBox == null)
				return false;
			// Moves the point left and up by half the size of the add-peak cursor.
			point.X = point.X - detectorCurvePictureBox.cursor_NewPeak.Size.Width / 2;
			point.Y = point.Y - detectorCurvePictureBox.cursor_NewPeak.Size.Height / 2;
			Rectangle rectangle_Clip = new Rectangle(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height);
			UpdateMappingData();
			mainDetectorData.displayedCurveList.displayedTimeAxis.UpdateMappingData();
			float dispayedBegin = mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(rectangle_Clip.Left);
			// As in DisplayCurve, these locals hold the visible time window, and displayedEnd
			// shadows the field.
			float displayedEnd = mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(rectangle_Clip.Left + rectangle_Clip.Width);

			Region regionBackup = gf.Clip;
			Matrix matrix_Backup = gf.Transform;
			gf.Transform = mainDetectorData.displayedCurveList.translateMatrix;

			if (clippedRectangle.X < mainDetectorData.displayedCurveList.locatedRectangle.Left)
			{
				clippedRectangle.X = mainDetectorData.displayedCurveList.locatedRectangle.Left;
			}
			if (clippedRectangle.X + clippedRectangle.Width > mainDetectorData.displayedCurveList.locatedRectangle.Right)
			{
				clippedRectangle.Width = mainDetectorData.displayedCurveList.locatedRectangle.Right - clippedRectangle.Left;
			}
			if (clippedRectangle.Y < mainDetectorData.displayedCurveList.locatedRectangle.Top)
			{
				clippedRectangle.Y = mainDetectorData.displayedCurveList.locatedRectangle.Top;
			}
			if (clippedRectangle.Y + clippedRectangle.Height > mainDetectorData.displayedCurveList.locatedRectangle.Bottom)
			{
				clippedRectangle.Height = mainDetectorData.displayedCurveList.locatedRectangle.Bottom - clippedRectangle.Top;
			}
			gf.Clip = new Region(new Rectangle(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height));
			CEO_RectangleClip cEO_RectangleClip = new CEO_RectangleClip(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height);
			Rectangle displayedTimeAxisLocatedRectangle = mainDetectorData.displayedCurveList.displayedTimeAxis.locatedRectangle;
			// The mouse point, made relative to the time axis and this strip, is turned into data
			// values and mapped back. With non-zero factors this gives the point in the same pixel
			// frame as the mapped values, and therefore the same frame as the peak paths.
			PointF pointedValue = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(point.X - displayedTimeAxisLocatedRectangle.Left), this.GetPointedValue(point.Y - this.locatedRectangle.Top));
			PointF pointF_displayedCurveList_MappedPoint = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(pointedValue.X), this.GetMappedDisplayedValue(pointedValue.Y));

			DetectorDataList detectorDataList = (DetectorDataList)mainDetectorData.parent;
			DetectorData detectorData = null;
			if (this.detectorCurvePictureBox != null)
			{
				SampleRun sampleRun = (SampleRun)this.Get_ParentObject("SampleRun");
				detectorData = sampleRun.detectorDataList[IndexInList];
			}
			else
			{
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				return false;
			}
			this.sourceObject = detectorData;

			DetectorPointList detectorPointList = detectorData.detectorPointList;

			// Taken after the early exit for a missing picture box, so that exit has nothing to
			// release.
			detectorDataList.tobeExclusivelyUsed.WaitOne();

			// Every peak whose boundary contains the point goes into the selection. A non-empty
			// selection afterwards means the click was on a peak, so no new peak is made.
			if (detectorCurvePictureBox != null && CurveDisplayed == true)
			{
				for (int i = 0; i < detectorData.peakList.Count; i++)
				{
					Peak temPeak = detectorData.peakList[i];
					if (temPeak.graphicsPath_Boundary != null && temPeak.graphicsPath_Boundary.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
					{
						selectedObjectList.Add(new SelectedObject(selectedObjectList, temPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak.ToString()));
					}
				}
			}
			else
			{
				detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				return false;
			}

			if (selectedObjectList.Count > 0)
			{
				detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				SampleRunForm sampleRunForm = (SampleRunForm)this.Get_ParentObject("SampleRunForm");
				return false;
			}

			DetectorPoint newDetectorPoint = null;
			DetectorPoint oldDetectorPoint = null;
			PointF pointTemp = new PointF(0, 0);
			bool toEndDrawing = false;
			// Builds the visible curve as a path and widens it with a 50-unit pen, which gives a
			// hit band about 25 units on either side of the line. The click counts as being on the
			// curve only inside that band.
			GraphicsPath graphicsPath = new GraphicsPath();
			for (int i = 0; i < detectorPointList.Count; i++)
			{
				newDetectorPoint = detectorPointList[i];
				if (oldDetectorPoint == null)
				{
					oldDetectorPoint = newDetectorPoint;
					continue;
				}
				if (oldDetectorPoint.Time < dispayedBegin && newDetectorPoint.Time < dispayedBegin)
				{
					oldDetectorPoint = newDetectorPoint;
					continue;
				}
				if (newDetectorPoint.Time > displayedEnd && oldDetectorPoint.Time > displayedEnd)
				{
					break;
				}
				PointF point0 = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(oldDetectorPoint.Time), this.GetMappedDisplayedValue(oldDetectorPoint.Response));
				PointF point1 = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(newDetectorPoint.Time), this.GetMappedDisplayedValue(newDetectorPoint.Response));
				cEO_RectangleClip.GetClippedLineToDraw(ref point0, ref point1, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics);
				graphicsPath.AddLine(point0, point1);
				oldDetectorPoint = newDetectorPoint;
			}
			graphicsPath.Widen(new Pen(new SolidBrush(Color.Black), 50));
			if (graphicsPath.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
			{
				// The index of the point nearest the click time, plus a candidate begin five edge
				// radii further left.
				PointF basePoint = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(point.X - mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX), this.GetPointedValue(point.Y));
				int min_Begin_Matrix_Index = detectorPointList.GetNerestIndexInMatrix_Time(basePoint.X);
				PointF newPeakBegin = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(point.X - mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX - Peak.graphicsPath_BaselineEdgesRadious * 5), this.GetPointedValue(point.Y));
				int max_Begin_Matrix_Index = detectorPointList.GetNerestIndexInMatrix_Time(newPeakBegin.X);
				// Scans peaks from the last one backwards for the nearest peak that ends before
				// the clicked index. If the candidate begin falls on or before that peak's end, it
				// moves to the next point. For example, with the click nearest index 100, a
				// candidate begin of 80 and an earlier peak ending at 90, the begin becomes 91.
				for (int i = detectorData.peakList.Count - 1; i >= 0; i--)
				{
					Peak tempOldPeak = detectorData.peakList[i];
					if (tempOldPeak.indexInMatrix_End < min_Begin_Matrix_Index)
					{
						if (max_Begin_Matrix_Index > tempOldPeak.indexInMatrix_End)
						{
							break;
						}
						else
						{
							max_Begin_Matrix_Index = tempOldPeak.indexInMatrix_End + 1;
							break;
						}
					}
				}
				int foundIndex = -1;
				// Candidate end five radii to the right of the click. The first peak that starts
				// after the clicked index caps it at one point before its own begin and marks
				// where the new peak is inserted. For example, a candidate end of 120 with the
				// next peak beginning at 115 gives 114, inserted before that peak, which keeps
				// peakList in time order.
				PointF newPeakEnd = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(point.X - mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX + Peak.graphicsPath_BaselineEdgesRadious * 5), this.GetPointedValue(point.Y));
				int min_End_Matrix_Index = detectorPointList.GetNerestIndexInMatrix_Time(newPeakEnd.X);
				for (int i = 0; i < detectorData.peakList.Count; i++)
				{
					Peak tempNewPeak = detectorData.peakList[i];
					if (tempNewPeak.indexInMatrix_Begin > min_Begin_Matrix_Index)
					{
						if (min_End_Matrix_Index >= tempNewPeak.indexInMatrix_Begin)
						{
							min_End_Matrix_Index = tempNewPeak.indexInMatrix_Begin - 1;
						}
						foundIndex = i;
						break;
					}
				}
				// The baseline runs between the curve's own responses at the chosen indices. Basic
				// data is computed next, and then the percentage area and height of all Filtered
				// peaks are refreshed, since one more peak changes every share.
				Peak newPeak = new Peak(detectorData.peakList);
				newPeak.indexInMatrix_Begin = max_Begin_Matrix_Index;
				newPeak.baseLineBeginResponse = detectorPointList[newPeak.indexInMatrix_Begin].Response;
				newPeak.indexInMatrix_End = min_End_Matrix_Index;
				newPeak.baseLineEndResponse = detectorPointList[newPeak.indexInMatrix_End].Response;
				newPeak.function = Peak.enum_SupportedFunctions.Filtered;
				SampleRunForm sampleRunForm = (SampleRunForm)this.Get_ParentObject("SampleRunForm");
				if (foundIndex != -1)
				{
					detectorData.peakList.Insert(foundIndex, newPeak);
				}
				else
				{
					detectorData.peakList.Add(newPeak);
				}
				PRCS.enum_BaseLineType baseLineType = PRCS.enum_BaseLineType.Baseline;
				newPeak.CalcBasicPeakData(detectorPointList, false, baseLineType);
				newPeak.function = Peak.enum_SupportedFunctions.Filtered;
				detectorData.peakList.CalcPercentAreaAndPercentHeightOfFilteredPeaks();
				detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				return true;
			}
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
			gf.Clip = regionBackup;
			gf.Transform = matrix_Backup;
			return false;
		}

		/// <summary>
		/// Handles a click. A hit on a peak's left or right grab circle adds an edge selection tied
		/// to this curve and its data; both circles can match and give two entries. Otherwise, a
		/// hit inside the boundary adds a peak selection, flips Selected when toToggleSelection is
		/// set, and invalidates that peak's column.
		/// </summary>
		public void CheckToSelectPointedObjects(Graphics gf, Rectangle clippedRectangle, DetectorData mainDetectorData, Point point, SelectedObjectList selectedObjectList, bool toToggleSelection)
		{
			Rectangle displayedTimeAxisLocatedRectangle = mainDetectorData.displayedCurveList.displayedTimeAxis.locatedRectangle;
			PointF pointedValue = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(point.X - displayedTimeAxisLocatedRectangle.Left), this.GetPointedValue(point.Y - this.locatedRectangle.Top));
			PointF pointF_displayedCurveList_MappedPoint = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(pointedValue.X), this.GetMappedDisplayedValue(pointedValue.Y));

			DetectorDataList detectorDataList = (DetectorDataList)mainDetectorData.Get_ParentObject("DetectorDataList");
			DetectorData detectorData = null;
			if (detectorCurvePictureBox != null)
			{
				SampleRun sampleRun = (SampleRun)this.Get_ParentObject("SampleRun");
				detectorData = sampleRun.detectorDataList[IndexInList];
			}
			else
			{
				return;
			}
			this.sourceObject = detectorData;

			DetectorPointList detectorPointList = detectorData.detectorPointList;

			detectorDataList.tobeExclusivelyUsed.WaitOne();

			if (this.detectorCurvePictureBox != null && CurveDisplayed == true)
			{
				for (int i = 0; i < detectorData.peakList.Count; i++)
				{
					Peak temPeak = detectorData.peakList[i];
					Rectangle rectangle_ToBeInvalidated = new Rectangle(0, 0, 0, 0);
					bool needInvalidate = false;
					bool toEnd_CheckPeaks = false;

					if (temPeak.graphicsPath_BaselineLeft != null && temPeak.graphicsPath_BaselineLeft.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
					{
						SelectedObject new_SelectedObject = new SelectedObject(selectedObjectList, temPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineLeft.ToString());
						new_SelectedObject.displayedCurve = this;
						new_SelectedObject.detectorData = detectorData;
						selectedObjectList.Add(new_SelectedObject);
						toEnd_CheckPeaks = true;
					}
					if (temPeak.graphicsPath_BaselineRight != null && temPeak.graphicsPath_BaselineRight.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
					{
						SelectedObject new_SelectedObject = new SelectedObject(selectedObjectList, temPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineRight.ToString());
						new_SelectedObject.displayedCurve = this;
						new_SelectedObject.detectorData = detectorData;
						selectedObjectList.Add(new_SelectedObject);
						toEnd_CheckPeaks = true;
					}
					// The body is tested only when no edge circle matched, so a click on an edge
					// never toggles selection.
					if (toEnd_CheckPeaks == false && temPeak.graphicsPath_Boundary != null && temPeak.graphicsPath_Boundary.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
					{
						if (toToggleSelection == true)
						{
							temPeak.Selected = !temPeak.Selected;
						}
						selectedObjectList.Add(new SelectedObject(selectedObjectList, temPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak.ToString()));
						float time_Begin = detectorPointList[temPeak.indexInMatrix_Begin].Time;
						int x_Beg = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin);

						float time_End = detectorPointList[temPeak.indexInMatrix_End].Time;
						int x_End = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End);

						// The invalidated area runs from one radius left of the peak's begin to
						// two radii past its end, over the whole control height, and the time axis
						// OffsetX turns list-relative x into control x. For example, begin 100,
						// end 160, radius 5 and offset 40 give x 135 with width 75.
						int left = x_Beg;
						if (mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix != null)
						{
							left = x_Beg + (int)mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX;
						}
						rectangle_ToBeInvalidated = new Rectangle(left - Peak.graphicsPath_BaselineEdgesRadious, this.detectorCurvePictureBox.ClientRectangle.Top, x_End - x_Beg + Peak.graphicsPath_BaselineEdgesRadious * 3, this.detectorCurvePictureBox.ClientRectangle.Height);
						needInvalidate = true;
					}
					if (needInvalidate == true)
					{
						this.detectorCurvePictureBox.Invalidate(rectangle_ToBeInvalidated);
					}
				}
			}
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
		}

		/// <summary>
		/// Drags a peak's baseline edge, chosen by selectedObject.usage, to the curve index nearest
		/// the pointer and keeps neighbouring peaks consistent. Peaks passed over are removed, and
		/// a peak the edge lands inside is trimmed to share that index. Changed and removed peaks
		/// are collected in the two ref lists, and the result is the number of selections removed
		/// minus the number added.
		/// </summary>
		public int MoveBaseLine(Graphics gf, Rectangle clippedRectangle, SelectedObject selectedObject, Point point, DetectorData mainDetectorData, Rectangle primaryScreen_Bounds
			, ref PeakList peakList_Remove_MoveBaseLine
			, ref PeakList peakList_CalcBasicPeakData_MoveBaseLine)
		{
			int toAdd = 0;
			// X is clamped to the picture box width, so dragging past either side pins the edge at
			// that side.
			if (point.X < 0)
			{
				point.X = 0;
			}
			if (point.X > this.detectorCurvePictureBox.ClientRectangle.Width)
			{
				point.X = this.detectorCurvePictureBox.ClientRectangle.Width;
			}
			Peak currentPeak = (Peak)selectedObject.selectedObject;
			Pen axisColorPen = new Pen(new SolidBrush(AxisColor), CurveLineWidth);
			Pen redPen = new Pen(new SolidBrush(Color.Red), 1);
			Rectangle rectangle_Clip = new Rectangle(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height);
			UpdateMappingData();
			mainDetectorData.displayedCurveList.displayedTimeAxis.UpdateMappingData();
			float dispayedBegin = mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(rectangle_Clip.Left);
			float displayedEnd = mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(rectangle_Clip.Left + rectangle_Clip.Width);
			Region regionBackup = gf.Clip;
			Matrix matrix_Backup = gf.Transform;
			gf.Transform = mainDetectorData.displayedCurveList.translateMatrix;
			if (clippedRectangle.X < mainDetectorData.displayedCurveList.locatedRectangle.Left)
			{
				clippedRectangle.X = mainDetectorData.displayedCurveList.locatedRectangle.Left;
			}
			if (clippedRectangle.X + clippedRectangle.Width > mainDetectorData.displayedCurveList.locatedRectangle.Right)
			{
				clippedRectangle.Width = mainDetectorData.displayedCurveList.locatedRectangle.Right - clippedRectangle.Left;
			}
			if (clippedRectangle.Y < mainDetectorData.displayedCurveList.locatedRectangle.Top)
			{
				clippedRectangle.Y = mainDetectorData.displayedCurveList.locatedRectangle.Top;
			}
			if (clippedRectangle.Y + clippedRectangle.Height > mainDetectorData.displayedCurveList.locatedRectangle.Bottom)
			{
				clippedRectangle.Height = mainDetectorData.displayedCurveList.locatedRectangle.Bottom - clippedRectangle.Top;
			}
			gf.Clip = new Region(new Rectangle(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height));
			CEO_RectangleClip cEO_RectangleClip = new CEO_RectangleClip(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height);
			DetectorDataList detectorDataList = (DetectorDataList)mainDetectorData.parent;
			DetectorData detectorData = null;
			if (this.detectorCurvePictureBox != null)
			{
				SampleRun sampleRun = (SampleRun)this.Get_ParentObject("SampleRun");
				detectorData = sampleRun.detectorDataList[IndexInList];
			}
			this.sourceObject = detectorData;

			detectorDataList.tobeExclusivelyUsed.WaitOne();
			DetectorPointList detectorPointList = detectorData.detectorPointList;
			
			if (this.detectorCurvePictureBox != null)
			{
				for (int i = 0; i < detectorData.peakList.Count; i++)
				{
					Peak temPeak = detectorData.peakList[i];
					if (temPeak == currentPeak)
					{
						PointF pointedValue = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(point.X - mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX), this.GetPointedValue(point.Y));
						int nearestIndex = detectorPointList.GetNerestIndexInMatrix_Time(pointedValue.X);
						float nearestResponse = detectorPointList[nearestIndex].Response;
						// The snap band is the value span of one grab-circle radius in pixels.
						// When the pointer is that close to the curve response at the nearest
						// index, the baseline end snaps onto the curve; for example, at 20 pixels
						// per unit, a 5-pixel radius snaps within 0.25.
						float minPicJudgingArea = Math.Abs(this.GetPointedValue(Peak.graphicsPath_BaselineEdgesRadious) - this.GetPointedValue(0));
						float dif = Math.Abs(pointedValue.Y - nearestResponse);
						if (dif < minPicJudgingArea)
						{
							pointedValue = new PointF(pointedValue.X, nearestResponse);
						}

						if (selectedObject.usage == DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineLeft.ToString())
						{
							// While the left edge stays before the end, the begin moves. Begin
							// then equals nearestIndex, so the earlier peaks are always checked:
							// those starting at or after it are removed. The first earlier peak it
							// falls inside is shortened to end there and gets a right-edge
							// selection, unless selectedObjectList.Contains reports that peak.
							if (nearestIndex < temPeak.indexInMatrix_End)
							{
								temPeak.baseLineBeginResponse = pointedValue.Y;
								temPeak.indexInMatrix_Begin = nearestIndex;
								temPeak.ManualRecognized = true;
								peakList_CalcBasicPeakData_MoveBaseLine.Add_MoveBaseLine(temPeak);
								if (nearestIndex <= temPeak.indexInMatrix_Begin)
								{
									for (int j = i - 1; j >= 0; j--)
									{
										Peak temPreviousPeak = detectorData.peakList[j];
										if (nearestIndex <= temPreviousPeak.indexInMatrix_Begin)
										{
											detectorData.peakList.Remove(temPreviousPeak);
											temPreviousPeak.ClearGraphicsPaths();
											peakList_Remove_MoveBaseLine.Add_MoveBaseLine(temPreviousPeak);
											continue;
										}
										else if (nearestIndex > temPreviousPeak.indexInMatrix_Begin && nearestIndex <= temPreviousPeak.indexInMatrix_End)
										{
											if (detectorCurvePictureBox.selectedObjectList.Contains(temPreviousPeak) == true)
											{
												break;
											}
											temPreviousPeak.baseLineEndResponse = pointedValue.Y;
											temPreviousPeak.indexInMatrix_End = nearestIndex;
											temPreviousPeak.ManualRecognized = true;
											peakList_CalcBasicPeakData_MoveBaseLine.Add_MoveBaseLine(temPreviousPeak);
											SelectedObject new_SelectedObject = new SelectedObject(detectorCurvePictureBox.selectedObjectList, temPreviousPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineRight.ToString());
											new_SelectedObject.displayedCurve = this;
											new_SelectedObject.detectorData = detectorData;
											detectorCurvePictureBox.selectedObjectList.Add(new_SelectedObject);
											toAdd--;
											temPreviousPeak.graphicsPath_BaselineRight_Drawed = true;
											break;
										}
									}
								}
							}
							else
							{
								// When the left edge is dragged to or past the end, the peak and
								// its selection are deleted. From the same index i, which now
								// holds the next peak, later peaks ending at or before the new
								// index are removed. The first peak containing the index starts
								// there instead, gets a left-edge selection and has its paths
								// rebuilt below. If none contains it, the peak loop ends without
								// rebuilding any paths.
								detectorData.peakList.Remove(currentPeak);
								detectorCurvePictureBox.selectedObjectList.Remove(selectedObject);
								toAdd++;
								currentPeak.ClearGraphicsPaths();
								peakList_Remove_MoveBaseLine.Add_MoveBaseLine(currentPeak);
								bool nextPeakAdjusted = false;
								for (int j = i; j < detectorData.peakList.Count; j++)
								{
									Peak temNextPeak = detectorData.peakList[j];
									if (nearestIndex >= temNextPeak.indexInMatrix_End)
									{
										detectorData.peakList.Remove(temNextPeak);
										temNextPeak.ClearGraphicsPaths();
										peakList_Remove_MoveBaseLine.Add_MoveBaseLine(temNextPeak);
										// j is stepped back to offset the shift caused by Remove,
										// so the next peak is not skipped.
										j--;
										continue;
									}
									else if (nearestIndex >= temNextPeak.indexInMatrix_Begin && nearestIndex < temNextPeak.indexInMatrix_End)
									{
										temNextPeak.baseLineBeginResponse = pointedValue.Y;
										temNextPeak.indexInMatrix_Begin = nearestIndex;
										temNextPeak.ManualRecognized = true;
										peakList_CalcBasicPeakData_MoveBaseLine.Add_MoveBaseLine(temNextPeak);
										temPeak = temNextPeak;
										SelectedObject new_SelectedObject = new SelectedObject(detectorCurvePictureBox.selectedObjectList, temPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineLeft.ToString());
										new_SelectedObject.displayedCurve = this;
										new_SelectedObject.detectorData = detectorData;
										detectorCurvePictureBox.selectedObjectList.Add(new_SelectedObject);
										toAdd--;
										temPeak.graphicsPath_BaselineLeft_Drawed = true;
										nextPeakAdjusted = true;
										break;
									}
								}
								if (nextPeakAdjusted == false)
								{
									break;
								}
							}
						}
						else if (selectedObject.usage == DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineRight.ToString())
						{
							// This mirrors the left-edge case. The end moves while it stays after
							// the begin, later peaks ending at or before it are removed, and the
							// first later peak it lands inside is trimmed to begin there.
							if (nearestIndex > temPeak.indexInMatrix_Begin)
							{
								temPeak.baseLineEndResponse = pointedValue.Y;
								temPeak.indexInMatrix_End = nearestIndex;
								temPeak.ManualRecognized = true;
								peakList_CalcBasicPeakData_MoveBaseLine.Add_MoveBaseLine(temPeak);
								if (nearestIndex >= temPeak.indexInMatrix_End)
								{
									for (int j = i + 1; j < detectorData.peakList.Count; j++)
									{
										Peak temNextPeak = detectorData.peakList[j];
										if (nearestIndex >= temNextPeak.indexInMatrix_End)
										{
											detectorData.peakList.Remove(temNextPeak);
											temNextPeak.ClearGraphicsPaths();
											peakList_Remove_MoveBaseLine.Add_MoveBaseLine(temNextPeak);
											j--;
											continue;
										}
										else if (nearestIndex >= temNextPeak.indexInMatrix_Begin && nearestIndex < temNextPeak.indexInMatrix_End)
										{
											if (detectorCurvePictureBox.selectedObjectList.Contains(temNextPeak) == true)
											{
												break;
											}
											temNextPeak.baseLineBeginResponse = pointedValue.Y;
											temNextPeak.indexInMatrix_Begin = nearestIndex;
											temNextPeak.ManualRecognized = true;
											peakList_CalcBasicPeakData_MoveBaseLine.Add_MoveBaseLine(temNextPeak);
											SelectedObject new_SelectedObject = new SelectedObject(detectorCurvePictureBox.selectedObjectList, temNextPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineLeft.ToString());
											new_SelectedObject.displayedCurve = this;
											new_SelectedObject.detectorData = detectorData;
											detectorCurvePictureBox.selectedObjectList.Add(new_SelectedObject);
											toAdd--;
											temNextPeak.graphicsPath_BaselineLeft_Drawed = true;
											break;
										}
									}
								}
							}
							else
							{
								// When the right edge is dragged to or before the begin, the peak
								// is deleted. The same walk then runs over earlier peaks, and the
								// peak containing the new index takes the dragged right edge.
								detectorData.peakList.Remove(currentPeak);
								detectorCurvePictureBox.selectedObjectList.Remove(selectedObject);
								toAdd++;
								currentPeak.ClearGraphicsPaths();
								peakList_Remove_MoveBaseLine.Add_MoveBaseLine(currentPeak);
								bool previousPeakAdjusted = false;
								// The upper-bound test keeps j valid after removals have shortened
								// the list.
								for (int j = i - 1; j >= 0 && j < detectorData.peakList.Count; j--)
								{
									Peak temPreviousPeak = detectorData.peakList[j];
									if (nearestIndex <= temPreviousPeak.indexInMatrix_Begin)
									{
										detectorData.peakList.Remove(temPreviousPeak);
										temPreviousPeak.ClearGraphicsPaths();
										peakList_Remove_MoveBaseLine.Add_MoveBaseLine(temPreviousPeak);
										continue;
									}
									else if (nearestIndex > temPreviousPeak.indexInMatrix_Begin && nearestIndex <= temPreviousPeak.indexInMatrix_End)
									{
										temPreviousPeak.baseLineEndResponse = pointedValue.Y;
										temPreviousPeak.indexInMatrix_End = nearestIndex;
										temPreviousPeak.ManualRecognized = true;
										peakList_CalcBasicPeakData_MoveBaseLine.Add_MoveBaseLine(temPreviousPeak);
										temPeak = temPreviousPeak;
										SelectedObject new_SelectedObject = new SelectedObject(detectorCurvePictureBox.selectedObjectList, temPeak, DetectorCurvePictureBox.enum_SelectedObject_Usage.Peak_graphicsPath_BaselineRight.ToString());
										new_SelectedObject.displayedCurve = this;
										new_SelectedObject.detectorData = detectorData;
										detectorCurvePictureBox.selectedObjectList.Add(new_SelectedObject);
										toAdd--;
										temPeak.graphicsPath_BaselineRight_Drawed = true;
										previousPeakAdjusted = true;
										break;
									}
								}
								if (previousPeakAdjusted == false)
								{
									break;
								}
							}
						}

						// Rebuilds the affected peak's hit-test paths in the same order
						// DisplayCurve uses (curve, right edge, baseline back, left edge), so the
						// next hit tests see the new shape.
						float time_Begin = detectorPointList[temPeak.indexInMatrix_Begin].Time;
						float time_End = detectorPointList[temPeak.indexInMatrix_End].Time;
						bool toEndDrawing = false;
						PointF pointTemp = new PointF(0, 0);
						temPeak.CreateGraphicsPaths();
						DetectorPoint newDetectorPoint = null;
						DetectorPoint oldDetectorPoint = null;
						toEndDrawing = false;
						for (int j = temPeak.indexInMatrix_Begin; j <= temPeak.indexInMatrix_End; j++)
						{
							newDetectorPoint = detectorPointList[j];
							if (oldDetectorPoint == null)
							{
								oldDetectorPoint = newDetectorPoint;
								continue;
							}
							if (oldDetectorPoint.Time < dispayedBegin && newDetectorPoint.Time < dispayedBegin)
							{
								oldDetectorPoint = newDetectorPoint;
								continue;
							}
							if (newDetectorPoint.Time > displayedEnd && oldDetectorPoint.Time > displayedEnd)
							{
								break;
							}
							PointF point0ForBoundary = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(oldDetectorPoint.Time), this.GetMappedDisplayedValue(oldDetectorPoint.Response));
							PointF point1ForBoundary = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(newDetectorPoint.Time), this.GetMappedDisplayedValue(newDetectorPoint.Response));
							cEO_RectangleClip.GetClippedLineToDraw(ref point0ForBoundary, ref point1ForBoundary, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics);
							temPeak.graphicsPath_Boundary.AddLine(point0ForBoundary, point1ForBoundary);
							oldDetectorPoint = newDetectorPoint;
						}
						float response_End = detectorPointList[temPeak.indexInMatrix_End].Response;
						toEndDrawing = false;
						PointF point0ForCurve = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End), this.GetMappedDisplayedValue(response_End));
						PointF point1ForCurve = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End), this.GetMappedDisplayedValue(temPeak.baseLineEndResponse));
						cEO_RectangleClip.GetClippedLineToDraw(ref point0ForCurve, ref point1ForCurve, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.BaseLineSection_Right);
						temPeak.graphicsPath_Boundary.AddLine(point0ForCurve, point1ForCurve);
						temPeak.graphicsPath_BaselineRight.AddEllipse(new RectangleF(point1ForCurve.X - Peak.graphicsPath_BaselineEdgesRadious, point1ForCurve.Y - Peak.graphicsPath_BaselineEdgesRadious, Peak.graphicsPath_BaselineEdgesRadious * 2, Peak.graphicsPath_BaselineEdgesRadious * 2));
						float response_Begin = detectorPointList[temPeak.indexInMatrix_Begin].Response;
						toEndDrawing = false;
						point0ForCurve = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin), this.GetMappedDisplayedValue(temPeak.baseLineBeginResponse));
						point1ForCurve = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End), this.GetMappedDisplayedValue(temPeak.baseLineEndResponse));
						cEO_RectangleClip.GetClippedLineToDraw(ref point0ForCurve, ref point1ForCurve, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics);
						PointF tem_pointF = point0ForCurve;
						point0ForCurve = point1ForCurve;
						point1ForCurve = tem_pointF;
						temPeak.graphicsPath_Boundary.AddLine(point0ForCurve, point1ForCurve);
						toEndDrawing = false;
						point0ForCurve = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin), this.GetMappedDisplayedValue(temPeak.baseLineBeginResponse));
						point1ForCurve = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin), this.GetMappedDisplayedValue(response_Begin));
						cEO_RectangleClip.GetClippedLineToDraw(ref point0ForCurve, ref point1ForCurve, ref toEndDrawing, ref pointTemp, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.BaseLineSection_Left);
						temPeak.graphicsPath_Boundary.AddLine(point0ForCurve, point1ForCurve);
						temPeak.graphicsPath_BaselineLeft.AddEllipse(new RectangleF(point0ForCurve.X - Peak.graphicsPath_BaselineEdgesRadious, point0ForCurve.Y - Peak.graphicsPath_BaselineEdgesRadious, Peak.graphicsPath_BaselineEdgesRadious * 2, Peak.graphicsPath_BaselineEdgesRadious * 2));

						// The label path is rebuilt here only for Filtered peaks with
						// PeakDataDisplayed on. Its box is one font size wide, where DisplayCurve
						// uses two.
						if (temPeak.function == Peak.enum_SupportedFunctions.Filtered)
						{
							if (PeakDataDisplayed == true)
							{
								PointF point0 = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Min].Time), this.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Min].Response));
								PointF point1 = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Max].Time), this.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Max].Response));
								RectangleF rectangleF_Row = new RectangleF(0, 0, this.locatedRectangle.Width, this.locatedRectangle.Height);
								if ((point1.Y <= 0 && point0.Y >= 0) || (point1.Y <= this.locatedRectangle.Height && point0.Y >= this.locatedRectangle.Height) || (point1.Y >= 0 && point0.Y <= this.locatedRectangle.Height))
								{
									int y_Beg = (int)point1.Y;
									int y_Fin = (int)point0.Y;
									string peakLabel = "";
									Font fontLevel_Peak = GraphicRelateds.CalculateVerticalFontHeightFrom_PrimaryScreen_Bounds_And_AllowedLength(gf, temPeak, this.locatedRectangle.Height, ref y_Beg, ref y_Fin, primaryScreen_Bounds, this, ref peakLabel);
									temPeak.graphicsPath_PeakData.Reset();
									temPeak.graphicsPath_PeakData.AddString(peakLabel, fontLevel_Peak.FontFamily, (int)fontLevel_Peak.Style, fontLevel_Peak.Size, new RectangleF(point1.X - fontLevel_Peak.Size / 2, y_Beg, fontLevel_Peak.Size, y_Fin - y_Beg), new StringFormat(StringFormatFlags.DirectionVertical));
								}
							}
						}

						int x_Beg = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin);
						int x_End = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End);
						int left = x_Beg;
						if (mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix != null)
						{
							left = x_Beg + (int)mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX;
						}
						Rectangle rectangle_ToBeInvalidated = new Rectangle(left - Peak.graphicsPath_BaselineEdgesRadious, this.detectorCurvePictureBox.ClientRectangle.Top, x_End - x_Beg + Peak.graphicsPath_BaselineEdgesRadious * 3, this.detectorCurvePictureBox.ClientRectangle.Height);
						this.detectorCurvePictureBox.Invalidate(rectangle_ToBeInvalidated);
						// Only the first peak that matches the dragged one is handled.
						break;
					}
				}
			}
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
			gf.Clip = regionBackup;
			gf.Transform = matrix_Backup;
			return toAdd;
		}

		/// <summary>
		/// Handles hovering. For each peak it turns on the _Drawed flag of the part under the
		/// pointer and turns the others off, with an edge circle taking priority over the body. A
		/// peak's column is invalidated only when one of its flags changed, and the method returns
		/// true if anything was invalidated.
		/// </summary>
		public bool CheckToDisplayPeak_DrawPath(Graphics gf, Rectangle clippedRectangle, DetectorData mainDetectorData, Point point, SelectedObjectList selectedObjectList)
		{
			DetectorDataList detectorDataList = (DetectorDataList)mainDetectorData.Get_ParentObject("DetectorDataList");
			// Taken first, so every exit below must release it, including the exit for a missing
			// picture box.
			detectorDataList.tobeExclusivelyUsed.WaitOne();

			Rectangle displayedTimeAxisLocatedRectangle = mainDetectorData.displayedCurveList.displayedTimeAxis.locatedRectangle;
			PointF pointedValue = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetPointedValue(point.X - displayedTimeAxisLocatedRectangle.Left), this.GetPointedValue(point.Y - this.locatedRectangle.Top));
			PointF pointF_displayedCurveList_MappedPoint = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(pointedValue.X), this.GetMappedDisplayedValue(pointedValue.Y));
			bool returnValue = false;
			DetectorData detectorData = null;
			if (this.detectorCurvePictureBox != null)
			{
				SampleRun sampleRun = (SampleRun)this.Get_ParentObject("SampleRun");
				detectorData = sampleRun.detectorDataList[IndexInList];
			}
			else
			{
				detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
				return returnValue;
			}
			this.sourceObject = detectorData;

			DetectorPointList detectorPointList = detectorData.detectorPointList;

			if (this.detectorCurvePictureBox != null && CurveDisplayed == true)
			{
				for (int i = 0; i < detectorData.peakList.Count; i++)
				{
					Peak currentPeak = detectorData.peakList[i];

					float time_Begin = detectorPointList[currentPeak.indexInMatrix_Begin].Time;
					int x_Beg = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin);

					float time_End = detectorPointList[currentPeak.indexInMatrix_End].Time;
					int x_End = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End);
					int left = x_Beg;
					if (mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix != null)
					{
						left = x_Beg + (int)mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX;
					}
					Rectangle rectangle_ToBeInvalidated = new Rectangle(left - Peak.graphicsPath_BaselineEdgesRadious, this.detectorCurvePictureBox.ClientRectangle.Top, x_End - x_Beg + Peak.graphicsPath_BaselineEdgesRadious * 3, this.detectorCurvePictureBox.ClientRectangle.Height);

					bool needInvalidate = false;
					bool toEnd_CheckPeaks = false;
					// Edge circles are tested only for Filtered peaks, so other peaks only ever
					// show a body hover.
					if (currentPeak.function == Peak.enum_SupportedFunctions.Filtered)
					{
						if (currentPeak.graphicsPath_BaselineLeft != null)
						{
							if (currentPeak.graphicsPath_BaselineLeft.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
							{
								if (currentPeak.graphicsPath_BaselineLeft_Drawed == false)
								{
									currentPeak.graphicsPath_BaselineLeft_Drawed = true;
									needInvalidate = true;
								}
								toEnd_CheckPeaks = true;
							}
							else
							{
								if (currentPeak.graphicsPath_BaselineLeft_Drawed == true)
								{
									currentPeak.graphicsPath_BaselineLeft_Drawed = false;
									needInvalidate = true;
								}
							}
						}

						if (currentPeak.graphicsPath_BaselineRight != null)
						{
							if (currentPeak.graphicsPath_BaselineRight.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
							{
								if (currentPeak.graphicsPath_BaselineRight_Drawed == false)
								{
									currentPeak.graphicsPath_BaselineRight_Drawed = true;
									needInvalidate = true;
								}
								toEnd_CheckPeaks = true;
							}
							else
							{
								if (currentPeak.graphicsPath_BaselineRight_Drawed == true)
								{
									currentPeak.graphicsPath_BaselineRight_Drawed = false;
									needInvalidate = true;
								}
							}
						}
					}
					// The body hover is turned on only when no edge circle is under the pointer;
					// otherwise it is cleared.
					if (currentPeak.graphicsPath_Boundary != null)
					{
						if (toEnd_CheckPeaks == false && currentPeak.graphicsPath_Boundary.IsVisible(pointF_displayedCurveList_MappedPoint) == true)
						{
							if (currentPeak.graphicsPath_Boundary_Drawed == false)
							{
								currentPeak.graphicsPath_Boundary_Drawed = true;
								needInvalidate = true;
							}
						}
						else
						{
							if (currentPeak.graphicsPath_Boundary_Drawed == true)
							{
								currentPeak.graphicsPath_Boundary_Drawed = false;
								needInvalidate = true;
							}
						}
					}
					if (needInvalidate == true)
					{
						this.detectorCurvePictureBox.Invalidate(rectangle_ToBeInvalidated);
						returnValue = true;
					}
				}
			}
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
			return returnValue;
		}

		/// <summary>
		/// Rebuilds the label path of one peak and invalidates that peak's column in the sample run
		/// form's detector picture box. Nothing changes unless CurveDisplayed is on and the peak
		/// belongs to this curve's data. The Graphics state is restored and the data list mutex
		/// released on every exit.
		/// </summary>
		public void CheckToUpdatePeak(Graphics gf, Rectangle clippedRectangle, DetectorData mainDetectorData, Peak peakToBeUpdated, Rectangle primaryScreen_Bounds)
		{
			// Requires a SampleRun ancestor with a form. That form's picture box is used even when
			// this curve's own detectorCurvePictureBox is null.
			SampleRunForm sampleRunForm = ((SampleRun)this.Get_ParentObject("SampleRun")).sampleRunForm;
			DetectorCurvePictureBox detectorCurve_DPB = sampleRunForm.detectorCurve_UC.detectorCurve_DPB;
			DetectorDataList detectorDataList = (DetectorDataList)mainDetectorData.Get_ParentObject("DetectorDataList");
			detectorDataList.tobeExclusivelyUsed.WaitOne();
			Rectangle rectangle_Clip = new Rectangle(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height);
			UpdateMappingData();
			mainDetectorData.displayedCurveList.displayedTimeAxis.UpdateMappingData();
			Region regionBackup = gf.Clip;
			Matrix matrix_Backup = gf.Transform;
			gf.Transform = mainDetectorData.displayedCurveList.translateMatrix;
			if (clippedRectangle.X < mainDetectorData.displayedCurveList.locatedRectangle.Left)
			{
				clippedRectangle.X = mainDetectorData.displayedCurveList.locatedRectangle.Left;
			}
			if (clippedRectangle.X + clippedRectangle.Width > mainDetectorData.displayedCurveList.locatedRectangle.Right)
			{
				clippedRectangle.Width = mainDetectorData.displayedCurveList.locatedRectangle.Right - clippedRectangle.Left;
			}
			if (clippedRectangle.Y < mainDetectorData.displayedCurveList.locatedRectangle.Top)
			{
				clippedRectangle.Y = mainDetectorData.displayedCurveList.locatedRectangle.Top;
			}
			if (clippedRectangle.Y + clippedRectangle.Height > mainDetectorData.displayedCurveList.locatedRectangle.Bottom)
			{
				clippedRectangle.Height = mainDetectorData.displayedCurveList.locatedRectangle.Bottom - clippedRectangle.Top;
			}
			gf.Clip = new Region(new Rectangle(clippedRectangle.Left - mainDetectorData.displayedCurveList.locatedRectangle.Left, clippedRectangle.Top - mainDetectorData.displayedCurveList.locatedRectangle.Top, clippedRectangle.Width, clippedRectangle.Height));

			DetectorData detectorData = null;
			if (detectorCurve_DPB != null)
			{
				SampleRun sampleRun = (SampleRun)this.Get_ParentObject("SampleRun");
				detectorData = sampleRun.detectorDataList[IndexInList];
			}
			else
			{
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
				return;
			}
			this.sourceObject = detectorData;

			DetectorPointList detectorPointList = detectorData.detectorPointList;
			if (detectorCurve_DPB != null && CurveDisplayed == true)
			{
				for (int i = 0; i < detectorData.peakList.Count; i++)
				{
					Peak temPeak = detectorData.peakList[i];
					if (temPeak == peakToBeUpdated)
					{
						float time_Begin = detectorPointList[temPeak.indexInMatrix_Begin].Time;
						int x_Beg = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_Begin);
						float time_End = detectorPointList[temPeak.indexInMatrix_End].Time;
						int x_End = (int)mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(time_End);
						int left = x_Beg;
						if (mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix != null)
						{
							left = x_Beg + (int)mainDetectorData.displayedCurveList.displayedTimeAxis.translateMatrix.OffsetX;
						}
						Rectangle rectangle_ToBeInvalidated = new Rectangle(left - Peak.graphicsPath_BaselineEdgesRadious, detectorCurve_DPB.ClientRectangle.Top, x_End - x_Beg + Peak.graphicsPath_BaselineEdgesRadious * 3, detectorCurve_DPB.ClientRectangle.Height);

						// The label is re-laid out only while PeakDataDisplayed is on, and only
						// for a peak whose maximum-to-minimum span overlaps the strip height.
						if (PeakDataDisplayed == true)
						{
							PointF point0 = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Min].Time), this.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Min].Response));
							PointF point1 = new PointF(mainDetectorData.displayedCurveList.displayedTimeAxis.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Max].Time), this.GetMappedDisplayedValue(detectorPointList[temPeak.indexInMatrix_Max].Response));
							RectangleF rectangleF_Row = new RectangleF(0, 0, this.locatedRectangle.Width, this.locatedRectangle.Height);
							if ((point1.Y <= 0 && point0.Y >= 0) || (point1.Y <= this.locatedRectangle.Height && point0.Y >= this.locatedRectangle.Height) || (point1.Y >= 0 && point0.Y <= this.locatedRectangle.Height))
							{
								int y_Beg = (int)point1.Y;
								int y_Fin = (int)point0.Y;
								string peakLabel = "";
								Font fontLevel_Peak = GraphicRelateds.CalculateVerticalFontHeightFrom_PrimaryScreen_Bounds_And_AllowedLength(gf, temPeak, this.locatedRectangle.Height, ref y_Beg, ref y_Fin, primaryScreen_Bounds, this, ref peakLabel);
								temPeak.graphicsPath_PeakData.Reset();
								temPeak.graphicsPath_PeakData.AddString(peakLabel, fontLevel_Peak.FontFamily, (int)fontLevel_Peak.Style, fontLevel_Peak.Size, new RectangleF(point1.X - fontLevel_Peak.Size / 2, y_Beg, fontLevel_Peak.Size, y_Fin - y_Beg), new StringFormat(StringFormatFlags.DirectionVertical));
							}
						}
						detectorCurve_DPB.Invalidate(rectangle_ToBeInvalidated);
						break;
					}
				}
			}
			else
			{
				gf.Clip = regionBackup;
				gf.Transform = matrix_Backup;
				detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
				return;
			}
			gf.Clip = regionBackup;
			gf.Transform = matrix_Backup;
			detectorDataList.tobeExclusivelyUsed.ReleaseMutex();
		}
	}
}
