/*
 * Turns three items of an audit policy group into PowerShell logging settings under a policy
 * branch in the 32-bit view of HKLM: module logging, script block logging and transcription. Apply
 * opens or creates the PowerShell key and each of its subkeys through OpenSubKey. It then writes 1
 * or 0 according to the matching item's Succeed flag. Errors are logged, not thrown.
 */
using System;
using System.Linq;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using Microsoft.Win32;
using Helpers.Utils.Registry;
using NLog;

namespace VALVOLIX.Analyzer.Processors.Implementations
{
   public class PowerShellPolicyProcessor
   {
      #region [ private fields ]

      private readonly Logger log = NLog.LogManager.GetLogger(typeof(PowerShellPolicyProcessor).ToString());

      #endregion

      #region [ private methods ]

      /// <summary>
      /// Opens the subkey writable when its name is among root's subkey names, and creates it
      /// otherwise. Any failure, including a null root, is logged and returns null, so every caller
      /// checks for null.
      /// </summary>
      private RegistryKey OpenSubKey(RegistryKey root, string subkey)
      {
         try
         {
            return root.GetSubKeyNames().Contains(subkey) ? root.OpenSubKey(subkey, true) : root.CreateSubKey(subkey);
         }
         catch
         {
            this.log.Error("Can't create registry branch for key: {0}.", subkey);
            return null;
         }
      }

      #endregion

      #region [ public methods ]

      public void Apply(AuditPolicyGroup newPolicy)
      {
         try
         {
            var keyName = "PowerShell";
            var powershellRoot = RegistryHelper.GetKey(@"HKLM\SOFTWARE\Wow6432Node\Policies\Microsoft\Windows\");
            var powershellRegKey = this.OpenSubKey(powershellRoot, keyName);
            if (powershellRegKey == null)
            {
               this.log.Error($"Can't set registry key for PowerShell.");
               return;
            }
            var moduleLoggingKey = this.OpenSubKey(powershellRegKey, "ModuleLogging");
            if (moduleLoggingKey != null)
            {
               // First throws when the group lacks this item type. The outer catch logs it and
               // skips the remaining sections, but values already written stay.
               var succeed = newPolicy.Items.First(x => x.Type == AuditPolicyItemType.PowershellModulesLog).Succeed;
               moduleLoggingKey.SetValue("EnableModuleLogging", succeed ? 1 : 0);
               // ModuleNames is opened under ModuleLogging, and its "*" value is written whether
               // logging was turned on or off.
               moduleLoggingKey = this.OpenSubKey(moduleLoggingKey, "ModuleNames");
               moduleLoggingKey?.SetValue("*", "*");
            }
            var scriptBlockLogging = this.OpenSubKey(powershellRegKey, "ScriptBlockLogging");
            if (scriptBlockLogging != null)
            {
               var succeed = newPolicy.Items.First(x => x.Type == AuditPolicyItemType.RegisterPowershellScenario).Succeed;
               scriptBlockLogging.SetValue("EnableScriptBlockLogging", succeed ? 1 : 0);
               scriptBlockLogging.SetValue("EnableScriptBlockInvocationLogging", succeed ? 1 : 0);
            }
            var transcriptionLogging = this.OpenSubKey(powershellRegKey, "Transcription");
            if (transcriptionLogging != null)
            {
               var succeed = newPolicy.Items.First(x => x.Type == AuditPolicyItemType.PowershellTranscription).Succeed;
               transcriptionLogging.SetValue("EnableTranscripting", succeed ? 1 : 0);
               transcriptionLogging.SetValue("EnableInvocationHeader", succeed ? 1 : 0);
               transcriptionLogging.SetValue("OutputDirectory", string.Empty);
            }
         }
         catch (Exception ex)
         {
            this.log.Error(ex);
         }
      }

      #endregion
   }
}
