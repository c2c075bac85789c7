namespace VALVOLIX.Agent.Threads.SystemCheck
{
    using System;
    using System.Collections.Generic;

    using VALVOLIX.Analyzer.Agent.SysCheck.Implementations;
    using VALVOLIX.Analyzer.DataContracts;
    using VALVOLIX.Analyzer.Processors;
    using VALVOLIX.Analyzer.Statistics;
    using VALVOLIX.Common.Extensions;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.Contracts.DataContracts;

    using Unity;

    using NLog;

    using VALVOLIX.Analyzer.Constants;

    public class RegistryChangeCheckerThread : ThreadBase
    {
        private readonly List<RegistryChangeChecker> checkers = new List<RegistryChangeChecker>();

        private readonly ILogger log = LogManager.GetLogger(typeof(RegistryChangeCheckerThread).ToString());
        
        [Dependency]
        public IRuleSetProcessor RuleSetProcessor { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        protected override void DoInit()
        {
            // ReInit is subscribed before the first call, so later rule-set changes for the
            // organization rebuild the checkers.
            this.RuleSetProcessor.SubscribeForChanges(AgentConstants.OrganizationId, this.ReInit);
            this.ReInit();
        }

        protected override bool DoWork()
        {
            var minSig = MonitoringMethod.RegeditControl.GetMinSig();
            foreach (var checker in this.checkers)
            {
                var res = checker.CheckChangeList();
                if (res.Count == 0)
                {
                    continue;
                }
                // Settings are fetched only for a branch that actually changed, so quiet passes
                // make no settings call.
                this.log.Info("Обнаружено {0} изменений в ветке реестра {1}.", res.Count, checker.RegistryPath);
                var settings = this.RuleSetProcessor.GetRegistryChangeCheckSettings();
                var rule = new RuleInfo
                               {
                                   Level = settings.Level,
                                   SigID = minSig + checker.ID,
                                   Comment = string.Format("Изменено {0}", checker.RegistryPath)
                               };
                res.ForEach(x => this.StatisticsAggregator.SysRuleFired(rule, x));
            }

            return false;
        }

        private void ReInit()
        {
            var info = this.RuleSetProcessor.GetRegistryChangeCheckSettings();
            // An empty key list idles the thread just as disabled settings do.
            this.NotWork = info == null || !info.Enabled || info.Keys.Count == 0;
            if (this.NotWork)
            {
                return;
            }

            // There is no default here, so a Period of 0 passes through as a zero TimeSpan.
            this.Period = TimeSpan.FromSeconds(info.Period);
            // The list is rebuilt from scratch, so keys removed from the settings stop being
            // checked.
            this.checkers.Clear();
            for (var i = 0; i < info.Keys.Count; i++)
            {
                // IDs follow key order starting at 1, so the third key reports minSig + 3, and
                // reordering the keys changes the signatures.
                this.checkers.Add(new RegistryChangeChecker(info.Keys[i].Key, i + 1));
            }
        }
    }
}
