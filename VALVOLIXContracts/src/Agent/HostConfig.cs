/*
 * Data contract describing one host's configuration. It holds the host Guid, activation state and
 * HostStatus, audit policy and rule set version. It also holds an alert level, poll and self-test
 * periods, and server time with a sync flag.
 */
using System;
using System.Runtime.Serialization;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.Enums;

namespace VALVOLIX.Contracts.Agent
{
    [DataContract]
    public class HostConfig
    {
        [DataMember(Name = "policy")]
        public AuditPolicyInfo AuditPolicy { get; set; }

        [DataMember(Name = "level")]
        public int CriticalAlertLevel { get; set; }

        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "active")]
        public bool IsActivated { get; set; }

        [DataMember(Name = "period")]
        public int PollPeriod { get; set; }

        [DataMember(Name = "ruleversion")]
        public string RulesSetVersion { get; set; }

        /// <summary>
        /// The serialized key "sefttest" must match exactly on both ends, so changing the string
        /// breaks reading of existing data.
        /// </summary>
        [DataMember(Name = "sefttest")]
        public int SelfTestPeriod { get; set; }

        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue rather than absent.
        /// </summary>
        [DataMember(Name = "time")]
        public DateTime ServerTime { get; set; }

        [DataMember(Name = "timesync")]
        public bool ServerTimeSync { get; set; }

        [DataMember(Name = "status")]
        public HostStatus Status { get; set; }
    }
}
