/*
 * Declares a store of rule-set items kept per organization, each one keyed by an organization
 * Guid. It holds parsed decoders, rules, file, process and net rules, alert categories, raw Linux
 * and Windows decoder and net-rule text, raw local rules and a rules configuration as bytes. Most
 * getters have a matching setter that takes the same Guid.
 */
using System;
using System.Collections.Generic;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Analyzer.Abstract.Cache
{
    public interface IRuleSetItemsCache
    {
        List<DecoderInfo> GetDecoders(Guid organizationId);

        IEnumerable<RuleInfo> GetFileRules(Guid organizationId);

        IEnumerable<NetRuleInfo> GetNetRules(Guid organizationId);

        /// <summary>
        /// Returns a list of callbacks for the organization; unlike most items here, it has no
        /// setter.
        /// </summary>
        List<Action> GetSubscribers(Guid organizationId);

        IEnumerable<RuleInfo> GetProcessRules(Guid organizationId);

        string GetRawLinuxDecoders(Guid organizationId);

        string GetRawLinuxNetRules(Guid organizationId);

        string GetRawWindowsDecoders(Guid organizationId);

        /// <summary>
        /// Raw local rules come back as a list of string pairs. Like the Windows variant below,
        /// they have no setter in this interface.
        /// </summary>
        List<KeyValuePair<string, string>> GetRawLinuxLocalRules(Guid organizationId);

        List<KeyValuePair<string, string>> GetRawWindowsLocalRules(Guid organizationId);

        string GetRawWindowsNetRules(Guid organizationId);

        IEnumerable<RuleInfo> GetRules(Guid organizationId);

        List<AlertCategory> GetAlertCategories(Guid organizationId);

        byte[] GetRulesConf(Guid organizationId);

        void SetAlertCategories(Guid organizationId, List<AlertCategory> value);

        void SetDecoders(Guid organizationId, List<DecoderInfo> value);

        void SetFileRules(Guid organizationId, List<RuleInfo> value);

        void SetNetRules(Guid organizationId, List<NetRuleInfo> value);

        void SetProcessRules(Guid organizationId, List<RuleInfo> value);

        void SetRawLinuxDecoders(Guid organizationId, string text);

        void SetRawWindowsDecoders(Guid organizationId, string text);

        void SetRawLinuxNetRules(Guid organizationId, string value);

        void SetRawWindowsNetRules(Guid organizationId, string value);

        void SetRules(Guid organizationId, List<RuleInfo> value);

        void SetRulesConf(Guid organizationId, byte[] value);
    }
}
