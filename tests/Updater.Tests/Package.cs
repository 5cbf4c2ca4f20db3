using System;
using System.IO;

namespace Updater.Tests
{
    /// <summary>An update package (the updater's working folder) and an installation, laid out as Main_Updater reads them.</summary>
    class Package
    {
        /// <summary>
        /// Both the master database and TELENET use this schema; VARIABILI is added separately
        /// because the two define it differently, and only the master has the UM column.
        /// </summary>
        public const string Schema =
            "CREATE TABLE DBREL (DBREL varchar(20) NOT NULL, CONSTRAINT PK_DBREL PRIMARY KEY (DBREL));" +
            "CREATE TABLE LOG_DISPOSITIVI (IDDISPOSITIVO uniqueidentifier NOT NULL, DATA datetime NOT NULL, NR int NOT NULL, DESCRI varchar(500) NULL," +
            " CONSTRAINT PK_LOG_DISPOSITIVI_1 PRIMARY KEY CLUSTERED (IDDISPOSITIVO, DATA, NR));";

        public readonly string Dir = Ui.NewDir();
        public readonly string Installation = Ui.NewDir();
        public readonly StandIn Sql;

        /// <summary>The package offers TeleNet <paramref name="offered"/> and a master database at release 2024.01.15.</summary>
        public Package(StandIn sql, Version installed, Version offered, string lingua = "EN", string sdCardOnly = "N")
        {
            Sql = sql;
            // "DB" and "db" both receive files; on a case-insensitive file system, which Windows
            // has by default, they are one folder.
            foreach (var d in new[] { "EXE", @"EXE/SYS_BACKUP", "DB", "db", "SDDb" }) Directory.CreateDirectory(Path.Combine(Dir, d));
            Ui.TeleNetExe(Path.Combine(Dir, "EXE"), offered);
            File.WriteAllText(Path.Combine(Dir, "EXE", "Lingue.txt"), "nuova");
            File.WriteAllText(Path.Combine(Dir, "EXE", "SYS_BACKUP", "nota.txt"), "pacchetto");
            File.WriteAllText(Path.Combine(Dir, "SDDb", "SDTelenetMASTER.tnet"), "datalogger");
            File.WriteAllText(Path.Combine(Dir, "SDDb", "cont.xml"), "<cont><tables><tbName>X</tbName><tbUpdate>0</tbUpdate></tables></cont>");
            File.WriteAllText(Path.Combine(Dir, "db", "cont.xml"),
                "<cont><tables><tbName>DBREL</tbName><tbUpdate>2</tbUpdate></tables><tables><tbName>VARIABILI</tbName><tbUpdate>1</tbUpdate></tables>" +
                "<cols><tbName>VARIABILI</tbName><colName>NOME</colName></cols><cols><tbName>VARIABILI</tbName><colName>UM</colName></cols>" +
                "<ids><tbName>DBREL</tbName><colName>DBREL</colName></ids><ids><tbName>VARIABILI</tbName><colName>ID</colName></ids></cont>");
            string master = sql.NewDatabase(Schema +
                "CREATE TABLE VARIABILI (ID int NOT NULL PRIMARY KEY, NOME varchar(50) NULL, UM varchar(10) NULL);" +
                "INSERT INTO DBREL VALUES ('2024.01.15'); INSERT INTO VARIABILI VALUES (1, 'Temperatura', 'C'); INSERT INTO VARIABILI VALUES (2, 'Umidita', '%');");
            sql.Exec(null, "BACKUP DATABASE " + master + " TO DISK = @p0", Path.Combine(Dir, "DB", "TELENET_MASTER.mdf"));
            File.WriteAllText(Path.Combine(Dir, "DB", "TELENET_MASTER.ldf"), "");

            Ui.TeleNetExe(Installation, installed);
            File.WriteAllText(Path.Combine(Installation, "archivio.mdf"), "dati");
            // The configuration names the TELENET database, which exists only after Telenet has
            // been called.
            Ui.Config(Installation, sql.Conn("TELENET"), lingua, sdCardOnly);
        }

        /// <summary>The installation's TELENET database at release <paramref name="rel"/>.</summary>
        public void Telenet(string rel)
        {
            Sql.Exec(null, "CREATE DATABASE TELENET");
            Sql.Exec("TELENET", Schema + "CREATE TABLE VARIABILI (ID int NOT NULL, NOME varchar(50) NULL, CONSTRAINT PK_VARIABILI PRIMARY KEY CLUSTERED (ID));" +
                "INSERT INTO DBREL VALUES (@p0); INSERT INTO VARIABILI VALUES (1, 'Temp');", rel);
        }

        /// <summary>The window, started from the package folder, past the licence choice.</summary>
        public Main_Updater Window(bool typePath = true)
        {
            Environment.CurrentDirectory = Dir;
            // With typePath false, null is passed instead of the installation path.
            return Ui.WindowFor(typePath ? Installation : null);
        }
    }
}
