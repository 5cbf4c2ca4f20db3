/*
 * Shared constants for the updater: icon indexes, the main application's file and process names,
 * configuration file and key names, database type and names, extensions excluded from backup, and
 * OLE DB type codes.
 */
using System;
using System.Windows;
using System.Collections;
using System.Windows.Forms;

namespace Updater.Dati
{
    public class COSTANTI
    {
        /// <summary>
        /// The icon values are not in declaration order (OK is 2, UPDATE 3, SEARCH 4), so the
        /// numbers matter, not their position in this list.
        /// </summary>
        public const Int32 ICON_START = 0;
        public const Int32 ICON_LICENZE = 1;
        public const Int32 ICON_SEARCH = 4;
        public const Int32 ICON_UPDATE = 3;
        public const Int32 ICON_OK = 2;
        public const Int32 ICON_ERR = 5;

        public const String MAIN_APP = "TeleNet.exe";
        public const String MAIN_Process = "TeleNet";
        
        public const String MAIN_WSCONFIG = "TeleNet.exe.config";

        public const String CONFIG = "Configurazione.xml";
        public const String CONFIG_TABLE = "NODO";

        public const String KEY_CONN = "ConnString";
        public const String KEY_LANG = "LINGUA";
        public const String KEY_SRVNAME = "Server";
        public const String KEY_USR = "USRID";
        public const String KEY_PWD = "USRPWD";

        /// <summary>
        /// An enum value can be a const because enum members are compile-time constants.
        /// </summary>
        public const Updater.Dati.clsSincro.DBTipo DBTYPE = Updater.Dati.clsSincro.DBTipo.MSSQL;
        public const String DBName_MASTER = "TELENET_MASTER";
        public const String DBName = "TELENET";
        public const String DBREL_TableName = "DBREL";

        /// <summary>
        /// Each call builds a new ArrayList, so a caller that changes it affects no other caller;
        /// only lowercase and uppercase spellings are listed, so ".Mdf" is not in it.
        /// </summary>
        public static ArrayList EstensioniNoBackup()
        {
            ArrayList Ris = new ArrayList();
            Ris.Add(".mdf");
            Ris.Add(".ldf");
            Ris.Add(".MDF");
            Ris.Add(".LDF");
            return Ris;
        }

        /// <summary>
        /// Codici dei tipi OLE DB, come li riporta la colonna DATA_TYPE degli schema rowset.
        /// </summary>
        public enum OleDbType
        {
            /// <summary>
            /// Only these codes are named; casting any other DATA_TYPE value, such as 12, gives an
            /// unnamed OleDbType value rather than an error.
            /// </summary>
            SmallInt = 2,
            Integer = 3,
            Single = 4,
            Double = 5,
            Currency = 6,
            Date = 7,
            BSTR = 8,
            IDispatch = 9,
            Error = 10,
            Boolean = 11,
            Decimal = 14,
            UnsignedTinyInt = 17,
            BigInt = 20,
            Guid = 72,
            WChar = 130,
            Numeric = 131
        }
    }
}
