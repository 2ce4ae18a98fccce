// SQL Server stand-in: one client connection. Answers PRELOGIN and LOGIN7, runs SQL batches, RPC calls (sp_executesql and
// procedures created by the schema scripts) and transaction requests on the SQLite files, and answers with TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    internal class ReturnSignal : Exception { public int Value; public ReturnSignal(int v) { Value = v; } }

    internal partial class Session
    {
        const int MORE = 0x1, ERROR = 0x2, COUNT = 0x10, ATTN = 0x20;
        public readonly Server Server;
        public string Database, Login;
        public int Spid, TranCount;
        public long LastRowCount;
        readonly TdsChannel ch;
        Sqlite conn;
        bool nocount, inProc;
        long tranId;
        TdsWriter w;
        string sql, initialDb;
        Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> varTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        HashSet<string> textColumns;

        public Session(Server server, Stream stream, int spid) { Server = server; ch = new TdsChannel(stream); Spid = spid; }

        public void Run()
        {
            try
            {
                byte type, status; byte[] p;
                while (ch.Read(out type, out status, out p))
                {
                    w = new TdsWriter();
                    // Both reset flags roll back an open transaction here, 0x08 and also 0x10,
                    // which in TDS asks to keep the transaction, and only the transaction count,
                    // NOCOUNT and the database are reset; SQL Server keeps the transaction for
                    // 0x10.
                    if ((status & 0x18) != 0 && type != 0x06) ResetConnection();
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login7(p)) { ch.Send(0x04, w.ToArray()); return; } break;
                        case 0x01: Batch(p); break;
                        case 0x03: Rpc(p); break;
                        case 0x0E: TransactionRequest(p); break;
                        // An attention is only acknowledged: each request runs to its end before
                        // the next packet is read, so nothing is cancelled.
                        case 0x06: w.Done(TdsWriter.DONE, ATTN, 0, 0); break;
                        default: w.Error(50000, "Unsupported request type " + type, 16, Server.ServerName); w.Done(TdsWriter.DONE, ERROR, 0, 0); break;
                    }
                    ch.Send(0x04, w.ToArray());
                }
            }
            catch (IOException) { }
            finally { conn?.Dispose(); }
        }

        /// <summary>Runs the batches of a schema script into db; returns the errors.</summary>
        public List<string> RunScript(string db, IEnumerable<string> batches)
        {
            var errors = new List<string>();
            Open(db);
            try
            {
                foreach (var b in batches)
                {
                    w = new TdsWriter(); inProc = false;
                    foreach (var n in Translator.Parse(Translator.Tokenize(b)))
                    {
                        sql = b;
                        try { Exec(n); }
                        catch (ReturnSignal) { }
                        catch (Exception e) { errors.Add(e.Message); }
                    }
                }
            }
            finally { conn.Dispose(); conn = null; }
            return errors;
        }

        void ResetConnection()
        {
            if (conn != null && conn.InTransaction) try { conn.Execute("ROLLBACK", null); } catch (SqlError) { }
            TranCount = 0; nocount = false;
            w.EnvChangeBytes(18, new byte[0], new byte[0]);
            if (initialDb != null && Database != initialDb) { string old = Database; Open(initialDb); w.EnvChange(1, initialDb, old); }
        }

        void PreLogin()
        {
            // VERSION, ENCRYPTION (2: not supported, so nothing is encrypted), INSTOPT, MARS (off).
            var opts = new List<Tuple<byte, byte[]>> {
                Tuple.Create((byte)0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), Tuple.Create((byte)1, new byte[] { 2 }),
                Tuple.Create((byte)2, new byte[] { 0 }), Tuple.Create((byte)4, new byte[] { 0 }) };
            int off = opts.Count * 5 + 1;
            foreach (var o in opts) { w.U8(o.Item1); w.U16BE(off); w.U16BE(o.Item2.Length); off += o.Item2.Length; }
            w.U8(0xFF);
            foreach (var o in opts) w.Raw(o.Item2);
        }

        static string Field(byte[] p, int at, bool password)
        {
            int off = BitConverter.ToUInt16(p, at), len = BitConverter.ToUInt16(p, at + 2);
            if (len == 0) return "";
            var b = new byte[len * 2]; Buffer.BlockCopy(p, off, b, 0, b.Length);
            if (password) for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)(((x & 0x0F) << 4) | (x >> 4)); }
            return Encoding.Unicode.GetString(b);
        }

        bool Login7(byte[] p)
        {
            string user = Field(p, 40, false), pwd = Field(p, 44, true), db = Field(p, 68, false);
            bool changePwd = (p[27] & 0x01) != 0 && p.Length >= 90;
            string newPwd = changePwd ? Field(p, 86, true) : null;
            // Windows authentication (bit 0x80 of the second option-flags byte) is always refused
            // here with error 18456, where SQL Server can accept it.
            if ((p[25] & 0x80) != 0 || !Server.CheckLogin(user, pwd, out string defaultDb))
            {
                w.Error(18456, "Login failed for user '" + user + "'.", 14, Server.ServerName);
                w.Done(TdsWriter.DONE, ERROR, 0, 0);
                return false;
            }
            if (changePwd) Server.SetPassword(user, newPwd);
            Login = user;
            string target = Server.FindDb(string.IsNullOrEmpty(db) ? defaultDb : db);
            if (target == null)
            {
                w.Error(4060, "Cannot open database \"" + db + "\" requested by the login. The login failed.", 11, Server.ServerName);
                w.Done(TdsWriter.DONE, ERROR, 0, 0);
                return false;
            }
            Open(target); initialDb = target;
            w.EnvChange(1, target, "master");
            w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.Error(5701, "Changed database context to '" + target + "'.", 0, Server.ServerName, 0xAB);
            w.LoginAck("Microsoft SQL Server");
            w.EnvChange(4, BitConverter.ToInt32(p, 8).ToString(), "4096");
            w.Done(TdsWriter.DONE, 0, 0, 0);
            return true;
        }

        void Open(string db)
        {
            conn?.Dispose();
            conn = Server.Connect(db);
            Database = db; textColumns = null; udfs = null;
        }

        // ---- Requests ----

        void Batch(byte[] p)
        {
            var r = new TdsReader(p); r.SkipAllHeaders();
            string text = Encoding.Unicode.GetString(p, r.Pos, p.Length - r.Pos);
            inProc = false;
            RunBatch(text, null);
            w.Done(TdsWriter.DONE, 0, 0, 0);
        }

        /// <summary>Runs a batch, writing its results; an error ends the batch with an ERROR token. Returns the RETURN value.</summary>
        int RunBatch(string text, Dictionary<string, object> args)
        {
            string oldSql = sql; var oldVars = vars; var oldTypes = varTypes; bool oldNocount = nocount;
            sql = text;
            vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            varTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (args != null) foreach (var a in args) vars[a.Key] = a.Value;
            try
            {
                foreach (var n in Translator.Parse(Translator.Tokenize(text))) Exec(n);
                return 0;
            }
            catch (ReturnSignal rs) { return rs.Value; }
            catch (Exception e) when (!(e is ReturnSignal))
            {
                var err = e as SqlError ?? Unexpected(e, text);
                w.Error(err.Number, err.Message, err.Class, Server.ServerName);
                // Any error ends the whole batch here, whereas SQL Server goes on with the next
                // statement after many statement-level errors.
                w.Done(inProc ? TdsWriter.DONEINPROC : TdsWriter.DONE, ERROR | MORE, 0, 0);
                return -6;
            }
            finally
            {
                if (args != null) { foreach (var k in args.Keys.ToList()) args[k] = vars.ContainsKey(k) ? vars[k] : args[k]; nocount = oldNocount; }
                sql = oldSql; vars = oldVars; varTypes = oldTypes;
            }
        }

        void Rpc(byte[] p)
        {
            var r = new TdsReader(p); r.SkipAllHeaders();
            int nameLen = r.U16();
            // A procedure sent by id is run only for id 10 (sp_executesql); every other id, such
            // as those of sp_prepare or sp_cursoropen, is looked up under the name sp_unsupported.
            string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_unsupported") : r.Uni(nameLen);
            r.U16(); // option flags
            var prms = new List<RpcParam>();
            while (!r.End && r.B[r.Pos] != 0xFF && r.B[r.Pos] != 0x80) prms.Add(RpcParam.Read(r));
            inProc = true;
            int ret = 0;
            var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var a in prms.Skip(2)) args[a.Name] = a.Value;
                ret = RunBatch(prms.Count > 0 ? prms[0].Value as string : "", args);
            }
            else
            {
                var list = prms.Select(a => Tuple.Create(a.Name == "" ? null : a.Name, a.Value)).ToList();
                try { ret = CallProc(proc, list, args); }
                catch (Exception e) { var err = e as SqlError ?? Unexpected(e, proc); w.Error(err.Number, err.Message, err.Class, Server.ServerName); ret = -6; }
            }
            w.U8(0x79); w.I32(ret);
            int ordinal = 0;
            foreach (var a in prms)
            {
                if ((a.Status & 1) != 0 && a.Name != "")
                {
                    object v = args.ContainsKey(a.Name) ? args[a.Name] : a.Value;
                    var ct = a.OutType(v);
                    w.U8(0xAC); w.U16(ordinal); w.BVarchar(a.Name); w.U8(1); w.I32(0); w.U16(1);
                    ct.WriteInfo(w); ct.WriteValue(w, v);
                }
                ordinal++;
            }
            w.Done(TdsWriter.DONEPROC, 0, 0, 0);
        }

        /// <summary>A fault of the stand-in itself (a form it does not translate): logged, and sent to the client as an error.</summary>
        SqlError Unexpected(Exception e, string text)
        {
            Console.Error.WriteLine("[" + Spid + "] " + e + "\n  in: " + text);
            return new SqlError(50000, "The SQL Server stand-in could not run this statement (" + e.GetType().Name + ": " + e.Message + ").");
        }

        void TransactionRequest(byte[] p)
        {
            var r = new TdsReader(p); r.SkipAllHeaders();
            int req = r.U16();
            try
            {
                switch (req)
                {
                    case 5: Begin(); break;
                    case 7: Commit(); break;
                    case 8:
                        string name = r.Uni(r.U8() / 2); // a savepoint of SqlTransaction.Save, or empty for the whole transaction
                        // A savepoint name SQLite does not know falls back to rolling back the
                        // whole transaction, where SQL Server raises an error and leaves the
                        // transaction as it was.
                        if (name != "" && conn.InTransaction) try { conn.Execute("ROLLBACK TO \"" + name + "\"", null); break; } catch (SqlError) { }
                        Rollback(); break;
                    case 9: string sp = r.Uni(r.U8() / 2); conn.Execute("SAVEPOINT \"" + sp + "\"", null); break; // SqlClient sends the name's length in bytes
                    default: throw new SqlError(50000, "Unsupported transaction request " + req);
                }
                w.Done(TdsWriter.DONE, 0, 0, 0);
            }
            catch (SqlError e) { w.Error(e.Number, e.Message, e.Class, Server.ServerName); w.Done(TdsWriter.DONE, ERROR, 0, 0); }
        }

        byte[] TranBytes() => BitConverter.GetBytes(tranId);

        void Begin()
        {
            if (TranCount++ > 0) return;
            // BEGIN IMMEDIATE takes SQLite's write lock at once and holds it until the outermost
            // COMMIT or ROLLBACK, so other sessions cannot write the database meanwhile, unlike
            // SQL Server's row and page locks.
            conn.Execute("BEGIN IMMEDIATE", null);
            tranId = Server.NextTranId();
            w.EnvChangeBytes(8, TranBytes(), new byte[0]);
        }

        void Commit()
        {
            if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--TranCount > 0) return;
            conn.Execute("COMMIT", null);
            w.EnvChangeBytes(9, new byte[0], TranBytes());
        }

        void Rollback()
        {
            if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TranCount = 0;
            if (conn.InTransaction) conn.Execute("ROLLBACK", null);
            w.EnvChangeBytes(10, new byte[0], TranBytes());
        }

        // ---- Statements ----

        void Exec(Node n)
        {
            switch (n.Kind)
            {
                case "block": foreach (var x in n.Body) Exec(x); break;
                case "if":
                    if (Condition(n.Toks)) { if (n.Then != null) Exec(n.Then); }
                    else if (n.Else != null) Exec(n.Else);
                    break;
                case "while":
                    // A WHILE stops silently after 1,000,000 rounds even when its condition still
                    // holds; SQL Server has no such limit.
                    for (int k = 0; k < 1000000 && Condition(n.Toks); k++) if (n.Then != null) Exec(n.Then);
                    break;
                case "try":
                    // Only SqlError reaches CATCH here; any other exception, such as one from a
                    // form that is not translated, passes out of the TRY block.
                    try { foreach (var x in n.Body) Exec(x); }
                    catch (SqlError) { foreach (var x in n.Catch) Exec(x); }
                    break;
                default: Statement(n.Toks); break;
            }
        }

        bool Condition(List<Tok> cond)
        {
            var t = new List<Tok> { new Tok(K.Word, "SELECT"), new Tok(K.Word, "CASE"), new Tok(K.Word, "WHEN") };
            t.AddRange(Translator.Expressions(cond, this));
            t.AddRange(new[] { new Tok(K.Word, "THEN"), new Tok(K.Num, "1"), new Tok(K.Word, "ELSE"), new Tok(K.Num, "0"), new Tok(K.Word, "END") });
            var res = Query(Translator.Render(t));
            return res.Count > 0 && res[0].Rows.Count > 0 && Convert.ToInt64(res[0].Rows[0][0]) == 1;
        }

        object Param(string name) => vars.TryGetValue(name, out object v) ? (v ?? DBNull.Value) : null;

        List<Result> Query(string text) => conn.Execute(text, Param);

        /// <summary>Runs SQLite text and sends its results as T-SQL would.</summary>
        void Run(List<Tok> toks, string verb)
        {
            string text = Translator.Render(toks);
            if (Server.Trace) Console.Error.WriteLine("[" + Spid + "] " + text);
            List<Result> res;
            try { res = Query(text); }
            catch (SqlError e) { Console.Error.WriteLine("[" + Spid + "] " + Database + ": " + e.Message + " in: " + text); throw; }
            foreach (var r in res) Send(r, verb);
        }

        void Send(Result r, string verb)
        {
            byte done = inProc ? TdsWriter.DONEINPROC : TdsWriter.DONE;
            if (r.IsQuery)
            {
                var types = new ColType[r.Names.Length];
                w.U8(0x81); w.U16(types.Length);
                for (int i = 0; i < types.Length; i++)
                {
                    types[i] = ColType.From(r.DeclTypes[i], r.Rows, i);
                    // An expression without an alias has no name, as in SQL Server (SQLite names it by its text).
                    string name = r.Names[i].Contains("(") ? "" : r.Names[i];
                    // An aliased column whose alias holds a parenthesis also goes out nameless,
                    // and an unaliased expression without parentheses, such as a+1, keeps SQLite's
                    // text as its name.
                    w.I32(0); w.U16(0x0009); types[i].WriteInfo(w); w.BVarchar(name.Length > 128 ? name.Substring(0, 128) : name);
                }
                foreach (var row in r.Rows)
                {
                    w.U8(0xD1);
                    for (int i = 0; i < types.Length; i++) types[i].WriteValue(w, row[i]);
                }
                LastRowCount = r.Rows.Count;
                // A result set always carries its row count here, even with NOCOUNT ON, which in
                // SQL Server drops the count from the DONE token.
                w.Done(done, MORE | COUNT, 0xC1, r.Rows.Count);
                return;
            }
            int cmd = verb == "insert" ? 0xC3 : verb == "delete" ? 0xC4 : verb == "update" ? 0xC5 : 0;
            if (cmd != 0) LastRowCount = r.Changes;
            w.Done(done, MORE | (cmd != 0 && !nocount ? COUNT : 0), cmd, cmd != 0 ? r.Changes : 0);
        }

        void Statement(List<Tok> t)
        {
            if (t.Count == 0) return;
            string verb = t[0].Text.ToLowerInvariant();
            Tok second = t.Count > 1 ? t[1] : null;
            switch (verb)
            {
                case "use":
                    {
                        string db = Server.FindDb(second?.Text ?? "");
                        if (db == null) throw new SqlError(911, "Database '" + second?.Text + "' does not exist. Make sure that the name is entered correctly.");
                        if (TranCount > 0) throw new SqlError(3902, "USE is not allowed inside a transaction in the stand-in.");
                        string old = Database; Open(db);
                        w.EnvChange(1, db, old);
                        w.Error(5701, "Changed database context to '" + db + "'.", 0, Server.ServerName, 0xAB);
                        return;
                    }
                case "set":
                    // Only @variable assignment and NOCOUNT are handled; every other SET option,
                    // such as XACT_ABORT, ANSI_NULLS or TRANSACTION ISOLATION LEVEL, is accepted
                    // and has no effect.
                    if (second != null && second.Kind == K.Var)
                    {
                        int eq = t.FindIndex(x => x.Kind == K.Op && x.Text.EndsWith("="));
                        var expr = t.GetRange(eq + 1, t.Count - eq - 1);
                        if (t[eq].Text.Length == 2) { expr.Insert(0, new Tok(K.Op, t[eq].Text.Substring(0, 1))); expr.Insert(0, second); }
                        vars[second.Text] = Scalar(expr);
                    }
                    else if (second != null && second.IsWord("nocount")) nocount = t.Count > 2 && t[2].IsWord("on");
                    return;
                case "declare": Declare(t); return;
                case "begin": Begin(); return;
                case "commit": Commit(); return;
                case "rollback":
                    // ROLLBACK TRAN name: back to that savepoint when there is one, else the whole transaction.
                    if (t.Count > 2 && (second.IsWord("tran") || second.IsWord("transaction")) && t[2].IsName && conn.InTransaction)
                        try { conn.Execute("ROLLBACK TO \"" + t[2].Text + "\"", null); return; } catch (SqlError) { }
                    Rollback(); return;
                case "save": if (t.Count > 2) conn.Execute("SAVEPOINT \"" + t[2].Text + "\"", null); return;
                case "print":
                    w.Error(0, Convert.ToString(Scalar(t.GetRange(1, t.Count - 1)), CultureInfo.InvariantCulture), 0, Server.ServerName, 0xAB); return;
                case "raiserror":
                case "throw": Raise(t); return;
                case "return":
                    throw new ReturnSignal(t.Count > 1 ? Convert.ToInt32(Scalar(t.GetRange(1, t.Count - 1))) : 0);
                case "exec":
                case "execute": Execute(t); return;
                // These statements succeed without doing anything: a WAITFOR does not wait and a
                // GRANT changes no permission.
                case "backup": case "dbcc": case "checkpoint": case "waitfor": case "grant": case "go": case "deny": case "revoke":
                    return;
                case "truncate":
                    Run(Translator.Expressions(new[] { new Tok(K.Word, "DELETE"), new Tok(K.Word, "FROM") }.Concat(t.Skip(2)).ToList(), this), "delete");
                    return;
                case "alter":
                    if (second != null && second.IsWord("login")) { AlterLogin(t); return; }
                    if (second != null && second.IsWord("table")) { AlterTable(t); return; }
                    if (second != null && (second.IsWord("proc") || second.IsWord("procedure") || second.IsWord("function"))) { CreateProc(t); return; }
                    // Any other ALTER, such as ALTER DATABASE or ALTER VIEW, is accepted and does
                    // nothing.
                    return;
                case "create": Create(t); return;
                case "drop":
                    if (second != null && (second.IsWord("proc") || second.IsWord("procedure") || second.IsWord("function")))
                    {
                        EnsureProcTable(); udfs = null;
                        foreach (var name in t.Skip(2).Where(x => x.IsName && !x.Is("dbo") && !x.IsWord("if") && !x.IsWord("exists")))
                            conn.Execute("DELETE FROM main.__procs WHERE name = @n", n => name.Text);
                        return;
                    }
                    Run(Translator.Expressions(t, this), "drop"); textColumns = null; return;
                case "select": Select(t); return;
                case "insert":
                    t = new List<Tok>(t);
                    if (!second.IsWord("into")) t.Insert(1, new Tok(K.Word, "INTO"));
                    Run(Translator.Expressions(t, this), "insert"); return;
                case "delete": Delete(t); return;
                case "update": Update(t); return;
                default: Run(Translator.Expressions(t, this), verb); return;
            }
        }

        object Scalar(List<Tok> expr)
        {
            var t = new List<Tok> { new Tok(K.Word, "SELECT") };
            t.AddRange(Translator.Expressions(expr, this));
            var res = Query(Translator.Render(t));
            return res.Count > 0 && res[0].Rows.Count > 0 ? res[0].Rows[0][0] : DBNull.Value;
        }

        void Declare(List<Tok> t)
        {
            var commas = Translator.SplitCommas(t, 1, t.Count); int from = 1;
            foreach (int c in commas.Concat(new[] { t.Count }))
            {
                var item = t.GetRange(from, c - from); from = c + 1;
                if (item.Count == 0 || item[0].Kind != K.Var) continue;
                int eq = item.FindIndex(x => x.Kind == K.Op && x.Text == "=");
                int ti = item.Count > 1 && item[1].IsWord("as") ? 2 : 1;
                varTypes[item[0].Text] = ti < item.Count ? item[ti].Text.ToLowerInvariant() : "";
                vars[item[0].Text] = eq > 0 ? Scalar(item.GetRange(eq + 1, item.Count - eq - 1)) : DBNull.Value;
            }
        }

        void Raise(List<Tok> t)
        {
            int start = t.Count > 1 && t[1].Kind == K.LParen ? 2 : 1;
            int end = start == 2 ? Translator.Close(t, 1) : t.Count;
            var commas = Translator.SplitCommas(t, start, end);
            // The message is the first argument alone: RAISERROR's printf-style arguments are not
            // put into it, and a message number is sent as its digits under error 50000, whereas
            // SQL Server formats the message and looks numbers up in sys.messages.
            var first = t.GetRange(start, (commas.Count > 0 ? commas[0] : end) - start);
            string msg = Convert.ToString(Scalar(first), CultureInfo.InvariantCulture);
            byte cls = 16;
            if (t[0].IsWord("raiserror") && commas.Count > 0)
            {
                var sev = t.GetRange(commas[0] + 1, (commas.Count > 1 ? commas[1] : end) - commas[0] - 1);
                cls = (byte)Convert.ToInt32(Scalar(sev));
            }
            if (t[0].IsWord("throw") && commas.Count > 0) // THROW number, message, state
            {
                var m = t.GetRange(commas[0] + 1, (commas.Count > 1 ? commas[1] : end) - commas[0] - 1);
                throw new SqlError(Convert.ToInt32(Scalar(first)), Convert.ToString(Scalar(m), CultureInfo.InvariantCulture));
            }
            if (cls <= 10) { w.Error(50000, msg, cls, Server.ServerName, 0xAB); return; }
            throw new SqlError(50000, msg, cls);
        }

        void Select(List<Tok> t)
        {
            // SELECT ... INTO table FROM ... creates the table from the query.
            int depth = 0, into = -1, from = -1;
            for (int i = 1; i < t.Count; i++)
            {
                if (t[i].Kind == K.LParen) depth++; else if (t[i].Kind == K.RParen) depth--;
                else if (depth == 0 && t[i].IsWord("into") && into < 0 && from < 0) into = i;
                else if (depth == 0 && t[i].IsWord("from") && from < 0) from = i;
            }
            if (into > 0)
            {
                var name = t[into + 1];
                var rest = new List<Tok>(t); rest.RemoveRange(into, 2);
                var c = new List<Tok> { new Tok(K.Word, "CREATE") };
                if (name.Text.StartsWith("#")) c.Add(new Tok(K.Word, "TEMP"));
                c.Add(new Tok(K.Word, "TABLE")); c.Add(name.Text.StartsWith("#") ? new Tok(K.Raw, "\"" + name.Text + "\"") : new Tok(K.Ident, name.Text)); c.Add(new Tok(K.Word, "AS"));
                c.AddRange(rest);
                Run(Translator.Expressions(c, this), "select into"); textColumns = null;
                return;
            }
            // SELECT @a = x, @b = y FROM ... assigns variables from the last row.
            int k = 1;
            if (k < t.Count && t[k].IsWord("top")) k += t[k + 1].Kind == K.LParen ? Translator.Close(t, k + 1) - k + 1 : 2;
            if (k + 1 < t.Count && t[k].Kind == K.Var && t[k + 1].Kind == K.Op && t[k + 1].Text == "=")
            {
                var names = new List<string>(); var q = new List<Tok>(t.GetRange(0, k));
                int end = from > 0 ? from : t.Count; int itemStart = k;
                foreach (int c in Translator.SplitCommas(t, k, end).Concat(new[] { end }))
                {
                    names.Add(t[itemStart].Text);
                    if (q.Count > k) q.Add(new Tok(K.Comma, ","));
                    q.AddRange(t.GetRange(itemStart + 2, c - itemStart - 2));
                    itemStart = c + 1;
                }
                q.AddRange(t.Skip(end));
                var res = Query(Translator.Render(Translator.Expressions(q, this)));
                if (res.Count > 0 && res[0].Rows.Count > 0)
                {
                    var last = res[0].Rows[res[0].Rows.Count - 1];
                    for (int i = 0; i < names.Count; i++) vars[names[i]] = last[i];
                }
                LastRowCount = res.Count > 0 ? res[0].Rows.Count : 0;
                return;
            }
            Run(Translator.Expressions(t, this), "select");
        }

        static readonly HashSet<string> NotAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "inner", "left", "right", "full", "cross", "join", "on", "where", "outer", "group", "order", "with", "as", "union" };

        /// <summary>Finds, in a FROM clause, the table a DELETE or UPDATE target names (by table name or alias):
        /// returns the table's tokens and the name the query uses for it.</summary>
        static void FindTarget(List<Tok> from, string target, out List<Tok> table, out string alias)
        {
            for (int i = 0; i < from.Count; i++)
            {
                if (!from[i].IsName || (i + 1 < from.Count && from[i + 1].Kind == K.Dot)) continue;
                int j = i + 1; if (j < from.Count && from[j].IsWord("as")) j++;
                string al = j < from.Count && from[j].IsName && !NotAlias.Contains(from[j].Text) ? from[j].Text : null;
                int s = i; while (s >= 2 && from[s - 1].Kind == K.Dot) s -= 2;
                bool isTable = s == 0 || from[s - 1].Kind == K.Comma || from[s - 1].IsWord("join") || from[s - 1].IsWord("from");
                if (!isTable) continue;
                if (from[i].Text.Equals(target, StringComparison.OrdinalIgnoreCase) || (al != null && al.Equals(target, StringComparison.OrdinalIgnoreCase)))
                {
                    table = from.GetRange(s, i - s + 1); alias = al ?? from[i].Text; return;
                }
            }
            table = new List<Tok> { new Tok(K.Ident, target) }; alias = target;
        }

        static int TopLevel(List<Tok> t, int start, string word)
        {
            int d = 0;
            for (int i = start; i < t.Count; i++)
            {
                if (t[i].Kind == K.LParen) d++; else if (t[i].Kind == K.RParen) d--;
                else if (d == 0 && t[i].IsWord(word)) return i;
            }
            return -1;
        }

        void Delete(List<Tok> t)
        {
            t = new List<Tok>(t);
            int i = 1;
            if (t[i].IsWord("top")) t.RemoveRange(1, t[2].Kind == K.LParen ? Translator.Close(t, 2) : 2);
            if (t[1].IsWord("from")) i = 2;
            int nameEnd = i; while (nameEnd + 2 < t.Count && t[nameEnd + 1].Kind == K.Dot) nameEnd += 2;
            int from2 = TopLevel(t, nameEnd + 1, "from");
            if (from2 < 0)
            {
                if (i == 1) t.Insert(1, new Tok(K.Word, "FROM"));
                Run(Translator.Expressions(t, this), "delete"); return;
            }
            // DELETE target FROM a JOIN b ... WHERE ...: the rows of target's table picked through the join.
            int where = TopLevel(t, from2 + 1, "where");
            var fromClause = t.GetRange(from2 + 1, (where < 0 ? t.Count : where) - from2 - 1);
            FindTarget(fromClause, t[nameEnd].Text, out var table, out var alias);
            var q = new List<Tok> { new Tok(K.Word, "DELETE"), new Tok(K.Word, "FROM") };
            q.AddRange(table);
            q.Add(new Tok(K.Word, "WHERE")); q.Add(new Tok(K.Word, "rowid")); q.Add(new Tok(K.Word, "IN")); q.Add(new Tok(K.LParen, "("));
            q.Add(new Tok(K.Word, "SELECT")); q.Add(new Tok(K.Ident, alias)); q.Add(new Tok(K.Dot, ".")); q.Add(new Tok(K.Word, "rowid"));
            q.AddRange(t.Skip(from2)); q.Add(new Tok(K.RParen, ")"));
            Run(Translator.Expressions(q, this), "delete");
        }

        void Update(List<Tok> t)
        {
            t = new List<Tok>(t);
            if (t[1].IsWord("top")) t.RemoveRange(1, t[2].Kind == K.LParen ? Translator.Close(t, 2) : 2);
            int set = TopLevel(t, 1, "set");
            int from = TopLevel(t, set + 1, "from");
            int where = TopLevel(t, set + 1, "where");
            var targetToks = t.GetRange(1, set - 1);
            string target = targetToks.Last().Text;
            int setEnd = from > 0 ? from : where > 0 ? where : t.Count;
            // Assignments: column = expression; a qualified column (b.col) loses its qualifier.
            var assigns = new List<Tuple<Tok, List<Tok>>>(); int s = set + 1;
            foreach (int c in Translator.SplitCommas(t, set + 1, setEnd).Concat(new[] { setEnd }))
            {
                var item = t.GetRange(s, c - s); s = c + 1;
                int eq = item.FindIndex(x => x.Kind == K.Op && x.Text.EndsWith("="));
                var col = item[eq - 1];
                var expr = item.GetRange(eq + 1, item.Count - eq - 1);
                if (item[eq].Text.Length == 2) { expr.Insert(0, new Tok(K.Op, item[eq].Text.Substring(0, 1))); expr.InsertRange(0, item.GetRange(0, eq)); }
                if (col.Kind == K.Var) { vars[col.Text] = Scalar(expr); continue; }
                assigns.Add(Tuple.Create(col, expr));
            }
            var q = new List<Tok> { new Tok(K.Word, "UPDATE") };
            if (from < 0)
            {
                q.AddRange(targetToks); q.Add(new Tok(K.Word, "SET"));
                for (int i = 0; i < assigns.Count; i++)
                {
                    if (i > 0) q.Add(new Tok(K.Comma, ","));
                    q.Add(assigns[i].Item1); q.Add(new Tok(K.Op, "=")); q.AddRange(assigns[i].Item2);
                }
                q.AddRange(t.Skip(setEnd));
                if (assigns.Count > 0) Run(Translator.Expressions(q, this), "update");
                return;
            }
            // UPDATE alias SET ... FROM a JOIN b ... WHERE ...: each column set from the joined row with the same rowid.
            var fromClause = t.GetRange(from + 1, (where < 0 ? t.Count : where) - from - 1);
            FindTarget(fromClause, target, out var table, out var alias);
            var rest = t.Skip(from).ToList();
            q.AddRange(table); q.Add(new Tok(K.Word, "AS")); q.Add(new Tok(K.Ident, "__u")); q.Add(new Tok(K.Word, "SET"));
            var match = new List<Tok> { new Tok(K.Ident, alias), new Tok(K.Dot, "."), new Tok(K.Word, "rowid"), new Tok(K.Op, "="), new Tok(K.Ident, "__u"), new Tok(K.Dot, "."), new Tok(K.Word, "rowid") };
            for (int i = 0; i < assigns.Count; i++)
            {
                if (i > 0) q.Add(new Tok(K.Comma, ","));
                q.Add(assigns[i].Item1); q.Add(new Tok(K.Op, "=")); q.Add(new Tok(K.LParen, "("));
                q.Add(new Tok(K.Word, "SELECT")); q.AddRange(assigns[i].Item2);
                q.AddRange(WithCondition(rest, match)); q.Add(new Tok(K.RParen, ")"));
            }
            q.Add(new Tok(K.Word, "WHERE")); q.Add(new Tok(K.Ident, "__u")); q.Add(new Tok(K.Dot, ".")); q.Add(new Tok(K.Word, "rowid"));
            q.Add(new Tok(K.Word, "IN")); q.Add(new Tok(K.LParen, "(")); q.Add(new Tok(K.Word, "SELECT")); q.Add(new Tok(K.Ident, alias));
            q.Add(new Tok(K.Dot, ".")); q.Add(new Tok(K.Word, "rowid")); q.AddRange(rest); q.Add(new Tok(K.RParen, ")"));
            Run(Translator.Expressions(q, this), "update");
        }

        /// <summary>FROM ... [WHERE w] with cond added: FROM ... WHERE (w) AND cond.</summary>
        static List<Tok> WithCondition(List<Tok> fromWhere, List<Tok> cond)
        {
            int where = TopLevel(fromWhere, 0, "where");
            var r = new List<Tok>(where < 0 ? fromWhere : fromWhere.GetRange(0, where));
            r.Add(new Tok(K.Word, "WHERE"));
            if (where >= 0)
            {
                r.Add(new Tok(K.LParen, "(")); r.AddRange(fromWhere.Skip(where + 1)); r.Add(new Tok(K.RParen, ")")); r.Add(new Tok(K.Word, "AND"));
            }
            r.AddRange(cond);
            return r;
        }

        void Create(List<Tok> t)
        {
            int i = 1;
            if (t[i].IsWord("or") && t[i + 1].IsWord("alter")) i += 2;
            string what = t[i].Text.ToLowerInvariant();
            if (what == "unique" || what == "clustered" || what == "nonclustered")
            {
                var x = t.Where(k => !k.IsWord("clustered") && !k.IsWord("nonclustered")).ToList();
                int on = x.FindIndex(k => k.IsWord("on"));
                int open = x.FindIndex(on, k => k.Kind == K.LParen);
                // Anything after the column list, such as INCLUDE, a filtered-index WHERE or WITH
                // options, is dropped.
                x = x.GetRange(0, Translator.Close(x, open) + 1);
                Run(Translator.Expressions(x, this), "create"); return;
            }
            switch (what)
            {
                case "table":
                    {
                        var x = Translator.CreateTable(Translator.Expressions(t, this));
                        if (t[i + 1].Text.StartsWith("#")) x.Insert(1, new Tok(K.Word, "TEMP"));
                        Run(x, "create"); textColumns = null; return;
                    }
                case "index":
                    {
                        var x = new List<Tok>(t);
                        int open = x.FindIndex(k => k.Kind == K.LParen);
                        // Here too INCLUDE, WHERE and WITH parts after the column list are
                        // dropped.
                        x = x.GetRange(0, Translator.Close(x, open) + 1);
                        Run(Translator.Expressions(x, this), "create"); return;
                    }
                case "proc": case "procedure": case "function": CreateProc(t); return;
                case "view":
                    {
                        var x = new List<Tok>(t);
                        if (i > 1) x.RemoveRange(1, i - 1);
                        int asAt = x.FindIndex(k => k.IsWord("as"));
                        var head = x.GetRange(0, asAt + 1); var body = x.Skip(asAt + 1).ToList();
                        Run(Translator.Expressions(head, this).Concat(Translator.Expressions(body, this)).ToList(), "create"); return;
                    }
                // These are accepted and do nothing, so a trigger created by a script never fires.
                case "database": case "login": case "user": case "schema": case "trigger": case "statistics": return;
            }
            Run(Translator.Expressions(t, this), "create");
        }

        public bool IsTextVar(string name)
        {
            if (varTypes.TryGetValue(name, out string type)) return type.Contains("char") || type.Contains("text");
            return vars.TryGetValue(name, out object v) && v is string;
        }

        public bool IsTextColumn(string name)
        {
            if (textColumns == null)
            {
                textColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var res = conn.Execute("SELECT p.name FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND " +
                    "(p.type LIKE '%char%' OR p.type LIKE '%text%' OR p.type LIKE 'sysname%' OR p.type LIKE 'uniqueidentifier%')", null);
                foreach (var row in res[0].Rows) textColumns.Add(row[0].ToString());
            }
            return textColumns.Contains(name);
        }

        public int DbId(string db) => Server.DbId(db);

        public string Dbts()
        {
            long v = Server.Version(Database);
            var b = BitConverter.GetBytes(v); Array.Reverse(b);
            return BitConverter.ToString(b).Replace("-", "");
        }
    }
}
