/*
 * Flat settings contract that combines server-wide fields like those in CommonSettings with
 * per-organization fields like those in OrganizationSettings, using enums for CEF sources, IdsMc
 * connection status and server mode. Members without Order are written first, sorted
 * alphabetically: the IdsMc fields, ServerName and ValvoLixServerIdForMc. The numbered members
 * follow in ascending Order. The gaps at 4, 7 and 9 have no effect, because only relative order
 * counts.
 */
namespace VALVOLIX.Contracts.DataContracts
{
    using System;
    using System.Runtime.Serialization;
    using VALVOLIX.Contracts.Enums;

    [DataContract]
    public class SettingsInfo
    {
        [DataMember(Order = 1)]
        public int AuditLifeTime { get; set; }

        [DataMember(Order = 2)]
        public CefEventSources CefSources { get; set; }

        /// <summary>
        /// A string here, while CommonSettings stores the same-named value as a Guid.
        /// </summary>
        [DataMember]
        public string ValvoLixServerIdForMc { get; set; }

        [DataMember]
        public string IdsMcAddress { get; set; }

        [DataMember]
        public IdsMcConnectionStatus IdsMcConnectionStatus { get; set; }

        [DataMember]
        public int IdsMcPort { get; set; }

        [DataMember]
        public int IdsMcRegistrationPort { get; set; }

        [DataMember(Order = 3)]
        public bool IsEmailNotificationEnabled { get; set; }

        [DataMember(Order = 5)]
        public bool IsSnmpEnabled { get; set; }

        [DataMember(Order = 6)]
        public bool IsSyslogEnabled { get; set; }

        [DataMember(Order = 8)]
        public string LdapDomain { get; set; }

        /// <summary>
        /// Not a DataMember, so it is never serialized; it always returns the fixed text localhost.
        /// </summary>
        public string LocalHostName => "localhost";

        [DataMember(Order = 10)]
        public string MailAccount { get; set; }

        [DataMember(Order = 11)]
        public string MailPassword { get; set; }

        [DataMember(Order = 12)]
        public string MailSenderAddress { get; set; }

        [DataMember(Order = 13)]
        public string MailServerAddress { get; set; }

        [DataMember(Order = 14)]
        public int MailServerPort { get; set; }

        [DataMember(Order = 15)]
        public int MaxAuditEntries { get; set; }

        /// <summary>
        /// Same meaning as CommonSettings.MaxAuditGapEntries, but the word order differs, so they
        /// do not match by name.
        /// </summary>
        [DataMember(Order = 16)]
        public int MaxAuditEntriesGap { get; set; }

        [DataMember(Order = 17)]
        public int MonAgentSyncPeriod { get; set; }

        [DataMember(Order = 18)]
        public int NotifyPeriod { get; set; }

        /// <summary>
        /// Order 30 puts this last on the wire, even though it sits in the middle of the class.
        /// </summary>
        [DataMember(Order = 30)]
        public Guid OrganizationId { get; set; }

        [DataMember(Order = 19)]
        public int PollPeriod { get; set; }

        [DataMember(Order = 20)]
        public string ProxyServerAddress { get; set; }

        [DataMember(Order = 21)]
        public int ProxyServerPort { get; set; }

        [DataMember(Order = 22)]
        public bool SecureConnection { get; set; }

        [DataMember(Order = 23)]
        public int SelfTestPeriod { get; set; }

        /// <summary>
        /// Order 29 places ServerMode just before OrganizationId at the end.
        /// </summary>
        [DataMember(Order = 29)]
        public ServerMode ServerMode { get; set; }

        [DataMember]
        public string ServerName { get; set; }
        
        [DataMember(Order = 24)]
        public int SyslogLevel { get; set; }

        [DataMember(Order = 25)]
        public string SyslogServerAddress { get; set; }

        [DataMember(Order = 26)]
        public int SyslogUdpPort { get; set; }

        /// <summary>
        /// Pairs in meaning with CommonSettings.InactivityPeriod; the names differ, so the two do
        /// not match by name.
        /// </summary>
        [DataMember(Order = 27)]
        public int UnactivityPeriod { get; set; }

        [DataMember(Order = 28)]
        public bool UseProxy { get; set; }
    }
}
