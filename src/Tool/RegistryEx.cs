/*
 * Opens a registry hive in an explicit view: X64 maps to Registry64 and every other value to
 * Registry32.
 */
using Microsoft.Win32;

namespace InstallationAssistant.Tool
{
    public static class RegistryEx
    {
        public enum RegistryHiveType
        {
            X64,
            X86
        }

        public static RegistryKey OpenBaseKey(RegistryHive hive, RegistryHiveType type)
        {
            return RegistryKey.OpenBaseKey(hive, type == RegistryHiveType.X64 ? RegistryView.Registry64 : RegistryView.Registry32);
        }
    }
}
