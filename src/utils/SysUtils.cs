/*
 * Reads hardware identifiers through WMI: the ProcessorId of the first Win32_Processor instance
 * and the trimmed SerialNumber of the first Win32_PhysicalMedia entry. Each method returns null
 * when WMI lists no instance and an empty string when any step throws.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;

namespace Valvobex.utils
{
    public class SysUtils
    {
        /// <summary>
        /// 获取cpu的ID
        /// </summary>
        /// <returns></returns>
        public static string getCpuID()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                String strCpuID = null;
                foreach (ManagementObject mo in moc)
                {
                    // The loop breaks after the first instance, so on a machine with several
                    // processors only the first one's ID is returned.
                    strCpuID = mo.Properties["ProcessorId"].Value.ToString();
                    mo.Dispose();
                    break;
                }
                return strCpuID;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取硬盘的ID
        /// </summary>
        /// <returns></returns>
        public static string getHardDiskID()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                String strID = null;
                foreach (ManagementObject mo in searcher.Get())
                {
                    // A null SerialNumber makes ToString throw, and the catch turns that into an
                    // empty string.
                    strID = mo["SerialNumber"].ToString().Trim();
                    break;
                }
                return strID;
            }
            catch
            {
                return "";
            }
        }
    }
}
