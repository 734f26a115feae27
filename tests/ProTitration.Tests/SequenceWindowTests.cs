using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>Sequence window jobs J09-J16 through the menu handlers, with the dialogs answered as a user would.</summary>
	public sealed class SequenceWindowTests : IDisposable
	{
		System.Windows.Forms.Timer timer;
		readonly List<string> seen = new List<string>();

		/// <summary>Answers the modal dialogs the code under test opens, in turn (the last answer also answers any further one); seen gets each dialog's texts.</summary>
		void Answer(params Action<Form>[] answers)
		{
			timer?.Stop();
			var queue = new Queue<Action<Form>>(answers);
			Form last = null;
			timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
				if (f == null || f == last) return;
				last = f;
				seen.Add(string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text)
					.Concat(f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))))); // a message box's text is a field
				Action<Form> answer = queue.Count > 1 ? queue.Dequeue() : queue.Peek();
				f.BeginInvoke((Action)(() => answer(f))); // after this tick: an answer may open a dialog in turn
			};
			timer.Start();
		}

		public void Dispose()
		{
			timer?.Stop();
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) // a failed test's windows would repaint files that are gone
				f.Dispose();
		}

		static Action<Form> Press(string text) => f => f.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();

		/// <summary>Chooses a folder in Mono's managed folder chooser and presses OK.</summary>
		static Action<Form> Folder(string path) => f =>
		{
			TreeView tree = f.Controls.OfType<TreeView>().First();
			var node = (TreeNode)Activator.CreateInstance(tree.GetType().DeclaringType.GetNestedType("FBTreeNode", BindingFlags.NonPublic), path);
			node.GetType().GetProperty("RealPath").SetValue(node, path);
			tree.Nodes.Add(node);
			tree.SelectedNode = node;
			f.AcceptButton.PerformClick();
		};

		/// <summary>In Mono's managed file dialog: clicks Personal (the folder it opens on may not exist), types the file name, presses Save / Open.</summary>
		static Action<Form> FileName(string path) => f =>
		{
			Call(f.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).First(c => c.Text == "Personal"), "OnClick", EventArgs.Empty);
			f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			f.AcceptButton.PerformClick();
		};

		static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

		/// <summary>檔案 > 新增 > 批次序列: the folder, then SetNewSequenceForm's counts and maximum volume.</summary>
		SequenceForm NewSequence(MainForm mainForm, string folder, int samples, int runs, int volume)
		{
			Directory.CreateDirectory(folder);
			Answer(Folder(folder), f =>
			{
				((NumericUpDown)f.Controls["numericUpDown_SampleCount"]).Value = samples;
				((NumericUpDown)f.Controls["numericUpDown_SampleRunCount"]).Value = runs;
				((NumericUpDown)f.Controls["numericUpDown_SampleRunTime"]).Value = volume;
				f.AcceptButton.PerformClick();
			});
			Call(mainForm, "barButtonItem_NewSequence_ItemClick", null, null);
			return Application.OpenForms.OfType<SequenceForm>().Last(f => !f.IsDisposed);
		}

		/// <summary>檔案 > 開啟 > 批次序列; the grid is painted (its thumbnails load and release every run).</summary>
		SequenceForm OpenSequence(MainForm mainForm, string folder)
		{
			Answer(Folder(folder));
			Call(mainForm, "barButtonItem_OpenSequence_ItemClick", null, null);
			SequenceForm form = Application.OpenForms.OfType<SequenceForm>().Last(f => !f.IsDisposed);
			form.Refresh();
			return form;
		}

		/// <summary>Reads a run file on its own, as 開啟樣品測試 does.</summary>
		static SampleRun ReadRun(SequenceForm form, string path)
		{
			var run = new SampleRun(form);
			using (Stream stream = File.OpenRead(path))
				run.DeSerialize(stream, new BinaryFormatter());
			return run;
		}

		/// <summary>Clicks a cell of the sequence grid, types text into its editor and posts it (as Enter does); false when refused (then Escape).</summary>
		static bool EditCell(SequenceForm form, int row, string field, string text)
		{
			var view = form.bandedGridView_Sequence;
			Point p = Enumerable.Range(0, 400).SelectMany(x => Enumerable.Range(0, 100).Select(y => new Point(x * 3, y * 3)))
				.First(q => { var hi = view.CalcHitInfo(q); return hi.InRowCell && hi.RowHandle == row && hi.Column.FieldName == field; });
			Call(form.gridControl_Sequence, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			view.ActiveEditor.Controls[0].Text = text;
			if (view.ValidateEditor()) return true;
			Call(view.ActiveEditor.Controls[0], "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Application.DoEvents();
			return false;
		}

		[Fact]
		public void J09_NewSequence_WritesStructureAndOneFilePerRun_GridShowsEachRun()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				SequenceForm form = NewSequence(mainForm, seq, 2, 3, 10);
				Assert.True(File.Exists(Path.Combine(seq, "sequence_structure.bin")));
				Assert.Equal(6, Directory.GetFiles(seq, "*.sru").Length);
				Assert.True(File.Exists(Path.Combine(seq, "Batch 2_R3.sru")));
				Assert.Equal(6, form.curSampleRunList.Count);
				Assert.Equal("Batch 2", form.curSampleRunList[4].SampleName);
				Assert.Equal("2/3", form.curSampleRunList[4].SampleRumINF);
				Assert.Equal(10f, form.curSampleRunList[4].RunTime_Sample);
				Assert.Equal(10f, form.curSampleRunList[4].RunTime);

				Answer(Folder(seq), Press("OK")); // a folder that already holds a sequence is refused
				Call(mainForm, "barButtonItem_NewSequence_ItemClick", null, null);
				Assert.Contains(seen, s => s.Contains("檔案已存在"));
				Assert.Single(Application.OpenForms.OfType<SequenceForm>(), f => !f.IsDisposed);
				form.Dispose();
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J10_J11_J13_MaxVolumeEditedInOneRow_IsSavedForEveryRunOfTheSample_AndReopens()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				NewSequence(mainForm, seq, 2, 2, 10).Dispose();
				SequenceForm form = OpenSequence(mainForm, seq);
				Assert.True(EditCell(form, 1, "RunTime_Sample", "12"));
				Call(form, "Save_ItemClick", null, null);
				form.Dispose();

				SequenceForm again = OpenSequence(mainForm, seq);
				Assert.Equal(new[] { 12f, 12f, 10f, 10f }, again.curSampleRunList.Cast<SampleRun>().Select(r => r.RunTime_Sample));
				Assert.Equal(new[] { 12f, 12f, 10f, 10f }, again.curSampleRunList.Cast<SampleRun>().Select(r => r.RunTime));
				SampleRun first = ReadRun(again, Path.Combine(seq, "Batch 1_R1.sru"));
				Assert.Equal(12f, first.runTime);
				Assert.Equal(6, first.detectorDataList.Count);
				again.Dispose();
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J12_AddInsertDeleteSample_AddRun_RowsAndFilesFollow_AndTheSequenceReopens()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				SequenceForm form = NewSequence(mainForm, seq, 1, 2, 10);
				form.bandedGridView_Sequence.FocusedRowHandle = 0;
				Call(form, "Add_Sample_ItemClick", null, null);
				Call(form, "Insert_Sample_ItemClick", null, null);
				form.bandedGridView_Sequence.FocusedRowHandle = 0;
				Call(form, "Add_SampleRun_ItemClick", null, null);
				form.bandedGridView_Sequence.FocusedRowHandle = 6;
				Answer(Press("Yes"), Press("OK"));
				Call(form, "Delete_Sample_ItemClick", null, null);

				string[] rows = { "New2", "New2", "New2", "Batch 1", "Batch 1" };
				Assert.Equal(rows, form.curSampleRunList.Cast<SampleRun>().Select(r => r.SampleName));
				Assert.Equal(new[] { "Batch 1_R1.sru", "Batch 1_R2.sru", "New2_R1.sru", "New2_R2.sru", "New2_R3.sru" },
					Directory.GetFiles(seq, "*.sru").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
				form.Dispose();
				Assert.Equal(rows, OpenSequence(mainForm, seq).curSampleRunList.Cast<SampleRun>().Select(r => r.SampleName));
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J12_DeleteRunThatIsNotTheLast_LaterRunsTakeTheFreedNames_AndTheSequenceReopens()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				SequenceForm form = NewSequence(mainForm, seq, 1, 3, 10);
				form.curSampleRunList[2].name = "third";
				form.curSampleRunList[2].MemberModified = true;
				Call(form, "Save_ItemClick", null, null);
				form.Refresh();
				form.bandedGridView_Sequence.FocusedRowHandle = 1;
				Answer(Press("Yes"), Press("OK"));
				Call(form, "Delete_SampleRun_ItemClick", null, null);

				Assert.Equal(new[] { "Batch 1_R1.sru", "Batch 1_R2.sru" }, Directory.GetFiles(seq, "*.sru").Select(Path.GetFileName).OrderBy(n => n));
				Assert.Equal("third", ReadRun(form, Path.Combine(seq, "Batch 1_R2.sru")).name);
				form.Dispose();
				SequenceForm again = OpenSequence(mainForm, seq);
				Assert.Equal(2, again.curSampleRunList.Count);
				Assert.Equal("third", again.curSampleRunList[1].name);
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J13_RenameSample_AsksOnceAfterResizes_RenamesItsRunFiles_KeepsTheirData()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				NewSequence(mainForm, seq, 2, 2, 10).Dispose();
				SequenceForm form = OpenSequence(mainForm, seq);
				for (int i = 0; i < 3; i++)
				{
					form.Width += 20;
					Application.DoEvents();
				}
				Answer(Press("Yes"));
				Assert.True(EditCell(form, 2, "SampleName", "Acid"));
				Assert.Single(seen, s => s.Contains("確定要改名"));
				Assert.Equal(new[] { "Acid_R1.sru", "Acid_R2.sru", "Batch 1_R1.sru", "Batch 1_R2.sru" },
					Directory.GetFiles(seq, "*.sru").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
				Call(form, "Save_ItemClick", null, null);
				form.Dispose();

				SequenceForm again = OpenSequence(mainForm, seq);
				Assert.Equal(new[] { "Batch 1", "Batch 1", "Acid", "Acid" }, again.curSampleRunList.Cast<SampleRun>().Select(r => r.SampleName));
				Assert.Equal(6, ReadRun(again, Path.Combine(seq, "Acid_R1.sru")).detectorDataList.Count);
				again.Dispose();
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J13_GridValidators_MaxVolumeWithin0To200_SampleNameUniqueValidAndSavedFirst()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				SequenceForm form = NewSequence(mainForm, seq, 2, 1, 10);
				form.Refresh();
				Assert.False(EditCell(form, 0, "RunTime_Sample", "201"));
				Assert.False(EditCell(form, 0, "RunTime_Sample", "-1"));
				Assert.True(EditCell(form, 0, "RunTime_Sample", "200"));
				Assert.Equal(200f, form.curSampleRunList[0].RunTime_Sample);

				Answer(Press("OK")); // an unsaved change must be saved before a rename
				Assert.False(EditCell(form, 0, "SampleName", "Acid"));
				Assert.Contains(seen, s => s.Contains("請先儲存檔案再更改樣品名稱"));
				Call(form, "Save_ItemClick", null, null);
				Answer(Press("Yes"));
				Assert.False(EditCell(form, 0, "SampleName", "Batch 2"));
				Assert.False(EditCell(form, 0, "SampleName", "a/b"));
				Assert.Equal("Batch 1", form.curSampleRunList[0].SampleName);
				form.Dispose();
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J14_NewAndOpenSampleRunFile_OpenTheRunWindow_TheRunFileRoundTrips()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				SequenceForm form = NewSequence(mainForm, Path.Combine(folder.Path, "seq"), 1, 1, 10);
				string sru = Path.Combine(folder.Path, "single.sru");
				Answer(FileName(sru));
				Call(form, "NewFile_SampleRun_ItemClick", null, null);
				Application.DoEvents();
				SampleRunForm runForm = Application.OpenForms.OfType<SampleRunForm>().Last();
				Assert.True(File.Exists(sru));
				SampleRun run = runForm.sampleRun;
				Assert.Equal(sru, run.fileName);

				run.runTime = 7f;
				run.detectorDataList[1].Name = "NaOH";
				run.detectorDataList[1].detectorPointList.Add(new DetectorPoint(run.detectorDataList[1].detectorPointList, 0.5f, 2.1f));
				run.detectorDataList.dateTimeRun = new DateTime(2024, 5, 6, 7, 8, 9);
				run.MemberModified = true;
				using (Stream stream = File.Create(sru))
					run.Serialize(stream, new BinaryFormatter());
				runForm.Dispose();

				Answer(FileName(sru));
				Call(form, "OpenFile_SampleRun_ItemClick", null, null);
				Application.DoEvents();
				SampleRun read = Application.OpenForms.OfType<SampleRunForm>().Last().sampleRun;
				Assert.Equal(7f, read.runTime);
				Assert.Equal("NaOH", read.detectorDataList[1].Name);
				Assert.Equal(2.1f, read.detectorDataList[1].detectorPointList[0].response);
				Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), read.runDateTime);
				Application.OpenForms.OfType<SampleRunForm>().Last().Dispose();
				form.Dispose();
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J15_SequenceConfigurations_DetectorCountAndChannel_TakenByEveryRunAndItsFile()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				NewSequence(mainForm, seq, 2, 1, 10).Dispose();
				SequenceForm form = OpenSequence(mainForm, seq);
				Answer(f =>
				{
					DataGridView grid = f.Controls.OfType<DataGridView>().Single();
					grid.CurrentCell = grid.Rows[5].Cells[0];
					Press("刪除")(f);
					grid.Rows[0].Cells[2].Value = 3;
					Press("OK")(f);
				});
				Call(form, "SequenceConfigurations_barButtonItem_ItemClick", null, null);
				Call(form, "Save_ItemClick", null, null);
				form.Dispose();

				SequenceForm again = OpenSequence(mainForm, seq);
				Assert.Equal(5, again.curSequence.usedDetectorList.Count);
				foreach (string name in new[] { "Batch 1_R1.sru", "Batch 2_R1.sru" })
				{
					SampleRun run = ReadRun(again, Path.Combine(seq, name));
					Assert.Equal(5, run.detectorDataList.Count);
					Assert.Equal(2, run.detectorDataList[0].DeviceChannel);
					Assert.Equal(5, run.usedDetectorList.Count);
				}
				again.Dispose();
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J16_Summary_ListsEveryDetectorWithTheRunsOwnDateTime_AndWritesTheReport()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				string seq = Path.Combine(folder.Path, "seq");
				SequenceForm form = NewSequence(mainForm, seq, 1, 2, 10);
				SampleRun run = form.curSampleRunList[1];
				run.CheckToLoadedFormFile();
				run.detectorDataList[0].endPointTitrationVolume = 8.5f; // what a titration (J17) leaves in the run
				run.detectorDataList[0].endPointDetected = true;
				run.detectorDataList.dateTimeRun = run.runDateTime = new DateTime(2024, 5, 6, 7, 8, 9);
				run.MemberModified = true;
				run.CheckToReleaseFromFile();
				Call(form, "Save_ItemClick", null, null);
				form.Dispose();

				SequenceForm again = OpenSequence(mainForm, seq);
				string report = Path.Combine(folder.Path, "summary.txt");
				var rows = new List<string>();
				Answer(f =>
				{
					rows.AddRange(f.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>()
						.Select(r => string.Join(";", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
					Press("匯出報表(文字檔)")(f);
				}, FileName(report), Press("關閉"));
				Call(again, "barButtonItem_TitrationDataList_ItemClick", null, null);

				string when = new DateTime(2024, 5, 6, 7, 8, 9).ToString();
				Assert.Equal(12, rows.Count);
				Assert.Equal("1;7;;0;8.5;0;" + when + ";True", rows[6]);
				Assert.Contains(File.ReadAllLines(report), l => l.Contains("8.5") && l.Contains(when));
				again.Dispose();
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void ClosingWhileTheSequenceTitrates_IsRefused()
		{
			using (var folder = new TestFolder())
			{
				var mainForm = new MainForm();
				SequenceForm form = NewSequence(mainForm, Path.Combine(folder.Path, "seq"), 1, 1, 10);
				form.curSequence.startToRun = new Thread(() => { }); // as 進行 sets it while the sequence runs
				Answer(Press("OK"));
				form.Close();
				Assert.Contains(seen, s => s.Contains("尚有序列或樣品測試進行中"));
				Assert.False(form.IsDisposed);
				form.curSequence.startToRun = null;
				form.Dispose();
				mainForm.UnLoadDevice();
			}
		}
	}
}
