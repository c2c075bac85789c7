namespace VALVOLIX.Agent.Threads.SystemCheck
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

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

    public class RegistryCheckerThread : ThreadBase
    {
        private readonly List<RegistryChecker> checkers = new List<RegistryChecker>();

        private readonly ILogger log = LogManager.GetLogger(typeof(RegistryCheckerThread).ToString());
        
        [Dependency]
        public IRuleSetProcessor RuleSetProcessor { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        protected override void DoInit()
        {
            this.RuleSetProcessor.SubscribeForChanges(AgentConstants.OrganizationId, this.ReInit);
            this.ReInit();
        }

        protected override bool DoWork()
        {
            // The offset of 100 keeps these signatures apart from RegistryChangeCheckerThread's
            // minSig + ID as long as that thread has at most 100 keys; the first key here gives
            // minSig + 101.
            var minSig = MonitoringMethod.RegeditControl.GetMinSig() + 100;
            foreach (var checker in this.checkers)
            {
                var res = checker.CheckChangeList();
                if (res.Count == 0)
                {
                    continue;
                }
                this.log.Info("Обнаружено {0} новых изменений реестра.", res.Count);
                var settings = this.RuleSetProcessor.GetRegistryCheckSettings();
                // Each change fires its own rule with the same signature for the whole checker.
                foreach (var s in res)
                {
                    var rule = new RuleInfo
                                   {
                                       Level = settings.Level,
                                       SigID = minSig + checker.ID,
                                       Comment = L10n.Properties.Resources.RegistryChangeDiscovered
                                   };
                    this.StatisticsAggregator.SysRuleFired(rule, s);
                }
            }

            return false;
        }

        private void ReInit()
        {
            var settings = this.RuleSetProcessor.GetRegistryCheckSettings();
            // Unlike RegistryChangeCheckerThread, an empty key list does not idle the thread; the
            // checker list is just empty.
            this.NotWork = settings == null || !settings.Enabled;
            if (this.NotWork)
            {
                return;
            }

            // No default for 0 here either; Period counts seconds as given.
            this.Period = TimeSpan.FromSeconds(settings.Period);
            this.checkers.Clear();
            var i = 1;
            foreach (var key in settings.Keys.Select(x => x.Key).ToArray())
            {
                var checker = new RegistryChecker { ID = i };
                // A key whose Init fails is left out of the checks.
                if (checker.Init(key))
                {
                    this.checkers.Add(checker);
                }
                // The counter advances even for a key that failed Init, so IDs stay tied to key
                // position: keys A, B, C with B failing give IDs 1 and 3.
                i++;
            }
        }
    }
}
