/*
 * Maps a fixed set of message keys to display texts in Italian and English, and returns the text
 * for a key in the language currently selected. The constructor copies every Italian and English
 * text field into two hashtables keyed by the key strings, so the tables hold the values those
 * fields had when the instance was built. GetMessage picks a table by the language code and looks
 * the key up. When the key is absent or the lookup fails, it returns a readable sentence naming
 * the key instead of throwing. The language can be changed at any time through CurrLang, and the
 * change only affects later lookups.
 */
using System;
using System.Collections;

namespace Updater.Utilities
{
    /// <summary>
    /// Each message exists as three members: a key (a constant for labels and tooltips, an instance
    /// field for log messages), an IT_ text and an EN_ text. Adding a message needs all three plus
    /// one Add call in each table in the constructor; a key left out of one table gives that
    /// language's not-found sentence.
    /// </summary>
    public class clsMessages
    {
        #region  Supporting

        //label
        public const string MAIN_APP = "Tele.NET";

        /// <summary>
        /// Label and tooltip keys are compile-time constants, so callers can reach them as
        /// clsMessages.LAB_CAPTION without an instance. The tables are keyed on their string
        /// values.
        /// </summary>
        public const string LAB_CAPTION = "Titolo";
        public const string LAB_PATH = "MainApplicationPath";

        //toolTip
        public const string TT_BTN_CLOSE = "CLOSE";
        public const string TT_BTN_COPY = "COPY";
        public const string TT_BTN_UPDATE = "UPDATE";
        public const string TT_BTN_SEARCH = "SEARCH";

        //Messaggi di logs
        public string MSG_START = "MSG_START";
        /// <summary>
        /// Log-message keys are public instance fields, not constants, so callers read them through
        /// an instance. The constructor reads them once, so assigning a new value to one afterwards
        /// leaves the tables keyed by the old string.
        /// </summary>
        public string MSG_NO_FIND = "MSG_NO_FIND";
        public string MSG_NO_CONFIG = "MSG_NO_CONFIG";
        public string MSG_OK_FIND = "MSG_OK_FIND";
        public string MSG_FIND = "MSG_FIND";
        public string MSG_ATT_DB = "MSG_ATT_DB";
        public string MSG_DET_DB = "MSG_DET_DB";
        public string MSG_BACKUP = "MSG_BACKUP";
        public string MSG_ALREADYUPD = "MSG_ALREADYUPD";
        public string MSG_ALREADYUPD_DL = "MSG_ALREADYUPD_DL";
        public string MSG_ALREADYBACK = "MSG_ALREADYBACK";
        public string MSG_SINCRO_STR = "MSG_SINCRO_STR";
        public string MSG_SINCRO_CONT = "MSG_SINCRO_CONT";
        public string MSG_SINCRO_INDEX = "MSG_SINCRO_INDEX";
        public string MSG_UPDATE_CLIENT = "MSG_UPDATE_CLIENT";
        public string MSG_END_OK = "MSG_END_OK";
        public string MSG_END_NO = "MSG_END_NO";
        public string MSG_ERR = "MSG_ERR";
        public string MSG_ABORT = "MSG_ABORT";
        public string MSG_APPSTART = "MSG_APPSTART";
        public string MSG_TRYDOWN = "MSG_TRYDOWN";
        /// <summary>
        /// Here and on the next line the key string differs from the field name. Lookups match on
        /// the value, so callers must pass the field itself: a literal "MSG_RESTORE_DB" misses the
        /// table and returns the not-found sentence.
        /// </summary>
        public string MSG_RESTORE_DB = "MSG_RES_DB";
        public string MSG_RESTORE_EXE = "MSG_RES_EXE";
        public string MSG_DETECTED_DOTNET = "MSG_DETECTED_DOTNET";
        public string MSG_NEED_DOTNET = "MSG_NEED_DOTNET";
        /// <summary>
        /// The value "MSG_INTERFACE_DOESNOT_FIND" also differs from the field name. Every key value
        /// must stay distinct from all the others, because a duplicate makes Hashtable.Add throw
        /// ArgumentException in the constructor, and then no instance can be created.
        /// </summary>
        public string MSG_INTERFACE_DOESNOT_DETECTED = "MSG_INTERFACE_DOESNOT_FIND";
        public string MSG_ASK_DATALOGGER = "MSG_ASK_DATALOGGER";
        public string MSG_ASK_LINKED_KEY = "MSG_ASK_LINKED_KEY";
        public string MSG_HAVE_TO_LINK_KEY = "MSG_HAVE_TO_LINK_KEY";
        public string MSG_ASK_CONTINUE = "MSG_ASK_CONTINUE";
        public string MSG_CHECK_4_NEWFRAMEWORK = "MSG_CHECK_4_NEWFRAMEWORK";
        public string MSG_ERR_ON_SEARCH_INTERFACE = "MSG_ERR_ON_SEARCH_INTERFACE";
        public string MSG_NEW_INTERFACE = "MSG_NEW_INTERFACE";
        #endregion

