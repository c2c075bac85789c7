/*
 * Forwards rule checks and settings queries to two injected processors and binds the
 * organization-scoped calls to one fixed organization id. Event checks go to the rule processor.
 * Rule-set loading, settings, decoders, net rules and change subscription go to the rule-set
 * processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALVOLIX.Analyzer.Constants;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Processors;
using VALVOLIX.Common.Extensions;
using VALVOLIX.Contracts.DataContracts;


namespace VALVOLIX.Analyzer.Rules.Implementations
{
    public class RuleSetProcessorFacade : IRuleSetProcessorFacade
    {
        private readonly IRuleProcessor ruleProcessor;
        private readonly IRuleSetProcessor ruleSetProcessor;
        /// <summary>
        /// Read from AgentConstants when the instance is created. Every call that takes an
        /// organization passes this value, so callers cannot choose another.
        /// </summary>
        private readonly Guid organizationId = AgentConstants.OrganizationId;


        public RuleSetProcessorFacade(IRuleSetProcessor ruleSetProcessor, IRuleProcessor ruleProcessor)
        {
            this.ruleSetProcessor = ruleSetProcessor;
            this.ruleProcessor = ruleProcessor;
        }


        /// <summary>
        /// The three checks differ only in which rule-processor method receives the event; the
        /// facade adds the organization id and nothing else.
        /// </summary>
        public void CheckFileRules(EventInfo lf)
        {
            this.ruleProcessor.CheckFileRules(this.organizationId, lf);
        }

        public void CheckProcessRules(EventInfo lf)
        {
            this.ruleProcessor.CheckProcessRules(this.organizationId, lf);
        }

        public void CheckRules(EventInfo lf)
        {
            this.ruleProcessor.CheckRules(this.organizationId, lf);
        }

        public CommandSettingsInfo GetCommandSettings()
        {
            return this.ruleSetProcessor.GetCommandSettings();
        }

        public CustomLogSettingsInfo GetCustomLogSettings()
        {
            return this.ruleSetProcessor.GetCustomLogSettings();
        }

        public EventLogSettingsInfo GetEventLogSettings()
        {
            return this.ruleSetProcessor.GetEventLogSettings();
        }

        public FileCheckerSettingsInfo GetFileCheckerSettings()
        {
            return this.ruleSetProcessor.GetFileCheckerSettings();
        }

        /// <summary>
        /// Maps to the rule-set processor's Windows file-hash control settings rather than
        /// GetFileCheckerSettings, although both return FileCheckerSettingsInfo.
        /// </summary>
        public FileCheckerSettingsInfo GetFileHashCheckerSettings()
        {
            return this.ruleSetProcessor.GetWindowsFileHashControlSettings();
        }

        public BaseSettingsInfo GetInstallAppChangerSettings()
        {
            return this.ruleSetProcessor.GetInstallAppChangerSettings();
        }

        public NetAgentSettingsInfo GetNetAgentSettings()
        {
            return this.ruleSetProcessor.GetNetAgentSettings();
        }

        /// <summary>
        /// ToList materializes the net rules into a new list on each call, whereas
        /// GetWindowsDecoders returns the sequence as received.
        /// </summary>
        public List<NetRuleInfo> GetNetRules()
        {
            return this.ruleSetProcessor.GetNetRules(this.organizationId).ToList();
        }

        public ProcessesChangerSettingsInfo GetProcessesChangerSettings()
        {
            return this.ruleSetProcessor.GetProcessesChangerSettings();
        }

        public IEnumerable<DecoderInfo> GetWindowsDecoders()
        {
            return this.ruleSetProcessor.GetWindowsDecoders(this.organizationId);
        }

        public string GetWindowsNetRulePath(string rulePackPath)
        {
            return this.ruleSetProcessor.GetWindowsNetRulePath(rulePackPath);
        }

        /// <summary>
        /// Always loads for the fixed organization, with the two boolean arguments fixed at false
        /// and true.
        /// </summary>
        public void LoadRuleSet(string rulePackPath)
        {
            this.ruleSetProcessor.LoadRuleSet(this.organizationId, rulePackPath, false, true);
        }

        /// <summary>
        /// The callback is registered for the fixed organization only.
        /// </summary>
        public void SubscribeForChanges(Action ruleSetChangedCallback)
        {
            this.ruleSetProcessor.SubscribeForChanges(this.organizationId, ruleSetChangedCallback);
        }
    }
}
