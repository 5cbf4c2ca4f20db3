using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using Updater.Dati;
using Updater.Utilities;

namespace Updater
{
    public partial class Main_Updater : Form
    {
        #region   Variabili globali

        #region   Variabile Privata

        private clsMessages _cls = new clsMessages("EN");
        bool _bInUpdate;
        XMLConfig _cfg = new XMLConfig();
        ArrayList _fileEsclusi = COSTANTI.EstensioniNoBackup();
        string[] _sPathFileConfig = new string[2] { string.Empty, string.Empty };
        string _sConfigApplication = string.Empty;
        int _newMajorVersion = -1;
        int _newMinorVersion = -1;
        int _newBuildVersion = -1;
        int _iUpdateStep;
        bool _isClient;
        bool _isSDCardOnly;
        bool _bGENException;
        bool _bGENSQLException;

        string _sPathMainApplication = string.Empty;
        string _sConnectionString = string.Empty;

        /* Esempio
         * Data Source=[[IP Address]];Initial Catalog=[[DatabaseNome]];Persist Security Info=True;User ID=[[UTENTE]];Password=[[PASSWORD]]    
         */
        string _sConnStringERRException = string.Empty; 
        #endregion

        #region    Variabile Pubbliche
        #endregion
        #endregion    Fine Variabili globali

        #region   Metodi
        /// <summary>   Metodo costruttore. </summary>
        public Main_Updater()
        {
            this.InitializeComponent();
            Text = wt_lblMainPath.Text = _cls.GetMessage("Titolo");

            wt_toolTip.SetToolTip(btnClose, _cls.GetMessage("CLOSE"));
            wt_toolTip.SetToolTip(btnCopy, _cls.GetMessage("COPY"));
            wt_toolTip.SetToolTip(btnUpdate, _cls.GetMessage("UPDATE"));
            wt_toolTip.SetToolTip(btnMainPath, _cls.GetMessage("SEARCH"));

            string sTeleNetEXE = Directory.GetCurrentDirectory() + "\\EXE\\TeleNet.exe";
            try
            {
                _newMajorVersion = AssemblyName.GetAssemblyName(sTeleNetEXE).Version.Major;
                _newMinorVersion = AssemblyName.GetAssemblyName(sTeleNetEXE).Version.Minor;
                _newBuildVersion = AssemblyName.GetAssemblyName(sTeleNetEXE).Version.Build;
            }
            catch { }

            this.pnlLicInt.Visible = true;
            this.btnUpdate.Visible = true;
            this.btnUpdate.Enabled = false;
            this.ShowBtnFinish(false);            
        }

        /// <summary>   Metodo privato per cambiare l'elemento della lista ImageList quello visualizzato. </summary>
        /// <param name="iNr">  . </param>
        private void ChangeIcon(int iNr)
        {
            if (InvokeRequired)
            {
                ChangeIconCbk method = this.ChangeIcon;
                BeginInvoke(method, new object[] { iNr });
                return;
            }
            try { img.ImageIndex = iNr; }
            catch { img.ImageIndex = COSTANTI.ICON_START; }
        }

        /// <summary>   Metodo per uccidere i processi se aperti. </summary>
        /// <param name="sName">    Path esteso del file. </param>
        /// <returns>   ritorna esito. </returns>
        private bool KillApplication(string sName)
        {
            bool bKill = true;
            try
            {
                Process[] pProcessList = Process.GetProcesses();
                for (int i = 0; i < pProcessList.Length; i++)
                {
                    if(pProcessList[i].ProcessName.Contains(sName))
                    {
                        pProcessList[i].Kill();
                        pProcessList[i].WaitForExit();
                    }
                }
            }
            catch { bKill = false; }
            return bKill;
        }

        /// <summary>   Metodo per determinare l'estensione di un file da nome file assoluto. </summary>
        /// <param name="sFileName">    Path esteso del file. </param>
        private string FileExtension(string sFileName)
        {
            return Path.GetExtension(sFileName);            
        }

        /// <summary>   Delete la directory e della in stessa tutte le subdirectory. </summary>
        /// <param name="sDirDel">  directory da cancellare. </param>
        private void DeleteDir(string sDirDel)
        {
            // Delete all files of current directory -> No Subdir not empty
            foreach (String file in Directory.GetFiles(sDirDel))
            {
                File.Delete(file);
            }
            // Delete all subdir
            foreach (String subdirectory in Directory.GetDirectories(sDirDel))
            {
               DeleteDir(subdirectory);
            }
            // Delete curr dir
            Directory.Delete(sDirDel);
        }

        /// <summary>   Copia il contenuto di una directory in un'altra. </summary>
        /// <param name="sPath">        directory sorgente. </param>
        /// <param name="sDesti">       directory destinazione. </param>
        /// <param name="bExclude">     copia i file esclusi o no. </param>
        private void DirCopy(string sPath, string sDesti, bool bExclude)
        {
            Directory.CreateDirectory(sDesti);

            foreach (string fileName in Directory.GetFiles(sPath))
            {
                string sExt = FileExtension(fileName);
                if (bExclude == false || _fileEsclusi.Contains(sExt) == false)
                {
                    string dstFileName = fileName.Replace(sPath, sDesti);
                    File.Copy(fileName, dstFileName, true);
                }
            }

            foreach (string dirName in Directory.GetDirectories(sPath))
            {
                if (Path.GetFullPath(dirName + "\\") == Path.GetFullPath(sDesti))
                    continue;
                string newDir = dirName.Replace(sPath, sDesti);
                DirCopy(dirName, newDir, bExclude);
            }

            if (Directory.GetFiles(sDesti).Length == 0 && Directory.GetDirectories(sPath).Length == 0)
            {
                Directory.Delete(sDesti);
            }
        }

