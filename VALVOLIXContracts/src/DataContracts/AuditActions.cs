/*
 * Lists the kinds of events the audit log can record: logins and logouts, changes to hosts,
 * groups, notifications, users, rule packs and settings, and service, self-test, organization and
 * server-mode events. Each member carries a ContractResourcesLocalizedDescription attribute whose
 * string is a resource key for its display text, following the pattern AuditActions_ followed by
 * the member name. The numbers are set explicitly and run without gaps from 0 to 43.
 */
using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.DataContracts
{
    /// <summary>
    /// This is a plain enum, not [Flags]: with consecutive values one number names exactly one
    /// action, and OR-ing two, e.g. Login 1 | Logout 2 = 3, would read as HostChanged.
    /// </summary>
    public enum AuditActions
    {
        /// <summary>
        /// Zero is the default for the enum type, so any uninitialized AuditActions field or array
        /// element reads as Unknown.
        /// </summary>
        [ContractResourcesLocalizedDescription("AuditActions_Unknown")]
        Unknown = 0,

        [ContractResourcesLocalizedDescription("AuditActions_Login")]
        Login = 1,

        [ContractResourcesLocalizedDescription("AuditActions_Logout")]
        Logout = 2,

        [ContractResourcesLocalizedDescription("AuditActions_HostChanged")]
        HostChanged = 3,

        [ContractResourcesLocalizedDescription("AuditActions_HostDeleted")]
        HostDeleted = 4,

        [ContractResourcesLocalizedDescription("AuditActions_HostAlertDeleted")]
        HostAlertDeleted = 5,

        [ContractResourcesLocalizedDescription("AuditActions_AlertDeleted")]
        AlertDeleted = 6,

        [ContractResourcesLocalizedDescription("AuditActions_RulePackCreated")]
        RulePackCreated = 7,

        [ContractResourcesLocalizedDescription("AuditActions_RulePackDeleted")]
        RulePackDeleted = 8,

        [ContractResourcesLocalizedDescription("AuditActions_NotificationChanged")]
        NotificationChanged = 9,

        [ContractResourcesLocalizedDescription("AuditActions_NotificationDeleted")]
        NotificationDeleted = 10,

        [ContractResourcesLocalizedDescription("AuditActions_UserChanged")]
        UserChanged = 11,

        [ContractResourcesLocalizedDescription("AuditActions_UserDeleted")]
        UserDeleted = 12,

        [ContractResourcesLocalizedDescription("AuditActions_NewHostConnected")]
        NewHostConnected = 13,

        [ContractResourcesLocalizedDescription("AuditActions_HostCreated")]
        HostCreated = 14,

        [ContractResourcesLocalizedDescription("AuditActions_GroupCreated")]
        GroupCreated = 15,

        [ContractResourcesLocalizedDescription("AuditActions_HostAddedToGroup")]
        HostAddedToGroup = 16,

        [ContractResourcesLocalizedDescription("AuditActions_HostRemovedFromGroup")]
        HostRemovedFromGroup = 17,

        [ContractResourcesLocalizedDescription("AuditActions_GroupAddedToNotification")]
        GroupAddedToNotification = 18,

        [ContractResourcesLocalizedDescription("AuditActions_GroupRemovedFromNotification")]
        GroupRemovedFromNotification = 19,

        [ContractResourcesLocalizedDescription("AuditActions_UserCreated")]
        UserCreated = 20,

        [ContractResourcesLocalizedDescription("AuditActions_GroupAddedToRuleSet")]
        GroupAddedToRuleSet = 21,

        [ContractResourcesLocalizedDescription("AuditActions_GroupRemovedFromRuleSet")]
        GroupRemovedFromRuleSet = 22,

        [ContractResourcesLocalizedDescription("AuditActions_GroupDeleted")]
        GroupDeleted = 23,

        [ContractResourcesLocalizedDescription("AuditActions_AnomalyDetectionRuleCreated")]
        AnomalyDetectionRuleCreated = 24,

        [ContractResourcesLocalizedDescription("AuditActions_AnomalyDetectionRuleDeleted")]
        AnomalyDetectionRuleDeleted = 25,

        [ContractResourcesLocalizedDescription("AuditActions_ServerSelfTestStarted")]
        ServerSelfTestStarted = 26,

        [ContractResourcesLocalizedDescription("AuditActions_ServerSelfTestFinished")]
        ServerSelfTestFinished = 27,

        [ContractResourcesLocalizedDescription("AuditActions_AgentSelfTest")]
        AgentSelfTest = 28,

        [ContractResourcesLocalizedDescription("AuditActions_AuditOverflow")]
        AuditOverflow = 29,

        [ContractResourcesLocalizedDescription("AuditActions_AuditTruncated")]
        AuditTruncated = 30,

        [ContractResourcesLocalizedDescription("AuditActions_SettingsChanged")]
        SettingsChanged = 31,

        /// <summary>
        /// ServerServiceStarted (32) and ServiceStarted (34) are distinct values with distinct
        /// resource keys, not aliases of one another.
        /// </summary>
        [ContractResourcesLocalizedDescription("AuditActions_ServerServiceStarted")]
        ServerServiceStarted = 32,

        [ContractResourcesLocalizedDescription("AuditActions_AuditPolicyChanged")]
        AuditPolicyChanged = 33,

        [ContractResourcesLocalizedDescription("AuditActions_ServiceStarted")]
        ServiceStarted = 34,

        [ContractResourcesLocalizedDescription("AuditActions_GroupChanged")]
        GroupChanged = 35,

        [ContractResourcesLocalizedDescription("AuditActions_ServiceStopped")]
        ServiceStopped = 36,

        [ContractResourcesLocalizedDescription("AuditActions_OrganizationCreated")]
        OrganizationCreated = 37,

        [ContractResourcesLocalizedDescription("AuditActions_OrganizationChanged")]
        OrganizationChanged = 38,

        [ContractResourcesLocalizedDescription("AuditActions_OrganizationDeleted")]
        OrganizationDeleted = 39,

        [ContractResourcesLocalizedDescription("AuditActions_OrganizationSuspended")]
        OrganizationSuspended = 40,

        /// <summary>
        /// This is separate from OrganizationSuspended (40), so a single entry can stand for
        /// suspending every organization at once.
        /// </summary>
        [ContractResourcesLocalizedDescription("AuditActions_AllOrganizationsSuspended")]
        AllOrganizationsSuspended = 41,

        [ContractResourcesLocalizedDescription("AuditActions_OrganizationServiceResumed")]
        OrganizationServiceResumed = 42,

        /// <summary>
        /// This is the last member, so a new action should take 44, because changing an existing
        /// number changes which member, and which resource key, any stored integer maps to.
        /// </summary>
        [ContractResourcesLocalizedDescription("AuditActions_ServerModeChanged")]
        ServerModeChanged = 43
    }
}
