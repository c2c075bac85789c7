/*
 * Serializable audit rule for one registry path, shaped like FileSystemAudit but with a
 * RegistryAuditApplianceMode in place of a subfolder flag.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    [DataContract]
    public class RegistryAudit
    {
        [DataMember(Name = "path")]
        public string ControledPath { get; set; }

        [DataMember(Name = "exc")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<string> ExceptionPaths { get; set; }

        /// <summary>
        /// Shares the "mode" key with FileSystemAudit.IncludeSubfolders, though the value type
        /// differs.
        /// </summary>
        [DataMember(Name = "mode")]
        public RegistryAuditApplianceMode ApplianceMode { get; set; }

        [DataMember(Name = "ii")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<AuditPolicyItem> Items { get; set; }
    }
}
