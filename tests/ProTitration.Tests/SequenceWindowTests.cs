/*
 * Drives the sequence window through its menus, grid editors and dialogs, then checks the sequence
 * folder's files and what reopening reads back. Each test makes a sequence in seq with
 * NewSequence(seq, samples, runs per sample, maximum volume), edits it, usually saves and disposes
 * the window, and then reopens it with OpenSequence or reads a single run file with ReadRun. Run
 * files are named after the sample and the run, like "Batch 2_R3.sru".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>Sequence window jobs from its menus, with the dialogs answered as a user would.</summary>
	public sealed class SequenceWindowTests : WindowTests
	{
		/// <summary>Reads a run file on its own, as 開啟樣品測試 does.</summary>
		static SampleRun ReadRun(SequenceForm form, string path)
		{
			// The run is tied to the sequence form and filled from its file with a
			// BinaryFormatter, without opening a window.
			var run = new SampleRun(form);
			using (Stream stream = File.OpenRead(path))
				run.DeSerialize(stream, new BinaryFormatter());
			return run;
		}

		/// <summary>Clicks a cell of the sequence grid, types text into its editor and posts it; false when refused.</summary>
		static bool EditCell(SequenceForm form, int row, string field, string text)
		{
			ClickCell(form.gridControl_Sequence, row, field);
			// Returns Post's result, so validator tests assert on whether the grid took the value.
			return Post(form.bandedGridView_Sequence, text);
		}

		[Fact]
		public void NewSequence_WritesStructureAndOneFilePerRun_GridShowsEachRun()
		{
			// Two samples of three runs each give six run files plus the structure file.
			SequenceForm form = NewSequence(seq, 2, 3, 10);
			Assert.True(File.Exists(Path.Combine(seq, "sequence_structure.bin")));
			Assert.Equal(6, Directory.GetFiles(seq, "*.sru").Length);
			Assert.True(File.Exists(Path.Combine(seq, "Batch 2_R3.sru")));
			Assert.Equal(6, form.curSampleRunList.Count);
			// Row 4 is the second run of Batch 2 (rows 3–5), shown as "2/3".
			Assert.Equal("Batch 2", form.curSampleRunList[4].SampleName);
			Assert.Equal("2/3", form.curSampleRunList[4].SampleRumINF);
			Assert.Equal(10f, form.curSampleRunList[4].RunTime_Sample);
			Assert.Equal(10f, form.curSampleRunList[4].RunTime);

			Answer(Folder(seq), Press("OK")); // a folder that already holds a sequence is refused
			Ui.ClickMenu(mainForm, "檔案", "新增", "批次序列");
			Assert.Contains(seen, s => s.Contains("檔案已存在"));
			// The refused folder opens no second sequence window.
			Assert.Single(Application.OpenForms.OfType<SequenceForm>(), f => !f.IsDisposed);
		}

		[Fact]
		public void MaxVolumeEditedInOneRow_IsSavedForEveryRunOfTheSample_AndReopens()
		{
			NewSequence(seq, 2, 2, 10).Dispose();
			SequenceForm form = OpenSequence(seq);
			// Row 1 is Batch 1's second run, and the value reaches both of its runs; the title's
			// "*" marks an unsaved change.
			Assert.True(EditCell(form, 1, "RunTime_Sample", "12"));
			Assert.EndsWith("*", form.Text);
			Ui.ClickMenu(form, "檔案", "儲存");
			form.Refresh();
			Assert.False(form.Text.EndsWith("*"), form.Text); // saved: the title no longer marks a change
			form.Dispose();

			SequenceForm again = OpenSequence(seq);
			Assert.Equal(new[] { 12f, 12f, 10f, 10f }, again.curSampleRunList.Cast<SampleRun>().Select(r => r.RunTime_Sample));
			Assert.Equal(new[] { 12f, 12f, 10f, 10f }, again.curSampleRunList.Cast<SampleRun>().Select(r => r.RunTime));
			// Read straight from the file, the first run holds the new runTime and six detectors.
			SampleRun first = ReadRun(again, Path.Combine(seq, "Batch 1_R1.sru"));
			Assert.Equal(12f, first.runTime);
			Assert.Equal(6, first.detectorDataList.Count);
		}

		[Fact]
		public void AddInsertDeleteSample_AddRun_RowsAndFilesFollow_AndTheSequenceReopens()
		{
			SequenceForm form = NewSequence(seq, 1, 2, 10);
			form.bandedGridView_Sequence.FocusedRowHandle = 0;
			Ui.ClickMenu(form, "編輯", "新增批次");
			Ui.ClickMenu(form, "編輯", "插入批次");
			form.bandedGridView_Sequence.FocusedRowHandle = 0;
			Ui.ClickMenu(form, "編輯", "新增批次重複測試");
			form.bandedGridView_Sequence.FocusedRowHandle = 6;
			Answer(Press("Yes"), Press("OK"));
			// Seven rows are in the grid before this; removing the sample at row 6 leaves the five
			// rows asserted below.
			Ui.ClickMenu(form, "編輯", "移除批次");

			string[] rows = { "New2", "New2", "New2", "Batch 1", "Batch 1" };
			Assert.Equal(rows, form.curSampleRunList.Cast<SampleRun>().Select(r => r.SampleName));
			// Ordinal order puts "Batch" before "New"; the removed sample leaves no files, and the
			// added run gives New2_R3.
			Assert.Equal(new[] { "Batch 1_R1.sru", "Batch 1_R2.sru", "New2_R1.sru", "New2_R2.sru", "New2_R3.sru" },
				Directory.GetFiles(seq, "*.sru").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
			form.Dispose();
			Assert.Equal(rows, OpenSequence(seq).curSampleRunList.Cast<SampleRun>().Select(r => r.SampleName));
		}

		[Fact]
		public void DeleteRunThatIsNotTheLast_LaterRunsTakeTheFreedNames_AndTheSequenceReopens()
		{
			SequenceForm form = NewSequence(seq, 1, 3, 10);
			// Run 3 is named and saved first, so its file carries "third" before the middle run is
			// removed.
			form.curSampleRunList[2].name = "third";
			form.curSampleRunList[2].MemberModified = true;
			Ui.ClickMenu(form, "檔案", "儲存");
			form.Refresh();
			form.bandedGridView_Sequence.FocusedRowHandle = 1;
			Answer(Press("Yes"), Press("OK"));
			Ui.ClickMenu(form, "編輯", "移除批次重複測試");

			// After run 2 is removed, run 3's file takes the freed R2 name together with its data.
			Assert.Equal(new[] { "Batch 1_R1.sru", "Batch 1_R2.sru" }, Directory.GetFiles(seq, "*.sru").Select(Path.GetFileName).OrderBy(n => n));
			Assert.Equal("third", ReadRun(form, Path.Combine(seq, "Batch 1_R2.sru")).name);
			form.Dispose();
			SequenceForm again = OpenSequence(seq);
			Assert.Equal(2, again.curSampleRunList.Count);
			Assert.Equal("third", again.curSampleRunList[1].name);
		}

		[Fact]
		public void RenameSample_AsksOnceAfterResizes_RenamesItsRunFiles_KeepsTheirDataAndAFileOfTheNewName()
		{
			NewSequence(seq, 2, 2, 10).Dispose();
			SequenceForm form = OpenSequence(seq);
			// Several resizes are processed before the edit; the rename must still ask only once.
			for (int i = 0; i < 3; i++)
			{
				form.Width += 20;
				Application.DoEvents();
			}
			File.WriteAllText("Acid", "notes"); // the user's file of that name in the working folder
			Answer(Press("Yes"));
			Assert.True(EditCell(form, 2, "SampleName", "Acid"));
			Assert.Single(seen, s => s.Contains("確定要改名"));
			Assert.Equal("notes", File.ReadAllText("Acid"));
			// Only Batch 2's two run files take the new name; Batch 1's keep theirs.
			Assert.Equal(new[] { "Acid_R1.sru", "Acid_R2.sru", "Batch 1_R1.sru", "Batch 1_R2.sru" },
				Directory.GetFiles(seq, "*.sru").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
			Ui.ClickMenu(form, "檔案", "儲存");
			form.Dispose();

			SequenceForm again = OpenSequence(seq);
			Assert.Equal(new[] { "Batch 1", "Batch 1", "Acid", "Acid" }, again.curSampleRunList.Cast<SampleRun>().Select(r => r.SampleName));
			// The renamed file still holds its six detectors.
			Assert.Equal(6, ReadRun(again, Path.Combine(seq, "Acid_R1.sru")).detectorDataList.Count);
		}

		[Fact]
		public void GridValidators_MaxVolumeWithin0To200_SampleNameUniqueValidAndSavedFirst()
		{
			SequenceForm form = NewSequence(seq, 2, 1, 10);
			form.Refresh();
			// 201 and −1 are refused and 200 is accepted, so the range is 0 to 200 with 200
			// included.
			Assert.False(EditCell(form, 0, "RunTime_Sample", "201"));
			Assert.False(EditCell(form, 0, "RunTime_Sample", "-1"));
			Assert.True(EditCell(form, 0, "RunTime_Sample", "200"));
			Assert.Equal(200f, form.curSampleRunList[0].RunTime_Sample);

			Answer(Press("OK")); // an unsaved change must be saved before a rename
			// With the maximum-volume edit unsaved, the rename is refused and a save is asked for
			// first.
			Assert.False(EditCell(form, 0, "SampleName", "Acid"));
			Assert.Contains(seen, s => s.Contains("請先儲存檔案再更改樣品名稱"));
			Ui.ClickMenu(form, "檔案", "儲存");
			Answer(Press("Yes"));
			// After saving, a name held by another sample and a name with "/" are both refused, so
			// the name stays "Batch 1".
			Assert.False(EditCell(form, 0, "SampleName", "Batch 2"));
			Assert.False(EditCell(form, 0, "SampleName", "a/b"));
			Assert.Equal("Batch 1", form.curSampleRunList[0].SampleName);
		}

		[Fact]
		public void NewAndOpenSampleRunFile_OpenTheRunWindow_TheRunFileRoundTrips()
		{
			SequenceForm form = NewSequence(seq, 1, 1, 10);
			string sru = Path.Combine(folder.Path, "single.sru");
			SampleRunForm runForm = NewSingleRun(form, sru);
			Assert.True(File.Exists(sru));
			SampleRun run = runForm.sampleRun;
			Assert.Equal(sru, run.fileName);

			// The run is changed and serialized straight to its file, so the window opened later
			// must get these values from it.
			run.runTime = 7f;
			run.detectorDataList[1].Name = "NaOH";
			run.detectorDataList[1].detectorPointList.Add(new DetectorPoint(run.detectorDataList[1].detectorPointList, 0.5f, 2.1f));
			run.detectorDataList.dateTimeRun = new DateTime(2024, 5, 6, 7, 8, 9);
			run.MemberModified = true;
			using (Stream stream = File.Create(sru))
				run.Serialize(stream, new BinaryFormatter());
			runForm.Dispose();

			Answer(FileName(sru));
			Ui.ClickMenu(form, "檔案", "開啟", "開啟樣品測試");
			// DoEvents lets the run window open; the newest SampleRunForm is the one just opened.
			Application.DoEvents();
			SampleRun read = Application.OpenForms.OfType<SampleRunForm>().Last().sampleRun;
			Assert.Equal(7f, read.runTime);
			Assert.Equal("NaOH", read.detectorDataList[1].Name);
			Assert.Equal(2.1f, read.detectorDataList[1].detectorPointList[0].response);
			// The list's dateTimeRun written before comes back as the run's runDateTime.
			Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), read.runDateTime);
		}

		[Fact]
		public void SequenceConfigurations_DetectorCountAndChannel_TakenByEveryRunAndItsFile()
		{
			NewSequence(seq, 2, 1, 10).Dispose();
			SequenceForm form = OpenSequence(seq);
			Answer(f =>
			{
				// Row 5, the sixth detector, is deleted, and 3 is put in the first row's third
				// cell, which reads back below as DeviceChannel 2.
				DataGridView grid = f.Controls.OfType<DataGridView>().Single();
				grid.CurrentCell = grid.Rows[5].Cells[0];
				Press("刪除")(f);
				grid.Rows[0].Cells[2].Value = 3;
				Press("OK")(f);
			});
			Ui.ClickMenu(form, "選擇儀器連接組態設定");
			Ui.ClickMenu(form, "檔案", "儲存");
			form.Dispose();

			SequenceForm again = OpenSequence(seq);
			// Five detectors remain, in the sequence and in each run file.
			Assert.Equal(5, again.curSequence.usedDetectorList.Count);
			foreach (string name in new[] { "Batch 1_R1.sru", "Batch 2_R1.sru" })
			{
				SampleRun run = ReadRun(again, Path.Combine(seq, name));
				Assert.Equal(5, run.detectorDataList.Count);
				Assert.Equal(2, run.detectorDataList[0].DeviceChannel);
				Assert.Equal(5, run.usedDetectorList.Count);
			}
		}

		[Fact]
		public void Summary_ListsEveryDetectorWithTheRunsOwnDateTime_AndWritesTheReport()
		{
			SequenceForm form = NewSequence(seq, 1, 2, 10);
			SampleRun run = form.curSampleRunList[1];
			// The edit sits between CheckToLoadedFormFile and CheckToReleaseFromFile with
			// MemberModified set, and the save that follows must carry it to the run file.
			run.CheckToLoadedFormFile();
			run.detectorDataList[0].endPointTitrationVolume = 8.5f; // what a titration leaves in the run
			run.detectorDataList[0].endPointDetected = true;
			run.detectorDataList.dateTimeRun = run.runDateTime = new DateTime(2024, 5, 6, 7, 8, 9);
			run.MemberModified = true;
			run.CheckToReleaseFromFile();
			Ui.ClickMenu(form, "檔案", "儲存");
			form.Dispose();

			SequenceForm again = OpenSequence(seq);
			string report = Path.Combine(folder.Path, "summary.txt");
			var rows = new List<string>();
			Answer(f =>
			{
				rows.AddRange(f.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>()
					.Select(r => string.Join(";", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
				Press("匯出報表(文字檔)")(f);
			}, FileName(report), Press("關閉"));
			Ui.ClickMenu(again, "定量數據結果摘要報表");

			string when = new DateTime(2024, 5, 6, 7, 8, 9).ToString();
			// Two runs of six detectors give 12 rows; row 6 is the first detector of the second
			// run, holding the 8.5 end point, the run's date and True.
			Assert.Equal(12, rows.Count);
			Assert.Equal("1;7;;0;8.5;0;" + when + ";True", rows[6]);
			Assert.Contains(File.ReadAllLines(report), l => l.Contains("8.5") && l.Contains(when));
		}

		[Fact]
		public void ClosingWhileTheSequenceOrARunOfItsWindowTitrates_IsRefused()
		{
			SequenceForm form = NewSequence(seq, 1, 1, 10);
			// A thread that is never started is put in startToRun; closing must be refused while
			// it is set, and the field is cleared afterwards.
			form.curSequence.startToRun = new Thread(() => { }); // as 進行 sets it while the sequence runs
			Answer(Press("OK"));
			form.Close();
			Assert.Contains(seen, s => s.Contains("尚有序列或樣品測試進行中"));
			Assert.False(form.IsDisposed);
			form.curSequence.startToRun = null;

			// The second refusal comes from the run flag alone, so the count of that message rises
			// to two.
			form.deviceIsRunning = true; // as a run window's 開始進行單一樣品測試 sets it while the run titrates alone
			form.Close();
			Assert.Equal(2, seen.Count(s => s.Contains("尚有序列或樣品測試進行中")));
			Assert.False(form.IsDisposed);
			form.deviceIsRunning = false;
		}
	}
}
