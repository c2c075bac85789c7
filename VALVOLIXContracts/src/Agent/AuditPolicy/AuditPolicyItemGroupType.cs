/*
 * Numbers the audit policy categories. Each member carries a ContractResourcesLocalizedDescription
 * whose key is the member name followed by "_AuditPolicyItemGroupType".
 */
using Attributes = VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    public enum AuditPolicyItemGroupType
    {
        [Attributes.ContractResourcesLocalizedDescription("Unknown_AuditPolicyItemGroupType")]
        Unknown = 0,

        [Attributes.ContractResourcesLocalizedDescription("FileAudit_AuditPolicyItemGroupType")]
        FileAudit = 100,

        [Attributes.ContractResourcesLocalizedDescription("Registry_AuditPolicyItemGroupType")]
        Registry = 120,

        [Attributes.ContractResourcesLocalizedDescription("Authentication_AuditPolicyItemGroupType")]
        Authentication = 1,

        [Attributes.ContractResourcesLocalizedDescription("ManageAccounts_AuditPolicyItemGroupType")]
        ManageAccounts = 2,

        [Attributes.ContractResourcesLocalizedDescription("DetailedTacking_AuditPolicyItemGroupType")]
        DetailedTacking = 3,

        [Attributes.ContractResourcesLocalizedDescription("LoginAndLogoff_AuditPolicyItemGroupType")]
        LoginAndLogoff = 4,

        [Attributes.ContractResourcesLocalizedDescription("ObjectAccess_AuditPolicyItemGroupType")]
        ObjectAccess = 5,

        [Attributes.ContractResourcesLocalizedDescription("System_AuditPolicyItemGroupType")]
        System = 6,

        [Attributes.ContractResourcesLocalizedDescription("PowershellLogging_AuditPolicyItemGroupType")]
        PowershellLogging = 7
    }
}
