/*
 * Counts of connected hosts and of connection requests.
 */
namespace VALVOLIX.Contracts.DataContracts.Licensing
{
    public class TotalHostInformation
    {
        public int ConnectedCount { get; set; }

        public int ConnectionRequestCount { get; set; }
    }
}