        /// <summary>   Fa' il backup TELENET. </summary>
        /// <param name="sPath">	Path. </param>
        /// <returns>   Esito. </returns>
        private bool SystemBackupSQL(string sPath, string sConfigPath, bool bIsClient)
        {
            bool bOk = true;
            if (SystemBackup(sPath) == true)
            {
                // Se non è un client devo fare la copia del database.
                if (!bIsClient)
                {
                    SqlConnection oConSql = new SqlConnection();
                    oConSql.ConnectionString = GetKeyConfig(sConfigPath, "Configurazione.xml", "NODO", "ConnString").Replace("Initial Catalog=TELENET;", "");
                    try
                    {
                        oConSql.Open();
                    }
                    catch (Exception ex)
                    {
                        Scrivi("DB Connection Error: SQL instance not found. Please verify that MSDE (or SQL Express) is installed and service is active or, if not, install them. Err.Message: " + ex.Message, true);
                        oConSql.Close();
                        return false;
                    }

                    try
                    {
                        string sCartellaBackup = sPath + "SYS_BACKUP\\DB_BACKUP\\";

                        if (!Directory.Exists(sCartellaBackup))
                        {
                            DirectoryInfo dir1 = new DirectoryInfo(sCartellaBackup);

                            // accesso al solo servizio SQL Server che scrive e rilegge il backup, non a tutti gli utenti
                            FileSystemAccessRule accessRule = new FileSystemAccessRule(new
                                SecurityIdentifier(WellKnownSidType.ServiceSid, null), FileSystemRights.FullControl,
                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                PropagationFlags.None, AccessControlType.Allow);

                            DirectorySecurity sec = new DirectorySecurity();
                            sec.AddAccessRule(accessRule);

                            Directory.CreateDirectory(sCartellaBackup, sec);
                        }

                        // Shriking Log 
                        try
                        {
                            if (oConSql.State != ConnectionState.Open) oConSql.Open();
                            SqlCommand oCmdSqlShriklog = new SqlCommand(@"ALTER DATABASE TELENET SET RECOVERY SIMPLE", oConSql);
                            oCmdSqlShriklog.ExecuteNonQuery();
                        }
                        catch
                        { }

                        // effettua il Backup 
                        try
                        {
                            if (oConSql.State != ConnectionState.Open) oConSql.Open();
                            SqlCommand oCmdSqlBackup = new SqlCommand(@"BACKUP DATABASE TELENET TO DISK = @disk WITH INIT,SKIP", oConSql);
                            oCmdSqlBackup.Parameters.AddWithValue("@disk", sCartellaBackup + "telenet.dat_bak");
                            oCmdSqlBackup.CommandTimeout = 0; // attende indefinitamente
                            oCmdSqlBackup.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Scrivi("DB Backup Error: backup database - " + ex.Message, false);
                            oConSql.Close();
                            return false;
                        }

                        // compatta il file di backup
                        try
                        {
                            if (oConSql.State != ConnectionState.Open) oConSql.Open();
                            if (oConSql.State != ConnectionState.Open) oConSql.Open();
                            SqlCommand oCmdSqlBackup = new SqlCommand(@"DBCC SHRINKDATABASE(TELENET, TRUNCATEONLY)", oConSql);
                            oCmdSqlBackup.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Scrivi("DB Backup Error: compact backup - " + ex.Message, false);
                            oConSql.Close();
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Scrivi("DB Backup Error: " + ex.Message, false);
                        oConSql.Close();
                        return false;
                    }
                    oConSql.Close();
                }
            }
            else
            {
                Scrivi("ERROR: system backup ", true);
                bOk = false;
            }
            return bOk;
        }


        /// <summary>   Fa' il backup TELENET di tutto il path trovato. </summary>
        /// <param name="sPath">	Path. </param>
        /// <returns>   Esito. </returns>
        private bool SystemBackup(string sPath)
        {
            bool bOk = true;
            try 
            {
                string sBackDir = sPath + "SYS_BACKUP\\";
                if (Directory.Exists(sBackDir))
                {
                    
                    string sNewExeFile = sBackDir + "TeleNet.exe";
                    string sOldExeFile = sPath + "TeleNet.exe";

                    if (System.IO.File.Exists(sNewExeFile))
                    {
                        int iOldVer = AssemblyName.GetAssemblyName(sOldExeFile).Version.Major;
                        int iOldSub = AssemblyName.GetAssemblyName(sOldExeFile).Version.Minor;
                        int iOldBuild = AssemblyName.GetAssemblyName(sOldExeFile).Version.Build;

                        int iNewVer = AssemblyName.GetAssemblyName(sNewExeFile).Version.Major;
                        int iNewSub = AssemblyName.GetAssemblyName(sNewExeFile).Version.Minor;
                        int iNewBuild = AssemblyName.GetAssemblyName(sNewExeFile).Version.Build;                        
                        
                        if (iNewVer == iOldVer && iNewSub == iOldSub && iNewBuild == iOldBuild)                            
                            bOk = MessageBox.Show(_cls.GetMessage(_cls.MSG_ALREADYBACK),
                                        "TeleNET updater",MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                                            DialogResult.Yes ? true : false;
                    }

                    if(bOk)
                        DeleteDir(sBackDir);
                }

                if (bOk)
                {
                    Directory.CreateDirectory(sBackDir);
                    DirCopy(sPath, sBackDir, true);

                    // istruzione copia Configurazione.xml
                    if (_sConfigApplication != string.Empty && File.Exists(_sConfigApplication + "\\Configurazione.xml"))
                        File.Copy(_sConfigApplication + "\\Configurazione.xml",
                                    sBackDir + "\\Configurazione.xml", true);                    
                }
            }
            catch(Exception ex)
            { 
                bOk = false; 
                Scrivi("Error system backup: " + ex.Message,true); 
            }
            return bOk;
        }

        /// <summary>   Cerca nel registro il path di installazione dell'applicazione principale. </summary>
        /// <param name="sMainName">	Nome dell'eseguibile. </param>
        /// <returns>   String. </returns>
        private string PathMainApplication(string sMainName)
        {
            string sPath = string.Empty;
            Scrivi(_cls.GetMessage(_cls.MSG_FIND),false);
                        
            try
            {                
                foreach (string strSubName in Registry.ClassesRoot.OpenSubKey("Installer").OpenSubKey("Assemblies").GetSubKeyNames())
                {
                    if (strSubName.ToUpper().Contains(sMainName.ToUpper()))
                    { 
                        sPath = strSubName.Replace("|", "\\");
                        sPath = sPath.Remove(sPath.ToUpper().IndexOf(sMainName.ToUpper()), sMainName.Length);
                        break;
                    }
                }                
            }
            catch
            {
                sPath = string.Empty;
            }

            // se non ho trovato nulla provo cercando solo sul CurrentUser.-
            if (sPath == string.Empty)
            { 
                try
                {                
                    foreach (string strSubName in Registry.CurrentUser.OpenSubKey("Software").OpenSubKey("Microsoft").OpenSubKey("Installer").OpenSubKey("Assemblies").GetSubKeyNames())
                    {
                        if (strSubName.ToUpper().Contains(sMainName.ToUpper()))
                        { 
                            sPath = strSubName.Replace("|", "\\");
                            sPath = sPath.Remove(sPath.ToUpper().IndexOf(sMainName.ToUpper()), sMainName.Length); 
                            break;
                        }
                    }                
                }
                catch
                {
                    sPath = string.Empty; 
                }
            }
            return (sPath);
        }

        /// <summary>   rende la key di configurazione rispecchiandone il path iniziale. </summary>
        /// <param name="sPath">	        Path. </param>
        /// <param name="sFileConfig">	    Path file di configurazione. </param>
        /// <param name="sTable">	        Nome della tabella da cui' recuperare la key. </param>
        /// <param name="sKey">	            Path. </param>
        /// <returns>   ritorna valore. </returns>
        private string GetKeyConfig(string sPath, string sFileConfig, string sTable, string sKey)
        {
            string sValue = string.Empty;
            try 
            {
                if (_cfg.ConfigPath != sPath + sFileConfig)
                    _cfg.Open(sPath + sFileConfig);
                sValue = _cfg.GetKey(sKey, sTable);
            }
            catch { sValue = string.Empty; }
            return sValue;
        }

        /// <summary>   attach o detach di un DB.  </summary>
        /// <param name="sPath">	        Path. </param>
        /// <param name="sConfigPath">	    Path. </param>
        /// <param name="sDBName">	        Nome del DB. </param>
        /// <param name="bAttach">	        true se attach; false se detach. </param>
        /// <returns>   Esito. </returns>
        private bool HandleDBMaster_SQL(string sPath, string sConfigPath, string sDBName, bool bAttach)
        {
            try
            {
              SqlConnection oConSql = new SqlConnection();
              oConSql.ConnectionString = GetKeyConfig(sConfigPath, "Configurazione.xml", "NODO", "ConnString").Replace("Initial Catalog=TELENET;", "");

              try
              {
                  oConSql.Open();
              }
              catch (Exception ex)
              {
                  Scrivi("DB Connection Error: SQL instance not found. Please verify that MSDE (or SQL Express) is installed and service is active or, if not, install them. Err.Message: " + ex.Message, true);                    
                  oConSql.Close();
                  return false;
              }

              try
              {
                    SqlCommand oCmdSql;
                    if(bAttach)
                    {
                        string sMDF = sPath + "\\" + sDBName + ".mdf";
                        string sLDF = sPath + "\\" + sDBName + ".ldf";
                        
                        oCmdSql = new SqlCommand(@"EXEC sp_attach_db @dbname = @dbname, @filename1 = @filename1, @filename2 = @filename2", oConSql);
                        oCmdSql.Parameters.AddWithValue("@dbname", sDBName);
                        oCmdSql.Parameters.AddWithValue("@filename1", sMDF);
                        oCmdSql.Parameters.AddWithValue("@filename2", sLDF);
                    }
                    else
                    {
                        //Kill processes
                        DataTable dtKillProcesses = new DataTable();
                        SqlDataAdapter daProcess = new SqlDataAdapter("SELECT spid FROM master..sysprocesses pr INNER JOIN master..sysdatabases db ON pr.dbid = db.dbid WHERE db.name = @dbname", oConSql);
                        daProcess.SelectCommand.Parameters.AddWithValue("@dbname", sDBName);
                        daProcess.Fill(dtKillProcesses);
                        foreach (DataRow dr in dtKillProcesses.Rows)
                        {
                            try
                            {
                                oCmdSql = new SqlCommand(@"KILL " + dr[0].ToString() + @";", oConSql);
                                oCmdSql.ExecuteNonQuery();
                            }
                            catch { }
                        }
                        
                        oCmdSql = new SqlCommand(@"EXEC master..sp_detach_db @dbname = @dbname,  @skipchecks = 'true' ", oConSql);
                        oCmdSql.Parameters.AddWithValue("@dbname", sDBName);
                    }

                    oCmdSql.ExecuteNonQuery();
                }
                catch (SqlException ex) 
                {
                    Scrivi("DB Error: " + ex.Message, true);
                    oConSql.Close();
                    return false;
                } catch ( Exception ex ) {
                    Scrivi("DB Error: " + ex.Message, true);
                    oConSql.Close();
                    return false;
                }
                finally
                {
                    oConSql.Close();
                }

                return true;            
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>   effettua la sincronizzazione dell'eseguibile in caso di client. </summary>
        /// <param name="sPath">	        Path. </param>
        /// <param name="sMsgCode">	        Codice del messaggio. </param>
        /// <param name="bup">	            true prosegue; false viceversa. </param>
        private void SincroClient(string sPath, out string sMsgCode, out bool bup)        
        {            
            sMsgCode = string.Empty;
            bup = false;

            try
            {                
                String sAppPath = Directory.GetCurrentDirectory() + "\\EXE\\";
                string sTeleNetMASTER = sAppPath + "TeleNet.exe";
                string sTeleNetOLD = sPath + "TeleNet.exe";

                if (File.Exists(sTeleNetMASTER))
                {
                    int iOldVer = AssemblyName.GetAssemblyName(sTeleNetOLD).Version.Major;
                    int iOldSub = AssemblyName.GetAssemblyName(sTeleNetOLD).Version.Minor;
                    int iOldBuild = AssemblyName.GetAssemblyName(sTeleNetOLD).Version.Build;

                    int iNewVer = AssemblyName.GetAssemblyName(sTeleNetMASTER).Version.Major;
                    int iNewSub = AssemblyName.GetAssemblyName(sTeleNetMASTER).Version.Minor;
                    int iNewBuild = AssemblyName.GetAssemblyName(sTeleNetMASTER).Version.Build;

                    // se la versione installata è maggiore quella offerta non aggiorno
                    if (iNewVer < iOldVer ||
                        (iNewVer == iOldVer && iNewSub < iOldSub) ||
                        (iNewVer == iOldVer && iNewSub == iOldSub && iNewBuild <= iOldBuild))
                    {
                        bup = true;
                        sMsgCode = _cls.GetMessage(_cls.MSG_TRYDOWN);
                    }
                    else
                    {
                        // se esiste il file di configurazione lo elimino altrimenti ne crea un'altro        
                        if (System.IO.File.Exists(sPath + "TeleNet.exe.config"))
                            System.IO.File.Delete(sAppPath + "TeleNet.exe.config");

                        //copio la nuova versione dell'exe
                        DirCopy(sAppPath, sPath, true);
                        
                        if(iOldVer > 2022 || (iOldVer == 2022 && iOldSub >= 4))
                        {
                            string SYS_BACKUP_Temp = sAppPath + @"\SYS_BACKUP\";
                            string SYS_BACKUP_Main = sPath + @"\SYS_BACKUP\";
                            DirCopy(SYS_BACKUP_Temp, SYS_BACKUP_Main, true);
                        }
                        bup = true;
                    }
                }            
            }
            catch(Exception ex)
            {
                sMsgCode = ex.Message;
                bup = false;
            }
        }

        #region   Metodi del design

        /// <summary>   Event handler. Called by btnClose for mouse enter events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnClose_MouseEnter(object sender, EventArgs e)
        {
            if(!_bInUpdate)
                this.btnClose.ImageIndex = 2;
        }

        /// <summary>   Event handler. Called by btnClose for mouse leave events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnClose_MouseLeave(object sender, EventArgs e)
        {
            if (!_bInUpdate)
                this.btnClose.ImageIndex = 1;
        }

        /// <summary>   Event handler. Called by btnClose for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            if (!_bInUpdate)
                Close();
        }

        /// <summary> Scrive nella textbox principale e nella log. </summary>
        /// <param name="sTxt"> testo. </param>
        /// <param name="OnlyLog">    true solo su log. </param>
        private void Scrivi(string sTxt, bool OnlyLog)        
        {
            if (InvokeRequired)
            {
                ScriviCbk method = this.Scrivi;
                BeginInvoke(method, new object[] { sTxt , OnlyLog });
                return;
            }
            string stemp = this.wt_txt.Text;
            wt_txt.Text = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + "\r\n";
            wt_txt.Text += sTxt + "\r\n";
            wt_txt.Text += stemp;
            if (!OnlyLog)
                lblInfo.Text = sTxt;
        }

        /// <summary>   Ablita oppure no i control. </summary>
        /// <param name="bEnable"> true abilita. </param>
        private void Abilita(bool bEnable)
        {
            if (InvokeRequired)
            {
                AbilitaCbk method = this.Abilita;
                BeginInvoke(method, new object[] { bEnable });
                return;
            }
            this._bInUpdate = bEnable == true ? false : true;
            btnClose.ImageIndex = bEnable == true ? 1 : 0;
        }

        /// <summary> Metodo per impostare la lingua del messaggio. </summary>
        private void SettaDlg()
        {
            if (InvokeRequired)
            {
                SettaDlgCbk method = this.SettaDlg;
                BeginInvoke(method);
                return;
            }
            wt_toolTip.SetToolTip(btnClose, _cls.GetMessage("CLOSE"));
            wt_toolTip.SetToolTip(btnCopy, _cls.GetMessage("COPY"));
            wt_toolTip.SetToolTip(btnUpdate, _cls.GetMessage("UPDATE"));
            wt_toolTip.SetToolTip(btnMainPath, _cls.GetMessage("SEARCH"));
        }

        /// <summary> Gestisce la visibilità della label e della combo box manuale. </summary>
        /// <param name="bShow"> true visibile. </param>
        private void ShowPath(bool bShow)
        {
            if (InvokeRequired)
            {
                ShowPathCbk method = this.ShowPath;
                BeginInvoke(method, new object[] { bShow});
                return;
            }
            this.wt_MainPath.Visible = this.btnMainPath.Visible = bShow;            
            if (bShow) 
            {
                this.btnUpdate.Visible = true;
            }
        }

        /// <summary>   Mostra o nasconde il pulsante di fine. </summary>
        /// <param name="bShow">    true visibile. </param>
        private void ShowBtnFinish(bool bShow)
        {
            if (InvokeRequired)
            {
                ShowBtnFinishCbk method = this.ShowBtnFinish;
                BeginInvoke(method, new object[] { bShow });
                return;
            }
            this.btnEnd.Visible = bShow;
        }

        /// <summary>   Event handler. Eseguo il backup e la copia del nuovo exe del Telenet solo dove il programma è già installato. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Do work event information. </param>
        private void wt_lavoratore_DoWork(object sender, DoWorkEventArgs e)
        {            
            bool bPartBackUp = false;
            bool bTotalDone = false;
            string sMsg = string.Empty;
            
            try
            {
                if ( _iUpdateStep == 0 ) 
                {
                    #region       Search
                    _sPathMainApplication = string.Empty;
                    string sWriteConn = String.Empty;



                    string lingua = string.Empty;
                    Abilita(false);
                    ChangeIcon(COSTANTI.ICON_SEARCH);

                    if (this.wt_MainPath.Visible == true && wt_MainPath.Text.Length > 0)
                    {                    
                        sWriteConn = GetKeyConfig(wt_MainPath.Text + @"\", "Configurazione.xml", "NODO", "ConnString");
                        if (sWriteConn != string.Empty)
                        {
                            _sPathMainApplication = wt_MainPath.Text + @"\";
                            lingua = GetKeyConfig(wt_MainPath.Text + @"\", "Configurazione.xml", "NODO", "LINGUA");

                            _sConfigApplication = _sPathMainApplication;
                        }
                    }


                    if (_sPathMainApplication == string.Empty)
                    {
                        _sPathMainApplication = PathMainApplication("TeleNet.exe");
                        if (_sPathMainApplication != string.Empty)
                        {
                            sWriteConn = GetKeyConfig(_sPathMainApplication, "Configurazione.xml", "NODO", "ConnString");
                            lingua = GetKeyConfig(_sPathMainApplication, "Configurazione.xml", "NODO", "LINGUA");

                            _sConfigApplication = _sPathMainApplication;
                        }
                    }

                    // se non ho ancora trovato provo con il path di virtuall store
                    string sVirtStore = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                    _sPathFileConfig[0] = _sPathFileConfig[1] = string.Empty;
                    if (sVirtStore != string.Empty)
                    {
                        // recupero la parte di sPathMain dopo i :
                        string sTmp = @":\";
                        int iPos = _sPathMainApplication.IndexOf(sTmp);
                        sVirtStore += @"\VirtualStore" + _sPathMainApplication.Substring(iPos + sTmp.Length - 1);
                        if (Directory.Exists(sVirtStore))
                        {
                            if (sWriteConn == string.Empty)
                            {
                                sWriteConn = GetKeyConfig(sVirtStore, "Configurazione.xml", "NODO", "ConnString");
                                lingua = GetKeyConfig(sVirtStore, "Configurazione.xml", "NODO", "LINGUA");

                                _sConfigApplication = sVirtStore;

                                _sPathFileConfig[0] = sVirtStore;
                                _sPathFileConfig[1] = _sPathMainApplication;
                            }
                            else
                            {
                                _sPathFileConfig[0] = _sConfigApplication;
                                _sPathFileConfig[1] = sVirtStore;
                            }
                        }
                    }






                    if (sWriteConn == string.Empty)
                    {
                        if (this.wt_MainPath.Visible)
                        {
                            ChangeIcon(COSTANTI.ICON_ERR);
                            Scrivi(_cls.GetMessage(_cls.MSG_NO_CONFIG), false);                            
                            Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                        }
                        else
                        {
                            Scrivi(_cls.GetMessage(_cls.MSG_NO_FIND), false);
                            ChangeIcon(COSTANTI.ICON_START);
                        }
                        return;
                    }

                    _isClient = AmIAClient(_sConfigApplication);
                    _isSDCardOnly = GetKeyConfig(_sConfigApplication, "Configurazione.xml", "NODO", "SDCARDONLY") == "S";
                    #endregion 

                    #region    Imposta cartella in full control
                        try
                        {
                            DirectoryInfo dir1 = new DirectoryInfo(_sPathMainApplication);
                            // full control ai soli servizi (SQL Server usa DBUpdate e il backup), non a tutti gli utenti
                            FileSystemAccessRule accessRule = new FileSystemAccessRule(new
                                SecurityIdentifier(WellKnownSidType.ServiceSid, null), FileSystemRights.FullControl,
                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                PropagationFlags.None, AccessControlType.Allow);

                            DirectorySecurity sec = dir1.GetAccessControl();
                            sec.AddAccessRule(accessRule);
                            dir1.SetAccessControl(sec);
                        }
                        catch (Exception ex) { Scrivi(_cls.GetMessage(_cls.MSG_ERR) + ex.Message, false); }
                        #endregion

                    #region    Lingua
                    if (lingua != _cls.CurrLang)
                        _cls.CurrLang = lingua;
                    SettaDlg();
                    #endregion 

                    #region    Mostra il path
                    if (_sPathMainApplication != string.Empty && sWriteConn != string.Empty)
                    {
                        Scrivi(_cls.GetMessage(_cls.MSG_OK_FIND) + _sPathMainApplication, true);
                        ShowPath(false);
                        _sConnectionString = sWriteConn;
                    }
                    #endregion

                    #region    Verifica di eventuale aggiormanto .NET e interfaccia
                    Scrivi(_cls.GetMessage(_cls.MSG_CHECK_4_NEWFRAMEWORK), false);
                    bPartBackUp = CheckForFrameworkUpdate(ref sMsg);
                    if (!bPartBackUp)
                    {
                        ChangeIcon(6);
                        Scrivi(sMsg, true);
                    }
                    else if (!string.IsNullOrEmpty(sMsg))
                        Scrivi(sMsg, true);
                    #endregion 
                }
                else if(_iUpdateStep == 3)                
                    bPartBackUp = true;

                if (bPartBackUp)
                {
                    #region    Esegue il backup se trova l'exe prima di fare l'aggiornamento
                    if (_sPathMainApplication != string.Empty && _sConnectionString != string.Empty)
                    {                        
                        if (_sConnectionString != string.Empty)
                        {                        
                            ChangeIcon(COSTANTI.ICON_START);
                            Scrivi(_cls.GetMessage(_cls.MSG_BACKUP), false);

                            bPartBackUp = SystemBackupSQL(_sPathMainApplication, _sConfigApplication, _isClient || _isSDCardOnly);
                            
                            // se backup non ha eseguito torno false 
                            if (bPartBackUp == false)
                            {
                                Scrivi(_cls.GetMessage(_cls.MSG_ALREADYUPD), false);                            
                                ChangeIcon(COSTANTI.ICON_OK);
                                ShowBtnFinish(true);
                                return;
                            }
                            
                            bTotalDone = true;
                            ChangeIcon(COSTANTI.ICON_UPDATE);
                            
                            Scrivi(_cls.GetMessage(_cls.MSG_UPDATE_CLIENT), false);
                            // Verifica Sicronizzazione di tutti i path Client alla versione più recente
                            String sMsg1 = string.Empty;
                            bool bUP = false;
                            SincroClient(_sPathMainApplication, out sMsg1, out bUP);
                            if ( !string.IsNullOrEmpty(sMsg1) )
                                    Scrivi(_cls.GetMessage(_cls.MSG_ERR) + sMsg1, true);
                            // errore dell'aggiornamento dell'exe, conservato fino all'esito finale
                            string sMsgClient = bUP ? string.Empty : sMsg1;

                            #region    Aggiornamento Database localizzato
                            string sSDCardDbFolder = _sPathMainApplication + "\\SDDb\\";
                            string sSDCardDb = sSDCardDbFolder + "SDTelenet.tnet";
                            string sLocalDbConn = _cfg.GetKey("ConnString", "NODO");

                            if (sLocalDbConn.Contains("SDLocalData"))
                            {
                                sSDCardDb = sLocalDbConn.Substring(sLocalDbConn.IndexOf("=") + 1, sLocalDbConn.Length - (sLocalDbConn.IndexOf("=") + 1) - 1);

                                sSDCardDbFolder = Path.GetDirectoryName(sSDCardDb);

                                sLocalDbConn = "Provider=Microsoft.Jet.OLEDB.4.0; " + "Data Source=" + sSDCardDb + ";" + "Jet OLEDB:Database Password=<DB_PASSWORD>";
                            }
                            else
                                sLocalDbConn = "Provider=Microsoft.Jet.OLEDB.4.0; " + "Data Source=" + sSDCardDb + ";Jet OLEDB:Database Password=<DB_PASSWORD>";

                            if (!Directory.Exists(sSDCardDbFolder) || !File.Exists(sSDCardDb))
                            {
                                // se non esiste il db locale e la cartella semplicemente le crea e ci copia il database MASTER direttamente
                                if (!Directory.Exists(sSDCardDbFolder))
                                    Directory.CreateDirectory(sSDCardDbFolder);

                                // se non esiste il db locale copia il database MASTER direttamente
                                System.IO.File.Copy(Directory.GetCurrentDirectory() + @"\SDDb\SDTelenetMASTER.tnet", sSDCardDbFolder + @"\SDTelenet.tnet", true);
                            }
                            else
                            {
                                string sSDCardDbMASTER = "Provider=Microsoft.Jet.OLEDB.4.0; " + "Data Source=" + Directory.GetCurrentDirectory() + @"\SDDb\SDTelenetMASTER.tnet" + ";" + "Jet OLEDB:Database Password=<DB_PASSWORD>";

                                bool bAlreadyUpdated = false;
                                if (!clsSincro.SincroStruttura(sSDCardDbMASTER, sLocalDbConn, "DBREL", clsSincro.DBTipo.Access, out sMsg1, out bAlreadyUpdated))
                                    Scrivi(_cls.GetMessage(_cls.MSG_ERR) + sMsg1, true);

                                if (bAlreadyUpdated)
                                    Scrivi(_cls.GetMessage(_cls.MSG_ALREADYUPD_DL), false);
                                else
                                {
                                    Scrivi(_cls.GetMessage(_cls.MSG_SINCRO_CONT), false);
                                    // Import da xml cont per vedere le tabelle e colonne da eseguire
                                    // Contenuto
                                    DataSet oDstCont = new DataSet();
                                    oDstCont.ReadXml("SDDb\\cont.xml");
                                    if (oDstCont != null)
                                    {
                                        // recupero tutte le tabelle del db corrente.-
                                        WTConnection OLECon = new WTConnection(sLocalDbConn);
                                        try
                                        {
                                            if (OLECon.oleDb.State != ConnectionState.Open)
                                                OLECon.oleDb.Open();

                                            // prelevo tutte le tabelle esistenti
                                            DataTable dtSchemaTables = OLECon.oleDb.GetSchema("Tables");
                                            dtSchemaTables.PrimaryKey = new DataColumn[] { dtSchemaTables.Columns["TABLE_NAME"] };

                                            // Elaborazione
                                            foreach (DataRow drTb in oDstCont.Tables["tables"].Rows)
                                            {
                                                // se la tabella esiste nello schema
                                                if (dtSchemaTables.Rows.Find(drTb["tbName"].ToString()) != null)
                                                {
                                                    // verifico che tutte le colonne esistono in tabella
                                                    DataTable dtSchemaColumns = OLECon.oleDb.GetSchema("Columns", new string[] { null, null, drTb["tbName"].ToString(), null });
                                                    dtSchemaColumns.PrimaryKey = new DataColumn[] { dtSchemaColumns.Columns["COLUMN_NAME"] };
                                                    // controlla che le colonne esistono
                                                    DataRow[] drCols = oDstCont.Tables["cols"].Select("tbName = '" + drTb["tbName"].ToString() + "'");
                                                    string[] sCols = new string[drCols.Length];
                                                    for (int r = 0; r < drCols.Length; r++)
                                                    {
                                                        DataRow drExisted = dtSchemaColumns.Rows.Find(drCols[r]["colName"].ToString());
                                                        sCols[r] = drExisted != null ? drCols[r]["colName"].ToString() : string.Empty;
                                                    }

                                                    // prendo tutte le colonne chiave
                                                    DataRow[] drIds = oDstCont.Tables["ids"].Select("tbName = '" + drTb["tbName"].ToString() + "'");
                                                    string[] sIds = new string[drIds.Length];
                                                    for (int r = 0; r < drIds.Length; r++)
                                                        sIds[r] = drIds[r]["colName"].ToString();

                                                    if (clsSincro.SincroContenuto(sSDCardDbMASTER, sLocalDbConn, drTb["tbName"].ToString(),
                                                            clsSincro.DBTipo.Access, (clsSincro.DBUpdate)int.Parse(drTb["tbUpdate"].ToString()), sIds, sCols, out sMsg1) == false)
                                                    {
                                                        Scrivi(_cls.GetMessage(_cls.MSG_ERR) + sMsg1, true);
                                                        Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                                                        ChangeIcon(COSTANTI.ICON_ERR);
                                                        Restore();
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Scrivi(_cls.GetMessage(_cls.MSG_ERR) + ex.Message, true);
                                            Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                                            ChangeIcon(COSTANTI.ICON_ERR);
                                            Restore();
                                            return;
                                        }
                                        finally
                                        {
                                            OLECon.Close();
                                            OLECon.Dispose();
                                        }
                                    }
                                }
                            }
                            #endregion
                            
                            #region   Controlla se il telenet è un client
                            // Se non è un client applico la sincronizzazione.
                            if (!_isClient && !_isSDCardOnly)
                            {
                                // step di aggiornamento in base alla release corrente se il path inserito in configuraziome non è un client
                                string sRelease = clsCheckCorrectLimits.DaiRel(_sConnectionString);

                                #region    Aggiornamento fisico
                                //Check Limits
                                clsCheckCorrectLimits cLimits = new clsCheckCorrectLimits();
                                cLimits.CheckLimits_rel20110701(_sConnectionString);

                                // cambiano le grandezze
                                clsSpecificUpdate cSpecificUpdate = new clsSpecificUpdate();
                                cSpecificUpdate.Update_20140920(_sConnectionString);

                                if (!clsSincro.UpdateStrutturaLOG_Dispositivi(_sConnectionString))
                                {
                                    Scrivi(_cls.GetMessage(_cls.MSG_ERR) + "I can't update LOG_Dispositivi table.", true);
                                    Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                                    Restore();
                                    return;
                                }
                                #endregion

                                sMsg1 = string.Empty;
                                Scrivi(_cls.GetMessage(_cls.MSG_SINCRO_STR), false);

                                #region    step allineamento faccio attach e detach del database e copio il file del database nuovo sulla cartella per fare il master
                                Scrivi(_cls.GetMessage(_cls.MSG_ATT_DB), true);
                                // faccio l'attach fisico del database TELENET_MASTER                                                            
                                // Devo lasciare su C perchè poi il campo MDF viene ridotto in lunghezza e diventa più corto con alltri path

                                string sAppPath = _sPathMainApplication;

                                if (System.IO.Directory.Exists(sAppPath + "DBUpdate")) System.IO.Directory.Delete(sAppPath + "DBUpdate", true);
                                System.IO.Directory.CreateDirectory(sAppPath + "DBUpdate");
                                
                                // copio il database di sistema sulla nuova dir di aggiornamento
                                DirCopy(System.IO.Directory.GetCurrentDirectory() + "\\DB", sAppPath + "DBUpdate", false);
                                HandleDBMaster_SQL(sAppPath + "DBUpdate", _sConfigApplication, "TELENET_MASTER", true);

                                // Sincronizzo fisicamente
                                string sStrConn = _cfg.GetKey("ConnString", "NODO");
                                string sSQLConnMaster = sStrConn.Replace("Initial Catalog=TELENET", "Initial Catalog=TELENET_MASTER");

                                bool bAlreadyUpdated = false;
                                if (clsSincro.SincroStruttura(sSQLConnMaster, sStrConn, "DBREL", clsSincro.DBTipo.MSSQL, out sMsg1, out bAlreadyUpdated) == false)
                                {
                                    Scrivi(_cls.GetMessage(_cls.MSG_ERR) + sMsg1, true);
                                    Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                                    Restore();
                                    return;
                                }

                                if (bAlreadyUpdated)
                                    Scrivi(_cls.GetMessage(_cls.MSG_ALREADYUPD), false);
                                else
                                {
                                    #region   Sincronizzo fisicamente gli indici
                                    Scrivi(_cls.GetMessage(_cls.MSG_SINCRO_INDEX), false);
                                    clsSincro.RicostruisciIndici(sStrConn);

                                    Scrivi(_cls.GetMessage(_cls.MSG_SINCRO_CONT), false);

                                    DataSet oDstCont = new DataSet();
                                    oDstCont.ReadXml("db\\cont.xml");
                                    if (oDstCont != null)
                                    {
                                        foreach (DataRow drTb in oDstCont.Tables["tables"].Rows)
                                        {
                                            // controlla che le colonne esistono
                                            DataRow[] drCols = oDstCont.Tables["cols"].Select("tbName = '" + drTb["tbName"].ToString() + "'");
                                            string[] sCols = new string[drCols.Length];
                                            for (int r = 0; r < drCols.Length; r++)
                                                sCols[r] = drCols[r]["colName"].ToString();

                                            // prendo tutte le colonne chiave
                                            DataRow[] drIds = oDstCont.Tables["ids"].Select("tbName = '" + drTb["tbName"].ToString() + "'");
                                            string[] sIds = new string[drIds.Length];
                                            for (int r = 0; r < drIds.Length; r++)
                                                sIds[r] = drIds[r]["colName"].ToString();

                                            if (clsSincro.SincroContenuto(sSQLConnMaster, sStrConn, drTb["tbName"].ToString(),
                                                clsSincro.DBTipo.MSSQL, (clsSincro.DBUpdate)int.Parse(drTb["tbUpdate"].ToString()), sIds, sCols, out sMsg1) == false)
                                            {
                                                Scrivi(_cls.GetMessage(_cls.MSG_ERR) + sMsg1, true);
                                                Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                                                ChangeIcon(COSTANTI.ICON_ERR);
                                                Restore();
                                                return;
                                            }
                                        }
                                    }
                                    #endregion
                                }

                                cSpecificUpdate.Update_20230901(sRelease, _sConnectionString);

                                #endregion
                            }
                            #endregion
                            
                            if (sMsgClient != string.Empty)
                                sMsg1 = sMsgClient;
                            if (sMsg1 != string.Empty)
                            {
                                if (bUP )
                                    ChangeIcon(COSTANTI.ICON_OK);
                                else
                                    ChangeIcon(COSTANTI.ICON_ERR);
                                Scrivi((bUP ? "" : _cls.GetMessage(_cls.MSG_ERR)) + sMsg1, false);
                                Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                            }
                            else
                            {
                                bUP = true;
                                Scrivi(_cls.GetMessage(_cls.MSG_END_OK), false);      
                       
                                // Copio il file di configurazione nel none di Configurazione solo in caso
                                // di successo altrimenti significa che c'è un problema e lascio il backup
                                // con la versione precedente funzionante completa.
                                try
                                {
                                    if (_sPathFileConfig[1] != string.Empty)                        
                                        System.IO.File.Copy(_sConfigApplication + "\\Configurazione.xml", _sPathFileConfig[1] + "\\Configurazione.xml", true);
                                
                                    ChangeIcon(COSTANTI.ICON_OK);                                  
                                }
                                catch(Exception  ex)
                                {
                                    Scrivi(_cls.GetMessage(_cls.MSG_ERR) + ex.Message,false);
                                    ChangeIcon(COSTANTI.ICON_ERR);
                                }
                            }

                            if (bUP)
                            {
                                ShowBtnFinish(true);
                            }
                            else
                                Restore();
                        }
                        else
                        {
                            ChangeIcon(COSTANTI.ICON_ERR);
                            Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                        }
                    }
                    else
                    {
                        ChangeIcon(COSTANTI.ICON_ERR);
                        Scrivi(_cls.GetMessage(_cls.MSG_NO_FIND), false);
                        Scrivi(_cls.GetMessage(_cls.MSG_ABORT), true);
                        this.ShowPath(true);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                if (bTotalDone) Restore();
                Scrivi(_cls.GetMessage(ex.Message),false);                                
            }
        }


        /// <summary>   Restore la release precedente. </summary>
        /// <returns>   Esito. </returns>
        private bool Restore()
        {
            Scrivi(_cls.GetMessage(_cls.MSG_RESTORE_DB),false);
            bool bOk = this.SystemRestoreSQL(_sPathMainApplication, _sConfigApplication);
            if (bOk)
            {
                Scrivi(_cls.GetMessage(_cls.MSG_RESTORE_EXE), false);
                bOk = this.SystemRestore(_sPathMainApplication);
            }
            ChangeIcon(COSTANTI.ICON_ERR);
            return bOk;
        }

        /// <summary>   Controlla se ci sono aggiornamenti DotNet. </summary>
        /// <param name="sERRMsg">  Messaggio di anomalia. </param>
        /// <returns>   true se ok oppure errore. </returns>
        private bool CheckForFrameworkUpdate(ref string sERRMsg)
        {
            bool bOk = false;
            try
            {
                sERRMsg = string.Empty;
                string sTeleNetEXE = _sPathMainApplication + "TeleNet.exe";
                int iVer = AssemblyName.GetAssemblyName(sTeleNetEXE).Version.Major;
                int iSub = AssemblyName.GetAssemblyName(sTeleNetEXE).Version.Minor;
                int iBuild = AssemblyName.GetAssemblyName(sTeleNetEXE).Version.Build;
                if (iVer > 2022 || ( iVer == 2022 && iSub > 4 ) ) bOk = true;
                if (!bOk)
                {
                    Version oVer = GetFrameworkVersion();
                    if (oVer != null && oVer.Major == 4)
                    {
                        sERRMsg = string.Format(_cls.GetMessage(_cls.MSG_DETECTED_DOTNET), oVer.Major.ToString() + "." + oVer.Minor.ToString() + "." + oVer.Build.ToString());
                        bool bHadInterface = false;
                        bool bLink = this.LinkToInterface(ref bHadInterface, ref sERRMsg);
                        if (bLink)
                        {
                            if (bHadInterface)
                                bOk = true;
                            else
                            {
                                bOk = false;
                                sERRMsg = sERRMsg + (!string.IsNullOrEmpty(sERRMsg) ? Environment.NewLine : "") + _cls.GetMessage(_cls.MSG_INTERFACE_DOESNOT_DETECTED);
                                this._iUpdateStep = 2;
                            }
                        }
                        else
                        {
                            sERRMsg = sERRMsg + (!string.IsNullOrEmpty(sERRMsg) ? Environment.NewLine : "") + _cls.GetMessage(_cls.MSG_INTERFACE_DOESNOT_DETECTED);
                            this._iUpdateStep = 1;
                        }
                    }
                    else
                    {
                        if (oVer != null)
                        {
                            sERRMsg = string.Format(_cls.GetMessage(_cls.MSG_DETECTED_DOTNET), oVer.Major.ToString() + "." + oVer.Minor.ToString() + "." + oVer.Build.ToString());
                        }
                        this._iUpdateStep = 1;
                        bOk =false;
                        sERRMsg = sERRMsg + (!string.IsNullOrEmpty(sERRMsg) ? Environment.NewLine : "") + _cls.GetMessage(_cls.MSG_NEED_DOTNET);
                    }
                }
            }
            catch (Exception ex)
            {
                sERRMsg = ex.Message;
                bOk = false;
            }
            return bOk;
        }
        /// <summary>   Link to interface. </summary>
        /// <param name="bHadInterface">    true if b had interface. </param>
        /// <returns>   true if it succeeds, false if it fails. </returns>
        private bool LinkToInterface(ref bool bHadInterface, ref string sERRMsg)
        {
            bool bOk = false;
            try
            {
                clsSendToKey cInterface = new clsSendToKey();
                sERRMsg = string.Empty;
                bHadInterface = cInterface.DeepPolling();
                bOk = true;
            }
            catch (Exception ex)
            {
                sERRMsg = ex.Message;
                bOk = false;
            }
            return bOk;
        }

        /// <summary>   Gets the framework version. </summary>
        /// <returns>   The framework version. </returns>
        private Version GetFrameworkVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                if (key != null)
                {
                    int releaseKey = (int)(key.GetValue("Release") ?? 0);
                    if (releaseKey >= 528040)
                        return new Version(4, 8, 0);
                    if (releaseKey >= 461808)
                        return new Version(4, 7, 2);
                    if (releaseKey >= 461308)
                        return new Version(4, 7, 1);
                    if (releaseKey >= 460798)
                        return new Version(4, 7, 0);
                    if (releaseKey >= 394802)
                        return new Version(4, 6, 2);
                    if (releaseKey >= 394254)
                        return new Version(4, 6, 1);
                    if (releaseKey >= 393295)
                        return new Version(4, 6, 0);
                    if (releaseKey >= 379893)
                        return new Version(4, 5, 2);
                    if (releaseKey >= 378675)
                        return new Version(4, 5, 1);
                    if (releaseKey >= 378389)
                        return new Version(4, 5, 0);
                    return new Version(4, 0, 0);
                }
                return null;
            }
        }

        /// <summary>   Event handler. Called by wt_lavoratore for progress changed events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Progress changed event information. </param>
        private void wt_lavoratore_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>   Event handler. Called by wt_lavoratore for run worker completed events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Run worker completed event information. </param>
        private void wt_lavoratore_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this._iUpdateStep == 1)
            {
                this.pnlAvanzamentoComandi.Visible = false;
                Abilita(true); 
                return;
            }

            if (this._iUpdateStep == 2)
            {
                ChangeIcon(7);
                Scrivi(_cls.GetMessage(_cls.MSG_ASK_DATALOGGER), false);                
                this.pnlAvanzamentoComandi.Visible = false;
                this.btnNO.Visible = this.btnYes.Visible = true;
                Abilita(true);
                return;
            }

            if (_sPathMainApplication != string.Empty)
            {
                #region   Chiuso lo sportello mi assicuro che nella directory DB non ci siano database attachati
                Scrivi(_cls.GetMessage(_cls.MSG_DET_DB), true);
                if (!AmIAClient(_sConfigApplication))
                {
                    this.HandleDBMaster_SQL("", _sConfigApplication, "TELENET_MASTER", false);
                }
                #endregion

                #region   Elimina eventuale directory di Upgrade rimasta aperta in caso di errori
                if (System.IO.Directory.Exists(_sPathMainApplication + "\\DBUpdate"))
                    System.IO.Directory.Delete(_sPathMainApplication + "\\DBUpdate", true);
                #endregion

                #region   Scrive il log
                string sLog = _sPathMainApplication + "Updater";
                if (!Directory.Exists(sLog))
                    Directory.CreateDirectory(sLog);

                if (File.Exists(sLog + "\\log.txt"))
                    File.Delete(sLog + "\\log.txt");

                try
                {
                    using (System.IO.StreamWriter file = System.IO.File.CreateText(sLog + "\\log.txt"))
                    {
                        file.WriteLine("Start log");
                        file.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                    }

                    System.IO.StreamWriter fileWr = System.IO.File.AppendText(sLog + "\\log.txt");
                    fileWr.WriteLine(this.wt_txt.Text);
                    fileWr.Flush();
                    fileWr.Close();
                }
                catch
                { }
                #endregion
            }
            else
            {
                if (!this.wt_MainPath.Visible)
                {
                    this.btnUpdate.Visible = true;
                    this.btnUpdate.Enabled = false;
                    this.wt_MainPath.Visible = true;
                    this.btnMainPath.Visible = true;
                    this.btnMainPath.Enabled = true;
                }
                else
                {
                    this.wt_MainPath.Visible = false;
                    this.btnMainPath.Visible = false;
                }
            }
            this.pnlAvanzamentoComandi.Visible = false;
            Abilita(true);
        }
        /// <summary>   Event handler. Called by btnCopy for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetDataObject(this.wt_txt.Text, true);
        }

        /// <summary>   Event handler. Called by btnCopy for mouse leave events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnCopy_MouseLeave(object sender, EventArgs e)
        {
            if (!_bInUpdate)
                btnCopy.ImageIndex = 3;
        }

        /// <summary>   Event handler. Called by btnCopy for mouse enter events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnCopy_MouseEnter(object sender, EventArgs e)
        {
            if (!_bInUpdate)
                btnCopy.ImageIndex = 4;
        }

        /// <summary>   Event handler. Called by btnUpdate for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            if (this.pnlLic.Visible == true)
                this.pnlLic.Visible = false;

            this.img.ImageIndex = COSTANTI.ICON_START;
            bool bClose = false;
            Process[] pProcessList = Process.GetProcesses();
            for (int i = 0; i < pProcessList.Length; i++)
            {
                if (pProcessList[i].ProcessName.Contains("TeleNet"))
                {
                    bClose = true;
                    break;
                }
            }

            if (!bClose)
            {
                this.wt_lavoratore.RunWorkerAsync();
                this.pnlAvanzamentoComandi.Visible = true;
                btnUpdate.Visible = false;
                this.btnMainPath.Enabled = false;
            }
            else
            {
                this.btnCloseApp.Visible = true;
                this.btnUpdate.Visible = false;
                Scrivi(_cls.GetMessage(_cls.MSG_APPSTART), false);
                ChangeIcon(COSTANTI.ICON_ERR);
            }
        }

        /// <summary>   Event handler. Called by btnUpdate for mouse leave events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnUpdate_MouseLeave(object sender, EventArgs e)
        {
            btnUpdate.ImageIndex = 1;
        }

        /// <summary>   Event handler. Called by btnUpdate for mouse enter events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnUpdate_MouseEnter(object sender, EventArgs e)
        {
            btnUpdate.ImageIndex = 2;
        }

        /// <summary>   Event handler. Called by btnCloseApp for mouse enter events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnCloseApp_MouseEnter(object sender, EventArgs e)
        {
            btnCloseApp.ImageIndex = 2;
        }

        /// <summary>   Event handler. Called by btnCloseApp for mouse leave events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnCloseApp_MouseLeave(object sender, EventArgs e)
        {
            btnCloseApp.ImageIndex = 1;
        }

        /// <summary>   Event handler. Called by btnCloseApp for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnCloseApp_Click(object sender, EventArgs e)
        {
            this.KillApplication("TeleNet");
            this.btnCloseApp.Visible = false;
            this.pnlAvanzamentoComandi.Visible = true;
            this.wt_lavoratore.RunWorkerAsync();
        }

        /// <summary>   Event handler. Called by btnMainPath for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnMainPath_Click(object sender, EventArgs e)
        {
            if (this.foldBrowserDlg.ShowDialog() == DialogResult.OK)
            {
                wt_MainPath.Text = foldBrowserDlg.SelectedPath;
                this.btnUpdate.Enabled = true;
            }
        }

        private void OKLic(bool bacc)
        { 
            this.btnUpdate.Enabled = bacc;
            this.rdOK.Checked = bacc;
            this.rdCancel.Checked = !bacc;
        }

        /// <summary>   Event handler. Called by rdOK for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void rdOK_Click(object sender, EventArgs e)
        {
            this.OKLic(true);
        }

        /// <summary>   Event handler. Called by rdCancel for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void rdCancel_Click(object sender, EventArgs e)
        {
            this.OKLic(false);
        }

        /// <summary>   Event handler. Called by btnEnd for mouse enter events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnEnd_MouseEnter(object sender, EventArgs e)
        {
            this.btnUpdate.ImageIndex = 2;
        }

        /// <summary>   Event handler. Called by btnEnd for mouse leave events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnEnd_MouseLeave(object sender, EventArgs e)
        {
            this.btnUpdate.ImageIndex = 1;
        }

        /// <summary>   Event handler. Called by btnNO for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnNO_Click(object sender, EventArgs e)
        {            
            StepUpdateFramework(false);
        }

        /// <summary>   Event handler. Called by btnNO for mouse enter events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnNO_MouseEnter(object sender, EventArgs e)
        {
            this.btnNO.ImageIndex = 2;
        }

        /// <summary>   Event handler. Called by btnNO for mouse leave events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnNO_MouseLeave(object sender, EventArgs e)
        {
            this.btnNO.ImageIndex = 1;
        }

        /// <summary>   Event handler. Called by btnYes for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnYes_Click(object sender, EventArgs e)
        {
            StepUpdateFramework(true);
        }

        /// <summary>   Event handler. Called by btnYes for mouse enter events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnYes_MouseEnter(object sender, EventArgs e)
        {
            this.btnYes.ImageIndex = 5;
        }

        /// <summary>   Event handler. Called by btnYes for mouse leave events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnYes_MouseLeave(object sender, EventArgs e)
        {
            this.btnYes.ImageIndex = 4;
        }

        /// <summary>   Apps the path described by this object. </summary>
        private void AppPath()
        {
            if (InvokeRequired)
            {
                AppPathCbk method = new AppPathCbk(this.AppPath);
                BeginInvoke(method);
                return;
            }
            string sAppPath = string.Empty;
            this.foldBrowserDlg.ShowNewFolderButton = false;
            if (foldBrowserDlg.ShowDialog() == DialogResult.OK)
                sAppPath = this.foldBrowserDlg.SelectedPath;
            wt_MainPath.Text = sAppPath;
        }

        /// <summary>   Esegue il restore del database. </summary>
        /// <param name="sPath">    Path. path corrente</param>
        /// <returns>   true se il ripristino va a buon fine. </returns>
        private bool SystemRestoreSQL(string sPath, string sConfig)
        {            
            bool bOk = false;
            SqlConnection oConSql = new SqlConnection();
            try
            {
                string sCartellaBackup = sPath + @"SYS_BACKUP\DB_BACKUP\";                
                if (Directory.Exists(sCartellaBackup))
                {
                    int iVersion = 9;
                    string sCartellaDati = sPath + @"Database Server TeleNet\";
                    DirectoryInfo dir1 = new DirectoryInfo(sCartellaDati);                    

                    FileSystemAccessRule accessRule = new FileSystemAccessRule(new
                        SecurityIdentifier(WellKnownSidType.ServiceSid, null), FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None, AccessControlType.Allow);

                    DirectorySecurity sec = dir1.GetAccessControl();
                    sec.AddAccessRule(accessRule);
                        dir1.SetAccessControl(sec);

                    oConSql.ConnectionString = GetKeyConfig(sConfig, "Configurazione.xml", "NODO", "ConnString").Replace("Initial Catalog=TELENET;", "");

                    try
                    {
                        oConSql.Open();
                    }
                    catch (Exception ex)
                    {
                        Scrivi("DB Connection Error: SQL instance not found. Please verify that MSDE (or SQL Express) is installed and service is active or, if not, install them. Err.Message: " + ex.Message, true);
                        oConSql.Close();
                        return false;
                    }


                    SqlDataAdapter daDbVersion = new SqlDataAdapter("SELECT @@version AS Version;", oConSql);
                    DataTable dtVersion = new DataTable();
                    daDbVersion.Fill(dtVersion);
                    if (dtVersion.Rows.Count > 0)
                    {
                        string sVersion = dtVersion.Rows[0][0].ToString();
                        int iPos = sVersion.IndexOf(" - ");
                        int iPos2 = sVersion.IndexOf(".", iPos + 3);
                        if (int.Parse(sVersion.Substring(iPos + 3, (iPos2 - (iPos + 3))).Trim()) < 9)
                            iVersion = 8;
                    }

                    try
                    {
                        //Kill processes
                        DataTable dtKillProcesses = new DataTable();
                        SqlDataAdapter daProcess = new SqlDataAdapter("SELECT spid FROM master..sysprocesses pr INNER JOIN master..sysdatabases db ON pr.dbid = db.dbid WHERE db.name = 'TELENET'", oConSql);
                        daProcess.Fill(dtKillProcesses);
                        foreach (DataRow dr in dtKillProcesses.Rows)
                        {
                            try
                            {
                                SqlCommand oCmdSqlKill = new SqlCommand(@"KILL " + dr[0].ToString() + @";", oConSql);
                                oCmdSqlKill.ExecuteNonQuery();
                            }
                            catch { }
                        }
                        
                        if (iVersion >= 9)
                        {
                            SqlCommand oCmdSqlKILL = new SqlCommand(@"KILL QUERY NOTIFICATION SUBSCRIPTION ALL ;", oConSql);
                            oCmdSqlKILL.CommandTimeout = 0;
                            oCmdSqlKILL.ExecuteNonQuery();
                        }

                        try
                        {
                            SqlCommand oCmdSqlDetach = new SqlCommand("EXEC sp_detach_db @dbname = N'TELENET',  @skipchecks = 'true' ", oConSql);
                            oCmdSqlDetach.CommandTimeout = 0;
                            oCmdSqlDetach.ExecuteNonQuery();
                        }
                        catch
                        { }

                        try
                        {
                            if (File.Exists(sCartellaDati + @"TELENET.mdf_OLD"))
                                File.Delete(sCartellaDati + @"TELENET.mdf_OLD");

                            if (File.Exists(sCartellaDati + @"TELENET.ldf_OLD"))
                                File.Delete(sCartellaDati + @"TELENET.ldf_OLD");

                            if (File.Exists(sCartellaDati + @"TELENET.mdf"))
                                File.Move(sCartellaDati + @"TELENET.mdf", sCartellaDati + @"TELENET.mdf_OLD");

                            if (File.Exists(sCartellaDati + @"TELENET.ldf"))
                                File.Move(sCartellaDati + @"TELENET.ldf", sCartellaDati + @"TELENET.ldf_OLD");
                        }
                        catch (UnauthorizedAccessException UAEx)
                        {
                            Scrivi("UnauthorizedAccessException: " + UAEx.Message, true);
                        }

                        oConSql.Close();
                    }
                    catch (Exception ex)
                    {
                        Scrivi("DB Restore Error 1: " + ex.Message + "!", true);
                    }

                    oConSql.ConnectionString = GetKeyConfig(sConfig, "Configurazione.xml", "NODO", "ConnString").Replace("Initial Catalog=TELENET;", "Initial Catalog=master;");

                    try
                    {
                        oConSql.Open();
                    }
                    catch (Exception ex)
                    {
                        Scrivi("DB Connection Error: SQL instance not found. Please verify that MSDE (or SQL Express) is installed and service is active or, if not, install them. Err.Message: " + ex.Message, true);
                        oConSql.Close();
                        return false;
                    }

                    try
                    {
                        if (iVersion < 9)
                        {
                            string sCartellaDatiSql = sCartellaDati.Replace("'", "''");
                            SqlCommand oSqlDb = new SqlCommand(@"CREATE DATABASE TELENET" +
                                @" ON ( NAME = TELENET_Data, FILENAME = '" + sCartellaDatiSql + "TELENET.mdf" + "', SIZE = 5)" +
                                @" LOG ON ( NAME = TELENET_log, FILENAME = '" + sCartellaDatiSql + "TELENET.ldf" + "', SIZE = 5MB)", oConSql);
                            oSqlDb.ExecuteNonQuery();
                        }

                        // Restore
                        try
                        {
                            SqlCommand oSqlDb = new SqlCommand(@"RESTORE DATABASE TELENET FROM DISK = @disk WITH REPLACE", oConSql);
                            oSqlDb.Parameters.AddWithValue("@disk", sCartellaBackup + "telenet.dat_bak");
                            oSqlDb.CommandTimeout = 0;
                            oSqlDb.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Scrivi("DB Restore Error 4: " + ex.Message, true);
                            oConSql.Close();
                            return false;
                        }

                        // Shriking Log 
                        SqlCommand oCmdSqlBackup = new SqlCommand(@"ALTER DATABASE TELENET SET RECOVERY SIMPLE", oConSql);
                        oCmdSqlBackup.ExecuteNonQuery();

                        oConSql.Close();

                        bOk = true;
                    }
                    catch (Exception ex)
                    {
                        Scrivi("DB Restore Error 2: " + ex.Message + "!", true);
                        oConSql.Close();
                        return false;
                    }

                    DirectoryInfo dir2 = new DirectoryInfo(sCartellaDati);
                    FileSystemAccessRule accessRule2 = new FileSystemAccessRule(new
                        SecurityIdentifier(WellKnownSidType.ServiceSid, null), FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None, AccessControlType.Allow);

                    DirectorySecurity sec2 = dir2.GetAccessControl();
                    sec2.RemoveAccessRule(accessRule2);
                    dir2.SetAccessControl(sec2);
                }
                else
                {
                    Scrivi("DB Restore Error: backup database '" + sCartellaBackup + "' don't exist!", true);
                    oConSql.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                Scrivi("DB Restore Error 3: " + ex.Message, true);
                oConSql.Close();
                return false;
            }

            oConSql.Close();
            Scrivi("DB Restored!", true);
            return bOk;
        }

        /// <summary>   Esegue il restore nella cartella TELENET. </summary>
        /// <param name="sPath">    Path. </param>
        /// <returns>   true se il ripristino va a buon fine. </returns>
        private bool SystemRestore(string sPath)
        {
            bool bOk = true;
            try 
            {
                string sBackDir = sPath + @"SYS_BACKUP\";
                if (Directory.Exists(sBackDir))
                { 
                    DirCopy(sBackDir, sPath, false);

                    // istruzione copia Configurazione.xml
                    if (_sPathFileConfig[1] != string.Empty)
                        File.Copy(_sPathFileConfig[0] + "\\Configurazione.xml", _sPathFileConfig[1] + "\\Configurazione.xml", true);
                }
                else bOk = false;
                if(File.Exists(sBackDir + "\\TeleNet.exe"))
                    File.Move(sBackDir + "\\TeleNet.exe", sBackDir + "\\TeleNet.exe_OLD");
            }
            catch { bOk = false; }
            return bOk;
        }

        /// <summary>   Esegue un comando SQL per generare un'eccezione . </summary>
        private void GeneraSQLException()
        {
            SqlConnection oConSql = new SqlConnection(_sConnStringERRException);
            oConSql.Open();

            SqlCommand oCmdSql = new SqlCommand("raiserror('TEST: Manual SQL exception', 16, 1)", oConSql);
            oCmdSql.ExecuteNonQuery();
        }

        /// <summary>   Genera una eccezione generica. </summary>
        private void GeneraException()
        {
            throw new ArgumentException("TEST: Generica generata manualmente");
        }

        /// <summary>   Event handler. Called by btnE1 for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnE1_Click(object sender, EventArgs e)
        {
            this._bGENSQLException = true;
        }

        /// <summary>   Event handler. Called by btnE2 for click events. </summary>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Event information. </param>
        private void btnE2_Click(object sender, EventArgs e)
        {
            this._bGENException = true;
        }

        /// <summary>   Abilita err. </summary>
        private void AbilitaERR()
        {
            if (InvokeRequired)
            {
                AbilitaERRCbk method = this.AbilitaERR;
                BeginInvoke(method);
                return;
            }
            this.btnE1.Visible = true;
            this.btnE2.Visible = true;
        }

        /// <summary>   Controlla se' il telenet è un client. </summary>
        /// <param name="sConfigPath">  Path del config da cui estrapolare informazione del server. </param>
        /// <returns>   true if it succeeds, false if it fails. </returns>
        private bool AmIAClient(string sConfigPath)
        {
            bool bOk = false;
            try
            {
              SqlConnection oConSql = new SqlConnection();
              oConSql.ConnectionString = GetKeyConfig(sConfigPath, "Configurazione.xml", "NODO", "ConnString").Replace("Initial Catalog=TELENET;", "");

              try
              {
                  oConSql.Open();
              }
              catch (Exception ex)
              {
                  Scrivi("DB Connection Error: SQL instance not found. Please verify that MSDE (or SQL Express) is installed and service is active or, if not, install them. Err.Message: " + ex.Message, true);
                  oConSql.Close();
                  return false;
              }

              SqlDataAdapter daServer;
              DataTable dtServer;

                if (oConSql.State != ConnectionState.Open) oConSql.Open();
                daServer = new SqlDataAdapter("SELECT SERVERPROPERTY('MachineName');", oConSql);
                dtServer = new DataTable();
                daServer.Fill(dtServer);
                oConSql.Close();

                bOk = System.Environment.MachineName.ToUpper() != dtServer.Rows[0][0].ToString().ToUpper();
            }
            catch
            {
            }
            return bOk;
        }

        /// <summary>   Step framework. </summary>
        /// <param name="bYes"> If true. </param>
        private void StepUpdateFramework( bool bYes )
        {
            switch(this._iUpdateStep)
            {
                case 2: 
                    if (!bYes ) this._iUpdateStep = 3; 
                    else this._iUpdateStep = 4;
                    break;
                case 4:
                    if (bYes) this._iUpdateStep = 6;
                    else this._iUpdateStep = 5;
                    break;
                case 6:
                    if (bYes) this._iUpdateStep = 3;
                    else this._iUpdateStep = 7;
                    break;
            }

            switch (this._iUpdateStep)
            {
                case 3: this.wt_lavoratore.RunWorkerAsync();
                        this.pnlAvanzamentoComandi.Visible = true;
                        this.btnNO.Visible = this.btnYes.Visible = false;
                        break;
                case 4: ChangeIcon(7); 
                        Scrivi(_cls.GetMessage(_cls.MSG_ASK_LINKED_KEY), false); 
                        break; 
                case 5: ChangeIcon(6);
                        Scrivi(_cls.GetMessage(_cls.MSG_HAVE_TO_LINK_KEY), false);
                        this.btnClose.Visible = true;
                        this.btnNO.Visible = this.btnYes.Visible = false;
                        break;
                case 6: ChangeIcon(7);
                        Scrivi(_cls.GetMessage(_cls.MSG_ASK_CONTINUE), false);
                        break;
                case 7: ChangeIcon(6);
                        Scrivi(_cls.GetMessage(_cls.MSG_NEW_INTERFACE), false);
                        this.btnClose.Visible = true;
                        this.btnNO.Visible = this.btnYes.Visible = false;
                        break;
                default: return;
            }
        }

        #endregion

        /// <summary>   Dichiarazione del metodo callback per scrivere nella textbox principale e nella log. </summary>
        /// <param name="sTxt">     testo. </param>
        /// <param name="OnlyLog">  true solo su log. </param>
        private delegate void ScriviCbk(string sTxt, bool OnlyLog);

        /// <summary>   Dichiarazione del metodo callback cambiare l'icona ImageList. </summary>
        /// <param name="iNr">  numero. </param>
        private delegate void ChangeIconCbk(int iNr);

        /// <summary>   Dichiarazione del metodo callback per es mostrare il pathdel file corrente. </summary>
        /// <param name="bEnable">  true abilita. </param>
        private delegate void AbilitaCbk(bool bEnable);

        /// <summary>   Dichiarazione del metodo callback per re-impostare i Tooltip in base alla lingua. </summary>
        private delegate void SettaDlgCbk();

        /// <summary>   Dichiarazione del metodo callback per far visualizzare la text box del path in caso non lo trovo. </summary>
        /// <param name="bShow">    true visibile. </param>
        private delegate void ShowPathCbk(bool bShow);


        /// <summary>   Dichiarazione del metodo callback per far visualizzare il pulsante di fine. </summary>
        /// <param name="bShow">    true visibile. </param>
        private delegate void ShowBtnFinishCbk(bool bShow);

        /// <summary>   Dichiarazione del metodo callback cercare il path. </summary>
        private delegate void AppPathCbk();

        /// <summary>   Dichiarazione del metodo callback visualizzare i pulsanti di errore. </summary>
        private delegate void AbilitaERRCbk();
        #endregion
    }
}
