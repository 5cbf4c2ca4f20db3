/*
 * Tests clsSincro.SincroStruttura, which reshapes slave tables to match the master, and
 * clsSincro.UpdateStrutturaLOG_Dispositivi. Each case builds databases that carry a release string
 * in table DBREL, runs Sync, and reads the catalog back. Columns renders each column as name,
 * type, length, an optional " null" and its default text. Indexes lists index name, uniqueness and
 * column in key order. Comparing these strings between master and slave checks types, lengths,
 * nullability, defaults, keys and indexes at once. Row reads check that data survives, and the
 * release strings decide whether the sync runs, is skipped or is refused.
 */
using System;
using System.Data;
using System.Linq;
using Updater.Dati;
using Xunit;

namespace Updater.Tests
{
    /// <summary>clsSincro.SincroStruttura and UpdateStrutturaLOG_Dispositivi changing tables through the catalog.</summary>
    public class SincroStrutturaTests
    {
        /// <summary>
        /// In ANAGRAFICA the master differs from the slave in several ways: NOTE is longer, STATO
        /// has default 1 without a named constraint, and column NUOVA replaces VECCHIA. The master
        /// also has table NUOVA_TAB with a newid() default and a secondary index. DBREL has no row
        /// here; each test appends its own release.
        /// </summary>
        const string Master =
            "CREATE TABLE DBREL (DBREL varchar(20) NOT NULL);" +
            "CREATE TABLE [ANAGRAFICA] ([ID] [int] NOT NULL, [NOME] [varchar](50) NOT NULL, [NOTE] [varchar](200) NULL, [STATO] [int] NOT NULL DEFAULT ((1)), [NUOVA] [varchar](20) NULL," +
            " CONSTRAINT [PK_ANAGRAFICA] PRIMARY KEY CLUSTERED ([ID] ASC));" +
            "CREATE TABLE [NUOVA_TAB] ([ID] [uniqueidentifier] NOT NULL DEFAULT (newid()), [CODICE] [varchar](10) NOT NULL, CONSTRAINT [PK_NUOVA_TAB] PRIMARY KEY CLUSTERED ([ID] ASC));" +
            "CREATE NONCLUSTERED INDEX [IX_NUOVA_TAB_CODICE] ON [NUOVA_TAB] ([CODICE] ASC);";

        /// <summary>
        /// The single slave row omits STATO, so it takes the slave default 0. Its NOTE and STATO
        /// values are read after the sync to check that existing data is kept.
        /// </summary>
        const string Slave =
            "CREATE TABLE DBREL (DBREL varchar(20) NOT NULL);" +
            "CREATE TABLE [ANAGRAFICA] ([ID] [int] NOT NULL, [NOME] [varchar](50) NOT NULL, [NOTE] [varchar](100) NULL, [STATO] [int] NOT NULL CONSTRAINT [DF_ANAGRAFICA_STATO] DEFAULT ((0)), [VECCHIA] [int] NULL," +
            " CONSTRAINT [PK_ANAGRAFICA] PRIMARY KEY CLUSTERED ([ID] ASC));" +
            "INSERT INTO ANAGRAFICA (ID, NOME, NOTE, VECCHIA) VALUES (1, 'Uno', 'nota', 5);";

        /// <summary>
        /// The optional StandIn lets a test aim the sync at another server instance. The release
        /// table is passed by name, and already comes back true when both databases carry the same
        /// release.
        /// </summary>
        static bool Sync(string master, string slave, out string msg, out bool already, StandIn sql = null)
        {
            sql = sql ?? StandIn.Default;
            return clsSincro.SincroStruttura(sql.Conn(master), sql.Conn(slave), "DBREL", clsSincro.DBTipo.MSSQL, out msg, out already);
        }

        static string[] Indexes(string db, string table)
        {
            return StandIn.Default.Query(db, "SELECT i.name, i.is_unique, c.name FROM sys.indexes i INNER JOIN sys.index_columns k ON k.object_id = i.object_id AND k.index_id = i.index_id" +
                " INNER JOIN sys.columns c ON c.object_id = k.object_id AND c.column_id = k.column_id INNER JOIN sysobjects o ON o.id = i.object_id WHERE o.name = @p0 ORDER BY i.name, k.key_ordinal", table)
                .Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[2]).ToArray();
        }

