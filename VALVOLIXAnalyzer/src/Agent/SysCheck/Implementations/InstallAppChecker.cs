/*
 * Tracks the installed applications listed under the machine-wide Uninstall registry keys and
 * reports which entries appeared or disappeared since the last check. The constructor takes the
 * first snapshot; each GetDifference call reads a fresh snapshot, compares it with the stored one
 * and then replaces it, so each change is reported once. Entries are text lines built from each
 * uninstall subkey's display name, publisher and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using NLog;
using VALVOLIX.L10n.Properties;


namespace VALVOLIX.Analyzer.Agent.SysCheck.Implementations
{
    public class InstallAppChecker
    {
        /// <summary>
        /// Snapshot from the constructor or the last GetDifference call; it is the baseline for the
        /// next comparison.
        /// </summary>
        private List<string> installedApplications;

        private readonly NLog.Logger log = LogManager.GetLogger(typeof (InstallAppChecker).ToString());

        public InstallAppChecker()
        {
            installedApplications = GetInstallApplications();
        }

       
        public List<string> GetDifference()
        {
            List<string> newAppList = GetInstallApplications();
            // Example: old [A, B] and new [B, C] give ["install C", "uninstall A"]; installs are
            // listed before uninstalls.
            List<string> res = Compare(newAppList,  installedApplications);
            installedApplications = newAppList;
            return res;
        }

        public List<string> GetInstallApplications()
        {
            var results = new List<string>();
            
            // Any exception is logged and whatever was collected before it is returned, so a
            // partial list is compared as if it were complete.
            try
            {
                // 32-bit versions are either Win32, AnyCPU, or x86 builds 
                var resultOs = GetInstalledAppsInfo(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
                results.AddRange(resultOs);
                // In 64-bit operating systems, 32-bit apps have been added to a WOW6432Node registry node, so the scan above won't show them.
                // so we need to scan the node again to get a complete set of 32-bit apps.
                if (
                    Environment.Is64BitOperatingSystem)
                {
                    // On 64-bit systems the result holds the native entries first, then the
                    // WOW6432Node entries.
                    var resultX64 = GetInstalledAppsInfo(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall");
                    results.AddRange(resultX64);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return results;
        }


        private List<string> Compare(List<string> newAppList, List<string> oldAppList)
        {
            var diff = new List<string>();
            // Entries are compared by exact text, so a changed version or publisher shows as one
            // uninstall of the old line plus one install of the new line.
            newAppList.Where(item => !oldAppList.Contains(item)).ToList().ForEach(x=> diff.Add(string.Format("install {0}",x )));
            oldAppList.Where(item => !newAppList.Contains(item)).ToList().ForEach(x => diff.Add(string.Format("uninstall {0}", x)));
            return diff;
        }

        private string GetAppInfo(RegistryKey subkey, string subkeyName)
        {
            var displayName = subkey.GetValue("DisplayName") as string;
            var publisher = Convert.ToString(subkey.GetValue("Publisher"));
            var displayVersion = Convert.ToString(subkey.GetValue("DisplayVersion"));
            // Subkeys without a DisplayName fall back to the subkey name and omit empty vendor or
            // version parts, e.g. app:'X' ver:1.0; named entries always print all three fields,
            // even when empty.
            if (string.IsNullOrEmpty(displayName))
            {
                string res = string.Format("app:'{0}'", subkeyName);
                if (!string.IsNullOrEmpty(publisher))
                {
                    res +=string.Format(" vendor:'{0}'", publisher);
                }
                if (!string.IsNullOrEmpty(displayVersion))
                {
                    res += string.Format(" ver:{0}", displayVersion);
                }
                return res;
            }
            
            return string.Format("app:'{0}' vendor:'{1}' ver:{2}", displayName, publisher, displayVersion);
        }

        private List<string> GetInstalledAppsInfo(string registryKey)
        {
            var results = new List<string>();
            using (var key = Registry.LocalMachine.OpenSubKey(registryKey))
            {
                // search in: CurrentVersionuninstall
                foreach (var subkeyName in key.GetSubKeyNames())
                {
                    using (var subkey = key.OpenSubKey(subkeyName))
                    {
                        // OpenSubKey returns null when the subkey cannot be opened, such as one
                        // removed after GetSubKeyNames; such entries are skipped.
                        if (subkey == null) continue;
                        var appInfo = GetAppInfo(subkey, subkeyName);
                        results.Add(appInfo);
                    }
                }
            }

            return results;
        }

    }
}
