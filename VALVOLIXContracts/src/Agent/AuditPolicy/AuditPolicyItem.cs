/*
 * One audit setting: the AuditPolicyItemType it targets, with Succeed and Denied flags serialized
 * under one-letter keys.
 */
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    [DataContract]
    public class AuditPolicyItem
    {
        [DataMember(Name = "d")]
        public bool Denied { get; set; }

        [DataMember(Name = "s")]
        public bool Succeed { get; set; }

        [DataMember(Name = "t")]
        public AuditPolicyItemType Type { get; set; }
    }
}
