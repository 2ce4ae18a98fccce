// Part of the System.Data.OleDb stand-in: turns the Access (Jet) SQL that the file-server code sends
// and SQLite lacks into SQLite SQL. Brackets, '?' markers and the rest are SQLite's already.
using System.Data.Common;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    internal static class JetSql
    {
        // UPDATE a AS x, b AS y SET y.c = v WHERE w  ->  UPDATE b AS y SET c = v FROM a AS x WHERE w
        private static readonly Regex MultiTableUpdate = new Regex(
            @"^\s*update\s+(\w+\s+as\s+(\w+))\s*,\s*(\w+\s+as\s+(\w+))\s+set\s+(.*?)\s+where\s+(.*)$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // ALTER TABLE t ALTER COLUMN c type
        private static readonly Regex AlterColumn = new Regex(
            @"^\s*alter\s+table\s+\[?(\w+)\]?\s+alter\s+column\s+\[?(\w+)\]?\s+(\w+(\s*\(\s*\d+\s*\))?)\s*;?\s*$",
            RegexOptions.IgnoreCase);

        internal static string Translate(string sql, DbCommand c)
        {
            Match m = MultiTableUpdate.Match(sql);
            if (m.Success)
            {
                bool first = m.Groups[5].Value.StartsWith(m.Groups[2].Value + ".", StringComparison.OrdinalIgnoreCase);
                string alias = first ? m.Groups[2].Value : m.Groups[4].Value;
                string set = Regex.Replace(m.Groups[5].Value, @"\b" + alias + @"\.(\w+)\s*=", "$1 =", RegexOptions.IgnoreCase);
                return "update " + (first ? m.Groups[1] : m.Groups[3]) + " set " + set
                    + " from " + (first ? m.Groups[3] : m.Groups[1]) + " where " + m.Groups[6];
            }
            m = AlterColumn.Match(sql);
            if (m.Success)
            {
                // SQLite cannot change a column's type in place: the table is made again from its
                // own CREATE statement with the new type, and the rows are copied over.
                string table = m.Groups[1].Value, column = m.Groups[2].Value;
                c.CommandText = "select sql from sqlite_master where type = 'table' and name = @table collate nocase";
                DbParameter p = c.CreateParameter();
                p.ParameterName = "@table";
                p.Value = table;
                c.Parameters.Add(p);
                string create = c.ExecuteScalar() as string ?? throw new OleDbException("The table '" + table + "' does not exist.");
                c.Parameters.Clear();
                string temp = "[" + table + "__altered]";
                create = Regex.Replace(create, @"^\s*create\s+table\s+\S+?(?=\s*\()", "CREATE TABLE " + temp, RegexOptions.IgnoreCase);
                create = new Regex(@"([(,]\s*[\[""]?" + column + @"[\]""]?\s+)\w+(\s*\(\s*\d+(\s*,\s*\d+)?\s*\))?", RegexOptions.IgnoreCase)
                    .Replace(create, "${1}" + m.Groups[3].Value, 1);
                return "begin; " + create + "; insert into " + temp + " select * from [" + table + "]; drop table [" + table
                    + "]; alter table " + temp + " rename to [" + table + "]; commit;";
            }
            return sql;
        }
    }
}
