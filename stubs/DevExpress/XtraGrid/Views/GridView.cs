// Stand-in for DevExpress.XtraGrid.Views.Grid (GridView) and .Views.Grid.ViewInfo (GridHitInfo), written from
// ProTitration's calls only. The view lays out, paints and hit-tests its GridControl's client area, and edits a cell by
// putting an editor control over it: the cell's RepositoryItem's editor (CustomRowCellEdit), a check box for true/false
// properties, else a text box. Enter, a click elsewhere or leaving the editor posts the value: ValidatingEditor may
// refuse it (the error is shown, nothing is written), else it is written through the property's setter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>What lies under a point of the grid: a data cell (InRowCell, RowHandle, Column) or a column header (InColumn, Column).</summary>
    public class GridHitInfo
    {
        public bool InRowCell { get; internal set; }
        public bool InColumn { get; internal set; }
        public GridColumn Column { get; internal set; }
        public int RowHandle { get; internal set; } = -1;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    // Grouping, sorting, multi-row selection and detail views are not part of this grid (src turns them all off), so
    // these settings are kept only; ShowGroupPanel shows the (empty) group panel strip with GroupPanelText.
    public class GridOptionsView { public bool ShowGroupPanel = true, ColumnAutoWidth = true, ShowGroupedColumns = true; }
    public class GridOptionsSelection { public bool MultiSelect; }
    public class GridOptionsCustomization { public bool AllowSort = true; }

    /// <summary>Raised when a cell's editor is about to open: set RepositoryItem to edit the cell with that item's editor.</summary>
    public class CustomRowCellEditEventArgs : EventArgs
    {
        internal CustomRowCellEditEventArgs(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    /// <summary>The grid's editor for true/false cells: a check box whose state is the EditValue.</summary>
    sealed class CheckCellEdit : BaseEdit
    {
        internal CheckCellEdit() : base(new RepositoryItem { AutoHeight = false }, new CheckBox { CheckAlign = ContentAlignment.MiddleCenter })
        {
            Box.CheckedChanged += (s, e) => { if (!sync) { IsModified = true; SetValue(Box.Checked); } };
        }
        CheckBox Box => (CheckBox)inner;
        internal override void ShowValue(object value) => Box.Checked = value is bool b && b;
        internal void Toggle() { if (Box.Enabled) Box.Checked = !Box.Checked; }
    }

    /// <summary>A table of the DataSource rows: one row per list item, one cell per visible column.</summary>
    public class GridView : ISupportInitialize
    {
        sealed class ColInfo { public GridColumn Col; public BandInfo Band; public int X, W; public bool Fixed; }
        sealed class BandInfo { public GridBand Band; public int X, W; public bool Fixed; }

        GridControl grid;
        readonly List<ColInfo> cols = new List<ColInfo>();
        readonly List<BandInfo> bands = new List<BandInfo>();
        int rowH, headerH, bandH, groupH, rowsTop, viewW, viewH, fixedW, scrollW, first, rowsShown, lockCount, focusedRow = -1, editRow;
        bool vNeed, hNeed, posting;
        BaseEdit editor;
        GridColumn editCol, dragCol;
        ToolTip tip;
        string lastError;

        public GridView() { Columns = new GridColumnCollection(this); }

        public string Name { get; set; }
        public GridControl GridControl { get => grid; set { grid = value; LayoutChanged(); } }
        public GridColumnCollection Columns { get; }
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public string GroupPanelText { get; set; } = "";
        /// <summary>Height of a detail view; kept only (no detail views here).</summary>
        public int DetailHeight { get; set; }
        /// <summary>Row height in pixels; not positive: from the row font.</summary>
        public int RowHeight { get; set; } = -1;
        /// <summary>Header row height in pixels; not positive: from the font.</summary>
        public int ColumnPanelRowHeight { get; set; } = -1;
        /// <summary>Pixels the horizontal scroll bar's arrows scroll.</summary>
        public int HorzScrollStep { get; set; } = 3;
        public ScrollVisibility HorzScrollVisibility { get; set; }

        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event MouseEventHandler MouseDown, MouseUp;
        public event DragObjectDropEventHandler DragObjectDrop;

        /// <summary>The editor open over the focused cell, or null.</summary>
        public BaseEdit ActiveEditor => editor;
        public GridColumn FocusedColumn { get; private set; }

        /// <summary>Index of the focused row in the DataSource list; setting it (to a row that exists) closes the editor and scrolls the row into view.</summary>
        public int FocusedRowHandle
        {
            get => focusedRow;
            set
            {
                if (value == focusedRow || value < 0 || value >= RowCount) return;
                CloseEditorAnyway();
                focusedRow = value;
                ScrollTo(value);
                LayoutChanged();
            }
        }

        IList List => grid?.DataSource as IList;
        int RowCount => List?.Count ?? 0;
        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount ? List[rowHandle] : null;
        static PropertyDescriptor Prop(object row, GridColumn c) =>
            row == null || c.FieldName == null ? null : TypeDescriptor.GetProperties(row).Find(c.FieldName, false);
        static bool CellReadOnly(GridColumn c, PropertyDescriptor p) => (c.Options & ColumnOptions.ReadOnly) != 0 || p == null || p.IsReadOnly;

        public void BeginUpdate() => lockCount++;
        public void EndUpdate() { if (lockCount > 0) lockCount--; LayoutChanged(); }
        public void BeginInit() => BeginUpdate();
        public void EndInit() => EndUpdate();

        internal void LayoutChanged() { if (lockCount == 0) grid?.Invalidate(); }

        /// <summary>Called when the rows may have changed: makes columns for a view that has none, keeps the focused row within the rows.</summary>
        internal void DataChanged()
        {
            IList list = List;
            if (list != null && Columns.Count == 0) PopulateColumns(list);
            int n = RowCount;
            if (editor != null && editRow >= n) CloseEditor(false);
            if (n > 0) focusedRow = Math.Max(0, Math.Min(focusedRow, n - 1));
            LayoutChanged();
        }

        void PopulateColumns(IList list)
        {
            Type t = list.GetType().GetProperty("Item", new[] { typeof(int) })?.PropertyType;
            if ((t == null || t == typeof(object)) && list.Count > 0) t = list[0]?.GetType();
            if (t == null) return;
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(t))
                if (p.IsBrowsable) Columns.Add(new GridColumn { FieldName = p.Name, Caption = p.DisplayName, VisibleIndex = Columns.Count });
        }

        #region Layout
        /// <summary>The visible columns in display order: one group here, one per band in a banded view.</summary>
        internal virtual IEnumerable<(GridBand Band, List<GridColumn> Cols)> Groups()
        {
            yield return (null, Ordered(Columns.Cast<GridColumn>()));
        }
        internal static List<GridColumn> Ordered(IEnumerable<GridColumn> columns) =>
            columns.Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex).ToList();

        Font RowFont => grid.Styles.Enabled("Row")?.Font ?? grid.Font;

        void CalcLayout()
        {
            Rectangle cr = grid.ClientRectangle;
            int n = RowCount, sw = SystemInformation.VerticalScrollBarWidth, sh = SystemInformation.HorizontalScrollBarHeight;
            rowH = RowHeight > 0 ? RowHeight : RowFont.Height + 6;
            headerH = ColumnPanelRowHeight > 0 ? ColumnPanelRowHeight : grid.Font.Height + 6;
            groupH = OptionsView.ShowGroupPanel ? grid.Font.Height * 2 : 0;
            var groups = Groups().ToList();
            bandH = groups.Any(g => g.Band != null) ? headerH : 0;
            rowsTop = groupH + bandH + headerH;
            cols.Clear(); bands.Clear();
            // fixed bands first; a band wider (Width, MinWidth) than its columns widens its last column
            foreach (var g in groups.Where(g => g.Band?.Fixed == FixedStyle.Left).Concat(groups.Where(g => g.Band?.Fixed != FixedStyle.Left)))
            {
                var bi = new BandInfo { Band = g.Band, Fixed = g.Band?.Fixed == FixedStyle.Left };
                foreach (GridColumn c in g.Cols)
                {
                    var ci = new ColInfo { Col = c, Band = bi, Fixed = bi.Fixed, W = Math.Max(c.Width, c.MinWidth) };
                    cols.Add(ci); bi.W += ci.W;
                }
                int bw = g.Band == null ? 0 : Math.Max(g.Band.Width, g.Band.MinWidth);
                if (bw > bi.W && g.Cols.Count > 0) cols[cols.Count - 1].W += bw - bi.W;
                bands.Add(bi);
            }
            vNeed = rowsTop + n * rowH > cr.Height;
            viewW = cr.Width - (vNeed ? sw : 0);
            int total = cols.Sum(c => c.W);
            if (OptionsView.ColumnAutoWidth && total > 0)
            {   // stretch or shrink the columns to the grid's width, none below its MinWidth
                int used = 0;
                foreach (ColInfo c in cols) { c.W = Math.Max(c.Col.MinWidth, (int)((long)c.W * viewW / total)); used += c.W; }
                ColInfo last = cols[cols.Count - 1];
                last.W = Math.Max(last.Col.MinWidth, last.W + viewW - used);
                total = cols.Sum(c => c.W);
            }
            fixedW = cols.Where(c => c.Fixed).Sum(c => c.W);
            scrollW = total - fixedW;
            hNeed = HorzScrollVisibility != ScrollVisibility.Never && total > viewW;
            if (hNeed && !vNeed && rowsTop + n * rowH > cr.Height - sh) { vNeed = true; viewW -= sw; }
            viewH = cr.Height - (hNeed ? sh : 0);
            rowsShown = Math.Max(1, (viewH - rowsTop) / rowH);
            first = vNeed ? Math.Max(0, Math.Min(grid.VScroll.Value, n - rowsShown)) : 0;
            int hs = hNeed ? Math.Max(0, Math.Min(grid.HScroll.Value, scrollW - (viewW - fixedW))) : 0, x = 0;
            foreach (BandInfo b in bands)
            {
                int off = b.Fixed ? 0 : hs, start = x;
                foreach (ColInfo c in cols) if (c.Band == b) { c.X = x - off; x += c.W; }
                b.X = start - off; b.W = x - start;
            }
        }

        void SyncScrollBars()
        {
            int sw = SystemInformation.VerticalScrollBarWidth, sh = SystemInformation.HorizontalScrollBarHeight;
            ScrollBar v = grid.VScroll, h = grid.HScroll;
            if (vNeed)
            {
                v.SetBounds(viewW, 0, sw, viewH);
                // the program's worker threads may empty the list between the layout and this
                v.Maximum = Math.Max(0, RowCount - 1); v.LargeChange = rowsShown; v.SmallChange = 1;
                if (v.Value != first) v.Value = Math.Min(first, v.Maximum);
            }
            v.Visible = vNeed;
            if (hNeed)
            {
                h.SetBounds(0, viewH, viewW, sh);
                h.Maximum = Math.Max(0, scrollW - 1); h.LargeChange = Math.Max(1, viewW - fixedW); h.SmallChange = Math.Max(1, HorzScrollStep);
            }
            h.Visible = hNeed;
        }

        Rectangle CellRect(int row, ColInfo c) => new Rectangle(c.X, rowsTop + (row - first) * rowH, c.W, rowH);
        Rectangle Clip(bool fixedPart) => fixedPart ? new Rectangle(0, 0, viewW, viewH) : new Rectangle(fixedW, 0, viewW - fixedW, viewH);

        void ScrollTo(int row)
        {
            if (grid == null) return;
            CalcLayout(); SyncScrollBars();
            if (!vNeed) return;
            int v = row < first ? row : row >= first + rowsShown ? row - rowsShown + 1 : first;
            grid.VScroll.Value = Math.Max(0, Math.Min(v, Math.Min(RowCount - rowsShown, grid.VScroll.Maximum)));
        }
        #endregion

        #region Painting
        internal void Draw(Graphics g)
        {
            CalcLayout(); SyncScrollBars();
            Font hf = grid.Font;
            if (groupH > 0)
            {
                var r = new Rectangle(0, 0, viewW, groupH);
                g.FillRectangle(SystemBrushes.ControlDark, r);
                TextRenderer.DrawText(g, GroupPanelText, hf, r, SystemColors.ControlLightLight, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
            foreach (BandInfo b in bands) // a band partly scrolled out keeps its caption in view
                if (b.Band != null) { int x = b.Fixed ? b.X : Math.Max(b.X, fixedW); DrawHeader(g, new Rectangle(x, groupH, b.X + b.W - x, bandH), b.Band.Caption, b.Fixed); }
            foreach (ColInfo c in cols) DrawHeader(g, new Rectangle(c.X, groupH + bandH, c.W, headerH), c.Col.Caption, c.Fixed);

            ViewStyle rs = grid.Styles.Enabled("Row"), ss = grid.Styles.Enabled("SelectedRow");
            int n = RowCount;
            using (var line = new Pen(SystemColors.ControlLight))
                for (int r = first; r < n && r <= first + rowsShown; r++)
                {
                    object row = GetRow(r);
                    if (row == null) break; // emptied meanwhile by a worker thread
                    bool focused = r == focusedRow;
                    ViewStyle st = focused ? ss : rs;
                    Color back = st != null && !st.BackColor.IsEmpty ? st.BackColor : focused ? SystemColors.Highlight : SystemColors.Window;
                    Color fore = st != null && !st.ForeColor.IsEmpty ? st.ForeColor : focused ? SystemColors.HighlightText : SystemColors.WindowText;
                    Font font = st?.Font ?? RowFont;
                    foreach (ColInfo c in cols)
                    {
                        Rectangle cell = CellRect(r, c), inner = new Rectangle(cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                        Rectangle clip = Rectangle.Intersect(Clip(c.Fixed), cell);
                        if (clip.IsEmpty) continue;
                        g.SetClip(clip);
                        using (var b = new SolidBrush(back)) g.FillRectangle(b, cell);
                        g.DrawLine(line, cell.Right - 1, cell.Top, cell.Right - 1, cell.Bottom - 1);
                        g.DrawLine(line, cell.Left, cell.Bottom - 1, cell.Right - 1, cell.Bottom - 1);
                        g.SetClip(Rectangle.Intersect(clip, inner));
                        var e = new RowCellCustomDrawEventArgs(g, inner, c.Col, r);
                        CustomDrawCell?.Invoke(this, e);
                        if (!e.Handled) DrawValue(g, inner, Prop(row, c.Col)?.GetValue(row), font, fore);
                        if (focused && c.Col == FocusedColumn) ControlPaint.DrawFocusRectangle(g, inner, fore, back);
                    }
                }
            g.ResetClip();
        }

        void DrawHeader(Graphics g, Rectangle r, string text, bool fixedPart)
        {
            Rectangle clip = Rectangle.Intersect(Clip(fixedPart), r);
            if (clip.IsEmpty) return;
            g.SetClip(clip);
            g.FillRectangle(SystemBrushes.Control, r);
            ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
            TextRenderer.DrawText(g, text, grid.Font, Rectangle.Inflate(r, -3, 0), SystemColors.ControlText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            g.ResetClip();
        }

        static void DrawValue(Graphics g, Rectangle r, object value, Font font, Color fore)
        {
            if (value is bool b)
                ControlPaint.DrawCheckBox(g, new Rectangle(r.X + (r.Width - 13) / 2, r.Y + (r.Height - 13) / 2, 13, 13),
                    b ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
            else
                TextRenderer.DrawText(g, Convert.ToString(value), font, Rectangle.Inflate(r, -2, 0), fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        }

        public void InvalidateRow(int rowHandle)
        {
            if (grid == null) return;
            CalcLayout();
            grid.Invalidate(new Rectangle(0, rowsTop + (rowHandle - first) * rowH, viewW, rowH));
        }

        public void InvalidateRowCell(int rowHandle, GridColumn column)
        {
            if (grid == null) return;
            CalcLayout();
            ColInfo c = cols.FirstOrDefault(x => x.Col == column);
            if (c != null) grid.Invalidate(CellRect(rowHandle, c));
        }

        /// <summary>Posts the open editor's value (if it is valid) and repaints the focused row.</summary>
        public void UpdateCurrentRow() { if (PostEditor()) InvalidateRow(focusedRow); }
        #endregion

        #region Hit testing and input
        public GridHitInfo CalcHitInfo(Point p)
        {
            var hi = new GridHitInfo();
            if (grid == null) return hi;
            CalcLayout();
            if (p.X < 0 || p.Y < 0 || p.X >= viewW || p.Y >= viewH) return hi;
            ColInfo c = cols.FirstOrDefault(x => x.Fixed && p.X >= x.X && p.X < x.X + x.W)
                     ?? cols.FirstOrDefault(x => !x.Fixed && p.X >= Math.Max(x.X, fixedW) && p.X < x.X + x.W);
            if (c == null) return hi;
            if (p.Y >= rowsTop)
            {
                int r = first + (p.Y - rowsTop) / rowH;
                if (r < RowCount) { hi.InRowCell = true; hi.RowHandle = r; hi.Column = c.Col; }
            }
            else if (p.Y >= groupH + bandH) { hi.InColumn = true; hi.Column = c.Col; }
            return hi;
        }

        internal void OnMouseDown(MouseEventArgs e)
        {
            if (!CloseEditor(true)) return; // an invalid value keeps its editor open
            grid.Focus();
            GridHitInfo hi = CalcHitInfo(e.Location);
            if (hi.InRowCell) { focusedRow = hi.RowHandle; FocusedColumn = hi.Column; grid.Invalidate(); }
            dragCol = hi.InColumn && e.Button == MouseButtons.Left ? hi.Column : null;
            MouseDown?.Invoke(this, e);
            if (hi.InRowCell && e.Button == MouseButtons.Left && focusedRow == hi.RowHandle && FocusedColumn == hi.Column) ShowEditor(true);
        }

        internal void OnMouseUp(MouseEventArgs e)
        {
            GridHitInfo hi = CalcHitInfo(e.Location);
            if (dragCol != null && hi.InColumn && hi.Column != dragCol) MoveColumn(dragCol, hi.Column);
            dragCol = null;
            MouseUp?.Invoke(this, e);
        }

        /// <summary>A header dropped on another header of its group takes that place; the group's VisibleIndex values are renumbered.</summary>
        void MoveColumn(GridColumn moved, GridColumn target)
        {
            List<GridColumn> g = Groups().FirstOrDefault(x => x.Cols.Contains(moved) && x.Cols.Contains(target)).Cols;
            if (g == null) return;
            int i = g.IndexOf(target);
            g.Remove(moved); g.Insert(i, moved);
            for (int k = 0; k < g.Count; k++) g[k].VisibleIndex = k;
            DragObjectDrop?.Invoke(this, new DragObjectDropEventArgs());
        }

        internal void OnMouseWheel(MouseEventArgs e)
        {
            if (!vNeed) return;
            ScrollBar v = grid.VScroll;
            v.Value = Math.Max(0, Math.Min(v.Value - e.Delta / 120 * 3, Math.Min(RowCount - rowsShown, v.Maximum)));
        }

        /// <summary>Arrows and page keys move the focused cell, Enter and F2 open its editor.</summary>
        internal bool OnKey(Keys key)
        {
            int r = focusedRow;
            switch (key)
            {
                case Keys.Up: r--; break;
                case Keys.Down: r++; break;
                case Keys.PageUp: r -= rowsShown; break;
                case Keys.PageDown: r += rowsShown; break;
                case Keys.Left: case Keys.Right:
                    CalcLayout();
                    int i = cols.FindIndex(c => c.Col == FocusedColumn) + (key == Keys.Right ? 1 : -1);
                    if (i >= 0 && i < cols.Count) { FocusedColumn = cols[i].Col; grid.Invalidate(); }
                    return true;
                case Keys.Enter: case Keys.F2: ShowEditor(false); return true;
                default: return false;
            }
            FocusedRowHandle = Math.Max(0, Math.Min(r, RowCount - 1));
            return true;
        }
        #endregion

        #region Editing
        void ShowEditor(bool byMouse)
        {
            GridColumn c = FocusedColumn;
            int r = focusedRow;
            object row = GetRow(r);
            if (c == null || row == null || editor != null || !c.OptionsColumn.AllowEdit) return;
            ScrollTo(r);
            ColInfo ci = cols.FirstOrDefault(x => x.Col == c);
            if (ci == null) return; // the focused column is no longer shown
            var ce = new CancelEventArgs();
            ShowingEditor?.Invoke(this, ce);
            if (ce.Cancel) return;
            var ea = new CustomRowCellEditEventArgs(r, c);
            CustomRowCellEdit?.Invoke(this, ea);
            if (GetRow(r) != row || editor != null) return;
            PropertyDescriptor p = Prop(row, c);
            BaseEdit ed = ea.RepositoryItem?.CreateEditor()
                ?? (p?.PropertyType == typeof(bool) ? new CheckCellEdit() : new RepositoryItem { AutoHeight = false }.CreateEditor());
            ed.Font = RowFont;
            ed.EditValue = p?.GetValue(row);
            ed.ReadOnly = CellReadOnly(c, p);
            Rectangle cell = Rectangle.Intersect(CellRect(r, ci), Clip(ci.Fixed));
            ed.Bounds = new Rectangle(cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
            editor = ed; editRow = r; editCol = c;
            ed.KeyDown += Editor_KeyDown;
            ed.KeyUp += (s, e) => ed.ReadOnly = CellReadOnly(c, p); // a handler may have changed the column's ReadOnly
            ed.Leave += Editor_Leave;
            grid.Controls.Add(ed);
            ed.Focus();
            ShownEditor?.Invoke(this, EventArgs.Empty);
            if (byMouse && ed is CheckCellEdit check) check.Toggle(); // a click on a check cell ticks it
        }

        void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape) return;
            e.Handled = true;
            bool post = e.KeyCode == Keys.Enter;
            grid.BeginInvoke((Action)(() => { if (editor == sender) CloseEditor(post); }));
        }

        /// <summary>The value is posted at once, before the click that took the focus (an OK button's) is handled; the editor
        /// closes afterwards unless the focus came back to it.</summary>
        void Editor_Leave(object sender, EventArgs e)
        {
            if (editor != sender || posting) return;
            bool posted = PostEditor();
            string error = lastError;
            grid.BeginInvoke((Action)(() =>
            {
                if (editor != sender || posting || editor.ContainsFocus) return;
                CloseEditor(false); // a refused value is dropped, and said why
                if (!posted && !string.IsNullOrEmpty(error)) MessageBox.Show(error);
            }));
        }

        /// <summary>Validates the open editor's value and, when valid, writes it to the row; false (error shown) when refused.</summary>
        public bool ValidateEditor() => PostEditor();

        bool PostEditor()
        {
            BaseEdit ed = editor;
            if (ed == null || !ed.IsModified) return true;
            object row = GetRow(editRow);
            PropertyDescriptor p = Prop(row, editCol);
            if (CellReadOnly(editCol, p)) return true;
            if (posting) return false;
            posting = true;
            try
            {
                var a = new BaseContainerValidateEditorEventArgs(ed.EditValue);
                ValidatingEditor?.Invoke(this, a);
                if (a.Valid)
                    try { p.SetValue(row, BaseEdit.ConvertTo(a.Value, p.PropertyType)); }
                    catch (Exception ex) { a.Valid = false; a.ErrorText = (ex.InnerException ?? ex).Message; }
                lastError = a.Valid ? null : a.ErrorText;
                if (editor != ed) return a.Valid;
                tip = tip ?? new ToolTip();
                if (!a.Valid)
                {
                    if (!string.IsNullOrEmpty(a.ErrorText)) tip.Show(a.ErrorText, ed, 0, ed.Height, 5000);
                    return false;
                }
                tip.Hide(ed);
                ed.IsModified = false;
                InvalidateRow(editRow);
                return true;
            }
            finally { posting = false; }
        }

        /// <summary>Removes the editor, first posting its value when post is set; false (editor kept) when that value was refused.</summary>
        internal bool CloseEditor(bool post)
        {
            BaseEdit ed = editor;
            if (ed == null) return true;
            if (post && !PostEditor()) return false;
            editor = null;
            tip?.Hide(ed);
            if (ed.ContainsFocus) grid.Focus();
            grid.Controls.Remove(ed);
            ed.Dispose();
            grid.Invalidate();
            return true;
        }

        internal void CloseEditorAnyway() { if (!CloseEditor(true)) CloseEditor(false); }
        #endregion
    }
}
