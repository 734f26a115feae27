/*
 * Drives a sample-run window through its menus, mouse handlers and dialogs on a computed titration
 * curve, then checks the run's detector data, displayed ranges, exported text, printed page and
 * saved run file. OpenRun builds a one-sample sequence and stores its first run in the shared
 * fields. Import feeds the curve text through the import menu into a chosen channel, and most
 * tests call those two in that order before acting. Assay recomputes the expected assay from the
 * run's own quantitation settings, so assay checks follow whatever settings the run holds. The
 * clipping test alone works on a bare CEO_RectangleClip with no window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>Run window jobs from its menus, on a titration curve imported from text.</summary>
	public sealed class RunWindowTests : WindowTests
	{
		/// <summary>
		/// Set by OpenRun; tests that save through sequence.sequenceForm or check the sequence-wide
		/// quantitation settings read it afterwards.
		/// </summary>
		Sequence sequence;
		/// <summary>
		/// The run under test, set by OpenRun or taken from a NewSingleRun window; detector,
		/// settings and Assay checks all read this one.
		/// </summary>
		SampleRun run;

		/// <summary>"volume, pH" lines of 20 mL 0.0175 M strong acid titrated with 0.1 M base: its jump is at 3.5 mL.</summary>
		static string Titration() => string.Concat(Enumerable.Range(0, 71).Select(i =>
		{
			// excess is the leftover acid in mol/L: 20 mL × 0.0175 M = 0.35 mmol acid less 0.1 × v
			// mmol base, over the 20 + v mL volume. root solves h² − excess·h − 1e-14 = 0 with
			// water's ionic product. At v = 0 excess is 0.0175 and the pH is 1.757, the first
			// exported line; at v = 3.5 excess is 0, root is 2e-7 and the pH is 7.
			double v = i / 10.0, excess = (0.35 - 0.1 * v) / (20 + v), root = Math.Sqrt(excess * excess + 4e-14);
			// Past the jump excess is negative, and (excess + root) / 2 would subtract two nearly
			// equal numbers, so hydroxide (root − excess) / 2 is found first and h is 1e-14 over
			// it; at v = 7 excess is about −0.01296 and the pH about 12.11.
			double h = excess >= 0 ? (excess + root) / 2 : 1e-14 / ((root - excess) / 2);
			// Invariant culture keeps point decimals in the file even when the test runs under
			// de-DE; i from 0 to 70 gives 71 lines at 0.1 mL steps up to 7.0 mL.
			return string.Format(CultureInfo.InvariantCulture, "{0:0.0}, {1:0.000}\n", v, -Math.Log10(h));
		}));

		/// <summary>A new sequence of one sample with the given runs, and the first run's window opened from its 開啟 cell.</summary>
		SampleRunForm OpenRun(int runs = 1)
		{
			// The arguments follow the sequence tests' counts: one sample, runs runs of it, and 15
			// as its maximum volume (RunTime_Sample).
			SequenceForm form = NewSequence(seq, 1, runs, 15);
			sequence = form.curSequence;
			// Row 0 of the grid is the first run of the only sample, so the window opened next
			// belongs to the run these fields point to.
			run = form.curSampleRunList[0];
			return OpenRun(form, 0);
		}

		/// <summary>檔案 > 原始數據 > 轉入: the channel picked in the picker, the text file, and "No" to the seconds question.</summary>
		void Import(SampleRunForm form, int channel, string text)
		{
			// The curve goes through a real file in the test folder, so the import reads it as it
			// would a user's file; each call overwrites curve.txt.
			string file = Path.Combine(folder.Path, "curve.txt");
			File.WriteAllText(file, text);
			// The dialog answers are set up before the menu click, because the picker, file dialog
			// and question all open inside it. The picker's grid row is channel − 1 because the
			// clicked column counts channels from 1.
			Answer(f => ClickCell(f.Controls.OfType<GridControl>().Single(), channel - 1, "IndexInList_1_Based"), FileName(file), Press("No"));
			Ui.ClickMenu(form, "檔案", "原始數據", "轉入原始數據");
		}

		/// <summary>Runs the action on a machine whose culture writes a comma for decimals.</summary>
		static void InGerman(Action action)
		{
			// The previous culture is kept and put back in finally, so a failed assertion inside
			// the action leaves later tests on the original culture.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try { action(); }
			finally { Thread.CurrentThread.CurrentCulture = culture; }
		}

		/// <summary>
		/// Expected assay: concentration × factor × volume / sample amount × 100 × calculation
		/// factor × conversion factor; for instance 0.1 × 1 × 3.5 / 10 × 100 × 1 × 1 gives 3.5.
		/// </summary>
		static float Assay(SampleRun run, float volume)
		{
			QuantitationSettings q = run.quantitationSettings;
			return q.titratorConc * q.titratorFactor * volume / q.sampleAmount * 100f * q.calculationFactor * q.conversionFactor;
		}

		[Fact]
		public void Import_IntoThePickedChannel_GivesItsCurveEndPointAndAssay()
		{
			SampleRunForm form = OpenRun();
			Import(form, 3, Titration());
			// Channel 3 fills detectorDataList[2]. Point 35 is the 3.5 mL line, where the computed
			// pH is exactly 7, and channel 1 stays empty. The found end point must lie within 3.4
			// to 3.7 mL around the jump, and the assay must equal Assay for that volume.
			DetectorData d = run.detectorDataList[2];
			Assert.Equal(71, d.detectorPointList.Count);
			// time holds the file's first column (volume) and response its second (pH).
			Assert.Equal(3.5f, d.detectorPointList[35].time);
			Assert.Equal(7.0f, d.detectorPointList[35].response, 2);
			Assert.Empty(run.detectorDataList[0].detectorPointList);
			Assert.True(d.EndPointDetected);
			Assert.InRange(d.EndPointTitrationVolume, 3.4f, 3.7f);
			Assert.Equal(Assay(run, d.EndPointTitrationVolume), d.Assay, 5);
		}

		[Fact]
		public void DragZoomsBothAxes_WheelScalesVertically_DoubleClickRestores()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			box.Refresh();
			DisplayedCurveList curves = box.detectorData.displayedCurveList;
			DisplayedTimeAxis axis = curves.displayedTimeAxis;
			DisplayedCurve ph = curves[0];
			// Refresh lays out the curves, so each of the first six has an axis, a vertical scroll
			// bar and a zoom-out button before any mouse work.
			Assert.All(Enumerable.Range(0, 6).Select(i => curves[i]), c => Assert.True(c.AxisDisplayed && c.vScrollBar != null && c.simpleButton_ZoomOut != null));
			// The full ranges are kept so the double-click at the end can be checked against them.
			float[] full = { axis.displayedBegin, axis.displayedEnd, ph.displayedBegin, ph.displayedEnd };
			int x0 = axis.locatedRectangle.Left + 100;
			// The values under the drag's corners are read before the drag: x offsets 100 and 300
			// from the axis start, and y 40 and 160 on the pH curve.
			float v0 = axis.GetPointedValue(100), v1 = axis.GetPointedValue(300), top = ph.GetPointedValue(40), bottom = ph.GetPointedValue(160);
			Mouse(box, "MouseDown", MouseButtons.Left, x0, 40);
			Mouse(box, "MouseMove", MouseButtons.Left, x0 + 200, 160);
			Mouse(box, "MouseUp", MouseButtons.Left, x0 + 200, 160);
			// Screen y grows downward, so the lower corner (y 160) becomes the pH begin and the
			// upper one (y 40) the end; the volume range becomes exactly the 200 pixels dragged.
			Assert.Equal(new[] { v0, v1, bottom, top }, new[] { axis.displayedBegin, axis.displayedEnd, ph.displayedBegin, ph.displayedEnd });

			// One wheel notch (delta 120) must halve the pH span.
			Mouse(box, "MouseWheel", MouseButtons.None, x0, 40, 120);
			Assert.Equal((top - bottom) / 2, ph.displayedEnd - ph.displayedBegin, 4);
			// OnDoubleClick is called directly and must restore all four values saved before the
			// drag.
			Call(box, "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(full, new[] { axis.displayedBegin, axis.displayedEnd, ph.displayedBegin, ph.displayedEnd });
		}

		[Fact]
		public void ZoomButtonsAndScrollBars_MoveTheRanges_AndHoverShowsTheTips()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			box.Refresh();
			DisplayedTimeAxis axis = box.detectorData.displayedCurveList.displayedTimeAxis;
			DisplayedCurve ph = box.detectorData.displayedCurveList[0];
			// A fresh window shows the whole 0–7 mL of the imported volumes.
			Assert.Equal(new[] { 0f, 7f }, new[] { axis.displayedBegin, axis.displayedEnd });
			Assert.Equal(2, axis.hScrollBar.LargeChange); // a page is a third of the 7 mL shown

			// Zoom-in halves the 7 mL to 3.5 mL. Setting the bar to 2 and raising its Scroll event
			// moves the begin to 2, so the range reads 2 to 5.5.
			axis.simpleButton_ZoomIn.PerformClick();
			axis.hScrollBar.Value = 2;
			Call(axis.hScrollBar, "OnScroll", new ScrollEventArgs(ScrollEventType.LargeIncrement, 2));
			Assert.Equal(new[] { 2f, 5.5f }, new[] { axis.displayedBegin, axis.displayedEnd });

			float span = ph.displayedEnd - ph.displayedBegin;
			ph.simpleButton_ZoomIn.PerformClick();
			Assert.Equal(span / 2, ph.displayedEnd - ph.displayedBegin, 4);
			// The vertical bar's value is the negated begin: −3 moves the pH begin to 3, while the
			// zoomed span stays half the original.
			ph.vScrollBar.Value = -3;
			Call(ph.vScrollBar, "OnScroll", new ScrollEventArgs(ScrollEventType.SmallDecrement, -3));
			Assert.Equal(3f, ph.displayedBegin);
			Assert.Equal(span / 2, ph.displayedEnd - ph.displayedBegin, 4);

			// After hover moves with no button pressed, the sliders of both the pH curve and the
			// axis must show; leaving the box must hide both.
			Mouse(box, "MouseMove", MouseButtons.None, axis.locatedRectangle.Left + 50, 100);
			Mouse(box, "MouseMove", MouseButtons.None, axis.locatedRectangle.Left + 60, 100);
			Assert.True(ph.pictureBox_Slider.Visible && axis.pictureBox_Slider.Visible);
			Call(box, "OnMouseLeave", EventArgs.Empty);
			Assert.False(ph.pictureBox_Slider.Visible || axis.pictureBox_Slider.Visible);
		}

		/// <summary>
		/// Counts the pixels darker than half brightness in the area, as a rough check that
		/// something was drawn there.
		/// </summary>
		static int DarkPixels(Bitmap bitmap, Rectangle area) =>
			Enumerable.Range(area.Left, area.Width).Sum(x => Enumerable.Range(area.Top, area.Height).Count(y => bitmap.GetPixel(x, y).GetBrightness() < 0.5f));

		[Fact]
		public void CurveReadBackFromItsFile_HasARealRange_InTheWindowAndTheGridThumbnail()
		{
			// The curve is saved through the sequence window and both windows are disposed, so the
			// reopened sequence must get the curve from the saved files.
			Import(OpenRun(), 1, Titration());
			Ui.ClickMenu(sequence.sequenceForm, "檔案", "儲存");
			run.sampleRunForm.Dispose();
			sequence.sequenceForm.Dispose();

			SequenceForm again = OpenSequence(seq);
			var thumbnail = (Bitmap)again.curSampleRunList[0].GetImage(new Rectangle(0, 0, 160, 80)); // as the grid's cell asks for it
			// Dark pixels in both the top and the bottom 20-pixel bands show that the thumbnail's
			// curve spans the image height; a flat or empty range would not give that.
			Assert.True(DarkPixels(thumbnail, new Rectangle(0, 0, 160, 20)) > 10 && DarkPixels(thumbnail, new Rectangle(0, 60, 160, 20)) > 10);

			DisplayedCurve ph = OpenRun(again, 0).sampleRun.detectorDataList[0].displayedCurveList[0];
			// The displayed pH range must bracket the curve's 1.757 to about 12.11 with bounded
			// padding.
			Assert.InRange(ph.displayedBegin, -2f, 1.7f);
			Assert.InRange(ph.displayedEnd, 12.3f, 16f);
		}

		[Fact]
		public void RecalculateEndPoints_FromTheStoredPoints()
		{
			SampleRunForm form = OpenRun();
			Import(form, 2, Titration());
			DetectorData d = run.detectorDataList[1];
			// The found end point is kept, then the volume and assay are overwritten, so only a
			// recalculation can bring them back.
			float found = d.EndPointTitrationVolume;
			d.EndPointTitrationVolume = 9f;
			d.Assay = 0f;
			Ui.ClickMenu(form, "進行", "重新計算滴定當量點");
			Assert.Equal(found, d.EndPointTitrationVolume);
			Assert.Equal(Assay(run, found), d.Assay, 5);

			mainForm.used_DeviceList.Clear();	// a computer whose start found no board: a calibration's defaults
			// Overwritten again, so the second equality proves the recalculation also ran with the
			// device list emptied.
			d.EndPointTitrationVolume = 9f;
			Ui.ClickMenu(form, "進行", "重新計算滴定當量點");
			Assert.Equal(found, d.EndPointTitrationVolume);
		}

		[Fact]
		public void ImportParsing_TakesSignedAndExponentNumbersInPairs_AndSecondsBecomeMinutes()
		{
			SampleRunForm form = OpenRun();
			string file = Path.Combine(folder.Path, "raw.txt");
			// The header line yields no point. The rest mix tab, space and comma separators with
			// signs and exponents, and the last line's third number, 9, gives no point.
			File.WriteAllText(file, "Volume(s); pH\n30\t+2.5\n6e1 ,3.25E0\n-.5 7\n90,  8 9\n");
			DetectorData d = run.detectorDataList[0];
			// The path is put on the detector directly, skipping the file dialog; the Yes answers
			// its seconds question.
			d.importRawData_FilaPathName = file;
			Answer(Press("Yes"));
			d.ImportRawData();
			// With Yes, every first number is divided by 60: 30 → 0.5, 6e1 → 1, −.5 → −0.5/60 and
			// 90 → 1.5; responses are taken as written.
			Assert.Equal(new[] { 0.5f, 1f, -0.5f / 60, 1.5f }, d.detectorPointList.Cast<DetectorPoint>().Select(p => p.time));
			Assert.Equal(new[] { 2.5f, 3.25f, 7f, 8f }, d.detectorPointList.Cast<DetectorPoint>().Select(p => p.response));
			// runTime follows the last point's volume in minutes, 1.5.
			Assert.Equal(1.5f, run.runTime);
		}

		[Fact]
		public void Import_OnACommaDecimalMachine_ReadsPointDecimals_EndsANumberAtASign_AndKeepsTheLastNumber()
		{
			SampleRunForm form = OpenRun();
			// Under de-DE, "0.5" still reads as a half, "1-3.25" splits into 1 and 3.25, "1.5e0-7"
			// into 1.5 and 7, and the final line with no newline gives the fourth point.
			InGerman(() => Import(form, 1, "0.5, 2.5\n1-3.25\n1.5e0-7\n2, 8.5"));
			DetectorData d = run.detectorDataList[0];
			Assert.Equal(new[] { 0.5f, 1f, 1.5f, 2f }, d.detectorPointList.Cast<DetectorPoint>().Select(p => p.time));
			Assert.Equal(new[] { 2.5f, 3.25f, 7f, 8.5f }, d.detectorPointList.Cast<DetectorPoint>().Select(p => p.response));
		}

		[Fact]
		public void Import_OfAFileAnotherProgramHolds_FailsWithTheChannelsLeftFree()
		{
			SampleRunForm form = OpenRun();
			string file = Path.Combine(folder.Path, "held.txt");
			File.WriteAllText(file, Titration());
			// FileShare.None while the handle is open makes the import's read of the file throw,
			// and the IOException must reach the menu click.
			using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				Answer(Press("OK"), FileName(file));
				Assert.ThrowsAny<IOException>(() => Ui.ClickMenu(form, "檔案", "原始數據", "轉入原始數據"));
			}
			// After the failure, the channel list's mutex must be free.
			Mutex list = run.detectorDataList.tobeExclusivelyUsed;
			// The check runs on another thread because a Mutex can be reacquired by the thread
			// that owns it, so a WaitOne on the test thread could succeed even if the failure left
			// it held there. A mutex found free is released at once.
			Assert.True(Task.Run(() => { bool free = list.WaitOne(0); if (free) list.ReleaseMutex(); return free; }).Result);
		}

		[Fact]
		public void ExportTxt_OfARunOfNoSample_WritesTheChannelsPointsAfterAHeader_AndOpensTheFile()
		{
			string sru = Path.Combine(folder.Path, "single.sru"), file = Path.Combine(folder.Path, "out.txt");
			// A single-run window made from an .sru file, so the export header names that file;
			// run is taken from the window because OpenRun is not used.
			SampleRunForm form = NewSingleRun(NewSequence(seq, 1, 1, 15), sru);
			run = form.sampleRun;
			Import(form, 1, Titration());
			Func<string> opened = FakeOpener();
			Answer(FileName(file));
			// The export runs under de-DE, while the lines asserted below still need point
			// decimals.
			InGerman(() => Ui.ClickMenu(form, "檔案", "原始數據", "轉出原始數據", ".txt 檔"));
			string[] lines = File.ReadAllLines(file);
			Assert.Equal(new[] { "Export Data: ", sru + ", Channel: 1", "" }, lines.Take(3));
			// Each line after the three header lines holds the volume rounded to 3 places and the
			// pH rounded to 4, separated by a comma and a space; the first, at 0 mL, must read "0,
			// 1.757".
			Assert.Equal(run.detectorDataList[0].detectorPointList.Cast<DetectorPoint>().Select(p => Math.Round(p.time, 3) + ", " + Math.Round(p.response, 4)), lines.Skip(3));
			Assert.Equal("0, 1.757", lines[3]);
			// The written file must be the path handed to the opener.
			Assert.Equal(file, opened());
		}

		static void Set(QuantitationSettings_Form form, string combo, string value)
		{
			// The combo is read by its field name; DoValidate runs the editor's validation so the
			// form takes the value.
			var edit = Field<DevExpress.XtraEditors.ComboBoxEdit>(form, "comboBoxEdit_" + combo);
			edit.EditValue = value;
			edit.DoValidate();
		}

		[Fact]
		public void QuantitationSettings_OK_RecalculatesTheAssay()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			Answer(f =>
			{
				var q = (QuantitationSettings_Form)f;
				Set(q, "SampleAmount", "20");
				Set(q, "TiratorConc", "0.2");
				Set(q, "TiratorFactor", "1.5");
				Set(q, "CalculationFactor", "2");
				Set(q, "ConversionFactor", "0.5");
				Press("OK")(f);
			});
			Ui.ClickMenu(form, "定量運算數據設定");
			DetectorData d = run.detectorDataList[0];
			// With these settings the expected assay reduces to 1.5 × the found volume.
			Assert.Equal(0.2f * 1.5f * d.EndPointTitrationVolume / 20f * 100f * 2f * 0.5f, d.Assay, 5);
			// OK also writes the sample amount into the sequence's own settings.
			Assert.Equal(20f, sequence.quantitationSettings.sampleAmount);
		}

		/// <summary>Text typed over a picked list value raises no selection event (the form validates it when the box is left).</summary>
		[Fact]
		public void AListValueRetyped_ThenOK_GivesTheAssayOfTheTypedValues()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			Answer(f =>
			{
				var amount = Field<DevExpress.XtraEditors.ComboBoxEdit>(f, "comboBoxEdit_SampleAmount");
				((ComboBox)amount.Controls[0]).SelectedIndex = 1; // 10 from the list
				Type(amount, "\b2.5");
				Type(Field<DevExpress.XtraEditors.ComboBoxEdit>(f, "comboBoxEdit_TiratorConc"), "\b0.2");
				Click("simpleButton_OK")(f);
			});
			Ui.ClickMenu(form, "定量運算數據設定");
			// The typed 2.5 wins over the 10 picked from the list, and 0.2 is taken for the
			// concentration.
			Assert.Equal(new[] { 2.5f, 0.2f }, new[] { run.quantitationSettings.sampleAmount, run.quantitationSettings.titratorConc });
			DetectorData d = run.detectorDataList[0];
			Assert.Equal(Assay(run, d.EndPointTitrationVolume), d.Assay, 5);
		}

		/// <summary>A number box left empty or holding text is refused when it is left, said why, and the dialog stays for the value retyped.</summary>
		[Fact]
		public void ABoxLeftEmptyOrWithText_IsRefused_ThenTheRetypedValuesGoOnOK()
		{
			SampleRunForm form = OpenRun();
			Answer(f =>
			{
				// Each box gets a bad text, the focus moves to OK so the box is left and
				// validated, then a new text is typed.
				foreach (var (box, text) in new[] { ("comboBoxEdit_SampleAmount", "\b"), ("comboBoxEdit_TiratorConc", "\bx") })
				{
					var edit = Field<DevExpress.XtraEditors.ComboBoxEdit>(f, box);
					Type(edit, text);
					Field<Button>(f, "simpleButton_OK").Focus();
					Type(edit, "\b2");
				}
				Click("simpleButton_OK")(f);
			}, Press("OK"));
			Ui.ClickMenu(form, "定量運算數據設定");
			Assert.Equal(new[] { 2f, 2f }, new[] { run.quantitationSettings.sampleAmount, run.quantitationSettings.titratorConc });
			// Both refusal texts must appear among the messages shown.
			Assert.Contains(seen, s => s.Contains("數值須大於 0"));
			Assert.Contains(seen, s => s.Contains("請輸入數值"));
		}

		[Fact]
		public void ApplyToAll_ReachesEveryRun_AndASavedSetQuaLoadsBack()
		{
			// Two runs, so applying to all has two runs plus the sequence to reach.
			SampleRunForm form = OpenRun(2);
			string file = Path.Combine(folder.Path, "a.set_qua");
			object shown = null;
			Answer(f =>
			{
				var q = (QuantitationSettings_Form)f;
				Set(q, "SampleAmount", "25");
				// These answers are queued inside the handler because the save dialog and its OK
				// message open from within the quantitation dialog.
				Answer(FileName(file), Press("OK"));
				Ui.ClickMenu(q, "另存設定");
				// 40 is set after saving, so the 25 shown after loading can only come from the
				// file.
				Set(q, "SampleAmount", "40");
				Answer(FileName(file));
				Ui.ClickMenu(q, "載入設定");
				shown = Field<DevExpress.XtraEditors.ComboBoxEdit>(q, "comboBoxEdit_SampleAmount").EditValue;
				Press("套用到全部")(f);
			});
			Ui.ClickMenu(form, "定量運算數據設定");
			Assert.Equal("25", Convert.ToString(shown));
			// Both runs of the sample and the sequence's settings must carry 25.
			Assert.Equal(new[] { 25f, 25f, 25f }, sequence.sampleList[0].sampleRunList.Cast<SampleRun>().Select(r => r.quantitationSettings.sampleAmount).Append(sequence.quantitationSettings.sampleAmount));
		}

		/// <summary>The host's printer, as the test's: the page is drawn on a bitmap.</summary>
		sealed class PagePrinter : PrintController
		{
			/// <summary>
			/// The last page's drawing surface, filled by OnStartPage.
			/// </summary>
			public Bitmap page;
			/// <summary>
			/// The page's margin bounds, which the test uses to find the title, curve and table.
			/// </summary>
			public Rectangle margins;

			/// <summary>
			/// Each started page gets a fresh bitmap of the full page size and a Graphics on it, so
			/// the print draws into memory instead of onto a device.
			/// </summary>
			public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
			{
				margins = e.MarginBounds;
				page = new Bitmap(e.PageBounds.Width, e.PageBounds.Height);
				Graphics g = Graphics.FromImage(page);
				// A new Bitmap's pixels are transparent black, which GetBrightness reads as 0 and
				// DarkPixels would count; clearing to white leaves only the printed marks dark.
				g.Clear(Color.White);
				return g;
			}
		}

		[Fact]
		public void SimplePrint_OfARunOfNoSample_PageHasTitleCurveAndTable_AndTheScreenLayoutComesBack()
		{
			SampleRunForm form = NewSingleRun(NewSequence(seq, 1, 1, 15), Path.Combine(folder.Path, "single.sru"));
			run = form.sampleRun;
			Import(form, 1, Titration());
			DisplayedCurveList curves = run.detectorDataList[0].displayedCurveList;
			form.detectorCurve_UC.detectorCurve_DPB.Refresh();
			// The screen layout is kept to check that printing puts it back.
			Rectangle screen = curves.locatedRectangle;
			var printer = new PagePrinter();
			// PrintController is swapped on the control's private PrintDocument, so the print
			// lands in PagePrinter.
			Field<PrintDocument>(form.detectorCurve_UC, "printDocument1").PrintController = printer;
			Answer(f => ((Button)f.AcceptButton).PerformClick()); // the print dialog's OK
			Ui.ClickMenu(form, "列印", "簡單列印");

			Bitmap page = printer.page;
			Rectangle m = printer.margins;
			// The title and date lines are each m.Height / 40 high (integer division), plus 3
			// pixels; for a margin height of 1000 the curve area starts 53 below the top margin
			// and is 500 high.
			int top = m.Top + m.Height / 40 * 2 + 3, height = m.Height / 2; // under the title and run date lines
			Assert.Equal(screen, curves.locatedRectangle);
			Assert.True(DarkPixels(page, new Rectangle(m.Left, m.Top, 400, m.Height / 40)) > 20); // the run's file name
			// A 25-pixel band starting 3 below the curve area must hold the table's header.
			Assert.True(DarkPixels(page, new Rectangle(m.Left, top + height + 3, m.Width, 25)) > 100); // the table's header row under the curve
			// The curve is drawn on the page where the page's own layout puts its points.
			GraphicRelateds.ReArrangeLayOut_DisplayedCurveList(null, null, null, new Rectangle(m.Left, top, m.Width, height), run.detectorDataList[0]);
			// Points 10 and 60 sit at 1.0 and 6.0 mL, on either side of the jump.
			foreach (DetectorPoint p in new[] { 10, 60 }.Select(i => run.detectorDataList[0].detectorPointList[i]))
			{
				// The page layout's mapping plus its left and top gives each point's page pixel; a
				// 7 × 7 box allows for rounding and line width.
				Point at = new Point((int)curves.displayedTimeAxis.GetMappedDisplayedValue(p.time) + curves.locatedRectangle.Left, (int)curves[0].GetMappedDisplayedValue(p.response) + top);
				Assert.True(DarkPixels(page, new Rectangle(at.X - 3, at.Y - 3, 7, 7)) > 0);
			}
		}

		[Fact]
		public void RenameADetectorInTheGrid_IsShownAndSaved()
		{
			SampleRunForm form = OpenRun();
			GridControl grid = form.titrationData_UC.gridControl_TitrationData;
			// Row 1 is the second detector, the one read back below.
			ClickCell(grid, 1, "Name");
			var view = (GridView)grid.MainView;
			Assert.True(Post(view, "HCl"));
			Assert.Equal("HCl", ((DetectorData)view.GetRow(1)).Name);
			Ui.ClickMenu(sequence.sequenceForm, "檔案", "儲存");
			// The saved run file is read on its own, so the name must have reached the file.
			var again = new SampleRun(sequence.sequenceForm);
			using (Stream stream = File.OpenRead(Path.Combine(seq, "Batch 1_R1.sru")))
				again.DeSerialize(stream, new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter());
			Assert.Equal("HCl", again.detectorDataList[1].Name);
		}

		[Fact]
		public void RectangleClip_KeepsInsideSegments_CutsCrossingOnes_AndPutsOutsideOnesOnOneBorderPoint()
		{
			// A clip rectangle from (0, 0) to (100, 50).
			var clip = new CEO_RectangleClip(0, 0, 100, 50);
			// Clips one segment and returns both ends; the end flag and t value that the call also
			// sets are not checked.
			PointF[] Clip(float x0, float y0, float x1, float y1, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages usage)
			{
				PointF a = new PointF(x0, y0), b = new PointF(x1, y1), t = PointF.Empty;
				bool end = false;
				clip.GetClippedLineToDraw(ref a, ref b, ref end, ref t, usage);
				return new[] { a, b };
			}
			var generics = CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics;
			Assert.Equal(new[] { new PointF(10, 10), new PointF(90, 40) }, Clip(10, 10, 90, 40, generics));
			// A horizontal line crossing both sides is cut at x = 0 and x = 100.
			Assert.Equal(new[] { new PointF(0, 25), new PointF(100, 25) }, Clip(-50, 25, 150, 25, generics));
			Assert.Equal(new[] { new PointF(60, 0), new PointF(60, 0) }, Clip(-50, -10, 60, -20, generics)); // wholly above: no line along the top
			PointF[] baseline = Clip(-10, 60, 200, -30, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.BaseLineSection_Left);
			Assert.Equal(new PointF(0, 50), baseline[0]); // the handle end stays at its nearest border point
			// The line from (−10, 60) to (200, −30) has a slope of −3/7, so at x = 100 it is at 60
			// − 110 × 3/7 ≈ 12.857; the far end is moved back to that border point.
			Assert.Equal(100f, baseline[1].X);
			Assert.Equal(12.857f, baseline[1].Y, 3);
		}

		[Fact]
		public void Peaks_HoverHighlights_ClickSelects_DraggingABaselineEndOverPeaksRemovesEachOne()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			DetectorData d = run.detectorDataList[0];
			// Builds a Filtered peak over the given point indices, with its baseline taken from
			// the curve's responses at both ends, computes its basic data and adds it to the list.
			Peak NewPeak(int begin, int end)
			{
				var peak = new Peak(d.peakList) { function = Peak.enum_SupportedFunctions.Filtered, indexInMatrix_Begin = begin, indexInMatrix_End = end,
					baseLineBeginResponse = d.detectorPointList[begin].response, baseLineEndResponse = d.detectorPointList[end].response };
				peak.CalcBasicPeakData(d.detectorPointList, false, PRCS.enum_BaseLineType.Baseline);
				d.peakList.Add(peak);
				return peak;
			}
			// first spans 0.2–0.8 mL and jump spans 3.0–4.0 mL around the end point; the three
			// small peaks lie between 1.0 and 2.6 mL.
			Peak first = NewPeak(2, 8), jump = NewPeak(30, 40);
			NewPeak(10, 14); NewPeak(16, 20); NewPeak(22, 26);
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			// The layout flag makes the next Refresh lay out the added peaks as well.
			box.haveToReArrangeLayOut.Set();
			box.Refresh();
			DisplayedCurveList curves = d.displayedCurveList;
			// Maps a volume and a pH to a pixel in the box through the displayed axis and pH
			// curve, adding the located left to x only.
			Point At(float volume, float pH) => new Point((int)curves.displayedTimeAxis.GetMappedDisplayedValue(volume) + curves.locatedRectangle.Left, (int)curves[0].GetMappedDisplayedValue(pH));

			Point inside = At(3.4f, 4.8f); // between the jump and its baseline
			Mouse(box, "MouseMove", MouseButtons.None, inside.X, inside.Y);
			// Hovering between the peak and its baseline must mark its boundary as drawn.
			Assert.True(jump.graphicsPath_Boundary_Drawed);
			Mouse(box, "MouseDown", MouseButtons.Left, inside.X, inside.Y);
			Mouse(box, "MouseUp", MouseButtons.Left, inside.X, inside.Y);
			Assert.True(jump.Selected);
			box.UpdatePeak(jump); // what the peak grid asks after a rename or a colour change

			float area = first.Area;
			// The handle is the first peak's baseline end at 0.8 mL (index 8); dragging it to 2.7
			// mL passes over the three small peaks.
			Point handle = At(0.8f, first.baseLineEndResponse), to = At(2.7f, 2.5f);
			Mouse(box, "MouseDown", MouseButtons.Left, handle.X, handle.Y);
			Mouse(box, "MouseMove", MouseButtons.Left, to.X, to.Y);
			Mouse(box, "MouseUp", MouseButtons.Left, to.X, to.Y);
			// Each peak passed over is removed, first now ends at index 27 (2.7 mL), and its area
			// has been recalculated.
			Assert.Equal(new[] { first, jump }, d.peakList.Cast<Peak>());
			Assert.Equal(27, first.indexInMatrix_End);
			Assert.NotEqual(area, first.Area);
		}
	}
}
