// Stand-in for SQL Server: DDL on the catalog (CREATE/ALTER/DROP of tables, columns, keys,
// defaults and indexes), the stored procedures the updater calls (sp_attach_db, sp_detach_db,
// sp_rename) and the statements on database files (CREATE DATABASE, BACKUP, RESTORE, DBCC).
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

partial class Session
{
    void Create(List<Token> t, Dictionary<string, object> p)
    {
        if (t[1].Is("DATABASE"))
        {
            string name = t[2].Value;
            if (_server.Exists(name)) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            string path = Path.Combine(_server.DataDir, name + ".mdf");
            // An existing file at this path is deleted and replaced. SQL Server refuses to create
            // a database over a file that already exists.
            File.Delete(path);
            using (var conn = Server.Open(path)) Catalog.Load(conn);
            _server.Register(name, path);
            return;
        }
        var catalog = Catalog.Load(Conn);
        if (t[1].Is("TABLE"))
        {
            string name = Sql.Name(t, 2);
            if (catalog.Find(name) != null) throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            var table = new Table { Id = catalog.NewId(), Name = name };
            int open = Sql.NameEnd(t, 2);
            foreach (var element in Elements(t, open + 1, out _))
                AddElement(catalog, table, element);
            catalog.Tables.Add(table);
            catalog.Build(Conn, table);
            return;
        }
        int i = 1;
        bool unique = false, clustered = false;
        for (; !t[i].Is("INDEX"); i++)
        {
            if (t[i].Is("UNIQUE")) unique = true;
            if (t[i].Is("CLUSTERED")) clustered = true;
        }
        var x = new Index { Name = t[i + 1].Value, Unique = unique, Clustered = clustered };
        var on = catalog.Get(Sql.Name(t, i + 3));
        if (on.Indexes.Any(o => o.Name.Equals(x.Name, StringComparison.OrdinalIgnoreCase)))
            throw new SqlError(1913, "The operation failed because an index or statistics with name '" + x.Name + "' already exists on table '" + on.Name + "'.");
        Keys(t, Sql.NameEnd(t, i + 3), x, on);
        // Ids start at 2 even for a CLUSTERED index, and a second clustered index is not refused,
        // while id 1 goes to the primary key even when it is NONCLUSTERED. SQL Server gives id 1
        // to the table's single clustered index and rejects a second one.
        x.Id = Math.Max(2, on.Indexes.Select(o => o.Id).DefaultIfEmpty(1).Max() + 1);
        on.Indexes.Add(x);
        Catalog.CreateIndex(Conn, on, x);
        catalog.Save(Conn);
    }

    /// <summary>The comma-separated parts of a bracketed list that opens at i; end is the index past its ')'.</summary>
    static List<List<Token>> Elements(List<Token> t, int i, out int end)
    {
        var list = new List<List<Token>> { new List<Token>() };
        int depth = 0;
        for (; i < t.Count; i++)
        {
            if (t[i].IsP("(")) depth++;
            if (t[i].IsP(")") && depth-- == 0) break;
            if (depth == 0 && t[i].IsP(",")) { list.Add(new List<Token>()); continue; }
            list[list.Count - 1].Add(t[i]);
        }
        end = i + 1;
        return list.Where(e => e.Count > 0).ToList();
    }

    /// <summary>The key columns in brackets from position i on.</summary>
    static void Keys(List<Token> t, int i, Index x, Table table)
    {
        while (!t[i].IsP("(")) i++;
        foreach (var e in Elements(t, i + 1, out _))
        {
            var col = table.Col(e[0].Value) ?? throw new SqlError(1911, "Column name '" + e[0].Value + "' does not exist in the target table or view.");
            x.Keys.Add(new IndexKey { Column = col.Name, Descending = e.Count > 1 && e[1].Is("DESC") });
        }
    }

