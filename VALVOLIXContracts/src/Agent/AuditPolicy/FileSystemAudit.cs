/*
 * Serializable audit rule for one file system path. It holds the path, a list of exception paths,
 * a subfolder flag and the audit items to apply.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    [DataContract]
    public class FileSystemAudit
    {
        [DataMember(Name = "path")]
        public string ControledPath { get; set; }

        [DataMember(Name = "exc")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<string> ExceptionPaths { get; set; }

        /// <summary>
        /// Serialized under "mode", the same key RegistryAudit uses for its
        /// RegistryAuditApplianceMode enum, but here the value is a bool.
        /// </summary>
        [DataMember(Name = "mode")]
        public bool IncludeSubfolders { get; set; }

        [DataMember(Name = "ii")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<AuditPolicyItem> Items { get; set; }
    }
}
