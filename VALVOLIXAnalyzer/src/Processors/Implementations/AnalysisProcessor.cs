/*
 * Turns one cached log entry into rule evaluations. The entry is first split into an event. A
 * leading numeric tag such as [id] or [id:level] fires that local rule directly through the
 * statistics aggregator and skips decoding and the rule set. Untagged events must decode before
 * the rule-set facade checks them, and a decode failure is only logged. File and process events
 * skip both the tag check and decoding and go straight to their own rule checks.
 */
using System;
using System.Text.RegularExpressions;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Analyzer.Statistics;
using Unity;
using NLog;

namespace VALVOLIX.Analyzer.Processors.Implementations
{
    public class AnalysisProcessor : IAnalysisProcessor
    {
        /// <summary>
        /// Filled by Unity property injection when the container builds the object and null until
        /// then, so instances must come from the container.
        /// </summary>
        [Dependency]
        public IDecoderProcessor DecoderProcessor { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        private readonly Logger log = LogManager.GetLogger(typeof(AnalysisProcessor).ToString());
        /// <summary>
        /// Matches [digits] or [digits:digits]. The match may occur anywhere in the log, so
        /// CheckForSpecialRule also requires it to sit at index 0.
        /// </summary>
        private readonly Regex specialRuleRegex = new Regex(@"\[[0-9]+\]|\[[0-9]+\:[0-9]+\]", RegexOptions.Compiled);


        public void Process(LogCacheItem data)
        {
            EventInfo eventInfo = Preprocessor.ExtractEvent(data);


            RuleInfo specialRule = this.CheckForSpecialRule(eventInfo);
            if (specialRule != null)
            {
                this.log.Debug("Special rule {0}.", specialRule.SigID);
                this.StatisticsAggregator.LocalRuleFired(specialRule, eventInfo.Log);
                return;
            }

            if (!this.DecoderProcessor.DecodeEvent(eventInfo))
            {
                this.log.Warn("Failed to decode event '{0}'.", eventInfo.FullLog);
                return;
            }

            this.log.Debug("Event decoded successfully.");

            this.RuleSetProcessorFacade.CheckRules(eventInfo);
        }

        public void ProcessFileEvent(SpecialEventInfo eventInfo)
        {
            var eventItem = new EventInfo(eventInfo.Log)
            {
                Date = eventInfo.Date
            };

            this.RuleSetProcessorFacade.CheckFileRules(eventItem);
        }

        public void ProcessProcessEvent(SpecialEventInfo eventInfo)
        {
            var eventItem = new EventInfo(eventInfo.Log)
            {
                Date = eventInfo.Date
            };

            this.RuleSetProcessorFacade.CheckProcessRules(eventItem);
        }


        private RuleInfo CheckForSpecialRule(EventInfo lf)
        {
            Match match = this.specialRuleRegex.Match(lf.FullLog);

            if (!match.Success)
            {
                return null;
            }

            if (match.Index != 0)
            {
                return null;
            }

            // Strips the brackets: '[5710:3] x' gives '5710:3', Log 'x', SigID 5710 and Level 3,
            // while '[12] x' has no colon, so Level defaults to 1. A digit run too long for int
            // makes int.Parse throw OverflowException.
            string strValue = match.Value.Substring(1, match.Value.Length - 2);
            // Log is overwritten before parsing. It skips the bracket and one following character,
            // taken as the separator; a tag alone leaves an empty Log.
            lf.Log = lf.FullLog.Substring(Math.Min(match.Value.Length + 1, lf.FullLog.Length));

            int split = strValue.IndexOf(':');

            string sigId = split > 0 ? strValue.Substring(0, split) : strValue;
            string levelText = split > 0 ? strValue.Substring(split + 1) : "1";

            return new RuleInfo
            {
                Level = int.Parse(levelText),
                SigID = int.Parse(sigId)
            };
        }
    }
}