    /// <summary>A column definition, a primary key or a default, as in CREATE TABLE and ALTER TABLE ... ADD.</summary>
    void AddElement(Catalog catalog, Table table, List<Token> e)
    {
        string constraint = null;
        int i = 0;
        if (e[0].Is("CONSTRAINT")) { constraint = e[1].Value; i = 2; }
        if (e[i].Is("PRIMARY"))
        {
            if (table.Indexes.Any(x => x.PrimaryKey))
                throw new SqlError(1779, "Table '" + table.Name + "' already has a primary key defined on it.");
            var pk = new Index { Name = constraint ?? "PK__" + table.Name + "__" + catalog.NewId().ToString("X8", CultureInfo.InvariantCulture), PrimaryKey = true, Unique = true, Clustered = !e.Any(k => k.Is("NONCLUSTERED")), Id = 1 };
            Keys(e, i, pk, table);
            // Columns start as nullable, so in CREATE TABLE a column declared without NULL or NOT
            // NULL and named in a table-level PRIMARY KEY fails here with 8111. SQL Server makes
            // such a column NOT NULL.
            foreach (var k in pk.Keys)
                if (table.Col(k.Column).Nullable)
                    throw new SqlError(8111, "Cannot define PRIMARY KEY constraint on nullable column '" + k.Column + "' in table '" + table.Name + "'.");
            foreach (var x in table.Indexes) if (x.Id == 1) x.Id = table.Indexes.Max(o => o.Id) + 1;
            table.Indexes.Add(pk);
            return;
        }
        if (e[i].Is("DEFAULT"))
        {
            int f = e.FindLastIndex(k => k.Is("FOR"));
            var col = table.Col(e[f + 1].Value) ?? throw new SqlError(1752, "Column '" + e[f + 1].Value + "' in table '" + table.Name + "' is invalid for creating a default constraint.");
            if (col.DefaultId != 0) throw new SqlError(1781, "Column already has a DEFAULT bound to it.");
            SetDefault(catalog, table, col, constraint, e.Skip(i + 1).Take(f - i - 1));
            return;
        }
        var c = new Column { Name = e[0].Value };
        if (table.Col(c.Name) != null) throw new SqlError(2705, "Column names in each table must be unique. Column name '" + c.Name + "' in table '" + table.Name + "' is specified more than once.");
        int n = ColumnType(e, 1, c);
        for (; n < e.Count; n++)
        {
            if (e[n].Is("NOT") && n + 1 < e.Count && e[n + 1].Is("NULL")) { c.Nullable = false; n++; }
            else if (e[n].Is("NULL")) c.Nullable = true;
            else if (e[n].Is("CONSTRAINT")) constraint = e[++n].Value;
            else if (e[n].Is("PRIMARY"))
            {
                c.Nullable = false;
                table.Columns.Add(c);
                AddElement(catalog, table, new List<Token> { e[n], e[n + 1], new Token { Kind = Kind.Punct, Text = "(" }, e[0], new Token { Kind = Kind.Punct, Text = ")" } });
                table.Indexes[table.Indexes.Count - 1].Name = constraint ?? table.Indexes[table.Indexes.Count - 1].Name;
                table.Columns.Remove(c);
                n++;
            }
            else if (e[n].Is("DEFAULT"))
            {
                int stop = n + 1;
                while (stop < e.Count && !(e[stop].Is("NOT") || e[stop].Is("NULL") || e[stop].Is("CONSTRAINT") || e[stop].Is("PRIMARY"))) stop++;
                SetDefault(catalog, table, c, constraint, e.Skip(n + 1).Take(stop - n - 1));
                n = stop - 1;
            }
        }
        table.Columns.Add(c);
    }

    static void SetDefault(Catalog catalog, Table table, Column c, string name, IEnumerable<Token> expr)
    {
        c.Default = Catalog.DefaultText(Sql.Join(expr));
        c.DefaultId = catalog.NewId();
        c.DefaultName = name ?? "DF__" + Cut(table.Name, 9) + "__" + Cut(c.Name, 5) + "__" + c.DefaultId.ToString("X8", CultureInfo.InvariantCulture);
    }

