namespace VALVOLIX.Agent.Threads.SystemCheck
{
    using System;

    using VALVOLIX.Analyzer.Agent.SysCheck.Implementations;
    using VALVOLIX.Analyzer.DataContracts;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Analyzer.Statistics;
    using VALVOLIX.Common.Extensions;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.L10n.Properties;
    using VALVOLIX.Contracts.DataContracts;

    using Unity;

    using NLog;

    public class InstallAppChangerThread : ThreadBase
    {
        private readonly InstallAppChecker checker = new InstallAppChecker();

        private readonly ILogger log = LogManager.GetLogger(typeof(InstallAppChangerThread).ToString());

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        /// <summary>
        /// ReInit is subscribed before the first call, so the thread starts with the current
        /// settings and is reconfigured on every later settings change.
        /// </summary>
        protected override void DoInit()
        {
            this.RuleSetProcessorFacade.SubscribeForChanges(this.ReInit);
            this.ReInit();
        }

        protected override bool DoWork()
        {
            var res = this.checker.GetDifference();
            // A null result and an empty one both mean nothing new since the last pass.
            if (res == null || res.Count == 0)
            {
                return false;
            }
            var settings = this.RuleSetProcessorFacade.GetInstallAppChangerSettings();
            this.log.Info("Мониторинг установленных приложений: появилась новая запись.");
            foreach (var s in res)
            {
                // Every new entry fires its own rule, and all of them share the same minimum
                // signature of InstallAppControl.
                var rule = new RuleInfo { Level = settings.Level, SigID = MonitoringMethod.InstallAppControl.GetMinSig(), Comment = Resources.ApplicationInstallationControl };
                this.StatisticsAggregator.SysRuleFired(rule, s);
            }
            
            return false;
        }

        private void ReInit()
        {
            var settings = this.RuleSetProcessorFacade.GetInstallAppChangerSettings();
            // When the settings are absent or disabled, Period keeps whatever value it had before.
            this.NotWork = settings == null || !settings.Enabled;
            if (this.NotWork)
            {
                return;
            }

            // A Period of 0 means the ten-minute default; any other value counts seconds, so 30
            // gives a 30-second period.
            this.Period = settings.Period == 0 ? TimeSpan.FromMinutes(10) : TimeSpan.FromSeconds(settings.Period);
        }
    }
}
