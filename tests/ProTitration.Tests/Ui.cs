using System.Linq;
using System.Windows.Forms;

namespace ProTitration.Tests
{
	/// <summary>Clicks a form's menu item by its captions, as a user picks it from the menu bar.</summary>
	internal static class Ui
	{
		public static ToolStripMenuItem MenuItem(Form form, params string[] captions)
		{
			ToolStripItemCollection items = FindMenu(form).Items;
			ToolStripMenuItem item = null;
			foreach (string caption in captions)
			{
				item = items.OfType<ToolStripMenuItem>().First(i => i.Text == caption);
				items = item.DropDownItems;
			}
			return item;
		}

		public static void ClickMenu(Form form, params string[] captions) => MenuItem(form, captions).PerformClick();

		private static MenuStrip FindMenu(Control control)
		{
			if (control is MenuStrip menu) return menu;
			foreach (Control child in control.Controls)
			{
				MenuStrip found = FindMenu(child);
				if (found != null) return found;
			}
			return null;
		}
	}
}
