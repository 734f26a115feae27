using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ProTitration.Tests
{
	public class HelpMenuTests
	{
		[Fact]
		public void J07_About_Opens_And_OK_Closes_It()
		{
			using (new TestFolder())
			{
				var mainForm = new MainForm();
				Ui.ClickMenu(mainForm, "Help", "關於 ProTitration");
				var about = Application.OpenForms.OfType<AboutProTitration>().Single();
				Assert.Contains(about.Controls.OfType<Label>(), l => l.Text.Contains("ProTitration"));
				about.Controls.OfType<DevExpress.XtraEditors.SimpleButton>().Single().PerformClick();
				Assert.True(about.IsDisposed);
				mainForm.UnLoadDevice();
			}
		}

		[Fact]
		public void J08_Manuals_Opens_The_Shipped_Page_In_The_Desktop_Opener()
		{
			using (var folder = new TestFolder())
			{
				string manuals = Path.Combine(folder.Path, "Manuals");
				Directory.CreateDirectory(manuals);
				foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manuals")))
					File.Copy(file, Path.Combine(manuals, Path.GetFileName(file)));
				string opened = Path.Combine(folder.Path, "opened.txt");
				File.WriteAllText(Path.Combine(folder.Path, "xdg-open"), "#!/bin/sh\necho \"$@\" > '" + opened + "'\n");
				File.SetAttributes(Path.Combine(folder.Path, "xdg-open"), (FileAttributes)((int)FileAttributes.Normal | unchecked((int)0x80000000) | (0x1ED << 16)));
				string path = Environment.GetEnvironmentVariable("PATH");
				Environment.SetEnvironmentVariable("PATH", folder.Path + ":" + path);
				try
				{
					var mainForm = new MainForm();
					Ui.ClickMenu(mainForm, "Help", "Manuals");
					for (int i = 0; i < 50 && !File.Exists(opened); i++) Thread.Sleep(100);
					string page = File.ReadAllText(opened).Trim();
					Assert.Equal(Path.Combine(manuals, "ProTitration 1.0 user manuals.htm"), page);
					Assert.Contains("批次序列", File.ReadAllText(page));
					mainForm.UnLoadDevice();
				}
				finally { Environment.SetEnvironmentVariable("PATH", path); }
			}
		}
	}
}
