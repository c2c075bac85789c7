/*
 * Data contract that pairs a list of audit policy items with one enabled flag covering the whole
 * group.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    [DataContract]
    public class AuditPolicyGroup
    {
        /// <summary>
        /// Has no initializer, so it stays null until assigned or deserialized.
        /// </summary>
        [DataMember(Name = "ii")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<AuditPolicyItem> Items { get; set; }

        [DataMember(Name = "e")]
        public bool IsEnabled { get; set; }
    }
}
