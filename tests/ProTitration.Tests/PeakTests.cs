using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>The run window's peak pane: its grid, the PRCS dialog and the peak export, on a curve of two jumps each
	/// followed by an electrode overshoot (peaks at 1.16 and 3.18 mL, areas 13.5 and 4.5, heights 1.24 and 0.46).</summary>
	public sealed class PeakTests : WindowTests
	{
		readonly SequenceForm sequenceForm;

		public PeakTests() { sequenceForm = NewSequence(seq, 1, 2, 15); }

		SampleRun Run(int i) => sequenceForm.curSampleRunList[i];

		/// <summary>The points as the raw-data import adds them: volume (as time) and pH.</summary>
		static DetectorData AddCurve(DetectorData d)
		{
			for (int i = 0; i <= 250; i++)
			{
				double v = i * 0.02, ph = 2 + 3 / (1 + Math.Exp(-(v - 1) / 0.05)) + 4 / (1 + Math.Exp(-(v - 3) / 0.05)) + 0.02 * v
					+ 0.6 * Math.Exp(-Math.Pow((v - 1.15) / 0.08, 2)) + 0.3 * Math.Exp(-Math.Pow((v - 3.15) / 0.08, 2));
				d.detectorPointList.Add(new DetectorPoint(d.detectorPointList, (float)v, (float)Math.Round(ph, 4)));
			}
			return d;
		}

		/// <summary>The run's window, from its 開啟 cell.</summary>
		SampleRunForm Open(int run) => OpenRun(sequenceForm, run);

		/// <summary>The peak pane's tab of the detector (of the first run's window).</summary>
		DetectorPeak_UserControl Pane(int detector) => PeakPane(Run(0).sampleRunForm, detector);

		/// <summary>The PRCS dialog from the detector's peak tab, answered by answer.</summary>
		void Prcs(int detector, Action<PRCSForm> answer)
		{
			Answer(f => answer((PRCSForm)f));
			Ui.ClickMenu(Pane(detector), "PRCS");
		}

		/// <summary>Picks the item shown as text from a PRCS editor's list, as the user does.</summary>
		static void Pick(PRCSForm f, string editor, string text)
		{
			var box = (ComboBox)Field<ComboBoxEdit>(f, editor).Controls[0];
			box.SelectedIndex = box.FindStringExact(text);
		}

		static string Functions(DetectorData d) => string.Join(" ", d.peakList.Cast<Peak>().Select(p => p.function + "@" + p.Time.ToString(CultureInfo.InvariantCulture)));

		/// <summary>Whether the control, painted now, shows the colour.</summary>
		static bool Painted(Control c, Color color)
		{
			using (var bitmap = new Bitmap(c.Width, c.Height))
			{
				c.DrawToBitmap(bitmap, c.ClientRectangle);
				for (int x = 0; x < bitmap.Width; x += 2)
					for (int y = 0; y < bitmap.Height; y += 2)
						if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()) return true;
			}
			return false;
		}

		[Fact]
		public void Pane_HasATabPerDetector_TabSetsTheExportedDetector_PrcsApplyShowsThePeaksInTheGrid()
		{
			SampleRunForm form = Open(0);
			PeakList_UserControl pane = All<PeakList_UserControl>(form).Single();
			Assert.Equal(6, pane.detectorPeak_UserControlList.Count);
			TabControl tabs = All<TabControl>(pane).Single();
			Assert.Equal(new[] { " 偵檢器 1", " 偵檢器 6" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[5].Text });
			tabs.SelectedIndex = 2;
			Assert.Equal(2, form.indexDetectorData);

			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			PRCSForm shown = null;
			Prcs(0, f => { shown = f; Press("套用")(f); f.Close(); });
			Assert.Same(d, shown.detectorData);
			Assert.Equal("Filtered@1.16 Filtered@3.18", Functions(d));
			var view = (GridView)Pane(0).gridControl_DetectorPeak.MainView;
			Assert.Same(d.peakList[1], view.GetRow(1));
			Assert.Null(view.GetRow(2));
			Assert.Equal(75.0f, d.peakList[0].PercentArea, 0);
			Assert.Equal(100f, d.peakList[0].PercentArea + d.peakList[1].PercentArea, 3);
		}

		[Fact]
		public void PrcsForm_Ok_AfterAValueIsTyped_StoresItAndReidentifies()
		{
			Open(0);
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			Prcs(0, f =>
			{
				Type(Field<ComboBoxEdit>(f, "comboBoxEdit_MinPeakArea"), "\b5.5"); // not one of the list's values
				Click("OK_simpleButton")(f);
			});
			Assert.Equal(5.5f, d.pRCS.MinPeakArea);
			Assert.Equal("Filtered@1.16 Original@3.18", Functions(d));
		}

		[Fact]
		public void PrcsForm_CopyPasteGoThroughNoiseLevelsBin_ApplyToAllReachesTheSameDetectorOfEveryRun()
		{
			Run(1).CheckToLoadedFormFile();
			AddCurve(Run(1).detectorDataList[1]);
			Run(1).MemberModified = true; // as the raw-data import leaves it
			Ui.ClickMenu(sequenceForm, "檔案", "儲存");
			Run(1).CheckToReleaseFromFile(); // the second run's curve is on file, as runs not open are
			Open(0);
			DetectorData d = AddCurve(Run(0).detectorDataList[1]);
			Prcs(0, f =>
			{
				Pick(f, "comboBoxEdit_MinPeakArea", "5");
				Ui.ClickMenu(f, "編輯", "複製");
				f.Close();
			});
			Assert.True(File.Exists(Path.Combine(folder.Path, "NoiseLevels.bin")));

			string pasted = null;
			Prcs(1, f =>
			{
				Ui.ClickMenu(f, "編輯", "貼上");
				pasted = Field<ComboBoxEdit>(f, "comboBoxEdit_MinPeakArea").Controls[0].Text;
				Ui.ClickMenu(f, "編輯", "套用到全部");
				f.Close();
			});
			Assert.Equal("5", pasted);
			foreach (DetectorData each in new[] { d, Run(1).detectorDataList[1] })
			{
				Assert.Equal(5f, each.pRCS.MinPeakArea);
				Assert.Equal("Filtered@1.16 Original@3.18", Functions(each));
			}
			Assert.Empty(Run(0).detectorDataList[0].peakList);
		}

		/// <summary>BeginSlope comes from the noise (UpdateSlopes); found peaks outside the area or height range are kept as Original.</summary>
		[Fact]
		public void PeakIdentification_NoiseSetsTheSlopeThreshold_AreaAndHeightFiltersMarkPeaksOriginal()
		{
			Run(0).CheckToLoadedFormFile();
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			string Identify(Action<PRCS> set)
			{
				d.pRCS = new PRCS(d);
				set(d.pRCS);
				d.UpdatePeakIdentification();
				return Functions(d);
			}
			Assert.Equal("Filtered@1.16 Filtered@3.18", Identify(p => { }));
			Assert.Equal(13.55f, d.peakList[0].Area, 2);
			Assert.Equal(1.236f, d.peakList[0].Height, 3);
			Assert.Equal("Filtered@1.16 Original@3.18", Identify(p => p.MinPeakArea = 5));
			Assert.Equal(100f, d.peakList[0].PercentArea, 3);
			Assert.Equal("Original@1.16 Filtered@3.18", Identify(p => p.MaxPeakHeight = 1));
			Assert.Equal("", Identify(p => p.NoiseAmplititude = 2)); // 2*2*10/60 = 0.67 pH/s, above the steepest rise (0.34)
		}

		[Fact]
		public void PeakExport_Text_HasAPaddedLineOfTheSelectedPropertiesPerPeak_AndOpensTheFile()
		{
			Open(0);
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			d.UpdatePeakIdentification();
			d.peakList[0].Name = "HCl";
			string file = Path.Combine(folder.Path, "peaks.txt");
			Func<string> opened = FakeOpener();
			Answer(FileName(file), f => // the column picker as it opens: the generic properties; a width typed as text is refused
			{
				GridControl grid = f.Controls.OfType<GridControl>().Single();
				ClickCell(grid, 2, "TotalCharacters");
				Assert.False(Post((GridView)grid.MainView, "x"));
				Press("OK")(f);
			});
			Ui.ClickMenu(Pane(0), "轉出成分峰數據", ".txt 檔");
			Assert.Equal(new[]
			{
				"SampleName: Batch 1(1), Section(1), Channel: 1",
				"",
				"         #,            Name,     Time,       Area,  %Area, y_ByArea",
				"         1,             HCl,     1.16,     13.546,  74.97,    0.000",
				"         2,                ,     3.18,      4.523,  25.03,    0.000",
			}, File.ReadAllLines(file).Skip(1));
			Assert.Equal(file, opened());
		}

		[Fact]
		public void DraggingABaselineEnd_ThePeakGridIsToldOfThePeaksRecomputedValues()
		{
			SampleRunForm form = Open(0);
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			d.pRCS = new PRCS(d) { MinPeakArea = 5 };
			d.UpdatePeakIdentification(); // one Filtered peak: its %Area stays 100 whatever its area
			Peak peak = d.peakList[0];
			float shown = float.NaN; // the peak's area when the grid, the list's listener, last heard of its row
			d.peakList.ListChanged += (s, e) => { if (e.NewIndex == 0) shown = peak.Area; };
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			box.Refresh();
			DisplayedCurveList curves = d.displayedCurveList;
			Point At(float volume, float pH) => new Point((int)curves.displayedTimeAxis.GetMappedDisplayedValue(volume) + curves.locatedRectangle.Left, (int)curves[0].GetMappedDisplayedValue(pH));
			Point handle = At(d.detectorPointList[peak.indexInMatrix_End].time, peak.baseLineEndResponse), to = At(1.8f, 5.1f);
			Mouse(box, "MouseDown", MouseButtons.Left, handle.X, handle.Y);
			Mouse(box, "MouseMove", MouseButtons.Left, to.X, to.Y);
			Mouse(box, "MouseUp", MouseButtons.Left, to.X, to.Y);
			Assert.InRange(peak.indexInMatrix_End, 88, 92); // 1.8 mL, to a pixel
			Assert.Equal(peak.Area, shown);
		}

		/// <summary>On a curve of four like jumps (peaks over points 43-63, 93-113, 143-163 and 193-213), a baseline end dragged in
		/// one move over several peaks removes each of them; one dragged into the previous peak trims it and recomputes it.</summary>
		[Fact]
		public void DraggingABaselineEnd_OverSeveralPeaks_RemovesEach_IntoThePreviousPeak_RecomputesIt()
		{
			SampleRunForm form = Open(0);
			DetectorData d = Run(0).detectorDataList[0];
			for (int i = 0; i <= 250; i++)
			{
				double v = i * 0.02, ph = 2 + 0.02 * v;
				for (int at = 1; at <= 4; at++)
					ph += 2 / (1 + Math.Exp(-(v - at) / 0.05)) + 0.4 * Math.Exp(-Math.Pow((v - at - 0.15) / 0.08, 2));
				d.detectorPointList.Add(new DetectorPoint(d.detectorPointList, (float)v, (float)Math.Round(ph, 4)));
			}
			DetectorCurvePictureBox box = form.detectorCurve_UC.detectorCurve_DPB;
			DisplayedCurveList curves = d.displayedCurveList;
			Point At(int index, float pH) => new Point((int)curves.displayedTimeAxis.GetMappedDisplayedValue(d.detectorPointList[index].time) + curves.locatedRectangle.Left, (int)curves[0].GetMappedDisplayedValue(pH));
			string Drag(int peak, bool rightEnd, int to) // returns the begins of the peaks left
			{
				d.UpdatePeakIdentification();
				box.Refresh();
				Peak p = d.peakList[peak];
				Point from = rightEnd ? At(p.indexInMatrix_End, p.baseLineEndResponse) : At(p.indexInMatrix_Begin, p.baseLineBeginResponse), at = At(to, d.detectorPointList[to].Response);
				Mouse(box, "MouseDown", MouseButtons.Left, from.X, from.Y);
				Mouse(box, "MouseMove", MouseButtons.Left, at.X, at.Y);
				Mouse(box, "MouseUp", MouseButtons.Left, at.X, at.Y);
				return string.Join(" ", d.peakList.Cast<Peak>().Select(x => x.indexInMatrix_Begin));
			}
			Assert.Equal("43 193", Drag(0, true, 170));
			Assert.Equal("193", Drag(0, false, 170));
			Assert.Equal("43 143 193", Drag(1, true, 53));
			Peak trimmed = d.peakList[0];
			float shown = trimmed.Area;
			trimmed.CalcBasicPeakData(d.detectorPointList, false, PRCS.enum_BaseLineType.Baseline);
			Assert.Equal(trimmed.Area, shown);
		}

		[Fact]
		public void EditingAPeaksNameOrColoredInTheGrid_RepaintsThePeakOnTheCurve()
		{
			SampleRunForm form = Open(0);
			form.ClientSize = new Size(1200, 900); // the window is maximized (no window manager here to do it)
			All<TabControl>(form).First(t => t.TabPages.Cast<TabPage>().Any(p => p.Text == "成分峰")).SelectedIndex = 1;
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			Application.DoEvents();
			d.UpdatePeakIdentification();
			var repainted = new List<Rectangle>();
			form.detectorCurve_UC.detectorCurve_DPB.Invalidated += (s, e) => repainted.Add(e.InvalidRect);
			GridControl grid = PeakPane(form, 0).gridControl_DetectorPeak;
			var view = (GridView)grid.MainView;
			Assert.False(Painted(form.detectorCurve_UC.detectorCurve_DPB, d.peakList[0].Color));

			ClickCell(grid, 0, "Name");
			Assert.True(Post(view, "HCl"));
			Assert.Equal("HCl", d.peakList[0].Name);
			Assert.NotEmpty(repainted);

			ClickCell(grid, 1, "Name"); // a name another peak has is refused
			Assert.False(Post(view, "HCl"));
			Assert.Equal("", d.peakList[1].Name);

			repainted.Clear();
			ClickCell(grid, 0, "Colored");
			Assert.True(view.ValidateEditor());
			Assert.True(d.peakList[0].Colored);
			Assert.NotEmpty(repainted);
			Assert.True(Painted(form.detectorCurve_UC.detectorCurve_DPB, d.peakList[0].Color)); // the curve shows the peak filled
		}
	}
}
