// Stand-in for SQL Server: T-SQL batches. A batch is cut into statements (with or without ';',
// BEGIN ... END blocks, IF EXISTS(...) and EXEC('...')); queries and changes run on SQLite after
// a light translation, the rest (DDL, transactions, database files, server statements) is
// carried out here on the catalog and the files.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>
/// Sql.Tokens cuts a batch into tokens, and Split and Parse group them into statements.
/// Session.Execute runs each statement through Statement, which sends queries and changes to the
/// session's SQLite connection after Translate rewrites them, and handles the other statements
/// itself. Each statement ends with a DONE token, and the first error ends the batch.
/// </summary>
enum Kind { Word, Quoted, String, Number, Var, Punct }

class Token
{
    public Kind Kind;
    public string Text;
    public string Value;

    public string Upper => Kind == Kind.Word ? Text.ToUpperInvariant() : null;
    public bool Is(string word) => Kind == Kind.Word && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
    public bool IsP(string punct) => Kind == Kind.Punct && Text == punct;
    public override string ToString() => Text;
}

class Statement
{
    public List<Token> Tokens = new List<Token>();
    public List<Token> Condition;
    public List<Statement> Body;
}

static class Sql
{
    static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "SET", "BEGIN", "COMMIT", "ROLLBACK", "IF", "EXEC",
        "EXECUTE", "KILL", "DBCC", "BACKUP", "RESTORE", "RAISERROR", "USE", "PRINT", "END",
    };

    public static List<Token> Tokens(string sql)
    {
        var list = new List<Token>();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') { while (i < sql.Length && sql[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2); i = e < 0 ? sql.Length : e + 2; continue; }
            int start = i;
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var v = new StringBuilder();
                i++;
                while (i < sql.Length)
                {
                    if (sql[i] == '\'')
                    {
                        if (i + 1 < sql.Length && sql[i + 1] == '\'') { v.Append('\''); i += 2; continue; }
                        break;
                    }
                    v.Append(sql[i++]);
                }
                if (i >= sql.Length) throw new SqlError(105, "Unclosed quotation mark after the character string '" + v + "'.");
                i++;
                list.Add(new Token { Kind = Kind.String, Text = sql.Substring(start, i - start), Value = v.ToString() });
            }
            else if (c == '[' || c == '"')
            {
                // A double quote always starts a name here, as with QUOTED_IDENTIFIER ON, while
                // SQL Server reads it as a string when that option is OFF. A name with no closing
                // mark runs to the end of the text and raises no error.
                char close = c == '[' ? ']' : '"';
                var v = new StringBuilder();
                i++;
                while (i < sql.Length)
                {
                    if (sql[i] == close)
                    {
                        if (i + 1 < sql.Length && sql[i + 1] == close) { v.Append(close); i += 2; continue; }
                        break;
                    }
                    v.Append(sql[i++]);
                }
                i++;
                list.Add(new Token { Kind = Kind.Quoted, Text = sql.Substring(start, Math.Min(i, sql.Length) - start), Value = v.ToString() });
            }
            else if (c == '@')
            {
                i++;
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                list.Add(new Token { Kind = Kind.Var, Text = sql.Substring(start, i - start) });
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
            {
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                list.Add(new Token { Kind = Kind.Number, Text = sql.Substring(start, i - start) });
            }
            else if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
                list.Add(new Token { Kind = Kind.Word, Text = sql.Substring(start, i - start) });
            }
            else
            {
                string two = i + 1 < sql.Length ? sql.Substring(i, 2) : null;
                string p = two is ".." or "<=" or ">=" or "<>" or "!=" ? two : c.ToString();
                i += p.Length;
                list.Add(new Token { Kind = Kind.Punct, Text = p });
            }
        }
        foreach (var t in list)
            if (t.Kind == Kind.Quoted || t.Kind == Kind.Word) t.Value ??= t.Text;
        return list;
    }

    public static List<Statement> Split(string sql)
    {
        var tokens = Tokens(sql);
        int i = 0;
        var list = new List<Statement>();
        while (i < tokens.Count)
        {
            var s = Parse(tokens, ref i);
            if (s != null) list.AddRange(s);
        }
        return list;
    }

    static List<Statement> Parse(List<Token> t, ref int i)
    {
        var first = t[i];
        if (first.IsP(";")) { i++; return null; }
        if (first.Is("BEGIN") && !(i + 1 < t.Count && (t[i + 1].Is("TRAN") || t[i + 1].Is("TRANSACTION"))))
        {
            i++;
            var block = new List<Statement>();
            while (i < t.Count && !t[i].Is("END"))
            {
                var s = Parse(t, ref i);
                if (s != null) block.AddRange(s);
            }
            i++;
            return block;
        }
        if (first.Is("IF"))
        {
            var st = new Statement { Condition = new List<Token>() };
            i++;
            int depth = 0;
            while (i < t.Count && !(depth == 0 && t[i].Kind == Kind.Word && Starters.Contains(t[i].Text)))
            {
                if (t[i].IsP("(")) depth++;
                if (t[i].IsP(")")) depth--;
                st.Condition.Add(t[i++]);
            }
            st.Body = i < t.Count ? Parse(t, ref i) : new List<Statement>();
            return new List<Statement> { st };
        }
        var cur = new Statement();
        cur.Tokens.Add(first);
        i++;
        if (first.Is("BEGIN") || first.Is("COMMIT") || first.Is("ROLLBACK"))
        {
            if (i < t.Count && (t[i].Is("TRAN") || t[i].Is("TRANSACTION") || t[i].Is("WORK"))) cur.Tokens.Add(t[i++]);
            return new List<Statement> { cur };
        }
        int d = 0, cases = 0;
        while (i < t.Count)
        {
            var tok = t[i];
            if (d == 0 && tok.IsP(";")) { i++; break; }
            if (tok.Is("CASE")) cases++;
            else if (tok.Is("END") && cases > 0) cases--;
            else if (d == 0 && tok.Kind == Kind.Word && Starters.Contains(tok.Text) && !Continues(cur.Tokens, tok)) break;
            if (tok.IsP("(")) d++;
            if (tok.IsP(")")) d--;
            cur.Tokens.Add(tok);
            i++;
        }
        return new List<Statement> { cur };
    }

    static bool Continues(List<Token> cur, Token t)
    {
        var first = cur[0];
        if (t.Is("SELECT")) return first.Is("INSERT");
        if (t.Is("SET") && (first.Is("UPDATE") || (first.Is("ALTER") && cur.Count > 1 && cur[1].Is("DATABASE")))) return true;
        if ((t.Is("DROP") || t.Is("ALTER") || t.Is("SET")) && first.Is("ALTER") && cur.Count > 1 && cur[1].Is("TABLE"))
            return cur.Count == NameEnd(cur, 2);
        return false;
    }

    /// <summary>The index just past a dotted name that starts at i.</summary>
    public static int NameEnd(List<Token> t, int i)
    {
        i++;
        while (i + 1 < t.Count && (t[i].IsP(".") || t[i].IsP(".."))) i += 2;
        return i;
    }

    /// <summary>The last part of a dotted name that starts at i.</summary>
    public static string Name(List<Token> t, int i) => t[NameEnd(t, i) - 1].Value;

    /// <summary>Tokens put back together as text, as SQL Server keeps a default.</summary>
    public static string Join(IEnumerable<Token> tokens)
    {
        var s = new StringBuilder();
        Token prev = null;
        foreach (var t in tokens)
        {
            if (prev != null && prev.Kind != Kind.Punct && t.Kind != Kind.Punct) s.Append(' ');
            s.Append(t.Text);
            prev = t;
        }
        return s.ToString();
    }

    /// <summary>An expression of SQL Server as SQLite reads it.</summary>
    public static string ToSqlite(string expr) => string.Join(" ", Tokens(expr).Select(t => t.Kind == Kind.String ? "'" + t.Value.Replace("'", "''") + "'" : t.Text));
}

