using System;
using System.Globalization;
using Microsoft.Win32;

namespace CrmDiagTool2011.Helpers
{
    /// <summary>
    /// Reads the CRM server's values from HKEY_LOCAL_MACHINE, live on every call. A missing key
    /// or value throws, so the calling section ends in its Error row.
    /// </summary>
    internal static class RegistryHelper
    {
        internal static string ReadLocalMachineValue(string keyPath, string valueName)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                object value = (regKey == null) ? null : regKey.GetValue(valueName);
                if (value == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        @"Registry value HKEY_LOCAL_MACHINE\{0}[{1}] not found", keyPath, valueName));
                }
                return value.ToString();
            }
        }

        //=======================================================================
        #region CRM Server Key
        //=======================================================================
        public static string MSCRMInstallDir
        {
            get { return ReadLocalMachineValue(Utilities.ServerRegKeyPath, "CRM_Server_InstallDir"); }
        }

        public static string MSCRMWebSiteInstallDir
        {
            get { return ReadLocalMachineValue(Utilities.ServerRegKeyPath, "WebSitePath"); }
        }

        /// <summary>
        /// The metabase path of the CRM web site, for example "/LM/W3SVC/2", in ADSI form:
        /// "IIS://localhost/W3SVC/2".
        /// </summary>
        public static string MSCRMWebSiteMetabasePath_ADSIFormat
        {
            get
            {
                string metabasePath = ReadLocalMachineValue(Utilities.ServerRegKeyPath, "website");
                if (metabasePath.StartsWith("/LM", StringComparison.OrdinalIgnoreCase))
                {
                    metabasePath = metabasePath.Substring(3);
                }
                return "IIS://localhost" + metabasePath;
            }
        }
        #endregion

        //=======================================================================
        #region CRM Windows Services Keys
        //=======================================================================
        private static string ServiceValue(string serviceName, string valueName)
        {
            return ReadLocalMachineValue(Utilities.ServicesRegKeyPath + @"\" + serviceName, valueName);
        }

        public static string MSCRMAsyncSvcDisplayName
        {
            get { return ServiceValue(Utilities.MSCRMAsyncSvcName, "DisplayName"); }
        }

        public static string MSCRMAsyncSvcLogonInfo
        {
            get { return ServiceValue(Utilities.MSCRMAsyncSvcName, "ObjectName"); }
        }

        public static string MSCRMAsyncSvcMaintDisplayName
        {
            get { return ServiceValue(Utilities.MSCRMAsyncMaintSvcName, "DisplayName"); }
        }

        public static string MSCRMAsyncSvcMaintLogonInfo
        {
            get { return ServiceValue(Utilities.MSCRMAsyncMaintSvcName, "ObjectName"); }
        }

        public static string MSCRMSandBoxSvcDisplayName
        {
            get { return ServiceValue(Utilities.MSCRMSandBoxSvcName, "DisplayName"); }
        }

        public static string MSCRMSandBoxSvcLogonInfo
        {
            get { return ServiceValue(Utilities.MSCRMSandBoxSvcName, "ObjectName"); }
        }

        public static string MSCRMUnzipSvcDisplayName
        {
            get { return ServiceValue(Utilities.MSCRMUnzipSvcName, "DisplayName"); }
        }

        public static string MSCRMUnzipSvcLogonInfo
        {
            get { return ServiceValue(Utilities.MSCRMUnzipSvcName, "ObjectName"); }
        }
        #endregion
    }
}
