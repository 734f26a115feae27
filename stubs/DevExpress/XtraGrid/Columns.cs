// Stand-in for DevExpress.XtraGrid.Columns (GridColumn and its options), written from ProTitration's calls only.
using System.Collections;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>ReadOnly: the cell editor opens but nothing typed in it is written back.</summary>
    [System.Flags]
    public enum ColumnOptions { ReadOnly = 1 }

    /// <summary>Left: a band that stays at the left edge while the other bands scroll sideways.</summary>
    public enum FixedStyle { None, Left }

    public class OptionsColumn
    {
        /// <summary>False: the column's cells open no editor at all.</summary>
        public bool AllowEdit = true;
    }

    /// <summary>A grid column: shows, and edits, the row objects' property named FieldName.</summary>
    public class GridColumn
    {
        string fieldName, caption;
        int visibleIndex = -1, width = 75, minWidth = 20;
        ColumnOptions options;
        internal GridView View;

        public string FieldName { get => fieldName; set => Set(ref fieldName, value); }
        /// <summary>Header text; FieldName when no caption was given.</summary>
        public string Caption { get => caption ?? fieldName; set => Set(ref caption, value); }
        /// <summary>Display position among the visible columns (of its band in a banded view); negative hides the column.</summary>
        public int VisibleIndex { get => visibleIndex; set => Set(ref visibleIndex, value); }
        public int Width { get => width; set => Set(ref width, value); }
        public int MinWidth { get => minWidth; set => Set(ref minWidth, value); }
        public ColumnOptions Options { get => options; set => Set(ref options, value); }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        void Set<T>(ref T field, T value) { field = value; View?.LayoutChanged(); }
    }

    /// <summary>A view's columns; the string indexer finds a column by FieldName (null if none).</summary>
    public class GridColumnCollection : CollectionBase
    {
        readonly GridView view;
        internal GridColumnCollection(GridView view) { this.view = view; }

        public GridColumn this[int index] => (GridColumn)List[index];
        public GridColumn this[string fieldName]
        {
            get { foreach (GridColumn c in List) if (c.FieldName == fieldName) return c; return null; }
        }
        public void Add(GridColumn column) { if (!List.Contains(column)) List.Add(column); }
        internal void Remove(GridColumn column) { if (List.Contains(column)) List.Remove(column); }

        protected override void OnInsertComplete(int index, object value) { ((GridColumn)value).View = view; view.LayoutChanged(); }
        protected override void OnRemoveComplete(int index, object value) { ((GridColumn)value).View = null; view.LayoutChanged(); }
        protected override void OnClear() { foreach (GridColumn c in InnerList) c.View = null; }
        protected override void OnClearComplete() => view.LayoutChanged();
    }
}
