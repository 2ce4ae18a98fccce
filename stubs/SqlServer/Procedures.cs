// SQL Server stand-in: EXEC and RPC calls (sp_executesql, sp_password, procedures that the schema scripts created),
// ALTER LOGIN and ALTER TABLE, and the typed parameters of RPC requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    internal partial class Session
    {
        /// <summary>EXEC [@r =] proc arg, @name = arg, ...</summary>
        void Execute(List<Tok> t)
        {
            int i = 1; string retVar = null;
            if (t.Count > 2 && t[1].Kind == K.Var && t[2].Kind == K.Op && t[2].Text == "=") { retVar = t[1].Text; i = 3; }
            if (t[i].Kind == K.LParen) // EXEC ('dynamic sql')
            {
                object text = Scalar(t.GetRange(i + 1, Translator.Close(t, i) - i - 1));
                RunNested(text.ToString(), null); return;
            }
            var name = new StringBuilder();
            while (i < t.Count && (t[i].IsName || t[i].Kind == K.Dot)) name.Append(t[i++].Text);
            var args = new List<Tuple<string, object>>(); var outputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int from = i;
            foreach (int c in Translator.SplitCommas(t, i, t.Count).Concat(new[] { t.Count }))
            {
                var item = t.GetRange(from, c - from); from = c + 1;
                if (item.Count == 0) continue;
                string pname = null;
                if (item.Count > 2 && item[0].Kind == K.Var && item[1].Kind == K.Op && item[1].Text == "=") { pname = item[0].Text; item = item.Skip(2).ToList(); }
                if (item.Count > 1 && (item.Last().IsWord("output") || item.Last().IsWord("out")))
                {
                    item = item.Take(item.Count - 1).ToList();
                    if (item[0].Kind == K.Var) outputs[pname ?? ("#" + args.Count)] = item[0].Text;
                }
                object v = item.Count == 1 && item[0].Kind == K.Word && !item[0].IsWord("null") ? item[0].Text : Scalar(item);
                args.Add(Tuple.Create(pname, v));
            }
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            int ret = CallProc(name.ToString(), args, result);
            foreach (var o in outputs) if (result.ContainsKey(o.Key)) vars[o.Value] = result[o.Key];
            if (retVar != null) vars[retVar] = ret;
        }

        void RunNested(string text, Dictionary<string, object> args)
        {
            bool old = inProc, oldNocount = nocount; inProc = true;
            try
            {
                string oldSql = sql; var oldVars = vars; var oldTypes = varTypes;
                sql = text; vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); varTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (args != null) foreach (var a in args) vars[a.Key] = a.Value;
                try { foreach (var n in Translator.Parse(Translator.Tokenize(text))) Exec(n); }
                catch (ReturnSignal rs) { if (args != null) args["@@return"] = rs.Value; }
                finally
                {
                    if (args != null) foreach (var k in args.Keys.ToList()) if (vars.ContainsKey(k)) args[k] = vars[k];
                    sql = oldSql; vars = oldVars; varTypes = oldTypes;
                }
            }
            finally { inProc = old; nocount = oldNocount; }
        }

        /// <summary>Calls a procedure with positional or named arguments; result receives the parameters' final values.</summary>
        int CallProc(string name, List<Tuple<string, object>> args, Dictionary<string, object> result)
        {
            string bare = name.Split('.').Last(x => x.Length > 0).Trim('[', ']');
            string dbPart = name.Contains(".") ? name.Split('.')[0].Trim('[', ']') : null;
            // Only the names the procedure declares are looked up. A named argument it does not
            // declare is silently ignored, where SQL Server rejects it as not a parameter of the
            // procedure.
            Func<int, string, object> arg = (pos, pname) =>
            {
                var named = args.FirstOrDefault(a => a.Item1 != null && a.Item1.Equals(pname, StringComparison.OrdinalIgnoreCase));
                if (named != null) return named.Item2;
                return pos < args.Count && args[pos].Item1 == null ? args[pos].Item2 : null;
            };
            switch (bare.ToLowerInvariant())
            {
                case "sp_executesql":
                    {
                        var a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        // The parameter declaration string in the second argument is never read.
                        // Values keep the types they arrived with instead of taking the declared
                        // ones as in SQL Server.
                        foreach (var x in args.Skip(2)) if (x.Item1 != null) a[x.Item1] = x.Item2;
                        RunNested(Convert.ToString(args[0].Item2), a);
                        foreach (var x in a) result[x.Key] = x.Value;
                        return 0;
                    }
                case "sp_password":
                    {
                        string old = arg(0, "@old") as string, nw = arg(1, "@new") as string, login = arg(2, "@loginame") as string ?? Login;
                        ChangePassword(login, old, nw, old != null || login.Equals(Login, StringComparison.OrdinalIgnoreCase));
                        return 0;
                    }
            }
            string db = dbPart != null && !dbPart.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? Server.FindDb(dbPart) : null;
            string schema = db == null || db.Equals(Database, StringComparison.OrdinalIgnoreCase) ? "main" : "\"" + db + "\"";
            List<Result> found;
            try { found = conn.Execute("SELECT params, body FROM " + schema + ".__procs WHERE name = @n AND kind = 'P'", n => bare); }
            catch (SqlError) { found = null; }
            if (found == null || found[0].Rows.Count == 0) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            var decl = Translator.Tokenize((string)found[0].Rows[0][0]);
            var callArgs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            int pos = 0, from = 0;
            foreach (int c in Translator.SplitCommas(decl, 0, decl.Count).Concat(new[] { decl.Count }))
            {
                var item = decl.GetRange(from, c - from); from = c + 1;
                if (item.Count == 0 || item[0].Kind != K.Var) continue;
                object v = arg(pos++, item[0].Text);
                int eq = item.FindIndex(x => x.Kind == K.Op && x.Text == "=");
                if (v == null && eq > 0) v = Scalar(item.GetRange(eq + 1, item.Count - eq - 1).Where(x => !x.IsWord("output") && !x.IsWord("out")).ToList());
                if (v == null) throw new SqlError(201, "Procedure or function '" + bare + "' expects parameter '" + item[0].Text + "', which was not supplied.");
                callArgs[item[0].Text] = v;
            }
            RunNested((string)found[0].Rows[0][1], callArgs);
            foreach (var x in callArgs) result[x.Key] = x.Value;
            return callArgs.TryGetValue("@@return", out object r) ? Convert.ToInt32(r) : 0;
        }

        Dictionary<string, Tuple<List<string>, List<Tok>>> udfs;

        /// <summary>The scalar functions of the current database that are one RETURN expression: parameter names and expression.</summary>
        public Tuple<List<string>, List<Tok>> Udf(string name)
        {
            if (udfs == null)
            {
                udfs = new Dictionary<string, Tuple<List<string>, List<Tok>>>(StringComparer.OrdinalIgnoreCase);
                List<Result> res;
                try { res = conn.Execute("SELECT name, params, body FROM main.__procs WHERE kind = 'F'", null); }
                catch (SqlError) { return null; }
                foreach (var row in res[0].Rows)
                {
                    var body = Translator.Tokenize((string)row[2]);
                    while (body.Count > 0 && body.Last().Kind == K.Semi) body.RemoveAt(body.Count - 1);
                    if (body.Count > 2 && body[0].IsWord("begin") && body.Last().IsWord("end")) body = body.GetRange(1, body.Count - 2);
                    while (body.Count > 0 && body.Last().Kind == K.Semi) body.RemoveAt(body.Count - 1);
                    // Only a function whose body is a single RETURN expression is kept. Any other
                    // body is skipped, so that function is not found here, while SQL Server also
                    // runs multi-statement functions.
                    if (body.Count < 2 || !body[0].IsWord("return") || body.Skip(1).Any(b => b.IsWord("return"))) continue;
                    var names = Translator.Tokenize((string)row[1]).Where(b => b.Kind == K.Var).Select(b => b.Text).ToList();
                    udfs[(string)row[0]] = Tuple.Create(names, body.Skip(1).ToList());
                }
            }
            return udfs.TryGetValue(name, out var f) ? f : null;
        }

        void EnsureProcTable()
        {
            conn.Execute("CREATE TABLE IF NOT EXISTS main.__procs (name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, params TEXT, body TEXT)", null);
        }

        /// <summary>CREATE PROCEDURE name @a type, ... AS body: kept in the database's __procs table and run when called.</summary>
        void CreateProc(List<Tok> t)
        {
            int i = 1;
            if (t[i].IsWord("or")) i += 2;
            string kind = t[i].IsWord("function") ? "F" : "P";
            i++;
            while (i + 1 < t.Count && t[i + 1].Kind == K.Dot) i += 2;
            string name = t[i].Text; i++;
            int asAt = -1, depth = 0;
            for (int j = i; j < t.Count; j++)
            {
                if (t[j].Kind == K.LParen) depth++; else if (t[j].Kind == K.RParen) depth--;
                else if (depth == 0 && t[j].IsWord("as")) { asAt = j; break; }
            }
            if (asAt < 0) throw new SqlError(102, "Incorrect syntax near '" + name + "'.", 15);
            var decl = t.GetRange(i, asAt - i);
            if (decl.Count > 0 && decl[0].Kind == K.LParen) decl = decl.GetRange(1, Translator.Close(decl, 0) - 1);
            // WITH options written after the parameters, such as RECOMPILE, are dropped and have
            // no effect.
            int with = decl.FindIndex(x => x.IsWord("with")); if (with >= 0) decl = decl.GetRange(0, with);
            string body = asAt + 1 < t.Count ? sql.Substring(t[asAt + 1].Pos) : "";
            EnsureProcTable();
            var v = new Dictionary<string, object> { { "@n", name }, { "@k", kind }, { "@p", Translator.Render(decl) }, { "@b", body } };
            // INSERT OR REPLACE lets CREATE overwrite an existing procedure or function of the
            // same name, where SQL Server raises an error that the object already exists.
            conn.Execute("INSERT OR REPLACE INTO main.__procs (name, kind, params, body) VALUES (@n, @k, @p, @b)", n => v[n]);
            udfs = null;
        }

        /// <summary>ALTER LOGIN name WITH PASSWORD = 'new' [OLD_PASSWORD = 'old'].</summary>
        void AlterLogin(List<Tok> t)
        {
            string login = t[2].Text, nw = null, old = null;
            for (int i = 3; i + 2 < t.Count; i++)
            {
                if (t[i].IsWord("password") && t[i + 1].Text == "=") nw = Convert.ToString(Scalar(new List<Tok> { t[i + 2] }));
                if (t[i].IsWord("old_password") && t[i + 1].Text == "=") old = Convert.ToString(Scalar(new List<Tok> { t[i + 2] }));
            }
            // Without a PASSWORD clause the statement does nothing. Other ALTER LOGIN options such
            // as ENABLE or DEFAULT_DATABASE are ignored here, while SQL Server applies them.
            if (nw == null) return;
            ChangePassword(login, old, nw, old != null);
        }

        void ChangePassword(string login, string old, string nw, bool checkOld)
        {
            string dummy;
            if (!Server.LoginExists(login)) throw new SqlError(15151, "Cannot alter the login '" + login + "', because it does not exist or you do not have permission.");
            if (checkOld && !Server.CheckLogin(login, old ?? "", out dummy))
                throw new SqlError(15151, "Cannot alter the login '" + login + "', because the old password is not correct.");
            Server.SetPassword(login, nw ?? "");
        }

        /// <summary>ALTER TABLE t ADD col type, ...: one ADD COLUMN each; other changes are kept as they are in SQLite.</summary>
        void AlterTable(List<Tok> t)
        {
            int add = t.FindIndex(x => x.IsWord("add"));
            // Adding a constraint, primary key, foreign key or default returns without error and
            // changes nothing, unlike SQL Server. So does any ALTER TABLE without ADD, such as
            // DROP COLUMN or ALTER COLUMN.
            if (add < 0 || (add + 1 < t.Count && (t[add + 1].IsWord("constraint") || t[add + 1].IsWord("primary") || t[add + 1].IsWord("foreign") || t[add + 1].IsWord("default")))) return;
            var head = t.GetRange(0, add);
            int from = add + 1;
            foreach (int c in Translator.SplitCommas(t, add + 1, t.Count).Concat(new[] { t.Count }))
            {
                var col = t.GetRange(from, c - from); from = c + 1;
                var fake = new List<Tok> { new Tok(K.Word, "CREATE"), new Tok(K.Word, "TABLE"), new Tok(K.Word, "x"), new Tok(K.LParen, "(") };
                fake.AddRange(col); fake.Add(new Tok(K.RParen, ")"));
                var def = Translator.CreateTable(Translator.Expressions(fake, this));
                var q = new List<Tok>(Translator.Expressions(head, this)) { new Tok(K.Word, "ADD"), new Tok(K.Word, "COLUMN") };
                q.AddRange(def.GetRange(4, def.Count - 5));
                Run(q, "alter");
            }
            textColumns = null;
        }
    }

    /// <summary>A typed parameter of an RPC request.</summary>
    internal class RpcParam
    {
        public string Name; public byte Status, Type; public int MaxLen; public byte Prec, Scale; public object Value;

        public static RpcParam Read(TdsReader r)
        {
            var p = new RpcParam { Name = r.BVarchar(), Status = r.U8(), Type = r.U8() };
            byte[] collation = null;
            switch (p.Type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: p.MaxLen = r.U8(); break;
                case 0x6A: case 0x6C: p.MaxLen = r.U8(); p.Prec = r.U8(); p.Scale = r.U8(); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: p.Scale = r.U8(); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: p.MaxLen = r.U16(); collation = r.Bytes(5); break;
                case 0xA5: case 0xAD: p.MaxLen = r.U16(); break;
                case 0x23: case 0x63: p.MaxLen = r.I32(); collation = r.Bytes(5); break;
                case 0x22: p.MaxLen = r.I32(); break;
                // The XML schema collection names are read and dropped, so typed xml is not
                // checked against a schema as SQL Server would check it.
                case 0xF1: if (r.U8() != 0) { r.BVarchar(); r.BVarchar(); r.UsVarchar(); } p.MaxLen = 0xFFFF; break;
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3B: case 0x3E: case 0x3D: case 0x3A: case 0x3C: case 0x7A: case 0x1F: break;
                // Parameter types not listed above, such as sql_variant or table-valued
                // parameters, are refused with an error, where SQL Server accepts them.
                default: throw new SqlError(8016, "The stand-in does not read parameter type 0x" + p.Type.ToString("X2") + ".");
            }
            p.Value = ReadValue(r, p, collation);
            return p;
        }

        static object ReadValue(TdsReader r, RpcParam p, byte[] collation)
        {
            switch (p.Type)
            {
                case 0x30: return (long)r.U8();
                case 0x32: return r.U8() != 0;
                case 0x34: return (long)(short)r.U16();
                case 0x38: return (long)r.I32();
                case 0x7F: return r.I64();
                case 0x3B: { var v = BitConverter.ToSingle(r.B, r.Pos); r.Pos += 4; return (double)v; }
                case 0x3E: { var v = BitConverter.ToDouble(r.B, r.Pos); r.Pos += 8; return v; }
                case 0x1F: return DBNull.Value;
            }
            if (p.Type == 0x3D || p.Type == 0x3A || p.Type == 0x3C || p.Type == 0x7A)
                return Fixed(r, p.Type == 0x3D ? 0x6F : p.Type == 0x3A ? 0x6F : 0x6E, p.Type == 0x3D || p.Type == 0x3C ? 8 : 4, p);
            if (p.Type == 0xA7 || p.Type == 0xAF || p.Type == 0xE7 || p.Type == 0xEF || p.Type == 0xA5 || p.Type == 0xAD || p.Type == 0xF1)
            {
                byte[] b;
                if (p.MaxLen == 0xFFFF) b = r.Plp();
                else { int len = r.U16(); b = len == 0xFFFF ? null : r.Bytes(len); }
                if (b == null) return DBNull.Value;
                return Decode(p.Type, b, collation);
            }
            if (p.Type == 0x23 || p.Type == 0x63 || p.Type == 0x22)
            {
                int len = r.I32(); if (len < 0) return DBNull.Value;
                return Decode(p.Type, r.Bytes(len), collation);
            }
            int n = r.U8();
            if (n == 0) return DBNull.Value;
            return Fixed(r, p.Type, n, p);
        }

        static object Decode(byte type, byte[] b, byte[] collation)
        {
            if (type == 0xA5 || type == 0xAD || type == 0x22) return b;
            if (type == 0xE7 || type == 0xEF || type == 0x63 || type == 0xF1) return Encoding.Unicode.GetString(b);
            int lcid = collation[0] | (collation[1] << 8) | ((collation[2] & 0x0F) << 16);
            Encoding enc;
            try { enc = Encoding.GetEncoding(new CultureInfo(lcid).TextInfo.ANSICodePage); } catch (Exception) { enc = Encoding.GetEncoding(28591); }
            return enc.GetString(b);
        }

        static object Fixed(TdsReader r, int type, int n, RpcParam p)
        {
            switch (type)
            {
                case 0x26: return n == 1 ? r.U8() : n == 2 ? (short)r.U16() : n == 4 ? r.I32() : r.I64();
                case 0x68: return r.U8() != 0;
                case 0x6D: { object v = n == 4 ? (object)(double)BitConverter.ToSingle(r.B, r.Pos) : BitConverter.ToDouble(r.B, r.Pos); r.Pos += n; return v; }
                case 0x6E:
                    if (n == 4) return r.I32() / 10000m;
                    { long hi = (uint)r.I32(), lo = (uint)r.I32(); return ((hi << 32) | lo) / 10000m; }
                case 0x6F:
                    if (n == 4) { int days = r.U16(), mins = r.U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
                    { int days = r.I32(); uint ticks = (uint)r.I32(); return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * 10000000.0 / 300)); }
                case 0x24: return new Guid(r.Bytes(16));
                case 0x6A: case 0x6C:
                    {
                        bool pos = r.U8() == 1; var b = r.Bytes(n - 1);
                        var m = new BigInteger(b.Concat(new byte[] { 0 }).ToArray());
                        decimal d = (decimal)m / (decimal)BigInteger.Pow(10, p.Scale);
                        return pos ? d : -d;
                    }
                case 0x28: return Date(r.Bytes(3));
                case 0x29: return new DateTime(1900, 1, 1) + Time(r.Bytes(n), p.Scale);
                case 0x2A: { var tb = r.Bytes(n - 3); return Date(r.Bytes(3)) + Time(tb, p.Scale); }
                case 0x2B: { var tb = r.Bytes(n - 5); var d = Date(r.Bytes(3)) + Time(tb, p.Scale); int off = (short)r.U16(); return d.AddMinutes(off); }
            }
            r.Pos += n; return DBNull.Value;
        }

        static DateTime Date(byte[] b) => new DateTime(1, 1, 1).AddDays(b[0] | (b[1] << 8) | (b[2] << 16));

        static TimeSpan Time(byte[] b, int scale)
        {
            long v = 0; for (int i = b.Length - 1; i >= 0; i--) v = (v << 8) | b[i];
            for (int i = scale; i < 7; i++) v *= 10;
            return new TimeSpan(v);
        }

        /// <summary>The TDS type an output parameter's value is sent back with.</summary>
        public ColType OutType(object v)
        {
            switch (Type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: return new ColType { Type = Type, Len = MaxLen };
                case 0x6A: case 0x6C: return new ColType { Type = 0x6A, Len = 17, Prec = Prec, Scale = Scale };
                case 0xA5: case 0xAD: return new ColType { Type = 0xA5, Len = 8000, Plp = MaxLen == 0xFFFF };
                // Types not named above go back as nvarchar: character, date and time, money, int
                // and bit. Binary ones go back as varbinary. SQL Server returns an output
                // parameter with its declared type.
                default: return new ColType { Type = 0xE7, Len = 8000, Plp = MaxLen == 0xFFFF };
            }
        }
    }
}
