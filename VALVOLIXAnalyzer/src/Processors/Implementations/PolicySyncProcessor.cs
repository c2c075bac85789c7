/*
 * Compares a desired audit configuration with the live Windows settings and reports whether
 * anything differs. IsChanged checks three areas in order: audit subcategory policies read through
 * advapi32, directory audit rules and registry-key audit rules. It stops at the first difference.
 * For directories and keys only the audit rule for the World (Everyone) SID is inspected; its
 * inheritance and propagation flags must fit the configured scope, and it must carry the right of
 * every item marked Succeed. An exception while checking one item or path is logged and that entry
 * counts as unchanged, so the scan continues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

using VALVOLIX.Common.Extensions;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.Agent.AuditPolicy.Native;
using VALVOLIX.Contracts.Enums;

using Microsoft.Win32;

using NLog;


namespace VALVOLIX.Analyzer.Processors.Implementations
{
    public class PolicySyncProcessor : IPolicySyncProcessor
    {
        private const char BackSlashSymbol = '\\';
        private const char SlashSymbol = '/';
        /// <summary>
        /// IndexOf returns -1 when the character is absent, and SymbolNotFoundCode names that value
        /// for the registry path parsing.
        /// </summary>
        private const int SymbolNotFoundCode = -1;

        /// <summary>
        /// Maps an AuditPolicyItem type to the FileSystemRights or RegistryRights flag that must
        /// appear in the Everyone audit rule.
        /// </summary>
        private readonly FilePolicyProcessor filePolicyProcessor = new FilePolicyProcessor();
        private readonly Logger log = LogManager.GetLogger(typeof(PolicySyncProcessor).ToString());
        private readonly RegistryPolicyProcessor registryPolicyProcessor = new RegistryPolicyProcessor();


        public bool IsChanged(AuditPolicyInfo currentSettings)
        {
            return this.IsAnyCategoryChanged(currentSettings) || this.IsFileSystemChanged(currentSettings) || this.IsRegistryChanged(currentSettings);
        }


        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why the query failed. On success the
        /// API allocates the result buffer, which must be released with AuditFree.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AuditQuerySystemPolicy(IntPtr subCategoryGuids,
                                                          uint policyCount,
                                                          out IntPtr auditPolicy);

        [DllImport("advapi32.dll")]
        private static extern void AuditFree(IntPtr buffer);


        /// <summary>
        /// Parses the string with new Guid, so a malformed value throws FormatException before any
        /// native call.
        /// </summary>
        public AuditPolicyInformation GetSystemPolicy(string subCategoryGuid)
        {
            return this.GetSystemPolicy(new Guid(subCategoryGuid));
        }

        /// <summary>
        /// Returns the first audit rule whose identity resolves to the World SID, or null when the
        /// directory does not exist or has no such rule; IsFileSystemChanged treats null as a
        /// change. Rules come back as NTAccount names and are translated to SIDs, so the match does
        /// not depend on the localized account name.
        /// </summary>
        private FileSystemAuditRule GetAllFileSystemAuditRule(string controledPath)
        {
            AuthorizationRuleCollection rules = this.GetFileSystemAuditRules(controledPath);

            if (rules == null)
            {
                return null;
            }

            foreach (FileSystemAuditRule auditRule in rules)
            {
                if (auditRule.IdentityReference.Translate(typeof(SecurityIdentifier)) ==
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null))
                {
                    return auditRule;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the same World-SID search over a registry key's audit rules, with the key opened
        /// through ParseRegistryPath.
        /// </summary>
        private RegistryAuditRule GetAllRegistryAuditRule(string controledPath)
        {
            AuthorizationRuleCollection rules = this.GetRegistryAuditRules(controledPath);

            foreach (RegistryAuditRule auditRule in rules)
            {
                if (auditRule.IdentityReference.Translate(typeof(SecurityIdentifier)) ==
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null))
                {
                    return auditRule;
                }
            }

            return null;
        }

        /// <summary>
        /// Passing true twice includes both explicit and inherited rules, so an Everyone rule
        /// inherited from a parent folder also satisfies the check.
        /// </summary>
        private AuthorizationRuleCollection GetFileSystemAuditRules(string controledPath)
        {
            var directory = new DirectoryInfo(controledPath);

            if (!directory.Exists)
            {
                return null;
            }

            return directory.GetAccessControl(AccessControlSections.Audit).GetAuditRules(true,
                                                                                         true,
                                                                                         typeof(NTAccount));
        }

        private AuthorizationRuleCollection GetRegistryAuditRules(string controledPath)
        {
            // The using block disposes the key once the rules are read. The returned collection
            // remains usable after that.
            using (RegistryKey registryKey = this.ParseRegistryPath(controledPath))
            {
                return registryKey.GetAccessControl(AccessControlSections.Audit).GetAuditRules(true, true, typeof(NTAccount));
            }
        }

        /// <summary>
        /// Reads one subcategory's policy. The GUID is marshaled into unmanaged memory and queried
        /// with a count of 1, then PtrToStructure copies the result struct into managed memory
        /// before the native buffer is freed.
        /// </summary>
        private AuditPolicyInformation GetSystemPolicy(Guid subCategoryGuid)
        {
            IntPtr guidPtr = IntPtr.Zero;
            IntPtr auditPolicyPtr = IntPtr.Zero;

            try
            {
                // Convert managed guid to unmanaged guid object
                // Then convert unmanaged object to pointer
                guidPtr = Marshal.AllocHGlobal(Marshal.SizeOf(subCategoryGuid));
                Marshal.StructureToPtr(subCategoryGuid, guidPtr, false);

                // Get audit policy
                if (!AuditQuerySystemPolicy(guidPtr, 1, out auditPolicyPtr))
                {
                    // The Win32Exception carries the error code recorded through SetLastError, and
                    // the finally block still frees the GUID buffer.
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                AuditPolicyInformation policyInfo =
                    (AuditPolicyInformation)Marshal.PtrToStructure(auditPolicyPtr, typeof(AuditPolicyInformation));

                // Each pointer is reset to zero right after it is freed, so the finally block,
                // which frees only non-zero pointers, never frees it twice. On an exception the
                // finally block releases whatever is still held.
                AuditFree(auditPolicyPtr);
                auditPolicyPtr = IntPtr.Zero;

                Marshal.FreeHGlobal(guidPtr);
                guidPtr = IntPtr.Zero;

                return policyInfo;
            }
            finally
            {
                // Free audit policy pointer
                if (auditPolicyPtr != IntPtr.Zero)
                {
                    AuditFree(auditPolicyPtr);
                }

                // Free global pointer
                if (guidPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(guidPtr);
                }
            }
        }

        /// <summary>
        /// Stops at the first group reporting a change, so the policies of later groups are not
        /// queried.
        /// </summary>
        private bool IsAnyCategoryChanged(AuditPolicyInfo currentSettings)
        {
            return
                this.IsCategoryChanged(currentSettings.Authentication) ||
                this.IsCategoryChanged(currentSettings.DetailedTacking) ||
                this.IsCategoryChanged(currentSettings.LoginAndLogoff) ||
                this.IsCategoryChanged(currentSettings.ManageAccounts) ||
                this.IsCategoryChanged(currentSettings.ObjectAccess) ||
                this.IsCategoryChanged(currentSettings.System) ||
                this.IsCategoryChanged(currentSettings.Authentication) ||
                this.IsCategoryChanged(currentSettings.Authentication);
        }

        /// <summary>
        /// For each item, an enabled group requires the live Success flag to equal Succeed and the
        /// Failure flag to equal Denied, while a disabled group requires both flags off. Example:
        /// an enabled group with Succeed true and Denied false, against live Success|Failure, gives
        /// Failure != false and so a change. A query failure is logged and the loop moves to the
        /// next item.
        /// </summary>
        private bool IsCategoryChanged(AuditPolicyGroup categorySetting)
        {
            foreach (AuditPolicyItem auditPolicy in categorySetting.Items)
            {
                try
                {
                    AuditPolicyInformation current = this.GetSystemPolicy(auditPolicy.Type.GetCategory());

                    if (categorySetting.IsEnabled)
                    {
                        if (current.AuditingInformation.HasFlag(AuditPolicyInformationType.Success) !=
                            auditPolicy.Succeed ||
                            current.AuditingInformation.HasFlag(AuditPolicyInformationType.Failure) !=
                            auditPolicy.Denied)
                        {
                            return true;
                        }
                    }
                    else if (current.AuditingInformation.HasFlag(AuditPolicyInformationType.Success) ||
                             current.AuditingInformation.HasFlag(AuditPolicyInformationType.Failure))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    this.log.Error(ex, $"Category changes check failed. Audit policy type: {auditPolicy?.Type}.");
                }
            }

            return false;
        }

        /// <summary>
        /// Each configured path must have an Everyone audit rule, a matching subfolder scope and
        /// the right of every Succeed item. The first path that fails any of these returns true.
        /// </summary>
        private bool IsFileSystemChanged(AuditPolicyInfo currentSettings)
        {
            foreach (FileSystemAudit fileSystemAudit in currentSettings.FileSystem)
            {
                try
                {
                    FileSystemAuditRule allAuditRule = this.GetAllFileSystemAuditRule(fileSystemAudit.ControledPath);

                    if (allAuditRule == null)
                    {
                        return true;
                    }

                    if (this.IsIncludeSubFoldersChanged(fileSystemAudit.IncludeSubfolders, allAuditRule))
                    {
                        return true;
                    }

                    // Items with Succeed false are dropped here, so they never demand a right.
                    if (this.IsFileSystemPoliciesChanged(fileSystemAudit.Items.Where(x => x.Succeed).ToList(),
                                                         allAuditRule.FileSystemRights))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    this.log.Error(ex, $"File system changes check failed. Controlled path: {fileSystemAudit?.ControledPath}.");
                }
            }

            return false;
        }

        /// <summary>
        /// Only missing rights count; rights present in the rule but demanded by no item are
        /// ignored. HasFlag is true only when every bit of the wanted value is set.
        /// </summary>
        private bool IsFileSystemPoliciesChanged(List<AuditPolicyItem> items, FileSystemRights fileSystemRights)
        {
            foreach (AuditPolicyItem item in items)
            {
                if (!fileSystemRights.HasFlag(this.filePolicyProcessor.GetPolicyType(item.Type)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With subfolders included, the rule needs both ContainerInherit and ObjectInherit and no
        /// propagation flags. Without them, it needs ObjectInherit plus NoPropagateInherit, and an
        /// extra ContainerInherit is tolerated. Example: includeSubfolders false with flags
        /// ContainerInherit|ObjectInherit and NoPropagateInherit reports no change.
        /// </summary>
        private bool IsIncludeSubFoldersChanged(bool includeSubfolders, FileSystemAuditRule fileSystemAuditRule)
        {
            return includeSubfolders &&
                   (!fileSystemAuditRule.InheritanceFlags.HasFlag(InheritanceFlags.ContainerInherit) ||
                    !fileSystemAuditRule.InheritanceFlags.HasFlag(InheritanceFlags.ObjectInherit) ||
                    fileSystemAuditRule.PropagationFlags != PropagationFlags.None) ||
                   !includeSubfolders &&
                   (!fileSystemAuditRule.InheritanceFlags.HasFlag(InheritanceFlags.ObjectInherit) ||
                    !fileSystemAuditRule.PropagationFlags.HasFlag(PropagationFlags.NoPropagateInherit));
        }

        /// <summary>
        /// Each mode must show its own flag combination. OnlySubdirectories needs ContainerInherit with
        /// InheritOnly; IncludeSubdirectories needs both inherit flags together.
        /// </summary>
        private bool IsRegistryApplianceModeChanged(RegistryAuditApplianceMode mode, RegistryAuditRule allRegistryAuditRule)
        {
            // OnlyThisDirectory needs ObjectInherit with no propagation flags. Passing the
            // combined value to HasFlag demands both bits at once. A mode outside the three named
            // ones makes every clause false and reports no change.
            return mode == RegistryAuditApplianceMode.OnlySubdirectories &&
                   (!allRegistryAuditRule.InheritanceFlags.HasFlag(InheritanceFlags.ContainerInherit) ||
                    !allRegistryAuditRule.PropagationFlags.HasFlag(PropagationFlags.InheritOnly)) ||

                   mode == RegistryAuditApplianceMode.OnlyThisDirectory &&
                   (!allRegistryAuditRule.InheritanceFlags.HasFlag(InheritanceFlags.ObjectInherit) ||
                    allRegistryAuditRule.PropagationFlags != PropagationFlags.None)
                   ||

                   mode == RegistryAuditApplianceMode.IncludeSubdirectories &&
                   (!allRegistryAuditRule.InheritanceFlags.HasFlag(InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit) ||
                    allRegistryAuditRule.PropagationFlags != PropagationFlags.None);
        }

        /// <summary>
        /// Mirrors IsFileSystemChanged for registry paths: a missing Everyone rule, a mode mismatch
        /// or a missing Succeed right returns true at once. Exceptions are logged and that path is
        /// skipped.
        /// </summary>
        private bool IsRegistryChanged(AuditPolicyInfo currentSettings)
        {
            foreach (RegistryAudit registryAudit in currentSettings.Registry)
            {
                try
                {
                    RegistryAuditRule allRegistryAuditRule = this.GetAllRegistryAuditRule(registryAudit.ControledPath);

                    if (allRegistryAuditRule == null)
                    {
                        return true;
                    }

                    if (this.IsRegistryApplianceModeChanged(registryAudit.ApplianceMode, allRegistryAuditRule))
                    {
                        return true;
                    }

                    if (this.IsRegistryPoliciesChanged(registryAudit.Items.Where(x => x.Succeed).ToList(), allRegistryAuditRule.RegistryRights))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    this.log.Error(ex, $"Registry changes check failed. Controlled path: {registryAudit?.ControledPath}.");
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same subset check as IsFileSystemPoliciesChanged, against RegistryRights.
        /// </summary>
        private bool IsRegistryPoliciesChanged(List<AuditPolicyItem> items, RegistryRights registryRights)
        {
            foreach (AuditPolicyItem item in items)
            {
                if (!registryRights.HasFlag(this.registryPolicyProcessor.GetPolicyType(item.Type)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Splits at the first backslash and falls back to the first forward slash only when there
        /// is no backslash. Example: 'HKEY_LOCAL_MACHINE\SOFTWARE\X' gives slashIndex 18 and hive
        /// LocalMachine. Matching is exact and case-sensitive, so short forms such as 'HKLM' or
        /// lowercase names return null.
        /// </summary>
        private RegistryHive? ParseRegistryHive(string registryPath, out int slashIndex)
        {
            slashIndex = registryPath.IndexOf(BackSlashSymbol);

            if (slashIndex == SymbolNotFoundCode)
            {
                slashIndex = registryPath.IndexOf(SlashSymbol);
            }

            string hivePath = slashIndex == SymbolNotFoundCode ? registryPath : registryPath.Substring(0, slashIndex);

            switch (hivePath)
            {
                case "HKEY_CURRENT_CONFIG":
                    return RegistryHive.CurrentConfig;

                case "HKEY_CLASSES_ROOT":
                    return RegistryHive.ClassesRoot;

                case "HKEY_CURRENT_USER":
                    return RegistryHive.CurrentUser;

                case "HKEY_DYN_DATA":
                    return RegistryHive.DynData;

                case "HKEY_LOCAL_MACHINE":
                    return RegistryHive.LocalMachine;

                case "HKEY_PERFORMANCE_DATA":
                    return RegistryHive.PerformanceData;

                case "HKEY_USERS":
                    return RegistryHive.Users;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Opens the hive's base key in the default view. For a longer path it also opens the
        /// subkey with leading and trailing separators trimmed, so '\SOFTWARE\X' becomes
        /// 'SOFTWARE\X'. Returns null for an unknown hive. OpenSubKey opens read-only and returns
        /// null when the subkey is missing.
        /// </summary>
        private RegistryKey ParseRegistryPath(string registryPath)
        {
            int splitIndex;

            RegistryHive? hive = this.ParseRegistryHive(registryPath, out splitIndex);

            if (!hive.HasValue)
            {
                return null;
            }

            if (splitIndex != SymbolNotFoundCode)
            {
                return RegistryKey.OpenBaseKey(hive.Value, RegistryView.Default).
                                   OpenSubKey(registryPath.Substring(splitIndex).Trim(BackSlashSymbol).Trim(SlashSymbol));
            }

            return RegistryKey.OpenBaseKey(hive.Value, RegistryView.Default);
        }
    }
}
