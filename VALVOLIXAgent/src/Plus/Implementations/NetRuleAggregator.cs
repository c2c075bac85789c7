namespace VALVOLIX.Agent.Plus.Implementations
{
    using System.Collections.Generic;
    using System.IO;

    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Agent.Watcher;
    using VALVOLIX.Analyzer.Parsers;
    using VALVOLIX.Analyzer.Rules;

    using VALVOLIX.Common.UnityUtils;

    using Unity;

    using NLog;

    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Common.Helpers;
    using VALVOLIX.Contracts.Agent.Watcher;
    using VALVOLIX.Contracts.DataContracts;

    /// <summary>
    /// The net rule aggregator.
    /// </summary>
    public class NetRuleAggregator : INetRuleAggregator
    {
        private readonly Logger log = LogManager.GetLogger(typeof(NetRuleAggregator).ToString());

        [Dependency]
        public IClientRuleSetProcessor ClientRuleSetProcessor { get; set; } 

        [Dependency]
        public INetRulesParser NetRulesParser { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        /// <summary>
        /// Перезаписывает локальный набор правил
        /// </summary>
        public void WriteNewRules()
        {
            // When IsClientPlus is false, the server pack is copied as is and client rules are not
            // merged.
            if (!SettingsProvider.IsClientPlus)
            {
                this.CopyServerRules();
                return;
            }

            try
            {
                List<NetRuleInfo> rules = RuleSetProcessorFacade.GetNetRules();
                
                var clientRules = this.ClientRuleSetProcessor.GetClientRules();

                // Client rules are placed after the server rules in the saved file.
                rules.AddRange(clientRules);

                // The service rule file is rewritten on every call, and any error is only logged.
                NetRulesParser.Save(SettingsProvider.NetRuleServiceFilePath, rules);
            }
            catch (System.Exception exc)
            {
                log.Error(exc);
            }
        }

        private void CopyServerRules()
        {
            // Computed outside the try, so a failure here propagates to the caller of
            // WriteNewRules.
            var path = this.RuleSetProcessorFacade.GetWindowsNetRulePath(this.SettingsProvider.CurrentRulePackPath);

            try
            {
                log.Debug("Copying new rule pack from '{0}' to '{1}'.", path, this.SettingsProvider.NetRuleServiceFilePath);

                // Overwrite is allowed so each new rule pack replaces the existing service file.
                File.Copy(path, this.SettingsProvider.NetRuleServiceFilePath, true);
            }
            catch (System.Exception exc)
            {
                log.Error(exc);
            }
        }
    }
}
