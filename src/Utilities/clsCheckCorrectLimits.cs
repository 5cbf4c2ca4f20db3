/*
 * Rewrites device limit formulas once, and only for a database at release 2011.07.01. It loads
 * every current-device detail row into a table held in a field, whose adapter has an update
 * command. It also loads a device list and a join that maps each module detail ID to the matching
 * device detail ID. For each device it replaces the IDs inside ID(...) in FORM_MIN and FORM_MAX
 * with that device's detail IDs, then saves the table. DaiRel reads the release string and is also
 * used by clsSpecificUpdate.
 */
using System;
using System.Data;
using Updater.Dati;

namespace Updater.Utilities
{
    public class clsCheckCorrectLimits
    {
        /// <summary>
        /// Marks the start of each reference in a formula; the ID runs from after this marker to
        /// the next closing parenthesis.
        /// </summary>
        private string IDGUID = "ID(";
        /// <summary>
        /// _daDetails and _dtDetails are set by DaiDettagliCompleti and saved by
        /// SalvaDettagliConForLimits, so that call order is required.
        /// </summary>
        private WTDataAdapter _daDetails;
        private DataTable _dtDetails;
        public void CheckLimits_rel20110701(string sConn)
        {
            // This is an exact string match: any other release, or an empty string when DBREL
            // cannot be read, skips the whole rewrite.
            if (DaiRel(sConn) == "2011.07.01")
            {
                WTConnection conn = new WTConnection(sConn);
                DaiDettagliCompleti(conn);
                DataTable dtModuli = DaiElencoStrumenti(conn);
                DataTable dtRel = DaiModelloDettaglioCompleti(conn);

                foreach (DataRow dr in dtModuli.Rows)
                {
                    // Both views are narrowed to the current device, so the IDs in a formula are
                    // looked up only among that device's own mappings.
                    DataView view = new DataView(_dtDetails, "IDDISPOSITIVO='" + dr["IDDISPOSITIVO"].ToString() + "'", "", DataViewRowState.CurrentRows);
                    DataView viewRel = new DataView(dtRel, "IDDISPOSITIVO='" + dr["IDDISPOSITIVO"].ToString() + "'", "", DataViewRowState.CurrentRows);
                    foreach (DataRowView drv in view)
                    {
                        if (drv["FORM_MIN"] != DBNull.Value)
                        {
                            string sValFormula = drv["FORM_MIN"].ToString();
                            drv["FORM_MIN"] = TraduciFormula(sValFormula, viewRel);
                        }
                        if (drv["FORM_MAX"] != DBNull.Value)
                        {
                            string sValFormula = drv["FORM_MAX"].ToString();
                            drv["FORM_MAX"] = TraduciFormula(sValFormula, viewRel);
                        }
                    }
                }
                SalvaDettagliConForLimits();
            }
        }
        /// <summary>
        /// Example: given a row whose IDDETT is A1 and whose ID is B7, ID(a1)*2 becomes ID(B7)*2.
        /// The lookup ignores case, and an ID with no matching row is left as is. Any exception,
        /// such as ID( with no closing parenthesis, returns the formula as translated so far.
        /// </summary>
        private string TraduciFormula(string sValFormula, DataView dtRel)
        {
            string retVal = string.Empty;
            try
            {
                int IndStart;
                int IndEnd;


                IndStart = sValFormula.IndexOf(IDGUID);
                while (IndStart >= 0)
                {
                    IndStart += IDGUID.Length;
                    IndEnd = sValFormula.IndexOf(")", IndStart);

                    string sOldIdGuid = sValFormula.Substring(IndStart, IndEnd - IndStart);



                    foreach (DataRowView drv in dtRel)
                    {
                        if (drv["IDDETT"].ToString().ToUpper() == sOldIdGuid.ToUpper())
                        {
                            // Replace changes every occurrence of the old ID in the formula, not
                            // only the one just found.
                            sValFormula = sValFormula.Replace(sOldIdGuid, drv["ID"].ToString());
                            break;
                        }
                    }

                    // The next search starts from the position of the previous closing
                    // parenthesis.
                    IndStart = sValFormula.IndexOf(IDGUID, IndEnd);
                }
                retVal = sValFormula;
            }
            catch
            {
                retVal = sValFormula;
            }
            return retVal;
        }

