/*
 * Tests updates tied to single releases: clsCheckCorrectLimits.CheckLimits_rel20110701,
 * clsSpecificUpdate.Update_20140920 and clsSpecificUpdate.Update_20230901. Each case builds a
 * small database, runs one update on it and reads tables back. The checks show whether the change
 * happened, and whether it happened only at the release it is tied to.
 */
using System;
using System.Data;
using System.Linq;
using Updater.Utilities;
using Xunit;

namespace Updater.Tests
{
    /// <summary>The dated updates: clsCheckCorrectLimits on 2011.07.01 databases and clsSpecificUpdate.</summary>
    public class SpecificUpdateTests
    {
        /// <summary>
        /// Shared by LimitsDatabase and the assertions, so each test can compare formulas with the
        /// IDs it inserted.
        /// </summary>
        static readonly Guid Modulo = Guid.NewGuid(), Dispositivo = Guid.NewGuid(), ModDett = Guid.NewGuid(), DispDett = Guid.NewGuid();

        /// <summary>
        /// Builds one device whose module detail row ModDett and device detail row DispDett share
        /// IDVAR 7. FORM_MIN and FORM_MAX point at ModDett through ID(...), for example "ID(" +
        /// ModDett + ")*2". Only the DBREL value changes between calls.
        /// </summary>
        static string LimitsDatabase(string rel)
        {
            return StandIn.Default.NewDatabase(
                "CREATE TABLE DBREL (DBREL varchar(20) NOT NULL);" +
                "CREATE TABLE DISPOSITIVI_CORRENTI (IDDISPOSITIVO uniqueidentifier NOT NULL PRIMARY KEY, IDMODULO uniqueidentifier NOT NULL);" +
                "CREATE TABLE DISPOSITIVI_CORRENTI_DETTAGLIO (ID uniqueidentifier NOT NULL PRIMARY KEY, IDDISPOSITIVO uniqueidentifier NOT NULL, IDVAR int NOT NULL, FORM_MIN varchar(100) NULL, FORM_MAX varchar(100) NULL);" +
                "CREATE TABLE MODULI_DETTAGLIO (ID uniqueidentifier NOT NULL PRIMARY KEY, IDMODULO uniqueidentifier NOT NULL, IDVAR int NOT NULL);" +
                "INSERT INTO DBREL VALUES (@p0);" +
                "INSERT INTO DISPOSITIVI_CORRENTI VALUES (@p1, @p2);" +
                "INSERT INTO MODULI_DETTAGLIO VALUES (@p3, @p2, 7);" +
                "INSERT INTO DISPOSITIVI_CORRENTI_DETTAGLIO VALUES (@p4, @p1, 7, @p5, @p6);",
                rel, Dispositivo, Modulo, ModDett, DispDett, "ID(" + ModDett + ")*2", "ID(" + ModDett + ")+1");
        }

        [Fact]
        public void CheckLimitsRewritesFormulasOnlyAt20110701()
        {
            string db = LimitsDatabase("2011.07.01");
            // At release 2011.07.01 both formulas are rewritten to point at the matching device
            // detail row DispDett, and the rest of each formula is kept. The comparison ignores
            // case.
            new clsCheckCorrectLimits().CheckLimits_rel20110701(StandIn.Default.Conn(db));
            var row = StandIn.Default.Query(db, "SELECT FORM_MIN, FORM_MAX FROM DISPOSITIVI_CORRENTI_DETTAGLIO").Rows[0];
            Assert.Equal("ID(" + DispDett + ")*2", row["FORM_MIN"].ToString(), ignoreCase: true);
            Assert.Equal("ID(" + DispDett + ")+1", row["FORM_MAX"].ToString(), ignoreCase: true);

            // At 2011.07.02 the formula keeps pointing at ModDett.
            string other = LimitsDatabase("2011.07.02");
            new clsCheckCorrectLimits().CheckLimits_rel20110701(StandIn.Default.Conn(other));
            Assert.Equal("ID(" + ModDett + ")*2", StandIn.Default.Query(other, "SELECT FORM_MIN FROM DISPOSITIVI_CORRENTI_DETTAGLIO").Rows[0][0].ToString(), ignoreCase: true);
        }

        [Fact]
        public void Update20140920DropsTheCommandTablesBeforeThatRelease()
        {
            const string tables = "CREATE TABLE COMANDI_IN_ATTESA (ID int NOT NULL); CREATE TABLE COMANDI_LOG (ID int NOT NULL); CREATE TABLE DBREL (DBREL varchar(20) NOT NULL);";
            string before = StandIn.Default.NewDatabase(tables + "INSERT INTO DBREL VALUES ('2014.09.19');");
            string after = StandIn.Default.NewDatabase(tables + "INSERT INTO DBREL VALUES ('2014.09.20');");
            // The update runs on both databases; only the one at 2014.09.19 loses the two COMANDI
            // tables.
            new clsSpecificUpdate().Update_20140920(StandIn.Default.Conn(before));
            new clsSpecificUpdate().Update_20140920(StandIn.Default.Conn(after));
            Assert.Equal(new[] { "DBREL" }, Tables(before));
            Assert.Equal(new[] { "COMANDI_IN_ATTESA", "COMANDI_LOG", "DBREL" }, Tables(after));
        }

