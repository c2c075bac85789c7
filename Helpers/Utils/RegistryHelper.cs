using Microsoft.Win32;

namespace Helpers.Utils.Registry
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Opens a key given with its hive's full or short name (HKEY_LOCAL_MACHINE\... or HKLM\...),
        /// writable; null when the hive is unknown or the key is absent.
        /// </summary>
        public static RegistryKey GetKey(string path)
        {
            var parts = path.Split(new[] { '\\' }, 2);
            var hive = GetHive(parts[0]);
            if (hive == null) return null;
            var subKey = parts.Length > 1 ? parts[1].TrimEnd('\\') : string.Empty;
            return subKey.Length == 0 ? hive : hive.OpenSubKey(subKey, true);
        }

        private static RegistryKey GetHive(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    return Microsoft.Win32.Registry.LocalMachine;
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    return Microsoft.Win32.Registry.CurrentUser;
                case "HKEY_CLASSES_ROOT":
                case "HKCR":
                    return Microsoft.Win32.Registry.ClassesRoot;
                case "HKEY_USERS":
                case "HKU":
                    return Microsoft.Win32.Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                case "HKCC":
                    return Microsoft.Win32.Registry.CurrentConfig;
                default:
                    return null;
            }
        }
    }
}
