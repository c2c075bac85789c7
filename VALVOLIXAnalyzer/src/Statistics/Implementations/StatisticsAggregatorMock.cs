/*
 * Implements the statistics aggregator with no effect. Every notification method is empty, so
 * fired rules and sent alerts are discarded and nothing is stored or printed.
 */
using System;
using System.Collections.Generic;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Contracts.Agent;


namespace VALVOLIX.Analyzer.Statistics.Implementations
{
	public class StatisticsAggregatorMock : IStatisticsAggregator
	{
		public void AlertsSent(IEnumerable<AlertData> alerts)
		{
		}

		public Tuple<IEnumerable<AlertData>, IEnumerable<LogItem>> GetAlerts()
		{
			// Returns new empty arrays rather than null, so callers can enumerate both parts.
			return new Tuple<IEnumerable<AlertData>, IEnumerable<LogItem>>(new AlertData[0], new LogItem[0]);
		}

		public void LocalRuleFired(RuleInfo rule, string log)
		{
		}

		public void NetRuleFired(RuleInfo rule, string log)
		{
		}

		public void PrintStatistics()
		{
		}

		public void RegisterCallback(Action immediateAlarmCallback)
		{
		}

		public void Reset()
		{
		}

		public void SysRuleFired(RuleInfo rule, string log)
		{
		}
	}
}
