// Stand-in for the DevExpress suite (DevExpress.XtraBars.Docking), written from ProTitration's calls only.
// A DockManager docks panels to the edges of its form, inside the controls named in TopZIndexControls
// (the bar dock areas); panels docked as tabs share one tab group panel whose pages switch between them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Top, Bottom }

    public delegate void ActivePanelChangedEventHandler(object sender, ActivePanelChangedEventArgs e);
    public class ActivePanelChangedEventArgs : EventArgs
    {
        public DockPanel Panel { get; }
        public ActivePanelChangedEventArgs(DockPanel panel) { Panel = panel; }
    }

    /// <summary>What the user may do with a panel. The stand-in's panels have no caption buttons and are never
    /// floated, auto-hidden, closed or dragged by the user, which is what src asks for; these keep its settings.</summary>
    public class DockPanelOptions
    {
        public bool ShowAutoHideButton { get; set; }
        public bool AllowFloating { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool AllowDockBottom { get; set; }
        public bool AllowDockFill { get; set; }
    }

    /// <summary>A container docked to an edge of the manager's form, or a page of a tab group (ParentPanel).</summary>
    public class DockPanel : Panel
    {
        string tabText;
        TabPage page;      // set while this panel is a page of a tab group
        TabControl tabs;   // set when this panel is a tab group
        internal DockManager Manager;

        public DockPanelOptions Options { get; } = new DockPanelOptions();
        /// <summary>The tab group holding this panel, or null.</summary>
        public DockPanel ParentPanel { get; private set; }
        /// <summary>Text of the panel's tab (its Text when not set).</summary>
        public string TabText { get => tabText ?? Text; set { tabText = value; if (page != null) page.Text = TabText; } }
        /// <summary>Position among the pages of its tab group, or among the manager's panels.</summary>
        public int Index => ParentPanel != null ? ParentPanel.tabs.TabPages.IndexOf(page) : Manager?.panels.IndexOf(this) ?? -1;
        /// <summary>A page has its tab group's size: sizing a page sizes the group.</summary>
        public new System.Drawing.Size Size { get => base.Size; set { if (ParentPanel != null) ParentPanel.Size = value; else base.Size = value; } }

        /// <summary>Makes this panel page `index` of target's tab group, turning target into a group's first page if needed.</summary>
        public void DockAsTab(DockPanel target, int index)
        {
            var group = target.ParentPanel;
            if (group == null)
            {
                group = new DockPanel { Manager = target.Manager, Dock = target.Dock, Size = target.Size, tabs = new TabControl { Dock = DockStyle.Fill } };
                var g = group;
                group.tabs.SelectedIndexChanged += (s, e) =>
                    g.Manager?.OnActivePanelChanged(g.tabs.SelectedTab == null ? null : (DockPanel)g.tabs.SelectedTab.Controls[0]);
                group.Controls.Add(group.tabs);
                var host = target.Parent;
                if (host != null) { int z = host.Controls.GetChildIndex(target); host.Controls.Add(group); host.Controls.SetChildIndex(group, z); }
                var list = target.Manager?.panels;
                if (list != null) list[list.IndexOf(target)] = group;
                group.AddPage(target, 0);
            }
            Manager?.panels.Remove(this);
            group.AddPage(this, index);
        }

        void AddPage(DockPanel p, int index)
        {
            p.Parent?.Controls.Remove(p);
            p.page = new TabPage(p.TabText);
            p.ParentPanel = this;
            p.Dock = DockStyle.Fill;
            p.page.Controls.Add(p);
            tabs.TabPages.Insert(Math.Max(0, Math.Min(index, tabs.TabPages.Count)), p.page);
        }
    }

    public class DockManager : Component, ISupportInitialize
    {
        internal readonly List<DockPanel> panels = new List<DockPanel>();
        Control suspended;

        /// <summary>The form or control the panels dock in.</summary>
        public Control Form { get; set; }
        /// <summary>Full type names of controls that stay outside the panels (the panels dock inside them).</summary>
        public List<string> TopZIndexControls { get; } = new List<string>();
        /// <summary>Raised when another page of a tab group is shown, with that page's panel.</summary>
        public event ActivePanelChangedEventHandler ActivePanelChanged;

        internal void OnActivePanelChanged(DockPanel p) => ActivePanelChanged?.Invoke(this, new ActivePanelChangedEventArgs(p));

        public DockPanel AddPanel(DockingStyle style)
        {
            var p = new DockPanel { Manager = this, Dock = style == DockingStyle.Top ? DockStyle.Top : DockStyle.Bottom };
            panels.Add(p);
            var cs = Form.Controls;
            cs.Add(p);
            // put the panel in front of the earlier panels and of the controls listed in TopZIndexControls:
            // those dock first, outside it
            int z = cs.Count - 1;
            foreach (Control c in cs)
                for (var t = c.GetType(); t != null && c != p; t = t.BaseType)
                    if (c is DockPanel || TopZIndexControls.Contains(t.FullName)) { z = Math.Min(z, cs.GetChildIndex(c)); break; }
            cs.SetChildIndex(p, z);
            return p;
        }

        /// <summary>Removes and disposes every panel.</summary>
        public void Clear()
        {
            foreach (var p in panels) { p.Parent?.Controls.Remove(p); p.Dispose(); }
            panels.Clear();
        }

        public void BeginInit() { suspended = Form; suspended?.SuspendLayout(); }
        public void EndInit() { suspended?.ResumeLayout(); suspended = null; }
    }
}
