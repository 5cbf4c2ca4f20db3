/*
 * Checks first for the licence key through the key driver and, failing that, for the USB interface
 * through wtFindUSBDevice. The key check is a locating call followed by a challenge. Eight random
 * bytes, chosen once per instance, are sent in scrambling mode. The first good answer is kept, and
 * every later call must return the same bytes. All calls share one key structure, so each step
 * sets the command and label it needs before calling the driver.
 */
using System;

using System.Runtime.InteropServices;

using System.Windows.Forms;

using Updater.Utilities;

namespace Updater.Utilities
{
    public class clsSendToKey
    {
        private SKEYDRV.SKEY_DATA key;
        private bool Scrambled;
        private byte[] scrOut = new byte[8];
        private byte[] scrIn = new byte[8];

        private bool bExist = true;

        /// <summary>
        /// The arrays are sized to the SizeConst values of SKEY_DATA, because the marshaler rejects
        /// embedded arrays of any other length.
        /// </summary>
        public clsSendToKey()
        {
            key = new SKEYDRV.SKEY_DATA();
            key.label = new byte[16];
            key.password = new byte[16];
            key.data = new byte[64];
            key.ext_data = new byte[352];

            // The challenge stays fixed for the life of the instance, which is what makes later
            // answers comparable with the first one.
            Random ran = new Random();
            ran.NextBytes(scrIn);
        }

        /// <summary>
        /// Returns true if the key passes the challenge or a matching USB hub is present; the error
        /// text from the hub check is discarded.
        /// </summary>
        public bool DeepPolling()
        {
            bool ret = false;

            ret = DeepPolling_SmartKey();
            if(!ret)
            {
                wtFindUSBDevice fUsbDev = new wtFindUSBDevice();
                string sMsgErr = string.Empty;
                ret = fUsbDev.ExistInterfaceUSB(ref sMsgErr);
            }
            

            return ret;
        }

        #region Polling
        private bool Polling_SmartKey()
        {
            key.command = SK_COMMANDS.LOCATING_MODE; //SmartKey is waiting for polling_label
            key.label[0] = (byte)'2';			//Needed label string of SmartKey is "25EA2Q"
            key.label[1] = (byte)'5';
            key.label[2] = (byte)'E';
            key.label[3] = (byte)'A';
            key.label[4] = (byte)'2';
            key.label[5] = (byte)'Q';

            //More information, see p.34 about "polling_label" at sk_programmer_guide.pdf


            SKEYDRV.msclink(ref key); //this method returns the label string of SmartKey 


            if (key.status == SK_ERRORS.ST_OK)
                return true;
            else 
                return false;
        }
        #endregion

        #region DeepPolling
        private bool DeepPolling_SmartKey()
        {
            bool ret = false;

            // When locating fails, the driver is not called again and the result is false.
            if (Polling_SmartKey())		// if Polling_SmartKey() failed, Deep_Polling also failed
            {
                key.command = SK_COMMANDS.SCRAMBLING_MODE; //DeepPolling method works like 256bits scrambling method.
                //Needed SmartKey label string
                key.label[0] = (byte)'2';
                key.label[1] = (byte)'5';
                key.label[2] = (byte)'E';
                key.label[3] = (byte)'A';
                key.label[4] = (byte)'2';
                key.label[5] = (byte)'Q';


                //In the scrambling_mode, data must be 8 bytes at least.
                //More information, see p.35 at sk_programmer_guide.pdf
                for (int i = 0; i < 8; i++)
                    key.data[i] = scrIn[i];

                // The driver writes its answer into key.data over the challenge bytes, so the
                // bytes are copied from scrIn again on every call.
                SKEYDRV.msclink(ref key);

                if (key.status == SK_ERRORS.ST_OK)
                    ret = true;
                else
                    ret = false;


                //This step is for checking repeatability of SmartKey.
                if (Scrambled == false && ret == true)
                {
                    // On the first success of this instance the answer is stored and no comparison
                    // is made, so this call passes on status alone.
                    for (int i = 0; i < 8; i++)
                        this.scrOut[i] = key.data[i];

                    Scrambled = true;
                }
                else
                {
                    // Later calls pass only if all eight bytes equal the stored answer. The loop
                    // stops at the first mismatch, and a failed status skips it.
                    for (int i = 0; ret && i < 8; i++)
                        ret = ret && (scrOut[i] == key.data[i]);
                }
            }
            else
            {
                ret = false;
            }

            return ret;
        }
        #endregion

    }
}
