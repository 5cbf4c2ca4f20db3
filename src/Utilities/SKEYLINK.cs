/*
 * Declares the network version of the key buffer for smartlink in skeylink.dll. It has the same
 * packed fields as SKEY_DATA, preceded by a network command byte and a 32-bit network password,
 * and its status is typed as SK_NET_ERRORS.
 */
using System;

using System.Runtime.InteropServices;

namespace Updater.Utilities
{
    public class SKEYLINK
    {
        // the structure of the data transfer object
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct KEY_NET
        {
            /// <summary>
            /// net_command and net_password put five bytes in front of lpt, so every later offset
            /// differs from SKEY_DATA and the two structures cannot be swapped.
            /// </summary>
            public SK_NET_COMMANDS net_command;        //  the netcommand that you want.
            public Int32 net_password;  //0
            public Int16 lpt;           // 0x0000 for auto search, otherwise 0x0378, 0x0278 and so on.
            public SK_COMMANDS command;            //  the command that you want.															
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] label;        // have to assign a value to it in your software
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] password;     // have to assign a value to it in your software
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Byte[] data;         // have to assign a value to it in your software
            public Int16 fail_counter;  // when error was encrtountered, it will return something meaninful
            public SK_NET_ERRORS status;       // you could check it when the function calling was complete.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 352)]
            public Byte[] ext_data;     // 32 blocks of 11 byteS reserved for future expansions. (0 = success; Return_Status (msclink()))
        }

        /// <summary>
        /// Unlike msclink, this entry point returns a 16-bit value as well as filling the structure
        /// passed by ref.
        /// </summary>
        [DllImport("skeylink.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "smartlink")]
        public static extern Int16 smartlink(ref KEY_NET key);
    }
}
