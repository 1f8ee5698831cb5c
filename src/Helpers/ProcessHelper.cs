using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace CrmDiagTool2011.Helpers
{
    /// <summary>
    /// Runs a Windows command and returns what it prints. When the command cannot be started,
    /// the error's message is returned instead, so the calling section still writes a line.
    /// </summary>
    internal static class ProcessHelper
    {
        private static string Run(string fileName, string arguments)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                using (Process process = Process.Start(startInfo))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        //=======================================================================
        #region CRM Windows Services Status
        //=======================================================================

        /// <summary>
        /// The state word of the STATE line printed by "sc query", for example RUNNING. When there
        /// is no such line (unknown service, no access), the whole output is returned.
        /// </summary>
        private static string ServiceStatus(string serviceName)
        {
            string output = Run("sc", "query \"" + serviceName + "\"");
            foreach (string line in output.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Trim().Split(new char[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                // "STATE : 4  RUNNING" gives STATE, 4, RUNNING.
                if (parts.Length >= 3 && parts[0] == "STATE")
                {
                    return parts[2];
                }
            }
            return output;
        }

        public static string MSCRMAsyncSvcStatus
        {
            get { return ServiceStatus(Utilities.MSCRMAsyncSvcName); }
        }

        public static string MSCRMAsyncMaintSvcStatus
        {
            get { return ServiceStatus(Utilities.MSCRMAsyncMaintSvcName); }
        }

        public static string MSCRMSandboxSvcStatus
        {
            get { return ServiceStatus(Utilities.MSCRMSandBoxSvcName); }
        }

        public static string MSCRMUnzipSvcStatus
        {
            get { return ServiceStatus(Utilities.MSCRMUnzipSvcName); }
        }
        #endregion

        //=======================================================================
        #region Server Commands
        //=======================================================================
        public static string IPConfigSlashAll
        {
            get { return Run("ipconfig", "/all"); }
        }

        public static string BootConfigurationData
        {
            get { return Run("bcdedit", string.Empty); }
        }

        /// <summary>
        /// The ASP.NET versions registered with IIS, from aspnet_regiis of the running framework.
        /// </summary>
        public static string AspNetVersionsInstalled
        {
            get { return Run(Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "aspnet_regiis.exe"), "-lv"); }
        }
        #endregion
    }
}
