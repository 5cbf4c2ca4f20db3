// Stand-in for SQL Server: the catalog of one database. SQLite keeps the rows; the SQL Server side
// of each table (column types and lengths, defaults and their constraint names, primary key and
// index names, object ids) is kept as JSON in the table __catalog of the same file, so that it
// commits and rolls back with the data. The sys.* views and the old catalog tables (sysobjects,
// syscolumns, sysindexes ...) are made from it as temporary tables before a query that reads them.
using System.Globalization;
using System.Text;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

class Column
{
    public string Name { get; set; }
    public string Type { get; set; }
    public int Length { get; set; }
    public byte Precision { get; set; }
    public byte Scale { get; set; }
    public bool Nullable { get; set; } = true;
    public string Default { get; set; }
    public string DefaultName { get; set; }
    public int DefaultId { get; set; }

    public SqlType SqlType => new SqlType(Type, Length) { Precision = Precision == 0 ? (byte)18 : Precision, Scale = Scale };
}

class IndexKey
{
    public string Column { get; set; }
    public bool Descending { get; set; }
}

class Index
{
    public string Name { get; set; }
    public int Id { get; set; }
    public bool PrimaryKey { get; set; }
    public bool Unique { get; set; }
    public bool Clustered { get; set; }
    public List<IndexKey> Keys { get; set; } = new List<IndexKey>();
}

class Table
{
    public int Id { get; set; }
    public string Name { get; set; }
    public List<Column> Columns { get; set; } = new List<Column>();
    public List<Index> Indexes { get; set; } = new List<Index>();

    public Column Col(string name) => Columns.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
}

class Catalog
{
    public int NextId { get; set; } = 1000;
    public List<Table> Tables { get; set; } = new List<Table>();

    static readonly Dictionary<string, int> TypeIds = new Dictionary<string, int>
    {
        ["image"] = 34, ["text"] = 35, ["uniqueidentifier"] = 36, ["date"] = 40, ["tinyint"] = 48, ["smallint"] = 52,
        ["int"] = 56, ["smalldatetime"] = 58, ["real"] = 59, ["money"] = 60, ["datetime"] = 61, ["float"] = 62,
        ["ntext"] = 99, ["bit"] = 104, ["decimal"] = 106, ["numeric"] = 108, ["smallmoney"] = 122, ["bigint"] = 127,
        ["varbinary"] = 165, ["varchar"] = 167, ["binary"] = 173, ["char"] = 175, ["nvarchar"] = 231, ["nchar"] = 239,
    };

    public Table Find(string name) => Tables.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

    public Table Get(string name) => Find(name) ?? throw new SqlError(4902, "Cannot find the object \"" + name + "\" because it does not exist or you do not have permissions.");

    public int NewId() => NextId++;

