/*
 * Gathers a host's full audit policy under one Guid. Each event category is an AuditPolicyGroup.
 * File system and registry auditing are kept as lists of per-path rules instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    public class AuditPolicyInfo
    {
        /// <summary>
        /// The seven group properties match AuditPolicyItemGroupType members 1 to 7 by name.
        /// </summary>
        public AuditPolicyGroup Authentication { get; set; }

        public AuditPolicyGroup DetailedTacking { get; set; }

        /// <summary>
        /// FileSystem and Registry correspond to the FileAudit and Registry group types.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<FileSystemAudit> FileSystem { get; set; }

        public Guid Id { get; set; }

        public AuditPolicyGroup LoginAndLogoff { get; set; }

        public AuditPolicyGroup ManageAccounts { get; set; }

        public AuditPolicyGroup ObjectAccess { get; set; }

        public AuditPolicyGroup PowershellLogging { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<RegistryAudit> Registry { get; set; }

        public AuditPolicyGroup System { get; set; }
    }
}
