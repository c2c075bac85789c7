/*
 * Totals for host, rule set and user counts, plus a list of alert summaries.
 */
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts
{

    public class SummaryInfo
    {

        public List<AlertSummaryInfo> AlertSummary { get; set; }
        public int HostCount { get; set; }
        public int RuleSetCount { get; set; }
        public int UserCount { get; set; }

    }
}
