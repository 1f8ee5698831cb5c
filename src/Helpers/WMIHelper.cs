using System;
using System.Management;

namespace CrmDiagTool2011.Helpers
{
    /// <summary>
    /// Reads the server's hardware and operating system properties through WMI.
    /// </summary>
    internal static class WMIHelper
    {
        /// <summary>
        /// The given property of the first instance of a WMI class (with an optional WHERE clause),
        /// or null when there is none.
        /// </summary>
        private static object ReadFirst(string wmiClass, string property)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    return item[property];
                }
            }
            return null;
        }

        public static string ComputerSystemProductName
        {
            get { return Convert.ToString(ReadFirst("Win32_ComputerSystemProduct", "Name")); }
        }

        public static string MotherBoardManufacturer
        {
            get { return Convert.ToString(ReadFirst("Win32_BaseBoard", "Manufacturer")); }
        }

        /// <summary>
        /// DomainRole 4 is a backup and 5 a primary domain controller.
        /// </summary>
        public static bool IsDomainControler
        {
            get
            {
                int domainRole = Convert.ToInt32(ReadFirst("Win32_ComputerSystem", "DomainRole"));
                return domainRole == 4 || domainRole == 5;
            }
        }

        public static string OSLanguage
        {
            get { return Convert.ToString(ReadFirst("Win32_OperatingSystem", "OSLanguage")); }
        }

        /// <summary>
        /// Whether a network adapter is connected (NetConnectionStatus 2).
        /// </summary>
        public static bool Network
        {
            get { return ReadFirst("Win32_NetworkAdapter WHERE NetConnectionStatus = 2", "DeviceID") != null; }
        }
    }
}
