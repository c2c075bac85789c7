/*
 * Keeps per-organization copies of rule-set data in memory: subscriber actions, alert categories,
 * parsed and raw network rules, process, file and general rules, rule configuration bytes, raw
 * local rules and decoders. Each kind has its own dictionary keyed by organization id and its own
 * lock object, so work on one kind never waits for another. Every getter stores a default entry on
 * first request, an empty list or null, and returns what is stored; setters add or replace the
 * entry. Lists and arrays are returned by reference, so callers share the cached instance.
 */
using System;
using System.Collections.Generic;
using VALVOLIX.Analyzer.Abstract.Cache;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Analyzer.Cache
{
    public sealed class ServerRuleSetItemsCache : IRuleSetItemsCache
    {
        #region Actions

        /// <summary>
        /// Action lists per organization; there is no setter, so callers add or remove subscribers
        /// on the returned list itself.
        /// </summary>
        private readonly Dictionary<Guid, List<Action>> subscribersMap = new Dictionary<Guid, List<Action>>();
        private readonly object subscribersLocker = new object();

        /// <summary>
        /// The first request for an organization creates and stores an empty list, so every later
        /// caller gets the same instance.
        /// </summary>
        public List<Action> GetSubscribers(Guid organizationId)
        {
            lock (subscribersLocker)
            {
                if (!subscribersMap.ContainsKey(organizationId))
                    subscribersMap.Add(organizationId, new List<Action>());
                return subscribersMap[organizationId];
            }
        }

        #endregion

        #region AlertCategory

        private readonly Dictionary<Guid, List<AlertCategory>> alertCategoriesMap = new Dictionary<Guid, List<AlertCategory>>();
        private readonly object alertCategoriesLocker = new object();

        /// <summary>
        /// Alert categories start as an empty list, which SetAlertCategories later replaces rather
        /// than fills.
        /// </summary>
        public List<AlertCategory> GetAlertCategories(Guid organizationId)
        {
            lock (alertCategoriesLocker)
            {
                if (!alertCategoriesMap.ContainsKey(organizationId))
                    alertCategoriesMap.Add(organizationId, new List<AlertCategory>());
                return alertCategoriesMap[organizationId];
            }
        }

        /// <summary>
        /// Replaces the whole list with the one passed in; null is stored as given, so a later get
        /// then returns null.
        /// </summary>
        public void SetAlertCategories(Guid organizationId, List<AlertCategory> value)
        {
            lock (alertCategoriesLocker)
            {
                if (!alertCategoriesMap.ContainsKey(organizationId))
                    alertCategoriesMap.Add(organizationId, value);
                else alertCategoriesMap[organizationId] = value;
            }
        }

        #endregion

        #region Rules

        /// <summary>
        /// Raw Windows network rule text per organization; unlike the list maps, its default entry
        /// is null.
        /// </summary>
        private readonly Dictionary<Guid, string> rawWindowsNetRulesMap = new Dictionary<Guid, string>();
        private readonly object rawWindowsNetRulesLocker = new object();

        /// <summary>
        /// A first request stores null for the organization, so the key exists afterwards and
        /// callers must handle a null result.
        /// </summary>
        public string GetRawWindowsNetRules(Guid organizationId)
        {
            lock (rawWindowsNetRulesLocker)
            {
                if (!rawWindowsNetRulesMap.ContainsKey(organizationId))
                    rawWindowsNetRulesMap.Add(organizationId, null);
                return rawWindowsNetRulesMap[organizationId];
            }
        }

        /// <summary>
        /// Both branches store value as given, null included, so a later get returns exactly what
        /// was set.
        /// </summary>
        public void SetRawWindowsNetRules(Guid organizationId, string value)
        {
            lock (rawWindowsNetRulesLocker)
            {
                if (!rawWindowsNetRulesMap.ContainsKey(organizationId))
                    rawWindowsNetRulesMap.Add(organizationId, value);
                else rawWindowsNetRulesMap[organizationId] = value;
            }
        }

        /// <summary>
        /// Raw Linux network rule text, kept apart from the Windows text with its own lock.
        /// </summary>
        private readonly Dictionary<Guid, string> rawLinuxNetRulesMap = new Dictionary<Guid, string>();
        private readonly object rawLinuxNetRulesLocker = new object();

        /// <summary>
        /// Same pattern as the Windows getter: null until SetRawLinuxNetRules stores a value.
        /// </summary>
        public string GetRawLinuxNetRules(Guid organizationId)
        {
            lock (rawLinuxNetRulesLocker)
            {
                if (!rawLinuxNetRulesMap.ContainsKey(organizationId))
                    rawLinuxNetRulesMap.Add(organizationId, null);
                return rawLinuxNetRulesMap[organizationId];
            }
        }

        public void SetRawLinuxNetRules(Guid organizationId, string value)
        {
            lock (rawLinuxNetRulesLocker)
            {
                if (!rawLinuxNetRulesMap.ContainsKey(organizationId))
                    rawLinuxNetRulesMap.Add(organizationId, value);
                else rawLinuxNetRulesMap[organizationId] = value;
            }
        }

        /// <summary>
        /// Parsed network rules; the getter exposes IEnumerable, but the stored object is the List
        /// passed to SetNetRules.
        /// </summary>
        private readonly Dictionary<Guid, List<NetRuleInfo>> netRulesMap = new Dictionary<Guid, List<NetRuleInfo>>();
        private readonly object netRulesLocker = new object();

        /// <summary>
        /// A caller holding the returned sequence keeps the old list after SetNetRules runs, since
        /// the map entry is replaced, not the list contents.
        /// </summary>
        public IEnumerable<NetRuleInfo> GetNetRules(Guid organizationId)
        {
            lock (netRulesLocker)
            {
                if (!netRulesMap.ContainsKey(organizationId))
                    netRulesMap.Add(organizationId, new List<NetRuleInfo>());
                return netRulesMap[organizationId];
            }
        }

        public void SetNetRules(Guid organizationId, List<NetRuleInfo> value)
        {
            lock (netRulesLocker)
            {
                if (!netRulesMap.ContainsKey(organizationId))
                    netRulesMap.Add(organizationId, value);
                else netRulesMap[organizationId] = value;
            }
        }

        /// <summary>
        /// Process, file and general rules use the same RuleInfo type but separate maps and locks.
        /// </summary>
        private readonly Dictionary<Guid, List<RuleInfo>> processRulesMap = new Dictionary<Guid, List<RuleInfo>>();
        private readonly object processRulesLocker = new object();

        /// <summary>
        /// Returns an empty list for an organization with no stored process rules, or null if
        /// SetProcessRules stored null.
        /// </summary>
        public IEnumerable<RuleInfo> GetProcessRules(Guid organizationId)
        {
            lock (processRulesLocker)
            {
                if (!processRulesMap.ContainsKey(organizationId))
                    processRulesMap.Add(organizationId, new List<RuleInfo>());
                return processRulesMap[organizationId];
            }
        }

        /// <summary>
        /// Setting null for an organization makes later GetProcessRules calls return null.
        /// </summary>
        public void SetProcessRules(Guid organizationId, List<RuleInfo> value)
        {
            lock (processRulesLocker)
            {
                if (!processRulesMap.ContainsKey(organizationId))
                    processRulesMap.Add(organizationId, value);
                else processRulesMap[organizationId] = value;
            }
        }

        /// <summary>
        /// File rules per organization, defaulting to an empty list.
        /// </summary>
        private readonly Dictionary<Guid, List<RuleInfo>> fileRulesMap = new Dictionary<Guid, List<RuleInfo>>();
        private readonly object fileRulesLocker = new object();

        public IEnumerable<RuleInfo> GetFileRules(Guid organizationId)
        {
            lock (fileRulesLocker)
            {
                if (!fileRulesMap.ContainsKey(organizationId))
                    fileRulesMap.Add(organizationId, new List<RuleInfo>());
                return fileRulesMap[organizationId];
            }
        }

        /// <summary>
        /// Replaces the whole file-rule list for the organization; earlier rules are not merged.
        /// </summary>
        public void SetFileRules(Guid organizationId, List<RuleInfo> value)
        {
            lock (fileRulesLocker)
            {
                if (!fileRulesMap.ContainsKey(organizationId))
                    fileRulesMap.Add(organizationId, value);
                else fileRulesMap[organizationId] = value;
            }
        }

        /// <summary>
        /// Rule configuration as raw bytes per organization; the default entry is null, not an
        /// empty array.
        /// </summary>
        private readonly Dictionary<Guid, byte[]> rulesConfMap = new Dictionary<Guid, byte[]>();
        private readonly object rulesConfLocker = new object();

        /// <summary>
        /// The returned array is the stored one, so changing its bytes changes the cached
        /// configuration.
        /// </summary>
        public byte[] GetRulesConf(Guid organizationId)
        {
            lock (rulesConfLocker)
            {
                if (!rulesConfMap.ContainsKey(organizationId))
                    rulesConfMap.Add(organizationId, null);
                return rulesConfMap[organizationId];
            }
        }

        public void SetRulesConf(Guid organizationId, byte[] value)
        {
            lock (rulesConfLocker)
            {
                if (!rulesConfMap.ContainsKey(organizationId))
                    rulesConfMap.Add(organizationId, value);
                else rulesConfMap[organizationId] = value;
            }
        }

        /// <summary>
        /// General rules per organization, separate from the process and file rule maps.
        /// </summary>
        private readonly Dictionary<Guid, List<RuleInfo>> rulesMap = new Dictionary<Guid, List<RuleInfo>>();
        private readonly object rulesLocker = new object();

        /// <summary>
        /// Default is an empty list, kept in the map after the first call.
        /// </summary>
        public IEnumerable<RuleInfo> GetRules(Guid organizationId)
        {
            lock (rulesLocker)
            {
                if (!rulesMap.ContainsKey(organizationId))
                    rulesMap.Add(organizationId, new List<RuleInfo>());
                return rulesMap[organizationId];
            }
        }

        public void SetRules(Guid organizationId, List<RuleInfo> value)
        {
            lock (rulesLocker)
            {
                if (!rulesMap.ContainsKey(organizationId))
                    rulesMap.Add(organizationId, value);
                else rulesMap[organizationId] = value;
            }
        }

        /// <summary>
        /// Raw local rules as name and value pairs; with no setter, the list created on first
        /// request is filled by callers through the getter's result.
        /// </summary>
        private readonly Dictionary<Guid, List<KeyValuePair<string, string>>> rawWindowsLocalRulesMap = new Dictionary<Guid, List<KeyValuePair<string, string>>>();
        private readonly object rawWindowsLocalRulesLocker = new object();

        public List<KeyValuePair<string, string>> GetRawWindowsLocalRules(Guid organizationId)
        {
            lock (rawWindowsLocalRulesLocker)
            {
                if (!rawWindowsLocalRulesMap.ContainsKey(organizationId))
                    rawWindowsLocalRulesMap.Add(organizationId, new List<KeyValuePair<string,string>>());
                return rawWindowsLocalRulesMap[organizationId];
            }
        }

        private readonly Dictionary<Guid, List<KeyValuePair<string, string>>> rawLinuxLocalRulesMap = new Dictionary<Guid, List<KeyValuePair<string, string>>>();
        private readonly object rawLinuxLocalRulesLocker = new object();

        /// <summary>
        /// Linux counterpart of GetRawWindowsLocalRules, with its own map and lock.
        /// </summary>
        public List<KeyValuePair<string, string>> GetRawLinuxLocalRules(Guid organizationId)
        {
            lock (rawLinuxLocalRulesLocker)
            {
                if (!rawLinuxLocalRulesMap.ContainsKey(organizationId))
                    rawLinuxLocalRulesMap.Add(organizationId, new List<KeyValuePair<string, string>>());
                return rawLinuxLocalRulesMap[organizationId];
            }
        }

        #endregion

        #region Decoders

        /// <summary>
        /// Parsed decoders per organization, defaulting to an empty list.
        /// </summary>
        private readonly Dictionary<Guid, List<DecoderInfo>> decodersMap = new Dictionary<Guid, List<DecoderInfo>>();
        private readonly object decodersLocker = new object();

        /// <summary>
        /// Returns the List type, not IEnumerable, so callers can add to the cached decoders
        /// directly.
        /// </summary>
        public List<DecoderInfo> GetDecoders(Guid organizationId)
        {
            lock (decodersLocker)
            {
                if (!decodersMap.ContainsKey(organizationId))
                    decodersMap.Add(organizationId, new List<DecoderInfo>());
                return decodersMap[organizationId];
            }
        }

        /// <summary>
        /// A new decoder list replaces the old one entirely; readers keep whichever list they
        /// already hold.
        /// </summary>
        public void SetDecoders(Guid organizationId, List<DecoderInfo> value)
        {
            lock (decodersLocker)
            {
                if (!decodersMap.ContainsKey(organizationId))
                    decodersMap.Add(organizationId, value);
                else decodersMap[organizationId] = value;
            }
        }

        /// <summary>
        /// Raw Windows decoder text; null until SetRawWindowsDecoders runs for the organization.
        /// </summary>
        private readonly Dictionary<Guid, string> rawWindowsDecodersMap = new Dictionary<Guid, string>();
        private readonly object rawWindowsDecodersLocker = new object();

        public string GetRawWindowsDecoders(Guid organizationId)
        {
            lock (rawWindowsDecodersLocker)
            {
                if (!rawWindowsDecodersMap.ContainsKey(organizationId))
                    rawWindowsDecodersMap.Add(organizationId, null);
                return rawWindowsDecodersMap[organizationId];
            }
        }

        /// <summary>
        /// text is stored as given, so null or empty text replaces any earlier value.
        /// </summary>
        public void SetRawWindowsDecoders(Guid organizationId, string text)
        {
            lock (rawWindowsDecodersLocker)
            {
                if (!rawWindowsDecodersMap.ContainsKey(organizationId))
                    rawWindowsDecodersMap.Add(organizationId, text);
                else rawWindowsDecodersMap[organizationId] = text;
            }
        }

        /// <summary>
        /// Raw Linux decoder text, with the same null default as the Windows map.
        /// </summary>
        private readonly Dictionary<Guid, string> rawLinuxDecodersMap = new Dictionary<Guid, string>();
        private readonly object rawLinuxDecodersLocker = new object();

        public string GetRawLinuxDecoders(Guid organizationId)
        {
            lock (rawLinuxDecodersLocker)
            {
                if (!rawLinuxDecodersMap.ContainsKey(organizationId))
                    rawLinuxDecodersMap.Add(organizationId, null);
                return rawLinuxDecodersMap[organizationId];
            }
        }

        /// <summary>
        /// Stores or replaces the Linux decoder text under its own lock, independent of the Windows
        /// decoders.
        /// </summary>
        public void SetRawLinuxDecoders(Guid organizationId, string text)
        {
            lock (rawLinuxDecodersLocker)
            {
                if (!rawLinuxDecodersMap.ContainsKey(organizationId))
                    rawLinuxDecodersMap.Add(organizationId, text);
                else rawLinuxDecodersMap[organizationId] = text;
            }
        }
        #endregion
    }
}
