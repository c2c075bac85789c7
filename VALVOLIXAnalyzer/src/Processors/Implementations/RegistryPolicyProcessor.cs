/*
 * Keeps Success audit rules for the Everyone SID on registry keys in step with a new list of
 * RegistryAudit entries, matched to the old list by ControledPath. Apply purges keys whose path
 * left the list and adds rules for new paths. For shared paths that IsEquals reports as changed,
 * it purges and then re-adds. AddRule turns the entry's succeeded items into one RegistryRights
 * mask through GetPolicyType and GetRegistryRights, and turns its ApplianceMode into inheritance
 * flags through GetFlags. Each rule change reads the key's audit section, edits it and writes it
 * back; errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using VALVOLIX.Common.Helpers;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using Microsoft.Win32;
using Helpers.Utils.Registry;
using NLog;

namespace VALVOLIX.Analyzer.Processors.Implementations
{
   public class RegistryPolicyProcessor
   {
      #region [ private fields ]

      private readonly Logger log = NLog.LogManager.GetLogger(typeof(RegistryPolicyProcessor).ToString());

      #endregion

      #region [ private methods ]

      /// <summary>
      /// Leaves the key unchanged when it can't be found or when no item has Succeed set. After the
      /// rule is written, every Everyone audit rule set directly on each exception path is purged,
      /// including any set there before.
      /// </summary>
      private void AddRule(RegistryAudit registryAudit, SecurityIdentifier everyone)
      {
         try
         {
            var registryKey = RegistryHelper.GetKey(registryAudit.ControledPath);
            if(registryKey == null)
               return;
            RegistrySecurity oldRegistrySecurity = registryKey.GetAccessControl(AccessControlSections.Audit);
            var newRegistryRights = this.GetRegistryRights(registryAudit.Items.Where(x => x.Succeed).ToList());
            if (!newRegistryRights.HasValue)
               return;
            var flags = this.GetFlags(registryAudit.ApplianceMode);
            // The Success audit rule for Everyone is added to the key's current audit rules.
            oldRegistrySecurity.AddAuditRule(new RegistryAuditRule(everyone, newRegistryRights.Value, flags.Item1, flags.Item2, AuditFlags.Success));
            this.SetAccessControlToKey(registryKey, oldRegistrySecurity);
            foreach (var exceptionPath in registryAudit.ExceptionPaths)
            {
               this.RemoveRule(new RegistryAudit { ControledPath = exceptionPath, ApplianceMode = RegistryAuditApplianceMode.OnlyThisDirectory, Items = registryAudit.Items }, everyone);
            }
         }
         catch(Exception e)
         {
            this.log.Error(e);
         }
      }

      /// <summary>
      /// Maps the appliance mode to the rule's inheritance: OnlySubdirectories and
      /// OnlyThisDirectory get fixed pairs. Any other mode inherits to subkeys and values with no
      /// propagation limit, so it covers the key and everything under it.
      /// </summary>
      private Tuple<InheritanceFlags, PropagationFlags> GetFlags(RegistryAuditApplianceMode mode)
      {
         // OnlySubdirectories is inherited by subkeys but not applied to the key itself.
         if (mode == RegistryAuditApplianceMode.OnlySubdirectories)
         {
            return new Tuple<InheritanceFlags, PropagationFlags>(InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly);
         }
         if (mode == RegistryAuditApplianceMode.OnlyThisDirectory)
         {
            return new Tuple<InheritanceFlags, PropagationFlags>(InheritanceFlags.ObjectInherit, PropagationFlags.None);
         }
         return new Tuple<InheritanceFlags, PropagationFlags>(InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None);
      }

      /// <summary>
      /// ORs the rights of every item into one mask; the first element is ORed in twice, which has
      /// no effect. For example, ReadRegistryValue and WriteRegistryValue give QueryValues |
      /// SetValue. An empty list gives null, which AddRule treats as nothing to add.
      /// </summary>
      private RegistryRights? GetRegistryRights(List<AuditPolicyItem> policyItems)
      {
         var rights = policyItems.Select(x => this.GetPolicyType(x.Type)).ToList();
         if (rights.Count == 0)
            return null;
         var result = rights.First();
         foreach (var registryRights in rights)
         {
            result = result | registryRights;
         }
         return result;
      }

      /// <summary>
      /// Only ControledPath is used: every Everyone audit rule on the key is purged, whatever the
      /// entry's mode or items.
      /// </summary>
      private void RemoveRule(RegistryAudit item, SecurityIdentifier everyone)
      {
         try
         {
            var registryKey = RegistryHelper.GetKey(item.ControledPath);
            if (registryKey == null)
               return;
            RegistrySecurity oldRegistrySecurity = registryKey.GetAccessControl(AccessControlSections.Audit);
            // Purges the Everyone audit rules from the key's current ones; the others stay.
            oldRegistrySecurity.PurgeAuditRules(everyone);
            this.SetAccessControlToKey(registryKey, oldRegistrySecurity);
         }
         catch (Exception ex)
         {
            this.log.Error(ex);
         }
      }

      private void SetAccessControlToKey(RegistryKey key, RegistrySecurity security)
      {
         key.SetAccessControl(security);
      }

      #endregion

      #region [ public methods ]

      /// <summary>
      /// A null oldPolicy counts as empty, while a null newPolicy throws and is logged. Paths are
      /// compared as exact strings.
      /// </summary>
      public void Apply(List<RegistryAudit> oldPolicy, List<RegistryAudit> newPolicy)
      {
         try
         {
            // WorldSid is the Everyone group, and every rule added or purged here uses this one
            // identity.
            SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            oldPolicy = oldPolicy ?? new List<RegistryAudit>();
            foreach (var registryAuditForRemove in oldPolicy.Where(x => newPolicy.All(y => y.ControledPath != x.ControledPath)).ToList())
            {
               this.RemoveRule(registryAuditForRemove, everyone);
            }
            foreach (var registryAuditForAdd in newPolicy.Where(x => oldPolicy.All(y => y.ControledPath != x.ControledPath)).ToList())
            {
               this.AddRule(registryAuditForAdd, everyone);
            }
            // A new entry counts as modified when IsEquals fails against an old entry with the same
            // path. Its old entries with the same path are purged, then it is re-added.
            var modifyNewAudit = newPolicy.Where(x => oldPolicy.Any(y => y.ControledPath == x.ControledPath && !AuditPolicyHelper.IsEquals(x, y))).ToList();
            if (modifyNewAudit.Count == 0)
               return;
            // Purging must come before adding, because RemoveRule drops every Everyone rule on the
            // key, so the other order would erase the rule just added.
            foreach (var oldItem in oldPolicy.Where(x => modifyNewAudit.Any(y => y.ControledPath == x.ControledPath)).ToList())
            {
               this.RemoveRule(oldItem, everyone);
            }
            foreach (var newItem in modifyNewAudit)
            {
               this.AddRule(newItem, everyone);
            }
         }
         catch (Exception e)
         {
            this.log.Error(e);
         }
      }

      /// <summary>
      /// Maps one item type to one RegistryRights flag. Any type without its own case, such as the
      /// PowerShell ones, yields ReadPermissions.
      /// </summary>
      public RegistryRights GetPolicyType(AuditPolicyItemType policyType)
      {
         switch (policyType)
         {
            case AuditPolicyItemType.FullRegistryAccess:
               return RegistryRights.FullControl;
            case AuditPolicyItemType.ReadRegistryValue:
               return RegistryRights.QueryValues;
            case AuditPolicyItemType.WriteRegistryValue:
               return RegistryRights.SetValue;
            case AuditPolicyItemType.CreateRegistryHive:
               return RegistryRights.CreateSubKey;
            case AuditPolicyItemType.ReadRegistryHives:
               return RegistryRights.EnumerateSubKeys;
            case AuditPolicyItemType.NotifyRegistry:
               return RegistryRights.Notify;
            case AuditPolicyItemType.CreateRegistryLink:
               return RegistryRights.CreateLink;
            case AuditPolicyItemType.DeleteRegistryElement:
               return RegistryRights.Delete;
            case AuditPolicyItemType.WriteRegistryDac:
               return RegistryRights.ChangePermissions;
            case AuditPolicyItemType.ChangeRegistryElementOwner:
               return RegistryRights.TakeOwnership;
            default:
               return RegistryRights.ReadPermissions;
         }
      }

      #endregion
   }
}