        #region : ITALIAN Messages :

        //label
        public string IT_LAB_CAPTION = "Tele.NET Updater";

        /// <summary>
        /// Like the keys, the texts are public mutable fields. Editing one after construction
        /// changes nothing that GetMessage returns, since the table already holds the string the
        /// field had at initialization.
        /// </summary>
        public string IT_LAB_PATH = "Path Tele.NET";

        //toolTip
        public string IT_TT_BTN_CLOSE = "Chiudi";

        public string IT_TT_BTN_COPY = "Copia";
        public string IT_TT_BTN_UPDATE = "Avvia aggiornamento";
        public string IT_TT_BTN_SEARCH = "Sfoglia";

        //Messaggi di logs
        public string IT_MSG_APPSTART = "TeleNet risulta in esecuzione, per eseguire l'aggiornamento TeleNet deve essere chiuso";

        public string IT_MSG_START = "Avvio aggiornamento ...";
        public string IT_MSG_FIND = "Ricerca della directory di installazione di Tele.NET ... ";
        /// <summary>
        /// The \n is a real line break, so wherever this text is displayed it spans two lines.
        /// </summary>
        public string IT_MSG_NO_FIND = "Directory di installazione di Tele.NET non trovata! \n Per procedere occorre indicare la directory di installazione.";
        public string IT_MSG_NO_CONFIG = "File di configurazione non trovato. Verificare che nella directory di installazione sia presente il file Configurazione.xml.";
        /// <summary>
        /// Ends with a colon and a space so it reads as a prefix to which the found directory path
        /// can be appended.
        /// </summary>
        public string IT_MSG_OK_FIND = "directory di installazione di Tele.NET trovata: ";
        public string IT_MSG_ATT_DB = "Collego DB aggiornamento";
        public string IT_MSG_DET_DB = "Scollego DB aggiornamento";
        public string IT_MSG_BACKUP = "Eseguo backup di sistema";
        public string IT_MSG_ALREADYBACK = "Files già in backup. Eseguo un nuovo backup?";
        public string IT_MSG_SINCRO_STR = "Eseguo sincronizzazione della struttura delle tabelle";
        public string IT_MSG_SINCRO_CONT = "Eseguo sincronizzazione del contenuto delle tabelle";
        public string IT_MSG_SINCRO_INDEX = "Eseguo la ricostruzione degli indici del database. Non interrompere l'operazione, occorre attendere alcuni minuti.";
        public string IT_MSG_UPDATE_CLIENT = "Eseguo aggiornamento del client";
        public string IT_MSG_END_OK = "Aggiornamento eseguito correttamente";
        public string IT_MSG_END_NO = "ATTENZIONE: Aggiornamento NON eseguito correttamente";
        /// <summary>
        /// A bare prefix with no detail of its own; on its own it shows only "ERRORE: ".
        /// </summary>
        public string IT_MSG_ERR = "ERRORE: ";
        public string IT_MSG_ABORT = "ATTENZIONE: Aggiornamento abortito!";
        public string IT_MSG_ALREADYUPD = "ATTENZIONE: DB già aggiornato!";
        public string IT_MSG_ALREADYUPD_DL = "Il DB del datalogger è già aggiornato!";
        public string IT_MSG_TRYDOWN = "ATTENZIONE: il client risulta già aggiornato!";
        public string IT_MSG_RESTORE_DB = "Eseguo il rispristino del database";
        public string IT_MSG_RESTORE_EXE = "Eseguo il rispristino degli eseguibili";
        public string IT_MSG_NEED_DOTNET = "ATTENZIONE: è necessario installare il framework .Net 4.0";
        /// <summary>
        /// Holds a {0} placeholder that GetMessage does not fill. The returned text has to go
        /// through string.Format with the detected version, e.g. string.Format(text, "2.0") ends in
        /// "framework .Net 2.0".
        /// </summary>
        public string IT_MSG_DETECTED_DOTNET = "ATTENZIONE: è stata rilevata la seguente versione di framework .Net {0}";
        public string IT_MSG_INTERFACE_DOESNOT_DETECTED = "ATTENZIONE: non è stata rilevata l'interfaccia o la chiave HD";
        public string IT_MSG_ASK_DATALOGGER = "ATTENZIONE: il software è utilizzato per il monitoraggio?";
        public string IT_MSG_ASK_LINKED_KEY = "ATTENZIONE: la chiave hardware è inserita o l'interfaccia è collegata?";
        public string IT_MSG_HAVE_TO_LINK_KEY = "ATTENZIONE: occorre inserire la chiave hardware o l'interfaccia prima di continuare";
        public string IT_MSG_ASK_CONTINUE = "ATTENZIONE: il software aggiornato prevede l'impiego di un'interfaccia aggiornata. Proseguo con l'installazione?";
        public string IT_MSG_CHECK_4_NEWFRAMEWORK = "Sto verificando le condizioni per l'aggiornamento del framework";
        public string IT_MSG_ERR_ON_SEARCH_INTERFACE = "ATTENZIONE: è stato rilevato un errore durante il collegamento con la chiave hardware o l'interfaccia";
        public string IT_MSG_NEW_INTERFACE = "ATTENZIONE: il software aggiornato prevede l'impiego di un'interfaccia aggiornata. Collegane una poi ritenta l'aggiornamento";
        #endregion : ITALIAN Messages :

