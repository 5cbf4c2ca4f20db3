/*
 * Brings a slave database into line with a master database, either SQL Server or an Access file
 * reached through OLE DB. SincroStruttura first compares a dotted release value stored on both
 * sides and refuses to go backwards. It then reads both catalogs, queues DDL that drops, adds,
 * alters or creates tables, columns, defaults and indexes on the slave, runs the queue until the
 * first failure and writes every statement to a log file. SincroContenuto copies one table's rows
 * by key columns. UpdateStrutturaLOG_Dispositivi and RicostruisciIndici work on fixed log tables.
 * All methods are static, share no state and open their own connections.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Data;

using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;

namespace Updater.Dati
{
    public class clsSincro
    {
        /// <summary>
        /// Per-table record used while the DDL queue is built: the catalog object id of the table
        /// on the master and on the slave, and whether the slave has it at all. The SQL Server path
        /// fills both ids from sysobjects and uses them to filter the column and index catalog
        /// queries. A table missing on the slave gets slave id 0. The Access path stores 0 for both
        /// ids and filters by table name instead.
        /// </summary>
        private class AnalyseTable
        {
            /// <summary>
            /// Decides per table whether the slave's columns and indexes are compared or a whole
            /// CREATE TABLE is queued.
            /// </summary>
            internal bool _ExistsInSlave;
            internal int _DBMasterTableID;
            internal int _DBSlaveTableID;
            internal AnalyseTable(int DBMasterTableID, int DBSlaveTableID, bool bExistInSlave)
            {
                // Values are stored as given. No check ties the slave id to the flag, so callers
                // keep slave id 0 whenever the flag is false.
                this._DBMasterTableID = DBMasterTableID;
                this._DBSlaveTableID = DBSlaveTableID;
                this._ExistsInSlave = bExistInSlave;
            }
        }

        /// <summary>
        /// Selects which branch of SincroStruttura and SincroContenuto runs: Access goes through
        /// OLE DB schema rowsets, MSSQL through SQL Server system catalog queries.
        /// </summary>
        public enum DBTipo
        {
            Access = 0,
            MSSQL = 1
        }

        /// <summary>
        /// Row policy for SincroContenuto. add only inserts master rows whose key is missing on the
        /// slave. add_update also overwrites the columns listed in sColsToUpdate on rows that
        /// match. substitute marks every slave row deleted before the master rows are considered.
        /// </summary>
        public enum DBUpdate
        {
            add = 0,
            add_update = 1,
            substitute = 2
        }


        /// <summary>
        /// Normalizes a default expression read from syscomments, so that master and slave text
        /// compare equal when only the outer parenthesis nesting differs. Only text starting with
        /// "((" is changed, and then every "((" and every "))" in it is collapsed. "((0))" becomes
        /// "(0))" after the first Replace and "(0)" after the second. "(getdate())" is returned
        /// unchanged. The result feeds the comparison and the ADD DEFAULT text; the add and create
        /// paths write the raw catalog text instead.
        /// </summary>
        private static string GetCorrectlyDefault(string sDef)
        {
            string _retStr;

            if (sDef.StartsWith("(("))
            {
                _retStr = sDef.Replace("((", "(");
                _retStr = _retStr.Replace("))", ")");
            }
            else
                _retStr = sDef;
            return _retStr;
        }

        /// <summary>
        /// Maps an OLE DB type code, taken from the Access schema rowset's DATA_TYPE column, to the
        /// type keyword written into Access DDL. Any code not assigned below, including the
        /// BSTR, IDispatch and Error cases, which break without assigning, returns the marker text
        /// ERRO_DATATYPE. That marker is then written verbatim into the generated ALTER, ADD or
        /// CREATE statement.
        /// </summary>
        private static string GetCorrectlyType(int iType)
        {
            string _retStr = "ERRO_DATATYPE";

            switch ((COSTANTI.OleDbType)iType)
            {
                case COSTANTI.OleDbType.BigInt:
                    _retStr = "LONG";
                    break;
                case COSTANTI.OleDbType.Integer:
                    _retStr = "INTEGER";
                    break;
                case COSTANTI.OleDbType.WChar:
                    _retStr = "TEXT";
                    break;

                case COSTANTI.OleDbType.Boolean:
                    _retStr = "BIT";
                    break;

                case COSTANTI.OleDbType.Date:
                    _retStr = "DATETIME";
                    break;

                case COSTANTI.OleDbType.Double:
                    _retStr = "FLOAT";
                    break;

                case COSTANTI.OleDbType.Single:
                    _retStr = "SINGLE";
                    break;

                case COSTANTI.OleDbType.Currency:
                    _retStr = "CURRENCY";
                    break;

                case COSTANTI.OleDbType.SmallInt:
                    _retStr = "SMALLINT";
                    break;

                case COSTANTI.OleDbType.UnsignedTinyInt:
                    _retStr = "BYTE";
                    break;

                case COSTANTI.OleDbType.Decimal:
                case COSTANTI.OleDbType.Numeric:
                    _retStr = "DECIMAL";
                    break;

                case COSTANTI.OleDbType.Guid:
                    _retStr = "GUID";
                    break;

                case COSTANTI.OleDbType.BSTR:
                    break;

                case COSTANTI.OleDbType.IDispatch:
                    break;

                case COSTANTI.OleDbType.Error:
                    break;
            }

            return _retStr;
        }

        /// <summary>
        /// Aligns the slave schema to the master. It returns true with bAlreadyUpdated set when
        /// both release values match. It returns false, with a message in sMsgCode, on a downgrade,
        /// an unreadable release table, any exception or the first failing statement, and true
        /// otherwise. The early returns happen inside the try, so the finally still closes both
        /// connections, but the log file is written only when the method reaches its end. An empty
        /// sTABLENAME_DBRel skips the release check and goes straight to the comparison.
        /// </summary>
        public static bool SincroStruttura(string sConnMaster,
            string sConnSlave,
            string sTABLENAME_DBRel,
            DBTipo tipo,
            out string sMsgCode,
            out bool bAlreadyUpdated)
        {
            // Accumulates the log text written at the end: the detected server version, notes on
            // missing tables, each generated column script, and every executed statement together
            // with its error, if any.
            string logText = string.Empty;

            // Turns false only in the execution loop or in the outer catch. Once false, it stops
            // the execution loop and becomes the return value.
            bool _ret = true;
            sMsgCode = String.Empty;
            bAlreadyUpdated = false;

            // Both wrappers are created before the try, so the finally block can close and dispose
            // them on every exit path, including the early returns of the release check.
            WTConnection oConnMaster = new WTConnection(sConnMaster);
            WTConnection oConnSlave = new WTConnection(sConnSlave);

            try
            {
                // Keyed by table name; filled by either branch and then walked in key order to
                // build the statement queue.
                Dictionary<string, clsSincro.AnalyseTable> TABLENAMELIST = new Dictionary<string, AnalyseTable>();

                if (tipo == DBTipo.MSSQL)
                {
                    //Tipo DataBase
                    int iVersioneSQL = 9;

                    // ottiene la versione SQUEL !!!
                    string cmdSQLVersioneSelect = @"SELECT @@version AS Version;";
                    // Reads the slave's @@version text. The number between the first " - " and the
                    // following dot is taken as the major version. For text containing " -
                    // 8.00.2039", nVS is 8, and the catalog queries below switch to their
                    // sysindexes and systypes forms. Any major of 9 or more keeps iVersioneSQL at
                    // its initial 9. Text without that pattern can make int.Parse throw, which
                    // ends in the outer catch.
                    WTDataAdapter odaSQLVersione = new WTDataAdapter(cmdSQLVersioneSelect, oConnSlave);
                    DataTable tblSQLVersione = new DataTable();
                    odaSQLVersione.Fill(tblSQLVersione);
                    if (tblSQLVersione.Rows.Count > 0)
                    {
                        string sVersioneSQL = tblSQLVersione.Rows[0][0].ToString();
                        int pos1 = sVersioneSQL.IndexOf(" - ");
                        int pos2 = sVersioneSQL.IndexOf(".", pos1 + 3);

                        int nVS = int.Parse(sVersioneSQL.Substring(pos1 + 3, pos2 - (pos1 + 3)).Trim());
                        if (nVS < 9)
                            iVersioneSQL = 8;

                        // The log line labels 8 as the older server and any other major as the
                        // newer family.
                        logText += string.Format("******** VERSIONE: {0} \n\r", nVS == 8 ? "SQL 2000" : "SQL 2005 o superiore");
                    }

                    // The release table must hold exactly one row on each side. Its first column
                    // is read as text of the form major.minor.patch. The table name is inserted
                    // into the query as given.
                    if (sTABLENAME_DBRel != String.Empty)
                    {
                        string cmdDBRelTable = "SELECT * FROM " + sTABLENAME_DBRel;
                        WTDataAdapter odaSlaveDBRel = new WTDataAdapter(cmdDBRelTable, oConnSlave);
                        WTDataAdapter odaMasterDBRel = new WTDataAdapter(cmdDBRelTable, oConnMaster);

                        DataTable tblSlave = new DataTable();
                        DataTable tblMaster = new DataTable();

                        // Each adapter fills the table of its own side: IdSlave is the slave's
                        // release and IdMaster the master's.
                        odaSlaveDBRel.Fill(tblSlave);
                        odaMasterDBRel.Fill(tblMaster);

                        odaMasterDBRel.Dispose();
                        odaSlaveDBRel.Dispose();

                        if (tblSlave.Rows.Count == 1 && tblMaster.Rows.Count == 1)
                        {
                            string IdSlave = tblSlave.Rows[0][0].ToString();
                            string IdMaster = tblMaster.Rows[0][0].ToString();

                            // Identical text means nothing to do. The method returns before any
                            // catalog is read, and no log file is written.
                            if (IdMaster == IdSlave)
                            {
                                bAlreadyUpdated = true;
                                return true;
                            }
                            else
                            {
                                int nRelSlaveV1;
                                int nRelSlaveV2;
                                int nRelSlaveV3;
                                int nRelMasterV1;
                                int nRelMasterV2;
                                int nRelMasterV3;

                                bool bDowngrade = false;

                                // Compares the three dotted parts numerically, most significant
                                // first, and flags a downgrade when the slave is ahead at the
                                // first part that differs. Slave 2.5.0 against master 2.4.9 is
                                // refused at the second part. Slave 2.4.10 against master 2.4.9 is
                                // refused at the third part, although "2.4.10" sorts before
                                // "2.4.9" as text. Slave 2.4.9 against master 2.5.0 goes on to the
                                // comparison. A missing dot, a non-numeric part or a value beyond
                                // Int16 throws into the outer catch.
                                int pos1Slave = IdSlave.IndexOf(".");
                                nRelSlaveV1 = Convert.ToInt16(IdSlave.Substring(0, pos1Slave));

                                int pos1Master = IdMaster.IndexOf(".");
                                nRelMasterV1 = Convert.ToInt16(IdMaster.Substring(0, pos1Master));

                                if (nRelSlaveV1 == nRelMasterV1)
                                {
                                    int pos2Slave = IdSlave.IndexOf(".", pos1Slave + 1);
                                    nRelSlaveV2 = Convert.ToInt16(IdSlave.Substring(pos1Slave + 1, pos2Slave - 1 - pos1Slave));

                                    int pos2Master = IdMaster.IndexOf(".", pos1Master + 1);
                                    nRelMasterV2 = Convert.ToInt16(IdMaster.Substring(pos1Master + 1, pos2Master - 1 - pos1Master));

                                    if (nRelSlaveV2 == nRelMasterV2)
                                    {
                                        nRelSlaveV3 = Convert.ToInt16(IdSlave.Substring(pos2Slave + 1));
                                        nRelMasterV3 = Convert.ToInt16(IdMaster.Substring(pos2Master + 1));

                                        // Reached when the texts differ but the numbers agree, for
                                        // example 2.04.9 against 2.4.9, which also counts as
                                        // already updated.
                                        if (nRelMasterV3 == nRelSlaveV3)
                                        {
                                            bAlreadyUpdated = true;
                                            return true;
                                        }
                                        else if (nRelSlaveV3 > nRelMasterV3)
                                            bDowngrade = true;
                                    }
                                    else if (nRelSlaveV2 > nRelMasterV2)
                                        bDowngrade = true;
                                }
                                else if (nRelSlaveV1 > nRelMasterV1)
                                    bDowngrade = true;

                                // When the slave is behind at the first differing part, the code
                                // falls through to the schema comparison.
                                if (bDowngrade)
                                {
                                    sMsgCode = "ERROR: try to DB downgrade!";
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // Zero rows or several rows on either side stop the run before the
                            // schema is touched.
                            sMsgCode = "ERROR: dbrel indefined";
                            return false;
                        }
                    }

                    #region CERCO TABELLE MANCANTI
                    string sTableQuery = String.Empty;
                    // Lists the user tables of each side with their object ids. Inside this branch
                    // the condition always holds, because tipo is MSSQL here.
                    if (tipo != DBTipo.Access && tipo == DBTipo.MSSQL)
                        sTableQuery = "select id, Name from sysobjects where xType='U'";


                    WTDataAdapter odaMasterTable = new WTDataAdapter(sTableQuery, oConnMaster);
                    WTDataAdapter odaSlaveTable = new WTDataAdapter(sTableQuery, oConnSlave);

                    DataTable tblMasterTable = new DataTable();
                    DataTable tblSlaveTable = new DataTable();

                    odaMasterTable.Fill(tblMasterTable);
                    odaSlaveTable.Fill(tblSlaveTable);

                    // The slave list is keyed by name, so that each master table can be looked up
                    // with Find.
                    DataColumn[] nomeTabelle = new DataColumn[1];
                    nomeTabelle[0] = tblSlaveTable.Columns["Name"];
                    tblSlaveTable.PrimaryKey = nomeTabelle;

                    odaMasterTable.Dispose();
                    odaSlaveTable.Dispose();

                    foreach (DataRow rMaster in tblMasterTable.Rows)
                    {
                        string sNome = rMaster["Name"].ToString();

                        DataRow rSlave = tblSlaveTable.Rows.Find(sNome);
                        // Every master table gets an entry; when the slave lacks the table, the
                        // slave id is 0 and the flag false. Slave-only tables never enter the
                        // list, so they are neither compared nor dropped. Dictionary.Add throws on
                        // a repeated name, so two user tables with the same name in different
                        // schemas end the run in the outer catch.
                        TABLENAMELIST.Add(sNome, new AnalyseTable(Convert.ToInt32(rMaster["id"].ToString()),
                                        rSlave == null ? 0 : Convert.ToInt32(rSlave["id"].ToString()),
                                        rSlave == null ? false : true));
                    }
                    #endregion

                    #region CREO TABELLE MANCANTI E SINCRONIZZO QUELLE ESISTENTI
                    // Statements are queued in a fixed array of 1000 and run only after every
                    // table has been analysed. A 1001st statement throws IndexOutOfRangeException
                    // before anything executes, so the run reports failure with no statement
                    // applied.
                    int iNrCmdSQL = 0;
                    string[] cmdSQL = new string[1000];

                    // These tables are reused for every table in the loop. Four of them are
                    // cleared at the start of each pass and refilled by Fill for the current
                    // table.
                    DataTable MasterCols = new DataTable();
                    DataTable MasterIndx = new DataTable();

                    DataTable SlaveCols = new DataTable();
                    DataTable SlaveIndx = new DataTable();
                    DataTable SlaveCnst = new DataTable();

                    foreach (string kTable in TABLENAMELIST.Keys)
                    {
                        // Only tables whose name equals its upper-case form are synchronized.
                        // ORDINI is handled; Ordini and ordini_x are skipped, also when they would
                        // need creating.
                        if (kTable.ToUpper() == kTable)
                        {
                            string cmdSQLM;
                            MasterCols.Clear();
                            MasterIndx.Clear();
                            SlaveCols.Clear();
                            SlaveIndx.Clear();

                            // Reads the master's columns in column order: name, type name, xtype
                            // code, stored length, nullability, default object id and default
                            // text. The two forms differ only in the catalog views used by the
                            // newer and the older server.
                            if (iVersioneSQL >= 9)
                                cmdSQLM = @"SELECT  a.name, b.name AS tipo, a.xtype, a.length, a.isnullable, a.cdefault, a.collation, c.text AS def " +
                                              " FROM sys.syscolumns AS a INNER JOIN sys.types AS b ON a.xtype = b.system_type_id LEFT OUTER JOIN sys.syscomments AS c ON a.cdefault = c.id " +
                                              " WHERE     (a.id = " + TABLENAMELIST[kTable]._DBMasterTableID.ToString() + ") ORDER BY a.colid";
                            else
                                cmdSQLM = @"SELECT  a.name, b.name AS tipo, a.xtype, a.length, a.isnullable, a.cdefault, a.collation, c.text AS def" +
                                              " FROM syscolumns a INNER JOIN systypes b ON a.xtype = b.xtype LEFT OUTER JOIN syscomments c ON a.cdefault = c.id WHERE     (a.id = " + TABLENAMELIST[kTable]._DBMasterTableID.ToString() + ") ORDER BY a.colid";

                            WTDataAdapter odaMasterCols = new WTDataAdapter(cmdSQLM, oConnMaster);
                            odaMasterCols.Fill(MasterCols);
                            // Columns are keyed by name plus type name, because a column can
                            // appear once under its own type name and again under sysname. The
                            // two sides are matched by name alone, skipping the sysname rows, so
                            // a column whose type name differs takes the alter path below.
                            DataColumn[] keys = new DataColumn[2];
                            keys[0] = MasterCols.Columns["name"];
                            keys[1] = MasterCols.Columns["tipo"];
                            MasterCols.PrimaryKey = keys;

                            // Returns one row per index column, with the index name, CLUSTERED or
                            // NONCLUSTERED, uniqueness, the primary key flag, the descending flag
                            // and the column name, primary keys first. On the older server the
                            // flags come from the sysindexes status bits named in the aliases.
                            // That form lists only primary keys and indexes whose name starts with
                            // IX_, and it reports descending as 0.
                            if (iVersioneSQL >= 9)
                                cmdSQLM = @"SELECT sys.indexes.name, sys.indexes.type_desc, sys.indexes.is_unique, sys.indexes.ignore_dup_key, sys.indexes.is_primary_key, " +
                                    " sys.indexes.is_unique_constraint, sys.indexes.is_disabled, sys.sysindexkeys.colid, sys.sysindexkeys.keyno, " +
 	                                " sys.index_columns.is_descending_key, sys.syscolumns.name AS colName " +
                                    " FROM         sys.indexes INNER JOIN " +
	                                " sys.sysindexkeys ON sys.indexes.object_id = sys.sysindexkeys.id AND sys.indexes.index_id = sys.sysindexkeys.indid INNER JOIN " +
	                                " sys.index_columns ON sys.sysindexkeys.id = sys.index_columns.object_id AND sys.sysindexkeys.indid = sys.index_columns.index_id AND " +
	                                " sys.sysindexkeys.colid = sys.index_columns.column_id INNER JOIN " +
	                                " sys.syscolumns ON sys.sysindexkeys.id = sys.syscolumns.id AND sys.sysindexkeys.colid = sys.syscolumns.colid " +
                                    " WHERE     (sys.indexes.object_id = " + TABLENAMELIST[kTable]._DBMasterTableID.ToString() + ") ORDER BY sys.indexes.is_primary_key DESC, sys.indexes.name, sys.sysindexkeys.keyno ";
                            else
                                cmdSQLM = "SELECT i.name, CASE i.indid WHEN 1 THEN 'CLUSTERED' ELSE 'NONCLUSTERED' END AS type_desc, " +
                                        " CASE i.status & 2 WHEN 2 THEN -1 ELSE 0 END AS is_unique, c.name AS colName, c.colid, " +
                                        " CASE i.status & 2048 WHEN 2048 THEN -1 ELSE 0 END AS is_primary_key, CASE i.status & 2 WHEN 2 THEN -1 ELSE 0 END AS is_unique, " +
                                        " 0 AS is_descending_key " +
                                    " FROM         dbo.sysindexes i INNER JOIN " +
                                        " sysobjects t ON i.id = t .id AND i.id = t .id AND i.id = t .id INNER JOIN " +
                                        " sysindexkeys k ON i.indid = k.indid AND i.id = k.id INNER JOIN " +
                                        " syscolumns c ON c.id = t .id AND c.colid = k.colid " +
                                    " WHERE ((t.id = " + TABLENAMELIST[kTable]._DBMasterTableID.ToString() + ") AND (i.indid BETWEEN 1 AND 254) AND (i.status & 2048 = 2048)) OR  " +
                                        " ((t.id = " + TABLENAMELIST[kTable]._DBMasterTableID.ToString() + ") AND (i.indid BETWEEN 1 AND 254) AND (i.name LIKE N'IX_%')) " +
                                    " ORDER BY i.name, k.keyno";

                            WTDataAdapter odaMasterIndx = new WTDataAdapter(cmdSQLM, oConnMaster);
                            odaMasterIndx.Fill(MasterIndx);

                            // The slave already has the table. Its columns, indexes and default
                            // constraints are read with the same queries against the slave id, and
                            // only the differences are queued.
                            if (TABLENAMELIST[kTable]._ExistsInSlave)
                            {
                                if (iVersioneSQL >= 9)
                                    cmdSQLM = @"SELECT  a.name, b.name AS tipo, a.xtype, a.length, a.isnullable, a.cdefault, a.collation, c.text AS def " +
                                                  " FROM sys.syscolumns AS a INNER JOIN sys.types AS b ON a.xtype = b.system_type_id LEFT OUTER JOIN sys.syscomments AS c ON a.cdefault = c.id " +
                                                  " WHERE     (a.id = " + TABLENAMELIST[kTable]._DBSlaveTableID.ToString() + ") ORDER BY a.colid";
                                else
                                    cmdSQLM = @"SELECT  a.name, b.name AS tipo, a.xtype, a.length, a.isnullable, a.cdefault, a.collation, c.text AS def" +
                                              " FROM syscolumns a INNER JOIN systypes b ON a.xtype = b.xtype LEFT OUTER JOIN syscomments c ON a.cdefault = c.id WHERE     (a.id = " + TABLENAMELIST[kTable]._DBSlaveTableID.ToString() + ") ORDER BY a.colid";

                                WTDataAdapter odaSlaveCols = new WTDataAdapter(cmdSQLM, oConnSlave);
                                odaSlaveCols.Fill(SlaveCols);
                                keys[0] = SlaveCols.Columns["name"];
                                keys[1] = SlaveCols.Columns["tipo"];
                                SlaveCols.PrimaryKey = keys;

                                if (iVersioneSQL >= 9)
                                    cmdSQLM = @"SELECT sys.indexes.name, sys.indexes.type_desc, sys.indexes.is_unique, sys.indexes.ignore_dup_key, sys.indexes.is_primary_key, " +
                                        " sys.indexes.is_unique_constraint, sys.indexes.is_disabled, sys.sysindexkeys.colid, sys.sysindexkeys.keyno, " +
                                        " sys.index_columns.is_descending_key, sys.syscolumns.name AS colName " +
                                        " FROM         sys.indexes INNER JOIN " +
                                        " sys.sysindexkeys ON sys.indexes.object_id = sys.sysindexkeys.id AND sys.indexes.index_id = sys.sysindexkeys.indid INNER JOIN " +
                                        " sys.index_columns ON sys.sysindexkeys.id = sys.index_columns.object_id AND sys.sysindexkeys.indid = sys.index_columns.index_id AND " +
                                        " sys.sysindexkeys.colid = sys.index_columns.column_id INNER JOIN " +
                                        " sys.syscolumns ON sys.sysindexkeys.id = sys.syscolumns.id AND sys.sysindexkeys.colid = sys.syscolumns.colid " +
                                        " WHERE     (sys.indexes.object_id = " + TABLENAMELIST[kTable]._DBSlaveTableID.ToString() + ") ORDER BY sys.indexes.is_primary_key DESC, sys.indexes.name, sys.sysindexkeys.keyno ";
                                else
                                    cmdSQLM = "SELECT i.name, CASE i.indid WHEN 1 THEN 'CLUSTERED' ELSE 'NONCLUSTERED' END AS type_desc, " +
                                        " CASE i.status & 2 WHEN 2 THEN -1 ELSE 0 END AS is_unique, c.name AS colName, c.colid, " +
                                        " CASE i.status & 2048 WHEN 2048 THEN -1 ELSE 0 END AS is_primary_key, CASE i.status & 2 WHEN 2 THEN -1 ELSE 0 END AS is_unique, " +
                                        " 0 AS is_descending_key " +
                                    " FROM         dbo.sysindexes i INNER JOIN " +
                                        " sysobjects t ON i.id = t .id AND i.id = t .id AND i.id = t .id INNER JOIN " +
                                        " sysindexkeys k ON i.indid = k.indid AND i.id = k.id INNER JOIN " +
                                        " syscolumns c ON c.id = t .id AND c.colid = k.colid " +
                                    " WHERE ((t.id = " + TABLENAMELIST[kTable]._DBSlaveTableID.ToString() + ") AND (i.indid BETWEEN 1 AND 254) AND (i.status & 2048 = 2048)) OR  " +
                                        " ((t.id = " + TABLENAMELIST[kTable]._DBSlaveTableID.ToString() + ") AND (i.indid BETWEEN 1 AND 254) AND (i.name LIKE N'IX_%')) " +
                                    " ORDER BY i.name, k.keyno";

                                WTDataAdapter odaSlaveIndx = new WTDataAdapter(cmdSQLM, oConnSlave);

                                odaSlaveIndx.Fill(SlaveIndx);

                                // Queues a DROP CONSTRAINT for each slave key or unique constraint
                                // whose name has no master counterpart, and a DROP INDEX for each
                                // such plain index. sIndName skips a row only when it carries the
                                // same index name as the row just before it.
                                string sIndName = String.Empty;
                                foreach (DataRow rSl in SlaveIndx.Rows)
                                {
                                    bool bFindIndx = false;
                                    if (sIndName != rSl["name"].ToString())
                                    {
                                        foreach (DataRow rMa in MasterIndx.Rows)
                                        {
                                            if (rSl["name"].ToString() == rMa["name"].ToString())
                                                bFindIndx = true;
                                        }
                                        if (!bFindIndx && (Convert.ToBoolean(rSl["is_primary_key"]) ||
                                                (SlaveIndx.Columns.Contains("is_unique_constraint") && Convert.ToBoolean(rSl["is_unique_constraint"]))))
                                            cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable + "] DROP CONSTRAINT  " +
                                                rSl["name"].ToString();
                                        else if (!bFindIndx)
                                            cmdSQL[iNrCmdSQL++] = "DROP INDEX [" + kTable + "].[" + rSl["name"].ToString() + "]";

                                        sIndName = rSl["name"].ToString();
                                    }
                                }

                                // Loads the slave's default constraints for this table, keyed by
                                // column name, so the constraint name can be found when a column
                                // default has to be replaced. The lookup filters by table name
                                // only.
                                if (iVersioneSQL >= 9)
                                    cmdSQLM = @"SELECT dc.object_id AS ConstraintID, DC.name AS ConstraintName, O.object_id AS TableID, O.name AS TableName, C.object_id AS ColumnID, C.name AS ColName " +
                                        " FROM sys.default_constraints AS DC LEFT JOIN " +
		                                "sys.objects AS O ON O.object_id = DC.parent_object_id LEFT JOIN " +
	                                    "sys.columns c ON o.object_id = c.object_id AND DC.parent_column_id = c.column_id " +
                                        " WHERE o.name = '" + kTable.Replace("'", "''") + "'";
                                else // il server più vecchio non ha le viste sys.*: i default sono oggetti 'D' di sysobjects
                                    cmdSQLM = @"SELECT DC.id AS ConstraintID, DC.name AS ConstraintName, O.id AS TableID, O.name AS TableName, C.id AS ColumnID, C.name AS ColName " +
                                        " FROM sysobjects AS DC LEFT JOIN " +
                                        "sysobjects AS O ON O.id = DC.parent_obj LEFT JOIN " +
                                        "syscolumns c ON O.id = c.id AND DC.id = c.cdefault " +
                                        " WHERE DC.xtype = 'D' AND O.name = @tabella";

                                WTDataAdapter odaSlaveCnst = new WTDataAdapter(cmdSQLM, oConnSlave);
                                if (iVersioneSQL < 9)
                                    odaSlaveCnst.AddSelectParameter("@tabella", SqlDbType.NVarChar, kTable);
                                odaSlaveCnst.Fill(SlaveCnst);
                                DataColumn[] ColName = new DataColumn[1];
                                ColName[0] = SlaveCnst.Columns["ColName"];
                                SlaveCnst.PrimaryKey = ColName;

                                // cerco colonne mancanti o differenti
                                foreach (DataRow rMa in MasterCols.Rows)
                                {
                                    // sys.types is joined on the system type id, so a column can
                                    // appear once under its own type name and again under sysname.
                                    // The sysname rows are skipped here and again when tables are
                                    // created.
                                    if (rMa["tipo"].ToString() == "sysname")
                                        continue;

                                    DataRow[] drSameName = SlaveCols.Select("name = '" + rMa["name"].ToString().Replace("'", "''") + "' AND tipo <> 'sysname'");
                                    DataRow drExist = drSameName.Length > 0 ? drSameName[0] : null;
                                    if (drExist != null)
                                    {
                                        // Defaults are compared after both sides are normalized; a
                                        // missing default counts as empty text.
                                        string sDefSl = drExist["def"] == System.DBNull.Value ? string.Empty : Dati.clsSincro.GetCorrectlyDefault(drExist["def"].ToString());
                                        string sDefMa = rMa["def"] == System.DBNull.Value ? string.Empty : Dati.clsSincro.GetCorrectlyDefault(rMa["def"].ToString());

                                        // Stored length is in bytes, and nvarchar and nchar take two
                                        // bytes per character. A stored 100 therefore becomes 50, the
                                        // character count written into the ALTER text. Other types
                                        // are compared as stored.
                                        int nLenMa = Convert.ToInt32(rMa["length"]) / (rMa["tipo"].ToString() != "nvarchar" && rMa["tipo"].ToString() != "nchar" ? 1 : 2);
                                        int nLenSl = Convert.ToInt32(drExist["length"]) / (drExist["tipo"].ToString() != "nvarchar" && drExist["tipo"].ToString() != "nchar" ? 1 : 2);
                                        // Any difference in length, nullability or default text
                                        // triggers a full rewrite of the column definition.
                                        if (rMa["tipo"].ToString() != drExist["tipo"].ToString() || nLenMa != nLenSl
                                            || rMa["isnullable"].ToString() != drExist["isnullable"].ToString()
                                            || sDefMa != sDefSl)
                                        {
                                            // salvo definizione colonna se sponde da cancellare o modificare
                                            string sRestoreColPK = string.Empty;

                                            // Before a type or length change, every slave primary
                                            // key that includes the column is queued for dropping.
                                            // A re-add on the master column is prepared to run
                                            // after the ALTER COLUMN, because SQL Server will not
                                            // alter a column that a primary key depends on. The
                                            // re-add is written as a CLUSTERED key on all the
                                            // columns of that key, in key order.
                                            if (rMa["tipo"].ToString() != drExist["tipo"].ToString() || nLenMa != nLenSl)
                                            {
                                                foreach (DataRow _r1 in SlaveIndx.Rows)
                                                {
                                                    // constraint primari
                                                    if (_r1["colName"].ToString() == drExist["name"].ToString() && Convert.ToBoolean(_r1["is_primary_key"]))
                                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable + "] DROP CONSTRAINT [" + _r1["name"].ToString() + "]";
                                                    if (_r1["colName"].ToString() == rMa["name"].ToString() && Convert.ToBoolean(_r1["is_primary_key"]))
                                                    {
                                                        string sPKCols = String.Empty;
                                                        foreach (DataRow _r2 in SlaveIndx.Rows)
                                                            if (_r2["name"].ToString() == _r1["name"].ToString())
                                                                sPKCols += (sPKCols == String.Empty ? "" : ", ") + _r2["colname"].ToString();
                                                        sRestoreColPK = "ALTER TABLE [" + kTable + "] ADD CONSTRAINT [" + _r1["name"].ToString() +
                                                            "] PRIMARY KEY " +
                                                                "CLUSTERED (" +
                                                                 sPKCols + ")";
                                                    }
                                                }
                                            }

                                            // These xtype codes pick the types whose definition
                                            // carries a length in parentheses; all other types are
                                            // written without a length.
                                            bool bUseLenTipo = rMa["xtype"].ToString() == "165" ||
                                                rMa["xtype"].ToString() == "167" ||
                                                rMa["xtype"].ToString() == "173" ||
                                                rMa["xtype"].ToString() == "175" ||
                                                rMa["xtype"].ToString() == "231" ||
                                                rMa["xtype"].ToString() == "239";

                                            // isnullable "0" becomes NOT NULL; any other value
                                            // becomes NULL.
                                            string sNull = (rMa["isnullable"].ToString() == "0" ? " NOT " : " ") + "NULL";

                                            // Example: with bUseLenTipo true, a nullable column
                                            // NOTE of type name nvarchar and stored length 40
                                            // yields "[NOTE] [nvarchar](20)  NULL". A stored length
                                            // of -1 is written as max.
                                            string sDef = "[" + rMa["name"].ToString() + "] " +
                                                    "[" + rMa["tipo"].ToString() + "]" +
                                                          (bUseLenTipo ? "(" + (rMa["length"].ToString() == "-1" ? "max" : nLenMa.ToString()) + ") " : " ")
                                                          + sNull;

                                            string sRestoreColDef = string.Empty;

                                            // ricreo default
                                            if (sDefMa != sDefSl)
                                            {
                                                // se trovo default in slave elimino...
                                                if (!String.IsNullOrEmpty(sDefSl))
                                                {
                                                    object[] cnstKey = new object[1];
                                                    cnstKey[0] = rMa["name"].ToString();
                                                    DataRow dcnstRow = SlaveCnst.Rows.Find(cnstKey);
                                                    if (dcnstRow != null)
                                                    {
                                                        // cancellazione
                                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE[" + kTable + "] DROP CONSTRAINT [" + dcnstRow["ConstraintName"].ToString() + "]";
                                                    }
                                                }

                                                // riscrittura
                                                if (!String.IsNullOrEmpty(sDefMa))
                                                {
                                                    // The master default is prepared as an unnamed ADD
                                                    // DEFAULT, so the server names the new constraint.
                                                    // It is queued after the ALTER COLUMN.
                                                    sRestoreColDef = "ALTER TABLE[" + kTable + "] ADD DEFAULT " + sDefMa +
                                                    " FOR[" + rMa["name"].ToString() + "]";
                                                }
                                            }

                                            // modifico struttura colonna
                                            cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable +
                                                                        "] ALTER COLUMN " + sDef;


                                            // Final order for one column: primary key drop,
                                            // default drop, ALTER COLUMN, primary key re-add,
                                            // default re-add. Each step needs the one before it to
                                            // have run on the slave.
                                            if (!string.IsNullOrEmpty(sRestoreColPK))
                                                cmdSQL[iNrCmdSQL++] = sRestoreColPK;

                                            if (!string.IsNullOrEmpty(sRestoreColDef))
                                                cmdSQL[iNrCmdSQL++] = sRestoreColDef;
                                        }
                                    }
                                    else
                                    {
                                        // The master column has no slave column with the same name,
                                        // so an ADD is queued.
                                        bool bUseLenTipo =
                                                rMa["xtype"].ToString() == "165" ||
                                                rMa["xtype"].ToString() == "167" ||
                                                rMa["xtype"].ToString() == "173" ||
                                                rMa["xtype"].ToString() == "175" ||
                                                rMa["xtype"].ToString() == "231" ||
                                                rMa["xtype"].ToString() == "239";

                                        string sNull = (rMa["isnullable"].ToString() == "0" ? " NOT " : " ") + "NULL";

                                        // The raw master default text is used. A NOT NULL column
                                        // without a default gets DEFAULT 0 for int or DEFAULT
                                        // (newid()) for uniqueidentifier, so rows already in the
                                        // table receive a value. Other NOT NULL types are added
                                        // without a default.
                                        string sDefault = rMa["def"] != System.DBNull.Value ? " DEFAULT " + rMa["def"].ToString() : string.Empty;
                                        if (sDefault == string.Empty && rMa["isnullable"].ToString() == "0")
                                        {
                                            switch (rMa["tipo"].ToString())
                                            {
                                                case "int":
                                                    sDefault = " DEFAULT 0 ";
                                                    break;
                                                case "uniqueidentifier":
                                                    sDefault = " DEFAULT (newid()) ";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }

                                        // The length is written in characters, as in the ALTER
                                        // path: nvarchar and nchar take two bytes per character,
                                        // and a stored length of -1 is written as max.
                                        string sAddCol = "[" + rMa["name"].ToString() + "] " +
                                                    "[" + rMa["tipo"].ToString() + "]" +
                                                          (bUseLenTipo ? "(" + (rMa["length"].ToString() == "-1" ? "max" :
                                                            (Convert.ToInt32(rMa["length"]) / (rMa["tipo"].ToString() != "nvarchar" && rMa["tipo"].ToString() != "nchar" ? 1 : 2)).ToString()) + ") " : " ")
                                                          + sNull + sDefault;

                                        // aggiungo le colonne
                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable + "] ADD " + sAddCol;
                                    }
                                }

                                // cerco colonne da eliminare
                                foreach (DataRow rSl in SlaveCols.Rows)
                                {
                                    // Slave columns with no master column of the same name are
                                    // queued for dropping, once each: the sysname rows are
                                    // skipped. These drops run after the adds and alters queued
                                    // above for the same table.
                                    if (rSl["tipo"].ToString() == "sysname")
                                        continue;
                                    if (MasterCols.Select("name = '" + rSl["name"].ToString().Replace("'", "''") + "'").Length == 0)
                                    {
                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable +
                                        "] DROP COLUMN " + rSl["name"].ToString();
                                    }
                                }

                                //cerco indicizzazioni mancanti
                                string sPKName = String.Empty;
                                foreach (DataRow rMa in MasterIndx.Rows)
                                {
                                    // Only master primary keys missing on the slave are added, as
                                    // one CLUSTERED key over the columns of its index rows, which
                                    // come one after the other in key order. Non-key master
                                    // indexes are not created for tables that already exist.
                                    bool bFindIndx = false;
                                    foreach (DataRow rSl in SlaveIndx.Rows)
                                    {
                                        if (rSl["name"].ToString() == rMa["name"].ToString())
                                            bFindIndx = true;
                                    }
                                    if (!bFindIndx && Convert.ToBoolean(rMa["is_primary_key"]) && sPKName == rMa["name"].ToString())
                                    {
                                        // stessa chiave: aggiungo la colonna prima della parentesi finale
                                        cmdSQL[iNrCmdSQL - 1] = cmdSQL[iNrCmdSQL - 1].Insert(cmdSQL[iNrCmdSQL - 1].Length - 1, ", " + rMa["colname"].ToString());
                                    }
                                    else if (!bFindIndx && Convert.ToBoolean(rMa["is_primary_key"]))
                                    {
                                        sPKName = rMa["name"].ToString();
                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable +
                                            "] ADD " +
                                           "CONSTRAINT " + rMa["name"].ToString() + "  PRIMARY KEY " +
                                            "CLUSTERED (" +
                                             rMa["colname"].ToString() + ")";

                                    }
                                }

                            }
                            else // tabella da creare
                            {
                                // The table exists only on the master, so one CREATE TABLE batch
                                // is built from the master's columns and indexes.
                                logText += String.Format("******** TABELLA {0} non c'è \n\r", kTable);
                                // indexAdd collects the primary key clause that goes inside CREATE
                                // TABLE. indexCreate collects the CREATE INDEX statements placed
                                // after the closing parenthesis in the same batch.
                                string indexAdd = String.Empty;
                                string indexCreate = String.Empty;
                                if (MasterIndx.Rows.Count > 0)
                                {
                                    string sName = String.Empty;
                                    bool bPK = false;
                                    // Index rows are grouped by consecutive name. A new name
                                    // closes the previous group's parenthesis and opens a new
                                    // clause; a repeated name adds a comma before the next column.
                                    // Trace with PK_T on column A and IX_T on column B: the first
                                    // row opens " CONSTRAINT [PK_T] PRIMARY KEY CLUSTERED ( " and
                                    // adds "[A] ASC". The IX_T row closes indexAdd and opens "
                                    // CREATE NONCLUSTERED INDEX [IX_T] ON [T] ( " with "[B] ASC".
                                    foreach (DataRow rIndx in MasterIndx.Rows)
                                    {
                                        if (sName != rIndx["name"].ToString())
                                        {
                                            if (sName != String.Empty)
                                            {
                                                if (bPK)
                                                    indexAdd = indexAdd + "\n ) \n";
                                                else
                                                    indexCreate = indexCreate + "\n ) \n";
                                            }


                                            sName = rIndx["name"].ToString();

                                            if (Convert.ToBoolean(rIndx["is_primary_key"]))
                                            {
                                                bPK = true;
                                                indexAdd = indexAdd + " CONSTRAINT [" + rIndx["name"].ToString() + "] PRIMARY KEY " +
                                                    rIndx["type_desc"].ToString() + " ( \n";

                                            }
                                            else
                                            {
                                                bPK = false;

                                                indexCreate = indexCreate + " CREATE " +
                                                    (Convert.ToBoolean(rIndx["is_unique"]) ? "UNIQUE " : "") +
                                                    rIndx["type_desc"].ToString() +  // CLUSTERED o NONCLUSTERED
                                                    " INDEX [" + rIndx["name"].ToString() + "] ON [" +
                                                    kTable + "] ( \n";
                                            }
                                        }
                                        else
                                        {
                                            if (bPK)
                                                indexAdd += ", \n";
                                            else
                                                indexCreate = indexCreate + ", \n";
                                        }

                                        // The column goes to whichever clause is open, with ASC or
                                        // DESC taken from the descending flag.
                                        if (bPK)
                                            indexAdd = indexAdd + "[" + rIndx["colName"].ToString() + "] " +
                                                 (Convert.ToBoolean(rIndx["is_descending_key"]) ? "DESC" : "ASC");
                                        else
                                            indexCreate = indexCreate + "[" + rIndx["colName"].ToString() + "] " +
                                                 (Convert.ToBoolean(rIndx["is_descending_key"]) ? "DESC" : "ASC");
                                    }
                                    // Closes whichever clause the last row belonged to; bPK
                                    // records which one that was.
                                    if (bPK)
                                        indexAdd += "\n ) \n";
                                    else
                                        indexCreate = indexCreate + "\n ) \n";
                                }
                                // creo tabelle da manca
                                string tableCommandCreate = "BEGIN \n";
                                // The statement is wrapped in BEGIN and END, so the CREATE TABLE
                                // and the CREATE INDEX statements after it reach the server as a
                                // single command.
                                tableCommandCreate = tableCommandCreate + "CREATE TABLE [" + kTable +
                                                            "] (\n";

                                bool bUseLen = false;
                                // Counts every catalog row, including the sysname rows skipped
                                // below.
                                logText += String.Format(" nr colonne: {0}  \n\r", MasterCols.Rows.Count.ToString());

                                foreach (DataRow rCols in MasterCols.Rows)
                                {
                                    if (rCols["tipo"].ToString().ToUpper() != "SYSNAME")
                                    {
                                        // The same length-bearing codes as in the alter path. The
                                        // length is written in characters, so nvarchar and nchar
                                        // halve their stored bytes; a stored length of -1 is
                                        // written as max.
                                        bUseLen = rCols["xtype"].ToString() == "165" || rCols["xtype"].ToString() == "167" || rCols["xtype"].ToString() == "173" || rCols["xtype"].ToString() == "175" ||
                                            rCols["xtype"].ToString() == "231" ||
                                            rCols["xtype"].ToString() == "239";

                                        string sNull = (rCols["isnullable"].ToString() == "0" ? " NOT " : " ") + "NULL";
                                        // Defaults are copied as raw catalog text, without
                                        // normalizing.
                                        string sDef = rCols["def"] != System.DBNull.Value ? " DEFAULT " + rCols["def"].ToString() : "";

                                        string sColCreate;
                                        sColCreate = "[" + rCols["name"].ToString() + "] " +
                                                    "[" + rCols["tipo"].ToString() + "]" +
                                                          (bUseLen ? "(" + (rCols["length"].ToString() == "-1" ? "max" :
                                                            (Convert.ToInt32(rCols["length"]) / (rCols["xtype"].ToString() == "231" || rCols["xtype"].ToString() == "239" ? 2 : 1)).ToString()) + ") " : " ")
                                                          + sNull + sDef;

                                        // Every column ends with a comma; the primary key clause
                                        // or the closing parenthesis follows it.
                                        tableCommandCreate = tableCommandCreate + sColCreate + ", \n";
                                        logText += String.Format(" script colonna: {0}  \n\r", sColCreate);

                                    }
                                }

                                // Assembled shape: BEGIN, then CREATE TABLE [T] ( columns and
                                // primary key clause ), then any CREATE INDEX statements, then
                                // END.
                                tableCommandCreate = tableCommandCreate + indexAdd + " \n";
                                tableCommandCreate += ") \n";
                                tableCommandCreate = tableCommandCreate + indexCreate + " \n";

                                tableCommandCreate += "END \n";

                                cmdSQL[iNrCmdSQL++] = tableCommandCreate;
                            }
                        }
                    }

                    // Statements run in queue order on the slave, and the loop stops after the
                    // first failure, whose message becomes sMsgCode. Later statements are neither
                    // run nor logged. Earlier statements stay applied, because no transaction
                    // wraps them.
                    if (iNrCmdSQL > 0)
                    {
                        for (int i = 0; _ret && i < iNrCmdSQL; i++)
                        {
                            if (cmdSQL[i] != null)
                            {
                                if (oConnSlave.State != ConnectionState.Open)
                                    oConnSlave.Open();

                                WTCommand cmdSlave = new WTCommand(cmdSQL[i], oConnSlave);
                                try
                                {
                                    // Each statement is logged before it runs, so a failing
                                    // statement appears in the log followed by its error.
                                    logText += String.Format("**** SCRIPT **** \n {0} \n", cmdSQL[i]);
                                    cmdSlave.ExecuteNonQuery();


                                }
                                catch (Exception ex)
                                {
                                    _ret = false;
                                    sMsgCode = ex.Message;

                                    logText += String.Format("**** ERROR **** \n {0}", ex.Message);

                                }
                            }
                        }
                    }

                    if (oConnSlave.State != ConnectionState.Open)
                        oConnSlave.Open();

                    // Shrinks the slave database (0, the current one) with TRUNCATEONLY once the
                    // queue is done, even when a statement failed. An error here propagates to the
                    // outer catch and turns the result false.
                    WTCommand cmdShrink = new WTCommand(@"DBCC SHRINKDATABASE(0, TRUNCATEONLY)", oConnSlave);
                    cmdShrink.ExecuteNonQuery();

                    #endregion


                }

                else if (tipo == DBTipo.Access)
                {
                    // The same release check as in the SQL Server branch, so IdSlave again
                    // holds the slave's value.
                    if (sTABLENAME_DBRel != String.Empty)
                    {
                        string cmdDBRelTable = "SELECT * FROM " + sTABLENAME_DBRel;
                        WTDataAdapter odaSlaveDBRel = new WTDataAdapter(cmdDBRelTable, oConnSlave);
                        WTDataAdapter odaMasterDBRel = new WTDataAdapter(cmdDBRelTable, oConnMaster);

                        DataTable tblSlave = new DataTable();
                        DataTable tblMaster = new DataTable();

                        odaSlaveDBRel.Fill(tblSlave);
                        odaMasterDBRel.Fill(tblMaster);

                        odaMasterDBRel.Dispose();
                        odaSlaveDBRel.Dispose();

                        if (tblSlave.Rows.Count == 1 && tblMaster.Rows.Count == 1)
                        {
                            string IdSlave = tblSlave.Rows[0][0].ToString();
                            string IdMaster = tblMaster.Rows[0][0].ToString();

                            if (IdMaster == IdSlave)
                            {
                                bAlreadyUpdated = true;
                                return true;
                            }
                            else
                            {
                                int nRelSlaveV1;
                                int nRelSlaveV2;
                                int nRelSlaveV3;
                                int nRelMasterV1;
                                int nRelMasterV2;
                                int nRelMasterV3;

                                bool bDowngrade = false;

                                int pos1Slave = IdSlave.IndexOf(".");
                                nRelSlaveV1 = Convert.ToInt16(IdSlave.Substring(0, pos1Slave));

                                int pos1Master = IdMaster.IndexOf(".");
                                nRelMasterV1 = Convert.ToInt16(IdMaster.Substring(0, pos1Master));

                                if (nRelSlaveV1 == nRelMasterV1)
                                {
                                    int pos2Slave = IdSlave.IndexOf(".", pos1Slave + 1);
                                    nRelSlaveV2 = Convert.ToInt16(IdSlave.Substring(pos1Slave + 1, pos2Slave - 1 - pos1Slave));

                                    int pos2Master = IdMaster.IndexOf(".", pos1Master + 1);
                                    nRelMasterV2 = Convert.ToInt16(IdMaster.Substring(pos1Master + 1, pos2Master - 1 - pos1Master));

                                    if (nRelSlaveV2 == nRelMasterV2)
                                    {
                                        nRelSlaveV3 = Convert.ToInt16(IdSlave.Substring(pos2Slave + 1));
                                        nRelMasterV3 = Convert.ToInt16(IdMaster.Substring(pos2Master + 1));

                                        if (nRelMasterV3 == nRelSlaveV3)
                                        {
                                            bAlreadyUpdated = true;
                                            return true;
                                        }
                                        else if (nRelSlaveV3 > nRelMasterV3)
                                            bDowngrade = true;
                                    }
                                    else if (nRelSlaveV2 > nRelMasterV2)
                                        bDowngrade = true;
                                }
                                else if (nRelSlaveV1 > nRelMasterV1)
                                    bDowngrade = true;

                                if (bDowngrade)
                                {
                                    sMsgCode = "ERROR: try to DB downgrade!";
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            sMsgCode = "ERROR: dbrel undefined";
                            return false;
                        }
                    }

                    #region DIFFERENZE SU TABELLE
                    // Access tables come from the OLE DB schema rowset, which needs the underlying
                    // OleDbConnection open. The ids are stored as 0 because every later lookup
                    // filters by table name.
                    if (oConnMaster.oleDb.State != ConnectionState.Open)
                        oConnMaster.oleDb.Open();
                    DataTable MasterTables = oConnMaster.oleDb.GetSchema("Tables");           
                    if (oConnSlave.oleDb.State != ConnectionState.Open)
                        oConnSlave.oleDb.Open();
                    DataTable SlaveTables = oConnSlave.oleDb.GetSchema("Tables");

                    DataColumn[] nomeTabelle = new DataColumn[1];
                    nomeTabelle[0] = SlaveTables.Columns["TABLE_NAME"];
                    // The slave list is keyed by TABLE_NAME for the Find below. Tables present
                    // only on the slave are ignored.
                    SlaveTables.PrimaryKey = nomeTabelle;

                    foreach (DataRow rMaster in MasterTables.Rows)
                    {
                        string sNome = rMaster["TABLE_NAME"].ToString();

                        DataRow rSlave = SlaveTables.Rows.Find(sNome);
                        TABLENAMELIST.Add(sNome, new AnalyseTable(0, 0, rSlave == null ? false : true));
                    }

                    #endregion

                    #region CREO TABELLE MANCANTI E SINCRONIZZO QUELLE ESISTENTI
                    int iNrCmdSQL = 0;
                    string[] cmdSQL = new string[1000];

                    DataTable MasterCols = new DataTable();
                    // The Indexes rowset for the whole database is read once per side and filtered
                    // per table with Select. Each row describes one index column, with INDEX_NAME,
                    // PRIMARY_KEY, UNIQUE and COLUMN_NAME.
                    DataTable MasterIndx = oConnMaster.oleDb.GetSchema("Indexes");

                    DataTable SlaveCols = new DataTable();

                    DataTable SlaveIndx = oConnSlave.oleDb.GetSchema("Indexes");

                    foreach (string kTable in TABLENAMELIST.Keys)
                    {
                        if (kTable.ToUpper() == kTable)
                        {
                            MasterCols.Clear();
                            SlaveCols.Clear();

                            // Restrictions are given in catalog, schema, table, column order, so
                            // only the current table's columns are returned. GetSchema returns a
                            // new DataTable, which replaces the one cleared above.
                            string[] tableRestrict = { null, null, kTable, null };

                            MasterCols = oConnMaster.oleDb.GetSchema("Columns", tableRestrict);

                            DataColumn[] keys = new DataColumn[1];
                            keys[0] = MasterCols.Columns["COLUMN_NAME"];
                            // Access columns are keyed by name only, unlike the name-plus-type key
                            // of the SQL Server path. A type change is therefore found as a
                            // difference and altered, not added and dropped.
                            MasterCols.PrimaryKey = keys;

                            // Single quotes in the table name are doubled, so the name is valid
                            // inside the Select filter string.
                            DataRow[] MasterIndxO = MasterIndx.Select("[TABLE_NAME] = '" + kTable.Replace("'", "''") + "'");

                            if (TABLENAMELIST[kTable]._ExistsInSlave)
                            {
                                SlaveCols = oConnSlave.oleDb.GetSchema("Columns", tableRestrict);
                                keys = new DataColumn[1];
                                keys[0] = SlaveCols.Columns["COLUMN_NAME"];
                                SlaveCols.PrimaryKey = keys;

                                DataRow[] SlaveIndxO = SlaveIndx.Select("[TABLE_NAME] = '" + kTable.Replace("'", "''") + "'");

                                object[] keyCols = new object[1];

                                string sIndName = String.Empty;
                                // Queues a DROP CONSTRAINT for each slave index absent from the
                                // master. Repeats of the previous row's index name are skipped.
                                foreach (DataRow rSl in SlaveIndxO)
                                {
                                    bool bFindIndx = false;
                                    if (sIndName != rSl["INDEX_NAME"].ToString())
                                    {
                                        foreach (DataRow rMa in MasterIndxO)
                                        {
                                            if (rSl["INDEX_NAME"].ToString() == rMa["INDEX_NAME"].ToString())
                                                bFindIndx = true;
                                        }
                                        if (!bFindIndx)
                                            cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable + "] DROP CONSTRAINT  " +
                                                rSl["INDEX_NAME"].ToString();

                                        sIndName = rSl["INDEX_NAME"].ToString();
                                    }
                                }

                                // cerco colonne mancanti o differenti
                                foreach (DataRow rMa in MasterCols.Rows)
                                {
                                    // Character types are the only ones whose maximum length is
                                    // compared and written; for other types,
                                    // CHARACTER_MAXIMUM_LENGTH is ignored.
                                    bool bcharType =
                                        Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.Char ||
                                        Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.WChar ||
                                        Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.VarChar ||
                                        Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.LongVarChar ||
                                        Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.VarWChar ||
                                        Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.LongVarWChar;

                                    // COLUMN_DEFAULT is read only when COLUMN_HASDEFAULT is true,
                                    // so a column without a default compares as empty text.
                                    string sDefMa = !Convert.ToBoolean(rMa["COLUMN_HASDEFAULT"]) ? string.Empty :
                                        rMa["COLUMN_DEFAULT"].ToString();

                                    keyCols[0] = rMa["COLUMN_NAME"].ToString();
                                    DataRow drExist = SlaveCols.Rows.Find(keyCols);
                                    if (drExist != null)
                                    {
                                        string sDefSl = !Convert.ToBoolean(drExist["COLUMN_HASDEFAULT"]) ? string.Empty :
                                            drExist["COLUMN_DEFAULT"].ToString();

                                        // Lengths are compared only for character types. A master
                                        // length of 50 against a slave length of 30 makes bLenComp
                                        // false.
                                        bool bLenComp = !bcharType ||
                                                Convert.ToInt64(rMa["CHARACTER_MAXIMUM_LENGTH"]) ==
                                                    Convert.ToInt64(drExist["CHARACTER_MAXIMUM_LENGTH"]);

                                        // A difference in data type, character length, nullability
                                        // or default queues an ALTER COLUMN built from the master
                                        // definition.
                                        if (Convert.ToInt32(rMa["DATA_TYPE"]) != Convert.ToInt32(drExist["DATA_TYPE"]) ||
                                            !bLenComp ||
                                            Convert.ToBoolean(rMa["IS_NULLABLE"]) != Convert.ToBoolean(drExist["IS_NULLABLE"])
                                            || sDefMa != sDefSl)
                                        {
                                            // modifico struttura colonna

                                            string sColType = GetCorrectlyType(Convert.ToInt32(rMa["DATA_TYPE"]));
                                            // Only NOT NULL is written; a nullable column gets no
                                            // null clause at all.
                                            string sNull = !Convert.ToBoolean(rMa["IS_NULLABLE"]) ? " NOT NULL" : "";

                                            // Example: a non-nullable character column NOME with
                                            // maximum length 50, whose code maps to TEXT, yields
                                            // "[NOME] TEXT (50)  NOT NULL"; a master default follows
                                            // as DEFAULT and its text.
                                            string sDefine = "[" + rMa["COLUMN_NAME"].ToString() + "] " +
                                                sColType + " " +
                                                      (bcharType ? "(" + rMa["CHARACTER_MAXIMUM_LENGTH"].ToString() + ") " : " ")
                                                      + sNull + (sDefMa != string.Empty ? " DEFAULT " + sDefMa : "");


                                            cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable + 
                                                                        "] ALTER COLUMN " +  sDefine ;
                                        }
                                    }
                                    else
                                    {
                                        // The master column is missing on the slave, so an ADD is
                                        // queued with the same type, length and null rules as the
                                        // alter path.
                                        bool bcharTypeMa =
                                            Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.Char ||
                                            Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.WChar ||
                                            Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.VarChar ||
                                            Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.LongVarChar ||
                                            Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.VarWChar ||
                                            Convert.ToInt32(rMa["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.LongVarWChar;

                                        string sNull = !Convert.ToBoolean(rMa["IS_NULLABLE"]) ? " NOT NULL" : "";

                                        string sAddCol = "[" + rMa["COLUMN_NAME"].ToString() + "] " +
                                                    Dati.clsSincro.GetCorrectlyType(Convert.ToInt32(rMa["DATA_TYPE"])) + " " +
                                                          (bcharTypeMa ? "(" + rMa["CHARACTER_MAXIMUM_LENGTH"].ToString() + ") " : " ")
                                                          + sNull;

                                        // aggiungo le colonne
                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable + "] ADD " + sAddCol ;
                                    }
                                }

                                // cerco colonne da eliminare
                                foreach (DataRow rSl in SlaveCols.Rows)
                                {
                                    // Slave columns whose name is absent on the master are queued
                                    // for dropping, after the adds and alters for this table.
                                    keyCols[0] = rSl["COLUMN_NAME"].ToString();
                                    if (MasterCols.Rows.Find(keyCols) == null)
                                    {
                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable +
                                        "] DROP COLUMN " + rSl["COLUMN_NAME"].ToString();
                                    }
                                }

                                //cerco indicizzazioni mancanti
                                string sPKName = String.Empty;
                                foreach (DataRow rMa in MasterIndxO)
                                {
                                    // Master primary keys missing on the slave are added as one
                                    // CLUSTERED key over the columns of its index rows, which the
                                    // rowset gives one after the other. Other missing indexes are
                                    // not created.
                                    bool bFindIndx = false;
                                    foreach (DataRow rSl in SlaveIndxO)
                                    {
                                        if (rSl["INDEX_NAME"].ToString() == rMa["INDEX_NAME"].ToString())
                                            bFindIndx = true;
                                    }
                                    if (!bFindIndx && Convert.ToBoolean(rMa["PRIMARY_KEY"]) && sPKName == rMa["INDEX_NAME"].ToString())
                                    {
                                        // stessa chiave: aggiungo la colonna prima della parentesi finale
                                        cmdSQL[iNrCmdSQL - 1] = cmdSQL[iNrCmdSQL - 1].Insert(cmdSQL[iNrCmdSQL - 1].Length - 1, ", " + rMa["COLUMN_NAME"].ToString());
                                    }
                                    else if (!bFindIndx && Convert.ToBoolean(rMa["PRIMARY_KEY"]))
                                    {
                                        sPKName = rMa["INDEX_NAME"].ToString();
                                        cmdSQL[iNrCmdSQL++] = "ALTER TABLE [" + kTable +
                                            "] ADD " +
                                           "CONSTRAINT " + rMa["INDEX_NAME"].ToString() + "  PRIMARY KEY " +
                                            "CLUSTERED (" +
                                             rMa["COLUMN_NAME"].ToString() + ")";

                                    }
                                }

                            }
                            else // tabella da creare
                            {
                                // The table exists only on the master. CREATE TABLE is built with
                                // the primary key inline, and each other index is queued
                                // separately.
                                logText += String.Format("******** TABELLA {0} non c'è \n\r", kTable);
                                string indexAdd = String.Empty;
                                string indexCreate = String.Empty;
                                // Holds every non-key CREATE INDEX. Each is queued as its own
                                // command after the CREATE TABLE, so an index is built only once
                                // its table exists. indexCreate is emptied after every hand-off.
                                ArrayList indexUNIQUE_Create = new ArrayList();

                                if (MasterIndxO.Length > 0)
                                {
                                    string sName = String.Empty;
                                    bool bPK = false;
                                    foreach (DataRow rIndx in MasterIndxO)
                                    {
                                        if (sName != rIndx["INDEX_NAME"].ToString())
                                        {
                                            if (sName != String.Empty)
                                            {
                                                // A closing non-key group is moved to the list
                                                // rather than left in indexCreate. This keeps the
                                                // CREATE TABLE text free of index statements.
                                                if (bPK)
                                                    indexAdd = indexAdd + "\n ) \n";
                                                else if (indexCreate != String.Empty)
                                                {
                                                   indexCreate = indexCreate + "\n ) \n";
                                                    indexUNIQUE_Create.Add(indexCreate);
                                                    indexCreate = String.Empty;
                                                }

                                            }

                                            sName = rIndx["INDEX_NAME"].ToString();

                                            if (Convert.ToBoolean(rIndx["PRIMARY_KEY"]))
                                            {
                                                bPK = true;
                                                indexAdd = indexAdd + " CONSTRAINT [" + rIndx["INDEX_NAME"].ToString() + "] PRIMARY KEY" +
                                                        " ( \n";
                                            }
                                            else
                                            {
                                                bPK = false;

                                                // UNIQUE is added when the rowset marks the index
                                                // unique. Unlike the table name, the index name is
                                                // not bracketed.
                                                indexCreate = indexCreate + " CREATE " +
                                                     (Convert.ToBoolean(rIndx["UNIQUE"]) ? "UNIQUE " : "") +
                                                    " INDEX " + rIndx["INDEX_NAME"].ToString() + " ON [" +
                                                    kTable + "] ( \n";
                                            }
                                        }
                                        else
                                        {
                                            if (bPK)
                                                indexAdd += ", \n";
                                            else
                                                indexCreate = indexCreate + ", \n";
                                        }

                                        // Access columns are written without ASC or DESC.
                                        if (bPK)
                                            indexAdd = indexAdd + "[" + rIndx["COLUMN_NAME"].ToString() + "] ";
                                        else
                                            indexCreate = indexCreate + "[" + rIndx["COLUMN_NAME"].ToString() + "] ";
                                    }
                                    if (bPK)
                                        indexAdd += "\n ) \n";
                                    else if (indexCreate != String.Empty)
                                    {
                                        indexCreate = indexCreate + "\n ) \n";
                                        indexUNIQUE_Create.Add(indexCreate);
                                        indexCreate = String.Empty;
                                    }
                                }
                                // creo tabelle da manca
                                string tableCommandCreate = String.Empty;
                                // Unlike the SQL Server branch, no BEGIN and END wrapper is used;
                                // the CREATE TABLE is a command on its own.
                                tableCommandCreate = tableCommandCreate + "CREATE TABLE [" + kTable +
                                                            "] (\n";

                                logText += String.Format(" nr colonne: {0}  \n\r", MasterCols.Rows.Count.ToString());

                                foreach (DataRow rCols in MasterCols.Rows)
                                {
                                    bool bcharType =
                                           Convert.ToInt32(rCols["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.Char ||
                                           Convert.ToInt32(rCols["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.WChar ||
                                           Convert.ToInt32(rCols["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.VarChar ||
                                           Convert.ToInt32(rCols["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.LongVarChar ||
                                           Convert.ToInt32(rCols["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.VarWChar ||
                                           Convert.ToInt32(rCols["DATA_TYPE"]) == (int)System.Data.OleDb.OleDbType.LongVarWChar;

                                    string sColCreate;

                                    string sNull = !Convert.ToBoolean(rCols["IS_NULLABLE"]) ? " NOT NULL" : "";

                                    sColCreate = "[" + rCols["COLUMN_NAME"].ToString() + "] " +
                                            Dati.clsSincro.GetCorrectlyType(Convert.ToInt32(rCols["DATA_TYPE"])) + " " +
                                                  (bcharType ? "(" + rCols["CHARACTER_MAXIMUM_LENGTH"].ToString() + ") " : " ")
                                                  + sNull;

                                    tableCommandCreate = tableCommandCreate + sColCreate + ", \n";
                                    logText += String.Format(" script colonna: {0}  \n\r", sColCreate);

                                }

                                tableCommandCreate = tableCommandCreate + indexAdd + " \n";
                                tableCommandCreate += ") \n";
                                // indexCreate is empty by this point, because every non-key index
                                // was moved to indexUNIQUE_Create.
                                tableCommandCreate = tableCommandCreate + indexCreate + " \n";

                                // The CREATE TABLE is queued first, with the index statements
                                // right after it, and the run loop keeps that order.
                                cmdSQL[iNrCmdSQL++] = tableCommandCreate;
                        
                                foreach (string sIndx in indexUNIQUE_Create)
                                    cmdSQL[iNrCmdSQL++] = sIndx;
                        
                            }
                        }
                    }

                    if (iNrCmdSQL > 0)
                    {
                        for (int i = 0; _ret && i < iNrCmdSQL; i++)
                        {
                            if (cmdSQL[i] != null)
                            {
                                // Access statements are logged as "to execute" and then marked OK
                                // just before they run. A failure therefore shows OK followed by
                                // an ERROR entry.
                                logText += String.Format("**** SCRIPT to execute **** \n {0}", cmdSQL[i]);
                                if (oConnSlave.State != ConnectionState.Open)
                                    oConnSlave.Open();

                                WTCommand cmdSlave = new WTCommand(cmdSQL[i], oConnSlave);
                                try
                                {
                                    logText += String.Format("**** SCRIPT OK **** \n ");
                                    cmdSlave.ExecuteNonQuery();

                                }
                                catch (Exception ex)
                                {
                                    _ret = false;
                                    sMsgCode = ex.Message;

                                    logText += String.Format("**** ERROR **** \n {0}", ex.Message);

                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, catalog reads, queue building or the shrink lands
                // here. The result becomes false, and the log is still written below.
                sMsgCode = ex.Message;
                _ret = false;
            }
            finally
            {
                // Connections are closed and disposed before the log is written, on every path,
                // including the early returns.
                oConnMaster.Close();
                oConnMaster.Dispose();

                oConnSlave.Close();
                oConnSlave.Dispose();
            }

            //
            // Salvataggio logfile
            //
            string log_path = @"c:\Updater";
            // The log is rebuilt on each run. The old file is deleted, a new one gets a header
            // with the time and date, and the accumulated text is appended. The directory and
            // delete calls sit outside the try, so an I/O error there propagates to the caller.
            // Errors while writing are swallowed.
            if (!Directory.Exists(log_path))
                Directory.CreateDirectory(log_path);

            if (File.Exists(log_path + @"\logSQL.txt"))
                File.Delete(log_path + @"\logSQL.txt");

            try
            {
                using (StreamWriter w = File.CreateText(log_path + @"\logSQL.txt"))
                {
                    w.WriteLine("Start log");
                    w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                        DateTime.Now.ToLongDateString());

                }

                // The file is reopened in append mode for the accumulated text, after the using
                // block above has released it.
                StreamWriter writer = File.AppendText(log_path + @"\logSQL.txt");

                writer.WriteLine(logText);

                // Update the underlying file.
                writer.Flush();
                writer.Close();
            }
            catch
            {
            }

            return _ret;
        }

        public static int GetVersioneSQL(string sConn)
        {
            int _ret = 9;
            string SQLCommand = @"SELECT @@version AS Version;";
            WTConnection oConn = new WTConnection(sConn);

            if (oConn.State != ConnectionState.Open)
                oConn.Open();

            WTDataAdapter daVersionSql = new WTDataAdapter(SQLCommand, oConn);
            DataTable tblVersion = new DataTable();
            daVersionSql.Fill(tblVersion);

            if (tblVersion.Rows.Count > 0)
            {
                string Version = tblVersion.Rows[0][0].ToString();
                int pos1 = Version.IndexOf(" - ");
                int pos2 = Version.IndexOf(".", pos1 + 3);

                // Text without " - " followed by a number can make int.Parse throw; the exception
                // goes to the caller.
                int nVS = int.Parse(Version.Substring(pos1 + 3, pos2 - (pos1 + 3)).Trim());
                if (nVS < 9)
                    _ret = 8;
            }

            oConn.Close();
            oConn.Dispose();
            return _ret;
        }

        /// <summary>
        /// Brings LOG_DISPOSITIVI to a layout with an int NR column that is NOT NULL with default
        /// 0, and a clustered primary key on IDDISPOSITIVO, DATA and NR. It tells three states
        /// apart: NR missing, NR present without a primary key, and both present, which needs no
        /// work. On failure it shows a message box and returns false. Steps already committed stay
        /// applied.
        /// </summary>
        public static bool UpdateStrutturaLOG_Dispositivi(string sConn)
        {
            bool _ret = true;

            try
            {
                // The query is run only for its metadata. Load with KeyInfo fills the column set
                // and sets PrimaryKey from the key information; the rows themselves are not used.
                string SQLCommand = "SELECT * FROM LOG_DISPOSITIVI WHERE (IDDISPOSITIVO IS NULL)";

                int iVersioneSQL = GetVersioneSQL(sConn);

                SqlCommand sqlCommand = new SqlCommand(SQLCommand, new SqlConnection(sConn));
                sqlCommand.Connection.Open();
                DataTable myDataTable = new DataTable();
                myDataTable.Load(sqlCommand.ExecuteReader(System.Data.CommandBehavior.KeyInfo));
                sqlCommand.Connection.Close();

                if (!myDataTable.Columns.Contains("NR"))
                {

                    #region DropRelations
                    // Drops the current primary key and the DATA default first. The rebuilt table
                    // reuses the name DF_LOG_DISPOSITIVI_DATA, and constraint names must be
                    // unique, so the old constraint has to go first.
                    string alterCommand = String.Empty;
                    try
                    {
                        WTConnection oConn = new WTConnection(sConn);
                        if (oConn.State != ConnectionState.Open)
                            oConn.Open();

                        // The first transaction only sets session options, which persist on the
                        // connection; the second transaction holds the DDL.
                        alterCommand = "BEGIN TRANSACTION \n\r ";
                        alterCommand += "SET QUOTED_IDENTIFIER ON \n\r ";
                        alterCommand += "SET ARITHABORT ON \n\r ";
                        alterCommand += "SET NUMERIC_ROUNDABORT OFF \n\r ";
                        alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON \n\r ";
                        alterCommand += "SET ANSI_NULLS ON \n\r ";
                        alterCommand += "SET ANSI_PADDING ON \n\r ";
                        alterCommand += "SET ANSI_WARNINGS ON \n\r ";
                        alterCommand += "COMMIT \n\r ";
                        alterCommand += "BEGIN TRANSACTION \n\r ";
                        alterCommand += "ALTER TABLE LOG_DISPOSITIVI \n\r ";
                        alterCommand += "    DROP CONSTRAINT PK_LOG_DISPOSITIVI_1 \n\r ";
                        alterCommand += "ALTER TABLE LOG_DISPOSITIVI \n\r ";
                        alterCommand += "    DROP CONSTRAINT DF_LOG_DISPOSITIVI_DATA \n\r ";
                        alterCommand += "COMMIT \n\r ";

                        WTCommand alterDT = new WTCommand(alterCommand, oConn);
                        // A timeout of 0 removes the command time limit, so long operations on
                        // large tables are not cut off.
                        alterDT.sqlCommand.CommandTimeout = 0;

                        alterDT.ExecuteNonQuery();

                        oConn.Close();
                    }
                    catch (Exception exc)
                    {
                        // Rethrowing with only the message hands it to the outer catch, which
                        // displays it. The original exception type and stack are not kept.
                        throw new Exception(exc.Message);
                    }
                    #endregion

                    #region AddColumn
                    try
                    {
                        // NR is added as nullable because existing rows have no value for it yet;
                        // the next step fills it.
                        WTConnection oConn = new WTConnection(sConn);
                        if (oConn.State != ConnectionState.Open)
                            oConn.Open();

                        // crea la nuova colonna NR
                        alterCommand = "BEGIN TRANSACTION \n\r ";
                        alterCommand += "SET QUOTED_IDENTIFIER ON \n\r ";
                        alterCommand += "SET ARITHABORT ON \n\r ";
                        alterCommand += "SET NUMERIC_ROUNDABORT OFF \n\r ";
                        alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON \n\r ";
                        alterCommand += "SET ANSI_NULLS ON \n\r ";
                        alterCommand += "SET ANSI_PADDING ON \n\r ";
                        alterCommand += "SET ANSI_WARNINGS ON \n\r ";
                        alterCommand += "COMMIT \n\r ";
                        alterCommand += "BEGIN TRANSACTION \n\r ";
                        alterCommand += "ALTER TABLE LOG_DISPOSITIVI ADD \n\r ";
                        alterCommand += "NR int NULL \n\r ";
                        alterCommand += "COMMIT \n\r ";

                        WTCommand alterDT = new WTCommand(alterCommand, oConn);
                        alterDT.ExecuteNonQuery();
                        oConn.Close();
                    }
                    catch (Exception exc)
                    {
                        throw new Exception(exc.Message);
                    }
                    #endregion

                    #region AddUpdate
                    try
                    {
                        WTConnection oConn = new WTConnection(sConn);
                        if (oConn.State != ConnectionState.Open)
                            oConn.Open();

                        // Every row gets NR = 0, so the copy into the rebuilt table, where NR is
                        // NOT NULL, does not fail on nulls.
                        alterCommand = "UPDATE [LOG_DISPOSITIVI] SET [NR] = 0";

                        WTCommand alterDT = new WTCommand(alterCommand, oConn);
                        alterDT.sqlCommand.CommandTimeout = 0;

                        alterDT.ExecuteNonQuery();

                        oConn.Close();
                    }
                    catch (Exception exc)
                    {
                        throw new Exception(exc.Message);
                    }
                    #endregion

                    #region AddConstraint
                    try
                    {
                        WTConnection oConn = new WTConnection(sConn);
                        if (oConn.State != ConnectionState.Open)
                            oConn.Open();

                        // Rebuilds the table. It creates Tmp_LOG_DISPOSITIVI with NR NOT NULL and
                        // defaults for DATA and NR, copies every row under an exclusive table
                        // lock, drops the original and renames the copy to the original name. IF
                        // EXISTS skips the copy when the table is empty.
                        alterCommand = "BEGIN TRANSACTION \n\r ";
                        alterCommand += "SET QUOTED_IDENTIFIER ON \n\r ";
                        alterCommand += "SET ARITHABORT ON \n\r ";
                        alterCommand += "SET NUMERIC_ROUNDABORT OFF \n\r ";
                        alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON \n\r ";
                        alterCommand += "SET ANSI_NULLS ON \n\r ";
                        alterCommand += "SET ANSI_PADDING ON \n\r ";
                        alterCommand += "SET ANSI_WARNINGS ON \n\r ";
                        alterCommand += "COMMIT \n\r ";
                        alterCommand += "BEGIN TRANSACTION \n\r ";
                        alterCommand += "CREATE TABLE Tmp_LOG_DISPOSITIVI \n\r ";
                        alterCommand += "    ( \n\r ";
                        alterCommand += "    IDDISPOSITIVO uniqueidentifier NOT NULL, \n\r ";
                        alterCommand += "    DATA datetime NOT NULL, \n\r ";
                        alterCommand += "    IDMODULO uniqueidentifier NOT NULL, \n\r ";
                        alterCommand += "    IDNODO uniqueidentifier NOT NULL, \n\r ";
                        alterCommand += "    PORTA varchar(10) NOT NULL, \n\r ";
                        alterCommand += "    INDIRIZZO_NR int NOT NULL, \n\r ";
                        alterCommand += "    DESCRI varchar(500) NULL, \n\r ";
                        alterCommand += "    STATO varchar(10) NULL, \n\r ";
                        alterCommand += "    MAILSEND bit NULL, \n\r ";
                        alterCommand += "    NR int NOT NULL \n\r ";
                        alterCommand += "    )  ON [PRIMARY] \n\r ";
                        alterCommand += "ALTER TABLE Tmp_LOG_DISPOSITIVI ADD CONSTRAINT \n\r ";
                        alterCommand += "    DF_LOG_DISPOSITIVI_DATA DEFAULT (getdate()) FOR DATA \n\r ";
                        alterCommand += "ALTER TABLE Tmp_LOG_DISPOSITIVI ADD CONSTRAINT \n\r ";
                        alterCommand += "    DF_LOG_DISPOSITIVI_NR DEFAULT ((0)) FOR NR \n\r ";
                        alterCommand += "IF EXISTS(SELECT * FROM LOG_DISPOSITIVI) \n\r ";
                        alterCommand += "     EXEC('INSERT INTO Tmp_LOG_DISPOSITIVI (IDDISPOSITIVO, DATA, IDMODULO, IDNODO, PORTA, INDIRIZZO_NR, DESCRI, STATO, MAILSEND, NR) \n\r ";
                        alterCommand += "        SELECT IDDISPOSITIVO, DATA, IDMODULO, IDNODO, PORTA, INDIRIZZO_NR, DESCRI, STATO, MAILSEND, NR FROM LOG_DISPOSITIVI WITH (HOLDLOCK TABLOCKX)') \n\r ";
                        alterCommand += "DROP TABLE LOG_DISPOSITIVI \n\r ";
                        alterCommand += "EXECUTE sp_rename N'Tmp_LOG_DISPOSITIVI', N'LOG_DISPOSITIVI', 'OBJECT'  \n\r ";
                        alterCommand += "COMMIT \n\r ";

                        WTCommand alterDT = new WTCommand(alterCommand, oConn);
                        alterDT.sqlCommand.CommandTimeout = 0;

                        alterDT.ExecuteNonQuery();

                        // RIAGGIUNTA DELLA CONSTRAINT
                        if (iVersioneSQL > 8)
                        {
                            // Re-adds the clustered primary key on IDDISPOSITIVO, DATA and NR.
                            // Every copied row has NR 0, so rows that repeat an IDDISPOSITIVO and
                            // DATA pair make this statement fail. Only servers reported as newer
                            // than 8 get the WITH option list.
                            alterCommand = "BEGIN TRANSACTION \n\r ";
                            alterCommand += "SET QUOTED_IDENTIFIER ON \n\r ";
                            alterCommand += "SET ARITHABORT ON \n\r ";
                            alterCommand += "SET NUMERIC_ROUNDABORT OFF \n\r ";
                            alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON \n\r ";
                            alterCommand += "SET ANSI_NULLS ON \n\r ";
                            alterCommand += "SET ANSI_PADDING ON \n\r ";
                            alterCommand += "SET ANSI_WARNINGS ON \n\r ";
                            alterCommand += "COMMIT \n\r ";
                            alterCommand += "BEGIN TRANSACTION \n\r ";
                            alterCommand += "ALTER TABLE LOG_DISPOSITIVI ADD CONSTRAINT \n\r ";
                            alterCommand += "    PK_LOG_DISPOSITIVI_1 PRIMARY KEY CLUSTERED  \n\r ";
                            alterCommand += "    ( \n\r ";
                            alterCommand += "    IDDISPOSITIVO, \n\r ";
                            alterCommand += "    DATA, \n\r ";
                            alterCommand += "    NR \n\r ";
                            alterCommand += "    ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY] \n\r ";
                            alterCommand += "COMMIT \n\r ";
                        }
                        else
                        {
                            // The form for the older server adds no WITH options and also sets
                            // SERIALIZABLE isolation on the connection.
                            alterCommand = "BEGIN TRANSACTION  \n\r ";
                            alterCommand += "SET QUOTED_IDENTIFIER ON  \n\r ";
                            alterCommand += "SET TRANSACTION ISOLATION LEVEL SERIALIZABLE  \n\r ";
                            alterCommand += "SET ARITHABORT ON  \n\r ";
                            alterCommand += "SET NUMERIC_ROUNDABORT OFF  \n\r ";
                            alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON  \n\r ";
                            alterCommand += "SET ANSI_NULLS ON  \n\r ";
                            alterCommand += "SET ANSI_PADDING ON  \n\r ";
                            alterCommand += "SET ANSI_WARNINGS ON  \n\r ";
                            alterCommand += "COMMIT  \n\r ";
                            alterCommand += "BEGIN TRANSACTION  \n\r ";
                            alterCommand += "ALTER TABLE dbo.LOG_DISPOSITIVI ADD CONSTRAINT  \n\r ";
                            alterCommand += "   PK_LOG_DISPOSITIVI_1 PRIMARY KEY CLUSTERED   \n\r ";
                            alterCommand += "	(  \n\r ";
                            alterCommand += "	IDDISPOSITIVO,  \n\r ";
                            alterCommand += "	DATA,  \n\r ";
                            alterCommand += "	NR  \n\r ";
                            alterCommand += "	) ON [PRIMARY]  \n\r ";
                            alterCommand += "COMMIT  \n\r ";
                        }
                        alterDT = new WTCommand(alterCommand, oConn);
                        alterDT.sqlCommand.CommandTimeout = 0;
                        alterDT.ExecuteNonQuery();
                        oConn.Close();
                    }
                    catch (Exception exc)
                    {
                        throw new Exception(exc.Message);
                    }
                    #endregion
                }
                else if (myDataTable.PrimaryKey == null || myDataTable.PrimaryKey.GetLength(0) <= 0)
                {
 
                    #region AddUpdate
                    string alterCommand = string.Empty;
                    try
                    {
                        WTConnection oConn = new WTConnection(sConn);
                        if (oConn.State != ConnectionState.Open)
                            oConn.Open();

                        // NR is reset to 0 on every row, which overwrites any values the column
                        // already held.
                        alterCommand = "UPDATE [LOG_DISPOSITIVI] SET [NR] = 0";

                        WTCommand alterDT = new WTCommand(alterCommand, oConn);
                        alterDT.sqlCommand.CommandTimeout = 0;

                        alterDT.ExecuteNonQuery();

                        oConn.Close();
                    }
                    catch (Exception exc)
                    {
                        throw new Exception(exc.Message);
                    }
                    #endregion

                    #region AddConstraint
                    try
                    {
                        WTConnection oConn = new WTConnection(sConn);
                        if (oConn.State != ConnectionState.Open)
                            oConn.Open();

                        // This rebuild drops both the DATA and the NR defaults before creating the
                        // copy, so the batch expects both constraints to exist under these names.
                        alterCommand = "BEGIN TRANSACTION \n\r ";
                        alterCommand += "SET QUOTED_IDENTIFIER ON \n\r ";
                        alterCommand += "SET ARITHABORT ON \n\r ";
                        alterCommand += "SET NUMERIC_ROUNDABORT OFF \n\r ";
                        alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON \n\r ";
                        alterCommand += "SET ANSI_NULLS ON \n\r ";
                        alterCommand += "SET ANSI_PADDING ON \n\r ";
                        alterCommand += "SET ANSI_WARNINGS ON \n\r ";
                        alterCommand += "COMMIT \n\r ";
                        alterCommand += "BEGIN TRANSACTION \n\r ";
                        alterCommand += "ALTER TABLE LOG_DISPOSITIVI \n\r ";
                        alterCommand += "   DROP CONSTRAINT DF_LOG_DISPOSITIVI_DATA \n\r ";
                        alterCommand += "ALTER TABLE LOG_DISPOSITIVI \n\r ";
                        alterCommand += "	DROP CONSTRAINT DF_LOG_DISPOSITIVI_NR \n\r ";
                        alterCommand += "CREATE TABLE Tmp_LOG_DISPOSITIVI \n\r ";
                        alterCommand += "    ( \n\r ";
                        alterCommand += "    IDDISPOSITIVO uniqueidentifier NOT NULL, \n\r ";
                        alterCommand += "    DATA datetime NOT NULL, \n\r ";
                        alterCommand += "    IDMODULO uniqueidentifier NOT NULL, \n\r ";
                        alterCommand += "    IDNODO uniqueidentifier NOT NULL, \n\r ";
                        alterCommand += "    PORTA varchar(10) NOT NULL, \n\r ";
                        alterCommand += "    INDIRIZZO_NR int NOT NULL, \n\r ";
                        alterCommand += "    DESCRI varchar(500) NULL, \n\r ";
                        alterCommand += "    STATO varchar(10) NULL, \n\r ";
                        alterCommand += "    MAILSEND bit NULL, \n\r ";
                        alterCommand += "    NR int NOT NULL \n\r ";
                        alterCommand += "    )  ON [PRIMARY] \n\r ";
                        alterCommand += "ALTER TABLE Tmp_LOG_DISPOSITIVI ADD CONSTRAINT \n\r ";
                        alterCommand += "    DF_LOG_DISPOSITIVI_DATA DEFAULT (getdate()) FOR DATA \n\r ";
                        alterCommand += "ALTER TABLE Tmp_LOG_DISPOSITIVI ADD CONSTRAINT \n\r ";
                        alterCommand += "    DF_LOG_DISPOSITIVI_NR DEFAULT ((0)) FOR NR \n\r ";
                        alterCommand += "IF EXISTS(SELECT * FROM LOG_DISPOSITIVI) \n\r ";
                        alterCommand += "     EXEC('INSERT INTO Tmp_LOG_DISPOSITIVI (IDDISPOSITIVO, DATA, IDMODULO, IDNODO, PORTA, INDIRIZZO_NR, DESCRI, STATO, MAILSEND, NR) \n\r ";
                        alterCommand += "        SELECT IDDISPOSITIVO, DATA, IDMODULO, IDNODO, PORTA, INDIRIZZO_NR, DESCRI, STATO, MAILSEND, NR FROM LOG_DISPOSITIVI WITH (HOLDLOCK TABLOCKX)') \n\r ";
                        alterCommand += "DROP TABLE LOG_DISPOSITIVI \n\r ";
                        alterCommand += "EXECUTE sp_rename N'Tmp_LOG_DISPOSITIVI', N'LOG_DISPOSITIVI', 'OBJECT'  \n\r ";
                        alterCommand += "COMMIT \n\r ";

                        WTCommand alterDT = new WTCommand(alterCommand, oConn);
                        alterDT.sqlCommand.CommandTimeout = 0;

                        alterDT.ExecuteNonQuery();

                        // Same choice of primary-key statement form as in the branch for a missing
                        // NR.
                        if (iVersioneSQL > 8)
                        {
                            alterCommand = "BEGIN TRANSACTION \n\r ";
                            alterCommand += "SET QUOTED_IDENTIFIER ON \n\r ";
                            alterCommand += "SET ARITHABORT ON \n\r ";
                            alterCommand += "SET NUMERIC_ROUNDABORT OFF \n\r ";
                            alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON \n\r ";
                            alterCommand += "SET ANSI_NULLS ON \n\r ";
                            alterCommand += "SET ANSI_PADDING ON \n\r ";
                            alterCommand += "SET ANSI_WARNINGS ON \n\r ";
                            alterCommand += "COMMIT \n\r ";
                            alterCommand += "BEGIN TRANSACTION \n\r ";
                            alterCommand += "ALTER TABLE LOG_DISPOSITIVI ADD CONSTRAINT \n\r ";
                            alterCommand += "    PK_LOG_DISPOSITIVI_1 PRIMARY KEY CLUSTERED  \n\r ";
                            alterCommand += "    ( \n\r ";
                            alterCommand += "    IDDISPOSITIVO, \n\r ";
                            alterCommand += "    DATA, \n\r ";
                            alterCommand += "    NR \n\r ";
                            alterCommand += "    ) WITH( STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY] \n\r ";
                            alterCommand += "COMMIT \n\r ";
                        }
                        else
                        {
                            alterCommand = "BEGIN TRANSACTION  \n\r ";
                            alterCommand += "SET QUOTED_IDENTIFIER ON  \n\r ";
                            alterCommand += "SET TRANSACTION ISOLATION LEVEL SERIALIZABLE  \n\r ";
                            alterCommand += "SET ARITHABORT ON  \n\r ";
                            alterCommand += "SET NUMERIC_ROUNDABORT OFF  \n\r ";
                            alterCommand += "SET CONCAT_NULL_YIELDS_NULL ON  \n\r ";
                            alterCommand += "SET ANSI_NULLS ON  \n\r ";
                            alterCommand += "SET ANSI_PADDING ON  \n\r ";
                            alterCommand += "SET ANSI_WARNINGS ON  \n\r ";
                            alterCommand += "COMMIT  \n\r ";
                            alterCommand += "BEGIN TRANSACTION  \n\r ";
                            alterCommand += "ALTER TABLE dbo.LOG_DISPOSITIVI ADD CONSTRAINT  \n\r ";
                            alterCommand += "   PK_LOG_DISPOSITIVI_1 PRIMARY KEY CLUSTERED   \n\r ";
                            alterCommand += "	(  \n\r ";
                            alterCommand += "	IDDISPOSITIVO,  \n\r ";
                            alterCommand += "	DATA,  \n\r ";
                            alterCommand += "	NR  \n\r ";
                            alterCommand += "	) ON [PRIMARY]  \n\r ";
                            alterCommand += "COMMIT  \n\r ";
                        }
                        alterDT = new WTCommand(alterCommand, oConn);
                        alterDT.sqlCommand.CommandTimeout = 0;
                        alterDT.ExecuteNonQuery();
                        oConn.Close();
                    }
                    catch (Exception exc)
                    {
                        throw new Exception(exc.Message);
                    }
                    #endregion
                }
            }
            catch (Exception exc)
            {
                // Every step's failure ends here. The message is shown to the user and the method
                // returns false.
                MessageBox.Show("UpdateStrutturaLOG_Dispositivi - " + exc.Message);
                _ret = false;
            }



            return _ret;
        }

        /// <summary>
        /// Rebuilds every index of LOG_DISPOSITIVI_DETTAGLIO, then shrinks the named database and
        /// each of its files with TRUNCATEONLY, which frees space at the end of files without
        /// moving pages. All errors are swallowed: a failing file is skipped, and any other failure
        /// ends the method silently.
        /// </summary>
        public static void RicostruisciIndici(string sConnSlave)
        {
            try
            {
                WTConnection oConnSlave = new WTConnection(sConnSlave);
                if (oConnSlave.State != ConnectionState.Open)
                    oConnSlave.Open();

                WTCommand cmdLogDisp = new WTCommand("ALTER INDEX ALL ON LOG_DISPOSITIVI_DETTAGLIO REBUILD", oConnSlave);
                // The rebuild runs without a time limit, because it can take long on a large
                // table.
                cmdLogDisp.sqlCommand.CommandTimeout = 0;
                cmdLogDisp.ExecuteNonQuery();

                // riduzione file
                if (oConnSlave.State != ConnectionState.Open)
                    oConnSlave.Open();

                // The state checks before each step reopen the connection if an earlier command
                // left it closed.
                cmdLogDisp = new WTCommand(@"DBCC SHRINKDATABASE(0, TRUNCATEONLY)", oConnSlave);
                cmdLogDisp.ExecuteNonQuery();

                // riduzione BLOB e file log
                if (oConnSlave.State != ConnectionState.Open)
                    oConnSlave.Open();
                DataTable tblFiles = new DataTable();
                // Lists the data and log files of the current database, one row each; each file is
                // shrunk on its own below.
                WTDataAdapter odaFiles = new WTDataAdapter(@"Select* FROM sys.database_files", oConnSlave);
                odaFiles.Fill(tblFiles);

                foreach (DataRow dfile in tblFiles.Rows)
                {
                    try
                    {
                        // File names are bracket-quoted with ] doubled, so any file name forms a
                        // valid identifier.
                        cmdLogDisp = new WTCommand(@"DBCC SHRINKFILE ([" +
                            dfile["name"].ToString().Replace("]", "]]") + "], TRUNCATEONLY)", oConnSlave);
                        cmdLogDisp.ExecuteNonQuery();
                    }
                    catch { }
                }
            }
            catch { }

        }

        /// <summary>
        /// Copies the rows of one table from master to slave, matching rows on the sColsID columns.
        /// Both tables are read whole into memory, and the slave table is changed in place
        /// according to tipoUpdate. The changes are written back through the slave adapter inside
        /// one transaction, which is committed only if every row succeeds. Returns false with the
        /// message on any failure.
        /// </summary>
        public static bool SincroContenuto(string sConnMaster,
            string sConnSlave,
            string sTABLENAME,
            DBTipo tipo,
            DBUpdate tipoUpdate,
            string[] sColsID,
            string[] sColsToUpdate,
            out string sMsgCode)
        {
            bool _ret = true;
            sMsgCode = String.Empty;

            try
            {
                if (tipo == DBTipo.MSSQL)
                {
                    DataTable MasterTable = new DataTable();
                    DataTable SlaveTable = new DataTable();

                    WTConnection oConnMaster = new WTConnection(sConnMaster);
                    WTConnection oConnSlave = new WTConnection(sConnSlave);

                    // The table name is bracket-quoted with ] doubled, so names with spaces or
                    // brackets still form valid queries.
                    string cmdSelectMaster = @"SELECT * FROM [" + sTABLENAME.Replace("]", "]]") + "]";
                    string cmdSelectSlave = @"SELECT * FROM [" + sTABLENAME.Replace("]", "]]") + "]";

                    WTDataAdapter odaMaster = new WTDataAdapter(cmdSelectMaster, oConnMaster);
                    WTDataAdapter odaSlave = new WTDataAdapter(cmdSelectSlave, oConnSlave);

                    odaMaster.Fill(MasterTable);
                    odaSlave.Fill(SlaveTable);

                    // Built over odaSlave before update runs and not referenced again.
                    WTCommandBuilder cmdBuilderSlave = new WTCommandBuilder(odaSlave);

                    #region ANALISI VECCHI RECORDS
                    bool bPK = false;
                    object[] IDKeys;

                    // The key columns become the slave table's primary key, so Find can look up
                    // each master row. With no key columns bPK stays false and the copy loop does
                    // nothing. Only substitute deletions, if any, then reach the slave.
                    if (sColsID.Length > 0)
                    {
                        DataColumn[] primaryKeyColsID = new DataColumn[sColsID.Length];
                        IDKeys = new object[sColsID.Length];
                        for (int i = 0; i < sColsID.Length; i++)
                            primaryKeyColsID[i] = SlaveTable.Columns[sColsID[i]];

                        SlaveTable.PrimaryKey = primaryKeyColsID;
                        bPK = true;
                    }
                    else
                        IDKeys = null;

                    // Rows are only marked deleted, so update later sends a delete for each one.
                    // The backward loop keeps the remaining indexes valid.
                    if (tipoUpdate == DBUpdate.substitute)
                    {
                        // elimina tutti i records
                        for (int i = SlaveTable.Rows.Count - 1; i >= 0; i--)
                            SlaveTable.Rows[i].Delete();
                    }

                    // per adesso ! mi allineo in maniera semplice C-C
                    foreach (DataRow _rMaster in MasterTable.Rows)
                    {
                        // Example with key ID, tipoUpdate add_update and sColsToUpdate {DESCR}:
                        // master ID 5 found on the slave has only DESCR overwritten. Master ID 7,
                        // absent on the slave, gets a new slave row holding every master column.
                        // With tipoUpdate add, ID 5 is left as it is.
                        if (bPK)
                        {
                            for (int i = 0; i < sColsID.Length; i++)
                                IDKeys[i] = _rMaster[sColsID[i]];

                            DataRow _rSlave = SlaveTable.Rows.Find(IDKeys);
                            // An empty sColsToUpdate leaves matched rows untouched, even in
                            // add_update mode.
                            if (_rSlave != null && tipoUpdate == DBUpdate.add_update && sColsToUpdate.Length > 0)
                            {
                                //salvo solo le colonne da aggiornare
                                _rSlave.BeginEdit();
                                foreach (string sCol in sColsToUpdate)
                                    _rSlave[sCol] = _rMaster[sCol];
                                _rSlave.EndEdit();
                            }
                            else if (_rSlave == null)
                            {
                                // in tutti gli altri casi faccio update esaustivo
                                _rSlave = SlaveTable.NewRow();
                                // Every master column is copied by name, so a master column
                                // missing on the slave throws and ends in the outer catch.
                                foreach (DataColumn dCol in MasterTable.Columns)
                                {
                                    _rSlave[dCol.ColumnName] = _rMaster[dCol.ColumnName];
                                }
                                SlaveTable.Rows.Add(_rSlave);
                            }
                        }
                    }

                    // The transaction is opened on the slave connection and bound to the adapter,
                    // so all generated statements share it.
                    if (oConnSlave.State == ConnectionState.Closed)
                        oConnSlave.Open();

                    WTTransaction trans = oConnSlave.BeginTrans();
                    try
                    {
                        //Update a DataTable existing in the .NET code with ADO.NET
                        odaSlave.SetTransaction(trans);
                        odaSlave.update(SlaveTable);
                        trans.Commit();
                    }
                    catch (Exception exc)
                    {
                        // On error the transaction is rolled back, so none of this call's row
                        // changes remain on the slave.
                        sMsgCode = exc.Message;
                        trans.Rollback();
                        _ret = false;
                    }
                    oConnSlave.Close();
                    oConnMaster.Dispose();
                    oConnSlave.Dispose();
                    #endregion
                }
                else if (tipo == DBTipo.Access)
                {
                    // Same flow as the SQL Server branch, over the Access connection strings.
                    DataTable MasterTable = new DataTable();
                    DataTable SlaveTable = new DataTable();

                    WTConnection oConnMaster = new WTConnection(sConnMaster);
                    WTConnection oConnSlave = new WTConnection(sConnSlave);

                    string cmdSelectMaster = @"SELECT * FROM [" + sTABLENAME.Replace("]", "]]") + "]";
                    string cmdSelectSlave = @"SELECT * FROM [" + sTABLENAME.Replace("]", "]]") + "]";

                    WTDataAdapter odaMaster = new WTDataAdapter(cmdSelectMaster, oConnMaster);
                    WTDataAdapter odaSlave = new WTDataAdapter(cmdSelectSlave, oConnSlave);

                    odaMaster.Fill(MasterTable);
                    odaSlave.Fill(SlaveTable);

                    WTCommandBuilder cmdBuilderSlave = new WTCommandBuilder(odaSlave);

                    #region ANALISI VECCHI RECORDS
                    bool bPK = false;
                    object[] IDKeys;

                    // Same key setup: without key columns the copy loop does nothing, and only
                    // substitute deletions reach the slave.
                    if (sColsID.Length > 0)
                    {
                        DataColumn[] primaryKeyColsID = new DataColumn[sColsID.Length];
                        IDKeys = new object[sColsID.Length];
                        for (int i = 0; i < sColsID.Length; i++)
                            primaryKeyColsID[i] = SlaveTable.Columns[sColsID[i]];    

                        SlaveTable.PrimaryKey = primaryKeyColsID;
                        bPK = true;
                    }
                    else
                        IDKeys = null;

                    // Marks every slave row deleted; update sends the deletions together with any
                    // rows added below.
                    if (tipoUpdate == DBUpdate.substitute)
                    {
                        // elimina tutti i records
                        for (int i = SlaveTable.Rows.Count - 1; i >= 0; i--)
                            SlaveTable.Rows[i].Delete();
                    }

                    // per adesso ! mi allineo in maniera semplice C-C
                    foreach (DataRow _rMaster in MasterTable.Rows)
                    {
                        if (bPK)
                        {
                            for (int i = 0; i < sColsID.Length; i++)
                                IDKeys[i] = _rMaster[sColsID[i]];

                            // A slave row matching the master key is updated only in add_update
                            // mode with columns listed; a missing row is added with every master
                            // column.
                            DataRow _rSlave = SlaveTable.Rows.Find(IDKeys);
                            if (_rSlave != null && tipoUpdate == DBUpdate.add_update && sColsToUpdate.Length > 0)
                            {
                                //salvo solo le colonne da aggiornare
                                _rSlave.BeginEdit();
                                foreach (string sCol in sColsToUpdate)
                                    _rSlave[sCol] = _rMaster[sCol];
                                _rSlave.EndEdit();
                            }
                            else if (_rSlave == null)
                            {
                                // in tutti gli altri casi faccio update esaustivo
                                _rSlave = SlaveTable.NewRow();
                                foreach (DataColumn dCol in MasterTable.Columns)
                                    _rSlave[dCol.ColumnName] = _rMaster[dCol.ColumnName];

                                SlaveTable.Rows.Add(_rSlave);
                            }
                        }
                    }

                    if (oConnSlave.State == ConnectionState.Closed)
                        oConnSlave.Open();

                    // All adapter statements run in one transaction, committed together or rolled
                    // back on the first error.
                    WTTransaction trans = oConnSlave.BeginTrans();
                    try
                    {
                        //Update a DataTable existing in the .NET code with ADO.NET
                        odaSlave.SetTransaction(trans);
                        odaSlave.update(SlaveTable);
                        trans.Commit();
                    }
                    catch (Exception exc)
                    {
                        sMsgCode = exc.Message;
                        trans.Rollback();
                        _ret = false;
                    }
                    oConnSlave.Close();
                    oConnMaster.Dispose();
                    oConnSlave.Dispose();

                    #endregion
                }
            }
            catch (Exception exc)
            {
                // Failures before the transaction, such as fills, key setup or row copying, land
                // here with the message.
                sMsgCode = exc.Message;
                _ret = false;
            }

            return _ret;
        }
    }
}
