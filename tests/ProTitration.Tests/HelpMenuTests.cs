using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ProTitration.Tests
{
	public sealed class HelpMenuTests : WindowTests
	{
		[Fact]
		public void About_Opens_And_OK_Closes_It()
		{
			Ui.ClickMenu(mainForm, "Help", "關於 ProTitration");
			var about = Application.OpenForms.OfType<AboutProTitration>().Single();
			Assert.Contains(about.Controls.OfType<Label>(), l => l.Text.Contains("ProTitration"));
			about.Controls.OfType<DevExpress.XtraEditors.SimpleButton>().Single().PerformClick();
			Assert.True(about.IsDisposed);
		}

		[Fact]
		public void Manuals_Opens_The_Shipped_Page_In_The_Desktop_Opener()
		{
			string manuals = Path.Combine(folder.Path, "Manuals");
			Directory.CreateDirectory(manuals);
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manuals")))
				File.Copy(file, Path.Combine(manuals, Path.GetFileName(file)));
			Func<string> opened = FakeOpener();
			Ui.ClickMenu(mainForm, "Help", "Manuals");
			string page = opened();
			Assert.Equal(Path.Combine(manuals, "ProTitration 1.0 user manuals.htm"), page);
			Assert.Contains("批次序列", File.ReadAllText(page));
		}
	}
}
