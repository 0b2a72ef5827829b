/*
 * Works with the installed product through its HKLM registry key. It checks the Installed flag,
 * launches the product's executable through the task scheduler, and writes the EULA flag and
 * download-cache path into both the 64-bit and 32-bit registry views. Static helpers copy a
 * language pack into the System32 and System64 subfolders of an unpacked setup and test whether
 * one is already there. LaunchPowerPdf and both registry writers catch and log their own failures,
 * so callers in Main carry on.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Ionic.Zip;
using Microsoft.Win32;

using InstallationAssistant.Steps;
using InstallationAssistant.Tool;
using InstallationAssistant.Tool.Logging;

namespace InstallationAssistant.Tool
{
    class Installer : IDisposable
    {
        #region Variables

        /// <summary>
        /// The executable's file name, looked for in the bin folder under the recorded install
        /// path.
        /// </summary>
        const string PPDFexe = "NormenexPDF.exe";

        /// <summary>
        /// Two forms of the same key: the relative one for OpenSubKey under a base key, and the
        /// hive-prefixed one for Registry.GetValue.
        /// </summary>
        const string Registry_Product_Root = @"SOFTWARE\Normenex\PDF\V1";
        const string Registry_Product_Root_Full = @"HKEY_LOCAL_MACHINE\SOFTWARE\Normenex\PDF\V1";

        /// <summary>
        /// Setup subfolders that receive language packs; each is handled in turn.
        /// </summary>
        const string SetupFolder32 = @"System32";
        const string SetupFolder64 = @"System64";
        const string LanguagePackFolder = @"LanguagePack";

        #endregion

        #region Constructor - Destructor

        /// <summary>
        /// Dispose has an empty body, so calling it from the finalizer has no effect.
        /// </summary>
        ~Installer()
        {
            Dispose();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the path as InstallPath, then bin, then the executable, checking each step
        /// exists. A missing step is thrown as an exception and logged by the catch, so the caller
        /// never sees the failure. The executable is handed to ProcessEx.LaunchExeWithTaskScheduler
        /// instead of being started directly.
        /// </summary>
        public void LaunchPowerPdf()
        {
            try
            {
                // Get key values.
                string path = (string)Registry.GetValue(Registry_Product_Root_Full, "InstallPath", "");
                
                if (path == "")
                    throw new Exception("There is no information about the installation directory in the registry.");

                if (Directory.Exists(path) == false)
                    throw new Exception(String.Format("The '{0}' directory is not existing.", path));

                path = Path.Combine(path, "bin");
                if (Directory.Exists(path) == false)
                    throw new Exception(String.Format("The '{0}' directory is not existing.", path));

                path = Path.Combine(path, PPDFexe);
                if (File.Exists(path) == false)
                    throw new Exception(String.Format("The '{0}' file is not existing.", path));
                
                // Run with limited user.
                new ProcessEx().LaunchExeWithTaskScheduler(path, "Launch Power PDF", "Launch Power PDF as limited user", true);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
            }
        }

        /// <summary>
        /// True only when the Installed value reads as the string 1; a missing value returns the
        /// empty default and counts as not installed.
        /// </summary>
        public bool Installed
        {
            get
            {
                if ((string)Registry.GetValue(Registry_Product_Root_Full, "Installed", "") != "1")
                    return false;

                return true;
            }
        }

        /// <summary>
        /// The 64-bit view is written first, then the 32-bit view. An exception in the first write
        /// skips the second, and any failure is only logged.
        /// </summary>
        public void RegistryWrite_ShowEula(int value)
        {
            try
            {
                using (RegistryKey lmKey = RegistryEx.OpenBaseKey(RegistryHive.LocalMachine, RegistryEx.RegistryHiveType.X64))
                using (RegistryKey lmSubKey = lmKey.OpenSubKey(Registry_Product_Root, true))
                    lmSubKey.SetValue("ShowEULA", value, RegistryValueKind.DWord);

                using (RegistryKey lmKey = RegistryEx.OpenBaseKey(RegistryHive.LocalMachine, RegistryEx.RegistryHiveType.X86))
                using (RegistryKey lmSubKey = lmKey.OpenSubKey(Registry_Product_Root, true))
                    lmSubKey.SetValue("ShowEULA", value, RegistryValueKind.DWord);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as RegistryWrite_ShowEula, storing location as a string value
        /// named DownloadCache in both views.
        /// </summary>
        public void RegistryWrite_DownloadCacheLocation(string location)
        {
            try
            {
                using (RegistryKey lmKey = RegistryEx.OpenBaseKey(RegistryHive.LocalMachine, RegistryEx.RegistryHiveType.X64))
                using (RegistryKey lmSubKey = lmKey.OpenSubKey(Registry_Product_Root, true))
                    lmSubKey.SetValue("DownloadCache", location, RegistryValueKind.String);

                using (RegistryKey lmKey = RegistryEx.OpenBaseKey(RegistryHive.LocalMachine, RegistryEx.RegistryHiveType.X86))
                using (RegistryKey lmSubKey = lmKey.OpenSubKey(Registry_Product_Root, true))
                    lmSubKey.SetValue("DownloadCache", location, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
            }
        }
        #endregion

        public void Dispose()
        {
        }

        /// <summary>
        /// Copies the pack into LanguagePack under both System32 and System64 in the setup root,
        /// skipping a system folder that does not exist.
        /// </summary>
        public static void CopyLanguagePackToSetup(string srcLanguagePackFile, string setupRootFolder)
        {
            CopyLanguagePackToSetupEx(srcLanguagePackFile, Path.Combine(setupRootFolder, SetupFolder32));
            CopyLanguagePackToSetupEx(srcLanguagePackFile, Path.Combine(setupRootFolder, SetupFolder64));
        }

        /// <summary>
        /// The LanguagePack folder is created on demand. File.Copy is called without overwrite, so
        /// an existing copy throws, and nothing here catches it, so the exception reaches the
        /// caller.
        /// </summary>
        private static void CopyLanguagePackToSetupEx(string srcLanguagePackFile, string setupSysFolder)
        {
            if (Directory.Exists(setupSysFolder) == true)
            {
                string dstLanguagePackFileRelative = String.Format(@"{0}\{1}", LanguagePackFolder.Trim('\\'), Path.GetFileName(srcLanguagePackFile));
                string dstLanguagePackFolder = Path.Combine(setupSysFolder, LanguagePackFolder);
                if (Directory.Exists(dstLanguagePackFolder) == false)
                    Directory.CreateDirectory(dstLanguagePackFolder);

                File.Copy(srcLanguagePackFile, Path.Combine(setupSysFolder, dstLanguagePackFileRelative), false);
            }
        }

        /// <summary>
        /// Returns true if the file exists under either System32\LanguagePack or
        /// System64\LanguagePack; an exception in either check is swallowed and treated as not
        /// found.
        /// </summary>
        public static bool IsContainsTheLanguagePack(string languagePackFileName, string setupRootFolder)
        {
            try
            {
                if (File.Exists(Path.Combine(Path.Combine(Path.Combine(setupRootFolder, SetupFolder32), LanguagePackFolder), languagePackFileName)) == true)
                    return true;
            }
            catch
            {
            }

            try
            {
                if (File.Exists(Path.Combine(Path.Combine(Path.Combine(setupRootFolder, SetupFolder64), LanguagePackFolder), languagePackFileName)) == true)
                    return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
