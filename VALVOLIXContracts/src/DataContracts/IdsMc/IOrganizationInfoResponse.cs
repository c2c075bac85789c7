/*
 * Describes one organization in a response: a Guid id, a name, an expiry date kept as a string,
 * and nullable flags, agent limit and state.
 */
using System;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    public interface IOrganizationInfoResponse
    {
        Nullable<bool> AutoConnectHost { get; set; }
        string ExpiredDate { get; set; }
        Guid Id { get; set; }
        Nullable<bool> IsSystem { get; set; }
        Nullable<int> MaxAgentCount { get; set; }
        string Name { get; set; }
        Nullable<int> State { get; set; }
    }
}
