// SQL Server stand-in: TDS 7.4 packets and tokens, the part of the protocol that the .NET SqlClient sends and reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Reads whole TDS messages (packets up to end-of-message) and writes replies split into packets.</summary>
    internal class TdsChannel
    {
        readonly Stream s;
        public int PacketSize = 4096;
        public TdsChannel(Stream stream) { s = stream; }

        /// <summary>Returns false at end of stream. status is the first packet's status (0x08: reset connection).</summary>
        public bool Read(out byte type, out byte status, out byte[] payload)
        {
            var ms = new MemoryStream(); type = 0; status = 0; payload = null;
            var h = new byte[8]; bool first = true;
            while (true)
            {
                if (!Fill(h, 8)) return false;
                if (first) { type = h[0]; status = h[1]; first = false; }
                int len = (h[2] << 8) | h[3];
                var body = new byte[len - 8];
                if (!Fill(body, body.Length)) return false;
                ms.Write(body, 0, body.Length);
                if ((h[1] & 1) != 0) break;
            }
            payload = ms.ToArray();
            return true;
        }

        bool Fill(byte[] b, int n)
        {
            int got = 0;
            while (got < n) { int k = s.Read(b, got, n - got); if (k <= 0) return false; got += k; }
            return true;
        }

        public void Send(byte type, byte[] data)
        {
            int max = PacketSize - 8, off = 0; byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                var p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
                Buffer.BlockCopy(data, off, p, 8, n);
                s.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            s.Flush();
        }
    }

    /// <summary>Reads the little-endian fields of a request.</summary>
    internal class TdsReader
    {
        public readonly byte[] B; public int Pos;
        public TdsReader(byte[] b, int pos = 0) { B = b; Pos = pos; }
        public bool End => Pos >= B.Length;
        public byte U8() => B[Pos++];
        public ushort U16() { ushort v = BitConverter.ToUInt16(B, Pos); Pos += 2; return v; }
        public int I32() { int v = BitConverter.ToInt32(B, Pos); Pos += 4; return v; }
        public long I64() { long v = BitConverter.ToInt64(B, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(B, Pos, r, 0, n); Pos += n; return r; }
        public string Uni(int chars) { string v = Encoding.Unicode.GetString(B, Pos, chars * 2); Pos += chars * 2; return v; }
        public string BVarchar() => Uni(U8());
        public string UsVarchar() => Uni(U16());

        /// <summary>Skips ALL_HEADERS at the start of a batch, RPC or transaction request.</summary>
        public void SkipAllHeaders() { int len = BitConverter.ToInt32(B, Pos); Pos += len; }

        /// <summary>Reads a PLP value (nvarchar(max), varbinary(max)); null when it is NULL.</summary>
        public byte[] Plp()
        {
            ulong total = (ulong)I64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true) { int n = I32(); if (n == 0) break; ms.Write(B, Pos, n); Pos += n; }
            return ms.ToArray();
        }
    }

    /// <summary>Builds the token stream of a reply.</summary>
    internal class TdsWriter
    {
        public readonly MemoryStream Ms = new MemoryStream();
        public const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        // Chinese_PRC_CI_AS: LCID 0x0804, case-insensitive, kana and width insensitive, sort id 0.
        public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };

        public void U8(int v) => Ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void U16BE(int v) { U8(v >> 8); U8(v); }
        public void I32(int v) { U16(v); U16(v >> 16); }
        public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
        public void Raw(byte[] b) => Ms.Write(b, 0, b.Length);
        public void BVarchar(string s) { s = s ?? ""; U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public void UsVarchar(string s) { s = s ?? ""; U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public byte[] ToArray() => Ms.ToArray();

        public void Done(byte token, int status, int curCmd, long count)
        {
            U8(token); U16(status); U16(curCmd); I64(count);
        }

        public void Error(int number, string msg, byte cls, string server, byte token = 0xAA)
        {
            var t = new TdsWriter();
            // State and line are always 1 and the procedure name is always empty. SQL Server
            // reports the real state and the line within the batch.
            t.I32(number); t.U8(1); t.U8(cls); t.UsVarchar(msg); t.BVarchar(server); t.BVarchar(""); t.I32(1);
            var b = t.ToArray(); U8(token); U16(b.Length); Raw(b);
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            var t = new TdsWriter(); t.U8(type); t.BVarchar(newValue); t.BVarchar(oldValue);
            var b = t.ToArray(); U8(0xE3); U16(b.Length); Raw(b);
        }

        public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
        {
            var t = new TdsWriter(); t.U8(type);
            t.U8(newValue.Length); t.Raw(newValue); t.U8(oldValue.Length); t.Raw(oldValue);
            var b = t.ToArray(); U8(0xE3); U16(b.Length); Raw(b);
        }

        public void LoginAck(string progName)
        {
            var t = new TdsWriter(); t.U8(1); t.U8(0x74); t.U8(0); t.U8(0); t.U8(4);
            t.BVarchar(progName); t.U8(11); t.U8(0); t.U16BE(2100);
            var b = t.ToArray(); U8(0xAD); U16(b.Length); Raw(b);
        }
    }

    /// <summary>A column's TDS type, chosen from its SQLite declaration or, for expressions, from its values.</summary>
    internal class ColType
    {
        public byte Type; public int Len; public byte Prec, Scale; public bool Plp;

        public static ColType From(string decl, List<object[]> rows, int col)
        {
            string d = (decl ?? "").Trim().ToLowerInvariant();
            string baseName = d; int p1 = -1, p2 = -1;
            int par = d.IndexOf('(');
            if (par >= 0)
            {
                baseName = d.Substring(0, par).Trim();
                var args = d.Substring(par + 1).TrimEnd(')', ' ').Split(',');
                int.TryParse(args[0].Trim(), out p1);
                if (args.Length > 1) int.TryParse(args[1].Trim(), out p2);
                if (args[0].Trim() == "max") p1 = int.MaxValue;
            }
            bool longValue = false;
            foreach (var r in rows)
            {
                if (r[col] is string s && s.Length > 4000) longValue = true;
                if (r[col] is byte[] bb && bb.Length > 8000) longValue = true;
            }
            switch (baseName)
            {
                case "int": case "integer": case "mediumint": return new ColType { Type = 0x26, Len = 4 };
                case "bigint": return new ColType { Type = 0x26, Len = 8 };
                case "smallint": return new ColType { Type = 0x26, Len = 2 };
                case "tinyint": return new ColType { Type = 0x26, Len = 1 };
                case "bit": case "boolean": return new ColType { Type = 0x68, Len = 1 };
                case "float": case "double": return new ColType { Type = 0x6D, Len = 8 };
                case "real": return new ColType { Type = 0x6D, Len = 4 };
                case "decimal": case "numeric":
                    return new ColType { Type = 0x6A, Len = 17, Prec = (byte)(p1 > 0 ? Math.Min(p1, 38) : 18), Scale = (byte)(p2 > 0 ? p2 : 0) };
                case "money": case "smallmoney": return new ColType { Type = 0x6A, Len = 17, Prec = 19, Scale = 4 };
                // Date, time and datetime2 all go out as the same 8-byte datetime, unlike SQL
                // Server, which sends each with its own type and precision.
                case "datetime": case "smalldatetime": case "date": case "datetime2": case "time": return new ColType { Type = 0x6F, Len = 8 };
                case "uniqueidentifier": return new ColType { Type = 0x24, Len = 16 };
                case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": case "blob":
                    return new ColType { Type = 0xA5, Len = 8000, Plp = baseName == "image" || p1 == int.MaxValue || longValue };
                case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "sysname": case "xml": case "nvarchar2":
                    return new ColType { Type = 0xE7, Len = 8000, Plp = baseName == "ntext" || baseName == "text" || baseName == "xml" || p1 == int.MaxValue || longValue };
            }
            // An expression: the type of its values (integers that fit are int, as SQL Server types COUNT(*)).
            bool anyInt = false, anyReal = false, anyText = false, anyBlob = false, big = false;
            foreach (var r in rows)
            {
                switch (r[col])
                {
                    case long l: anyInt = true; if (l > int.MaxValue || l < int.MinValue) big = true; break;
                    case double _: anyReal = true; break;
                    case string _: anyText = true; break;
                    case byte[] _: anyBlob = true; break;
                }
            }
            // Dates are kept as text in the stand-in's own form (yyyy-MM-dd HH:mm:ss.fff): MAX(date) and the like stay datetime.
            if (anyText && !anyInt && !anyReal && !anyBlob && rows.All(r => !(r[col] is string) || StoredDate.IsMatch((string)r[col])))
                return new ColType { Type = 0x6F, Len = 8 };
            if (anyText) return new ColType { Type = 0xE7, Len = 8000, Plp = longValue };
            if (anyBlob) return new ColType { Type = 0xA5, Len = 8000, Plp = longValue };
            if (anyReal) return new ColType { Type = 0x6D, Len = 8 };
            if (anyInt) return new ColType { Type = 0x26, Len = big ? 8 : 4 };
            return new ColType { Type = 0x26, Len = 4 };
        }

        static readonly System.Text.RegularExpressions.Regex StoredDate = new System.Text.RegularExpressions.Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}$");

        public void WriteInfo(TdsWriter w)
        {
            w.U8(Type);
            switch (Type)
            {
                case 0x6A: w.U8(Len); w.U8(Prec); w.U8(Scale); break;
                // Every text column carries the one fixed collation, unlike SQL Server, where each
                // column reports its own.
                case 0xE7: w.U16(Plp ? 0xFFFF : Len); w.Raw(TdsWriter.Collation); break;
                case 0xA5: w.U16(Plp ? 0xFFFF : Len); break;
                default: w.U8(Len); break;
            }
        }

        static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        public void WriteValue(TdsWriter w, object v)
        {
            if (v is DBNull || v == null) { WriteNull(w); return; }
            try
            {
                switch (Type)
                {
                    case 0x26:
                        long l = v is string si ? long.Parse(si.Trim(), System.Globalization.CultureInfo.InvariantCulture) : Convert.ToInt64(v);
                        w.U8(Len);
                        if (Len == 1) w.U8((int)l); else if (Len == 2) w.U16((int)l); else if (Len == 4) w.I32((int)l); else w.I64(l);
                        return;
                    case 0x68:
                        bool b = v is string sb ? (sb == "1" || sb.Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToDouble(v) != 0;
                        w.U8(1); w.U8(b ? 1 : 0); return;
                    case 0x6D:
                        double dbl = Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture);
                        if (Len == 4) { w.U8(4); w.Raw(BitConverter.GetBytes((float)dbl)); }
                        else { w.U8(8); w.Raw(BitConverter.GetBytes(dbl)); }
                        return;
                    case 0x6A:
                        decimal dec = Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture);
                        dec = Math.Round(dec, Scale);
                        BigInteger m = new BigInteger(decimal.Truncate(Math.Abs(dec) * (decimal)Math.Pow(10, Scale)));
                        var mb = m.ToByteArray(); var data = new byte[16];
                        Buffer.BlockCopy(mb, 0, data, 0, Math.Min(16, mb.Length));
                        w.U8(17); w.U8(dec < 0 ? 0 : 1); w.Raw(data); return;
                    case 0x6F:
                        DateTime? t = v is string ds ? Functions.ParseDate(ds) : v is double dd ? Epoch.AddDays(dd) : (DateTime?)null;
                        if (t == null) { WriteNull(w); return; }
                        var span = t.Value - Epoch;
                        int days = (int)Math.Floor(span.TotalDays);
                        long ticks = (t.Value - Epoch.AddDays(days)).Ticks;
                        w.U8(8); w.I32(days); w.I32((int)Math.Round(ticks * 300.0 / TimeSpan.TicksPerSecond)); return;
                    case 0x24:
                        Guid g;
                        if (v is byte[] gb && gb.Length == 16) g = new Guid(gb);
                        else if (!Guid.TryParse(v.ToString(), out g)) { WriteNull(w); return; }
                        w.U8(16); w.Raw(g.ToByteArray()); return;
                    case 0xA5:
                        byte[] bin = v as byte[] ?? Encoding.Unicode.GetBytes(v.ToString());
                        WriteBytes(w, bin); return;
                    default:
                        string s = v is double d2 ? d2.ToString("R", System.Globalization.CultureInfo.InvariantCulture)
                            : v is byte[] sbytes ? BitConverter.ToString(sbytes).Replace("-", "") : v.ToString();
                        if (!Plp && s.Length > 4000) s = s.Substring(0, 4000);
                        WriteBytes(w, Encoding.Unicode.GetBytes(s)); return;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { WriteNull(w); }
        }

        void WriteBytes(TdsWriter w, byte[] b)
        {
            if (!Plp) { w.U16(b.Length); w.Raw(b); return; }
            w.I64(b.Length);
            if (b.Length > 0) { w.I32(b.Length); w.Raw(b); }
            w.I32(0);
        }

        void WriteNull(TdsWriter w)
        {
            if (Type == 0xE7 || Type == 0xA5) { if (Plp) w.I64(-1); else w.U16(0xFFFF); }
            else w.U8(0);
        }
    }
}
