// Stand-in for the DevExpress suite (DevExpress.XtraBars), written from ProTitration's calls only.
// A BarManager turns its bars into real strips on its form once initialised: the MainMenu bar becomes a
// MenuStrip whose sub items drop down their links, the StatusBar a StatusStrip, any other bar a ToolStrip,
// each put in the BarDockControl of the side the bar docks to.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { Left, Top, Right, Bottom }
    /// <summary>Sides a bar may dock to (bit n allows BarDockStyle n).</summary>
    [Flags] public enum BarCanDockStyle { Left = 1, Top = 2, Right = 4, Bottom = 8, All = 15 }
    public enum BarItemVisibility { Always, Never }
    public enum BarLinkUserDefines { Width }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    public class ItemClickEventArgs : EventArgs
    {
        public BarItem Item { get; }
        public ItemClickEventArgs(BarItem item) { Item = item; }
    }

    /// <summary>One appearance of an item in a bar or sub menu; Width (when the user defined it) fixes the shown width.</summary>
    public class LinkPersistInfo
    {
        internal readonly BarItem Item;
        internal readonly int Width;
        public LinkPersistInfo(BarItem item) { Item = item; }
        // src passes (Width, item, "", false, true, true, width); the string and flags change nothing src relies on.
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string s, bool b1, bool b2, bool b3, int width)
        { Item = item; if (userDefines == BarLinkUserDefines.Width) Width = width; }
    }

    /// <summary>A command shown as a menu item, tool button or status pane wherever a bar or sub item links it.</summary>
    public class BarItem : Component
    {
        string caption = "";
        bool enabled = true, useOwnFont;
        BarItemVisibility visibility;
        Font ownFont;
        internal BarManager Manager;
        internal readonly List<ToolStripItem> Links = new List<ToolStripItem>();

        public int Id { get; set; }
        public string Name { get; set; }
        public event ItemClickEventHandler ItemClick;

        public string Caption { get => caption; set { caption = value ?? ""; Apply(); } }
        public bool Enabled { get => enabled; set { enabled = value; Apply(); } }
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; Apply(); } }
        public Font OwnFont { get => ownFont; set { ownFont = value; Apply(); } }
        public bool UseOwnFont { get => useOwnFont; set { useOwnFont = value; Apply(); } }

        /// <summary>Runs a on the thread of the manager's form (queued when called from another thread, so it never blocks).</summary>
        internal void OnUI(Action a)
        {
            Control f = Manager?.Form;
            if (f != null && f.InvokeRequired) { try { f.BeginInvoke(a); } catch (InvalidOperationException) { } }
            else a();
        }
        internal void Apply() => OnUI(() => { foreach (var t in Links) Show(t); });

        /// <summary>Puts the item's state on one shown link.</summary>
        internal virtual void Show(ToolStripItem t)
        {
            t.Text = caption;
            t.Enabled = enabled;
            t.Available = visibility != BarItemVisibility.Never;
            if (useOwnFont && ownFont != null) t.Font = ownFont;
        }

        /// <summary>The strip item for a link: in a menu, a status bar or a tool bar.</summary>
        internal virtual ToolStripItem NewLink(BarManager m, bool menu, bool status) =>
            menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();

        internal ToolStripItem CreateLink(BarManager m, LinkPersistInfo info, bool menu, bool status)
        {
            Manager = m;
            var t = NewLink(m, menu, status);
            t.Name = Name;
            if (info.Width > 0) { t.AutoSize = false; t.Width = info.Width; }
            t.Click += (s, e) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
            Links.Add(t);
            Show(t);
            return t;
        }
    }

    public class BarButtonItem : BarItem { }

    /// <summary>A toggle: its links check and uncheck themselves when clicked.</summary>
    public class BarCheckItem : BarItem
    {
        internal override ToolStripItem NewLink(BarManager m, bool menu, bool status) =>
            menu ? new ToolStripMenuItem { CheckOnClick = true } : (ToolStripItem)new ToolStripButton { CheckOnClick = true };
    }

    /// <summary>A text pane; in a status bar it takes the free width and aligns its text as TextAlignment says.</summary>
    public class BarStaticItem : BarItem
    {
        StringAlignment textAlignment = StringAlignment.Center;
        public StringAlignment TextAlignment { get => textAlignment; set { textAlignment = value; Apply(); } }

        internal override ToolStripItem NewLink(BarManager m, bool menu, bool status) =>
            menu ? new ToolStripMenuItem() : status ? new ToolStripStatusLabel { Spring = true } : (ToolStripItem)new ToolStripLabel();

        internal override void Show(ToolStripItem t)
        {
            base.Show(t);
            if (!(t is ToolStripMenuItem))
                t.TextAlign = textAlignment == StringAlignment.Near ? ContentAlignment.MiddleLeft
                    : textAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter;
        }
    }

    /// <summary>A menu (in a menu bar or sub menu) or drop-down button (in a tool bar) listing its own links.</summary>
    public class BarSubItem : BarItem
    {
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();

        internal override ToolStripItem NewLink(BarManager m, bool menu, bool status)
        {
            var t = menu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
            m.AddLinks(t.DropDownItems, LinksPersistInfo, true, false);
            return t;
        }
    }

    /// <summary>An editor made from the repository item Edit, hosted in the bar; EditValue is the editor's value.</summary>
    public class BarEditItem : BarItem
    {
        object editValue;
        public RepositoryItem Edit { get; set; }
        public object EditValue
        {
            get => editValue;
            set { editValue = value; OnUI(() => { foreach (var t in Links) if (((ToolStripControlHost)t).Control is BaseEdit e) e.EditValue = editValue; }); }
        }

        internal override ToolStripItem NewLink(BarManager m, bool menu, bool status)
        {
            var e = Edit.CreateEditor();
            e.EditValue = editValue;
            return new ToolStripControlHost(e);
        }

        internal override void Show(ToolStripItem t)
        {
            t.Enabled = Enabled;
            t.Available = Visibility != BarItemVisibility.Never;
        }
    }

    /// <summary>Font and background of a bar's strip; BackColor2 makes the background a gradient.</summary>
    public class BarAppearance
    {
        readonly Bar bar;
        Font font; Color backColor, backColor2;
        internal BarAppearance(Bar bar) { this.bar = bar; Options = new BarAppearanceOptions(bar); }
        public BarAppearanceOptions Options { get; }
        public Font Font { get => font; set { font = value; bar.ShowAppearance(); } }
        public Color BackColor { get => backColor; set { backColor = value; bar.ShowAppearance(); } }
        public Color BackColor2 { get => backColor2; set { backColor2 = value; bar.ShowAppearance(); } }
    }
    public class BarAppearanceOptions
    {
        readonly Bar bar;
        bool useFont;
        internal BarAppearanceOptions(Bar bar) { this.bar = bar; }
        public bool UseFont { get => useFont; set { useFont = value; bar.ShowAppearance(); } }
    }

    /// <summary>MultiLine wraps the items onto more rows; DrawDragBorder shows the strip's grip;
    /// AllowQuickCustomization shows its overflow button; UseWholeRow stretches the strip over its row.</summary>
    public class OptionsBar
    {
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
    }

    public class Bar : Component
    {
        internal ToolStrip Strip;
        public Bar() { Appearance = new BarAppearance(this); }
        public string BarName { get; set; }
        public string Text { get; set; }
        /// <summary>Order of the bar's row in its dock area (row 0 first) and its order within the row.</summary>
        public int DockRow { get; set; }
        public int DockCol { get; set; }
        public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public OptionsBar OptionsBar { get; } = new OptionsBar();
        public BarAppearance Appearance { get; }
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();

        /// <summary>The side the bar docks to: DockStyle, or the first side CanDockStyle allows when it does not allow that one.</summary>
        internal DockStyle Side
        {
            get
            {
                int s = (int)DockStyle;
                if (((int)CanDockStyle & (1 << s)) == 0)
                    s = Enumerable.Range(0, 4).FirstOrDefault(i => ((int)CanDockStyle & (1 << i)) != 0);
                return new[] { System.Windows.Forms.DockStyle.Left, System.Windows.Forms.DockStyle.Top, System.Windows.Forms.DockStyle.Right, System.Windows.Forms.DockStyle.Bottom }[s];
            }
        }

        internal void ShowAppearance()
        {
            var s = Strip;
            if (s == null) return;
            Action a = () =>
            {
                if (Appearance.Options.UseFont && Appearance.Font != null) s.Font = Appearance.Font;
                if (!Appearance.BackColor.IsEmpty) s.Renderer = new GradientRenderer(Appearance.BackColor, Appearance.BackColor2.IsEmpty ? Appearance.BackColor : Appearance.BackColor2);
            };
            if (s.InvokeRequired) s.BeginInvoke(a); else a();
        }

        class GradientRenderer : ToolStripProfessionalRenderer
        {
            readonly Color c1, c2;
            public GradientRenderer(Color c1, Color c2) { this.c1 = c1; this.c2 = c2; }
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                var r = e.AffectedBounds;
                if (r.Width <= 0 || r.Height <= 0) return;
                using (var b = new LinearGradientBrush(r, c1, c2, LinearGradientMode.Vertical)) e.Graphics.FillRectangle(b, r);
            }
        }
    }

    /// <summary>The area along one side of the form that holds the strips of the bars docked there, one row each in
    /// the order added; it is as high (on the left and right: as wide) as its rows together. A strip that Stretch
    /// (UseWholeRow) takes the whole row, any other strip its own length.</summary>
    public class BarDockControl : Control
    {
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            bool v = Dock == DockStyle.Left || Dock == DockStyle.Right;
            int n = 0;
            foreach (Control c in Controls)
            {
                var s = c as ToolStrip;
                int len = v ? Height : Width;
                if (s != null && !s.Stretch) len = Math.Min(len, v ? s.PreferredSize.Height : s.PreferredSize.Width);
                var p = c.GetPreferredSize(v ? new Size(0, len) : new Size(len, 0));
                if (v) c.SetBounds(n, 0, p.Width, len); else c.SetBounds(0, n, len, p.Height);
                n += v ? p.Width : p.Height;
            }
            if (v) Width = n; else Height = n;
        }
    }

    public class BarManager : Component, ISupportInitialize
    {
        Control form;
        Docking.DockManager dockManager;
        bool initializing;

        public List<Bar> Bars { get; } = new List<Bar>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public List<BarItem> Items { get; } = new List<BarItem>();
        /// <summary>Editor settings the bars' edit items use; disposed with the manager.</summary>
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        /// <summary>The Id the next item added in a designer would get.</summary>
        public int MaxItemId { get; set; }
        /// <summary>The form's dock manager; its panels dock inside this manager's bar dock controls.</summary>
        public Docking.DockManager DockManager
        {
            get => dockManager;
            set { dockManager = value; if (value != null && !value.TopZIndexControls.Contains(typeof(BarDockControl).FullName)) value.TopZIndexControls.Add(typeof(BarDockControl).FullName); }
        }

        /// <summary>The form or control that shows the bars; setting it outside BeginInit/EndInit builds them.</summary>
        public Control Form { get => form; set { form = value; if (!initializing) Build(); } }

        public void BeginInit() => initializing = true;
        public void EndInit() { initializing = false; Build(); }

        void Build()
        {
            if (form == null) return;
            var sides = new[] { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };
            for (int i = 0; i < DockControls.Count && i < 4; i++)
                if (DockControls[i].Dock == DockStyle.None) DockControls[i].Dock = sides[i];
            foreach (var it in Items) { it.Manager = this; it.Links.Clear(); }
            foreach (var bar in Bars.OrderBy(b => b.DockRow).ThenBy(b => b.DockCol))
            {
                bar.Strip?.Dispose();
                ToolStrip s = bar == MainMenu ? new MenuStrip() : bar == StatusBar ? new StatusStrip() : new ToolStrip();
                s.Name = bar.BarName;
                s.Text = bar.Text;
                var o = bar.OptionsBar;
                if (o.MultiLine && !(s is StatusStrip)) s.LayoutStyle = ToolStripLayoutStyle.Flow;
                s.GripStyle = o.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
                s.CanOverflow = o.AllowQuickCustomization;
                s.Stretch = o.UseWholeRow;
                AddLinks(s.Items, bar.LinksPersistInfo, s is MenuStrip, s is StatusStrip);
                bar.Strip = s;
                bar.ShowAppearance();

                DockStyle side = bar.Side;
                Control host = DockControls.FirstOrDefault(d => d.Dock == side);
                bool vertical = side == DockStyle.Left || side == DockStyle.Right;
                if (vertical) s.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                if (host == null) { s.Dock = side; form.Controls.Add(s); continue; }
                s.Dock = DockStyle.None;
                s.AutoSize = false; // the dock control sets its bounds
                host.Controls.Add(s);
            }
        }

        internal void AddLinks(ToolStripItemCollection target, List<LinkPersistInfo> links, bool menu, bool status)
        {
            foreach (var l in links) if (l.Item != null) target.Add(l.Item.CreateLink(this, l, menu, status));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { foreach (var b in Bars) b.Strip?.Dispose(); foreach (var r in RepositoryItems) r.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
