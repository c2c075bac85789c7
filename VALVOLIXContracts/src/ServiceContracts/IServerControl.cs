/*
 * Declares a session-based duplex WCF contract. SessionMode.Required means only a binding that
 * supports sessions can host it, and the callback contract lets the service push notifications to
 * the connected client over that session. Unlike the web contract, operations return typed
 * results, mostly bool flags or data contracts, that WCF serializes for the caller. Logout ends
 * the session; Logon is marked as able to start one.
 */
using System;
using System.ServiceModel;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.DataContracts;
using VALVOLIX.Contracts.DataContracts.Filters;
using VALVOLIX.Contracts.DataContracts.Licensing;

namespace VALVOLIX.Contracts.ServiceContracts
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof (IServerControlCallback))]
    public interface IServerControl
    {
        #region Import


        /// <summary>
        /// ApplyImport and GetImport both take and return HostsImportInfo, so one type carries both
        /// the request and the result.
        /// </summary>
        [OperationContract]
        HostsImportInfo ApplyImport(HostsImportInfo hostsImport);

        [OperationContract]
        HostsImportInfo GetImport(HostsImportInfo conditions);

        #endregion

        #region Settings

        [OperationContract]
        bool CheckCefSettings(SettingsInfo settingsInfo);

        [OperationContract]
        bool CheckMailSettings(SettingsInfo settingsInfo);

        /// <summary>
        /// organizationId is nullable, so a caller may send no organization at all.
        /// </summary>
        [OperationContract]
        SettingsInfo GetSettings(Guid? organizationId);

        [OperationContract]
        bool SaveSettings(SettingsInfo settingsInfo);

        #endregion

        #region Backup

        /// <summary>
        /// This operation is void but not one-way, so the caller still waits for completion and
        /// receives any fault.
        /// </summary>
        [OperationContract]
        void CreateBackup(string filePath);

        [OperationContract]
        BackupInfo RestoreFromBackup();

        #endregion

        #region Logon

        /// <summary>
        /// IsTerminating closes the session once this call returns. Any later call on the same
        /// channel fails, so a client must open a new channel to continue.
        /// </summary>
        [OperationContract(IsTerminating = true)]
        bool Logout();

        /// <summary>
        /// IsInitiating = true is the default, and no operation here sets it to false, so any
        /// operation, not only Logon, can start the session.
        /// </summary>
        [OperationContract(IsInitiating = true)]
        LogonInfo Logon(string login, string password, string obsoletePassword, string machineName, bool isReconnect,
            string connectionId);

        #endregion

        #region IDSMC

        [OperationContract]
        IdsMcConnectionInfo GetIdsMcConnectionInfo();

        [OperationContract]
        IdsMcConnectionInfo ConnectIdsMc(SettingsInfo settings);

        [OperationContract]
        IdsMcConnectionInfo DisconnectIdsMc();

        #endregion

        #region Users

        [OperationContract]
        bool SaveUser(UserInfo userInfo);

        [OperationContract]
        bool DeleteUsers(int[] id);

        #endregion

        #region Hosts

        [OperationContract]
        bool Save(HostInfo hostInfo);

        [OperationContract]
        bool DeleteHosts(Guid[] hostIds);

        [OperationContract]
        bool ConnectHostsToOrganization(Guid[] hostIds, Guid organizationId);
        #endregion

        #region Alerts

        [OperationContract]
        bool DeleteAlerts(string[] alertIds);


        [OperationContract]
        bool DeleteHostAlerts(Guid hostId, string[] alertIds);

        #endregion


        #region HostGroup

        [OperationContract]
        GroupInfo[] GetGroups(Guid organizationId);

        [OperationContract]
        bool SaveGroup(GroupInfo hostGroupInfo);

        [OperationContract]
        bool DeleteGroups(HostGroupInfo[] hostGroupInfos);

        [OperationContract]
        bool MoveHostsToGroup(HostInfo[] hosts, Guid destinationGroupId);

        #endregion

        #region Anomaly detection

        [OperationContract]
        bool SaveAnomalyDetection(AnomalyDetectionInfo anomalyDetectionInfo);


        [OperationContract]
        bool DeleteAnomalyDetection(Guid[] anomalies);

        #endregion

        #region Rule Packs

        [OperationContract]
        RulePackInfo GetRulePack(Guid organizationId, int version);


        [OperationContract]
        string AddRulePack(RulePackInfo rulePackInfo);


        [OperationContract]
        bool DeletePack(RuleSetInfo[] rules);

        #endregion

        #region Organizations

        [OperationContract]
        OrganizationInfo[] GetAllOrganizations();

        [OperationContract]
        void SaveOrganization(OrganizationInfo organizationInfo);

        [OperationContract]
        bool DeleteOrganizations(Guid[] ids);

        #endregion

        #region Licensing

        #region Checks

        /// <summary>
        /// The license arrives as a raw byte array for the given organization.
        /// </summary>
        [OperationContract]
        LicenseServiceResult LoadLicense(Guid organizationId, byte[] license, bool skipVerifyOrganizationsDate);

        [OperationContract]
        LicenseInformation ImportLicenseRegCode(Guid organizationId, string regCode);

        [OperationContract]
        LicenseInformation ActivateLicenseByInternet(Guid organizationId);

        #endregion

        #region Misc

        [OperationContract]
        LicenseInformation GetLicenseInfo();

        [OperationContract]
        LicenseSummaryInfo GetLicenseSummaryInfo(Guid organizationId);

        [OperationContract]
        LicenseActivationRequest GetLicenseActivationRequest(string path);

        [OperationContract]
        TotalHostInformation MoveExtraHostsToConnectionRequestGroup(int maxHostCount);

        #endregion

        #endregion

        #region Pager support - get list of Alerts, Events and etc.

        /// <summary>
        /// Returns the same PageRequest type it receives, so the reply takes the shape of the
        /// request.
        /// </summary>
        [OperationContract]
        PageRequest GetPage(PageRequest pageRequest);

        #endregion

        #region Self test

        [OperationContract]
        bool RunSelfTest(SelfTestResultFilter filter);

        #endregion

        #region Notifications
        [OperationContract]
        bool SaveNotification(NotificationInfo notificationInfo);

        [OperationContract]
        bool DeleteNotifications(Int32[] ids);

        #endregion

        #region Audit Policy 
        /// <summary>
        /// Differs from SaveAuditPolicy only in taking an array of policies instead of one; both
        /// are scoped by organizationId.
        /// </summary>
        [OperationContract]
        bool SaveAuditPolicies(Guid organizationId, AuditPolicyInfo[] auditPolicies);

        [OperationContract]
        bool SaveAuditPolicy(Guid organizationId, AuditPolicyInfo auditPolicy);
        #endregion
    }
}
