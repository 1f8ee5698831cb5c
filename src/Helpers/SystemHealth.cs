using System.IO;

namespace CrmDiagTool2011.Helpers
{
    internal static class SystemHealth
    {
        /// <summary>
        /// The speed in MHz of the first processor, as Windows records it in the hardware
        /// description.
        /// </summary>
        public static int ProcessorSpeed
        {
            get { return int.Parse(RegistryHelper.ReadLocalMachineValue(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "~MHz")); }
        }

        /// <summary>
        /// The free space in megabytes of a drive root such as "C:\".
        /// </summary>
        public static long GetFreeDiskSpace(string drive)
        {
            return new DriveInfo(drive).TotalFreeSpace / 1048576;
        }
    }
}