        #region : ENGLISH Messages :

        //label
        public string EN_LAB_CAPTION = "Tele.NET Updater";

        public string EN_LAB_PATH = "Path Tele.NET";

        //toolTip
        public string EN_TT_BTN_CLOSE = "Close";

        public string EN_TT_BTN_COPY = "Copy";
        public string EN_TT_BTN_UPDATE = "Start updating";
        public string EN_TT_BTN_SEARCH = "To page through";

        //Log messages
        public string EN_MSG_APPSTART = "Telenet is working, for starting recovery Telenet has to be closed";

        public string EN_MSG_START = "Starting updating ...";
        public string EN_MSG_FIND = "Search of Tele.NET installation directory ...";
        public string EN_MSG_NO_CONFIG = "Configuration file not found! You must verify that into installation directory there is a file called Configurazione.xml.";
        public string EN_MSG_NO_FIND = "Tele.NET installation directory not found! For going on to indicate installation directory";
        public string EN_MSG_OK_FIND = "Tele.NET installation directory found: ";
        public string EN_MSG_ATT_DB = "Connecting updating DB";
        /// <summary>
        /// Connect and disconnect messages come as a pair around work on the update database, one
        /// before it and one after.
        /// </summary>
        public string EN_MSG_DET_DB = "Disonnecting updating DB";
        public string EN_MSG_BACKUP = "Executing system backup";
        public string EN_MSG_ALREADYBACK = "Files already in backup. Do I run a new backup?";
        public string EN_MSG_SINCRO_STR = "Executing table structure synchronization";
        public string EN_MSG_SINCRO_CONT = "Executing table contents synchronization";
        /// <summary>
        /// Warns that index rebuilding takes minutes and must not be interrupted, so it is the text
        /// to show before a long blocking step.
        /// </summary>
        public string EN_MSG_SINCRO_INDEX = "Executing database index reconstruction. Do not interrupt the operation, it takes to wait for some minutes.";
        public string EN_MSG_UPDATE_CLIENT = "Client updating in process";
        public string EN_MSG_END_OK = "Updating correctly done";
        public string EN_MSG_END_NO = "WARNING: Updating NOT correctly done";
        public string EN_MSG_ERR = "ERROR: ";
        public string EN_MSG_ABORT = "WARNING: Updating aborted!";
        public string EN_MSG_ALREADYUPD = "WARNING: the DB has been already updated!";
        public string EN_MSG_ALREADYUPD_DL = "The Datalogger DB has been already updated!";
        public string EN_MSG_TRYDOWN = "WARNING: the client has been already updated!";
        public string EN_MSG_RESTORE_DB = "Database recovery in process";
        public string EN_MSG_RESTORE_EXE = "Executables recovery in process";
        public string EN_MSG_NEED_DOTNET = "WARNING: framework .Net 4.0 is required!";
        /// <summary>
        /// Keeps the same single {0} placeholder as the Italian text, so one Format call works
        /// whichever language is active.
        /// </summary>
        public string EN_MSG_DETECTED_DOTNET = "WARNING: .Net framework {0} it's detected";
        public string EN_MSG_INTERFACE_DOESNOT_DETECTED = "WARNING: both security key and communication interface are not detected";
        public string EN_MSG_ASK_DATALOGGER = "WARNING: is TeleNET used to monitor data in real time?";
        public string EN_MSG_ASK_LINKED_KEY = "WARNING: is the security key or communication interface connected? ";
        public string EN_MSG_HAVE_TO_LINK_KEY = "WARNING: it is necessary to connect security key or communication interface before the update continue!";
        public string EN_MSG_ASK_CONTINUE = "WARNING: updated software requires a new communication interface. Do you want to continue the update?";
        public string EN_MSG_CHECK_4_NEWFRAMEWORK = "I'm looking for framework update conditions";
        public string EN_MSG_ERR_ON_SEARCH_INTERFACE = "WARNING: an error is detected when I tried to connect to security key or communication interface";
        public string EN_MSG_NEW_INTERFACE = "WARNING: updated software requires a new communication interface. It's necessary to connect one and then retry to update";
        #endregion : ENGLISH Messages :

