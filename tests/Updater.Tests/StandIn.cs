using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Updater.Tests
{
    /// <summary>Starts the SQL Server stand-in (stubs/SqlServer) once for the test run, on a free local port.</summary>
    static class StandIn
    {
        static Process _process;
        public static int Port;
        public static string DataDir;

        public static void Start()
        {
            if (_process != null) return;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dll = Path.Combine(root, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            DataDir = Ui.NewDir();
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Port + " --data \"" + DataDir + "\" --parent-pid " + Process.GetCurrentProcess().Id)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            _process = Process.Start(info);
            _process.StandardOutput.ReadLine();
        }

        public static string Conn(string database)
        {
            Start();
            return "Data Source=127.0.0.1," + Port + ";" + (database == null ? "" : "Initial Catalog=" + database + ";") + "User ID=sa;Password=x;Connect Timeout=5";
        }

        /// <summary>Makes a new database with the given statements and returns its name.</summary>
        public static string NewDatabase(string sql)
        {
            string name = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Exec(null, "CREATE DATABASE " + name);
            if (sql != null) Exec(name, sql);
            return name;
        }

        public static int Exec(string database, string sql)
        {
            using (var conn = new SqlConnection(Conn(database)))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public static DataTable Query(string database, string sql)
        {
            var dt = new DataTable();
            using (var conn = new SqlConnection(Conn(database)))
                new SqlDataAdapter(sql, conn).Fill(dt);
            return dt;
        }
    }
}