partial class Session
{
    string Version => _server.Sql2000 ? "Microsoft SQL Server  2000 - 8.00.2039 (Intel X86) stand-in over SQLite"
        : "Microsoft SQL Server 2005 - 9.00.5000.00 (Intel X86) stand-in over SQLite";

    /// <summary>Runs a batch; false when it stopped at an error.</summary>
    public bool Execute(string sql, Dictionary<string, object> parameters, bool inProc)
    {
        List<Statement> statements;
        try
        {
            statements = Sql.Split(sql);
        }
        catch (SqlError e)
        {
            Error(e.Number, e.Message);
            Done(inProc ? (byte)0xFF : (byte)0xFD, 0x02, 0);
            return false;
        }
        byte done = inProc ? (byte)0xFF : (byte)0xFD;
        if (statements.Count == 0 && !inProc) Done(done, 0, 0);
        for (int n = 0; n < statements.Count; n++)
        {
            bool last = n == statements.Count - 1;
            try
            {
                long count = Statement(statements[n], parameters, inProc);
                Done(done, (ushort)((last && !inProc ? 0 : 0x01) | (count >= 0 ? 0x10 : 0)), Math.Max(count, 0),
                    statements[n].Tokens.Count > 0 && statements[n].Tokens[0].Is("SELECT") ? (ushort)0xC1 : (ushort)0xC5);
            }
            catch (Exception e) when (e is SqlError || e is SqliteException || e is IOException || e is FormatException)
            {
                var err = e as SqlError ?? Translate(e);
                Error(err.Number, err.Message);
                Done(done, 0x02, 0);
                // For many errors, such as a key violation, SQL Server ends only the failing
                // statement and keeps the batch and any open transaction going. Here every error
                // stops the batch and, outside a procedure, also rolls the transaction back.
                if (TranCount > 0 && !inProc)
                {
                    try { Run("ROLLBACK"); } catch { }
                    TranCount = 0;
                }
                return false;
            }
        }
        return true;
    }

