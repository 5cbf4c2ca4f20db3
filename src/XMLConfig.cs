/*
 * Legge il file di configurazione di un'installazione (Configurazione.xml): un DataSet in XML in
 * cui ogni tabella (NODO) ha una riga, con una colonna per chiave. Un file o una chiave che
 * manca genera un'eccezione.
 */
using System.Data;

namespace Updater
{
    public class XMLConfig
    {
        private DataSet _dsConfig = new DataSet();
        private string _sConfigPath = string.Empty;

        /// <summary>   Path del file aperto per ultimo. </summary>
        public string ConfigPath { get { return _sConfigPath; } }

        /// <summary>   Carica il file di configurazione. </summary>
        /// <param name="sPath">    Path del file. </param>
        public void Open(string sPath)
        {
            DataSet dsConfig = new DataSet();
            dsConfig.ReadXml(sPath);
            _dsConfig = dsConfig;
            _sConfigPath = sPath;
        }

        /// <summary>   Valore di una chiave nella tabella indicata. </summary>
        /// <param name="sKey">     Nome della chiave. </param>
        /// <param name="sTable">   Nome della tabella. </param>
        public string GetKey(string sKey, string sTable)
        {
            return _dsConfig.Tables[sTable].Rows[0][sKey].ToString();
        }
    }
}