        public DataTable DaiModelloDettaglioCompleti(WTConnection conn)
        {
            DataTable dtSel = new DataTable();
            // Joining on module and variable pairs each device detail ID with the module detail
            // ID, aliased IDDETT, that shares its IDMODULO and IDVAR.
            WTDataAdapter daSel = new WTDataAdapter("SELECT DISPOSITIVI_CORRENTI.IDDISPOSITIVO, DISPOSITIVI_CORRENTI_DETTAGLIO.ID, MODULI_DETTAGLIO.ID AS IDDETT " +
                        "FROM DISPOSITIVI_CORRENTI_DETTAGLIO INNER JOIN " +
                        "DISPOSITIVI_CORRENTI ON DISPOSITIVI_CORRENTI_DETTAGLIO.IDDISPOSITIVO = DISPOSITIVI_CORRENTI.IDDISPOSITIVO INNER JOIN " +
                        "MODULI_DETTAGLIO ON DISPOSITIVI_CORRENTI.IDMODULO = MODULI_DETTAGLIO.IDMODULO AND " +
                        "DISPOSITIVI_CORRENTI_DETTAGLIO.IDVAR = MODULI_DETTAGLIO.IDVAR", conn);
            daSel.Fill(dtSel);
            return dtSel;
        }
        public DataTable DaiDettagliCompleti(WTConnection conn)
        {
            string sSQLSel = "SELECT ID,IDDISPOSITIVO,IDVAR,FORM_MIN,FORM_MAX FROM DISPOSITIVI_CORRENTI_DETTAGLIO ";
            // Only FORM_MIN and FORM_MAX are written back, keyed by the GUID ID column.
            string sSQLUpd = "UPDATE DISPOSITIVI_CORRENTI_DETTAGLIO SET FORM_MIN=@FORM_MIN, FORM_MAX=@FORM_MAX WHERE (ID=@ID)";

            _daDetails = new WTDataAdapter(sSQLSel, conn);
            WTCommand cmd = new WTCommand(sSQLUpd, conn);
            cmd.AddParameter("@FORM_MIN", SqlDbType.VarChar, 100, "FORM_MIN");
            cmd.AddParameter("@FORM_MAX", SqlDbType.VarChar, 100, "FORM_MAX");
            cmd.AddParameter("@ID", SqlDbType.UniqueIdentifier, 16, "ID");

            _daDetails.SetUpdateCommand(cmd);

            _dtDetails = new DataTable();
            _daDetails.Fill(_dtDetails);
            return _dtDetails;
        }
        public DataTable DaiElencoStrumenti(WTConnection conn)
        {
            DataTable dtRet = new DataTable();
            WTDataAdapter daSel = new WTDataAdapter("SELECT IDDISPOSITIVO,IDMODULO FROM DISPOSITIVI_CORRENTI ", conn);
            daSel.Fill(dtRet);
            return dtRet;
        }
        public static string DaiRel(string sConn)
        {
            try
            {
                DataTable dt = new DataTable();
                WTConnection conn = new WTConnection(sConn);
                WTDataAdapter daRLL = new WTDataAdapter("SELECT * FROM DBREL ", conn);
                daRLL.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read; its DBREL value is the release string, such as
                    // 2011.07.01.
                    return dt.Rows[0]["DBREL"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                // Any error while opening or reading DBREL yields an empty string, the same as an
                // empty table.
                return string.Empty;
            }

        }
        public bool SalvaDettagliConForLimits()
        {
            _daDetails.update(_dtDetails);
            return true;
        }
    }
}
