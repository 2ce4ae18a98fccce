// SQL Server stand-in: splits T-SQL batches into statements and translates the T-SQL that the programs send
// and SQLite lacks. It is not a general T-SQL grammar: only the forms found in the programs' SQL are handled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal enum K { Word, Ident, Str, Num, Var, Op, LParen, RParen, Comma, Semi, Dot, Raw }

    internal class Tok
    {
        public K Kind; public string Text; public int Pos;
        public Tok(K k, string t, int pos = -1) { Kind = k; Text = t; Pos = pos; }
        public bool Is(string w) => (Kind == K.Word || Kind == K.Ident) && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
        public bool IsWord(string w) => Kind == K.Word && string.Equals(Text, w, StringComparison.OrdinalIgnoreCase);
        public bool IsName => Kind == K.Word || Kind == K.Ident;
        public override string ToString() => Text;
    }

    /// <summary>A parsed statement: a simple one, an IF, a WHILE, a BEGIN...END block or a TRY...CATCH.</summary>
    internal class Node
    {
        public string Kind = "stmt"; public List<Tok> Toks; public List<Node> Body; public Node Then, Else; public List<Node> Catch;
    }

    internal static class Translator
    {
        static readonly HashSet<string> StatementWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "insert", "update", "delete", "if", "else", "begin", "end", "declare", "set", "use", "exec", "execute",
            "create", "drop", "alter", "truncate", "print", "return", "commit", "rollback", "while", "backup", "dbco", "dbcc",
            "raiserror", "save", "grant", "go", "waitfor", "checkpoint", "throw", "with"
        };

        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>(); int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
                int start = i;
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    var sb = new StringBuilder(); i++;
                    while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                    r.Add(new Tok(K.Str, sb.ToString(), start)); continue;
                }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"'; var sb = new StringBuilder(); i++;
                    while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                    r.Add(new Tok(K.Ident, sb.ToString(), start)); continue;
                }
                if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    string w = s.Substring(start, i - start);
                    r.Add(new Tok(c == '@' ? K.Var : K.Word, w, start)); continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                    {
                        i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                        string hex = s.Substring(start + 2, i - start - 2); if (hex.Length % 2 == 1) hex = "0" + hex;
                        r.Add(new Tok(K.Raw, "X'" + hex + "'", start)); continue;
                    }
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    r.Add(new Tok(K.Num, s.Substring(start, i - start), start)); continue;
                }
                i++;
                switch (c)
                {
                    case '(': r.Add(new Tok(K.LParen, "(", start)); break;
                    case ')': r.Add(new Tok(K.RParen, ")", start)); break;
                    case ',': r.Add(new Tok(K.Comma, ",", start)); break;
                    case ';': r.Add(new Tok(K.Semi, ";", start)); break;
                    case '.': r.Add(new Tok(K.Dot, ".", start)); break;
                    default:
                        string op = c.ToString();
                        if (i < n && "=<>|".IndexOf(s[i]) >= 0 && "<>!|+-*/%&^=".IndexOf(c) >= 0) { op += s[i]; i++; }
                        r.Add(new Tok(K.Op, op, start)); break;
                }
            }
            return r;
        }

        public static string Render(IEnumerable<Tok> toks)
        {
            var sb = new StringBuilder();
            foreach (var t in toks)
            {
                if (sb.Length > 0) sb.Append(' ');
                switch (t.Kind)
                {
                    case K.Str: sb.Append('\'').Append(t.Text.Replace("'", "''")).Append('\''); break;
                    case K.Ident: sb.Append('"').Append(t.Text.Replace("\"", "\"\"")).Append('"'); break;
                    case K.Word when t.Text.StartsWith("#"): sb.Append("temp.\"").Append(t.Text).Append('"'); break;
                    default: sb.Append(t.Text); break;
                }
            }
            return sb.ToString();
        }

        // ---- Splitting a batch into statements ----

        public static List<Node> Parse(List<Tok> t)
        {
            int i = 0; var list = new List<Node>();
            while (i < t.Count) { var n = ParseStatement(t, ref i); if (n != null) list.Add(n); }
            return list;
        }

        static Node ParseStatement(List<Tok> t, ref int i)
        {
            while (i < t.Count && t[i].Kind == K.Semi) i++;
            if (i >= t.Count) return null;
            Tok f = t[i];
            if (f.IsWord("begin") && !(i + 1 < t.Count && (t[i + 1].IsWord("tran") || t[i + 1].IsWord("transaction") || t[i + 1].IsWord("distributed"))))
            {
                bool isTry = i + 1 < t.Count && t[i + 1].IsWord("try");
                i += isTry ? 2 : 1;
                var body = ParseUntilEnd(t, ref i);
                if (isTry)
                {
                    if (i < t.Count && t[i].IsWord("try")) i++;
                    var node = new Node { Kind = "try", Body = body, Catch = new List<Node>() };
                    if (i + 1 < t.Count && t[i].IsWord("begin") && t[i + 1].IsWord("catch"))
                    {
                        i += 2; node.Catch = ParseUntilEnd(t, ref i);
                        if (i < t.Count && t[i].IsWord("catch")) i++;
                    }
                    return node;
                }
                return new Node { Kind = "block", Body = body };
            }
            if (f.IsWord("if") || f.IsWord("while"))
            {
                i++;
                var cond = ReadSimple(t, ref i, "if");
                var node = new Node { Kind = f.Text.ToLowerInvariant(), Toks = cond, Then = ParseStatement(t, ref i) };
                while (i < t.Count && t[i].Kind == K.Semi) i++;
                if (node.Kind == "if" && i < t.Count && t[i].IsWord("else")) { i++; node.Else = ParseStatement(t, ref i); }
                return node;
            }
            if (f.IsWord("create") || f.IsWord("alter"))
            {
                int j = i + 1;
                if (j < t.Count && t[j].IsWord("or") && j + 1 < t.Count && t[j + 1].IsWord("alter")) j += 2;
                if (j < t.Count && (t[j].IsWord("proc") || t[j].IsWord("procedure") || t[j].IsWord("function") || t[j].IsWord("trigger") || t[j].IsWord("view")))
                {
                    var all = t.GetRange(i, t.Count - i); i = t.Count;
                    return new Node { Toks = all };
                }
            }
            return new Node { Toks = ReadSimple(t, ref i, null) };
        }

        static List<Node> ParseUntilEnd(List<Tok> t, ref int i)
        {
            var list = new List<Node>();
            while (i < t.Count)
            {
                while (i < t.Count && t[i].Kind == K.Semi) i++;
                if (i >= t.Count) break;
                if (t[i].IsWord("end")) { i++; break; }
                var n = ParseStatement(t, ref i); if (n != null) list.Add(n);
            }
            return list;
        }

        /// <summary>Reads one statement (or an IF condition) up to ';' or the first word that starts another statement.</summary>
        static List<Tok> ReadSimple(List<Tok> t, ref int i, string mode)
        {
            int start = i, depth = 0, caseDepth = 0; bool seenSet = false, seenQuery = false;
            string kind = mode ?? t[i].Text.ToLowerInvariant();
            if (mode == null) i++;
            for (; i < t.Count; i++)
            {
                Tok x = t[i];
                if (x.Kind == K.LParen) { depth++; continue; }
                if (x.Kind == K.RParen) { depth--; continue; }
                if (depth > 0) continue;
                if (x.Kind == K.Semi) { var r = t.GetRange(start, i - start); i++; return r; }
                if (x.Kind != K.Word) continue;
                if (x.IsWord("case")) { caseDepth++; continue; }
                if (x.IsWord("end") && caseDepth > 0) { caseDepth--; continue; }
                if (x.IsWord("values") || x.IsWord("default")) { seenQuery = true; continue; }
                if (!StatementWords.Contains(x.Text)) continue;
                if (i == start) continue;
                Tok prev = t[i - 1];
                string w = x.Text.ToLowerInvariant();
                if (kind == "grant") continue;
                if ((kind == "create" || kind == "alter") && (prev.IsWord("on") || prev.IsWord("for"))) continue; // ON DELETE CASCADE
                if (w == "with" && kind != "if") continue;
                if (w == "select" && (prev.IsWord("union") || prev.IsWord("all") || prev.IsWord("except") || prev.IsWord("intersect") || prev.IsWord("as")
                    || (kind == "insert" && !seenQuery))) { seenQuery = true; continue; }
                if (w == "select" && kind == "with" && !seenQuery) { seenQuery = true; continue; }
                if ((w == "insert" || w == "update" || w == "delete") && kind == "with" && !seenQuery) { seenQuery = true; continue; }
                if (w == "set" && kind == "update" && !seenSet) { seenSet = true; continue; }
                if (w == "drop" && kind == "alter") continue;
                if (kind == "insert" && w == "exec") continue;
                break;
            }
            return t.GetRange(start, i - start);
        }

        public static List<int> SplitCommas(List<Tok> t, int from, int to)
        {
            var r = new List<int>(); int d = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].Kind == K.LParen) d++; else if (t[i].Kind == K.RParen) d--;
                else if (d == 0 && t[i].Kind == K.Comma) r.Add(i);
            }
            return r;
        }

        public static int Close(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Kind == K.LParen) d++;
                else if (t[i].Kind == K.RParen && --d == 0) return i;
            }
            return t.Count - 1;
        }

        static int Open(List<Tok> t, int close)
        {
            int d = 0;
            for (int i = close; i >= 0; i--)
            {
                if (t[i].Kind == K.RParen) d++;
                else if (t[i].Kind == K.LParen && --d == 0) return i;
            }
            return 0;
        }

        // ---- Expression-level translation ----

        static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "nolock", "rowlock", "updlock", "readpast", "holdlock", "tablock", "tablockx", "xlock", "paglock", "nowait", "readuncommitted", "readcommitted", "repeatableread", "serializable", "index", "forceseek" };

        static readonly HashSet<string> StringFuncs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "ltrim", "rtrim", "substring", "substr", "left", "right", "upper", "lower", "replace", "str", "space", "replicate", "newid", "db_name", "host_name", "char", "nchar", "reverse", "trim" };

        /// <summary>Translates one statement's tokens in place of T-SQL forms SQLite lacks.</summary>
        public static List<Tok> Expressions(List<Tok> t, Session s)
        {
            t = new List<Tok>(t);
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i];
                Tok next = i + 1 < t.Count ? t[i + 1] : null;
                // Table hints: WITH (NOLOCK), (NOLOCK).
                if (x.IsWord("with") && next != null && next.Kind == K.LParen && i + 2 < t.Count && Hints.Contains(t[i + 2].Text))
                { t.RemoveRange(i, Close(t, i + 1) - i + 1); i--; continue; }
                if (x.Kind == K.LParen && next != null && Hints.Contains(next.Text) && next.Kind == K.Word && i > 0 && t[i - 1].IsName && i + 2 < t.Count && t[i + 2].Kind == K.RParen)
                { t.RemoveRange(i, 3); i--; continue; }
                // Catalog views: sys.objects, INFORMATION_SCHEMA.TABLES, master..sysdatabases.
                if (x.IsName && next != null && next.Kind == K.Dot && i + 2 < t.Count && t[i + 2].IsName && (i == 0 || t[i - 1].Kind != K.Dot))
                {
                    string view = x.Is("sys") ? (t[i + 2].Is("objects") || t[i + 2].Is("procedures") || t[i + 2].Is("views") ? "sysobjects" : t[i + 2].Is("tables") ? "systables"
                            : t[i + 2].Is("columns") ? "syscolumns" : t[i + 2].Is("databases") ? "sysdatabases" : null)
                        : x.Is("information_schema") ? "information_schema_" + t[i + 2].Text.ToLowerInvariant() : null;
                    if (view != null) { t.RemoveRange(i, 3); t.Insert(i, new Tok(K.Word, view)); continue; }
                }
                if (x.IsName && next != null && next.Kind == K.Dot && i + 3 < t.Count && t[i + 2].Kind == K.Dot && t[i + 3].Is("sysdatabases"))
                { t.RemoveRange(i, 3); continue; }
                // Names: db..x, db.dbo.x, dbo.x.
                if (x.IsName && next != null && next.Kind == K.Dot && (i == 0 || t[i - 1].Kind != K.Dot))
                {
                    if (i + 3 < t.Count && t[i + 2].Kind == K.Dot && t[i + 3].IsName) { t.RemoveAt(i + 1); t[i] = Db(x, s); if (t[i] == null) { t.RemoveRange(i, 2); } i--; continue; }
                    if (i + 4 < t.Count && t[i + 2].Is("dbo") && t[i + 3].Kind == K.Dot && t[i + 4].IsName) { t.RemoveRange(i + 1, 2); t[i] = Db(x, s); if (t[i] == null) t.RemoveRange(i, 2); i--; continue; }
                    if (x.Is("dbo") && i + 2 < t.Count && t[i + 2].IsName) { t.RemoveRange(i, 2); i--; continue; }
                }
                if (x.Kind == K.Var && x.Text.StartsWith("@@"))
                {
                    t[i] = SysVar(x.Text.Substring(2).ToLowerInvariant(), s) ?? x; continue;
                }
                if (x.Kind == K.Word && next != null && next.Kind == K.LParen)
                {
                    string f = x.Text.ToLowerInvariant(); int close = Close(t, i + 1);
                    switch (f)
                    {
                        case "isnull": t[i] = new Tok(K.Word, "ifnull"); break;
                        case "substring": t[i] = new Tok(K.Word, "substr"); break;
                        case "datalength": t[i] = new Tok(K.Word, "length"); break;
                        case "scope_identity": case "ident_current":
                            t.RemoveRange(i, close - i + 1); t.Insert(i, new Tok(K.Raw, "last_insert_rowid()")); break;
                        case "db_id":
                            {
                                string name = i + 2 < close && t[i + 2].Kind == K.Str ? s.Server.FindDb(t[i + 2].Text) : i + 2 == close ? s.Database : null;
                                t.RemoveRange(i, close - i + 1); t.Insert(i, name == null ? new Tok(K.Word, "NULL") : new Tok(K.Num, s.DbId(name).ToString())); break;
                            }
                        case "db_name": t.RemoveRange(i, close - i + 1); t.Insert(i, new Tok(K.Str, s.Database)); break;
                        case "user_name": case "suser_sname": case "suser_name":
                            t.RemoveRange(i, close - i + 1); t.Insert(i, new Tok(K.Str, s.Login)); break;
                        case "host_name": case "app_name": t.RemoveRange(i, close - i + 1); t.Insert(i, new Tok(K.Str, "localhost")); break;
                        case "objectproperty": t.RemoveRange(i, close - i + 1); t.Insert(i, new Tok(K.Num, "1")); break;
                        case "object_id":
                            {
                                string name = i + 2 < close && t[i + 2].Kind == K.Str ? t[i + 2].Text : null;
                                t.RemoveRange(i, close - i + 1);
                                t.Insert(i, new Tok(K.Raw, ObjectId(name, s)));
                                break;
                            }
                        case "datediff": case "dateadd": case "datepart": case "datename":
                            if (t[i + 2].Kind == K.Word) t[i + 2] = new Tok(K.Str, t[i + 2].Text);
                            if (f == "datename") t[i] = new Tok(K.Word, "datepart");
                            break;
                        case "convert":
                            {
                                var commas = SplitCommas(t, i + 2, close);
                                if (commas.Count == 0) break;
                                var type = t.GetRange(i + 2, commas[0] - i - 2);
                                int exprEnd = commas.Count > 1 ? commas[1] : close;
                                var expr = t.GetRange(commas[0] + 1, exprEnd - commas[0] - 1);
                                var repl = new List<Tok>();
                                if (commas.Count > 1 && !IsDateType(type))
                                {
                                    // CONVERT(varchar(10), date, 120): the styled text, cut to the type's length.
                                    bool cut = type.Count == 4 && type[1].Kind == K.LParen && type[2].Kind == K.Num;
                                    if (cut) { repl.Add(new Tok(K.Word, "substr")); repl.Add(new Tok(K.LParen, "(")); }
                                    repl.Add(new Tok(K.Word, "convert_style")); repl.Add(new Tok(K.LParen, "(")); repl.AddRange(expr);
                                    repl.Add(new Tok(K.Comma, ",")); repl.AddRange(t.GetRange(commas[1] + 1, close - commas[1] - 1)); repl.Add(new Tok(K.RParen, ")"));
                                    if (cut) repl.AddRange(new[] { new Tok(K.Comma, ","), new Tok(K.Num, "1"), new Tok(K.Comma, ","), type[2], new Tok(K.RParen, ")") });
                                }
                                else repl = Cast(expr, type);
                                t.RemoveRange(i, close - i + 1); t.InsertRange(i, repl); i--; break;
                            }
                        case "cast":
                            {
                                int asAt = -1, d = 0;
                                for (int j = i + 2; j < close; j++)
                                {
                                    if (t[j].Kind == K.LParen) d++; else if (t[j].Kind == K.RParen) d--;
                                    else if (d == 0 && t[j].IsWord("as")) asAt = j;
                                }
                                if (asAt < 0) break;
                                var repl = Cast(t.GetRange(i + 2, asAt - i - 2), t.GetRange(asAt + 1, close - asAt - 1));
                                if (repl[0].IsWord("cast") && repl.Count == close - i + 1) break;
                                t.RemoveRange(i, close - i + 1); t.InsertRange(i, repl); i--; break;
                            }
                        default:
                            {
                                // A scalar function of a schema script whose body is one RETURN: its expression, inlined.
                                var udf = s?.Udf(x.Text);
                                if (udf == null) break;
                                var commas = SplitCommas(t, i + 2, close); var args = new List<List<Tok>>(); int from = i + 2;
                                foreach (int c in commas.Concat(new[] { close })) { if (c > from) args.Add(t.GetRange(from, c - from)); from = c + 1; }
                                var repl = new List<Tok> { new Tok(K.LParen, "("), new Tok(K.Word, "SELECT") };
                                foreach (var b in udf.Item2)
                                {
                                    int k = b.Kind == K.Var ? udf.Item1.FindIndex(n => n.Equals(b.Text, StringComparison.OrdinalIgnoreCase)) : -1;
                                    if (k >= 0 && k < args.Count) { repl.Add(new Tok(K.LParen, "(")); repl.AddRange(args[k]); repl.Add(new Tok(K.RParen, ")")); }
                                    else repl.Add(b);
                                }
                                repl.Add(new Tok(K.RParen, ")"));
                                t.RemoveRange(i, close - i + 1); t.InsertRange(i, repl); i--; break;
                            }
                    }
                    continue;
                }
                // TOP n / TOP (n): becomes LIMIT n at the end of that SELECT.
                if (x.IsWord("top") && i > 0 && (t[i - 1].IsWord("select") || t[i - 1].IsWord("distinct")) && next != null)
                {
                    List<Tok> n; int len;
                    if (next.Kind == K.LParen) { int c = Close(t, i + 1); n = t.GetRange(i + 2, c - i - 2); len = c - i + 1; }
                    else { n = new List<Tok> { next }; len = 2; }
                    // Any percentage is dropped here, so TOP 10 PERCENT also returns all rows,
                    // whereas SQL Server returns only that share of them.
                    bool percent = i + len < t.Count && t[i + len].IsWord("percent");
                    if (percent) len++;
                    t.RemoveRange(i, len);
                    if (percent) { i--; continue; } // TOP 100 PERCENT (in views and subqueries with ORDER BY): all rows
                    int end = ScopeEnd(t, i);
                    t.Insert(end, new Tok(K.Raw, "LIMIT " + Render(n)));
                    i--; continue;
                }
            }
            // String concatenation: + between strings becomes ||.
            for (int i = 1; i + 1 < t.Count; i++)
                if (t[i].Kind == K.Op && t[i].Text == "+" && (IsStringLeft(t, i - 1, s) || IsStringRight(t, i + 1, s)))
                    t[i] = new Tok(K.Op, "||");
            return t;
        }

        static bool IsDateType(List<Tok> type) => type.Count > 0 && (type[0].Is("datetime") || type[0].Is("date") || type[0].Is("smalldatetime") || type[0].Is("datetime2"));

        static List<Tok> Cast(List<Tok> expr, List<Tok> type)
        {
            var r = new List<Tok>();
            string tn = type.Count > 0 ? type[0].Text.ToLowerInvariant() : "";
            if (IsDateType(type) || tn == "uniqueidentifier")
            {
                r.Add(new Tok(K.LParen, "(")); r.AddRange(expr); r.Add(new Tok(K.RParen, ")")); return r;
            }
            string to = tn.Contains("char") || tn.Contains("text") || tn == "sysname" ? "TEXT"
                : tn.Contains("int") || tn == "bit" ? "INTEGER"
                : tn == "decimal" || tn == "numeric" || tn.Contains("money") || tn == "float" || tn == "real" ? "REAL"
                : tn.Contains("binary") || tn == "image" ? "BLOB" : "TEXT";
            r.Add(new Tok(K.Word, "CAST")); r.Add(new Tok(K.LParen, "(")); r.AddRange(expr);
            r.Add(new Tok(K.Word, "AS")); r.Add(new Tok(K.Word, to)); r.Add(new Tok(K.RParen, ")"));
            return r;
        }

        /// <summary>The end of the SELECT whose list starts at i: its closing parenthesis, or the end of the statement.</summary>
        static int ScopeEnd(List<Tok> t, int i)
        {
            int d = 0;
            for (int j = i; j < t.Count; j++)
            {
                if (t[j].Kind == K.LParen) d++;
                else if (t[j].Kind == K.RParen) { if (d == 0) return j; d--; }
                else if (d == 0 && (t[j].IsWord("union") || t[j].IsWord("except") || t[j].IsWord("intersect"))) return j;
            }
            return t.Count;
        }

        static Tok Db(Tok name, Session s)
        {
            string db = s.Server.FindDb(name.Text);
            if (db == null) return new Tok(K.Ident, name.Text);
            if (string.Equals(db, s.Database, StringComparison.OrdinalIgnoreCase)) return null;
            return new Tok(K.Ident, db);
        }

        static string ObjectId(string name, Session s)
        {
            if (name == null) return "NULL";
            var parts = Tokenize(name).Where(p => p.IsName).Select(p => p.Text).ToList();
            if (parts.Count == 0 || parts.Last().StartsWith("#")) return "NULL";
            string schema = "main";
            if (parts.Count > 1 && !parts[0].Equals("dbo", StringComparison.OrdinalIgnoreCase))
            {
                string db = s.Server.FindDb(parts[0]);
                if (db != null && !db.Equals(s.Database, StringComparison.OrdinalIgnoreCase)) schema = "\"" + db + "\"";
            }
            string n = "'" + parts.Last().Replace("'", "''") + "' COLLATE NOCASE";
            return "(SELECT rowid FROM " + schema + ".sqlite_master WHERE type IN ('table','view') AND name = " + n + " UNION ALL SELECT -rowid FROM " + schema + ".__procs WHERE name = " + n + ")";
        }

        static Tok SysVar(string v, Session s)
        {
            switch (v)
            {
                case "identity": return new Tok(K.Raw, "last_insert_rowid()");
                case "servername": case "servicename": return new Tok(K.Str, s.Server.ServerName);
                case "rowcount": return new Tok(K.Num, s.LastRowCount.ToString());
                case "error": return new Tok(K.Num, "0");
                case "trancount": return new Tok(K.Num, s.TranCount.ToString());
                case "spid": return new Tok(K.Num, s.Spid.ToString());
                case "version": return new Tok(K.Str, "Microsoft SQL Server 2012 (stand-in on SQLite)");
                case "language": return new Tok(K.Str, "us_english");
                case "dbts": return new Tok(K.Raw, "X'" + s.Dbts() + "'");
            }
            return null;
        }

        static bool IsStringRight(List<Tok> t, int i, Session s)
        {
            Tok x = t[i];
            if (x.Kind == K.Str) return true;
            if (x.Kind == K.Word && i + 1 < t.Count && t[i + 1].Kind == K.LParen) return StringFuncs.Contains(x.Text) || (x.IsWord("cast") && CastsToText(t, i + 1, Close(t, i + 1))) || ArgIsString(t, x, i + 1, Close(t, i + 1), s);
            if (x.IsName) { int j = i; while (j + 2 < t.Count && t[j + 1].Kind == K.Dot) j += 2; return s.IsTextColumn(t[j].Text); }
            if (x.Kind == K.Var) return s.IsTextVar(x.Text);
            return false;
        }

        static bool IsStringLeft(List<Tok> t, int i, Session s)
        {
            Tok x = t[i];
            if (x.Kind == K.Str) return true;
            if (x.Kind == K.RParen)
            {
                int o = Open(t, i);
                if (o > 0 && t[o - 1].Kind == K.Word) return StringFuncs.Contains(t[o - 1].Text) || (t[o - 1].IsWord("cast") && CastsToText(t, o, i)) || ArgIsString(t, t[o - 1], o, i, s);
                return false;
            }
            if (x.IsName) return s.IsTextColumn(x.Text);
            if (x.Kind == K.Var) return s.IsTextVar(x.Text);
            return false;
        }

        /// <summary>ISNULL(a, b), COALESCE, MIN, MAX: a string when one argument is a string literal or a text column.</summary>
        static bool ArgIsString(List<Tok> t, Tok f, int open, int close, Session s)
        {
            if (!(f.IsWord("ifnull") || f.IsWord("coalesce") || f.IsWord("min") || f.IsWord("max") || f.IsWord("nullif"))) return false;
            int from = open + 1;
            foreach (int c in SplitCommas(t, open + 1, close).Concat(new[] { close }))
            {
                int last = c - 1;
                if (last >= from && (t[last].Kind == K.Str || (t[last].IsName && (last == from || t[last - 1].Kind == K.Dot) && s.IsTextColumn(t[last].Text)))) return true;
                from = c + 1;
            }
            return false;
        }

        static bool CastsToText(List<Tok> t, int open, int close)
        {
            for (int j = open; j < close; j++) if (t[j].IsWord("as") && j + 1 < t.Count && t[j + 1].IsWord("TEXT")) return true;
            return false;
        }

        // ---- CREATE TABLE ----

        static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "char", "varchar", "nchar", "nvarchar", "text", "ntext", "sysname", "uniqueidentifier", "xml" };

        /// <summary>CREATE TABLE in SQLite form: IDENTITY columns become INTEGER PRIMARY KEY AUTOINCREMENT, text columns compare
        /// case-insensitively (as under the default collation), storage options are dropped.</summary>
        public static List<Tok> CreateTable(List<Tok> t)
        {
            t = new List<Tok>(t);
            int open = t.FindIndex(x => x.Kind == K.LParen);
            if (open < 0) return t;
            int close = Close(t, open);
            // Drop what follows the column list (ON [PRIMARY], TEXTIMAGE_ON ...).
            if (close + 1 < t.Count) t.RemoveRange(close + 1, t.Count - close - 1);
            var items = new List<List<Tok>>(); int from = open + 1;
            foreach (int c in SplitCommas(t, open + 1, close).Concat(new[] { close })) { items.Add(t.GetRange(from, c - from)); from = c + 1; }
            bool identity = items.Any(it => it.Any(x => x.IsWord("identity")));
            var outItems = new List<List<Tok>>();
            foreach (var raw in items)
            {
                var it = new List<Tok>();
                for (int j = 0; j < raw.Count; j++)
                {
                    Tok x = raw[j];
                    if (x.IsWord("clustered") || x.IsWord("nonclustered") || x.IsWord("rowguidcol") || x.IsWord("sparse")) continue;
                    if (x.IsWord("not") && j + 2 < raw.Count && raw[j + 1].IsWord("for") && raw[j + 2].IsWord("replication")) { j += 2; continue; }
                    if (x.IsWord("with") && j + 1 < raw.Count && raw[j + 1].Kind == K.LParen) { j = Close(raw, j + 1); continue; }
                    if (x.IsWord("on") && j + 1 < raw.Count && raw[j + 1].Is("primary")) { j++; continue; }
                    if (x.IsWord("collate") && j + 1 < raw.Count) { it.Add(x); it.Add(new Tok(K.Word, "NOCASE")); j++; continue; }
                    if (x.Kind == K.LParen && j + 2 < raw.Count && raw[j + 1].IsWord("max") && raw[j + 2].Kind == K.RParen)
                    { it.Add(x); it.Add(new Tok(K.Num, "2147483647")); it.Add(raw[j + 2]); j += 2; continue; }
                    if (x.IsWord("default") && j + 2 < raw.Count && raw[j + 1].Kind == K.Word && raw[j + 2].Kind == K.LParen)
                    {
                        int c = Close(raw, j + 2);
                        it.Add(x); it.Add(new Tok(K.LParen, "(")); it.AddRange(raw.GetRange(j + 1, c - j)); it.Add(new Tok(K.RParen, ")")); j = c; continue;
                    }
                    it.Add(x);
                }
                if (it.Count == 0) continue;
                bool isConstraint = it[0].IsWord("constraint") || it[0].IsWord("primary") || it[0].IsWord("unique") || it[0].IsWord("foreign") || it[0].IsWord("check") || it[0].IsWord("index");
                if (isConstraint)
                {
                    if (identity) for (int j = 0; j + 1 < it.Count; j++)
                            if (it[j].IsWord("primary") && it[j + 1].IsWord("key")) { it[j] = new Tok(K.Word, "UNIQUE"); it.RemoveAt(j + 1); }
                    if (it[0].IsWord("index")) continue;
                    outItems.Add(it); continue;
                }
                int id = it.FindIndex(x => x.IsWord("identity"));
                if (id >= 0)
                {
                    int end = id + 1 < it.Count && it[id + 1].Kind == K.LParen ? Close(it, id + 1) : id;
                    it.RemoveRange(id, end - id + 1);
                    for (int j = 0; j + 1 < it.Count; j++) if (it[j].IsWord("primary") && it[j + 1].IsWord("key")) { it.RemoveRange(j, 2); break; }
                    int typeEnd = 2; if (typeEnd < it.Count && it[typeEnd].Kind == K.LParen) typeEnd = Close(it, typeEnd) + 1;
                    it.RemoveRange(1, typeEnd - 1);
                    it.InsertRange(1, new[] { new Tok(K.Word, "INTEGER"), new Tok(K.Word, "PRIMARY"), new Tok(K.Word, "KEY"), new Tok(K.Word, "AUTOINCREMENT") });
                }
                else if (it.Count > 1 && TextTypes.Contains(it[1].Text) && !it.Any(x => x.IsWord("collate")))
                {
                    int at = 2; if (at < it.Count && it[at].Kind == K.LParen) at = Close(it, at) + 1;
                    it.InsertRange(at, new[] { new Tok(K.Word, "COLLATE"), new Tok(K.Word, "NOCASE") });
                }
                outItems.Add(it);
            }
            var r = t.GetRange(0, open + 1);
            for (int j = 0; j < outItems.Count; j++) { if (j > 0) r.Add(new Tok(K.Comma, ",")); r.AddRange(outItems[j]); }
            r.Add(new Tok(K.RParen, ")"));
            return r;
        }
    }
}
