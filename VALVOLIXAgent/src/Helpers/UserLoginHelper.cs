/*
 * Reads the last logged-on user name from the LogonUI registry key in the local machine hive,
 * returning the name with a null login time.
 */
namespace VALVOLIX.Agent.Helpers
{
    using System;

    using Microsoft.Win32;

    using NLog;

    /// <summary>
    /// Помощник для работы авторизацией пользователей.
    /// </summary>
    public class UserLoginHelper
    {
        #region Constants

        /// <summary>Регистр пути к ключу LogonUI.</summary>
        private const string LogonUiPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Authentication\LogonUI";

        /// <summary>Имя ключа в реестре.</summary>
        private const string LastLoggedOnUserKeyName = @"LastLoggedOnUser";

        private static readonly Logger log = LogManager.GetLogger(typeof(UserLoginHelper).ToString());
        #endregion

        /// <summary>
        /// Последний зашедший пользователь.
        /// </summary>
        /// <returns>Последний зашедший пользователь или null.</returns>
        public static Tuple<string, DateTime?> GetLastLogin()
        {
            try
            {
                // The 64-bit view on a 64-bit OS makes a 32-bit process read the real key, not the
                // WOW6432Node copy.
                var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

                using (var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (var authKey = localMachineKey.OpenSubKey(LogonUiPath))
                    {
                        // If the key is missing, OpenSubKey returns null and this call throws,
                        // which ends in the catch below.
                        var value = authKey.GetValue(LastLoggedOnUserKeyName);
                        // Leading dots, then leading backslashes, are trimmed: ".\name" becomes
                        // "name". A missing value gives a null name.
                        return value == null
                                   ? new Tuple<string, DateTime?>(null, null)
                                   : new Tuple<string, DateTime?>(
                                         value.ToString().TrimStart('.').TrimStart('\\'), null);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Errors give an empty name rather than null, unlike a missing registry value.
                return new Tuple<string, DateTime?>(string.Empty, null);
            }
        }
    }
}
