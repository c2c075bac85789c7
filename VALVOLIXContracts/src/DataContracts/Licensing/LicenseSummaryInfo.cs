/*
 * Pairs the license's agent limit with the total number of agents reserved against it.
 */
namespace VALVOLIX.Contracts.DataContracts.Licensing
{
    public sealed class LicenseSummaryInfo
    {
        public int MaxAgentCount { get; set; }

        public int TotalReservedAgentCount { get; set; }
    }
}
