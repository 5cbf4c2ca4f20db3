// Stand-in for SQL Server: listens on 127.0.0.1, speaks TDS 7.x to SqlClient and keeps each
// database in one SQLite file. It serves only what the updater sends; it is no general SQL Server.
//
//   dotnet SqlServer.dll --port 14330 --data DIR [--machine-name NAME] [--version 2000] [--parent-pid PID]
//
// --data holds master.mdf, the files of the databases made with CREATE DATABASE or RESTORE, and
// databases.txt, the list of attached databases. --machine-name is what
// SERVERPROPERTY('MachineName') answers (this machine's name when not given). --version 2000
// makes it answer as SQL Server 2000: that @@version, the old catalog tables and no sys.* views.
// With --parent-pid the stand-in stops when that process ends.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 14330;
        string data = Path.Combine(Environment.CurrentDirectory, "data");
        string machine = Environment.MachineName;
        bool sql2000 = false;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--data": data = args[i + 1]; break;
                case "--machine-name": machine = args[i + 1]; break;
                case "--version": sql2000 = args[i + 1] == "2000"; break;
                case "--parent-pid": WatchParent(int.Parse(args[i + 1])); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }

        var server = new Server(data, machine, sql2000);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port + ", data in " + server.DataDir);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            var session = new Session(server, client);
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }

    static void WatchParent(int pid)
    {
        var parent = System.Diagnostics.Process.GetProcessById(pid);
        new Thread(() => { parent.WaitForExit(); Environment.Exit(0); }) { IsBackground = true }.Start();
    }
}
