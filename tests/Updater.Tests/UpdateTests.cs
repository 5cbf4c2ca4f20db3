using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Data;
using Updater.Utilities;
using Xunit;

namespace Updater.Tests
{
    /// <summary>The whole update, run from the main window's own handlers over the stand-ins.</summary>
    public class UpdateTests
    {
        readonly clsMessages _msg = new clsMessages("EN");

        static Version VersionOf(string exe)
        {
            return AssemblyName.GetAssemblyName(exe).Version;
        }

        [Fact]
        public void UpdatesAServerInstallation()
        {
            var sql = new StandIn(null);
            var p = new Package(sql, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0));
            p.Telenet("2023.09.01");
            using (var form = p.Window())
            {
                Ui.Update(form);
                Assert.True(_msg.GetMessage(_msg.MSG_END_OK) == Ui.Info(form), Ui.Log(form));
            }
            string backup = Path.Combine(p.Installation, "SYS_BACKUP");
            Assert.Equal(new Version(2023, 1, 0, 0), VersionOf(Path.Combine(backup, "TeleNet.exe")));
            Assert.False(File.Exists(Path.Combine(backup, "archivio.mdf")));
            Assert.True(File.Exists(Path.Combine(backup, "DB_BACKUP", "telenet.dat_bak")));
            Assert.Equal(new Version(2024, 1, 0, 0), VersionOf(Path.Combine(p.Installation, "TeleNet.exe")));
            Assert.True(File.Exists(Path.Combine(p.Installation, "Lingue.txt")));

            Assert.Equal("2024.01.15", sql.Query("TELENET", "SELECT DBREL FROM DBREL").Rows[0][0]);
            var rows = sql.Query("TELENET", "SELECT ID, NOME, UM FROM VARIABILI ORDER BY ID").Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[2]);
            Assert.Equal(new[] { "1 Temperatura C", "2 Umidita %" }, rows);
            Assert.Empty(sql.Query(null, "SELECT name FROM master..sysdatabases WHERE name = 'TELENET_MASTER'").Rows);
            Assert.Contains(_msg.GetMessage(_msg.MSG_END_OK), File.ReadAllText(Path.Combine(p.Installation, "Updater", "log.txt")));
        }
    }
}
