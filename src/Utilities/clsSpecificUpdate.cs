/*
 * Applies two dated migrations, each guarded by a release string with year, month and day at
 * positions 0, 5 and 8, such as 2014.09.20. Update_20140920 reads the release itself through
 * clsCheckCorrectLimits.DaiRel and drops two command tables. Update_20230901 takes the previous
 * release from its caller and turns each mail recipient's single exclusion time range plus weekday
 * flags into one row per day in MAIL_DESTINATARI_FASCEORARIE_ESCLUSE, built by AddRecordFasce. Both
 * open their own connection, report errors in a message box instead of throwing, and close the
 * connection at the end.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Updater.Dati;

namespace Updater.Utilities
{
    public class clsSpecificUpdate
    {
        public void Update_20140920(string sConn)
        {
            // The release must be at least ten characters long: an empty string from DaiRel makes
            // Substring throw here, outside the try blocks.
            string sRel = clsCheckCorrectLimits.DaiRel(sConn);
            string smyYEAR = sRel.Substring(0, 4);
            string smyMonth = sRel.Substring(5, 2);
            string smyDay = sRel.Substring(8, 2);
            // True for releases before 2014.09.20: 2014.09.19 and 2013.12.31 run the drops, while
            // 2014.09.20 and later do nothing.
            if ((Convert.ToInt16(smyYEAR) < 2014) ||
                (Convert.ToInt16(smyYEAR) == 2014 && Convert.ToInt16(smyMonth) < 9)
                 ||
               (Convert.ToInt16(smyYEAR) == 2014 && Convert.ToInt16(smyMonth) == 9 && Convert.ToInt16(smyDay) < 20))
            {
                WTConnection conn = new WTConnection(sConn);
                // Each drop has its own try, so if the first table is already gone the second drop
                // is still attempted.
                try
                {
                    if (conn.State != ConnectionState.Open) conn.Open();

                    WTCommand cmdSysUpdate = new WTCommand("drop table [COMANDI_IN_ATTESA]", conn);
                    cmdSysUpdate.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                try
                {
                    if (conn.State != ConnectionState.Open) conn.Open();

                    WTCommand cmdSysUpdate = new WTCommand("drop table [COMANDI_LOG]", conn);
                    cmdSysUpdate.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // Closes only if a try left the connection open; a failed Open leaves nothing to
                // close.
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }


        #region Update_20230901
        /// <summary>
        /// The same ten-character precondition applies to prevREL, and Substring throws outside the
        /// try if it is shorter.
        /// </summary>
        public void Update_20230901(string prevREL, string sConn)
        {
            string smyYEAR = prevREL.Substring(0, 4);
            string smyMonth = prevREL.Substring(5, 2);
            string smyDay = prevREL.Substring(8, 2);
            // The day is ignored: 2023.08.31 runs the migration, while 2023.09.01 or later skips
            // it.
            if ((Convert.ToInt16(smyYEAR) < 2023) ||
                (Convert.ToInt16(smyYEAR) == 2023 && Convert.ToInt16(smyMonth) < 9))
            {
                WTConnection conn = new WTConnection(sConn);
                try
                {
                    if (conn.State != ConnectionState.Open) conn.Open();

                    DataTable dtDest = new DataTable();
                    WTDataAdapter daDest = new WTDataAdapter("SELECT * FROM MAIL_DESTINATARI", conn);
                    // The update command writes back the two times, the seven day flags and the
                    // two new flags, keyed by IDDesti.
                    WTCommand cUpd = new WTCommand("UPDATE MAIL_DESTINATARI SET OraInizioEsclusione=@OraInizioEsclusione, OraFineEsclusione=@OraFineEsclusione, Lunedì=@Lunedì, Martedì=@Martedì," +
                        "Mercoledì=@Mercoledì, Giovedì=@Giovedì, Venerdì=@Venerdì, Sabato=@Sabato, Domenica=@Domenica, FasceOrarieEsclusione=@FasceOrarieEsclusione, FasceGiornaliere=@FasceGiornaliere WHERE IDDesti=@IDDesti", conn);
                    cUpd.AddParameter("@IDDesti", SqlDbType.UniqueIdentifier, 16, "IDDesti");
                    cUpd.AddParameter("@OraInizioEsclusione", SqlDbType.VarChar, 10, "OraInizioEsclusione");
                    cUpd.AddParameter("@OraFineEsclusione", SqlDbType.VarChar, 10, "OraFineEsclusione");
                    cUpd.AddParameter("@Lunedì", SqlDbType.Bit, 1, "Lunedì");
                    cUpd.AddParameter("@Martedì", SqlDbType.Bit, 1, "Martedì");
                    cUpd.AddParameter("@Mercoledì", SqlDbType.Bit, 1, "Mercoledì");
                    cUpd.AddParameter("@Giovedì", SqlDbType.Bit, 1, "Giovedì");
                    cUpd.AddParameter("@Venerdì", SqlDbType.Bit, 1, "Venerdì");
                    cUpd.AddParameter("@Sabato", SqlDbType.Bit, 1, "Sabato");
                    cUpd.AddParameter("@Domenica", SqlDbType.Bit, 1, "Domenica");
                    cUpd.AddParameter("@FasceOrarieEsclusione", SqlDbType.Bit, 1, "FasceOrarieEsclusione");
                    cUpd.AddParameter("@FasceGiornaliere", SqlDbType.Bit, 1, "FasceGiornaliere");
                    daDest.SetUpdateCommand(cUpd);
                    daDest.Fill(dtDest);

                    // Existing slot rows are loaded so the table has the columns AddRecordFasce
                    // fills; the slot adapter is given only an insert command.
                    WTDataAdapter daFasce = new WTDataAdapter("SELECT * FROM MAIL_DESTINATARI_FASCEORARIE_ESCLUSE", conn);
                    DataTable dtFasce = new DataTable();
                    cUpd = new WTCommand("INSERT INTO MAIL_DESTINATARI_FASCEORARIE_ESCLUSE" +
                        "(IDDestiDisable, IDDesti, OraInizioEsclusione, OraFineEsclusione, GiornoSettimana)" +
                        " VALUES(@IDDestiDisable, @IDDesti, @OraInizioEsclusione, @OraFineEsclusione, @GiornoSettimana)", conn);
                    cUpd.AddParameter("@IDDestiDisable", SqlDbType.UniqueIdentifier, 16, "IDDestiDisable");
                    cUpd.AddParameter("@IDDesti", SqlDbType.UniqueIdentifier, 16, "IDDesti");
                    cUpd.AddParameter("@OraInizioEsclusione", SqlDbType.VarChar, 10, "OraInizioEsclusione");
                    cUpd.AddParameter("@OraFineEsclusione", SqlDbType.VarChar, 10, "OraFineEsclusione");
                    cUpd.AddParameter("@GiornoSettimana", SqlDbType.VarChar, 10, "GiornoSettimana");
                    daFasce.SetInsertCommand(cUpd);
                    daFasce.Fill(dtFasce);

                    if (dtDest.Rows.Count > 0)
                    {
                        foreach (DataRow drDest in dtDest.Rows)
                        {
                            bool bFasce = false;
                            // Null day flags are set to false so the (bool) casts below cannot
                            // fail on DBNull.
                            if (drDest["Lunedì"] == DBNull.Value) { drDest["Lunedì"] = false; }
                            if (drDest["Martedì"] == DBNull.Value) { drDest["Martedì"] = false; }
                            if (drDest["Mercoledì"] == DBNull.Value) { drDest["Mercoledì"] = false; }
                            if (drDest["Giovedì"] == DBNull.Value) { drDest["Giovedì"] = false; }
                            if (drDest["Venerdì"] == DBNull.Value) { drDest["Venerdì"] = false; }
                            if (drDest["Sabato"] == DBNull.Value) { drDest["Sabato"] = false; }
                            if (drDest["Domenica"] == DBNull.Value) { drDest["Domenica"] = false; }
                            // Slots are made only when a start or an end time exists; a recipient
                            // with day flags but no times keeps its flags unchanged.
                            if (!string.IsNullOrEmpty(drDest["OraInizioEsclusione"].ToString()) || !string.IsNullOrEmpty(drDest["OraFineEsclusione"].ToString()))
                            {
                                // Each set day is moved, not copied: its flag is cleared and one
                                // slot row is added with that day's code, 1 for Monday through 6
                                // for Saturday.
                                if ((bool)drDest["Lunedì"])
                                {
                                    bFasce = true;
                                    drDest["Lunedì"] = false;
                                    AddRecordFasce(dtFasce, "1", (Guid)drDest["IDDesti"], drDest["OraInizioEsclusione"].ToString(), drDest["OraFineEsclusione"].ToString());
                                }
                                if ((bool)drDest["Martedì"])
                                {
                                    bFasce = true;
                                    drDest["Martedì"] = false;
                                    AddRecordFasce(dtFasce, "2", (Guid)drDest["IDDesti"], drDest["OraInizioEsclusione"].ToString(), drDest["OraFineEsclusione"].ToString());
                                }
                                if ((bool)drDest["Mercoledì"])
                                {
                                    bFasce = true;
                                    drDest["Mercoledì"] = false;
                                    AddRecordFasce(dtFasce, "3", (Guid)drDest["IDDesti"], drDest["OraInizioEsclusione"].ToString(), drDest["OraFineEsclusione"].ToString());
                                }
                                if ((bool)drDest["Giovedì"])
                                {
                                    bFasce = true;
                                    drDest["Giovedì"] = false;
                                    AddRecordFasce(dtFasce, "4", (Guid)drDest["IDDesti"], drDest["OraInizioEsclusione"].ToString(), drDest["OraFineEsclusione"].ToString());
                                }
                                if ((bool)drDest["Venerdì"])
                                {
                                    bFasce = true;
                                    drDest["Venerdì"] = false;
                                    AddRecordFasce(dtFasce, "5", (Guid)drDest["IDDesti"], drDest["OraInizioEsclusione"].ToString(), drDest["OraFineEsclusione"].ToString());
                                }
                                if ((bool)drDest["Sabato"])
                                {
                                    bFasce = true;
                                    drDest["Sabato"] = false;
                                    AddRecordFasce(dtFasce, "6", (Guid)drDest["IDDesti"], drDest["OraInizioEsclusione"].ToString(), drDest["OraFineEsclusione"].ToString());
                                }
                                if ((bool)drDest["Domenica"])
                                {
                                    bFasce = true;
                                    drDest["Domenica"] = false;
                                    // Sunday is coded 0, not 7.
                                    AddRecordFasce(dtFasce, "0", (Guid)drDest["IDDesti"], drDest["OraInizioEsclusione"].ToString(), drDest["OraFineEsclusione"].ToString());
                                }
                            }
                            // This runs for every recipient, so the times are cleared even when no
                            // day flag produced a slot.
                            drDest["OraInizioEsclusione"] = string.Empty;
                            drDest["OraFineEsclusione"] = string.Empty;
                            // Example: Lunedì and Venerdì set with 08:00 to 12:00 give slots 1 and
                            // 5 from 08:00 to 12:00, both flags false, empty times and
                            // FasceOrarieEsclusione true.
                            drDest["FasceOrarieEsclusione"] = bFasce;
                            drDest["FasceGiornaliere"] = false;
                        }
                        // Recipients are saved before the new slots, and both saves run only when
                        // at least one recipient was loaded.
                        daDest.update(dtDest);
                        daFasce.update(dtFasce);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, such as an IDDesti that is not a Guid in the cast, ends the
                    // loop and skips both saves, and is reported in a message box.
                    MessageBox.Show(ex.Message);
                }
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Builds one slot row with a fresh GUID key. An empty start becomes 00:00 and an empty end
        /// 23:59, so a recipient with only an end time of 07:00 gets a slot from 00:00 to 07:00.
        /// </summary>
        private void AddRecordFasce(DataTable dtFasce, string sDay, Guid iddesti, string sINI, string sEND)
        {
            DataRow drNew = dtFasce.NewRow();
            drNew["IDDestiDisable"] = Guid.NewGuid();
            drNew["IDDesti"] = iddesti;
            drNew["OraInizioEsclusione"] = string.IsNullOrEmpty(sINI) ? "00:00" : sINI;
            drNew["OraFineEsclusione"] = string.IsNullOrEmpty(sEND) ? "23:59" : sEND;
            drNew["GiornoSettimana"] = sDay;
            dtFasce.Rows.Add(drNew);
        }

        #endregion
    }
}
