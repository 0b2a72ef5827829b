/*
 * System helpers: free space on a drive, and restarting the machine.
 */
using System;
using System.Diagnostics;
using System.IO;

using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Tool
{
    public static class SystemEx
    {
        /// <summary>
        /// AvailableFreeSpace counts only the space open to the current user, which disk quotas can
        /// make smaller than the drive's total free space.
        /// </summary>
        public static bool IsEnoughFreeSpace(string driveName, double bytes)
        {
            return new DriveInfo(driveName).AvailableFreeSpace >= bytes;
        }

        public static void RebootSystem()
        {
            try
            {
                // Unix gets "shutdown -r now" and every other platform "shutdown.exe /r /t 0",
                // both an immediate restart; a failure to start either is logged and not thrown.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("shutdown", "-r now");
                else
                    Process.Start("shutdown.exe", "/r /t 0");
            }
            catch (Exception ex)
            {
                Log.WriteError("Unable to restart the system.");
                Log.WriteError(ex);
            }
        }
    }
}
