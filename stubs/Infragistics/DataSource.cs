// Stand-in for the Infragistics WinForms controls (UltraWinDataSource part): an in-memory data
// source of bands (column sets), rows and child rows, which an UltraGrid shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinDataSource
{
    public class UltraDataSource : Component, ISupportInitialize
    {
        private readonly UltraDataBand band;

        public UltraDataSource()
        {
            band = new UltraDataBand("Band 0", null, this);
        }

        public UltraDataSource(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        /// <summary>The root band: the columns of the top-level rows.</summary>
        public UltraDataBand Band { get { return band; } }

        /// <summary>The top-level rows.</summary>
        public UltraDataRowsCollection Rows { get { return band.RootRows; } }

        public bool ReadOnly { get; set; }

        /// <summary>Raised when rows, columns or bands change (true) or only a value (false).</summary>
        internal event Action<bool> Changed;

        internal void Notify(bool structure)
        {
            Action<bool> h = Changed;
            if (h != null) h(structure);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class UltraDataBand : KeyedSubObjectBase
    {
        private readonly UltraDataSource owner;
        private readonly UltraDataColumnsCollection columns;
        private readonly UltraDataBandsCollection childBands;
        private UltraDataRowsCollection rootRows;

        internal UltraDataBand(string key, UltraDataBand parent, UltraDataSource owner) : base(key)
        {
            ParentBand = parent;
            this.owner = owner;
            columns = new UltraDataColumnsCollection(this);
            childBands = new UltraDataBandsCollection(this);
        }

        public UltraDataBand ParentBand { get; private set; }

        public UltraDataColumnsCollection Columns { get { return columns; } }

        public UltraDataBandsCollection ChildBands { get { return childBands; } }

        public DefaultableBoolean AllowAdd { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public DefaultableBoolean ReadOnly { get; set; }

        internal UltraDataSource Owner { get { return owner; } }

        internal UltraDataRowsCollection RootRows
        {
            get { return rootRows ?? (rootRows = new UltraDataRowsCollection(this, null)); }
        }

        internal void Notify(bool structure)
        {
            if (owner != null) owner.Notify(structure);
        }
    }

    public class UltraDataBandsCollection : IEnumerable<UltraDataBand>
    {
        private readonly UltraDataBand parent;
        private readonly List<UltraDataBand> items = new List<UltraDataBand>();

        internal UltraDataBandsCollection(UltraDataBand parent) { this.parent = parent; }

        public int Count { get { return items.Count; } }

        public UltraDataBand this[string key]
        {
            get
            {
                UltraDataBand b = Find(key);
                if (b == null) throw new ArgumentException("No child band with key " + key);
                return b;
            }
        }

        /// <summary>Adds a child band of the given key under the owning band.</summary>
        public UltraDataBand Add(string key)
        {
            if (Find(key) != null) throw new ArgumentException("A child band with key " + key + " already exists");
            UltraDataBand b = new UltraDataBand(key, parent, parent.Owner);
            items.Add(b);
            parent.Notify(true);
            return b;
        }

        public void Clear()
        {
            items.Clear();
            parent.Notify(true);
        }

        internal UltraDataBand Find(string key)
        {
            foreach (UltraDataBand b in items)
                if (string.Equals(b.Key, key, StringComparison.OrdinalIgnoreCase)) return b;
            return null;
        }

        public IEnumerator<UltraDataBand> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraDataColumn : KeyedSubObjectBase
    {
        private Type dataType = typeof(string);

        public UltraDataColumn(string key) : base(key) { }

        public Type DataType
        {
            get { return dataType; }
            set { dataType = value ?? typeof(string); if (Band != null) Band.Notify(true); }
        }

        public UltraDataBand Band { get; internal set; }

        internal object Convert(object value) { return ConvertTo(value, dataType); }

        /// <summary>The value as the type when it converts, else the value unchanged.</summary>
        internal static object ConvertTo(object value, Type dataType)
        {
            if (value == null || value is DBNull || dataType == null || dataType.IsInstanceOfType(value)) return value;
            try
            {
                if (dataType == typeof(string)) return System.Convert.ToString(value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(dataType))
                    return System.Convert.ChangeType(value, dataType);
            }
            catch (Exception)
            {
            }
            return value;
        }
    }

    public class UltraDataColumnsCollection : IEnumerable<UltraDataColumn>
    {
        private readonly UltraDataBand band;
        private readonly List<UltraDataColumn> items = new List<UltraDataColumn>();

        internal UltraDataColumnsCollection(UltraDataBand band) { this.band = band; }

        public int Count { get { return items.Count; } }

        public UltraDataColumn this[int index] { get { return items[index]; } }

        public UltraDataColumn this[string key]
        {
            get
            {
                UltraDataColumn c = Find(key);
                if (c == null) throw new ArgumentException("No column with key " + key);
                return c;
            }
        }

        public bool Exists(string key) { return Find(key) != null; }

        internal int IndexOf(string key)
        {
            for (int i = 0; i < items.Count; i++)
                if (string.Equals(items[i].Key, key, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        public UltraDataColumn Add(string key, Type dataType)
        {
            UltraDataColumn c = new UltraDataColumn(key);
            c.DataType = dataType;
            Insert(c);
            band.Notify(true);
            return c;
        }

        public void AddRange(object[] columns)
        {
            foreach (object o in columns)
            {
                UltraDataColumn c = o as UltraDataColumn;
                if (c != null) Insert(c);
            }
            band.Notify(true);
        }

        public void Clear()
        {
            foreach (UltraDataColumn c in items) c.Band = null;
            items.Clear();
            band.Notify(true);
        }

        private void Insert(UltraDataColumn c)
        {
            if (Find(c.Key) != null) throw new ArgumentException("A column with key " + c.Key + " already exists");
            c.Band = band;
            items.Add(c);
        }

        internal UltraDataColumn Find(string key)
        {
            int i = IndexOf(key);
            return i < 0 ? null : items[i];
        }

        public IEnumerator<UltraDataColumn> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class UltraDataRow
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<UltraDataBand, UltraDataRowsCollection> childRows;

        internal UltraDataRow(UltraDataRowsCollection parentCollection)
        {
            ParentCollection = parentCollection;
        }

        public UltraDataRowsCollection ParentCollection { get; private set; }

        public UltraDataBand Band { get { return ParentCollection.Band; } }

        public object Tag { get; set; }

        /// <summary>The value of the column with the key (any case) in this row's band.</summary>
        public object this[string columnKey]
        {
            get
            {
                UltraDataColumn c = Band.Columns[columnKey];
                object v;
                return values.TryGetValue(c.Key, out v) ? v : null;
            }
            set
            {
                UltraDataColumn c = Band.Columns[columnKey];
                values[c.Key] = c.Convert(value);
                Band.Notify(false);
            }
        }

        /// <summary>The rows of this row in the named child band of its band.</summary>
        public UltraDataRowsCollection GetChildRows(string childBandKey)
        {
            return GetChildRows(Band.ChildBands[childBandKey]);
        }

        private UltraDataRowsCollection GetChildRows(UltraDataBand childBand)
        {
            if (childRows == null) childRows = new Dictionary<UltraDataBand, UltraDataRowsCollection>();
            UltraDataRowsCollection rows;
            if (!childRows.TryGetValue(childBand, out rows))
            {
                rows = new UltraDataRowsCollection(childBand, this);
                childRows.Add(childBand, rows);
            }
            return rows;
        }

        /// <summary>The child rows in the band, or null when none were made.</summary>
        internal UltraDataRowsCollection PeekChildRows(UltraDataBand childBand)
        {
            UltraDataRowsCollection rows = null;
            if (childRows != null) childRows.TryGetValue(childBand, out rows);
            return rows;
        }

        internal void Detach() { ParentCollection = null; }
    }

    public class UltraDataRowsCollection : IEnumerable<UltraDataRow>
    {
        private readonly List<UltraDataRow> items = new List<UltraDataRow>();

        internal UltraDataRowsCollection(UltraDataBand band, UltraDataRow parentRow)
        {
            Band = band;
            ParentRow = parentRow;
        }

        public UltraDataBand Band { get; private set; }

        public UltraDataRow ParentRow { get; private set; }

        public int Count { get { return items.Count; } }

        public UltraDataRow this[int index] { get { return items[index]; } }

        /// <summary>Grows the collection with empty rows or cuts rows off its end.</summary>
        public void SetCount(int count)
        {
            if (count < 0) throw new ArgumentOutOfRangeException("count");
            while (items.Count > count)
            {
                items[items.Count - 1].Detach();
                items.RemoveAt(items.Count - 1);
            }
            while (items.Count < count) items.Add(new UltraDataRow(this));
            Band.Notify(true);
        }

        public void Clear()
        {
            foreach (UltraDataRow r in items) r.Detach();
            items.Clear();
            Band.Notify(true);
        }

        public IEnumerator<UltraDataRow> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
