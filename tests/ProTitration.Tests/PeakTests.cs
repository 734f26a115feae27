using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>J27, the run window's peak pane: its grid, the PRCS dialog and the peak export, on a curve of two jumps each
	/// followed by an electrode overshoot (peaks at 1.16 and 3.18 mL, areas 13.5 and 4.5, heights 1.24 and 0.46).</summary>
	public sealed class PeakTests : IDisposable
	{
		readonly TestFolder folder = new TestFolder();
		readonly MainForm mainForm = new MainForm();
		readonly Sequence sequence;
		System.Windows.Forms.Timer timer;

		public PeakTests()
		{
			var sequenceForm = new SequenceForm(mainForm, SequenceForm.enum_OpenOrNew.New);
			sequence = SequenceFileTests.NewSequence(sequenceForm, folder.Path, 1, 2, 15f);
			sequenceForm.curSequence = sequence;
			sequenceForm.curSampleRunList = sequence.GetCollectedSampleRunList();
			sequence.Serialize();
		}

		public void Dispose()
		{
			timer?.Stop();
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
			mainForm.UnLoadDevice();
			folder.Dispose();
		}

		SampleRun Run(int i) => sequence.sampleList[0].sampleRunList[i];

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

		SampleRunForm Open(int run)
		{
			sequence.sequenceForm.OpenOrCloseSampleRunForm(Run(run), true);
			Application.DoEvents();
			return Run(run).sampleRunForm;
		}

		static IEnumerable<T> All<T>(Control c) =>
			c.Controls.Cast<Control>().SelectMany(x => (x is T t ? new[] { t } : new T[0]).Concat(All<T>(x)));

		static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

		static T Field<T>(object target, string name) =>
			(T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

		/// <summary>Answers every modal dialog the code under test opens.</summary>
		void Answer(Action<Form> answer)
		{
			timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
				if (f != null) { timer.Stop(); answer(f); }
			};
			timer.Start();
		}

		static PRCSForm Dialog(DetectorData d)
		{
			var f = new PRCSForm(d);
			f.Show();
			return f;
		}

		/// <summary>Picks the item shown as text from a PRCS editor's list, as the user does.</summary>
		static void Pick(PRCSForm f, string editor, string text)
		{
			var box = (ComboBox)Field<ComboBoxEdit>(f, editor).Controls[0];
			box.SelectedIndex = box.FindStringExact(text);
		}

		static string Functions(DetectorData d) => string.Join(" ", d.peakList.Cast<Peak>().Select(p => p.function + "@" + p.Time.ToString(CultureInfo.InvariantCulture)));

		/// <summary>A mouse-down on the grid cell of the given row and field, as a user's click (it opens the cell's editor).</summary>
		static void ClickCell(GridControl grid, int row, string field)
		{
			var view = (GridView)grid.MainView;
			Point p = Enumerable.Range(0, 400).SelectMany(x => Enumerable.Range(0, 100).Select(y => new Point(x * 3, y * 3)))
				.First(q => { var hi = view.CalcHitInfo(q); return hi.InRowCell && hi.RowHandle == row && hi.Column.FieldName == field; });
			Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
		}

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
		public void J27_Pane_HasATabPerDetector_TabSetsTheExportedDetector_PrcsApplyShowsThePeaksInTheGrid()
		{
			SampleRunForm form = Open(0);
			PeakList_UserControl pane = All<PeakList_UserControl>(form).Single();
			Assert.Equal(6, pane.detectorPeak_UserControlList.Count);
			TabControl tabs = All<TabControl>(pane).Single();
			Assert.Equal(new[] { " 偵檢器 1", " 偵檢器 6" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[5].Text });
			tabs.SelectedIndex = 2;
			Assert.Equal(2, form.indexDetectorData);

			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			var pane1 = (DetectorPeak_UserControl)pane.detectorPeak_UserControlList[0];
			PRCSForm shown = null;
			Answer(f => { shown = (PRCSForm)f; Call(f, "Apply_simpleButton_Click", null, null); f.Close(); });
			Call(pane1, "barButtonItem_PRCS_ItemClick", null, null);
			Assert.Same(d, shown.detectorData);
			Assert.Equal("Filtered@1.16 Filtered@3.18", Functions(d));
			var view = (GridView)pane1.gridControl_DetectorPeak.MainView;
			Assert.Same(d.peakList[1], view.GetRow(1));
			Assert.Null(view.GetRow(2));
			Assert.Equal(75.0f, d.peakList[0].PercentArea, 0);
			Assert.Equal(100f, d.peakList[0].PercentArea + d.peakList[1].PercentArea, 3);
		}

		[Fact]
		public void PrcsForm_Ok_KeepsThePeaksUnlessAValueWasPicked_ThenStoresItAndReidentifies()
		{
			Open(0);
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			Call(Dialog(d), "OK_simpleButton_Click", null, null);
			Assert.Empty(d.peakList);

			PRCSForm f = Dialog(d);
			Pick(f, "comboBoxEdit_MinPeakArea", "5");
			Call(f, "OK_simpleButton_Click", null, null);
			Assert.Equal(5f, d.pRCS.MinPeakArea);
			Assert.Equal("Filtered@1.16 Original@3.18", Functions(d));
		}

		[Fact]
		public void PrcsForm_CopyPasteGoThroughNoiseLevelsBin_ApplyToAllReachesTheSameDetectorOfEveryRun()
		{
			AddCurve(Run(1).detectorDataList[1]);
			Run(1).MemberModified = true; // as the raw-data import leaves it
			sequence.Serialize(); // the second run's curve is on file, as runs not open are
			Open(0);
			DetectorData d = AddCurve(Run(0).detectorDataList[1]);
			PRCSForm copied = Dialog(Run(0).detectorDataList[0]);
			Pick(copied, "comboBoxEdit_MinPeakArea", "5");
			Call(copied, "barButtonItem_Copy_ItemClick", null, null);
			Assert.True(File.Exists(Path.Combine(folder.Path, "NoiseLevels.bin")));

			PRCSForm f = Dialog(d);
			Call(f, "barButtonItem_Paste_ItemClick", null, null);
			Assert.Equal("5", Field<ComboBoxEdit>(f, "comboBoxEdit_MinPeakArea").Controls[0].Text);
			Assert.True(Field<DevExpress.XtraBars.BarButtonItem>(f, "ApplyToAllSamples_barButtonItem").Enabled);
			Call(f, "barButtonItem_ApplyToAllSamples_ItemClick", null, null);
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
		public void J27_PeakExport_Text_HasAPaddedLineOfTheSelectedPropertiesPerPeak()
		{
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			d.UpdatePeakIdentification();
			d.peakList[0].Name = "HCl";
			// the column picker's list, as barButtonItem_TextFile_ItemClick builds it
			var properties = new DisplayedPeakPropertyList(null);
			properties.UpdateDefaultList(PeakList.enum_Usage.Generic_All);
			properties.Select(PeakList.enum_Usage.Generic);
			string file = Path.Combine(folder.Path, "peaks.txt");
			d.Export_peakList(file, GenericIOs.enum_FileFormats.ASCII, properties);
			Assert.Equal(new[]
			{
				"SampleName: Batch 1(1), Section(1), Channel: 1",
				"",
				"         #,            Name,     Time,       Area,  %Area, y_ByArea",
				"         1,             HCl,     1.16,     13.546,  74.97,    0.000",
				"         2,                ,     3.18,      4.523,  25.03,    0.000",
			}, File.ReadAllLines(file).Skip(1));
		}

		[Fact]
		public void J27_EditingAPeaksNameOrColoredInTheGrid_RepaintsThePeakOnTheCurve()
		{
			SampleRunForm form = Open(0);
			form.ClientSize = new Size(1200, 900); // the window is maximized (no window manager here to do it)
			All<TabControl>(form).First(t => t.TabPages.Cast<TabPage>().Any(p => p.Text == "成分峰")).SelectedIndex = 1;
			DetectorData d = AddCurve(Run(0).detectorDataList[0]);
			Application.DoEvents();
			d.UpdatePeakIdentification();
			var repainted = new List<Rectangle>();
			form.detectorCurve_UC.detectorCurve_DPB.Invalidated += (s, e) => repainted.Add(e.InvalidRect);
			GridControl grid = ((DetectorPeak_UserControl)All<PeakList_UserControl>(form).Single().detectorPeak_UserControlList[0]).gridControl_DetectorPeak;
			var view = (GridView)grid.MainView;
			Assert.False(Painted(form.detectorCurve_UC.detectorCurve_DPB, d.peakList[0].Color));

			ClickCell(grid, 0, "Name");
			view.ActiveEditor.Controls[0].Text = "HCl";
			Assert.True(view.ValidateEditor());
			Assert.Equal("HCl", d.peakList[0].Name);
			Assert.NotEmpty(repainted);

			ClickCell(grid, 1, "Name"); // a name another peak has is refused
			view.ActiveEditor.Controls[0].Text = "HCl";
			Assert.False(view.ValidateEditor());
			Assert.Equal("", d.peakList[1].Name);
			Call(view, "CloseEditor", false);

			repainted.Clear();
			ClickCell(grid, 0, "Colored");
			Assert.True(view.ValidateEditor());
			Assert.True(d.peakList[0].Colored);
			Assert.NotEmpty(repainted);
			Assert.True(Painted(form.detectorCurve_UC.detectorCurve_DPB, d.peakList[0].Color)); // the curve shows the peak filled
		}
	}
}
