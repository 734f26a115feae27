// Stand-in for DevExpress.XtraGrid.Views.BandedGrid (BandedGridView, GridBand, BandedGridColumn), written from
// ProTitration's calls only. A banded view shows its columns under captioned bands; a band's columns belong to the view.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn { }

    /// <summary>A captioned group of columns; Fixed = Left keeps it at the left edge. It is at least Width and MinWidth wide (its last column takes the rest).</summary>
    public class GridBand
    {
        internal BandedGridView View;
        public GridBand() { Columns = new GridBandColumnCollection(this); }
        public string Caption, Name;
        public FixedStyle Fixed;
        public int MinWidth, Width;
        public GridBandColumnCollection Columns { get; }
    }

    public class GridBandColumnCollection : CollectionBase
    {
        readonly GridBand band;
        internal GridBandColumnCollection(GridBand band) { this.band = band; }
        public void Add(BandedGridColumn column) => List.Add(column);
        protected override void OnInsertComplete(int index, object value) => band.View?.Columns.Add((GridColumn)value);
    }

    /// <summary>A view's bands; adding a band adds its columns to the view, clearing removes them.</summary>
    public class GridBandCollection : CollectionBase
    {
        readonly BandedGridView view;
        internal GridBandCollection(BandedGridView view) { this.view = view; }
        public void Add(GridBand band) => List.Add(band);
        public void AddRange(GridBand[] bands) { foreach (GridBand b in bands) Add(b); }
        protected override void OnInsertComplete(int index, object value)
        {
            var band = (GridBand)value;
            band.View = view;
            foreach (GridColumn c in band.Columns) view.Columns.Add(c);
            view.LayoutChanged();
        }
        protected override void OnClear()
        {
            foreach (GridBand b in InnerList) { foreach (GridColumn c in b.Columns) view.Columns.Remove(c); b.View = null; }
        }
        protected override void OnClearComplete() => view.LayoutChanged();
    }

    public class BandedGridView : GridView
    {
        public BandedGridView() { Bands = new GridBandCollection(this); }
        public GridBandCollection Bands { get; }

        internal override IEnumerable<(GridBand Band, List<GridColumn> Cols)> Groups()
        {
            foreach (GridBand b in Bands) yield return (b, Ordered(b.Columns.Cast<GridColumn>()));
        }
    }
}