    static string Cut(string s, int n) => s.Length <= n ? s : s.Substring(0, n);

    /// <summary>Reads a type with its length, precision and scale from position i; returns the position after it.</summary>
    static int ColumnType(List<Token> e, int i, Column c)
    {
        c.Type = e[i].Value.ToLowerInvariant();
        // sysname becomes a nullable nvarchar(128), and the catalog reports it as nvarchar. In SQL
        // Server a sysname column is NOT NULL by default and keeps its own user type.
        if (c.Type == "sysname") { c.Type = "nvarchar"; c.Length = 128; }
        i++;
        if (i < e.Count && e[i].IsP("("))
        {
            if (c.Type is "text" or "ntext" or "image")
                throw new SqlError(2716, "Column, parameter, or variable: Cannot specify a column width on data type " + c.Type + ".");
            // float(n) keeps the type float for any n. SQL Server turns float(1) through float(24)
            // into real, 4 bytes.
            c.Length = e[i + 1].Is("max") ? -1 : int.Parse(e[i + 1].Text, CultureInfo.InvariantCulture);
            i += 2;
            if (e[i].IsP(",")) { c.Scale = byte.Parse(e[i + 1].Text, CultureInfo.InvariantCulture); i += 2; }
            i++;
        }
        else if (c.Type is "varchar" or "nvarchar" or "char" or "nchar" or "varbinary" or "binary") c.Length = 1;
        if (c.Type is "decimal" or "numeric")
        {
            c.Precision = (byte)(c.Length == 0 ? 18 : c.Length);
            c.Length = 0;
        }
        return i;
    }

