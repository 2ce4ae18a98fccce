// Stand-in for the Infragistics WinForms controls (UltraWinGrid part): the grid's layout, bands,
// columns, headers, settings, enums and event types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win.UltraWinGrid
{
    public enum Activation { AllowEdit, ActivateOnly, NoEdit, Disabled }
    public enum ColumnStyle { Default, Edit, CheckBox, Image, Button }
    public enum SortIndicator { Default, None, Ascending, Descending, Disabled }
    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
    public enum EmptyRowStyle { AlignWithDataRows, PrefixWithEmptyCell, HideRowSelector, ExtendFirstCell, ExtendRowSelector }
    public enum ShowBandLabels { Default, All, None, AllExceptFirst }
    public enum AllowAddNew { Default, No, Yes, FixedAddRowOnBottom, FixedAddRowOnTop }
    public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
    public enum ScrollStyle { Default, Deferred, Immediate }
    public enum ViewStyleBand { Vertical, Horizontal, OutlookGroupBy }
    public enum SelectType { Default, None, Single, Extended, SingleAutoDrag, ExtendedAutoDrag }
    public enum ColumnAutoSizeMode { Default, None, VisibleRows, SiblingRowsOnly, AllRowsInBand }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);
    public delegate void DoubleClickCellEventHandler(object sender, DoubleClickCellEventArgs e);
    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);

    public class InitializeLayoutEventArgs : EventArgs
    {
        public InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; private set; }
    }

    public class DoubleClickRowEventArgs : EventArgs
    {
        public DoubleClickRowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; private set; }
    }

    public class DoubleClickCellEventArgs : EventArgs
    {
        public DoubleClickCellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; private set; }
    }

    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; private set; }
    }

    public class AfterSelectChangeEventArgs : EventArgs
    {
        public AfterSelectChangeEventArgs(Type type) { Type = type; }
        /// <summary>The type of the selected objects (rows).</summary>
        public Type Type { get; private set; }
    }

    /// <summary>The grid's display settings and its bands.</summary>
    public class UltraGridLayout
    {
        private readonly UltraGrid grid;
        private Appearance appearance = new Appearance();

        internal UltraGridLayout(UltraGrid grid)
        {
            this.grid = grid;
            BandsSerializer = new BandsSerializer(grid);
            EmptyRowSettings = new EmptyRowSettings();
            GroupByBox = new GroupByBox();
            Override = new UltraGridOverride(grid);
            UIElement = new UltraGridUIElement(grid);
        }

        internal UltraGrid Grid { get { return grid; } }

        public Appearance Appearance
        {
            get { return appearance; }
            set { appearance = value ?? new Appearance(); grid.ApplyAppearance(); }
        }

        public AutoFitStyle AutoFitStyle
        {
            get { return autoFitStyle; }
            set { autoFitStyle = value; grid.SyncColumns(); }
        }
        private AutoFitStyle autoFitStyle;

        public ViewStyleBand ViewStyleBand { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollBarLook ScrollBarLook { get; set; }

        /// <summary>Bands set up before binding; they are matched to the data's bands by position.</summary>
        public BandsSerializer BandsSerializer { get; private set; }

        /// <summary>The bands of the bound data (the set-up ones until data is bound).</summary>
        public BandsCollection Bands { get { return grid.GetBands(); } }

        public EmptyRowSettings EmptyRowSettings { get; private set; }
        public GroupByBox GroupByBox { get; private set; }
        public UltraGridOverride Override { get; private set; }

        /// <summary>The root of the grid's element tree.</summary>
        public UltraGridUIElement UIElement { get; private set; }
    }

    public class BandsSerializer : IEnumerable<UltraGridBand>
    {
        private readonly UltraGrid grid;
        private readonly List<UltraGridBand> items = new List<UltraGridBand>();

        internal BandsSerializer(UltraGrid grid) { this.grid = grid; }

        public int Count { get { return items.Count; } }

        public void Add(UltraGridBand band)
        {
            items.Add(band);
            grid.OnStructureChanged();
        }

        internal UltraGridBand Get(int index) { return index < items.Count ? items[index] : null; }

        public IEnumerator<UltraGridBand> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class BandsCollection : IEnumerable<UltraGridBand>
    {
        private readonly List<UltraGridBand> items;

        internal BandsCollection(List<UltraGridBand> items) { this.items = items; }

        public int Count { get { return items.Count; } }

        public UltraGridBand this[int index] { get { return items[index]; } }

        public IEnumerator<UltraGridBand> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class EmptyRowSettings
    {
        public EmptyRowStyle Style { get; set; }
        public bool ShowEmptyRows { get; set; }
    }

    public class GroupByBox
    {
        public bool Hidden { get; set; }
        public string Prompt { get; set; }
        public ShowBandLabels ShowBandLabels { get; set; }
    }

    /// <summary>Settings that apply to every band.</summary>
    public class UltraGridOverride
    {
        private readonly UltraGrid grid;
        private DefaultableBoolean allowUpdate;
        private SelectType selectTypeRow;

        internal UltraGridOverride(UltraGrid grid) { this.grid = grid; }

        public AllowAddNew AllowAddNew { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }

        public DefaultableBoolean AllowUpdate
        {
            get { return allowUpdate; }
            set { allowUpdate = value; grid.SyncColumns(); }
        }

        public SelectType SelectTypeRow
        {
            get { return selectTypeRow; }
            set { selectTypeRow = value; grid.ApplySelectType(); }
        }

        public SelectType SelectTypeCol { get; set; }
    }

    public class UltraGridBand : KeyedSubObjectBase
    {
        public UltraGridBand(string key, int parentIndex) : base(key)
        {
            ParentIndex = parentIndex;
            Columns = new ColumnsCollection(this);
            Header = new BandHeader();
            CardSettings = new CardSettings();
        }

        internal int ParentIndex { get; set; }

        public ColumnsCollection Columns { get; private set; }

        public bool GroupHeadersVisible { get; set; }

        public BandHeader Header { get; private set; }

        public CardSettings CardSettings { get; private set; }

        public int Index { get; internal set; }

        internal UltraGrid Grid { get; set; }

        /// <summary>The data band this band shows, when bound to an UltraDataSource.</summary>
        internal UltraWinDataSource.UltraDataBand DataBand { get; set; }
    }

    public class BandHeader
    {
        public bool Enabled { get; set; } = true;
    }

    public class CardSettings
    {
        public bool ShowCaption { get; set; } = true;
    }

    public class ColumnsCollection : IEnumerable<UltraGridColumn>
    {
        private readonly UltraGridBand band;
        private readonly List<UltraGridColumn> items = new List<UltraGridColumn>();

        internal ColumnsCollection(UltraGridBand band) { this.band = band; }

        public int Count { get { return items.Count; } }

        public UltraGridColumn this[int index] { get { return items[index]; } }

        public UltraGridColumn this[string key]
        {
            get
            {
                UltraGridColumn c = Find(key);
                if (c == null) throw new ArgumentException("Key not found: " + key, "key");
                return c;
            }
        }

        public bool Exists(string key) { return Find(key) != null; }

        public void AddRange(object[] columns)
        {
            foreach (object o in columns)
            {
                UltraGridColumn c = o as UltraGridColumn;
                if (c == null || Find(c.Key) != null) continue;
                c.Band = band;
                items.Add(c);
            }
        }

        internal UltraGridColumn Find(string key)
        {
            foreach (UltraGridColumn c in items)
                if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return c;
            return null;
        }

        internal void Replace(List<UltraGridColumn> columns)
        {
            items.Clear();
            foreach (UltraGridColumn c in columns) { c.Band = band; items.Add(c); }
        }

        internal int IndexOf(UltraGridColumn c) { return items.IndexOf(c); }

        public IEnumerator<UltraGridColumn> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraGridColumn : KeyedSubObjectBase
    {
        private int width = 100;
        private int minWidth;
        private bool hidden;
        private ColumnStyle style;
        private Activation cellActivation;

        public UltraGridColumn(string key) : base(key)
        {
            Header = new ColumnHeader(this);
            SortIndicator = SortIndicator.None;
        }

        /// <summary>A column set up with its sort (index and direction) and whether it is hidden.</summary>
        public UltraGridColumn(string key, int index, object valueList, int sortIndex, SortIndicator sortIndicator, bool hidden)
            : this(key)
        {
            // Only sortIndicator and hidden are kept. This stub ignores index, valueList and
            // sortIndex, which the Infragistics constructor applies to the column.
            SortIndicator = sortIndicator;
            this.hidden = hidden;
        }

        public UltraGridBand Band { get; internal set; }

        public ColumnHeader Header { get; private set; }

        public SortIndicator SortIndicator { get; set; }

        public int Width { get { return width; } set { width = value; Changed(); } }

        public int MinWidth { get { return minWidth; } set { minWidth = value; Changed(); } }

        public bool Hidden { get { return hidden; } set { hidden = value; Changed(); } }

        public ColumnStyle Style { get { return style; } set { style = value; Changed(); } }

        public Activation CellActivation { get { return cellActivation; } set { cellActivation = value; Changed(); } }

        /// <summary>The type of the column's values, taken from the bound data.</summary>
        public Type DataType { get; internal set; } = typeof(string);

        public ColumnAutoSizeMode AutoSizeMode { get; set; }

        internal System.ComponentModel.PropertyDescriptor Property { get; set; }

        internal int AppliedWidth { get; set; }

        /// <summary>True when the bound data has this column.</summary>
        internal bool Bound { get; set; }

        internal void Changed()
        {
            if (Band != null && Band.Grid != null) Band.Grid.SyncColumns();
        }
    }

    public class ColumnHeader
    {
        private string caption;
        private int visiblePosition = -1;

        internal ColumnHeader(UltraGridColumn column) { Column = column; }

        public UltraGridColumn Column { get; private set; }

        /// <summary>The header text; the column key when none is set.</summary>
        public string Caption
        {
            get { return caption ?? Column.Key; }
            set { caption = value; Column.Changed(); }
        }

        public int VisiblePosition
        {
            get { return visiblePosition; }
            set { visiblePosition = value; Column.Changed(); }
        }
    }
}
