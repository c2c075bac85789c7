/*
 * Flags enum choosing where a registry audit rule applies. No member is zero, so a default value
 * has no name.
 */
using System;
using Attributes = VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    [Flags]
    public enum RegistryAuditApplianceMode
    {
        [Attributes.ContractResourcesLocalizedDescription("OnlyThisDirectory_RegistryAuditApplianceMode")]
        OnlyThisDirectory = 1,

        [Attributes.ContractResourcesLocalizedDescription("OnlySubdirectories_RegistryAuditApplianceMode")]
        OnlySubdirectories = 2,

        [Attributes.ContractResourcesLocalizedDescription("IncludeSubdirectories_RegistryAuditApplianceMode")]
        IncludeSubdirectories = 3
    }
}
