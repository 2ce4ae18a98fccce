// Stand-in for the Infragistics WinForms controls (UltraWinGrid part): UltraGrid, a plain
// DataGridView that shows and selects the rows of its data source (a DataTable, DataView or
// DataSet, a list, or an UltraDataSource with child rows shown under their parent row).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDataSource;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Unlike the Infragistics UltraGrid, which is not a DataGridView, this stub derives from
    /// DataGridView, so the DataGridView's own members and behaviour are reachable on it as well.
    /// </summary>
    public class UltraGrid : DataGridView, ISupportInitialize
    {
        private readonly UltraGridLayout layout;
        private object dataSource;
        private UltraDataSource boundDataSource;
        private IBindingList boundList;
        private List<UltraGridBand> bands = new List<UltraGridBand>();
        private readonly Dictionary<UltraDataBand, UltraGridBand> bandOfData = new Dictionary<UltraDataBand, UltraGridBand>();
        private RowsCollection rows = new RowsCollection(new List<UltraGridRow>());
        private List<UltraGridRow> shown = new List<UltraGridRow>();
        private Dictionary<object, UltraGridRow> rowCache = new Dictionary<object, UltraGridRow>(ReferenceComparer.Instance);
        private bool initializing, structureDirty = true, rowsDirty = true, displayDirty = true, valuesDirty, refreshQueued;
        private string lastSignature;
        private int filling, selecting;
        private IUIElementCreationFilter creationFilter;

        public UltraGrid()
        {
            layout = new UltraGridLayout(this);
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            AutoGenerateColumns = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersWidth = 22;
            BackgroundColor = SystemColors.Window;
        }

        public event InitializeLayoutEventHandler InitializeLayout;
        public event DoubleClickRowEventHandler DoubleClickRow;
        public event DoubleClickCellEventHandler DoubleClickCell;
        public event CellEventHandler AfterCellUpdate;
        public event AfterSelectChangeEventHandler AfterSelectChange;

        public UltraGridLayout DisplayLayout { get { return layout; } }

        /// <summary>Changes the child elements the grid's elements create (e.g. a header check box).</summary>
        public IUIElementCreationFilter CreationFilter
        {
            get { return creationFilter; }
            set { creationFilter = value; if (layout != null) layout.UIElement.DirtyChildElements(); }
        }

        /// <summary>A DataTable, DataView, DataSet (first table), list or UltraDataSource.</summary>
        public new object DataSource
        {
            get { return dataSource; }
            set
            {
                Unhook();
                dataSource = value;
                Hook();
                lastSignature = null;
                structureDirty = rowsDirty = displayDirty = true;
                if (initializing) return;
                EnsureModel();
                ScheduleRefresh();
            }
        }

        /// <summary>The top-level rows, in the order shown.</summary>
        public new RowsCollection Rows
        {
            get { EnsureModel(); return rows; }
        }

        /// <summary>The row of the current cell.</summary>
        public UltraGridRow ActiveRow
        {
            get
            {
                DataGridViewCell c = CurrentCell;
                return c == null ? null : ShownRow(c.RowIndex);
            }
            set
            {
                if (value == null) { CurrentCell = null; return; }
                RefreshNow();
                if (value.DisplayIndex < 0) return;
                foreach (DataGridViewColumn dc in Columns)
                    if (dc.Visible) { CurrentCell = base.Rows[value.DisplayIndex].Cells[dc.Index]; break; }
            }
        }

        void ISupportInitialize.BeginInit()
        {
            initializing = true;
        }

        void ISupportInitialize.EndInit()
        {
            initializing = false;
            structureDirty = rowsDirty = displayDirty = true;
            if (dataSource != null) EnsureModel();
            ScheduleRefresh();
        }

        // ---- data source ----

        private void Hook()
        {
            boundDataSource = dataSource as UltraDataSource;
            if (boundDataSource != null) { boundDataSource.Changed += OnDataChanged; return; }
            boundList = GetList(dataSource) as IBindingList;
            if (boundList != null) boundList.ListChanged += OnListChanged;
        }

        private void Unhook()
        {
            if (boundDataSource != null) boundDataSource.Changed -= OnDataChanged;
            if (boundList != null) boundList.ListChanged -= OnListChanged;
            boundDataSource = null;
            boundList = null;
        }

        private void OnDataChanged(bool structure)
        {
            if (structure) structureDirty = rowsDirty = true;
            else valuesDirty = true;
            ScheduleRefresh();
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.PropertyDescriptorAdded:
                case ListChangedType.PropertyDescriptorDeleted:
                case ListChangedType.PropertyDescriptorChanged:
                    structureDirty = rowsDirty = true;
                    break;
                case ListChangedType.ItemChanged:
                    valuesDirty = true;
                    break;
                default:
                    rowsDirty = true;
                    break;
            }
            ScheduleRefresh();
        }

        private static IList GetList(object source)
        {
            DataSet ds = source as DataSet;
            if (ds != null) return ds.Tables.Count > 0 ? ds.Tables[0].DefaultView : null;
            IListSource ls = source as IListSource;
            if (ls != null) return ls.GetList();
            IList list = source as IList;
            if (list != null) return list;
            IEnumerable e = source as IEnumerable;
            if (e == null || source is string) return null;
            ArrayList items = new ArrayList();
            foreach (object o in e) items.Add(o);
            return items;
        }

        private static PropertyDescriptorCollection GetItemProperties(IList list)
        {
            ITypedList typed = list as ITypedList;
            if (typed != null) return typed.GetItemProperties(null);
            foreach (System.Reflection.PropertyInfo p in list.GetType().GetProperties())
                if (p.Name == "Item" && p.GetIndexParameters().Length == 1 && p.PropertyType != typeof(object))
                    return TypeDescriptor.GetProperties(p.PropertyType);
            return list.Count > 0 && list[0] != null ? TypeDescriptor.GetProperties(list[0]) : new PropertyDescriptorCollection(null);
        }

        // ---- model: bands and rows ----

        internal BandsCollection GetBands()
        {
            EnsureModel();
            return new BandsCollection(bands);
        }

        internal void OnStructureChanged()
        {
            structureDirty = rowsDirty = displayDirty = true;
            ScheduleRefresh();
        }

        private void EnsureModel()
        {
            if (structureDirty) RebuildBands();
            if (rowsDirty) RebuildRows();
        }

        private void RebuildBands()
        {
            structureDirty = false;
            List<UltraGridBand> old = bands;
            List<UltraGridBand> list = new List<UltraGridBand>();
            bandOfData.Clear();
            if (boundDataSource != null)
            {
                AddDataBand(boundDataSource.Band, -1, list, old);
            }
            else if (dataSource != null)
            {
                UltraGridBand b = PickBand(0, "Band 0", -1, old);
                b.DataBand = null;
                IList items = GetList(dataSource);
                List<UltraGridColumn> cols = new List<UltraGridColumn>();
                if (items != null)
                    foreach (PropertyDescriptor pd in GetItemProperties(items))
                    {
                        // List-typed properties are dropped here, and a DataSet gives only its
                        // first table's view, so no child bands come from them in this stub;
                        // UltraGrid shows such list properties and a DataSet's relations as child
                        // bands.
                        if (typeof(IList).IsAssignableFrom(pd.PropertyType)) continue;
                        UltraGridColumn c = b.Columns.Find(pd.Name) ?? new UltraGridColumn(pd.Name);
                        c.Property = pd;
                        c.DataType = Nullable.GetUnderlyingType(pd.PropertyType) ?? pd.PropertyType;
                        cols.Add(c);
                    }
                MergeColumns(b, cols);
                list.Add(b);
            }
            else
            {
                foreach (UltraGridBand b in layout.BandsSerializer) list.Add(b);
            }
            for (int i = 0; i < list.Count; i++) { list[i].Index = i; list[i].Grid = this; }
            bands = list;
            rowsDirty = displayDirty = true;

            System.Text.StringBuilder sig = new System.Text.StringBuilder();
            foreach (UltraGridBand b in list)
            {
                sig.Append('|').Append(b.Key);
                foreach (UltraGridColumn c in b.Columns) sig.Append(',').Append(c.Key).Append(':').Append(c.DataType);
            }
            if (dataSource != null && sig.ToString() != lastSignature)
            {
                lastSignature = sig.ToString();
                InitializeLayoutEventHandler h = InitializeLayout;
                if (h != null) h(this, new InitializeLayoutEventArgs(layout));
            }
        }

        private void AddDataBand(UltraDataBand db, int parentIndex, List<UltraGridBand> list, List<UltraGridBand> old)
        {
            int index = list.Count;
            UltraGridBand b = PickBand(index, db.Key, parentIndex, old);
            b.DataBand = db;
            bandOfData[db] = b;
            List<UltraGridColumn> cols = new List<UltraGridColumn>();
            foreach (UltraDataColumn dc in db.Columns)
            {
                UltraGridColumn c = b.Columns.Find(dc.Key) ?? new UltraGridColumn(dc.Key);
                c.Property = null;
                c.DataType = dc.DataType;
                cols.Add(c);
            }
            MergeColumns(b, cols);
            list.Add(b);
            foreach (UltraDataBand child in db.ChildBands) AddDataBand(child, index, list, old);
        }

        /// <summary>The set-up band at the position, else the previous band of that key, else a new one.</summary>
        private UltraGridBand PickBand(int index, string key, int parentIndex, List<UltraGridBand> old)
        {
            UltraGridBand b = layout.BandsSerializer.Get(index);
            if (b == null && index < old.Count && old[index].Key == key && !IsSerialized(old[index])) b = old[index];
            if (b == null) b = new UltraGridBand(key, parentIndex);
            b.ParentIndex = parentIndex;
            return b;
        }

        private bool IsSerialized(UltraGridBand b)
        {
            foreach (UltraGridBand s in layout.BandsSerializer) if (s == b) return true;
            return false;
        }

        /// <summary>The data's columns in the data's order, then set-up columns the data lacks (not shown).</summary>
        private static void MergeColumns(UltraGridBand b, List<UltraGridColumn> bound)
        {
            foreach (UltraGridColumn c in bound) c.Bound = true;
            List<UltraGridColumn> all = new List<UltraGridColumn>(bound);
            foreach (UltraGridColumn c in b.Columns)
                if (!all.Contains(c)) { c.Bound = false; c.Property = null; all.Add(c); }
            b.Columns.Replace(all);
        }

        internal List<UltraGridBand> ChildBandsOf(UltraGridBand band)
        {
            EnsureModel();
            List<UltraGridBand> list = new List<UltraGridBand>();
            foreach (UltraGridBand b in bands)
                if (b != band && b.ParentIndex == band.Index && band.Index >= 0) list.Add(b);
            return list;
        }

        private void RebuildRows()
        {
            rowsDirty = false;
            displayDirty = true;
            Dictionary<object, UltraGridRow> cache = new Dictionary<object, UltraGridRow>(ReferenceComparer.Instance);
            List<UltraGridRow> top = new List<UltraGridRow>();
            if (bands.Count > 0 && dataSource != null)
            {
                if (boundDataSource != null)
                {
                    foreach (UltraDataRow dr in boundDataSource.Rows) top.Add(MakeRow(dr, bands[0], null, cache));
                }
                else
                {
                    IList list = GetList(dataSource);
                    if (list != null)
                        foreach (object o in list) if (o != null) top.Add(MakeRow(o, bands[0], null, cache));
                }
                Sort(top, bands[0]);
            }
            rowCache = cache;
            rows = new RowsCollection(top);
        }

        private UltraGridRow MakeRow(object listObject, UltraGridBand band, UltraGridRow parent, Dictionary<object, UltraGridRow> cache)
        {
            UltraGridRow r;
            if (!rowCache.TryGetValue(listObject, out r) || r.Band != band) r = new UltraGridRow(this, band, listObject, parent);
            r.ParentRow = parent;
            cache[listObject] = r;
            List<UltraGridRow> children = new List<UltraGridRow>();
            UltraDataRow dr = listObject as UltraDataRow;
            if (dr != null && dr.ParentCollection != null)
            {
                foreach (UltraDataBand cb in dr.Band.ChildBands)
                {
                    UltraDataRowsCollection crs = dr.PeekChildRows(cb);
                    UltraGridBand gb;
                    if (crs == null || !bandOfData.TryGetValue(cb, out gb)) continue;
                    List<UltraGridRow> part = new List<UltraGridRow>();
                    foreach (UltraDataRow c in crs) part.Add(MakeRow(c, gb, r, cache));
                    Sort(part, gb);
                    children.AddRange(part);
                }
            }
            r.ChildRows = children;
            return r;
        }

        /// <summary>Orders rows by the band's first column with a sort indicator, keeping ties in data order.</summary>
        private void Sort(List<UltraGridRow> list, UltraGridBand band)
        {
            UltraGridColumn key = null;
            foreach (UltraGridColumn c in band.Columns)
                if (c.Bound && (c.SortIndicator == SortIndicator.Ascending || c.SortIndicator == SortIndicator.Descending)) { key = c; break; }
            if (key == null || list.Count < 2) return;
            int sign = key.SortIndicator == SortIndicator.Descending ? -1 : 1;
            List<KeyValuePair<int, UltraGridRow>> indexed = new List<KeyValuePair<int, UltraGridRow>>();
            for (int i = 0; i < list.Count; i++) indexed.Add(new KeyValuePair<int, UltraGridRow>(i, list[i]));
            indexed.Sort((a, b) =>
            {
                int r = CompareValues(GetCellValue(a.Value, key), GetCellValue(b.Value, key)) * sign;
                return r != 0 ? r : a.Key.CompareTo(b.Key);
            });
            for (int i = 0; i < list.Count; i++) list[i] = indexed[i].Value;
        }

        private static int CompareValues(object a, object b)
        {
            bool na = a == null || a is DBNull, nb = b == null || b is DBNull;
            if (na || nb) return na == nb ? 0 : (na ? -1 : 1);
            if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        internal object GetCellValue(UltraGridRow row, UltraGridColumn column)
        {
            UltraDataRow dr = row.ListObject as UltraDataRow;
            if (dr != null)
                return dr.ParentCollection != null && dr.Band.Columns.Exists(column.Key) ? dr[column.Key] : null;
            if (column.Property != null && row.ListObject != null) return column.Property.GetValue(row.ListObject);
            return null;
        }

        internal void SetCellValue(UltraGridRow row, UltraGridColumn column, object value)
        {
            object v = UltraDataColumn.ConvertTo(value, column.DataType);
            UltraDataRow dr = row.ListObject as UltraDataRow;
            if (dr != null)
            {
                if (dr.ParentCollection != null) dr[column.Key] = v;
            }
            else if (column.Property != null && !column.Property.IsReadOnly && row.ListObject != null)
            {
                column.Property.SetValue(row.ListObject, v ?? DBNull.Value);
            }
            valuesDirty = true;
            ScheduleRefresh();
        }

        // ---- display: the DataGridView's columns and rows ----

        private void ScheduleRefresh()
        {
            if (layout == null || initializing) return;
            Invalidate();
            if (IsHandleCreated && !IsDisposed && !refreshQueued)
            {
                refreshQueued = true;
                BeginInvoke(new MethodInvoker(RefreshNow));
            }
        }

        private void RefreshNow()
        {
            refreshQueued = false;
            if (initializing || IsDisposed) return;
            EnsureModel();
            if (displayDirty) { ApplyColumns(); FillRows(); }
            else if (valuesDirty) FillValues();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RefreshNow();
        }

        /// <summary>Applies column settings changed after binding.</summary>
        internal void SyncColumns()
        {
            if (layout == null || initializing || !IsHandleCreated || displayDirty) return;
            if (ApplyColumns()) FillRows();
        }

        internal void ApplySelectType()
        {
            SelectType t = layout.Override.SelectTypeRow;
            MultiSelect = t != SelectType.Single && t != SelectType.SingleAutoDrag && t != SelectType.None;
        }

        internal void ApplyAppearance()
        {
            Color back = layout.Appearance.BackColor;
            if (back.IsEmpty) return;
            BackgroundColor = back;
            DefaultCellStyle.BackColor = back;
        }

        /// <summary>Makes the DataGridView's columns those of band 0; true when the set changed.</summary>
        private bool ApplyColumns()
        {
            List<UltraGridColumn> wanted = new List<UltraGridColumn>();
            if (bands.Count > 0)
                foreach (UltraGridColumn c in bands[0].Columns) if (c.Bound || dataSource == null) wanted.Add(c);

            bool changed = Columns.Count != wanted.Count;
            for (int i = 0; !changed && i < wanted.Count; i++)
                changed = Columns[i].Tag != wanted[i] || Columns[i].GetType() != ColumnKind(wanted[i]);
            filling++;
            try
            {
                if (changed)
                {
                    base.Rows.Clear();
                    Columns.Clear();
                    checkEditable.Clear();
                    layout.UIElement.ForgetHeaders();
                    foreach (UltraGridColumn c in wanted)
                    {
                        DataGridViewColumn dc = (DataGridViewColumn)Activator.CreateInstance(ColumnKind(c));
                        dc.Name = c.Key;
                        dc.Tag = c;
                        DataGridViewImageColumn ic = dc as DataGridViewImageColumn;
                        if (ic != null) { ic.DefaultCellStyle.NullValue = null; ic.ImageLayout = DataGridViewImageCellLayout.Normal; }
                        Columns.Add(dc);
                    }
                }
                bool editable = layout.Override.AllowUpdate != DefaultableBoolean.False
                    && !(boundDataSource != null && (boundDataSource.ReadOnly || boundDataSource.Band.ReadOnly == DefaultableBoolean.True));
                foreach (DataGridViewColumn dc in Columns)
                {
                    UltraGridColumn c = (UltraGridColumn)dc.Tag;
                    dc.HeaderText = c.Header.Caption;
                    dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                    dc.HeaderCell.SortGlyphDirection = c.SortIndicator == SortIndicator.Ascending ? SortOrder.Ascending
                        : c.SortIndicator == SortIndicator.Descending ? SortOrder.Descending : SortOrder.None;
                    dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    dc.MinimumWidth = Math.Max(2, c.MinWidth);
                    // A width the user dragged stays until the column's own Width is set again.
                    if (changed || c.AppliedWidth != c.Width) dc.Width = Math.Max(dc.MinimumWidth, c.Width);
                    c.AppliedWidth = c.Width;
                    dc.Visible = !c.Hidden;
                    dc.ReadOnly = !editable || c.CellActivation != Activation.AllowEdit || dc is DataGridViewCheckBoxColumn;
                    checkEditable[dc] = editable && c.CellActivation == Activation.AllowEdit;
                }
                List<DataGridViewColumn> order = new List<DataGridViewColumn>();
                foreach (DataGridViewColumn dc in Columns) order.Add(dc);
                order.Sort((a, b) =>
                {
                    int pa = ((UltraGridColumn)a.Tag).Header.VisiblePosition, pb = ((UltraGridColumn)b.Tag).Header.VisiblePosition;
                    pa = pa < 0 ? int.MaxValue : pa;
                    pb = pb < 0 ? int.MaxValue : pb;
                    return pa != pb ? pa.CompareTo(pb) : a.Index.CompareTo(b.Index);
                });
                for (int i = 0; i < order.Count; i++) order[i].DisplayIndex = i;
                DataGridViewColumn last = null;
                foreach (DataGridViewColumn dc in order) if (dc.Visible) last = dc;
                foreach (DataGridViewColumn dc in order)
                {
                    if (!dc.Visible) continue;
                    if (layout.AutoFitStyle == AutoFitStyle.ResizeAllColumns || (layout.AutoFitStyle == AutoFitStyle.ExtendLastColumn && dc == last))
                        dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                }
            }
            finally
            {
                filling--;
            }
            layout.UIElement.MarkDirty();
            Invalidate();
            return changed;
        }

        private static Type ColumnKind(UltraGridColumn c)
        {
            if (c.Style == ColumnStyle.CheckBox || c.DataType == typeof(bool)) return typeof(DataGridViewCheckBoxColumn);
            if (typeof(Image).IsAssignableFrom(c.DataType) || c.Style == ColumnStyle.Image) return typeof(DataGridViewImageColumn);
            return typeof(DataGridViewTextBoxColumn);
        }

        /// <summary>Shows the rows (and the child rows of expanded rows) again, keeping selection and current row.</summary>
        private void FillRows()
        {
            filling++;
            try
            {
                UltraGridRow current = ActiveRow;
                base.Rows.Clear();
                foreach (UltraGridRow r in shown) r.DisplayIndex = -1;
                shown = new List<UltraGridRow>();
                foreach (UltraGridRow r in rows) AddShown(r);
                if (Columns.Count == 0 || shown.Count == 0) { displayDirty = valuesDirty = false; return; }
                base.Rows.Add(shown.Count);
                for (int i = 0; i < shown.Count; i++)
                {
                    shown[i].DisplayIndex = i;
                    FillRow(i);
                }
                CurrentCell = null;
                if (current != null && current.DisplayIndex >= 0)
                {
                    foreach (DataGridViewColumn dc in Columns)
                        if (dc.Visible) { CurrentCell = base.Rows[current.DisplayIndex].Cells[dc.Index]; break; }
                }
                ClearSelection();
                foreach (UltraGridRow r in shown) if (r.SelectedFlag) base.Rows[r.DisplayIndex].Selected = true;
                displayDirty = valuesDirty = false;
            }
            finally
            {
                filling--;
                layout.UIElement.MarkDirty();
                Invalidate();
            }
        }

        private void AddShown(UltraGridRow r)
        {
            shown.Add(r);
            if (r.Expanded) foreach (UltraGridRow c in r.ChildRows) AddShown(c);
        }

        private void FillValues()
        {
            filling++;
            try
            {
                for (int i = 0; i < shown.Count && i < base.Rows.Count; i++) FillRow(i);
                valuesDirty = false;
            }
            finally
            {
                filling--;
            }
            Invalidate();
        }

        private void FillRow(int i)
        {
            UltraGridRow r = shown[i];
            DataGridViewRow gr = base.Rows[i];
            foreach (DataGridViewColumn dc in Columns)
            {
                UltraGridCell cell = CellAt(r, dc);
                gr.Cells[dc.Index].Value = DisplayValue(cell == null ? null : cell.Value, dc);
            }
            int depth = 0;
            for (UltraGridRow p = r.ParentRow; p != null; p = p.ParentRow) depth++;
            if (depth > 0)
            {
                gr.DefaultCellStyle.BackColor = Color.FromArgb(238, 243, 250);
                gr.DefaultCellStyle.NullValue = null;
                gr.DefaultCellStyle.Padding = new Padding(12 * depth, 0, 0, 0);
            }
            // Child rows are always read-only in this stub, and UserEdit ignores them too;
            // UltraGrid lets cells of child bands be edited like those of band 0.
            gr.ReadOnly = depth > 0 || r.Activation == Activation.NoEdit || r.Activation == Activation.Disabled;
        }

        private static readonly Image Blank = new Bitmap(1, 1);

        private static object DisplayValue(object v, DataGridViewColumn dc)
        {
            if (v is DBNull) v = null;
            if (dc is DataGridViewImageColumn) return v as Image ?? Blank;
            if (dc is DataGridViewCheckBoxColumn)
            {
                if (v is bool) return v;
                if (v is CheckState) return (CheckState)v == CheckState.Checked;
                object b = UltraDataColumn.ConvertTo(v, typeof(bool));
                return b is bool ? b : false;
            }
            return v == null ? null : Convert.ToString(v);
        }

        /// <summary>The text columns in display order: where a child row's columns are shown.</summary>
        private List<DataGridViewColumn> ChildSlots()
        {
            List<DataGridViewColumn> slots = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn dc in Columns)
                if (dc.Visible && dc is DataGridViewTextBoxColumn) slots.Add(dc);
            slots.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
            return slots;
        }

        /// <summary>The cell shown in the column for the row; a child row's columns fill the text columns in turn.</summary>
        internal UltraGridCell CellAt(UltraGridRow row, DataGridViewColumn dc)
        {
            UltraGridColumn col = dc.Tag as UltraGridColumn;
            if (col == null) return null;
            // Rows of child bands have no headers of their own in this stub; their visible bound
            // columns fill band 0's text columns in turn. UltraGrid shows each child band under
            // its own column headers.
            if (bands.Count > 0 && row.Band == bands[0]) return row.Cells[col];
            int slot = ChildSlots().IndexOf(dc);
            if (slot < 0) return null;
            int n = 0;
            foreach (UltraGridColumn c in row.Band.Columns)
            {
                if (!c.Bound || c.Hidden) continue;
                if (n++ == slot) return row.Cells[c];
            }
            return null;
        }

        internal UltraGridRow ShownRow(int displayIndex)
        {
            return displayIndex >= 0 && displayIndex < shown.Count ? shown[displayIndex] : null;
        }

        internal void OnExpansionChanged()
        {
            displayDirty = true;
            if (IsHandleCreated) RefreshNow();
        }

        internal void OnRowActivationChanged(UltraGridRow row)
        {
            if (filling == 0 && row.DisplayIndex >= 0 && row.DisplayIndex < base.Rows.Count)
                base.Rows[row.DisplayIndex].ReadOnly = row.ParentRow != null || row.Activation == Activation.NoEdit || row.Activation == Activation.Disabled;
        }

        internal bool IsRowSelected(UltraGridRow row) { return row.SelectedFlag; }

        internal void SetRowSelected(UltraGridRow row, bool value)
        {
            row.SelectedFlag = value;
            if (row.DisplayIndex < 0 || row.DisplayIndex >= base.Rows.Count) return;
            selecting++;
            try { base.Rows[row.DisplayIndex].Selected = value; }
            finally { selecting--; }
        }

        // ---- user actions ----

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (layout == null || filling > 0) return;
            bool changed = false;
            for (int i = 0; i < shown.Count && i < base.Rows.Count; i++)
            {
                changed |= shown[i].SelectedFlag != base.Rows[i].Selected;
                shown[i].SelectedFlag = base.Rows[i].Selected;
            }
            if (selecting > 0 || !changed) return;
            // The DataGridView changes its selection in steps; the event is raised once, after them.
            if (!IsHandleCreated) { RaiseAfterSelectChange(); return; }
            if (selectEventQueued) return;
            selectEventQueued = true;
            BeginInvoke(new MethodInvoker(RaiseAfterSelectChange));
        }

        private bool selectEventQueued;

        private void RaiseAfterSelectChange()
        {
            selectEventQueued = false;
            AfterSelectChangeEventHandler h = AfterSelectChange;
            if (h != null) h(this, new AfterSelectChangeEventArgs(typeof(UltraGridRow)));
        }


        /// <summary>A value the user changed goes to the bound object, then AfterCellUpdate is raised.</summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (layout == null || filling > 0 || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            UserEdit(e.RowIndex, Columns[e.ColumnIndex], base.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
        }

        private void UserEdit(int displayIndex, DataGridViewColumn dc, object value)
        {
            UltraGridRow r = ShownRow(displayIndex);
            if (r == null || bands.Count == 0 || r.Band != bands[0]) return;
            UltraGridCell cell = CellAt(r, dc);
            if (cell == null || Equals(value, DisplayValue(cell.Value, dc))) return;
            cell.Value = value;
            CellEventHandler h = AfterCellUpdate;
            if (h != null) h(this, new CellEventArgs(cell));
        }

        /// <summary>Check box columns are toggled here (the DataGridView does not edit them).</summary>
        private readonly Dictionary<DataGridViewColumn, bool> checkEditable = new Dictionary<DataGridViewColumn, bool>();

        private void ToggleCheckBox(Point p)
        {
            HitTestInfo hit = HitTest(p.X, p.Y);
            if (hit.Type != DataGridViewHitTestType.Cell || hit.ColumnIndex < 0) return;
            DataGridViewColumn dc = Columns[hit.ColumnIndex];
            bool ok;
            DataGridViewRow gr = base.Rows[hit.RowIndex];
            if (!(dc is DataGridViewCheckBoxColumn) || !checkEditable.TryGetValue(dc, out ok) || !ok || gr.ReadOnly) return;
            object v = gr.Cells[dc.Index].Value;
            UserEdit(hit.RowIndex, dc, !(v is bool && (bool)v));
            RefreshNow();
        }

        private UIElement TrackElement(Point p)
        {
            layout.UIElement.Rebuild();
            UIElement hit = layout.UIElement.ElementFromPoint(p);
            if (hit != null) layout.UIElement.LastElementEntered = hit;
            return hit;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (layout != null) TrackElement(e.Location);
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (layout != null && e.Button == MouseButtons.Left)
            {
                for (UIElement h = TrackElement(e.Location); h != null; h = h.Parent)
                    if (h.OnMouseClick(e.Location)) { Invalidate(); return; }
            }
            else if (layout != null) TrackElement(e.Location);
            base.OnMouseDown(e);
            if (layout != null && e.Button == MouseButtons.Left) ToggleCheckBox(e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            HitTestInfo hit = HitTest(e.X, e.Y);
            UltraGridRow r = ShownRow(hit.RowIndex);
            if (r == null) return;
            if (hit.ColumnIndex >= 0)
            {
                UltraGridCell cell = CellAt(r, Columns[hit.ColumnIndex]);
                DoubleClickCellEventHandler hc = DoubleClickCell;
                if (cell != null && hc != null) hc(this, new DoubleClickCellEventArgs(cell));
            }
            DoubleClickRowEventHandler hr = DoubleClickRow;
            if (hr != null) hr(this, new DoubleClickRowEventArgs(r));
        }

        /// <summary>Paints the grid, then what its elements add (header check boxes, +/- boxes).</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (layout == null || filling > 0) return;
            layout.UIElement.Rebuild();
            layout.UIElement.Draw(e.Graphics);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Unhook();
            base.Dispose(disposing);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
