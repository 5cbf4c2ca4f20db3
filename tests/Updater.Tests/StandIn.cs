/*
 * Starts a separate server process from SqlServer.dll on a free loopback port. Tests get
 * connection strings from it, plus helpers to create a database, run statements and fill a
 * DataTable. Default holds one instance created on first use; tests that need their own data, a
 * machine name or a version create another. The Exec and Query helpers each open and close their
 * own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Updater.Tests
{
    /// <summary>An instance of the SQL Server stand-in (stubs/SqlServer) on a free local port, stopped with the test run.</summary>
    class StandIn
    {
        static StandIn _default;
        /// <summary>
        /// Created on first use without locking; Ui.cs turns off parallel test runs for the
        /// assembly.
        /// </summary>
        public static StandIn Default { get { return _default ?? (_default = new StandIn(null)); } }

        public readonly int Port;

        public StandIn(string machineName, string version = null)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dll = Path.Combine(root, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll");
            // Port 0 lets the operating system pick a free port. The listener is stopped so the
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Hands the server the port, a fresh data folder, this process's id and, when given, a
            // machine name and a version.
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Port + " --data \"" + Ui.NewDir() + "\" --parent-pid " + Process.GetCurrentProcess().Id
                + (machineName == null ? "" : " --machine-name " + machineName) + (version == null ? "" : " --version " + version))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // Blocks until the server writes its first line of output.
            Process.Start(info).StandardOutput.ReadLine();
        }

        public string Conn(string database)
        {
            // A null database leaves out Initial Catalog; NewDatabase uses that form to issue
            // CREATE DATABASE, and the master-level queries rely on it too.
            return "Data Source=127.0.0.1," + Port + ";" + (database == null ? "" : "Initial Catalog=" + database + ";") + "User ID=sa;Password=x;Connect Timeout=5";
        }

        /// <summary>Makes a database with the given statements (values as @p0, @p1 ...) and returns its name.</summary>
        public string NewDatabase(string sql, params object[] values)
        {
            // "T" plus 12 hex characters, so the name starts with a letter and can be used
            // unquoted.
            string name = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Exec(null, "CREATE DATABASE " + name);
            Exec(name, sql, values);
            return name;
        }

        static SqlCommand Command(SqlConnection conn, string sql, object[] values)
        {
            var cmd = new SqlCommand(sql, conn);
            // Values bind by position: values[0] becomes @p0, values[1] becomes @p1, and so on.
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        public int Exec(string database, string sql, params object[] values)
        {
            using (var conn = new SqlConnection(Conn(database)))
            {
                conn.Open();
                return Command(conn, sql, values).ExecuteNonQuery();
            }
        }

        public DataTable Query(string database, string sql, params object[] values)
        {
            var dt = new DataTable();
            using (var conn = new SqlConnection(Conn(database)))
                new SqlDataAdapter(Command(conn, sql, values)).Fill(dt);
            return dt;
        }
    }
}
