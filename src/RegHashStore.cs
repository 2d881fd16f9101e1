/*
 * Stores the part of the running executable's file name after its last dash as a string value
 * under the current user's registry hive, and skips the write when there is no such part.
 */
using Microsoft.Win32;
using System.IO;
using System.Reflection;

namespace WebInstaller
{
    public class RegHashStore
    {
        private static string regPath = @"Software\ZenmeLio Inc\ClearVPN";
        public static void Store()
        {
            CreateRegValue("marketingHash", GetInstallerHash());
        }
        private static void CreateRegValue(string keyName, string value)
        {
            // An empty hash leaves the registry untouched, so no key is created.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath);
            key?.SetValue(keyName, value, RegistryValueKind.String);
        }

        private static string GetInstallerHash()
        {
            // For example, setup-abc123.exe gives setup-abc123 here and abc123 below; a name with
            // no dash yields empty.
            string? filename = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()?.Location);
            if (filename != null)
            {
                int index = filename.LastIndexOf('-');
                if (index != -1)
                {
                    return filename.Substring(index + 1);
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }
    }
}
