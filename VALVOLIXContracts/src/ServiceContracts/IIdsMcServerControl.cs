/*
 * Declares the HTTP/JSON operations of a WCF service built on the web programming model. Each
 * method binds an HTTP verb and URI template to a handler and returns a Stream, so the
 * implementation writes the response body itself instead of WCF serializing a result. Every WebGet
 * here takes no parameters. Any operation that needs input is a POST that reads JSON from the
 * body, including lookups such as GetGroups and GetAuditPolicy. A single complex argument uses the
 * default bare body, while several or primitive arguments use the wrapped style, where each is a
 * property of one object.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Web;
using Helpers.Utils.Json;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.DataContracts;
using VALVOLIX.Contracts.DataContracts.IdsMc;

namespace VALVOLIX.Contracts.ServiceContracts
{
    /// <summary>
    /// Unlike IServerControl, this contract sets no session mode or callback contract; its
    /// operations are reached only through the verb and URI template on each one.
    /// </summary>
    [ServiceContract]
    public interface IIdsMcServerControl
    {
        #region For Ids McCefSettings

        /// <summary>
        /// With a bare body, the posted JSON object is deserialized straight into CefSettings. It
        /// shares the "/cef" template with GetCefSettins, and the verb (POST here, GET there)
        /// decides which method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/cef", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Stream UpdateCefSettings(CefSettings cefSettings);

        /// <summary>
        /// Wrapped so that both arguments come from one object, e.g.
        /// {"syslogServerAddress":"…","syslogUdpPort":514}, matched by parameter name. A bare body
        /// could carry only one of them.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/cef/checkSettings", RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream CheckCefSettings(string syslogServerAddress, int syslogUdpPort);

        /// <summary>
        /// GET on the same "/cef" template as UpdateCefSettings. It takes no parameters because a
        /// WebGet request has no body and the template has no variables.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/cef", ResponseFormat = WebMessageFormat.Json)]
        Stream GetCefSettins();

        #endregion

        #region Logging

        /// <summary>
        /// The body binds to a JsonDictionary&lt;object&gt; rather than a fixed data contract, so
        /// the implementation, not the contract, decides which keys the request must hold.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/file/handle", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream HandleFile(JsonDictionary<object> request);

        #endregion

        #region FileWriter  

        /// <summary>
        /// A Stream parameter with no RequestFormat receives the raw request body unparsed, so
        /// content of any format reaches the implementation, which must read the stream itself.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/file/write", ResponseFormat = WebMessageFormat.Json)]
        Stream WriteDataToFile(Stream body);

        #endregion

        #region Licensing

        /// <summary>
        /// A bare JSON body is bound to RegistrationDataRequest; the other licensing operations
        /// below are parameterless GETs.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/licensing/registerOffline", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream RegisterOffline(RegistrationDataRequest registrationDataRequest);

        [OperationContract]
        [WebGet(UriTemplate = "/licensing/licenseState", ResponseFormat = WebMessageFormat.Json)]
        Stream GetLicenseState();

        [OperationContract]
        [WebGet(UriTemplate = "/licensing/offlineRegistrationRequest", ResponseFormat = WebMessageFormat.Json)]
        Stream GetOfflineRegistrationRequest();

        [OperationContract]
        [WebGet(UriTemplate = "/licensing/check", ResponseFormat = WebMessageFormat.Json)]
        Stream CheckLicense();

        #endregion

        #region Mail Settings

        /// <summary>
        /// A bare body is bound to MailSettingsRequest. This route sits under "/settings" with the
        /// settings and notification routes, but it is a separate template.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/settings/checkMailSettings", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream CheckMailSettings(MailSettingsRequest mailSettings);

        #endregion

        #region Anomaly Detection

        [OperationContract]
        [WebGet(UriTemplate = "/anomalyDetection/getAll", ResponseFormat = WebMessageFormat.Json)]
        Stream GetAnomalyDetections();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/anomalyDetection/create", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream CreateAnomalyDetection(CreateAnomalyDetectionRequest createAnomalyDetectionRequest);

        /// <summary>
        /// Wrapped, so the ids arrive as {"ids":[…]}, keyed by the parameter name. Renaming the
        /// parameter therefore changes the JSON clients must send.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/anomalyDetection/delete", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream DeleteAnomalyDetections(Guid[] ids);

        #endregion For anomaly detection

        #region File Management

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/file/create", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream CreateFile(CreateFileRequest createFileRequest);

        /// <summary>
        /// Even a single string is wrapped, so the body must be {"fileName":"…"} and not a bare
        /// JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/file/delete", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream DeleteFile(string fileName);

        #endregion

        #region Groups

        /// <summary>
        /// Both arguments come from one wrapped object, {"organizationId":"…","name":"…"}, with the
        /// Guid given in its JSON string form.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/groups/create", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream CreateGroup(Guid organizationId, string name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/groups/delete", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream DeleteGroups(Guid[] groupIds);

        /// <summary>
        /// A read that uses POST: organizationId travels in the wrapped body as
        /// {"organizationId":"…"}, because the "/groups" template has no variable to carry it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/groups", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream GetGroups(Guid organizationId);

        /// <summary>
        /// A wrapped pair, sent as {"groupId":"…","name":"…"}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/groups/update", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream UpdateGroup(Guid groupId, string name);

        #endregion

        #region Hosts

        [OperationContract]
        [WebGet(UriTemplate = "/hosts/getAll", ResponseFormat = WebMessageFormat.Json)]
        Stream GetHosts();

        /// <summary>
        /// Wrapped like the other id-array deletes, so the body is {"hostIds":[…]}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/hosts/delete", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream DeleteHosts(Guid[] hostIds);

        [OperationContract]
        [WebGet(UriTemplate = "/hosts/getStates", ResponseFormat = WebMessageFormat.Json)]
        Stream GetHostsState();

        /// <summary>
        /// A bare HostInfoResponse object is accepted as the request body; no GET is bound to
        /// "/hosts".
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/hosts", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream SaveHost(HostInfoResponse hostInfoResponse);

        #endregion

        #region Notifications

        /// <summary>
        /// Shares "/settings/notifications" with GetNotifications. A POST with a bare
        /// MailNotificationInfo body reaches this method, and a GET reaches the other.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/settings/notifications", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream CreateNotification(MailNotificationInfo mailInfo);

        [OperationContract]
        [WebGet(UriTemplate = "/settings/notifications", ResponseFormat = WebMessageFormat.Json)]
        Stream GetNotifications();

        /// <summary>
        /// A wrapped int array, e.g. {"ids":[3,7]}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/settings/notifications/delete", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream DeleteNotifications(Int32[] ids);

        #endregion

        #region Organizations

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/organizations/create", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream CreateOrganization(OrganizationCreateRequest organizationInfo);

        /// <summary>
        /// Wrapped, so the body is {"organizationIds":[…]}.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/organizations/delete", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream DeleteOrganizations(Guid[] organizationIds);

        [OperationContract]
        [WebGet(UriTemplate = "/organizations", ResponseFormat = WebMessageFormat.Json)]
        Stream GetOrganizationList();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/organizations/update", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream UpdateOrganization(OrganizationInfoUpdateRequest organizationInfo);

        #endregion

        #region Rules

        /// <summary>
        /// Unlike the other deletes, this one is not wrapped. The body is the JSON array of
        /// RuleInfoRequest objects itself, [{…},{…}], with no enclosing property.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/rules/delete", RequestFormat = WebMessageFormat.Json,
           ResponseFormat = WebMessageFormat.Json)]
        Stream DeleteRules(RuleInfoRequest[] rules);

        /// <summary>
        /// Four arguments arrive in one wrapped object,
        /// {"organizationId":"…","version":2,"organizationIds":[…],"groupIds":[…]}, and each key
        /// must match its parameter name.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/rules/clone", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream CloneRules(Guid organizationId, int version, Guid[] organizationIds, Guid[] groupIds);
        
        [OperationContract]
        [WebGet(UriTemplate = "/rules", ResponseFormat = WebMessageFormat.Json)]
        Stream GetRules();

        #endregion

        #region States of hosts and server

        [OperationContract]
        [WebGet(UriTemplate = "/state", ResponseFormat = WebMessageFormat.Json)]
        Stream GetServerState();


        #endregion


        #region For Ids McSettings

        /// <summary>
        /// GET half of the "/settings" pair; SaveSettings is the POST on the same template.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/settings", ResponseFormat = WebMessageFormat.Json)]
        Stream GetSettings();

        /// <summary>
        /// A POST to "/settings" with a bare SettingsInfoForIdsMc body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/settings", RequestFormat = WebMessageFormat.Json,
          ResponseFormat = WebMessageFormat.Json)]
        Stream SaveSettings(SettingsInfoForIdsMc settings);

        [OperationContract]
        [WebGet(UriTemplate = "/filestorage", ResponseFormat = WebMessageFormat.Json)]
        Stream GetFileStoragePath();

        #endregion

        #region For Ids McAudit Settings
        /// <summary>
        /// Another read through POST: the group id arrives as {"groupId":"…"} in a wrapped body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/auditPolicy/getByGroup", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream GetAuditPolicy(Guid groupId);

        /// <summary>
        /// The body is a bare AuditPolicyInfo. Unlike its neighbours, this operation takes no
        /// separate groupId argument.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/auditPolicy", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Stream SaveAuditPolicy(AuditPolicyInfo auditPolicy);

        /// <summary>
        /// Same wrapped {"groupId":"…"} body as GetAuditPolicy, on a different template.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/auditPolicy/setDefault", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Stream SetDefaultAuditPolicy(Guid groupId);

        [OperationContract]
        [WebGet(UriTemplate = "/auditPolicy/default", ResponseFormat = WebMessageFormat.Json)]
        Stream GetDefaultAuditPolicy();
        #endregion
    }
}
