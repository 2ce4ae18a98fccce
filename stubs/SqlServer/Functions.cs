// SQL Server stand-in: the T-SQL built-in functions the programs call that SQLite lacks, as SQLite functions.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace SqlServerStandIn
{
    /// <summary>
    /// LEFT and RIGHT clamp a negative length and return an empty string. SQL Server instead raises
    /// an invalid length error. See the Left and Right fields below.
    /// </summary>
    internal static class Functions
    {
        static readonly IntPtr Transient = new IntPtr(-1);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        // Kept in fields so the collector never frees a callback SQLite still holds.
        static readonly Native.Fn GetDate = (c, n, a) => Text(c, FormatDate(DateTime.Now));
        static readonly Native.Fn GetUtcDate = (c, n, a) => Text(c, FormatDate(DateTime.UtcNow));
        static readonly Native.Fn NewId = (c, n, a) => Text(c, Guid.NewGuid().ToString().ToUpperInvariant());
        static readonly Native.Fn DateDiff = (c, n, a) =>
        {
            DateTime? x = Date(Arg(a, 1)), y = Date(Arg(a, 2));
            if (x == null || y == null) { Native.sqlite3_result_null(c); return; }
            Native.sqlite3_result_int64(c, Diff(Str(Arg(a, 0)), x.Value, y.Value));
        };
        static readonly Native.Fn DateAdd = (c, n, a) =>
        {
            DateTime? d = Date(Arg(a, 2));
            if (d == null || Native.sqlite3_value_type(Arg(a, 1)) == Native.NULL) { Native.sqlite3_result_null(c); return; }
            // The new date comes back as text in FormatDate's form, whereas SQL Server's DATEADD
            // gives a datetime value.
            Text(c, FormatDate(Add(Str(Arg(a, 0)), (int)Native.sqlite3_value_double(Arg(a, 1)), d.Value)));
        };
        static readonly Native.Fn DatePart = (c, n, a) => Part(c, Str(Arg(a, 0)), Arg(a, 1));
        static readonly Native.Fn Year = (c, n, a) => Part(c, "year", Arg(a, 0));
        static readonly Native.Fn Month = (c, n, a) => Part(c, "month", Arg(a, 0));
        static readonly Native.Fn Day = (c, n, a) => Part(c, "day", Arg(a, 0));
        static readonly Native.Fn Len = (c, n, a) =>
        {
            string s = Str(Arg(a, 0));
            if (s == null) Native.sqlite3_result_null(c); else Native.sqlite3_result_int64(c, s.TrimEnd(' ').Length);
        };
        static readonly Native.Fn CharIndex = (c, n, a) =>
        {
            // An empty search string returns the start position (1 when no start is given), where
            // SQL Server's CHARINDEX returns 0.
            string find = Str(Arg(a, 0)), s = Str(Arg(a, 1));
            if (find == null || s == null) { Native.sqlite3_result_null(c); return; }
            int start = n > 2 ? Math.Max(0, (int)Native.sqlite3_value_int64(Arg(a, 2)) - 1) : 0;
            Native.sqlite3_result_int64(c, start >= s.Length ? 0 : s.IndexOf(find, start, StringComparison.OrdinalIgnoreCase) + 1);
        };
        static readonly Native.Fn Left = (c, n, a) =>
        {
            string s = Str(Arg(a, 0)); int k = (int)Native.sqlite3_value_int64(Arg(a, 1));
            if (s == null) Native.sqlite3_result_null(c); else Text(c, s.Substring(0, Math.Max(0, Math.Min(k, s.Length))));
        };
        static readonly Native.Fn Right = (c, n, a) =>
        {
            string s = Str(Arg(a, 0)); int k = (int)Native.sqlite3_value_int64(Arg(a, 1));
            if (s == null) Native.sqlite3_result_null(c); else { k = Math.Max(0, Math.Min(k, s.Length)); Text(c, s.Substring(s.Length - k)); }
        };
        // CONVERT(type, value, style) for dates: 120/121 (ODBC canonical), 23 and 112 and 102 (dates only).
        static readonly Native.Fn ConvertStyle = (c, n, a) =>
        {
            DateTime? d = Date(Arg(a, 0));
            if (d == null) { if (Native.sqlite3_value_type(Arg(a, 0)) == Native.NULL) Native.sqlite3_result_null(c); else Text(c, Str(Arg(a, 0))); return; }
            long style = Native.sqlite3_value_int64(Arg(a, 1));
            // Styles not listed here, such as 101 or 103, fall back to yyyy-MM-dd. SQL Server
            // gives them their own US and British layouts.
            string f = style == 120 || style == 20 ? "yyyy-MM-dd HH:mm:ss" : style == 121 || style == 21 ? "yyyy-MM-dd HH:mm:ss.fff"
                : style == 112 ? "yyyyMMdd" : style == 102 ? "yyyy.MM.dd" : style == 108 ? "HH:mm:ss" : "yyyy-MM-dd";
            Text(c, d.Value.ToString(f, Inv));
        };

        public static void Register(IntPtr db)
        {
            Add(db, "getdate", 0, GetDate, false); Add(db, "getutcdate", 0, GetUtcDate, false); Add(db, "newid", 0, NewId, false);
            Add(db, "datediff", 3, DateDiff); Add(db, "dateadd", 3, DateAdd); Add(db, "datepart", 2, DatePart);
            Add(db, "year", 1, Year); Add(db, "month", 1, Month); Add(db, "day", 1, Day); Add(db, "len", 1, Len);
            Add(db, "charindex", 2, CharIndex); Add(db, "charindex", 3, CharIndex); Add(db, "left", 2, Left); Add(db, "right", 2, Right);
            Add(db, "convert_style", 2, ConvertStyle);
        }

        static void Add(IntPtr db, string name, int n, Native.Fn f, bool deterministic = true)
        {
            // SQLITE_UTF8, plus SQLITE_DETERMINISTIC where the answer depends on the arguments alone.
            Native.sqlite3_create_function_v2(db, System.Text.Encoding.UTF8.GetBytes(name + "\0"), n, 1 | (deterministic ? 0x800 : 0),
                IntPtr.Zero, f, null, null, IntPtr.Zero);
        }

        public static string FormatDate(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

        public static DateTime? ParseDate(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            DateTime d;
            string[] formats = { "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss",
                "yyyyMMdd", "yyyy-MM-dd HH:mm", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd", "yyyy-M-d H:mm:ss", "yyyy-M-d", "yyyy/M/d H:mm:ss", "yyyy/M/d" };
            if (DateTime.TryParseExact(s.Trim(), formats, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            if (DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            return null;
        }

        static IntPtr Arg(IntPtr argv, int i) => Marshal.ReadIntPtr(argv, i * IntPtr.Size);

        static string Str(IntPtr v)
        {
            if (Native.sqlite3_value_type(v) == Native.NULL) return null;
            return Marshal.PtrToStringUni(Native.sqlite3_value_text16(v), Native.sqlite3_value_bytes16(v) / 2);
        }

        static DateTime? Date(IntPtr v)
        {
            int t = Native.sqlite3_value_type(v);
            if (t == Native.INTEGER || t == Native.FLOAT) return new DateTime(1900, 1, 1).AddDays(Native.sqlite3_value_double(v));
            return ParseDate(Str(v));
        }

        static void Text(IntPtr c, string s) => Native.sqlite3_result_text16(c, s, -1, Transient);

        static string Unit(string u)
        {
            switch ((u ?? "").Trim().ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dd": case "d": case "day": case "dy": case "y": case "dayofyear": return "day";
                case "wk": case "ww": case "week": return "week";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "dw": case "weekday": return "weekday";
                // An unknown unit falls through to milliseconds here, while SQL Server rejects a
                // datepart it does not know.
                default: return "ms";
            }
        }

        static long Diff(string unit, DateTime a, DateTime b)
        {
            switch (Unit(unit))
            {
                case "year": return b.Year - a.Year;
                case "quarter": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "day": return (long)(b.Date - a.Date).TotalDays;
                case "week": return (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7);
                case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                default: return (long)(b - a).TotalMilliseconds;
            }
        }

        static long Trunc(DateTime d, long unit) => d.Ticks - d.Ticks % unit;

        static DateTime Add(string unit, int n, DateTime d)
        {
            switch (Unit(unit))
            {
                case "year": return d.AddYears(n);
                case "quarter": return d.AddMonths(3 * n);
                case "month": return d.AddMonths(n);
                case "week": return d.AddDays(7 * n);
                case "hour": return d.AddHours(n);
                case "minute": return d.AddMinutes(n);
                case "second": return d.AddSeconds(n);
                case "ms": return d.AddMilliseconds(n);
                default: return d.AddDays(n);
            }
        }

        static void Part(IntPtr c, string unit, IntPtr v)
        {
            DateTime? d = Date(v);
            if (d == null) { Native.sqlite3_result_null(c); return; }
            DateTime x = d.Value; long r;
            switch (Unit(unit))
            {
                case "year": r = x.Year; break;
                case "quarter": r = (x.Month - 1) / 3 + 1; break;
                case "month": r = x.Month; break;
                case "day": r = unit.StartsWith("dy") || unit == "y" || unit == "dayofyear" ? x.DayOfYear : x.Day; break;
                // Sunday is always 1, as with SQL Server's default DATEFIRST of 7. SET DATEFIRST
                // has no effect here.
                case "weekday": r = (int)x.DayOfWeek + 1; break;
                case "hour": r = x.Hour; break;
                case "minute": r = x.Minute; break;
                case "second": r = x.Second; break;
                default: r = x.Millisecond; break;
            }
            Native.sqlite3_result_int64(c, r);
        }
    }
}