    void Alter(List<Token> t, Dictionary<string, object> p)
    {
        if (t[1].Is("DATABASE"))
        {
            // ALTER DATABASE only looks up the database path, and all its options are ignored,
            // where SQL Server applies them.
            _server.PathOf(t[2].Value);
            return;
        }
        var catalog = Catalog.Load(Conn);
        if (t[1].Is("INDEX"))
        {
            // Any ALTER INDEX, whatever the index name or action (REBUILD, REORGANIZE, DISABLE),
            // reindexes every index of the table. SQL Server acts only on the index named and does
            // what the action says.
            int on = t.FindIndex(k => k.Is("ON"));
            var table = catalog.Get(Sql.Name(t, on + 1));
            Run("REINDEX [" + table.Name + "]");
            return;
        }
        var tb = catalog.Get(Sql.Name(t, 2));
        int i = Sql.NameEnd(t, 2);
        var action = t[i];
        if (action.Is("ADD"))
        {
            foreach (var e in Split(t, i + 1)) AddElement(catalog, tb, e);
        }
        else if (action.Is("ALTER"))
        {
            var c = tb.Col(t[i + 2].Value) ?? throw new SqlError(4924, "ALTER TABLE ALTER COLUMN failed because column '" + t[i + 2].Value + "' does not exist in table '" + tb.Name + "'.");
            int n = ColumnType(t, i + 3, c);
            c.Nullable = !(n < t.Count && t[n].Is("NOT"));
        }
        else if (action.Is("DROP") && t[i + 1].Is("COLUMN"))
        {
            foreach (var e in Split(t, i + 2))
            {
                var c = tb.Col(e[0].Value) ?? throw new SqlError(4924, "ALTER TABLE DROP COLUMN failed because column '" + e[0].Value + "' does not exist in table '" + tb.Name + "'.");
                var x = tb.Indexes.FirstOrDefault(o => o.Keys.Any(k => k.Column.Equals(c.Name, StringComparison.OrdinalIgnoreCase)));
                if (c.DefaultId != 0 || x != null)
                    throw new SqlError(5074, "The object '" + (c.DefaultId != 0 ? c.DefaultName : x.Name) + "' is dependent on column '" + c.Name + "'.");
                tb.Columns.Remove(c);
            }
        }
        else if (action.Is("DROP") && t[i + 1].Is("CONSTRAINT"))
        {
            string name = t[i + 2].Value;
            var x = tb.Indexes.FirstOrDefault(o => o.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            var c = tb.Columns.FirstOrDefault(o => name.Equals(o.DefaultName, StringComparison.OrdinalIgnoreCase));
            if (x != null && !x.PrimaryKey) throw new SqlError(3728, "'" + name + "' is not a constraint.");
            if (x != null) tb.Indexes.Remove(x);
            else if (c != null) { c.Default = null; c.DefaultName = null; c.DefaultId = 0; }
            else throw new SqlError(3728, "'" + name + "' is not a constraint.");
        }
        else throw new SqlError(156, "Incorrect syntax near the keyword '" + action.Text + "'.");
        catalog.Rebuild(Conn, tb);
    }

    /// <summary>The comma-separated parts of what follows position i, up to WITH or ON [filegroup].</summary>
    static List<List<Token>> Split(List<Token> t, int i)
    {
        var list = new List<List<Token>> { new List<Token>() };
        int depth = 0;
        for (; i < t.Count; i++)
        {
            if (t[i].IsP("(")) depth++;
            if (t[i].IsP(")")) depth--;
            if (depth == 0 && (t[i].Is("WITH") || (t[i].Is("ON") && i + 1 < t.Count && t[i + 1].Kind == Kind.Quoted))) break;
            if (depth == 0 && t[i].IsP(",")) { list.Add(new List<Token>()); continue; }
            list[list.Count - 1].Add(t[i]);
        }
        return list.Where(e => e.Count > 0).ToList();
    }

    void Drop(List<Token> t)
    {
        var catalog = Catalog.Load(Conn);
        if (t[1].Is("INDEX"))
        {
            var on = catalog.Get(t[2].Value);
            string ix = Sql.Name(t, 2);
            var x = on.Indexes.FirstOrDefault(o => !o.PrimaryKey && o.Name.Equals(ix, StringComparison.OrdinalIgnoreCase))
                ?? throw new SqlError(3701, "Cannot drop the index '" + on.Name + "." + ix + "', because it does not exist or you do not have permission.");
            on.Indexes.Remove(x);
            catalog.Rebuild(Conn, on);
            return;
        }
        if (!t[1].Is("TABLE")) throw new SqlError(156, "Incorrect syntax near the keyword '" + t[1].Text + "'.");
        string name = Sql.Name(t, 2);
        var table = catalog.Find(name) ?? throw new SqlError(3701, "Cannot drop the table '" + name + "', because it does not exist or you do not have permission.");
        catalog.Tables.Remove(table);
        Run("DROP TABLE [" + table.Name + "]");
        catalog.Save(Conn);
    }

    void Procedure(List<Token> t, Dictionary<string, object> p)
    {
        int i = Sql.NameEnd(t, 1);
        string proc = t[i - 1].Value.ToLowerInvariant();
        var named = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var plain = new List<string>();
        foreach (var e in Split(t, i))
        {
            if (e.Count >= 3 && e[0].Kind == Kind.Var && e[1].IsP("=")) named[e[0].Text] = Arg(e[2], p);
            else plain.Add(Arg(e[0], p));
        }
        string arg(string name, int at) => named.TryGetValue(name, out var v) ? v : at < plain.Count ? plain[at] : null;
        switch (proc)
        {
            case "sp_attach_db":
            {
                string name = arg("@dbname", 0);
                string path = Server.LocalPath(arg("@filename1", 1));
                if (!File.Exists(path)) throw new SqlError(5120, "Unable to open the physical file \"" + path + "\". Operating system error 2: \"2(The system cannot find the file specified.)\".");
                if (_server.Exists(name)) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
                using (var conn = Server.Open(path)) Catalog.Load(conn);
                _server.Register(name, path);
                return;
            }
            case "sp_detach_db":
            {
                string name = arg("@dbname", 0);
                _server.PathOf(name);
                if (_server.Snapshot().processes.Any(s => s.spid != Spid && s.dbid == _server.Snapshot().databases.First(d => d.name.Equals(name, StringComparison.OrdinalIgnoreCase)).dbid))
                    throw new SqlError(3703, "Cannot detach the database '" + name + "' because it is currently in use.");
                if (Database.Equals(name, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3703, "Cannot detach the database '" + name + "' because it is currently in use.");
                _server.Unregister(name);
                return;
            }
            case "sp_rename":
            {
                var catalog = Catalog.Load(Conn);
                // Only tables are renamed, taken from the first two unnamed arguments, and the
                // object type is ignored. A call with named arguments, or one renaming
                // 'table.column' or an index, fails here, while SQL Server renames it.
                var table = catalog.Find(plain[0]) ?? throw new SqlError(15248, "Either the parameter @objname is ambiguous or the claimed @objtype (OBJECT) is wrong.");
                if (catalog.Find(plain[1]) != null) throw new SqlError(15335, "Error: The new name '" + plain[1] + "' is already in use as a OBJECT name and would cause a duplicate that is not permitted.");
                Run("ALTER TABLE [" + table.Name + "] RENAME TO [" + plain[1] + "]");
                table.Name = plain[1];
                catalog.Save(Conn);
                return;
            }
            default:
                throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
        }
    }

    void Dbcc(List<Token> t, Dictionary<string, object> p)
    {
        // Only SHRINKDATABASE with a database name is checked, and only for existence. Nothing is
        // shrunk, and other DBCC commands are accepted without effect, where SQL Server runs them.
        if (t[1].Is("SHRINKDATABASE") && t.Count > 3 && !(t[3].Kind == Kind.Number && t[3].Text == "0"))
        {
            string name = Arg(t[3], p);
            if (!_server.Exists(name))
                throw new SqlError(2520, "Could not find database '" + name + "'. The database either does not exist, or was dropped before a statement tried to use it. Verify if the database exists by querying the sys.databases catalog view.");
        }
    }

    /// <summary>The path after DISK = in BACKUP and RESTORE.</summary>
    static string Disk(List<Token> t, Dictionary<string, object> p)
    {
        int i = t.FindIndex(k => k.Is("DISK"));
        return Server.LocalPath(Arg(t[i + 2], p));
    }

    void Backup(List<Token> t, Dictionary<string, object> p)
    {
        string source = _server.PathOf(t[2].Value);
        string disk = Disk(t, p);
        if (!Directory.Exists(Path.GetDirectoryName(disk)))
            throw new SqlError(3201, "Cannot open backup device '" + disk + "'. Operating system error 3(The system cannot find the path specified.).");
        // Any earlier file at the backup path is deleted. SQL Server by default appends to
        // existing backup media and overwrites only WITH INIT or FORMAT.
        File.Delete(disk);
        using var from = Server.Open(source);
        using var to = Server.Open(disk);
        from.BackupDatabase(to);
    }

    void Restore(List<Token> t, Dictionary<string, object> p)
    {
        string name = t[2].Value;
        string disk = Disk(t, p);
        if (!File.Exists(disk))
            throw new SqlError(3201, "Cannot open backup device '" + disk + "'. Operating system error 2(The system cannot find the file specified.).");
        bool exists = _server.Exists(name);
        string target = exists ? _server.PathOf(name) : Path.Combine(_server.DataDir, name + ".mdf");
        if (exists && _server.Snapshot().processes.Any(s => s.spid != Spid && s.dbid == _server.Snapshot().databases.First(d => d.name.Equals(name, StringComparison.OrdinalIgnoreCase)).dbid))
            throw new SqlError(3101, "Exclusive access could not be obtained because the database is in use.");
        SqliteConnection.ClearAllPools();
        File.Copy(disk, target, true);
        if (!exists) _server.Register(name, target);
    }
}
