// Stand-in for DevExpress.XtraGrid.Views.Base (event data the grid views raise), written from ProTitration's calls only.
using System;
using System.Drawing;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>Auto: a horizontal scroll bar appears when the columns are wider than the grid; Never: it never does.</summary>
    public enum ScrollVisibility { Auto, Never }

    /// <summary>Raised for each cell before the grid paints it; a handler that paints the cell itself sets Handled.</summary>
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        internal RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, GridColumn column, int rowHandle)
        { Graphics = graphics; Bounds = bounds; Column = column; RowHandle = rowHandle; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
        public bool Handled { get; set; }
    }
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    /// <summary>Raised after the user dropped a dragged column header onto another one, which moved the column there.</summary>
    public class DragObjectDropEventArgs : EventArgs { }
    public delegate void DragObjectDropEventHandler(object sender, DragObjectDropEventArgs e);
}
