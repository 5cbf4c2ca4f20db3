/*
 * Defines byte-sized codes for the key driver: command letters written into the command field, and
 * status values read back after a call, for both the local and the network interface.
 */
namespace Updater.Utilities
{
    /// <summary>
    /// Each value is the ASCII code of its letter, so LOCATING_MODE is 'I', 73, and SCRAMBLING_MODE
    /// is 'S', 83.
    /// </summary>
    public enum SK_COMMANDS : byte
    {
        A = (byte)'A',
        LOCATING_MODE = (byte)'I',      //polling
        SCRAMBLING_MODE = (byte)'S',    //deep polling
        READ_DATA = (byte)'R',
        SLOW_ENCRYPT = (byte)'E',
        FAST_ENCRYPT_SEED = (byte)'F',
        FAST_ENCRYPT = (byte)'V',
        WRITE_DATA = (byte)'D',
        INITIAL_CODE = (byte)'L',
        I_NEW_APPLICATION_ID = (byte)'N',	// Add new application ID to SmartKeyII_Symple_SDK64 or SmartKeyII_Simple_DTE
        J_REMOVE_APPLICATION_ID = (byte)'T',// Remove application ID  from SmartKeyII_Symple_SDK64 or SmartKeyII_Simple_DTE
        CHANGE_GREETING_LABEL = (byte)'C'
    }

    /// <summary>
    /// Values run from 0 to 5 in declaration order. Callers treat only ST_OK, 0, as success, so
    /// reordering the members changes what a status means.
    /// </summary>
    public enum SK_ERRORS : byte
    {
        ST_OK,
        ST_BAD_COMMAND,
        ST_NO_KEY,
        ST_BAD_LABEL,
        ST_BAD_PASSWORD,
        ST_CHANGE_PASSWORD
    }

    #region Enumeratori di SmartKeyII
    public enum SK_NET_COMMANDS : byte
    {
        NET_LOCATING_MODE = (byte)'I',			// Command equivalent the msclink()'s Locating. Only  one network node is returned, which means,
        // other nodes are disabled during you are using. Use NET_SC_LOCATING_MODE command to
        //  enable the closed network nodes.
        NET_CLOSE = (byte)'J',					// Close the current node.
        NET_DETECT_NODE = (byte)'G',			// Find out how many nodes in the network.
        NET_SC_LOCATING_MODE = (byte)'K',		// Enable one closedd node.(which are disabled by NET_LOCATING_MODE command)
        NET_RESET_NODE = (byte)'W'				// Reset node according to assigned node number.
    }
    /// <summary>
    /// Unlike SK_ERRORS, these codes are explicit, with the failures at 0xF0 and 0xF1.
    /// </summary>
    public enum SK_NET_ERRORS : byte
    {
        SK_ERRORS_NONE_ERROR=0,				// No Error found, successfully.
        SK_ERRORS_NO_NODES_CONNECTED=0xF0,	// No network nodes were found.
        SK_ERRORS_NODE_CLOSED=0xF1,			// Current node was closed.
    }

    #endregion
}
