/*
 * Holds the agent's persisted settings as one flat object that is read from and written to an XML
 * file. Enum-like values such as Status are stored as plain ints, and callers convert them.
 */
using System;
using System.Xml.Serialization;
using VALVOLIX.Common.Keys;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.DataContracts;
using VALVOLIX.Contracts.Enums;

namespace VALVOLIX.Agent.Settings.Implementations
{
    ///<summary>
    ///    Настройки агента.
    ///</summary>
    public class AgentSettings : ObjectBase
    {
        public AuditPolicyInfo AuditPolicy { get; set; }

        public long ClientPlusRulesId { get; set; }

        public string ConnectionId { get; set; }

        public int CriticalAlertLevel { get; set; }

        public string HostId { get; set; }

        public bool IsActivated { get; set; }

        public bool IsAntivirusActivated { get; set; }

        public DateTime LastRulePackUpdate { get; set; }

        /// <summary>
        /// The XML element is named OrganizationToken, so a settings file must use that element
        /// name for this value to load. Renaming the property does not change the file format.
        /// </summary>
        [XmlElement("OrganizationToken")]
        public string OrganizationId { get; set; }

        public int PollPeriod { get; set; }

        public string RulesSetVersion { get; set; }

        public int SelfTestPeriod { get; set; }

        public string ServerAddress { get; set; }

        public int ServerPort { get; set; }

        public int Status { get; set; }
    }
}
