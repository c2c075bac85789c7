/*
 * Declares recording fired local, net and system rules, taking alerts, reporting sent alerts, and
 * printing or resetting statistics.
 */
using System.Collections.Generic;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Contracts.Agent;

namespace VALVOLIX.Analyzer.Statistics
{
    public interface IStatisticsAggregator
    {
        void AlertsSent(IEnumerable<AlertData> alerts);

        /// <summary>
        /// Returns alerts and log items together as one pair.
        /// </summary>
        System.Tuple<IEnumerable<AlertData>, IEnumerable<LogItem>> GetAlerts();

        void LocalRuleFired(RuleInfo rule, string log);

        void NetRuleFired(RuleInfo rule, string log);

        void PrintStatistics();

        void RegisterCallback(System.Action immediateAlarmCallback);

        void Reset();

        void SysRuleFired(RuleInfo rule, string log);
    }
}
