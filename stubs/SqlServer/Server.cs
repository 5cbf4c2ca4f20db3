// Stand-in for SQL Server: the server's state. Databases are SQLite files: master.mdf in the data
// folder, and every other database at the path it was attached from, or made in the data folder
// by CREATE DATABASE and RESTORE. databases.txt keeps the list across restarts.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>
/// Keeps the database list and the table of live sessions under one lock. Each change to the list
/// is written to databases.txt at once. Join hands out rising spids from 51, and Kill takes a
/// session out of the table before telling it to stop. Opening master in the constructor creates
/// its file on first start.
/// </summary>
class Server
{
    public static long TransactionIds;
    public readonly string DataDir;
    public readonly string MachineName;
    public readonly bool Sql2000;

    readonly object _lock = new object();
    readonly List<(string name, string path, int dbid)> _databases = new List<(string, string, int)>();
    readonly Dictionary<int, Session> _sessions = new Dictionary<int, Session>();
    int _nextSpid = 51;

    public Server(string dataDir, string machineName, bool sql2000)
    {
        DataDir = Path.GetFullPath(dataDir);
        MachineName = machineName;
        Sql2000 = sql2000;
        Directory.CreateDirectory(DataDir);
        string list = Path.Combine(DataDir, "databases.txt");
        if (File.Exists(list))
            foreach (var line in File.ReadAllLines(list).Where(l => l.Length > 0))
            {
                var p = line.Split('\t');
                _databases.Add((p[0], p[1], int.Parse(p[2], CultureInfo.InvariantCulture)));
            }
        if (!_databases.Any(d => d.name.Equals("master", StringComparison.OrdinalIgnoreCase)))
        {
            _databases.Add(("master", Path.Combine(DataDir, "master.mdf"), 1));
            Save();
        }
        using (Open(PathOf("master"))) { }
    }

    void Save()
    {
        File.WriteAllLines(Path.Combine(DataDir, "databases.txt"), _databases.Select(d => d.name + "\t" + d.path + "\t" + d.dbid));
    }

    /// <summary>A Windows path as the client sends it, as a path of this machine.</summary>
    public static string LocalPath(string path)
    {
        return Path.GetFullPath(path.Replace('\\', '/'));
    }

    public static SqliteConnection Open(string path)
    {
        var conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false, DefaultTimeout = 60 }.ToString());
        conn.Open();
        Functions.Register(conn);
        return conn;
    }

    (string name, string path, int dbid)? Find(string name)
    {
        lock (_lock)
        {
            foreach (var d in _databases)
                if (d.name.Equals(name, StringComparison.OrdinalIgnoreCase)) return d;
            return null;
        }
    }

    public bool Exists(string name) => Find(name) != null;

    public string PathOf(string name)
    {
        var d = Find(name) ?? throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
        return d.path;
    }

    public string NameOf(string name) => Find(name)?.name ?? name;

    public void Register(string name, string path)
    {
        lock (_lock)
        {
            if (Exists(name)) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            int dbid = _databases.Count == 0 ? 1 : _databases.Max(d => d.dbid) + 1;
            _databases.Add((name, path, dbid));
            Save();
        }
    }

    public void Unregister(string name)
    {
        lock (_lock)
        {
            var d = Find(name) ?? throw new SqlError(15010, "The database '" + name + "' does not exist. Supply a valid database name.");
            if (d.name.Equals("master", StringComparison.OrdinalIgnoreCase)) throw new SqlError(3108, "Cannot detach database 'master'.");
            _databases.Remove(d);
            Save();
        }
    }

    public int Join(Session s)
    {
        lock (_lock)
        {
            int spid = _nextSpid++;
            _sessions[spid] = s;
            return spid;
        }
    }

    public void Leave(Session s)
    {
        lock (_lock) _sessions.Remove(s.Spid);
    }

    public void Kill(int spid)
    {
        Session s;
        lock (_lock)
        {
            if (!_sessions.TryGetValue(spid, out s)) throw new SqlError(6106, "Process ID " + spid + " is not an active process ID.");
            _sessions.Remove(spid);
        }
        s.Kill();
    }

    /// <summary>The sessions and databases, as master..sysprocesses and master..sysdatabases list them.</summary>
    public (List<(int spid, int dbid)> processes, List<(int dbid, string name)> databases) Snapshot()
    {
        lock (_lock)
        {
            var dbs = _databases.Select(d => (d.dbid, d.name)).ToList();
            var procs = _sessions.Values.Select(s => (s.Spid, dbs.FirstOrDefault(d => d.name.Equals(s.Database, StringComparison.OrdinalIgnoreCase)).dbid)).ToList();
            return (procs, dbs);
        }
    }
}
