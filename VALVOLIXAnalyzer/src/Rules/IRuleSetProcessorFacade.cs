/*
 * Declares rule checks like IRuleProcessor's and rule-set calls like IRuleSetProcessor's, all
 * without an organization Guid. These cover settings getters, net rules, Windows decoders, loading
 * a rule pack and subscribing for changes.
 */
using System;
using System.Collections.Generic;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Analyzer.Rules
{
    public interface IRuleSetProcessorFacade
    {
        void CheckFileRules(EventInfo lf);

        void CheckProcessRules(EventInfo lf);

        void CheckRules(EventInfo lf);

        CommandSettingsInfo GetCommandSettings();

        CustomLogSettingsInfo GetCustomLogSettings();

        EventLogSettingsInfo GetEventLogSettings();

        FileCheckerSettingsInfo GetFileCheckerSettings();
        FileCheckerSettingsInfo GetFileHashCheckerSettings();

        BaseSettingsInfo GetInstallAppChangerSettings();

        NetAgentSettingsInfo GetNetAgentSettings();

        /// <summary>
        /// Returns a List, where IRuleSetProcessor.GetNetRules returns an IEnumerable.
        /// </summary>
        List<NetRuleInfo> GetNetRules();

        ProcessesChangerSettingsInfo GetProcessesChangerSettings();

        IEnumerable<DecoderInfo> GetWindowsDecoders();

        string GetWindowsNetRulePath(string rulePackPath);

        /// <summary>
        /// Returns nothing, whereas IRuleSetProcessor.LoadRuleSet returns a bool.
        /// </summary>
        void LoadRuleSet(string rulePackPath);

        void SubscribeForChanges(Action ruleSetChangedCallback);
    }
}
