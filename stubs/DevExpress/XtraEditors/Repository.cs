// Stand-in for the DevExpress suite (DevExpress.XtraEditors.Repository), written from ProTitration's calls only.
// A repository item holds an editor's settings; grids and bars ask it for a fresh editor control per cell.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of a text editor; the base of the other items.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        ViewStyle style;
        bool initializing;
        internal event EventHandler Changed;

        public string Name { get; set; }
        /// <summary>When true an editor keeps the natural height of its box instead of the height it is given.</summary>
        public bool AutoHeight { get; set; } = true;
        /// <summary>Font and colours of the editors made from this item.</summary>
        public ViewStyle Style { get => style; set { style = value; OnChanged(); } }

        /// <summary>A new editor control, editing through this item's settings.</summary>
        public virtual BaseEdit CreateEditor() => new BaseEdit(this, new System.Windows.Forms.TextBox());
        public virtual string GetDisplayText(object value) => value == null ? "" : Convert.ToString(value);

        public void BeginInit() => initializing = true;
        public void EndInit() { initializing = false; OnChanged(); }
        void OnChanged() { if (!initializing) Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>A drop-down list of typed items; the edit value is the chosen item itself, or the typed text if no item shows that text.</summary>
    public class RepositoryItemComboBox : RepositoryItem
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public override BaseEdit CreateEditor() => new ComboBoxEdit(this);
    }

    /// <summary>A progress bar whose edit value is the percentage done (0-100).</summary>
    public class RepositoryItemProgressBar : RepositoryItem
    {
        public override BaseEdit CreateEditor() => new ProgressBarControl(this);
    }
}
