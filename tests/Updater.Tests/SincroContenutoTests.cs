/*
 * Tests clsSincro.SincroContenuto by building a fresh master and slave database for each case from
 * the shared VARIABILI schema, running one sync and reading back the slave's rows. Run seeds the
 * master with IDs 1 and 2 and the slave with IDs 1 and 3. That gives each mode an overlapping row,
 * a master-only row and a slave-only row, so their outcomes can be told apart. The two failing
 * cases check three things: the call returns false, msg says why, and the slave's single row is
 * still there afterwards.
 */
using System.Data;
using System.Linq;
using Updater.Dati;
using Xunit;

namespace Updater.Tests
{
    /// <summary>clsSincro.SincroContenuto copying one table's rows from a master to a slave database.</summary>
    public class SincroContenutoTests
    {
        const string Schema = "CREATE TABLE [VARIABILI] ([ID] [int] NOT NULL, [NOME] [varchar](50) NULL, [UM] [varchar](10) NULL, [ATTIVA] [bit] NULL, CONSTRAINT [PK_VARIABILI] PRIMARY KEY CLUSTERED ([ID] ASC));";

        /// <summary>
        /// Passes ID as the sync key and the caller's mode and column list. It returns the slave
        /// rows ordered by ID as "ID:NOME:UM:ATTIVA", so assertions compare position by position;
        /// for example, the slave's first row starts as "1:Temp:F:False", because a bit column
        /// reads back as a bool.
        /// </summary>
        static string[] Run(clsSincro.DBUpdate mode, string[] colsToUpdate, out bool ok, out string msg)
        {
            string master = StandIn.Default.NewDatabase(Schema + "INSERT INTO VARIABILI VALUES (1, 'Temperatura', 'C', 1); INSERT INTO VARIABILI VALUES (2, 'Umidita', '%', 1);");
            string slave = StandIn.Default.NewDatabase(Schema + "INSERT INTO VARIABILI VALUES (1, 'Temp', 'F', 0); INSERT INTO VARIABILI VALUES (3, 'Locale', 'x', 1);");
            ok = clsSincro.SincroContenuto(StandIn.Default.Conn(master), StandIn.Default.Conn(slave), "VARIABILI", clsSincro.DBTipo.MSSQL, mode, new[] { "ID" }, colsToUpdate, out msg);
            return StandIn.Default.Query(slave, "SELECT ID, NOME, UM, ATTIVA FROM VARIABILI ORDER BY ID").Rows.Cast<DataRow>()
                .Select(r => r["ID"] + ":" + r["NOME"] + ":" + r["UM"] + ":" + r["ATTIVA"]).ToArray();
        }

        [Fact]
        public void AddInsertsOnlyMissingRows()
        {
            bool ok; string msg;
            // In add mode the overlapping row 1 keeps every slave value even though NOME is
            // listed, master row 2 is inserted, and slave-only row 3 survives.
            var rows = Run(clsSincro.DBUpdate.add, new[] { "NOME" }, out ok, out msg);
            Assert.True(ok, msg);
            Assert.Equal(new[] { "1:Temp:F:False", "2:Umidita:%:True", "3:Locale:x:True" }, rows);
        }

        [Fact]
        public void AddUpdateOverwritesOnlyTheListedColumns()
        {
            bool ok; string msg;
            // Row 1 takes NOME "Temperatura" and ATTIVA True from the master but keeps UM "F",
            // because UM is not in the list.
            var rows = Run(clsSincro.DBUpdate.add_update, new[] { "NOME", "ATTIVA" }, out ok, out msg);
            Assert.True(ok, msg);
            Assert.Equal(new[] { "1:Temperatura:F:True", "2:Umidita:%:True", "3:Locale:x:True" }, rows);
        }

        [Fact]
        public void SubstituteReplacesEveryRow()
        {
            bool ok; string msg;
            // Slave-only row 3 disappears and row 1 takes every master value, so the slave ends as
            // an exact copy of the master's rows.
            var rows = Run(clsSincro.DBUpdate.substitute, new string[0], out ok, out msg);
            Assert.True(ok, msg);
            Assert.Equal(new[] { "1:Temperatura:C:True", "2:Umidita:%:True" }, rows);
        }

        [Fact]
        public void ADuplicateKeyFailsAndRollsBack()
        {
            // The key given to the sync is not the table's key: NOME repeats, so the insert of a
            // second row with ID 1 breaks PK_VARIABILI and nothing is written.
            string master = StandIn.Default.NewDatabase(Schema + "INSERT INTO VARIABILI VALUES (1, 'A', 'C', 1); INSERT INTO VARIABILI VALUES (2, 'B', 'C', 1);");
            string slave = StandIn.Default.NewDatabase(Schema + "INSERT INTO VARIABILI VALUES (1, 'Z', 'C', 1);");
            string msg;
            // With NOME as the key, master rows 'A' and 'B' both count as missing in the slave,
            // which only has 'Z'. Inserting 'A' brings ID 1, which the slave already holds.
            bool ok = clsSincro.SincroContenuto(StandIn.Default.Conn(master), StandIn.Default.Conn(slave), "VARIABILI", clsSincro.DBTipo.MSSQL, clsSincro.DBUpdate.add, new[] { "NOME" }, new string[0], out msg);
            Assert.False(ok);
            Assert.NotEmpty(msg);
            // A count of 1 shows that row 'B' was not kept either, so the failed run writes
            // nothing at all.
            Assert.Equal(1, StandIn.Default.Query(slave, "SELECT * FROM VARIABILI").Rows.Count);
        }

        [Fact]
        public void AMissingMasterTableFails()
        {
            string master = StandIn.Default.NewDatabase("CREATE TABLE ALTRA (ID int NOT NULL);");
            string slave = StandIn.Default.NewDatabase(Schema + "INSERT INTO VARIABILI VALUES (1, 'Z', 'C', 1);");
            string msg;
            // Even in substitute mode the slave's row is still there afterwards, so a missing
            // master table stops the sync before the slave is changed.
            bool ok = clsSincro.SincroContenuto(StandIn.Default.Conn(master), StandIn.Default.Conn(slave), "VARIABILI", clsSincro.DBTipo.MSSQL, clsSincro.DBUpdate.substitute, new[] { "ID" }, new string[0], out msg);
            Assert.False(ok);
            Assert.Contains("VARIABILI", msg);
            Assert.Equal(1, StandIn.Default.Query(slave, "SELECT * FROM VARIABILI").Rows.Count);
        }
    }
}
