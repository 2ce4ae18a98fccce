// Stand-in for the Infragistics WinForms controls (UltraWinGrid part): the grid's UI element tree
// (headers, rows, row selectors, cells), built from the plain DataGridView's geometry.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>The root element: the whole grid.</summary>
    public class UltraGridUIElement : UIElement
    {
        private readonly UltraGrid grid;
        private readonly Dictionary<UltraGridColumn, HeaderUIElement> headers = new Dictionary<UltraGridColumn, HeaderUIElement>();
        private bool dirty = true;

        internal UltraGridUIElement(UltraGrid grid) : base(null) { this.grid = grid; }

        public override Control Control { get { return grid; } }

        public override object GetContext() { return grid.DisplayLayout; }

        /// <summary>The element the mouse last moved into.</summary>
        public UIElement LastElementEntered { get; internal set; }

        public override void DirtyChildElements()
        {
            dirty = true;
            base.DirtyChildElements();
        }

        internal void MarkDirty() { dirty = true; }

        internal void EnsureBuilt()
        {
            if (dirty) Rebuild();
        }

        /// <summary>Rebuilds headers, rows, row selectors and cells from what the grid shows now.</summary>
        internal void Rebuild()
        {
            dirty = false;
            Rect = grid.ClientRectangle;
            ChildElements.Clear();
            IUIElementCreationFilter filter = grid.CreationFilter;
            if (filter != null && filter.BeforeCreateChildElements(this)) { filter.AfterCreateChildElements(this); return; }

            if (grid.ColumnHeadersVisible)
            {
                foreach (DataGridViewColumn dc in grid.Columns)
                {
                    UltraGridColumn col = dc.Tag as UltraGridColumn;
                    if (col == null || !dc.Visible) continue;
                    Rectangle r = grid.GetCellDisplayRectangle(dc.Index, -1, false);
                    if (r.Width <= 0 || r.Height <= 0) continue;
                    HeaderUIElement h;
                    if (!headers.TryGetValue(col, out h)) { h = new HeaderUIElement(this, col.Header); headers.Add(col, h); }
                    h.Rect = r;
                    ChildElements.Add(h);
                    if (filter != null && !filter.BeforeCreateChildElements(h)) filter.AfterCreateChildElements(h);
                }
            }

            int first = grid.FirstDisplayedScrollingRowIndex;
            if (first >= 0)
            {
                int last = Math.Min(first + grid.DisplayedRowCount(true), grid.RowCount);
                for (int i = first; i < last; i++)
                {
                    UltraGridRow row = grid.ShownRow(i);
                    Rectangle rr = grid.GetRowDisplayRectangle(i, false);
                    if (row == null || rr.Height <= 0) continue;
                    RowUIElement re = new RowUIElement(this, row);
                    re.Rect = rr;
                    ChildElements.Add(re);
                    if (grid.RowHeadersVisible)
                        re.ChildElements.Add(new RowSelectorUIElement(re, row) { Rect = new Rectangle(rr.X, rr.Y, grid.RowHeadersWidth, rr.Height) });
                    foreach (DataGridViewColumn dc in grid.Columns)
                    {
                        if (!dc.Visible) continue;
                        Rectangle cr = grid.GetCellDisplayRectangle(dc.Index, i, false);
                        if (cr.Width <= 0) continue;
                        UltraGridCell cell = grid.CellAt(row, dc);
                        re.ChildElements.Add(new CellUIElement(re, cell) { Rect = cr });
                    }
                    if (filter != null && !filter.BeforeCreateChildElements(re)) filter.AfterCreateChildElements(re);
                }
            }
            if (filter != null) filter.AfterCreateChildElements(this);
        }

        internal void ForgetHeaders() { headers.Clear(); }
    }

    /// <summary>A column header.</summary>
    public class HeaderUIElement : UIElement
    {
        internal HeaderUIElement(UIElement parent, ColumnHeader header) : base(parent) { Header = header; }

        public ColumnHeader Header { get; private set; }

        public override object GetContext() { return Header.Column; }

        /// <summary>Headers stand over the grid's rows, so a row context is the first row.</summary>
        internal override object GetContextOfType(Type type)
        {
            if (type.IsAssignableFrom(typeof(UltraGridRow)) && !type.IsAssignableFrom(typeof(UltraGridColumn)))
            {
                UltraGrid grid = Control as UltraGrid;
                return grid != null && grid.Rows.Count > 0 ? grid.Rows[0] : null;
            }
            if (type.IsInstanceOfType(Header)) return Header;
            return base.GetContextOfType(type);
        }

        /// <summary>The right edge of a header can be dragged to size the column.</summary>
        internal override bool IsAdjustableAt(Point point)
        {
            return Rect.Contains(point) && point.X >= Rect.Right - 3;
        }
    }

    public class RowUIElement : UIElement
    {
        private readonly UltraGridRow row;

        internal RowUIElement(UIElement parent, UltraGridRow row) : base(parent) { this.row = row; }

        public override object GetContext() { return row; }
    }

    /// <summary>The box at the left of a row; it shows +/- when the row has child rows.</summary>
    public class RowSelectorUIElement : UIElement
    {
        private readonly UltraGridRow row;

        internal RowSelectorUIElement(UIElement parent, UltraGridRow row) : base(parent) { this.row = row; }

        public override object GetContext() { return row; }

        internal Rectangle GlyphRect
        {
            get { return new Rectangle(Rect.X + 4, Rect.Y + (Rect.Height - 9) / 2, 9, 9); }
        }

        /// <summary>
        /// This stub draws the +/- expansion box inside the row selector and handles its clicks
        /// there, while Infragistics gives the expansion indicator its own
        /// ExpansionIndicatorUIElement.
        /// </summary>
        internal override void Draw(Graphics g)
        {
            if (!row.HasChild()) return;
            Rectangle b = GlyphRect;
            g.FillRectangle(Brushes.White, b);
            g.DrawRectangle(Pens.Gray, b);
            int my = b.Y + b.Height / 2, mx = b.X + b.Width / 2;
            g.DrawLine(Pens.Black, b.X + 2, my, b.Right - 2, my);
            if (!row.Expanded) g.DrawLine(Pens.Black, mx, b.Y + 2, mx, b.Bottom - 2);
        }

        /// <summary>A click on the +/- box shows or hides the row's child rows.</summary>
        internal override bool OnMouseClick(Point point)
        {
            if (!row.HasChild() || !Rectangle.Inflate(GlyphRect, 2, 2).Contains(point)) return false;
            row.Expanded = !row.Expanded;
            row.Grid.OnExpansionChanged();
            return true;
        }
    }

    public class CellUIElement : UIElement
    {
        private readonly UltraGridCell cell;

        internal CellUIElement(UIElement parent, UltraGridCell cell) : base(parent) { this.cell = cell; }

        /// <summary>The cell; a child row's slot with no value of its own gives the row.</summary>
        public override object GetContext() { return (object)cell ?? Parent.GetContext(); }
    }
}