    public static Catalog Load(SqliteConnection conn)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE name = '__catalog'";
        if ((long)cmd.ExecuteScalar() == 0) Exec(conn, "CREATE TABLE __catalog (doc TEXT)");
        cmd.CommandText = "SELECT doc FROM __catalog";
        var doc = cmd.ExecuteScalar() as string;
        return doc == null ? new Catalog() : JsonSerializer.Deserialize<Catalog>(doc);
    }

    public void Save(SqliteConnection conn)
    {
        Exec(conn, "DELETE FROM __catalog");
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "INSERT INTO __catalog (doc) VALUES (@doc)";
        cmd.Parameters.AddWithValue("@doc", JsonSerializer.Serialize(this));
        cmd.ExecuteNonQuery();
    }

    public static void Exec(SqliteConnection conn, string sql, params (string name, object value)[] args)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var a in args) cmd.Parameters.AddWithValue(a.name, a.value ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>Bytes that sys.syscolumns gives as a column's length.</summary>
    static int Bytes(Column c)
    {
        switch (c.Type)
        {
            case "int": case "real": case "smalldatetime": case "smallmoney": return 4;
            case "bigint": case "float": case "datetime": case "money": return 8;
            case "smallint": return 2;
            case "tinyint": case "bit": return 1;
            case "uniqueidentifier": return 16;
            case "date": return 3;
            case "text": case "ntext": case "image": return 16;
            case "decimal": case "numeric": return c.Precision <= 9 ? 5 : c.Precision <= 19 ? 9 : c.Precision <= 28 ? 13 : 17;
            case "nvarchar": case "nchar": return c.Length < 0 ? -1 : 2 * c.Length;
            default: return c.Length;
        }
    }

    /// <summary>Makes the catalog views as temporary tables of the connection.</summary>
    public void Views(SqliteConnection conn, Server server, string database)
    {
        var views = new Dictionary<string, string>
        {
            ["sysobjects"] = "id int, name nvarchar(128), xtype char(2), type char(2), parent_obj int",
            ["sys_objects"] = "object_id int, name nvarchar(128), type char(2)",
            ["sys_syscolumns"] = "id int, colid smallint, name nvarchar(128), xtype tinyint, length smallint, isnullable int, cdefault int, collation nvarchar(128)",
            ["sys_columns"] = "object_id int, column_id int, name nvarchar(128)",
            ["sys_types"] = "name nvarchar(128), system_type_id tinyint, user_type_id int",
            ["sys_syscomments"] = "id int, text nvarchar(4000)",
            ["sys_indexes"] = "object_id int, name nvarchar(128), index_id int, type tinyint, type_desc nvarchar(60), is_unique bit, ignore_dup_key bit, is_primary_key bit, is_unique_constraint bit, is_disabled bit",
            ["sys_sysindexkeys"] = "id int, indid smallint, colid smallint, keyno smallint",
            ["sys_index_columns"] = "object_id int, index_id int, index_column_id int, column_id int, key_ordinal tinyint, is_descending_key bit",
            ["sys_default_constraints"] = "object_id int, name nvarchar(128), parent_object_id int, parent_column_id int, definition nvarchar(4000)",
            ["sys_database_files"] = "file_id int, type tinyint, type_desc nvarchar(60), name nvarchar(128), physical_name nvarchar(260)",
            ["sysprocesses"] = "spid smallint, dbid smallint",
            ["sysdatabases"] = "dbid smallint, name nvarchar(128)",
            ["syscolumns"] = "id int, colid smallint, name nvarchar(128), xtype tinyint, length smallint, isnullable int, cdefault int, collation nvarchar(128)",
            ["systypes"] = "name nvarchar(128), xtype tinyint",
            ["syscomments"] = "id int, text nvarchar(4000)",
            ["sysindexes"] = "id int, indid smallint, name nvarchar(128), status int",
            ["sysindexkeys"] = "id int, indid smallint, colid smallint, keyno smallint",
        };
        foreach (var v in views)
        {
            Exec(conn, "DROP TABLE IF EXISTS temp." + v.Key);
            Exec(conn, "CREATE TEMP TABLE " + v.Key + " (" + v.Value + ")");
        }
        foreach (var t in Tables)
        {
            // sysobjects and sys_objects list only user tables here (sysobjects also gets the
            // defaults below). SQL Server's catalog also lists each primary key constraint as an
            // object of type PK, and sys.objects lists default constraints too.
            Exec(conn, "INSERT INTO sysobjects VALUES (@id, @name, 'U', 'U', 0)", ("@id", t.Id), ("@name", t.Name));
            Exec(conn, "INSERT INTO sys_objects VALUES (@id, @name, 'U')", ("@id", t.Id), ("@name", t.Name));
            for (int i = 0; i < t.Columns.Count; i++)
            {
                var c = t.Columns[i];
                // A type missing from TypeIds is reported as 231, the nvarchar id, where SQL
                // Server gives each system type, such as datetime2, time or xml, its own id. Every
                // string column also reports Latin1_General_CI_AS, whatever collation SQL Server
                // would report for it.
                var args = new[] { ("@id", (object)t.Id), ("@colid", i + 1), ("@name", c.Name), ("@xtype", TypeIds.GetValueOrDefault(c.Type, 231)), ("@length", Bytes(c)),
                    ("@isnullable", c.Nullable ? 1 : 0), ("@cdefault", c.DefaultId), ("@collation", c.SqlType.IsString ? "Latin1_General_CI_AS" : null) };
                Exec(conn, "INSERT INTO sys_syscolumns VALUES (@id, @colid, @name, @xtype, @length, @isnullable, @cdefault, @collation)", args);
                Exec(conn, "INSERT INTO sys_columns VALUES (@id, @colid, @name)", ("@id", t.Id), ("@colid", i + 1), ("@name", c.Name));
                if (c.DefaultId != 0)
                {
                    Exec(conn, "INSERT INTO sys_syscomments VALUES (@id, @text)", ("@id", c.DefaultId), ("@text", c.Default));
                    Exec(conn, "INSERT INTO sysobjects VALUES (@id, @name, 'D', 'D', @table)", ("@id", c.DefaultId), ("@name", c.DefaultName), ("@table", t.Id));
                    Exec(conn, "INSERT INTO sys_default_constraints VALUES (@id, @name, @table, @colid, @text)",
                        ("@id", c.DefaultId), ("@name", c.DefaultName), ("@table", t.Id), ("@colid", i + 1), ("@text", c.Default));
                }
            }
            // Only declared indexes get a row. A table without a clustered index has no index_id 0
            // HEAP row here, unlike SQL Server's sys.indexes and sysindexes.
            foreach (var x in t.Indexes)
            {
                // ignore_dup_key, is_unique_constraint and is_disabled are always 0 here, where
                // SQL Server reports each index's real settings.
                Exec(conn, "INSERT INTO sys_indexes VALUES (@id, @name, @indid, @type, @desc, @unique, 0, @pk, 0, 0)",
                    ("@id", t.Id), ("@name", x.Name), ("@indid", x.Id), ("@type", x.Clustered ? 1 : 2), ("@desc", x.Clustered ? "CLUSTERED" : "NONCLUSTERED"),
                    ("@unique", x.Unique || x.PrimaryKey ? 1 : 0), ("@pk", x.PrimaryKey ? 1 : 0));
                for (int k = 0; k < x.Keys.Count; k++)
                {
                    int colid = t.Columns.FindIndex(c => c.Name.Equals(x.Keys[k].Column, StringComparison.OrdinalIgnoreCase)) + 1;
                    Exec(conn, "INSERT INTO sys_sysindexkeys VALUES (@id, @indid, @colid, @keyno)", ("@id", t.Id), ("@indid", x.Id), ("@colid", colid), ("@keyno", k + 1));
                    Exec(conn, "INSERT INTO sys_index_columns VALUES (@id, @indid, @k, @colid, @k, @desc)",
                        ("@id", t.Id), ("@indid", x.Id), ("@k", k + 1), ("@colid", colid), ("@desc", x.Keys[k].Descending ? 1 : 0));
                }
            }
        }
        foreach (var type in TypeIds)
            Exec(conn, "INSERT INTO sys_types VALUES (@name, @id, @id)", ("@name", type.Key), ("@id", type.Value));
        Exec(conn, "INSERT INTO sys_types VALUES ('sysname', 231, 256)");
        // The old catalog: status bit 2 marks a unique index, 2048 a primary key.
        Exec(conn, "INSERT INTO syscolumns SELECT * FROM sys_syscolumns");
        Exec(conn, "INSERT INTO systypes SELECT name, system_type_id FROM sys_types");
        Exec(conn, "INSERT INTO syscomments SELECT * FROM sys_syscomments");
        Exec(conn, "INSERT INTO sysindexes SELECT object_id, index_id, name, 2 * is_unique + 2048 * is_primary_key FROM sys_indexes");
        Exec(conn, "INSERT INTO sysindexkeys SELECT * FROM sys_sysindexkeys");
        string file = server.PathOf(database);
        Exec(conn, "INSERT INTO sys_database_files VALUES (1, 0, 'ROWS', @name, @path)", ("@name", database), ("@path", file));
        Exec(conn, "INSERT INTO sys_database_files VALUES (2, 1, 'LOG', @name, @path)", ("@name", database + "_log"), ("@path", Path.ChangeExtension(file, ".ldf")));
        var snap = server.Snapshot();
        foreach (var p in snap.processes) Exec(conn, "INSERT INTO sysprocesses VALUES (@spid, @dbid)", ("@spid", p.spid), ("@dbid", p.dbid));
        foreach (var d in snap.databases) Exec(conn, "INSERT INTO sysdatabases VALUES (@dbid, @name)", ("@dbid", d.dbid), ("@name", d.name));
    }

    /// <summary>The SQLite declaration of a column.</summary>
    static string Declare(Column c)
    {
        var s = new StringBuilder("[" + c.Name + "] ");
        s.Append(c.Type);
        // SQLite does not enforce the length written here, so a longer value is stored whole. SQL
        // Server by default rejects it with a truncation error.
        if (c.Length > 0 && (c.SqlType.IsString || c.SqlType.IsBinary) && c.Type is not ("text" or "ntext" or "image"))
            s.Append("(" + c.Length.ToString(CultureInfo.InvariantCulture) + ")");
        if (c.Type is "decimal" or "numeric") s.Append("(" + c.Precision + "," + c.Scale + ")");
        // SQLite's NOCASE folds only ASCII letters, so 'É' and 'é' still compare unequal. A
        // case-insensitive SQL Server collation treats them as equal.
        if (c.SqlType.IsString || c.Type == "uniqueidentifier") s.Append(" COLLATE NOCASE");
        if (!c.Nullable) s.Append(" NOT NULL");
        if (c.Default != null) s.Append(" DEFAULT (" + Sql.ToSqlite(c.Default) + ")");
        return s.ToString();
    }

    /// <summary>Creates the SQLite table of t, with its key and indexes, copying the rows of the old table when there is one.</summary>
    public void Build(SqliteConnection conn, Table t, string oldName = null)
    {
        var pk = t.Indexes.FirstOrDefault(x => x.PrimaryKey);
        var defs = t.Columns.Select(Declare).ToList();
        if (pk != null) defs.Add("PRIMARY KEY (" + string.Join(", ", pk.Keys.Select(k => "[" + k.Column + "]")) + ")");
        string target = oldName == null ? t.Name : "__rebuild";
        Exec(conn, "CREATE TABLE [" + target + "] (" + string.Join(", ", defs) + ")");
        if (oldName != null)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM [" + oldName + "] LIMIT 0";
                using var r = cmd.ExecuteReader();
                var old = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToList();
                var common = t.Columns.Where(c => old.Contains(c.Name, StringComparer.OrdinalIgnoreCase)).Select(c => "[" + c.Name + "]").ToList();
                r.Close();
                if (common.Count > 0)
                    Exec(conn, "INSERT INTO __rebuild (" + string.Join(", ", common) + ") SELECT " + string.Join(", ", common) + " FROM [" + oldName + "]");
            }
            Exec(conn, "DROP TABLE [" + oldName + "]");
            Exec(conn, "ALTER TABLE __rebuild RENAME TO [" + t.Name + "]");
        }
        foreach (var x in t.Indexes.Where(x => !x.PrimaryKey))
            CreateIndex(conn, t, x);
        Save(conn);
    }

    public void Rebuild(SqliteConnection conn, Table t) => Build(conn, t, t.Name);

    public static void CreateIndex(SqliteConnection conn, Table t, Index x)
    {
        Exec(conn, "CREATE " + (x.Unique ? "UNIQUE " : "") + "INDEX [" + t.Name + "." + x.Name + "] ON [" + t.Name + "] (" +
            string.Join(", ", x.Keys.Select(k => "[" + k.Column + "]" + (k.Descending ? " DESC" : ""))) + ")");
    }

    /// <summary>SQL Server's text of a default: numbers in two pairs of brackets, the rest in one.</summary>
    public static string DefaultText(string expr)
    {
        string e = expr.Trim();
        while (e.StartsWith("(") && e.EndsWith(")") && Balanced(e.Substring(1, e.Length - 2))) e = e.Substring(1, e.Length - 2).Trim();
        return double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? "((" + e + "))" : "(" + e + ")";
    }

    static bool Balanced(string s)
    {
        int depth = 0;
        bool quote = false;
        foreach (char ch in s)
        {
            if (ch == '\'') quote = !quote;
            else if (!quote && ch == '(') depth++;
            else if (!quote && ch == ')' && --depth < 0) return false;
        }
        return depth == 0;
    }
}
