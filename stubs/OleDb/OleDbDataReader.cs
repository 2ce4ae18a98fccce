// Stand-in for System.Data.OleDb.OleDbDataReader: the rows of one result, read in full from the
// inner database's reader. Jet has no 64-bit integers, so for Jet files a SQLite integer that fits
// comes back as Int32, as a Long Integer or AutoNumber column would.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : DbDataReader
    {
        private readonly string[] names;
        private readonly Type[] types;
        private readonly List<object[]> rows = new List<object[]>();
        private readonly int recordsAffected;
        private OleDbConnection closeWith;
        private int position = -1;
        private bool closed;

        internal OleDbDataReader(DbDataReader r, bool jet, OleDbConnection closeWith)
        {
            this.closeWith = closeWith;
            names = new string[r.FieldCount];
            types = new Type[r.FieldCount];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = r.GetName(i);
                types[i] = jet && r.GetFieldType(i) == typeof(long) ? typeof(int) : r.GetFieldType(i);
            }
            while (r.Read())
            {
                var row = new object[names.Length];
                for (int i = 0; i < row.Length; i++) row[i] = FromJet(r.GetValue(i), jet);
                rows.Add(row);
            }
            recordsAffected = r.RecordsAffected;
        }

        internal static object FromJet(object value, bool jet)
        {
            return jet && value is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : value;
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => 0;
        public override int FieldCount => names.Length;
        public override bool HasRows => rows.Count > 0;
        public override bool IsClosed => closed;
        public override int RecordsAffected => recordsAffected;

        /// <summary>
        /// A closed reader gives false here; the public OleDbDataReader throws
        /// InvalidOperationException.
        /// </summary>
        public override bool Read() => !closed && ++position < rows.Count;
        /// <summary>
        /// Only the inner reader's first result is kept; the public reader moves to the next one
        /// when a command returns several.
        /// </summary>
        public override bool NextResult() => false;

        public override void Close()
        {
            closed = true;
            closeWith?.Close();
            closeWith = null;
        }

        public override object GetValue(int ordinal)
        {
            if (closed || position < 0 || position >= rows.Count) throw new InvalidOperationException("No data exists for the row/column.");
            return rows[position][ordinal];
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, names.Length);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override int GetOrdinal(string name)
        {
            int i = Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public override string GetName(int ordinal) => names[ordinal];
        public override Type GetFieldType(int ordinal) => types[ordinal];
        public override string GetDataTypeName(int ordinal) => types[ordinal].Name;
        public override bool IsDBNull(int ordinal) => GetValue(ordinal) is DBNull;
        /// <summary>
        /// These getters convert through Convert; the public reader's typed getters do no
        /// conversion and throw InvalidCastException for a value of another type.
        /// </summary>
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal));
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));
        public override Guid GetGuid(int ordinal) => (Guid)GetValue(ordinal);
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public override string GetString(int ordinal) => (string)GetValue(ordinal);
        /// <summary>
        /// Chunked reads throw here; the public reader copies part of the field into the buffer.
        /// </summary>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => throw new NotSupportedException();
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => throw new NotSupportedException();
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    }
}
