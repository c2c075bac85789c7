/*
 * Numbers are implicit: Active is 0 and the default, Suspend is 1, so reordering the members swaps
 * them.
 */
using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Enums
{
    public enum OrganizationState
    {
        [ContractResourcesLocalizedDescription("OrganizationState_Active")]
        Active,

        [ContractResourcesLocalizedDescription("OrganizationState_Suspend")]
        Suspend
    }
}
