/*
 * Keeps one in-memory copy of rule-set data: parsed alert categories, decoders, rules, file,
 * process and network rules, their raw text forms, a rules configuration byte array and a list of
 * subscriber callbacks. Every getter and setter takes an organization id but ignores it, so all
 * organizations share the same single set of values. Setters replace the stored reference, and
 * getters hand back that same reference, so a caller that mutates a returned list changes what
 * later callers see. No method here invokes the subscribers or links one setter to another.
 */
using System;
using System.Collections.Generic;
using VALVOLIX.Analyzer.Abstract.Cache;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Analyzer.Cache
{
    public sealed class AgentRuleSetItemsCache : IRuleSetItemsCache
    {
        /// <summary>
        /// The two raw local rule lists are readonly and have no setter, so they can only be filled
        /// or cleared through the list returned by the matching getter.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> rawLinuxLocalRules = new List<KeyValuePair<string, string>>();

        private readonly List<KeyValuePair<string, string>> rawWindowsLocalRules = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// This class stores the callbacks but never invokes them; GetSubscribers returns this live
        /// list, so registering and calling the callbacks is left to the code that holds it.
        /// </summary>
        private readonly List<Action> subscribers = new List<Action>();

        /// <summary>
        /// Collection fields start as empty lists, so getters return an empty collection rather
        /// than null until a setter runs; a setter given null makes the matching getter return
        /// null.
        /// </summary>
        private List<AlertCategory> alertCategories = new List<AlertCategory>();

        private List<DecoderInfo> decoders = new List<DecoderInfo>();

        private List<RuleInfo> fileRules = new List<RuleInfo>();

        private List<NetRuleInfo> netRules = new List<NetRuleInfo>();

        private List<RuleInfo> processRules = new List<RuleInfo>();

        private List<RuleInfo> rules = new List<RuleInfo>();

        /// <summary>
        /// The raw strings and rulesConf start as null and stay null until their setter runs.
        /// </summary>
        private string rawLinuxDecoders;

        private string rawLinuxNetRules;

        private string rawWindowsDecoders;

        private string rawWindowsNetRules;

        private byte[] rulesConf;

        public List<AlertCategory> GetAlertCategories(Guid organizationId)
        {
            return this.alertCategories;
        }

        public List<DecoderInfo> GetDecoders(Guid organizationId)
        {
            return decoders;
        }

        public IEnumerable<RuleInfo> GetFileRules(Guid organizationId)
        {
            return fileRules;
        }

        public IEnumerable<NetRuleInfo> GetNetRules(Guid organizationId)
        {
            return this.netRules;
        }

        public IEnumerable<RuleInfo> GetProcessRules(Guid organizationId)
        {
            return processRules;
        }

        public string GetRawLinuxDecoders(Guid organizationId)
        {
            return rawLinuxDecoders;
        }

        public List<KeyValuePair<string, string>> GetRawLinuxLocalRules(Guid organizationId)
        {
            return this.rawLinuxLocalRules;
        }

        public string GetRawLinuxNetRules(Guid organizationId)
        {
            return rawLinuxNetRules;
        }

        public string GetRawWindowsDecoders(Guid organizationId)
        {
            return rawWindowsDecoders;
        }

        public List<KeyValuePair<string, string>> GetRawWindowsLocalRules(Guid organizationId)
        {
            return this.rawWindowsLocalRules;
        }

        public string GetRawWindowsNetRules(Guid organizationId)
        {
            return rawWindowsNetRules;
        }

        public IEnumerable<RuleInfo> GetRules(Guid organizationId)
        {
            return rules;
        }

        public byte[] GetRulesConf(Guid organizationId)
        {
            return rulesConf;
        }

        public List<Action> GetSubscribers(Guid organizationId)
        {
            return this.subscribers;
        }

        public void SetAlertCategories(Guid organizationId, List<AlertCategory> value)
        {
            alertCategories = value;
        }

        public void SetDecoders(Guid organizationId, List<DecoderInfo> value)
        {
            decoders = value;
        }

        public void SetFileRules(Guid organizationId, List<RuleInfo> value)
        {
            fileRules = value;
        }

        public void SetNetRules(Guid organizationId, List<NetRuleInfo> value)
        {
            netRules = value;
        }

        public void SetProcessRules(Guid organizationId, List<RuleInfo> value)
        {
            processRules = value;
        }

        public void SetRawLinuxDecoders(Guid organizationId, string text)
        {
            rawLinuxDecoders = text;
        }

        public void SetRawLinuxNetRules(Guid organizationId, string value)
        {
            rawLinuxNetRules = value;
        }

        public void SetRawWindowsDecoders(Guid organizationId, string text)
        {
            rawWindowsDecoders = text;
        }

        public void SetRawWindowsNetRules(Guid organizationId, string value)
        {
            rawWindowsNetRules = value;
        }

        public void SetRules(Guid organizationId, List<RuleInfo> value)
        {
            rules = value;
        }

        public void SetRulesConf(Guid organizationId, byte[] value)
        {
            rulesConf = value;
        }
    }
}