        /// <summary>
        /// xType 'U' selects user tables, returned by name in order.
        /// </summary>
        static string[] Tables(string db)
        {
            return StandIn.Default.Query(db, "select id, Name from sysobjects where xType='U' ORDER BY Name").Rows.Cast<DataRow>().Select(r => r["Name"].ToString()).ToArray();
        }

        [Fact]
        public void Update20230901MovesDayFlagsIntoExcludedSlots()
        {
            Guid lunVen = Guid.NewGuid(), soloFine = Guid.NewGuid(), senzaOre = Guid.NewGuid();
            // lunVen has Monday and Friday set with excluded hours 08:00-12:00. soloFine has only
            // Sunday, an empty start and an end of 07:00. senzaOre has FasceOrarieEsclusione 0 and
            // no hours. FasceGiornaliere is 1 for all three.
            string db = StandIn.Default.NewDatabase(
                "CREATE TABLE MAIL_DESTINATARI (IDDesti uniqueidentifier NOT NULL PRIMARY KEY, OraInizioEsclusione varchar(10) NULL, OraFineEsclusione varchar(10) NULL," +
                " Lunedì bit NULL, Martedì bit NULL, Mercoledì bit NULL, Giovedì bit NULL, Venerdì bit NULL, Sabato bit NULL, Domenica bit NULL, FasceOrarieEsclusione bit NULL, FasceGiornaliere bit NULL);" +
                "CREATE TABLE MAIL_DESTINATARI_FASCEORARIE_ESCLUSE (IDDestiDisable uniqueidentifier NOT NULL PRIMARY KEY, IDDesti uniqueidentifier NOT NULL," +
                " OraInizioEsclusione varchar(10) NULL, OraFineEsclusione varchar(10) NULL, GiornoSettimana varchar(10) NULL);" +
                "INSERT INTO MAIL_DESTINATARI VALUES (@p0, '08:00', '12:00', 1, 0, 0, 0, 1, 0, 0, 0, 1);" +
                "INSERT INTO MAIL_DESTINATARI VALUES (@p1, '', '07:00', 0, 0, 0, 0, 0, 0, 1, 0, 1);" +
                "INSERT INTO MAIL_DESTINATARI VALUES (@p2, NULL, NULL, 1, NULL, NULL, NULL, NULL, NULL, NULL, 0, 1);", lunVen, soloFine, senzaOre);

            // The release is passed as an argument; this database has no DBREL table.
            new clsSpecificUpdate().Update_20230901("2023.08.31", StandIn.Default.Conn(db));

            // Each slot is labelled by its owner; "?" marks any other owner, so a slot made for
            // senzaOre would break the comparison.
            var slots = StandIn.Default.Query(db, "SELECT IDDesti, OraInizioEsclusione, OraFineEsclusione, GiornoSettimana FROM MAIL_DESTINATARI_FASCEORARIE_ESCLUSE ORDER BY GiornoSettimana")
                .Rows.Cast<DataRow>().Select(r => (Guid)r[0] == lunVen ? "LV " + r[1] + "-" + r[2] + " " + r[3] : (Guid)r[0] == soloFine ? "SF " + r[1] + "-" + r[2] + " " + r[3] : "?").ToArray();
            // Sunday becomes GiornoSettimana "0", Monday "1" and Friday "5", and the empty start
            // becomes "00:00". The order follows GiornoSettimana.
            Assert.Equal(new[] { "SF 00:00-07:00 0", "LV 08:00-12:00 1", "LV 08:00-12:00 5" }, slots);

            var dest = StandIn.Default.Query(db, "SELECT * FROM MAIL_DESTINATARI").Rows.Cast<DataRow>().ToDictionary(r => (Guid)r["IDDesti"]);
            // For lunVen the day flags are cleared, FasceOrarieEsclusione is set, FasceGiornaliere
            // is cleared and the start hour is emptied.
            Assert.Equal(false, dest[lunVen]["Lunedì"]);
            Assert.Equal(false, dest[lunVen]["Venerdì"]);
            Assert.Equal(true, dest[lunVen]["FasceOrarieEsclusione"]);
            Assert.Equal(false, dest[lunVen]["FasceGiornaliere"]);
            Assert.Equal("", dest[lunVen]["OraInizioEsclusione"]);
            // senzaOre keeps its Monday flag and gets no excluded-hours flag or slot.
            Assert.Equal(true, dest[senzaOre]["Lunedì"]);
            Assert.Equal(false, dest[senzaOre]["FasceOrarieEsclusione"]);
        }
    }
}
