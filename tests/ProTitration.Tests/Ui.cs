using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ProTitration.Tests
{
	/// <summary>Clicks a window's menu item or tool bar button by its captions, as a user picks it.</summary>
	internal static class Ui
	{
		public static ToolStripItem MenuItem(Control form, params string[] captions)
		{
			IEnumerable<ToolStripItem> items = Strips(form).SelectMany(s => s.Items.Cast<ToolStripItem>());
			ToolStripItem item = null;
			foreach (string caption in captions)
			{
				item = items.First(i => i.Text.Trim() == caption);
				items = (item as ToolStripDropDownItem)?.DropDownItems.Cast<ToolStripItem>();
			}
			return item;
		}

		public static void ClickMenu(Control form, params string[] captions) => MenuItem(form, captions).PerformClick();

		static IEnumerable<ToolStrip> Strips(Control control) =>
			(control is ToolStrip strip ? new[] { strip } : new ToolStrip[0]).Concat(control.Controls.Cast<Control>().SelectMany(Strips));
	}

	/// <summary>Jobs of the program's windows, in a fresh working folder with the program started there: menus picked,
	/// cells clicked and dialogs answered as a user does; every window closed and the board released at the end.</summary>
	public abstract class WindowTests : IDisposable
	{
		protected readonly TestFolder folder = new TestFolder();
		protected readonly MainForm mainForm = new MainForm();
		/// <summary>The folder the tests' sequence is made in.</summary>
		protected string seq => Path.Combine(folder.Path, "seq");
		/// <summary>The texts of each dialog answered.</summary>
		protected readonly List<string> seen = new List<string>();
		readonly string path = Environment.GetEnvironmentVariable("PATH");
		System.Windows.Forms.Timer timer;

		public virtual void Dispose()
		{
			timer?.Stop();
			Environment.SetEnvironmentVariable("PATH", path);
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) // a failed test's windows would repaint files that are gone
				f.Dispose();
			mainForm.UnLoadDevice();
			folder.Dispose();
		}

		/// <summary>Answers the modal dialogs the code under test opens, in turn, on each dialog's own thread (the last answer
		/// also answers any further one); a dialog that its answer does not fit or close is closed.</summary>
		protected void Answer(params Action<Form>[] answers)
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
					if (++waited == 100) f.BeginInvoke((Action)f.Close);
					return;
				}
				last = f;
				waited = 0;
				seen.Add(string.Join("|", f.Controls.Cast<Control>().Select(c => c.Text)
					.Concat(f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))))); // a message box's text is a field
				Action<Form> answer = queue.Count > 1 ? queue.Dequeue() : queue.Peek();
				f.BeginInvoke((Action)(() => // after this tick: an answer may open a dialog in turn
				{
					try { answer(f); }
					catch (Exception) { f.Close(); }
				}));
			};
			timer.Start();
		}

		protected static Action<Form> Press(string text) => f => f.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();

		/// <summary>Chooses a folder in Mono's managed folder chooser and presses OK.</summary>
		protected static Action<Form> Folder(string path) => f =>
		{
			TreeView tree = f.Controls.OfType<TreeView>().First();
			var node = (TreeNode)Activator.CreateInstance(tree.GetType().DeclaringType.GetNestedType("FBTreeNode", BindingFlags.NonPublic), path);
			node.GetType().GetProperty("RealPath").SetValue(node, path);
			tree.Nodes.Add(node);
			tree.SelectedNode = node;
			f.AcceptButton.PerformClick();
		};

		/// <summary>In Mono's managed file dialog: clicks Personal (the folder it opens on may not exist), types the file name, presses Save / Open.</summary>
		protected static Action<Form> FileName(string path) => f =>
		{
			Call(f.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).First(c => c.Text == "Personal"), "OnClick", EventArgs.Empty);
			f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			f.AcceptButton.PerformClick();
		};

		protected static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

		protected static T Field<T>(object target, string name) =>
			(T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

		protected static IEnumerable<T> All<T>(Control c) =>
			c.Controls.Cast<Control>().SelectMany(x => (x is T t ? new[] { t } : new T[0]).Concat(All<T>(x)));

		/// <summary>The run window's peak pane: the detector's tab.</summary>
		protected static DetectorPeak_UserControl PeakPane(SampleRunForm form, int detector) =>
			(DetectorPeak_UserControl)All<PeakList_UserControl>(form).Single().detectorPeak_UserControlList[detector];

		/// <summary>A mouse event on the curve view, as the user's mouse raises it.</summary>
		protected static void Mouse(DetectorCurvePictureBox box, string what, MouseButtons button, int x, int y, int delta = 0) =>
			Call(box, "On" + what, new MouseEventArgs(button, 1, x, y, delta));

		/// <summary>A mouse-down on the grid cell of the given row and field, as a user's click (it opens the cell's editor).</summary>
		protected static void ClickCell(GridControl grid, int row, string field)
		{
			var view = (GridView)grid.MainView;
			Point p = Enumerable.Range(0, 400).SelectMany(x => Enumerable.Range(0, 100).Select(y => new Point(x * 3, y * 3)))
				.First(q => { var hi = view.CalcHitInfo(q); return hi.InRowCell && hi.RowHandle == row && hi.Column.FieldName == field; });
			Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
		}

		/// <summary>Types text into the open cell editor and posts it (as Enter does); false when refused (then Escape).</summary>
		protected static bool Post(GridView view, string text)
		{
			view.ActiveEditor.Controls[0].Text = text;
			if (view.ValidateEditor()) return true;
			Call(view.ActiveEditor.Controls[0], "OnKeyDown", new KeyEventArgs(Keys.Escape));
			Application.DoEvents();
			return false;
		}

		/// <summary>Focuses an editor's box and types keys into it ('\b' is Backspace) as the window system hands them on:
		/// key down, character, key up.</summary>
		protected static void Type(BaseEdit edit, string keys)
		{
			Control box = edit.Controls[0];
			edit.Focus();
			foreach (char c in keys)
				foreach (int msg in new[] { 0x100, 0x102, 0x101 }) // WM_KEYDOWN, WM_CHAR, WM_KEYUP
					Call(box, "WndProc", Message.Create(box.Handle, msg, (IntPtr)(msg != 0x102 && c == '.' ? (int)Keys.OemPeriod : c), IntPtr.Zero));
		}

		/// <summary>A click on the button: it takes the focus from the box left (which validates it), then clicks.</summary>
		protected static Action<Form> Click(string name) => f =>
		{
			var button = Field<Button>(f, name);
			button.Focus();
			button.PerformClick();
		};

		/// <summary>An xdg-open first on PATH that notes what it is asked to open; what it noted, once it has.</summary>
		protected Func<string> FakeOpener()
		{
			string noted = Path.Combine(folder.Path, "opened.txt"), script = Path.Combine(folder.Path, "xdg-open");
			File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > '" + noted + "'\n");
			File.SetAttributes(script, (FileAttributes)((int)FileAttributes.Normal | unchecked((int)0x80000000) | (0x1ED << 16)));
			Environment.SetEnvironmentVariable("PATH", folder.Path + ":" + path);
			return () =>
			{
				Pump(() => File.Exists(noted) && File.ReadAllText(noted) != "");
				return File.ReadAllText(noted).Trim();
			};
		}

		/// <summary>Runs the UI thread's messages (the runs BeginInvoke onto it) until done.</summary>
		protected static void Pump(Func<bool> done, int seconds = 10)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>檔案 > 新增 > 批次序列: the folder, then SetNewSequenceForm's counts and maximum volume.</summary>
		protected SequenceForm NewSequence(string path, int samples, int runs, int volume)
		{
			Directory.CreateDirectory(path);
			Answer(Folder(path), f =>
			{
				((NumericUpDown)f.Controls["numericUpDown_SampleCount"]).Value = samples;
				((NumericUpDown)f.Controls["numericUpDown_SampleRunCount"]).Value = runs;
				((NumericUpDown)f.Controls["numericUpDown_SampleRunTime"]).Value = volume;
				f.AcceptButton.PerformClick();
			});
			Ui.ClickMenu(mainForm, "檔案", "新增", "批次序列");
			return Application.OpenForms.OfType<SequenceForm>().Last(f => !f.IsDisposed);
		}

		/// <summary>檔案 > 開啟 > 批次序列; the grid is painted (its thumbnails load and release every run).</summary>
		protected SequenceForm OpenSequence(string path)
		{
			Answer(Folder(path));
			Ui.ClickMenu(mainForm, "檔案", "開啟", "批次序列");
			SequenceForm form = Application.OpenForms.OfType<SequenceForm>().Last(f => !f.IsDisposed);
			form.Refresh();
			return form;
		}

		/// <summary>A sequence window's 檔案 > 新增 > 新增樣品測試: a run of no sample, saved to its .sru and opened in its window.</summary>
		protected SampleRunForm NewSingleRun(SequenceForm form, string sru)
		{
			Answer(FileName(sru));
			Ui.ClickMenu(form, "檔案", "新增", "新增樣品測試");
			Pump(() => Application.OpenForms.OfType<SampleRunForm>().Any(f => f.sampleRun.fileName == sru && f.sampleRun.loaded_sampleRunForm.WaitOne(0)));
			return Application.OpenForms.OfType<SampleRunForm>().Last();
		}

		/// <summary>The grid's 開啟 cell of the row: the run's window.</summary>
		protected static SampleRunForm OpenRun(SequenceForm form, int row)
		{
			form.Refresh();
			ClickCell(form.gridControl_Sequence, row, "OpenSampleRun");
			SampleRun run = form.curSampleRunList[row];
			Pump(() => run.sampleRunForm != null && run.loaded_sampleRunForm.WaitOne(0));
			return run.sampleRunForm;
		}
	}
}