        /// <summary>
        /// Example: a nullable varchar(200) NOTE with no default gives "NOTE varchar(200) null",
        /// and STATO int NOT NULL with default ((1)) gives "STATO int(4) ((1))". sysname shares its
        /// system type id with nvarchar, so without the sysname filter each nvarchar column would
        /// be listed twice.
        /// </summary>
        static string[] Columns(string db, string table)
        {
            return StandIn.Default.Query(db, "SELECT a.name, b.name AS tipo, a.length, a.isnullable, c.text AS def FROM sys.syscolumns AS a INNER JOIN sys.types AS b ON a.xtype = b.system_type_id" +
                " LEFT OUTER JOIN sys.syscomments AS c ON a.cdefault = c.id INNER JOIN sysobjects o ON o.id = a.id WHERE o.name = @p0 AND b.name <> 'sysname' ORDER BY a.colid", table)
                .Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + "(" + r[2] + ")" + (r[3].ToString() == "1" ? " null" : "") + (r[4] is DBNull ? "" : " " + r[4])).ToArray();
        }

        [Fact]
        public void BringsTheSlaveToTheMaster()
        {
            // The slave's 2.4.9 is older than the master's 2.5.0, so the sync has to run and
            // already stays false.
            string master = StandIn.Default.NewDatabase(Master + "INSERT INTO DBREL VALUES ('2.5.0');");
            string slave = StandIn.Default.NewDatabase(Slave + "INSERT INTO DBREL VALUES ('2.4.9');");
            string msg; bool already;
            Assert.True(Sync(master, slave, out msg, out already), msg);
            Assert.False(already);

            // VECCHIA is gone, NUOVA is added at the end, NOTE is widened to 200, and STATO now
            // carries the master's default ((1)).
            Assert.Equal(new[] { "ID int(4)", "NOME varchar(50)", "NOTE varchar(200) null", "STATO int(4) ((1))", "NUOVA varchar(20) null" }, Columns(slave, "ANAGRAFICA"));
            // NUOVA_TAB did not exist in the slave; it is created with its newid() default, and a
            // uniqueidentifier reads back with length 16.
            Assert.Equal(new[] { "ID uniqueidentifier(16) (newid())", "CODICE varchar(10)" }, Columns(slave, "NUOVA_TAB"));
            var indexes = StandIn.Default.Query(slave, "SELECT i.name, i.is_primary_key, i.type_desc FROM sys.indexes i INNER JOIN sysobjects o ON o.id = i.object_id WHERE o.name = 'NUOVA_TAB' ORDER BY i.name")
                .Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[2]).ToArray();
            // The new table gets its primary key as a clustered index and its secondary index as
            // nonclustered, as in the master.
            Assert.Equal(new[] { "IX_NUOVA_TAB_CODICE False NONCLUSTERED", "PK_NUOVA_TAB True CLUSTERED" }, indexes);
            var row = StandIn.Default.Query(slave, "SELECT * FROM ANAGRAFICA").Rows[0];
            Assert.Equal("nota", row["NOTE"]);
            // STATO stays 0 although its default became 1: existing values are kept, and only the
            // default for new rows changes.
            Assert.Equal(0, row["STATO"]);
        }

        [Fact]
        public void KeepsTypesLengthsKeysAndIndexes()
        {
            // The master's MISURE has a two-column key, nvarchar(max) and varbinary(50) columns.
            // NUOVA exists only in the master and has a unique two-column index and fixed-length
            // types. CHIAVI has a COD of length 10, and COD is part of its key.
            string master = StandIn.Default.NewDatabase("CREATE TABLE DBREL (DBREL varchar(20) NOT NULL); INSERT INTO DBREL VALUES ('2.5.0');" +
                "CREATE TABLE [MISURE] ([ID] [int] NOT NULL, [CANALE] [int] NOT NULL, [VARIA] [varchar](10) NULL, [TESTO] [nvarchar](max) NOT NULL, [DATI] [varbinary](50) NULL," +
                " [ETICHETTA] [nvarchar](40) NULL, CONSTRAINT [PK_MISURE] PRIMARY KEY CLUSTERED ([ID] ASC, [CANALE] ASC));" +
                "CREATE TABLE [NUOVA] ([ID] [int] NOT NULL, [A] [int] NULL, [B] [int] NULL, [C] [int] NULL, [SIGLA] [nchar](5) NULL, [NOTA] [nvarchar](30) NULL, [MEMO] [text] NULL, [FIRMA] [binary](8) NULL," +
                " CONSTRAINT [PK_NUOVA] PRIMARY KEY CLUSTERED ([ID] ASC));" +
                "CREATE UNIQUE NONCLUSTERED INDEX [IX_NUOVA_AC] ON [NUOVA] ([A] ASC, [C] ASC); CREATE NONCLUSTERED INDEX [IX_NUOVA_B] ON [NUOVA] ([B] ASC);" +
                "CREATE TABLE [CHIAVI] ([NUM] [int] NOT NULL, [COD] [varchar](10) NOT NULL, CONSTRAINT [PK_CHIAVI] PRIMARY KEY CLUSTERED ([NUM] ASC, [COD] ASC));");
            // Against the master, the slave's MISURE has no key, an int VARIA, a nullable TESTO, a
            // shorter DATI, an extra VECCHIA column and an index the master lacks. Its CHIAVI
            // differs only by COD length inside the primary key.
            string slave = StandIn.Default.NewDatabase("CREATE TABLE DBREL (DBREL varchar(20) NOT NULL); INSERT INTO DBREL VALUES ('2.4.9');" +
                "CREATE TABLE [MISURE] ([ID] [int] NOT NULL, [CANALE] [int] NOT NULL, [VARIA] [int] NULL, [TESTO] [nvarchar](max) NULL, [DATI] [varbinary](20) NULL, [VECCHIA] [nvarchar](20) NULL);" +
                "CREATE NONCLUSTERED INDEX [IX_MISURE_CANALE] ON [MISURE] ([CANALE] ASC);" +
                "INSERT INTO MISURE (ID, CANALE, VARIA, TESTO) VALUES (1, 2, 5, 'testo');" +
                "CREATE TABLE [CHIAVI] ([NUM] [int] NOT NULL, [COD] [varchar](5) NOT NULL, CONSTRAINT [PK_CHIAVI] PRIMARY KEY CLUSTERED ([NUM] ASC, [COD] ASC));");
            string msg; bool already;
            Assert.True(Sync(master, slave, out msg, out already), msg);

            foreach (var table in new[] { "MISURE", "NUOVA", "CHIAVI" })
            {
                // Every listed table must match the master line for line, so IX_MISURE_CANALE has
                // to be dropped and PK_MISURE created.
                Assert.Equal(Columns(master, table), Columns(slave, table));
                Assert.Equal(Indexes(master, table), Indexes(slave, table));
            }
            // The slave's TESTO value survives the table's change from nullable to NOT NULL.
            Assert.Equal("testo", StandIn.Default.Query(slave, "SELECT TESTO FROM MISURE").Rows[0][0]);
        }

        [Fact]
        public void WorksOnTheOlderServer()
        {
            // A separate server started with version "2000" must reach the same result. Here the
            // default is read through syscolumns and syscomments without the sys prefix.
            var old = new StandIn(null, "2000");
            string master = old.NewDatabase(Master + "INSERT INTO DBREL VALUES ('2.5.0');");
            string slave = old.NewDatabase(Slave + "INSERT INTO DBREL VALUES ('2.4.9');");
            string msg; bool already;
            Assert.True(Sync(master, slave, out msg, out already, old), msg);
            var stato = old.Query(slave, "SELECT c.text FROM syscolumns a INNER JOIN syscomments c ON a.cdefault = c.id INNER JOIN sysobjects o ON o.id = a.id" +
                " WHERE o.name = 'ANAGRAFICA' AND a.name = 'STATO'");
            // STATO's default has moved from the slave's ((0)) to the master's ((1)).
            Assert.Equal("((1))", stato.Rows[0][0]);
        }

        [Fact]
        public void RefusesADowngradeOrAMissingReleaseAndSkipsTheSameRelease()
        {
            string master = StandIn.Default.NewDatabase(Master + "INSERT INTO DBREL VALUES ('2.5.0');");
            string msg; bool already;
            // The slave's 2.5.1 is newer than the master's 2.5.0: the sync returns false with this
            // exact message, and VECCHIA is still present, so nothing changed.
            string newer = StandIn.Default.NewDatabase(Slave + "INSERT INTO DBREL VALUES ('2.5.1');");
            Assert.False(Sync(master, newer, out msg, out already));
            Assert.Equal("ERROR: try to DB downgrade!", msg);
            Assert.Contains("VECCHIA int(4) null", Columns(newer, "ANAGRAFICA"));

            // An equal release returns true with already set, and the slave's structure is left as
            // it was.
            string same = StandIn.Default.NewDatabase(Slave + "INSERT INTO DBREL VALUES ('2.5.0');");
            Assert.True(Sync(master, same, out msg, out already));
            Assert.True(already);
            Assert.Contains("VECCHIA int(4) null", Columns(same, "ANAGRAFICA"));

            // A slave whose DBREL table has no row fails with its own message.
            string empty = StandIn.Default.NewDatabase(Slave);
            Assert.False(Sync(master, empty, out msg, out already));
            Assert.Equal("ERROR: dbrel indefined", msg);
        }

        [Fact]
        public void LogDispositiviGetsNRAndItsKey()
        {
            // LOG_DISPOSITIVI starts with key (IDDISPOSITIVO, DATA) and one row; the three GUIDs
            // fill @p0 to @p2.
            string db = StandIn.Default.NewDatabase(
                "CREATE TABLE LOG_DISPOSITIVI (IDDISPOSITIVO uniqueidentifier NOT NULL, DATA datetime NOT NULL CONSTRAINT DF_LOG_DISPOSITIVI_DATA DEFAULT (getdate()), IDMODULO uniqueidentifier NOT NULL," +
                " IDNODO uniqueidentifier NOT NULL, PORTA varchar(10) NOT NULL, INDIRIZZO_NR int NOT NULL, DESCRI varchar(500) NULL, STATO varchar(10) NULL, MAILSEND bit NULL," +
                " CONSTRAINT PK_LOG_DISPOSITIVI_1 PRIMARY KEY CLUSTERED (IDDISPOSITIVO, DATA));" +
                "INSERT INTO LOG_DISPOSITIVI (IDDISPOSITIVO, DATA, IDMODULO, IDNODO, PORTA, INDIRIZZO_NR, DESCRI) VALUES (@p0, '2020-05-01 10:00:00.000', @p1, @p2, 'COM1', 3, 'allarme');",
                Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());

            Assert.True(clsSincro.UpdateStrutturaLOG_Dispositivi(StandIn.Default.Conn(db)));

            var key = StandIn.Default.Query(db, "SELECT i.name, c.name FROM sys.indexes i INNER JOIN sys.index_columns k ON k.object_id = i.object_id AND k.index_id = i.index_id" +
                " INNER JOIN sys.columns c ON c.object_id = k.object_id AND c.column_id = k.column_id WHERE i.is_primary_key = 1 ORDER BY k.key_ordinal")
                .Rows.Cast<DataRow>().Select(r => r[0] + "." + r[1]).ToArray();
            // NR is added as the third key column while the key keeps its name
            // PK_LOG_DISPOSITIVI_1.
            Assert.Equal(new[] { "PK_LOG_DISPOSITIVI_1.IDDISPOSITIVO", "PK_LOG_DISPOSITIVI_1.DATA", "PK_LOG_DISPOSITIVI_1.NR" }, key);
            var row = StandIn.Default.Query(db, "SELECT DESCRI, NR FROM LOG_DISPOSITIVI").Rows.Cast<DataRow>().Single();
            Assert.Equal("allarme", row["DESCRI"]);
            // The existing row keeps DESCRI and gets NR 0.
            Assert.Equal(0, row["NR"]);
        }
    }
}
