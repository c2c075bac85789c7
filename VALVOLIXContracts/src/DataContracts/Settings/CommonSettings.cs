/*
 * Server-wide settings stored as an XML document rooted at common-settings, with each property
 * mapped to a kebab-case element. They cover polling, self-test and notification periods, audit
 * limits, mail, proxy, LDAP, SNMP and IdsMc connection details. Elements missing from the document
 * leave defaults: 0, false, null or an empty Guid. Modes and statuses are plain ints here, whereas
 * SettingsInfo carries similar fields as enums.
 */
using System;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts.Settings
{
    [XmlRoot("common-settings")]
    public sealed class CommonSettings
    {
        [XmlElement("poll-period")]
        public int PollPeriod { get; set; }

        [XmlElement("self-test-period")]
        public int SelfTestPeriod { get; set; }

        [XmlElement("inactivity-period")]
        public int InactivityPeriod { get; set; }

        [XmlElement("audit-life-time")]
        public int AuditLifeTime { get; set; }

        /// <summary>
        /// The element name is mail-password-cipher; SettingsInfo has a MailPassword member
        /// instead, so the two do not match by name.
        /// </summary>
        [XmlElement("mail-password-cipher")]
        public string MailPasswordCipher { get; set; }

        [XmlElement("notify-period")]
        public int NotifyPeriod { get; set; }

        [XmlElement("mail-sender-address")]
        public string MailSenderAddress { get; set; }

        [XmlElement("current-rule-set")]
        public int CurrentRuleSet { get; set; }

        [XmlElement("mon-agent-sync-period")]
        public int MonAgentSyncPeriod { get; set; }

        /// <summary>
        /// The element name ids-hs-server-id-for-mc differs from the property name, so renaming
        /// either one changes the stored format; a missing element yields Guid.Empty.
        /// </summary>
        [XmlElement("ids-hs-server-id-for-mc")]
        public Guid ValvoLixServerIdForMc { get; set; }

        [XmlElement("ids-mc-address")]
        public string IdsMcAddress { get; set; }

        /// <summary>
        /// Stored as an int; SettingsInfo uses the IdsMcConnectionStatus enum under the same name.
        /// </summary>
        [XmlElement("ids-mc-connection-status")]
        public int IdsMcConnectionStatus { get; set; }

        [XmlElement("ids-mc-port")]
        public int IdsMcPort { get; set; }

        [XmlElement("ids-mc-registration-port")]
        public int IdsMcRegistrationPort { get; set; }

        [XmlElement("ids-mc-registration-public-key")]
        public string IdsMcRegistrationPublicKey { get; set; }

        [XmlElement("max-audit-entries")]
        public int MaxAuditEntries { get; set; }

        /// <summary>
        /// Note the word order: SettingsInfo calls the matching member MaxAuditEntriesGap.
        /// </summary>
        [XmlElement("max-audit-gap-entries")]
        public int MaxAuditGapEntries { get; set; }

        [XmlElement("is-email-notification-enabled")]
        public bool IsEmailNotificationEnabled { get; set; }

        [XmlElement("is-snmp-enabled")]
        public bool IsSnmpEnabled { get; set; }

        [XmlElement("ldap-domain")]
        public string LdapDomain { get; set; }

        [XmlElement("proxy-server-port")]
        public int ProxyServerPort { get; set; }

        [XmlElement("secure-connection")]
        public bool SecureConnection { get; set; }

        [XmlElement("mail-account")]
        public string MailAccount { get; set; }

        [XmlElement("mail-server-address")]
        public string MailServerAddress { get; set; }

        [XmlElement("mail-server-port")]
        public int MailServerPort { get; set; }

        /// <summary>
        /// The element mode holds the server mode as a raw int; the property is named ServerMode
        /// but is not the ServerMode enum type.
        /// </summary>
        [XmlElement("mode")]
        public int ServerMode { get; set; }

        [XmlElement("use-proxy")]
        public bool UseProxy { get; set; }

        [XmlElement("proxy-server-address")]
        public string ProxyServerAddress { get; set; }

        [XmlElement("server-name")]
        public string ServerName { get; set; }
    }
}
