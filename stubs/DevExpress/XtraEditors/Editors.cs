// Stand-in for the DevExpress suite (DevExpress.XtraEditors), written from ProTitration's calls only.
// Each editor is a Control wrapping a System.Windows.Forms box; its settings live in its Properties (a RepositoryItem),
// which grids share among the editors they open on cells.
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>An editor: EditValue is the value edited (typed, not only text); user changes set it and raise EditValueChanged.</summary>
    public class BaseEdit : Control
    {
        readonly RepositoryItem properties;
        internal readonly Control inner;
        object editValue;
        internal bool sync;
        /// <summary>True once the user changed the value since EditValue was last set (grids write back only modified values).</summary>
        internal bool IsModified;

        internal BaseEdit(RepositoryItem properties, Control inner)
        {
            this.properties = properties;
            this.inner = inner;
            inner.Dock = DockStyle.Fill;
            Controls.Add(inner);
            inner.MouseDown += (s, e) => OnMouseDown(e);
            inner.KeyDown += (s, e) => OnKeyDown(e);
            inner.KeyUp += (s, e) => OnKeyUp(e);
            inner.TextChanged += (s, e) =>
            {
                if (!sync) { IsModified = true; SetValue(ParseText(inner.Text)); }
                OnTextChanged(e);
            };
            properties.Changed += ApplyStyle;
            ApplyStyle(null, null);
        }

        public RepositoryItem Properties => properties;
        public event EventHandler EditValueChanged;

        public virtual object EditValue
        {
            get => editValue;
            set
            {
                sync = true;
                try { ShowValue(value); } finally { sync = false; }
                IsModified = false;
                SetValue(value);
            }
        }

        /// <summary>Raises Validating and, unless a handler cancels, Validated; true when the value was accepted.</summary>
        public bool DoValidate()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnValidating(e);
            if (e.Cancel) return false;
            OnValidated(EventArgs.Empty);
            return true;
        }

        internal bool ReadOnly { set { if (inner is TextBoxBase t) t.ReadOnly = value; else inner.Enabled = !value; } }

        /// <summary>value turned into type: text through the type's converter, other values through Convert; throws if impossible.</summary>
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (value is string s) return TypeDescriptor.GetConverter(type).ConvertFromString(s);
            return Convert.ChangeType(value, type);
        }

        internal virtual void ShowValue(object value) => inner.Text = properties.GetDisplayText(value);
        internal virtual object ParseText(string text) => text;

        internal void SetValue(object value)
        {
            if (Equals(value, editValue)) return;
            editValue = value;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        void ApplyStyle(object sender, EventArgs e)
        {
            if (properties.Style == null) return;
            properties.Style.ApplyTo(this);
            properties.Style.ApplyTo(inner);
            Height = Height; // refit when AutoHeight
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (properties != null && properties.AutoHeight) height = inner.PreferredSize.Height;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); inner.Focus(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) properties.Changed -= ApplyStyle;
            base.Dispose(disposing);
        }
    }

    /// <summary>A text box with a drop-down list of Properties.Items; choosing an item makes that item object the EditValue.</summary>
    public class ComboBoxEdit : BaseEdit
    {
        public ComboBoxEdit() : this(new RepositoryItemComboBox()) { }

        internal ComboBoxEdit(RepositoryItemComboBox properties) : base(properties, new ComboBox())
        {
            properties.Items.Changed += FillList;
            FillList(null, null);
            Box.SelectedIndexChanged += (s, e) =>
            {
                // the list reselecting the item already chosen (Mono does so when it opens) is no change
                if (sync || Box.SelectedIndex < 0 || ReferenceEquals(Box.SelectedItem, chosen)) return;
                chosen = Box.SelectedItem;
                IsModified = true;
                SetValue(Box.SelectedItem);
            };
            // The selected index is the place of the item EditValue shows. When a pick from the list or code setting
            // EditValue moves it, both events are raised; text typed in the box (the inner box then has no item selected,
            // or another one) moves it silently, and the forms check typed text when the box is left.
            EditValueChanged += (s, e) =>
            {
                int i = ((IList)Properties.Items).IndexOf(ParseText(Properties.GetDisplayText(EditValue)));
                if (i == index) return;
                index = i;
                if (IsModified && (i < 0 || Box.SelectedIndex != i)) return;
                SelectedIndexChanged?.Invoke(this, e);
                SelectedValueChanged?.Invoke(this, e);
            };
            // Only a Combo button opens the list (an editor given other buttons only has no list button).
            Box.DropDown += (s, e) =>
            {
                if (Properties.Buttons.Count > 0 && !Properties.Buttons.Has(ButtonPredefines.Combo))
                    BeginInvoke((Action)(() => Box.DroppedDown = false));
            };
        }

        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
        public event EventHandler SelectedIndexChanged, SelectedValueChanged;

        ComboBox Box => (ComboBox)inner;
        object chosen;
        int index = -1;

        /// <summary>Typed text that shows an item stands for that item; any other text stays text.</summary>
        internal override object ParseText(string text)
        {
            foreach (object item in Properties.Items)
                if (Properties.GetDisplayText(item) == text) return item;
            return text;
        }

        void FillList(object sender, EventArgs e)
        {
            sync = true;
            string text = Box.Text;
            Box.Items.Clear();
            foreach (object item in Properties.Items) Box.Items.Add(item);
            Box.Text = text;
            sync = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Properties.Items.Changed -= FillList;
            base.Dispose(disposing);
        }
    }

    /// <summary>Shows EditValue as a link; a click opens it (under Unix through xdg-open: Mono cannot shell-open a link).</summary>
    public class HyperLinkEdit : BaseEdit
    {
        public HyperLinkEdit() : base(new RepositoryItem(), new LinkLabel())
        {
            ((LinkLabel)inner).LinkClicked += (s, e) =>
            {
                try
                {
                    if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", "\"" + Convert.ToString(EditValue).Trim() + "\"");
                    else Process.Start(Convert.ToString(EditValue).Trim());
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
            };
        }
    }

    /// <summary>Editor of RepositoryItemProgressBar: EditValue is the percentage shown (kept within 0-100).</summary>
    internal sealed class ProgressBarControl : BaseEdit
    {
        internal ProgressBarControl(RepositoryItemProgressBar properties) : base(properties, new ProgressBar()) { }

        internal override void ShowValue(object value) =>
            ((ProgressBar)inner).Value = Math.Max(0, Math.Min(100, Convert.ToInt32(value ?? 0)));
    }

    /// <summary>A push button that takes its font and colours from a ViewStyle.</summary>
    public class SimpleButton : Button
    {
        ViewStyle style;
        public ViewStyle Style { get => style; set { style = value; value?.ApplyTo(this); } }

        /// <summary>The caption stays centred on a button less than a text line high inside its 4-pixel borders (Mono draws none there).</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ClientSize.Height - 8 < Font.Height)
                TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }

    public class HScrollBar : System.Windows.Forms.HScrollBar { }
    public class VScrollBar : System.Windows.Forms.VScrollBar { }
}
