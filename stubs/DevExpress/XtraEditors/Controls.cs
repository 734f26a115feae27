// Stand-in for the DevExpress suite (DevExpress.XtraEditors.Controls), written from ProTitration's calls only.
using System;
using System.Collections;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    /// <summary>A button of a button editor; a Combo button is what opens a combo box's list.</summary>
    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; }
    }

    public class EditorButtonCollection : CollectionBase
    {
        public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) List.Add(b); }
        internal bool Has(ButtonPredefines kind) { foreach (EditorButton b in List) if (b.Kind == kind) return true; return false; }
    }

    /// <summary>The items of a combo box, kept with their own types (an int 5 and the text "5" are different items).</summary>
    public class ComboBoxItemCollection : CollectionBase
    {
        internal event EventHandler Changed;
        public int Add(object item) => List.Add(item);
        public void AddRange(object[] items) { foreach (object i in items) List.Add(i); }
        public bool Contains(object item) => List.Contains(item);
        protected override void OnInsertComplete(int index, object value) => Changed?.Invoke(this, EventArgs.Empty);
        protected override void OnRemoveComplete(int index, object value) => Changed?.Invoke(this, EventArgs.Empty);
        protected override void OnClearComplete() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Raised before an edited cell value is written: set Valid = false (and ErrorText) to refuse it.</summary>
    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);
}
