using System;

namespace VALVOLIX.Agent.Statistics
{
    /// <summary>
    /// Plain data holder pairing a rule id and comment with a count and date.
    /// </summary>
    public class StatisticsElement
    {
        public string Comment { get; set; }

        public int Count { get; set; }

        public DateTime Date { get; set; }

        public int RuleId { get; set; }
    }
}
