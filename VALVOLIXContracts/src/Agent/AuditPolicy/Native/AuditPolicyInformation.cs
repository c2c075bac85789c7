/*
 * Struct laid out sequentially for interop with unmanaged code: a subcategory Guid, an
 * AuditPolicyInformationType value, then a category Guid. Field order fixes the memory layout, so
 * reordering changes what native code reads.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using VALVOLIX.Contracts.Enums;

namespace VALVOLIX.Contracts.Agent.AuditPolicy.Native
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable")]
    public struct AuditPolicyInformation
    {
        // ReSharper disable NotAccessedField.Local
        public Guid AuditSubCategoryGuid;
        public AuditPolicyInformationType AuditingInformation;
        public Guid AuditCategoryGuid;
        // ReSharper restore NotAccessedField.Local
    }
}
