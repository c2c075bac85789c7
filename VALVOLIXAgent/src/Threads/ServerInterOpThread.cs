using System;
using System.Threading;
using VALVOLIX.Agent.Communications;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common.Threads.Implementations;
using Unity;

namespace VALVOLIX.Agent.Threads
{
    public class ServerInterOpThread : ThreadBase
    {
        [Dependency]
        public IAgentStateReporter AgentStateReporter { get; set; }

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        protected override void DoInit()
        {
            Period = TimeSpan.FromSeconds(SettingsProvider.ServerPollPeriod);
            // Lets the aggregator trigger a report outside the poll period.
            StatisticsAggregator.RegisterCallback(() => AgentStateReporter.SendReport(false));
        }

        protected override bool DoWork()
        {
            StatisticsAggregator.PrintStatistics();
            
            // An empty AgentId means the agent is not registered yet. It waits, blocking this
            // thread, and then tries to register instead of reporting.
            if (SettingsProvider.AgentId == Guid.Empty)
            {
                Thread.Sleep(TimeSpan.FromSeconds(SettingsProvider.DelayBeforeInitRequest));
                AgentStateReporter.TryConnectToServer();
            }
            else
            {
                AgentStateReporter.SendReport(false);
            }
            // Re-read every pass, so a changed poll period takes effect after this run.
            Period = TimeSpan.FromSeconds(SettingsProvider.ServerPollPeriod);

            return false;
        }
    }
}
