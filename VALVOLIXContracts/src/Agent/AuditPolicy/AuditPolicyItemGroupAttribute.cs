/*
 * Attribute for tagging any code element with an AuditPolicyItemGroupType, which is set by the
 * constructor and cannot be changed outside the class.
 */
using System;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    [AttributeUsage(AttributeTargets.All)]
    public class AuditPolicyItemGroupAttribute:Attribute
    {
        public AuditPolicyItemGroupAttribute(AuditPolicyItemGroupType group)
        {
            Group = group;
        }

        public AuditPolicyItemGroupType Group { get; private set; }
    }
}