        #region Supporting Tables
        /// <summary>
        /// Italian table: the keys are the key strings above and the values are the IT_ texts. It
        /// is filled once in the constructor and only read after that.
        /// </summary>
        private Hashtable htMessage_IT = new Hashtable();
        /// <summary>
        /// English table, built the same way from the EN_ texts.
        /// </summary>
        private Hashtable htMessage_EN = new Hashtable();
        /// <summary>
        /// Language code tested by GetMessage. Only the exact, case-sensitive value "IT" selects
        /// Italian; anything else, including "it", an empty string or null, selects English. The
        /// constructor always overwrites this initializer before any lookup.
        /// </summary>
        private string _sLang = "EN";
        #endregion

        #region Constructor
        /// <summary>
        /// Both tables are always built whatever sLanguage is, so switching CurrLang later needs no
        /// rebuild. Field initializers have already run before this body, so every key and text
        /// field holds its value when it is added.
        /// </summary>
        public clsMessages(string sLanguage)
        {
            _sLang = sLanguage;
            // Italian entries. The order of the Add calls does not matter to lookups, but each key
            // may be added only once.
            this.htMessage_IT.Add(LAB_CAPTION, IT_LAB_CAPTION);
            this.htMessage_IT.Add(LAB_PATH, IT_LAB_PATH);
            this.htMessage_IT.Add(TT_BTN_CLOSE, IT_TT_BTN_CLOSE);
            this.htMessage_IT.Add(TT_BTN_COPY, IT_TT_BTN_COPY);
            this.htMessage_IT.Add(TT_BTN_UPDATE, IT_TT_BTN_UPDATE);
            this.htMessage_IT.Add(TT_BTN_SEARCH, IT_TT_BTN_SEARCH);
            this.htMessage_IT.Add(MSG_START, IT_MSG_START);
            this.htMessage_IT.Add(MSG_NO_FIND, IT_MSG_NO_FIND);
            this.htMessage_IT.Add(MSG_NO_CONFIG, IT_MSG_NO_CONFIG);
            this.htMessage_IT.Add(MSG_OK_FIND, IT_MSG_OK_FIND);
            this.htMessage_IT.Add(MSG_FIND, IT_MSG_FIND);
            this.htMessage_IT.Add(MSG_ATT_DB, IT_MSG_ATT_DB);
            this.htMessage_IT.Add(MSG_DET_DB, IT_MSG_DET_DB);
            this.htMessage_IT.Add(MSG_BACKUP, IT_MSG_BACKUP);
            this.htMessage_IT.Add(MSG_SINCRO_STR, IT_MSG_SINCRO_STR);
            this.htMessage_IT.Add(MSG_SINCRO_CONT, IT_MSG_SINCRO_CONT);
            this.htMessage_IT.Add(MSG_UPDATE_CLIENT, IT_MSG_UPDATE_CLIENT);
            this.htMessage_IT.Add(MSG_END_OK, IT_MSG_END_OK);
            this.htMessage_IT.Add(MSG_END_NO, IT_MSG_END_NO);
            this.htMessage_IT.Add(MSG_ERR, IT_MSG_ERR);
            this.htMessage_IT.Add(MSG_ABORT, IT_MSG_ABORT);
            this.htMessage_IT.Add(MSG_APPSTART, IT_MSG_APPSTART);
            this.htMessage_IT.Add(MSG_ALREADYUPD, IT_MSG_ALREADYUPD);
            this.htMessage_IT.Add(MSG_ALREADYUPD_DL, IT_MSG_ALREADYUPD_DL);
            this.htMessage_IT.Add(MSG_TRYDOWN, IT_MSG_TRYDOWN);
            this.htMessage_IT.Add(MSG_SINCRO_INDEX, IT_MSG_SINCRO_INDEX);
            this.htMessage_IT.Add(MSG_ALREADYBACK, IT_MSG_ALREADYBACK);
            this.htMessage_IT.Add(MSG_RESTORE_DB, IT_MSG_RESTORE_DB);
            this.htMessage_IT.Add(MSG_RESTORE_EXE, IT_MSG_RESTORE_EXE);
            // This entry sits among the restore messages here but near the end of the English
            // list; position in either list is irrelevant, only the key matters.
            this.htMessage_IT.Add(MSG_NEW_INTERFACE, IT_MSG_NEW_INTERFACE);
            this.htMessage_IT.Add(MSG_NEED_DOTNET, IT_MSG_NEED_DOTNET);
            this.htMessage_IT.Add(MSG_DETECTED_DOTNET, IT_MSG_DETECTED_DOTNET);
            this.htMessage_IT.Add(MSG_INTERFACE_DOESNOT_DETECTED, IT_MSG_INTERFACE_DOESNOT_DETECTED);
            this.htMessage_IT.Add(MSG_ASK_DATALOGGER, IT_MSG_ASK_DATALOGGER);
            this.htMessage_IT.Add(MSG_ASK_LINKED_KEY, IT_MSG_ASK_LINKED_KEY);
            this.htMessage_IT.Add(MSG_HAVE_TO_LINK_KEY, IT_MSG_HAVE_TO_LINK_KEY);
            this.htMessage_IT.Add(MSG_ASK_CONTINUE, IT_MSG_ASK_CONTINUE);
            this.htMessage_IT.Add(MSG_CHECK_4_NEWFRAMEWORK, IT_MSG_CHECK_4_NEWFRAMEWORK);
            this.htMessage_IT.Add(MSG_ERR_ON_SEARCH_INTERFACE, IT_MSG_ERR_ON_SEARCH_INTERFACE);

            // The English entries must mirror the Italian list key for key. A key missing here
            // returns the English not-found sentence, and only while English is selected.
            this.htMessage_EN.Add(LAB_CAPTION, EN_LAB_CAPTION);
            this.htMessage_EN.Add(LAB_PATH, EN_LAB_PATH);
            this.htMessage_EN.Add(TT_BTN_CLOSE, EN_TT_BTN_CLOSE);
            this.htMessage_EN.Add(TT_BTN_COPY, EN_TT_BTN_COPY);
            this.htMessage_EN.Add(TT_BTN_UPDATE, EN_TT_BTN_UPDATE);
            this.htMessage_EN.Add(TT_BTN_SEARCH, EN_TT_BTN_SEARCH);
            this.htMessage_EN.Add(MSG_START, EN_MSG_START);
            this.htMessage_EN.Add(MSG_NO_FIND, EN_MSG_NO_FIND);
            this.htMessage_EN.Add(MSG_NO_CONFIG, EN_MSG_NO_CONFIG);
            this.htMessage_EN.Add(MSG_OK_FIND, EN_MSG_OK_FIND);
            this.htMessage_EN.Add(MSG_FIND, EN_MSG_FIND);
            this.htMessage_EN.Add(MSG_ATT_DB, EN_MSG_ATT_DB);
            this.htMessage_EN.Add(MSG_DET_DB, EN_MSG_DET_DB);
            this.htMessage_EN.Add(MSG_BACKUP, EN_MSG_BACKUP);
            this.htMessage_EN.Add(MSG_SINCRO_STR, EN_MSG_SINCRO_STR);
            this.htMessage_EN.Add(MSG_SINCRO_CONT, EN_MSG_SINCRO_CONT);
            this.htMessage_EN.Add(MSG_UPDATE_CLIENT, EN_MSG_UPDATE_CLIENT);
            this.htMessage_EN.Add(MSG_END_OK, EN_MSG_END_OK);
            this.htMessage_EN.Add(MSG_END_NO, EN_MSG_END_NO);
            this.htMessage_EN.Add(MSG_ERR, EN_MSG_ERR);
            this.htMessage_EN.Add(MSG_ABORT, EN_MSG_ABORT);
            this.htMessage_EN.Add(MSG_APPSTART, EN_MSG_APPSTART);
            this.htMessage_EN.Add(MSG_ALREADYUPD, EN_MSG_ALREADYUPD);
            this.htMessage_EN.Add(MSG_ALREADYUPD_DL, EN_MSG_ALREADYUPD_DL);
            this.htMessage_EN.Add(MSG_TRYDOWN, EN_MSG_TRYDOWN);
            this.htMessage_EN.Add(MSG_SINCRO_INDEX, EN_MSG_SINCRO_INDEX);
            this.htMessage_EN.Add(MSG_ALREADYBACK, EN_MSG_ALREADYBACK);
            this.htMessage_EN.Add(MSG_RESTORE_DB, EN_MSG_RESTORE_DB);
            this.htMessage_EN.Add(MSG_RESTORE_EXE, EN_MSG_RESTORE_EXE);
            this.htMessage_EN.Add(MSG_NEED_DOTNET, EN_MSG_NEED_DOTNET);
            this.htMessage_EN.Add(MSG_DETECTED_DOTNET, EN_MSG_DETECTED_DOTNET);
            this.htMessage_EN.Add(MSG_INTERFACE_DOESNOT_DETECTED, EN_MSG_INTERFACE_DOESNOT_DETECTED);
            this.htMessage_EN.Add(MSG_ASK_DATALOGGER, EN_MSG_ASK_DATALOGGER);
            this.htMessage_EN.Add(MSG_ASK_LINKED_KEY, EN_MSG_ASK_LINKED_KEY);
            this.htMessage_EN.Add(MSG_HAVE_TO_LINK_KEY, EN_MSG_HAVE_TO_LINK_KEY);
            this.htMessage_EN.Add(MSG_ASK_CONTINUE, EN_MSG_ASK_CONTINUE);
            this.htMessage_EN.Add(MSG_CHECK_4_NEWFRAMEWORK, EN_MSG_CHECK_4_NEWFRAMEWORK);
            this.htMessage_EN.Add(MSG_ERR_ON_SEARCH_INTERFACE, EN_MSG_ERR_ON_SEARCH_INTERFACE);
            this.htMessage_EN.Add(MSG_NEW_INTERFACE, EN_MSG_NEW_INTERFACE);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reads or replaces the language code. A new value takes effect from the next GetMessage
        /// call, under the same rule: "IT" gives Italian, anything else gives English.
        /// </summary>
        public string CurrLang
        {
            get { return _sLang; }
            set { _sLang = value; }
        }
        #endregion

        #region Method
        /// <summary>
        /// Recupera messaggio riferito alla chiave
        /// </summary>
        /// <param name="sKey">chiave univoca</param>
        /// <returns>stringa</returns>
        public string GetMessage(string sKey)
        {
            // Every branch below assigns sRet, so the method never returns null or this empty
            // string.
            string sRet = string.Empty;
            if (this._sLang == "IT")
            {
                try
                {
                    // ContainsKey guards the indexer, which would otherwise give null for an
                    // absent key and make ToString throw. A null sKey makes ContainsKey throw
                    // ArgumentNullException; the catch turns that into the error sentence with
                    // empty quotes, "Errore nella risoluzione della chiave ''!".
                    if (htMessage_IT.ContainsKey(sKey))
                    {
                        sRet = htMessage_IT[sKey].ToString();
                    }
                    else
                    {
                        // Unknown key: a sentence naming the key is returned instead of an
                        // exception, e.g. "MSG_X" gives "Impossibile trovare la chiave 'MSG_X'!",
                        // so the interface still shows something readable.
                        sRet = "Impossibile trovare la chiave '" + sKey + "'!";
                    }
                }
                catch (Exception)
                {
                    // Any exception during the lookup is absorbed into this sentence, so callers
                    // never need a try block around GetMessage.
                    sRet = "Errore nella risoluzione della chiave '" + sKey + "'!";
                }
            }
            else
            {
                // Same lookup on the English table. It is reached for every language code except
                // "IT", so it also serves as the default.
                try
                {
                    if (htMessage_EN.ContainsKey(sKey))
                    {
                        sRet = htMessage_EN[sKey].ToString();
                    }
                    else
                    {
                        // Unknown key in English, e.g. "MSG_X" gives "Not find translation of
                        // 'MSG_X'!"; the wording differs from the Italian sentence, but the
                        // behaviour is the same.
                        sRet = "Not find translation of '" + sKey + "'!";
                    }
                }
                catch (Exception)
                {
                    // A failed lookup, such as a null key, ends here and gives "Error in
                    // translation ''!".
                    sRet = "Error in translation '" + sKey + "'!";
                }
            }
            // The result is the stored text or one of the four fallback sentences above.
            // Placeholders such as {0} are returned unformatted.
            return sRet;
        }
        #endregion
    }
}
