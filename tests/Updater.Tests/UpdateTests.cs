/*
 * End-to-end tests of the updater. Each test builds a Package from a StandIn and two TeleNet
 * versions, opens its window and presses Update through the window's handlers. It then checks the
 * status label, the log, files on disk and the TELENET database. Expected texts come from
 * clsMessages, so the checks follow the chosen language. The cases cover a server install, finding
 * the installation, closing a running TeleNet, a client on another machine, SD-card-only mode,
 * failures that end in Restore, and language, clipboard and close behaviour.
 */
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
        /// <summary>
        /// Expected texts in English unless a test builds its own clsMessages.
        /// </summary>
        readonly clsMessages _msg = new clsMessages("EN");

        static Version VersionOf(string exe)
        {
            // Reads the version from assembly metadata without loading the file.
            return AssemblyName.GetAssemblyName(exe).Version;
        }

        [Fact]
        public void UpdatesAServerInstallation()
        {
            // A separate StandIn, so this test's TELENET database is its own.
            var sql = new StandIn(null);
            var p = new Package(sql, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0));
            // The TELENET database starts at release 2023.09.01.
            p.Telenet("2023.09.01");
            using (var form = p.Window())
            {
                Ui.Update(form);
                // On failure the window's log is shown as the message.
                Assert.True(_msg.GetMessage(_msg.MSG_END_OK) == Ui.Info(form), Ui.Log(form));
            }
            string backup = Path.Combine(p.Installation, "SYS_BACKUP");
            // The backup keeps the old 2023 executable. The database is kept as
            // DB_BACKUP/telenet.dat_bak rather than archivio.mdf.
            Assert.Equal(new Version(2023, 1, 0, 0), VersionOf(Path.Combine(backup, "TeleNet.exe")));
            Assert.False(File.Exists(Path.Combine(backup, "archivio.mdf")));
            Assert.True(File.Exists(Path.Combine(backup, "DB_BACKUP", "telenet.dat_bak")));
            Assert.Equal(new Version(2024, 1, 0, 0), VersionOf(Path.Combine(p.Installation, "TeleNet.exe")));
            Assert.True(File.Exists(Path.Combine(p.Installation, "Lingue.txt")));

            // DBREL moves to 2024.01.15 and VARIABILI holds the new rows; TELENET_MASTER no longer
            // exists after the run.
            Assert.Equal("2024.01.15", sql.Query("TELENET", "SELECT DBREL FROM DBREL").Rows[0][0]);
            var rows = sql.Query("TELENET", "SELECT ID, NOME, UM FROM VARIABILI ORDER BY ID").Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[2]);
            Assert.Equal(new[] { "1 Temperatura C", "2 Umidita %" }, rows);
            Assert.Empty(sql.Query(null, "SELECT name FROM master..sysdatabases WHERE name = 'TELENET_MASTER'").Rows);
            Assert.Contains(_msg.GetMessage(_msg.MSG_END_OK), File.ReadAllText(Path.Combine(p.Installation, "Updater", "log.txt")));
        }
    
        [Fact]
        public void FindsTheInstallationFromThePathOrTheRegistryOrAsksForIt()
        {
            // SD-card-only mode leaves the server database as it is, so this test only exercises
            // the search for the installation.
            var p = new Package(StandIn.Default, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0), sdCardOnly: "S");
            using (var form = p.Window())
            {
                Ui.Update(form);
                // The typed path is used as it is.
                Assert.Contains(_msg.GetMessage(_msg.MSG_OK_FIND) + p.Installation, Ui.Log(form));
            }

            // The key name is the installation path with '|' as separator, ending in TeleNet.exe.
            // The path found this way is logged lowercased, with backslashes and a trailing
            // backslash.
            string key = @"Installer\Assemblies\" + p.Installation.Replace('/', '|') + "|TeleNet.exe";
            Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(key).Close();
            try
            {
                using (var form = p.Window(typePath: false))
                {
                    Ui.Update(form);
                    Assert.Contains(_msg.GetMessage(_msg.MSG_OK_FIND) + p.Installation.Replace('/', '\\').ToLower() + "\\", Ui.Log(form));
                }
            }
            finally
            {
                // Removed even when an assertion fails, so later runs do not find the installation
                // through it.
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKey(key);
            }

            // With no typed path and no registry key, the info shows MSG_NO_FIND, and the path box
            // and its button appear.
            using (var form = p.Window(typePath: false))
            {
                Ui.Update(form);
                Assert.Equal(_msg.GetMessage(_msg.MSG_NO_FIND), Ui.Info(form));
                Assert.True(Ui.Field<System.Windows.Forms.TextBox>(form, "wt_MainPath").Visible);
                Assert.True(Ui.Field<System.Windows.Forms.Button>(form, "btnMainPath").Visible);
            }
        }

        [Fact]
        public void ARunningTeleNetIsClosedBeforeTheUpdate()
        {
            string dir = Ui.NewDir();
            // A copy of /bin/sleep named TeleNet keeps a process of that name alive for 120
            // seconds.
            File.Copy("/bin/sleep", Path.Combine(dir, "TeleNet"));
            var teleNet = System.Diagnostics.Process.Start(Path.Combine(dir, "TeleNet"), "120");
            var p = new Package(StandIn.Default, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0), sdCardOnly: "S");
            using (var form = p.Window())
            {
                // A single click rather than Ui.Update: the update stops at the running-program
                // prompt and shows btnCloseApp.
                Ui.Click(form, "btnUpdate_Click");
                Assert.True(Ui.Field<System.Windows.Forms.Button>(form, "btnCloseApp").Visible);
                Assert.Equal(_msg.GetMessage(_msg.MSG_APPSTART), Ui.Info(form));
                Ui.Click(form, "btnCloseApp_Click");
                Ui.WaitWorker(form);
                // The TeleNet process ends within 5 seconds, and then the update finishes with
                // MSG_END_OK.
                Assert.True(teleNet.WaitForExit(5000));
                Assert.Equal(_msg.GetMessage(_msg.MSG_END_OK), Ui.Info(form));
            }
        }

        [Fact]
        public void AClientGetsOnlyTheProgramFiles()
        {
            // Machine name ALTRO-SERVER makes this installation a client: the program files are
            // updated, no DB_BACKUP is made and DBREL stays at 2023.09.01.
            var sql = new StandIn("ALTRO-SERVER");
            var p = new Package(sql, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0));
            p.Telenet("2023.09.01");
            using (var form = p.Window())
            {
                Ui.Update(form);
                Assert.Equal(_msg.GetMessage(_msg.MSG_END_OK), Ui.Info(form));
            }
            Assert.Equal(new Version(2024, 1, 0, 0), VersionOf(Path.Combine(p.Installation, "TeleNet.exe")));
            Assert.False(Directory.Exists(Path.Combine(p.Installation, "SYS_BACKUP", "DB_BACKUP")));
            Assert.Equal("2023.09.01", sql.Query("TELENET", "SELECT DBREL FROM DBREL").Rows[0][0]);

            // The datalogger DB made by the first run would need Jet, which Mono lacks.
            Directory.Delete(Path.Combine(p.Installation, "SDDb"), true);
            // A second run over the updated installation ends with MSG_TRYDOWN.
            using (var form = p.Window())
            {
                Ui.Update(form);
                Assert.Equal(_msg.GetMessage(_msg.MSG_TRYDOWN), Ui.Info(form));
            }
        }

        [Fact]
        public void SdCardOnlyMakesTheLocalDatabaseAndLeavesTheServer()
        {
            var sql = new StandIn(null);
            var p = new Package(sql, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0), sdCardOnly: "S");
            p.Telenet("2023.09.01");
            using (var form = p.Window())
            {
                Ui.Update(form);
                Assert.Equal(_msg.GetMessage(_msg.MSG_END_OK), Ui.Info(form));
            }
            // SDDb/SDTelenet.tnet holds the text "datalogger", while the server database and its
            // backup are untouched.
            Assert.Equal("datalogger", File.ReadAllText(Path.Combine(p.Installation, "SDDb", "SDTelenet.tnet")));
            Assert.False(Directory.Exists(Path.Combine(p.Installation, "SYS_BACKUP", "DB_BACKUP")));
            Assert.Equal("2023.09.01", sql.Query("TELENET", "SELECT DBREL FROM DBREL").Rows[0][0]);
        }

        [Fact]
        public void AFailingDatabaseStepEndsInRestore()
        {
            var sql = new StandIn(null);
            var p = new Package(sql, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0));
            // The database's 2025.01.01 is newer than the package's, so the structure sync refuses
            // it as a downgrade.
            p.Telenet("2025.01.01");
            using (var form = p.Window())
            {
                Ui.Update(form);
                string log = Ui.Log(form);
                Assert.Contains(_msg.GetMessage(_msg.MSG_ERR) + "ERROR: try to DB downgrade!", log);
                Assert.Contains(_msg.GetMessage(_msg.MSG_RESTORE_DB), log);
                Assert.Contains("DB Restore Error 3: ", log);
                // The same status image index is checked in both failing runs.
                Assert.Equal(5, Ui.Field<System.Windows.Forms.Label>(form, "img").ImageIndex);
            }
            // The database keeps release 2025.01.01.
            Assert.Equal("2025.01.01", sql.Query("TELENET", "SELECT DBREL FROM DBREL").Rows[0][0]);

            // The new program files cannot be copied (a file stands where a folder goes): the
            // database steps that follow succeed, and still the update ends in Restore.
            p = new Package(new StandIn(null), new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0));
            p.Telenet("2023.09.01");
            // The package carries a Lingue folder where the installation already has a file named
            // Lingue, so the copy of the program files fails.
            Directory.CreateDirectory(Path.Combine(p.Dir, "EXE", "Lingue"));
            File.WriteAllText(Path.Combine(p.Dir, "EXE", "Lingue", "it.txt"), "nuova");
            File.WriteAllText(Path.Combine(p.Installation, "Lingue"), "vecchia");
            using (var form = p.Window())
            {
                Ui.Update(form);
                string log = Ui.Log(form);
                Assert.Contains(_msg.GetMessage(_msg.MSG_RESTORE_DB), log);
                Assert.DoesNotContain(_msg.GetMessage(_msg.MSG_END_OK), log);
                Assert.Equal(5, Ui.Field<System.Windows.Forms.Label>(form, "img").ImageIndex);
            }
        }

        [Fact]
        public void LanguageClipboardAndClose()
        {
            // Italian messages are expected in the info label and the Update tooltip.
            var p = new Package(StandIn.Default, new Version(2023, 1, 0, 0), new Version(2024, 1, 0, 0), lingua: "IT", sdCardOnly: "S");
            var it = new clsMessages("IT");
            var form = p.Window();
            Ui.Update(form);
            Assert.Equal(it.GetMessage(it.MSG_END_OK), Ui.Info(form));
            Assert.Equal(it.GetMessage("UPDATE"), Ui.Field<System.Windows.Forms.ToolTip>(form, "wt_toolTip").GetToolTip(Ui.Field<System.Windows.Forms.Button>(form, "btnUpdate")));

            Ui.Click(form, "btnCopy_Click");
            // btnCopy puts the log text on the clipboard.
            Assert.Equal(Ui.Log(form), System.Windows.Forms.Clipboard.GetText());

            // While Abilita(false) is in effect, btnClose leaves the window open; after
            // Abilita(true) it closes and disposes it.
            Ui.Call(form, "Abilita", false);
            Ui.Click(form, "btnClose_Click");
            Assert.False(form.IsDisposed);
            Ui.Call(form, "Abilita", true);
            Ui.Click(form, "btnClose_Click");
            Assert.True(form.IsDisposed);
        }
    }
}
