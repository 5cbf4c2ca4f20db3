/*
 * Declares the buffer exchanged with msclink in skeydrv.dll. Pack = 1 and sequential layout fix
 * the byte offset of each field, so field order, types and array sizes must match what the driver
 * expects.
 */
using System;

using System.Runtime.InteropServices;

namespace Updater.Utilities
{
    public class SKEYDRV
    {
        // the structure of the data transfer object
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SKEY_DATA
        {
            public Int16 lpt;           // 0x0000 for auto search, otherwise 0x0378, 0x0278 and so on.
            /// <summary>
            /// SK_COMMANDS and SK_ERRORS are byte enums, so each takes one byte in the packed
            /// layout.
            /// </summary>
            public SK_COMMANDS command;            //  the command that you want.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] label;        // have to assign a value to it in your software
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Byte[] password;     // have to assign a value to it in your software
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Byte[] data;         // have to assign a value to it in your software
            public Int16 fail_counter;  // when error was encrtountered, it will return something meaninful
            public SK_ERRORS status;       // you could check it when the function calling was complete.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 352)]
            public Byte[] ext_data;     // 32 blocks of 11 byteS reserved for future expansions. (0 = success; Return_Status (msclink()))
        }

        /// <summary>
        /// The structure is passed by ref, so status, data and label written by the driver are
        /// visible to the caller afterwards.
        /// </summary>
        [DllImport("skeydrv.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "msclink")]
        public static extern void msclink(ref SKEY_DATA key);
    }
}
