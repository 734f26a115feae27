using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>Run window jobs J19, J21-J26, J28 through SampleRunForm's own handlers, on a titration curve imported from text.</summary>
	public sealed class RunWindowTests : IDisposable
	{
		readonly TestFolder folder = new TestFolder();
		MainForm mainForm;
		Sequence sequence;
		SampleRun run;
		System.Windows.Forms.Timer timer;

		public void Dispose()
		{
			timer?.Stop();
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
			mainForm?.UnLoadDevice();
			folder.Dispose();
		}

		/// <summary>Answers the modal dialogs opened by the code under test, in turn (the last answer also answers any further one); a dialog its answer does not fit or close is closed.</summary>
		void Answer(params Action<Form>[] answers)
		{
			timer?.Stop();
			var queue = new Queue<Action<Form>>(answers);
			Form last = null;
			int waited = 0;
			timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
				if (f == null) return;
				if (f == last)
				{
					if (++waited == 40) f.Close();
					return;
				}
				last = f;
				waited = 0;
				try { (queue.Count > 1 ? queue.Dequeue() : queue.Peek())(f); }
				catch (Exception) { f.Close(); }
			};
			timer.Start();
		}

		static Action<Form> Press(string text) => f => f.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();

		static Action<Form> FileName(string path) => f =>
		{
			f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			f.AcceptButton.PerformClick();
		};

		static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

		static object Field(object target, string name) =>
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

		/// <summary>A mouse-down on the grid cell of the given row and field, as a user's click.</summary>
		static void ClickCell(GridControl grid, int row, string field)
		{
			var view = (GridView)grid.MainView;
			Point p = Enumerable.Range(0, 400).SelectMany(x => Enumerable.Range(0, 100).Select(y => new Point(x * 3, y * 3)))
				.First(q => { var hi = view.CalcHitInfo(q); return hi.InRowCell && hi.RowHandle == row && hi.Column.FieldName == field; });
			Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
		}

		/// <summary>"volume, pH" lines of 20 mL 0.0175 M strong acid titrated with 0.1 M base: its jump is at 3.5 mL.</summary>
		static string Titration() => string.Concat(Enumerable.Range(0, 71).Select(i =>
		{
			double v = i / 10.0, excess = (0.35 - 0.1 * v) / (20 + v), root = Math.Sqrt(excess * excess + 4e-14);
			double h = excess >= 0 ? (excess + root) / 2 : 1e-14 / ((root - excess) / 2);
			return string.Format(CultureInfo.InvariantCulture, "{0:0.0}, {1:0.000}\n", v, -Math.Log10(h));
		}));

		/// <summary>A saved sequence of one sample with the given runs, and the first run's window opened as the grid's 開啟 cell opens it.</summary>
		SampleRunForm OpenRun(int runs = 1)
		{
			foreach (string dialogFolder in new[] { "RawDataFiles_TXT_ToBeImported", "ExportedRawDataFiles_TXT", "UserSettings" })
				Directory.CreateDirectory(Path.Combine(folder.Path, dialogFolder));
			mainForm = new MainForm();
			var sequenceForm = new SequenceForm(mainForm, SequenceForm.enum_OpenOrNew.New);
			sequence = SequenceFileTests.NewSequence(sequenceForm, folder.Path, 1, runs, 15f);
			sequenceForm.curSequence = sequence;
			sequence.Serialize();
			run = sequence.sampleList[0].sampleRunList[0];
			sequenceForm.OpenOrCloseSampleRunForm(run, true);
			return run.sampleRunForm;
		}

		/// <summary>檔案 > 原始數據 > 轉入: the channel picked in the picker, the text file, and "No" to the seconds question.</summary>
		void Import(SampleRunForm form, int channel, string text)
		{
			string file = Path.Combine(folder.Path, "curve.txt");
			File.WriteAllText(file, text);
			Answer(f => ClickCell(f.Controls.OfType<GridControl>().Single(), channel - 1, "IndexInList_1_Based"), FileName(file), Press("No"));
			Call(form, "ImportRawData_ItemClick", null, null);
			timer.Stop();
		}

		static float Assay(SampleRun run, float volume)
		{
			QuantitationSettings q = run.quantitationSettings;
			return q.titratorConc * q.titratorFactor * volume / q.sampleAmount * 100f * q.calculationFactor * q.conversionFactor;
		}

		[Fact]
		public void J22_Import_IntoThePickedChannel_GivesItsCurveEndPointAndAssay()
		{
			SampleRunForm form = OpenRun();
			Import(form, 3, Titration());
			DetectorData d = run.detectorDataList[2];
			Assert.Equal(71, d.detectorPointList.Count);
			Assert.Equal(3.5f, d.detectorPointList[35].time);
			Assert.Equal(7.0f, d.detectorPointList[35].response, 2);
			Assert.Empty(run.detectorDataList[0].detectorPointList);
			Assert.True(d.EndPointDetected);
			Assert.InRange(d.EndPointTitrationVolume, 3.4f, 3.7f);
			Assert.Equal(Assay(run, d.EndPointTitrationVolume), d.Assay, 5);
		}

		static void Mouse(DetectorCurvePictureBox box, string what, MouseButtons button, int x, int y, int delta = 0) =>
			Call(box, "DetectorCurvePictureBox_" + what, box, new MouseEventArgs(button, 1, x, y, delta));

		[Fact]
		public void J19_DragZoomsBothAxes_WheelScalesVertically_DoubleClickRestores()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			box.Refresh();
			DisplayedCurveList curves = box.detectorData.displayedCurveList;
			DisplayedTimeAxis axis = curves.displayedTimeAxis;
			DisplayedCurve ph = curves[0];
			Assert.All(Enumerable.Range(0, 6).Select(i => curves[i]), c => Assert.True(c.AxisDisplayed && c.vScrollBar != null && c.simpleButton_ZoomOut != null));
			float[] full = { axis.displayedBegin, axis.displayedEnd, ph.displayedBegin, ph.displayedEnd };
			int x0 = axis.locatedRectangle.Left + 100;
			float v0 = axis.GetPointedValue(100), v1 = axis.GetPointedValue(300), top = ph.GetPointedValue(40), bottom = ph.GetPointedValue(160);
			Mouse(box, "MouseDown", MouseButtons.Left, x0, 40);
			Mouse(box, "MouseMove", MouseButtons.Left, x0 + 200, 160);
			Mouse(box, "MouseUp", MouseButtons.Left, x0 + 200, 160);
			Assert.Equal(new[] { v0, v1, bottom, top }, new[] { axis.displayedBegin, axis.displayedEnd, ph.displayedBegin, ph.displayedEnd });

			Mouse(box, "MouseWheel", MouseButtons.None, x0, 40, 120);
			Assert.Equal((top - bottom) / 2, ph.displayedEnd - ph.displayedBegin, 4);
			Call(box, "DetectorCurvePictureBox_DoubleClick", box, EventArgs.Empty);
			Assert.Equal(full, new[] { axis.displayedBegin, axis.displayedEnd, ph.displayedBegin, ph.displayedEnd });
		}

		[Fact]
		public void J19_ZoomButtonsAndScrollBars_MoveTheRanges_AndHoverShowsTheTips()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			box.Refresh();
			DisplayedTimeAxis axis = box.detectorData.displayedCurveList.displayedTimeAxis;
			DisplayedCurve ph = box.detectorData.displayedCurveList[0];
			Assert.Equal(new[] { 0f, 7f }, new[] { axis.displayedBegin, axis.displayedEnd });
			Assert.Equal(2, axis.hScrollBar.LargeChange); // a page is a third of the 7 mL shown

			axis.simpleButton_ZoomIn.PerformClick();
			axis.hScrollBar.Value = 2;
			axis.hScrollBar_Scroll(axis.hScrollBar, new ScrollEventArgs(ScrollEventType.LargeIncrement, 2));
			Assert.Equal(new[] { 2f, 5.5f }, new[] { axis.displayedBegin, axis.displayedEnd });

			float span = ph.displayedEnd - ph.displayedBegin;
			ph.simpleButton_ZoomIn.PerformClick();
			Assert.Equal(span / 2, ph.displayedEnd - ph.displayedBegin, 4);
			ph.vScrollBar.Value = -3;
			ph.vScrollBar_Scroll(ph.vScrollBar, new ScrollEventArgs(ScrollEventType.SmallDecrement, -3));
			Assert.Equal(3f, ph.displayedBegin);
			Assert.Equal(span / 2, ph.displayedEnd - ph.displayedBegin, 4);

			Mouse(box, "MouseMove", MouseButtons.None, axis.locatedRectangle.Left + 50, 100);
			Mouse(box, "MouseMove", MouseButtons.None, axis.locatedRectangle.Left + 60, 100);
			Assert.True(ph.pictureBox_Slider.Visible && axis.pictureBox_Slider.Visible);
			Call(box, "DetectorCurvePictureBox_MouseLeave", box, EventArgs.Empty);
			Assert.False(ph.pictureBox_Slider.Visible || axis.pictureBox_Slider.Visible);
		}

		static int DarkPixels(Bitmap bitmap, Rectangle area) =>
			Enumerable.Range(area.Left, area.Width).Sum(x => Enumerable.Range(area.Top, area.Height).Count(y => bitmap.GetPixel(x, y).GetBrightness() < 0.5f));

		[Fact]
		public void J19_CurveReadBackFromItsFile_HasARealRange_InTheWindowAndTheGridThumbnail()
		{
			Import(OpenRun(), 1, Titration());
			sequence.Serialize();
			run.sampleRunForm.Dispose();
			var readBack = new Sequence(sequence.sequenceForm);
			using (Stream stream = File.OpenRead(Path.Combine(folder.Path, "sequence_structure.bin")))
				readBack.DeSerialize(stream, new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter());
			readBack.FolderToSaveTo = folder.Path; // as 開啟 > 批次序列 sets it
			SampleRun again = readBack.sampleList[0].sampleRunList[0];

			var thumbnail = (Bitmap)again.GetImage(new Rectangle(0, 0, 160, 80));
			Assert.True(DarkPixels(thumbnail, new Rectangle(0, 0, 160, 20)) > 10 && DarkPixels(thumbnail, new Rectangle(0, 60, 160, 20)) > 10);

			sequence.sequenceForm.curSequence = readBack;
			sequence.sequenceForm.OpenOrCloseSampleRunForm(again, true);
			DisplayedCurve ph = again.detectorDataList[0].displayedCurveList[0];
			Assert.InRange(ph.displayedBegin, -2f, 1.7f);
			Assert.InRange(ph.displayedEnd, 12.3f, 16f);
		}

		[Fact]
		public void J21_RecalculateEndPoints_FromTheStoredPoints()
		{
			SampleRunForm form = OpenRun();
			Import(form, 2, Titration());
			DetectorData d = run.detectorDataList[1];
			float found = d.EndPointTitrationVolume;
			d.EndPointTitrationVolume = 9f;
			d.Assay = 0f;
			Call(form, "barButtonItem_UpdateEndPoint_ItemClick", null, null);
			Assert.Equal(found, d.EndPointTitrationVolume);
			Assert.Equal(Assay(run, found), d.Assay, 5);
		}

		[Fact]
		public void J22_ImportParsing_TakesSignedAndExponentNumbersInPairs_AndSecondsBecomeMinutes()
		{
			SampleRunForm form = OpenRun();
			string file = Path.Combine(folder.Path, "raw.txt");
			File.WriteAllText(file, "Volume(s); pH\n30\t+2.5\n6e1 ,3.25E0\n-.5 7\n90,  8 9\n");
			DetectorData d = run.detectorDataList[0];
			d.importRawData_FilaPathName = file;
			Answer(Press("Yes"));
			d.ImportRawData();
			Assert.Equal(new[] { 0.5f, 1f, -0.5f / 60, 1.5f }, d.detectorPointList.Cast<DetectorPoint>().Select(p => p.time));
			Assert.Equal(new[] { 2.5f, 3.25f, 7f, 8f }, d.detectorPointList.Cast<DetectorPoint>().Select(p => p.response));
			Assert.Equal(1.5f, run.runTime);
		}

		/// <summary>An xdg-open on PATH that notes what it was asked to open.</summary>
		string FakeOpener()
		{
			string noted = Path.Combine(folder.Path, "opened.txt"), script = Path.Combine(folder.Path, "xdg-open");
			File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > '" + noted + "'\n");
			File.SetAttributes(script, (FileAttributes)((int)FileAttributes.Normal | unchecked((int)0x80000000) | (0x1ED << 16)));
			Environment.SetEnvironmentVariable("PATH", folder.Path + ":" + Environment.GetEnvironmentVariable("PATH"));
			return noted;
		}

		[Fact]
		public void J23_ExportTxt_WritesTheChannelsPointsAfterAHeader_AndOpensTheFile()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			string path = Environment.GetEnvironmentVariable("PATH"), opened = FakeOpener(), file = Path.Combine(folder.Path, "out.txt");
			Answer(FileName(file));
			try { Call(form, "ExportRawDataByNote_ItemClick", null, null); }
			finally { Environment.SetEnvironmentVariable("PATH", path); }
			string[] lines = File.ReadAllLines(file);
			Assert.Equal("SampleName: Batch 1(1), Section(1), Channel: 1", lines[1]);
			Assert.Equal(run.detectorDataList[0].detectorPointList.Cast<DetectorPoint>().Select(p => Math.Round(p.time, 3) + ", " + Math.Round(p.response, 4)), lines.Skip(3));
			Assert.Equal("0, 1.757", lines[3]);
			for (int i = 0; i < 100 && !File.Exists(opened); i++) System.Threading.Thread.Sleep(50);
			Assert.Equal(file, File.ReadAllText(opened).Trim());
		}

		static void Set(QuantitationSettings_Form form, string combo, string value)
		{
			var edit = (DevExpress.XtraEditors.ComboBoxEdit)Field(form, "comboBoxEdit_" + combo);
			edit.EditValue = value;
			edit.DoValidate();
		}

		[Fact]
		public void J24_QuantitationSettings_OK_RecalculatesTheAssay()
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
			Call(form, "barButtonItem_QuantitationSettings_ItemClick", null, null);
			DetectorData d = run.detectorDataList[0];
			Assert.Equal(0.2f * 1.5f * d.EndPointTitrationVolume / 20f * 100f * 2f * 0.5f, d.Assay, 5);
			Assert.Equal(20f, sequence.quantitationSettings.sampleAmount);
		}

		[Fact]
		public void J24_ApplyToAll_ReachesEveryRun_AndASavedSetQuaLoadsBack()
		{
			SampleRunForm form = OpenRun(2);
			string file = Path.Combine(folder.Path, "a.set_qua");
			object shown = null;
			Answer(f =>
			{
				var q = (QuantitationSettings_Form)f;
				Set(q, "SampleAmount", "25");
				Answer(FileName(file), Press("OK"));
				Call(q, "barButtonItem_SaveAs_ItemClick", null, null);
				Set(q, "SampleAmount", "40");
				Answer(FileName(file));
				Call(q, "barButtonItem_LoadFrom_ItemClick", null, null);
				shown = ((DevExpress.XtraEditors.ComboBoxEdit)Field(q, "comboBoxEdit_SampleAmount")).EditValue;
				Press("套用到全部")(f);
			});
			Call(form, "barButtonItem_QuantitationSettings_ItemClick", null, null);
			Assert.Equal("25", Convert.ToString(shown));
			Assert.Equal(new[] { 25f, 25f, 25f }, sequence.sampleList[0].sampleRunList.Cast<SampleRun>().Select(r => r.quantitationSettings.sampleAmount).Append(sequence.quantitationSettings.sampleAmount));
		}

		[Fact]
		public void J25_SimplePrint_PageHasTitleCurveAndTable_AndTheScreenLayoutComesBack()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			DisplayedCurveList curves = run.detectorDataList[0].displayedCurveList;
			form.detectorCurve_UC.detectorCurve_DPB.Refresh();
			Rectangle screen = curves.locatedRectangle;
			var page = new Bitmap(850, 1100);
			using (Graphics g = Graphics.FromImage(page))
			{
				g.Clear(Color.White);
				Call(form.detectorCurve_UC, "printDocument1_PrintPage", null, new PrintPageEventArgs(g, new Rectangle(50, 50, 750, 1000), new Rectangle(0, 0, 850, 1100), null));
			}
			Assert.Equal(screen, curves.locatedRectangle);
			Assert.True(DarkPixels(page, new Rectangle(50, 50, 400, 25)) > 20); // sample name
			Assert.True(DarkPixels(page, new Rectangle(50, 606, 750, 25)) > 100); // the table's header row under the curve
			// The curve is drawn on the page where the page's own layout puts its points.
			GraphicRelateds.ReArrangeLayOut_DisplayedCurveList(null, null, null, new Rectangle(50, 103, 750, 500), run.detectorDataList[0]);
			foreach (DetectorPoint p in new[] { 10, 60 }.Select(i => run.detectorDataList[0].detectorPointList[i]))
			{
				Point at = new Point((int)curves.displayedTimeAxis.GetMappedDisplayedValue(p.time) + curves.locatedRectangle.Left, (int)curves[0].GetMappedDisplayedValue(p.response) + 103);
				Assert.True(DarkPixels(page, new Rectangle(at.X - 3, at.Y - 3, 7, 7)) > 0);
			}
		}

		[Fact]
		public void J26_RenameADetectorInTheGrid_IsShownAndSaved()
		{
			SampleRunForm form = OpenRun();
			GridControl grid = form.titrationData_UC.gridControl_TitrationData;
			ClickCell(grid, 1, "Name");
			var view = (GridView)grid.MainView;
			view.ActiveEditor.Controls[0].Text = "HCl";
			Assert.True(view.ValidateEditor());
			Assert.Equal("HCl", ((DetectorData)view.GetRow(1)).Name);
			sequence.Serialize();
			var again = new SampleRun(sequence.sequenceForm);
			using (Stream stream = File.OpenRead(Path.Combine(folder.Path, "Batch 1_R1.sru")))
				again.DeSerialize(stream, new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter());
			Assert.Equal("HCl", again.detectorDataList[1].Name);
		}

		[Fact]
		public void RectangleClip_KeepsInsideSegments_CutsCrossingOnes_AndPutsOutsideOnesOnOneBorderPoint()
		{
			var clip = new CEO_RectangleClip(0, 0, 100, 50);
			PointF[] Clip(float x0, float y0, float x1, float y1, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages usage)
			{
				PointF a = new PointF(x0, y0), b = new PointF(x1, y1), t = PointF.Empty;
				bool end = false;
				clip.GetClippedLineToDraw(ref a, ref b, ref end, ref t, usage);
				return new[] { a, b };
			}
			var generics = CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.Generics;
			Assert.Equal(new[] { new PointF(10, 10), new PointF(90, 40) }, Clip(10, 10, 90, 40, generics));
			Assert.Equal(new[] { new PointF(0, 25), new PointF(100, 25) }, Clip(-50, 25, 150, 25, generics));
			Assert.Equal(new[] { new PointF(60, 0), new PointF(60, 0) }, Clip(-50, -10, 60, -20, generics)); // wholly above: no line along the top
			PointF[] baseline = Clip(-10, 60, 200, -30, CEO_RectangleClip.enum_GetClippedLineToDraw_Usages.BaseLineSection_Left);
			Assert.Equal(new PointF(0, 50), baseline[0]); // the handle end stays at its nearest border point
			Assert.Equal(100f, baseline[1].X);
			Assert.Equal(12.857f, baseline[1].Y, 3);
		}

		[Fact]
		public void J28_Peaks_HoverHighlights_ClickSelects_DraggingABaselineEndOverPeaksRemovesEachOne()
		{
			SampleRunForm form = OpenRun();
			Import(form, 1, Titration());
			DetectorData d = run.detectorDataList[0];
			Peak NewPeak(int begin, int end)
			{
				var peak = new Peak(d.peakList) { function = Peak.enum_SupportedFunctions.Filtered, indexInMatrix_Begin = begin, indexInMatrix_End = end,
					baseLineBeginResponse = d.detectorPointList[begin].response, baseLineEndResponse = d.detectorPointList[end].response };
				peak.CalcBasicPeakData(d.detectorPointList, false, PRCS.enum_BaseLineType.Baseline);
				d.peakList.Add(peak);
				return peak;
			}
			Peak first = NewPeak(2, 8), jump = NewPeak(30, 40);
			NewPeak(10, 14); NewPeak(16, 20); NewPeak(22, 26);
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			box.haveToReArrangeLayOut.Set();
			box.Refresh();
			DisplayedCurveList curves = d.displayedCurveList;
			Point At(float volume, float pH) => new Point((int)curves.displayedTimeAxis.GetMappedDisplayedValue(volume) + curves.locatedRectangle.Left, (int)curves[0].GetMappedDisplayedValue(pH));

			Point inside = At(3.4f, 4.8f); // between the jump and its baseline
			Mouse(box, "MouseMove", MouseButtons.None, inside.X, inside.Y);
			Assert.True(jump.graphicsPath_Boundary_Drawed);
			Mouse(box, "MouseDown", MouseButtons.Left, inside.X, inside.Y);
			Mouse(box, "MouseUp", MouseButtons.Left, inside.X, inside.Y);
			Assert.True(jump.Selected);
			box.UpdatePeak(jump); // what the peak grid asks after a rename or a colour change

			float area = first.Area;
			Point handle = At(0.8f, first.baseLineEndResponse), to = At(2.7f, 2.5f);
			Mouse(box, "MouseDown", MouseButtons.Left, handle.X, handle.Y);
			Mouse(box, "MouseMove", MouseButtons.Left, to.X, to.Y);
			Mouse(box, "MouseUp", MouseButtons.Left, to.X, to.Y);
			Assert.Equal(new[] { first, jump }, d.peakList.Cast<Peak>());
			Assert.Equal(27, first.indexInMatrix_End);
			Assert.NotEqual(area, first.Area);
		}
	}
}
