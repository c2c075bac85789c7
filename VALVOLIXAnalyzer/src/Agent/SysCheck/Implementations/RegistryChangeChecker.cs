/*
 * Watches one registry subtree for value changes by keeping a flat map from full value path to
 * value text. The constructor opens the key named by registryPath and reads the baseline; each
 * CheckChangeList call reads the tree again, reports changed, deleted and added values, and makes
 * the new map the baseline. Read walks subkeys depth first and stops past 100 entries, so only
 * part of a large subtree is compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using NLog;
using VALVOLIX.L10n.Properties;
using Helpers.Utils.Registry;

namespace VALVOLIX.Analyzer.Agent.SysCheck.Implementations
{
    public class RegistryChangeChecker : IRegistryChangeChecker
    {
        private readonly NLog.Logger log = LogManager.GetLogger(typeof (RegistryChangeChecker).ToString());
        private readonly RegistryKey root;
        /// <summary>
        /// Baseline map from key name plus backslash plus value name to value text.
        /// </summary>
        private Dictionary<string, string> basekeys = new Dictionary<string, string>();

        public RegistryChangeChecker(string registryPath, int id)
        {
            ID = id;
            RegistryPath = registryPath;
            // If this key is null, Read treats it as an empty tree and every check returns no
            // changes.
            root = RegistryHelper.GetKey(registryPath);

            try
            {
                Read(root, ref basekeys);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        #region IRegistryChangeChecker Members

        public int ID { get; private set; }

        public string RegistryPath { get; private set; }

        public List<string> CheckChangeList()
        {
            try
            {
                
                var result = new List<string>();
                var dict = new Dictionary<string, string>();
                Read(root, ref dict);
                
                // Example: baseline {A=1, B=2} and current {A=3, C=4} give a new value for A, a
                // deletion of B, then an addition of C.
                foreach (var item in basekeys)
                {
                    if (dict.ContainsKey(item.Key))
                    {
                        if (dict[item.Key] != item.Value)
                        {
                            result.Add(string.Format(Resources.RegistryKeyNewValue, item.Key, dict[item.Key]));
                        }
                    }
                    else
                    {
                        result.Add(string.Format(Resources.RegistryKeyDeleted, item.Key));
                    }
                }
                result.AddRange(
                    dict.Where(item => !basekeys.ContainsKey(item.Key)).Select(item => string.Format(Resources.RegistryKeyAdded, item.Key, item.Value)));
                // On an exception the baseline is kept and an empty list returned, so the next
                // call compares against the older map.
                basekeys = dict;
                return result;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return new List<string>();
        }



        #endregion

        private string GetValue(RegistryKey key, string value)
        {
            try
            {
                RegistryValueKind type = key.GetValueKind(value);
                // for some reason GetValue returns 'null' for registry keys with type array 
                // need to specify type explicitly
                if (type == RegistryValueKind.MultiString)
                {
                    // Example: a multi-string value {"a", "b"} is stored as "a|b".
                    return string.Join("|", (string[]) key.GetValue(value));
                }
                return key.GetValue(value)?.ToString();
            }
            catch (Exception)
            {
                // A value that cannot be read, including one removed between listing and reading,
                // is recorded as an empty string.
                return string.Empty;
            }
        }

        private bool Read(RegistryKey key, ref Dictionary<string, string> dict)
        {
            if (key == null)
            {
                return true;
            }
            // The limit is checked before each subtree and each value, so the map can reach 101
            // entries before reading stops.
            if (dict.Count > 100)
                
                return false;
            var subKeyNames = key.GetSubKeyNames();
            foreach (string item in subKeyNames)
            {
                using (RegistryKey subkey = key.OpenSubKey(item))
                {
                    if (subkey == null)
                    {
                        continue;
                    }
                    // A false result from any subtree ends the whole walk; subkeys are read before
                    // the key's own values.
                    if (!Read(subkey, ref dict))
                        return false;
                }
            }

            string[] values = key.GetValueNames();
            foreach (string value in values)
            
            {
                try
                {
                    if (dict.Count > 100)
                    {
                        log.Debug("The number of elements in the reference control register exceeded limit.");

                        return false;
                    }
                    // Dictionary.Add throws on a duplicate path; the catch logs it and moves on to
                    // the next value.
                    dict.Add(key.Name + @"\" + value, GetValue(key, value));
                    
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
            return true;
        }
        
    }
}
