/*
 * Uses WMI to find USB hubs whose DeviceID ends with a fixed suffix; the leading % in the LIKE
 * pattern matches any prefix. ExistInterfaceUSB answers yes or no and reports WMI failures through
 * its ref argument. GetUSBDevices prints every property, qualifier and system property of each
 * match to the console, then wraps DeviceID, PNPDeviceID and Description into wtUSBDeviceInfo
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;

namespace Updater.Utilities
{
    /// <summary>
    /// Holds three properties of one matching hub as strings; a property that WMI returns as null
    /// stays null after the cast in GetUSBDevices.
    /// </summary>
    public class wtUSBDeviceInfo
    {
        public wtUSBDeviceInfo(string deviceID, string pnpDeviceID, string description)
        {
            this.DeviceID = deviceID;
            this.PnpDeviceID = pnpDeviceID;
            this.Description = description;
        }
        public string DeviceID;
        public string PnpDeviceID;
        public string Description;
    }

    public class wtFindUSBDevice
    {
        private List<wtUSBDeviceInfo> devices = new List<wtUSBDeviceInfo>();

        /// <summary>
        /// Returns true when at least one hub matches. On any exception it returns false and stores
        /// the message in sMsgErr, which is left unchanged on success.
        /// </summary>
        public bool ExistInterfaceUSB(ref string sMsgErr)
        {
            bool retValue = false;

            try
            {
                string objClass = "Win32_USBHub";
                string strPropertyWhere = "WHERE DeviceID like '%PGTNW1S3'";

                ManagementObjectSearcher mos = new ManagementObjectSearcher(string.Format("Select * From {0} {1}", objClass, strPropertyWhere));

                ManagementObjectCollection moc = mos.Get();

                retValue = moc.Count > 0;
                moc.Dispose();
                mos.Dispose();
            }
            catch (Exception ex)
            {
                retValue = false;
                sMsgErr = ex.Message;
            }

            return retValue;
        }

        /// <summary>
        /// Has no try block, so WMI exceptions reach the caller.
        /// </summary>
        public List<wtUSBDeviceInfo> GetUSBDevices()
        {
            ManagementObjectCollection moc = null;

            string objClass = "Win32_USBHub";
            string strPropertyWhere = "WHERE DeviceID like '%PGTNW1S3'";

            // The query and filter are the same as in ExistInterfaceUSB, so both methods see the
            // same set of hubs.
            ManagementObjectSearcher mos = new ManagementObjectSearcher(string.Format("Select * From {0} {1}", objClass, strPropertyWhere));

            moc = mos.Get();

            foreach (ManagementObject mo in moc)
            {
                Console.WriteLine("+++++++");
                Console.WriteLine("+++++++");
                foreach (PropertyData data in mo.Properties)
                {
                    Console.WriteLine("{0}: {1}", data.Name, data.Value);
                }
                Console.WriteLine("aaaaa");
                foreach (QualifierData qualifier in mo.Qualifiers)
                {
                    Console.WriteLine("{0}: {1}", qualifier.Name, qualifier.Value);
                }
                Console.WriteLine("bbbbb");
                foreach (PropertyData data in mo.SystemProperties)
                {
                    Console.WriteLine("{0}: {1}", data.Name, data.Value);
                }


                Console.WriteLine("+++++++");
                Console.WriteLine("+++++++");
                
            }

            devices.Clear();
            foreach (ManagementObject mo in moc)
            {
                devices.Add(new wtUSBDeviceInfo(
                    (string)mo.GetPropertyValue("DeviceID"),
                    (string)mo.GetPropertyValue("PNPDeviceID"),
                    (string)mo.GetPropertyValue("Description")
                    ));
            }

            moc.Dispose();
            mos.Dispose();
            return devices;
        }

    }
}