    static SqlError Translate(Exception e)
    {
        string m = e.Message;
        if (e is SqliteException se)
        {
            if (m.Contains("no such table")) return new SqlError(208, "Invalid object name '" + After(m, "no such table: ") + "'.");
            if (m.Contains("no such column")) return new SqlError(207, "Invalid column name '" + After(m, "no such column: ") + "'.");
            if (m.Contains("UNIQUE constraint failed")) return new SqlError(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key (" + After(m, "failed: ") + ").");
            if (m.Contains("NOT NULL constraint failed")) return new SqlError(515, "Cannot insert the value NULL into column '" + After(m, "failed: ") + "'; column does not allow nulls. INSERT fails.");
            return new SqlError(50000 + se.SqliteErrorCode, m);
        }
        return new SqlError(50000, m);
    }

    static string After(string m, string marker)
    {
        int p = m.IndexOf(marker, StringComparison.Ordinal);
        return (p < 0 ? m : m.Substring(p + marker.Length)).TrimEnd('.', '\'');
    }

    /// <summary>Runs one statement; the rows it changed, or -1.</summary>
    long Statement(Statement st, Dictionary<string, object> p, bool inProc)
    {
        if (st.Condition != null)
        {
            if (!Truth(st.Condition, p)) return -1;
            long total = -1;
            foreach (var b in st.Body) total = Math.Max(total, Statement(b, p, inProc));
            return total;
        }
        var t = st.Tokens;
        string verb = t[0].Upper ?? "";
        switch (verb)
        {
            case "SELECT": case "INSERT": case "UPDATE": case "DELETE":
                return Query(t, p);
            case "SET":
                SetOption(t);
                return -1;
            case "BEGIN":
                if (TranCount++ == 0) Run("BEGIN");
                return -1;
            case "COMMIT":
                if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                if (--TranCount == 0) Run("COMMIT");
                return -1;
            case "ROLLBACK":
                if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                Run("ROLLBACK");
                TranCount = 0;
                return -1;
            case "EXEC": case "EXECUTE":
                if (t.Count > 1 && t[1].IsP("("))
                {
                    var inner = Sql.Split(Arg(t[2], p));
                    long total = -1;
                    foreach (var s in inner) total = Math.Max(total, Statement(s, p, inProc));
                    return total;
                }
                Procedure(t, p);
                return -1;
            case "CREATE": Create(t, p); return -1;
            case "ALTER": Alter(t, p); return -1;
            case "DROP": Drop(t); return -1;
            case "KILL":
                if (t.Count > 1 && t[1].Kind == Kind.Number) _server.Kill(int.Parse(t[1].Text, CultureInfo.InvariantCulture));
                return -1;
            case "DBCC": Dbcc(t, p); return -1;
            case "BACKUP": Backup(t, p); return -1;
            case "RESTORE": Restore(t, p); return -1;
            case "RAISERROR":
                // Every RAISERROR fails the batch with error 50000 and its message text. SQL
                // Server treats severity 10 or below as an informational message and fills in the
                // message's format arguments.
                throw new SqlError(50000, Arg(t[2], p));
            case "USE": Use(t[1].Value); return -1;
            // PRINT sends nothing to the client, while SQL Server returns its text as an
            // informational message.
            case "PRINT": return -1;
            default:
                throw new SqlError(156, "Incorrect syntax near the keyword '" + t[0].Text + "'.");
        }
    }

    void SetOption(List<Token> t)
    {
        // Only FMTONLY and NO_BROWSETABLE change anything here. Other options, NOCOUNT among them,
        // are accepted and ignored, so row counts are still sent under SET NOCOUNT ON.
        if (t.Count < 3) return;
        bool on = t[t.Count - 1].Is("ON");
        if (t[1].Is("FMTONLY")) FmtOnly = on;
        if (t[1].Is("NO_BROWSETABLE")) BrowseMode = on;
    }

    /// <summary>The value of a literal or of a parameter.</summary>
    static string Arg(Token t, Dictionary<string, object> p)
    {
        if (t.Kind == Kind.Var)
        {
            if (!p.TryGetValue(t.Text, out var v)) throw new SqlError(137, "Must declare the scalar variable \"" + t.Text + "\".");
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
        return t.Value ?? t.Text;
    }

    /// <summary>A statement's text as SQLite runs it.</summary>
    string Translate(List<Token> t, out bool catalog)
    {
        catalog = false;
        var s = new StringBuilder();
        string limit = null;
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            Token next = i + 1 < t.Count ? t[i + 1] : null;
            if (k.Is("dbo") && next != null && next.IsP(".")) { i++; continue; }
            if (k.Is("master") && next != null && next.IsP("..")) { i++; catalog = true; continue; }
            if (k.Is("sys") && next != null && next.IsP(".") && i + 2 < t.Count)
            {
                if (_server.Sql2000) throw new SqlError(208, "Invalid object name 'sys." + t[i + 2].Value + "'.");
                s.Append("sys_" + t[i + 2].Value + " ");
                i += 2;
                catalog = true;
                continue;
            }
            if (k.Kind == Kind.Word && (k.Is("sysobjects") || k.Is("sysprocesses") || k.Is("sysdatabases") || k.Is("syscolumns")
                || k.Is("systypes") || k.Is("syscomments") || k.Is("sysindexes") || k.Is("sysindexkeys"))) catalog = true;
            if (k.Kind == Kind.String) { s.Append("'" + k.Value.Replace("'", "''") + "' "); continue; }
            if (k.Kind == Kind.Var && k.Text.StartsWith("@@"))
            {
                // Only these three global variables are known. Any other, such as @@ROWCOUNT or
                // @@ERROR, fails with error 137, while SQL Server answers them.
                string v = k.Text.ToUpperInvariant() switch
                {
                    "@@VERSION" => "'" + Version + "'",
                    "@@TRANCOUNT" => TranCount.ToString(CultureInfo.InvariantCulture),
                    "@@SPID" => Spid.ToString(CultureInfo.InvariantCulture),
                    _ => throw new SqlError(137, "Must declare the scalar variable \"" + k.Text + "\"."),
                };
                s.Append(v + " ");
                continue;
            }
            if (k.Is("SERVERPROPERTY") && i + 3 < t.Count && t[i + 2].Kind == Kind.String)
            {
                // Any SERVERPROPERTY call answers the machine name, whatever property it asks for,
                // while SQL Server gives each property its own value.
                s.Append("'" + _server.MachineName.Replace("'", "''") + "' ");
                i += 3;
                continue;
            }
            if (k.Is("WITH") && next != null && next.IsP("("))
            {
                int depth = 0;
                do
                {
                    i++;
                    if (t[i].IsP("(")) depth++;
                    if (t[i].IsP(")")) depth--;
                } while (depth > 0);
                continue;
            }
            if (k.Is("TOP") && next != null && (next.Kind == Kind.Number || next.IsP("(")))
            {
                if (next.IsP("(")) { limit = t[i + 2].Text; i += 3; }
                else { limit = next.Text; i++; }
                continue;
            }
            s.Append(k.Text + " ");
        }
        if (limit != null) s.Append("LIMIT " + limit);
        return s.ToString();
    }

    SqliteCommand Command(List<Token> t, Dictionary<string, object> p)
    {
        string text = Translate(t, out bool catalog);
        if (catalog) Catalog.Load(Conn).Views(Conn, _server, Database);
        var cmd = Conn.CreateCommand();
        cmd.CommandText = text;
        foreach (var v in p)
            if (text.Contains(v.Key, StringComparison.OrdinalIgnoreCase))
                cmd.Parameters.AddWithValue(v.Key, v.Value ?? DBNull.Value);
        return cmd;
    }

    bool Truth(List<Token> condition, Dictionary<string, object> p)
    {
        var t = new List<Token> { new Token { Kind = Kind.Word, Text = "SELECT" } };
        t.AddRange(condition);
        using var cmd = Command(t, p);
        return Values.ToBool(cmd.ExecuteScalar() ?? 0L);
    }

    long Query(List<Token> t, Dictionary<string, object> p)
    {
        if (!t[0].Is("SELECT"))
        {
            if (FmtOnly) return -1;
            var table = Catalog.Load(Conn).Find(Sql.Name(t, t[0].Is("UPDATE") ? 1 : t[1].Is("INTO") || t[1].Is("FROM") ? 2 : 1));
            var values = table == null ? p : p.ToDictionary(v => v.Key, v => v.Value, StringComparer.OrdinalIgnoreCase);
            using var change = Command(t, Normalize(t, table, values));
            return change.ExecuteNonQuery();
        }
        using var cmd = Command(t, p);
        using var r = cmd.ExecuteReader();
        var columns = new List<ResultColumn>();
        var schema = r.GetSchemaTable();
        var catalog = Catalog.Load(Conn);
        for (int i = 0; i < r.FieldCount; i++)
        {
            var row = schema.Rows[i];
            var table = row["BaseTableName"] is string name ? catalog.Find(name) : null;
            var col = table?.Col(row["BaseColumnName"] as string);
            // An expression over no rows has no type in SQLite: it goes out as sql_variant.
            var type = !r.HasRows && r.GetDataTypeName(i) == "BLOB" ? new SqlType("sql_variant") : TypeOf(r.GetDataTypeName(i));
            var c = new ResultColumn { Name = r.GetName(i), Type = col?.SqlType ?? type };
            if (col != null)
            {
                c.BaseTable = table.Name;
                c.BaseColumn = col.Name;
                c.Nullable = col.Nullable;
                c.IsKey = table.Indexes.Any(x => x.PrimaryKey && x.Keys.Any(k => k.Column.Equals(col.Name, StringComparison.OrdinalIgnoreCase)));
            }
            columns.Add(c);
        }
        ColMetadata(columns);
        long rows = 0;
        if (!FmtOnly)
            while (r.Read())
            {
                var values = new object[r.FieldCount];
                r.GetValues(values);
                Row(columns, values);
                rows++;
            }
        return rows;
    }

    /// <summary>Parameter values as the columns they are written to keep them (GUIDs as text, bits as 0/1).</summary>
    static Dictionary<string, object> Normalize(List<Token> t, Table table, Dictionary<string, object> p)
    {
        if (table == null) return p;
        for (int i = 0; i + 2 < t.Count; i++)
        {
            Column c = null;
            Token v = null;
            if (t[i + 1].IsP("=") && t[i + 2].Kind == Kind.Var) { c = table.Col(t[i].Value); v = t[i + 2]; }
            if (c != null && p.ContainsKey(v.Text)) p[v.Text] = Values.Store(c.SqlType, p[v.Text]);
        }
        int open = t.FindIndex(k => k.IsP("("));
        int values = t.FindIndex(k => k.Is("VALUES"));
        if (t[0].Is("INSERT") && open > 0 && values > open)
        {
            var cols = t.Skip(open + 1).TakeWhile(k => !k.IsP(")")).Where(k => !k.IsP(",")).ToList();
            var vals = t.Skip(values + 2).Where(k => !k.IsP(",") && !k.IsP(")")).ToList();
            for (int i = 0; i < cols.Count && i < vals.Count; i++)
            {
                var c = table.Col(cols[i].Value);
                if (c != null && vals[i].Kind == Kind.Var && p.ContainsKey(vals[i].Text)) p[vals[i].Text] = Values.Store(c.SqlType, p[vals[i].Text]);
            }
        }
        return p;
    }

    /// <summary>The SQL Server type of a result column, from its SQLite declaration.</summary>
    static SqlType TypeOf(string decl)
    {
        string d = decl.ToLowerInvariant().Trim();
        int open = d.IndexOf('(');
        string name = open < 0 ? d : d.Substring(0, open).Trim();
        var args = open < 0 ? new string[0] : d.Substring(open + 1).TrimEnd(')').Split(',');
        switch (name)
        {
            case "integer": return new SqlType("int");
            case "real": return new SqlType("float");
            case "text": return new SqlType("nvarchar", -1);
            case "blob": return new SqlType("varbinary", -1);
        }
        var t = new SqlType(name, args.Length > 0 ? (args[0].Trim() == "max" ? -1 : int.Parse(args[0], CultureInfo.InvariantCulture)) : (name is "char" or "nchar" or "binary" or "varchar" or "nvarchar" or "varbinary" ? -1 : 0));
        if (name is "decimal" or "numeric")
        {
            t.Precision = args.Length > 0 ? byte.Parse(args[0], CultureInfo.InvariantCulture) : (byte)18;
            t.Scale = args.Length > 1 ? byte.Parse(args[1], CultureInfo.InvariantCulture) : (byte)0;
        }
        if (name == "money") { t.Precision = 19; t.Scale = 4; }
        if (name == "sysname") { t.Name = "nvarchar"; t.Length = 128; }
        return t;
    }
}
