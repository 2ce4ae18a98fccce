// Stand-in for the Infragistics WinForms controls (UltraWinGrid part): the grid's rows and cells
// over the bound list objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly List<UltraGridRow> items;

        internal RowsCollection(List<UltraGridRow> items) { this.items = items; }

        public int Count { get { return items.Count; } }

        public UltraGridRow this[int index] { get { return items[index]; } }

        internal int IndexOf(UltraGridRow row) { return items.IndexOf(row); }

        public IEnumerator<UltraGridRow> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>The child bands under a row.</summary>
    public class ChildBandsCollection : IEnumerable<UltraGridBand>
    {
        private readonly List<UltraGridBand> items;

        internal ChildBandsCollection(List<UltraGridBand> items) { this.items = items; }

        public int Count { get { return items.Count; } }

        public IEnumerator<UltraGridBand> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraGridRow
    {
        private readonly UltraGrid grid;
        private CellsCollection cells;
        private Activation activation;

        internal UltraGridRow(UltraGrid grid, UltraGridBand band, object listObject, UltraGridRow parentRow)
        {
            this.grid = grid;
            Band = band;
            ListObject = listObject;
            ParentRow = parentRow;
            ChildRows = new List<UltraGridRow>();
            DisplayIndex = -1;
        }

        public UltraGridBand Band { get; internal set; }

        /// <summary>The bound object: an UltraDataRow, a DataRowView or a list item.</summary>
        public object ListObject { get; private set; }

        public UltraGridRow ParentRow { get; internal set; }

        public virtual bool IsGroupByRow { get { return false; } }

        public object Tag { get; set; }

        public Activation Activation
        {
            get { return activation; }
            set { activation = value; grid.OnRowActivationChanged(this); }
        }

        /// <summary>The position among its sibling rows.</summary>
        public int Index
        {
            get { return ParentRow != null ? ParentRow.ChildRows.IndexOf(this) : grid.Rows.IndexOf(this); }
        }

        public CellsCollection Cells
        {
            get { return cells ?? (cells = new CellsCollection(this)); }
        }

        public bool Selected
        {
            get { return grid.IsRowSelected(this); }
            set { grid.SetRowSelected(this, value); }
        }

        /// <summary>The child bands of this row's band; null when that band has none.</summary>
        public ChildBandsCollection ChildBands
        {
            get
            {
                List<UltraGridBand> list = grid.ChildBandsOf(Band);
                return list.Count == 0 ? null : new ChildBandsCollection(list);
            }
        }

        public bool HasChild() { return ChildRows.Count > 0; }

        /// <summary>Shows this row's child rows and theirs.</summary>
        public void ExpandAll()
        {
            SetExpanded(this, true);
            grid.OnExpansionChanged();
        }

        private static void SetExpanded(UltraGridRow row, bool value)
        {
            row.Expanded = value;
            foreach (UltraGridRow c in row.ChildRows) SetExpanded(c, value);
        }

        /// <summary>Commits the row's edits to the bound object.</summary>
        public bool Update()
        {
            System.ComponentModel.IEditableObject edit = ListObject as System.ComponentModel.IEditableObject;
            if (edit != null) edit.EndEdit();
            foreach (UltraGridCell c in Cells) c.ClearOriginal();
            // This stub returns true on every call, unlike Infragistics, whose Update returns
            // false when the row's changes could not be committed.
            return true;
        }

        internal bool Expanded { get; set; }
        internal List<UltraGridRow> ChildRows { get; set; }
        internal int DisplayIndex { get; set; }
        internal bool SelectedFlag { get; set; }
        internal UltraGrid Grid { get { return grid; } }
    }

    /// <summary>A row that heads a group of rows.</summary>
    public class UltraGridGroupByRow : UltraGridRow
    {
        internal UltraGridGroupByRow(UltraGrid grid, UltraGridBand band, List<UltraGridRow> rows)
            : base(grid, band, null, null)
        {
            Rows = new RowsCollection(rows);
        }

        public override bool IsGroupByRow { get { return true; } }

        public RowsCollection Rows { get; private set; }
    }

    public class CellsCollection : IEnumerable<UltraGridCell>
    {
        private readonly UltraGridRow row;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow row) { this.row = row; }

        public int Count { get { return row.Band.Columns.Count; } }

        public UltraGridCell this[int index] { get { return this[row.Band.Columns[index]]; } }

        public UltraGridCell this[string key] { get { return this[row.Band.Columns[key]]; } }

        internal UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                UltraGridCell c;
                if (!cells.TryGetValue(column, out c))
                {
                    c = new UltraGridCell(row, column);
                    cells.Add(column, c);
                }
                return c;
            }
        }

        public IEnumerator<UltraGridCell> GetEnumerator()
        {
            foreach (UltraGridColumn c in row.Band.Columns) yield return this[c];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraGridCell
    {
        private bool hasOriginal;
        private object original;
        private AccessibleObject accessibilityObject;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; private set; }

        public UltraGridColumn Column { get; private set; }

        /// <summary>The value in the bound object; setting writes it there.</summary>
        public object Value
        {
            get { return Row.Grid.GetCellValue(Row, Column); }
            set
            {
                if (!hasOriginal) { original = Value; hasOriginal = true; }
                Row.Grid.SetCellValue(Row, Column, value);
            }
        }

        /// <summary>The value before the row's edits not yet committed by Update.</summary>
        public object OriginalValue { get { return hasOriginal ? original : Value; } }

        internal string Text
        {
            get
            {
                object v = Value;
                return v == null || v is DBNull ? "" : v.ToString();
            }
        }

        /// <summary>Accessibility view of the cell; its Value is the cell's text.</summary>
        public AccessibleObject AccessibilityObject
        {
            get { return accessibilityObject ?? (accessibilityObject = new CellAccessibleObject(this)); }
        }

        internal void ClearOriginal() { hasOriginal = false; original = null; }

        private class CellAccessibleObject : AccessibleObject
        {
            private readonly UltraGridCell cell;

            public CellAccessibleObject(UltraGridCell cell) { this.cell = cell; }

            public override string Name { get { return cell.Column.Header.Caption; } }

            public override string Value
            {
                get { return cell.Text; }
                set { cell.Value = value; }
            }
        }
    }
}
