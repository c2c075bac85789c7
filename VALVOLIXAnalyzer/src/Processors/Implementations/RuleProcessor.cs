/*
 * Checks an event against rule trees and reports which rules fire. The three public methods differ
 * only in the rule list they take from RuleSetProcessor and the statistics callback they pass on.
 * Each rule in that list goes through CheckMatchRule as a root, which tests it with
 * CheckSingleRule, recurses into its children and reports a rule only when none of its children
 * fired. Both properties are injected by Unity and must be set before any check runs.
 */
namespace VALVOLIX.Analyzer.Processors.Implementations
{
	using System;
	using System.Collections.Generic;

	using VALVOLIX.Analyzer.DataContracts;
	using VALVOLIX.Analyzer.Statistics;
	using System.Linq;
	using Unity;

	public class RuleProcessor : IRuleProcessor
	{
		[Dependency]
		public IRuleSetProcessor RuleSetProcessor { get; set; }

		[Dependency]
		public IStatisticsAggregator StatisticsAggregator { get; set; }

		public void CheckFileRules(Guid organizationId, EventInfo lf)
		{
			foreach (var rule in RuleSetProcessor.GetFileRules(organizationId))
			{
				CheckMatchRule(rule, lf, StatisticsAggregator.SysRuleFired, true);
			}
		}

		public void CheckProcessRules(Guid organizationId, EventInfo lf)
		{
			foreach (var rule in RuleSetProcessor.GetProcessRules(organizationId))
			{
				CheckMatchRule(rule, lf, StatisticsAggregator.SysRuleFired, true);
			}
		}

		public void CheckRules(Guid organizationId, EventInfo lf)
		{
			foreach (var rule in RuleSetProcessor.GetRules(organizationId))
			{
				CheckMatchRule(rule, lf, StatisticsAggregator.LocalRuleFired, true);
			}
		}

		private static bool CheckRegexAnyMatch(RegexEx regex, IEnumerable<string> fields)
		{
			// A null regex leaves the user unconstrained; otherwise one match among the given
			// fields is enough.
			return regex == null || fields.Any(regex.IsMatch);
		}

		private static bool CheckRegexMatch(RegexEx regex, string field)
		{
			if (regex == null)
			{
				return true;
			}

			// A rule that constrains a field fails when the event lacks that field.
			if (string.IsNullOrWhiteSpace(field))
			{
				return false;
			}

			return regex.IsMatch(field);
		}

		private static bool CheckStringContain(string ruleText, string eventText)
		{
			if (string.IsNullOrWhiteSpace(ruleText))
			{
				return true;
			}

			// Ordinal, case-sensitive substring test, unlike the case-insensitive equality in
			// CheckStringMatch.
			return !string.IsNullOrWhiteSpace(eventText) && eventText.Contains(ruleText);
		}

		private static bool CheckStringMatch(string ruleText, string eventText)
		{
			if (string.IsNullOrWhiteSpace(ruleText))
			{
				return true;
			}

			return !string.IsNullOrWhiteSpace(eventText) && string.Equals(ruleText, eventText, StringComparison.InvariantCultureIgnoreCase);
		}

		private bool CheckDayTimeMatch(string dayTime, DateTime date)
		{
			return true;
		}

		private bool CheckIpMatch(string ruleText, string eventText)
		{
			return CheckStringMatch(ruleText, eventText);
		}

		/// <summary>
		/// Disabled rules return false without touching ProcessResult. Every child in both lists is
		/// evaluated, since |= does not short-circuit, and children run without rootRule, so
		/// DecodedAs is checked only at the root. A rule reports through aggregate only if no child
		/// fired: for root A with matching child B only B is reported, and if B fails, A is.
		/// </summary>
		private bool CheckMatchRule(RuleInfo rule, EventInfo lf, Action<RuleInfo, string> aggregate, bool rootRule = false)
		{
			if (!rule.IsEnabled)
			{
				return false;
			}

			if (!CheckSingleRule(rule, lf, rootRule))
			{
				rule.ProcessResult = false;
				return false;
			}

			bool hasIfSigMatchFired = false;

			if (rule.IfSigChildren != null && rule.IfSigChildren.Count > 0)
			{
				foreach (var child in rule.IfSigChildren)
				{
					hasIfSigMatchFired |= CheckMatchRule(child, lf, aggregate);
				}
			}

			if (rule.IfSigMatchChildren != null && rule.IfSigMatchChildren.Count > 0)
			{
				foreach (var child in rule.IfSigMatchChildren)
				{
					hasIfSigMatchFired |= CheckMatchRule(child, lf, aggregate);
				}
			}

			if (!hasIfSigMatchFired)
			{
				aggregate(rule, lf.FullLog);
			}

			rule.ProcessResult = true;
			return true;
		}

		private bool CheckSingleRule(RuleInfo rule, EventInfo lf, bool rootRule)
		{
			if (!(CheckRegexMatch(rule.ProgramName, lf.ProgramName) &&
				(!rootRule || CheckStringContain(rule.DecodedAs, lf.Decoder)) &&
				CheckRegexMatch(rule.Id, lf.Id) &&
				CheckRegexMatch(rule.Match, lf.Log) &&
				CheckRegexMatch(rule.Regex, lf.Log) &&
				CheckStringMatch(rule.Action, lf.Action) &&
				CheckRegexMatch(rule.Url, lf.Url)))
			{
				return false;
			}

			// A rule with IfGroup or any IfMatchedGroups never matches in this check, whatever its
			// other fields hold.
			if (!String.IsNullOrWhiteSpace(rule.IfGroup) || rule.IfMatchedGroups.Count > 0)
			{
				return false;
			}

			// IP and port conditions count only when alert_opts has DO_PACKETINFO; otherwise they
			// are ignored even if set.
			if ((rule.alert_opts & AlertOptions.DO_PACKETINFO) != 0
					&& !(CheckIpMatch(rule.SrcIp, lf.SrcIp) &&
					CheckIpMatch(rule.DstIp, lf.DstIp) &&
					CheckRegexMatch(rule.SrcPort, lf.SrcPort) &&
					CheckRegexMatch(rule.DstPort, lf.DstPort)))
			{
				return false;
			}

			// With DO_EXTRAINFO set, the user regex may match either the destination or the source
			// user.
			if ((rule.alert_opts & AlertOptions.DO_EXTRAINFO) != 0 &&
				!CheckRegexAnyMatch(rule.User, new[] { lf.DstUser, lf.SrcUser }))
			{
				return false;
			}

			if (!(CheckDayTimeMatch(rule.DayTime, lf.Date) &&
				CheckWeekDayMatch(rule.WeekDay, lf.Date) &&
				CheckRegexMatch(rule.ExtraData, lf.Data) &&
				CheckRegexMatch(rule.HostName, lf.HostName) &&
				CheckRegexMatch(rule.Status, lf.Status)))
			{
				return false;
			}

			return true;
		}

		private bool CheckWeekDayMatch(string weekDay, DateTime date)
		{
			if (String.IsNullOrWhiteSpace(weekDay))
			{
				return true;
			}

			return true;
		}
	}
}
