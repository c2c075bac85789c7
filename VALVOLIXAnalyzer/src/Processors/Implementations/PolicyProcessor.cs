using System;
using VALVOLIX.Analyzer.Processors;
using VALVOLIX.Analyzer.Agent.Command.Implementations;
using VALVOLIX.Common.Extensions;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using Microsoft.Win32;
using NLog;

namespace VALVOLIX.Analyzer.Processors.Implementations
{
    /// <summary>
    /// Процессор политик аудита.
    /// </summary>
    public class PolicyProcessor : IPolicyProcessor
    {
        /// <summary>
        /// Десригция действия "отключить".
        /// </summary>
        private const string Disable = "DISABLE";

        /// <summary>
        /// Дескриптор действия "включить".
        /// </summary>
        private const string Enable = "ENABLE";

        private readonly Logger log = LogManager.GetLogger(typeof (PolicyProcessor).ToString());

        /// <summary>
        /// Процессор аудита независимо от объекта файловой системы
        /// </summary>
        private readonly FilePolicyProcessor filePolicyProcessor = new FilePolicyProcessor();

        /// <summary>
        /// Процессор журнала аудит Powershell
        /// </summary>
        private readonly PowerShellPolicyProcessor powerShellPolicyProcessor = new PowerShellPolicyProcessor();

        /// <summary>
        /// Процессор групповых политик аудита реестра
        /// </summary>
        private readonly RegistryPolicyProcessor registryPolicyProcessor = new RegistryPolicyProcessor();

        /// <summary>
        /// Задает политику аудита.
        /// </summary>
        /// <param name="current">Текущая политика аудита.</param>
        /// <param name="newPolicy">Новая политика аудита.</param>
        public void Apply(AuditPolicyInfo current, AuditPolicyInfo newPolicy)
        {
            // Each item runs one auditpol command. The categories are set before the file,
            // registry and PowerShell settings.
            ApplySimplePolicy(newPolicy.Authentication);
            ApplySimplePolicy(newPolicy.LoginAndLogoff);
            ApplySimplePolicy(newPolicy.ManageAccounts);
            ApplySimplePolicy(newPolicy.System);
            ApplySimplePolicy(newPolicy.ObjectAccess);
            ApplyProcessPolicy(newPolicy.DetailedTacking);
            // Removable storage and central policy are always enabled for success, whatever the
            // policy says. Their failure setting is left as it is.
            ApplySpecialPolicy();

            // On first use current may be null. The null is passed on, and FilePolicyProcessor
            // treats it as an empty old policy.
            filePolicyProcessor.Apply(current?.FileSystem, newPolicy.FileSystem);
            registryPolicyProcessor.Apply(current?.Registry, newPolicy.Registry);
            // The PowerShell handler receives only the new settings.
            powerShellPolicyProcessor.Apply(newPolicy.PowershellLogging);
        }

        /// <summary>
        /// Задает политику аудита для процесса.
        /// </summary>
        /// <param name="policy">Новая политика аудита.</param>
        private void ApplyProcessPolicy(AuditPolicyGroup policy)
        {
            var executor = new CmdExecutor();

            foreach (var item in policy.Items)
            {
                // For example, Succeed = true and Denied = false give "/SUCCESS:ENABLE
                // /FAILURE:DISABLE".
                var command = $"AUDITPOL /SET /SUBCATEGORY:\"{item.Type.GetCategory()}\" /SUCCESS:{(item.Succeed ? Enable : Disable)} /FAILURE:{(item.Denied ? Enable : Disable)}";
                // The command output is only logged at debug level. Nothing here checks whether
                // the command succeeded.
                log.Debug(executor.Run(command));

                try
                {
                    // This is written once per item, so the last item's Succeed decides whether
                    // process creation events include the command line. GetKey creates the key
                    // when it is absent.
                    using (var key = GetKey("HKLM\\Software\\Microsoft\\Windows\\CurrentVersion\\Policies\\System\\Audit\\"))
                    {
                        key.SetValue("ProcessCreationIncludeCmdLine_Enabled", item.Succeed ? 1 : 0);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Задает политику аудита.
        /// </summary>
        /// <param name="policy">Новая политика аудита.</param>
        private void ApplySimplePolicy(AuditPolicyGroup policy)
        {
            var executor = new CmdExecutor();

            foreach (var item in policy.Items)
            {
                var command = $"AUDITPOL /SET /SUBCATEGORY:\"{item.Type.GetCategory()}\" /SUCCESS:{(item.Succeed ? Enable : Disable)} /FAILURE:{(item.Denied ? Enable : Disable)}";
                // The result is only logged, and a failing subcategory does not stop the loop.
                log.Debug(executor.Run(command));
            }
        }

        /// <summary>
        /// Применяет специальные политики аудита.
        /// </summary>
        private void ApplySpecialPolicy()
        {
            var executor = new CmdExecutor();

            var items = new[] { AuditPolicyItemType.Removable, AuditPolicyItemType.Central };
            foreach (var item in items)
            {
                var command = $"AUDITPOL /SET /SUBCATEGORY:\"{item.GetCategory()}\" /SUCCESS:{Enable} ";
                log.Debug(executor.Run(command));
            }
        }

        /// <summary>
        /// Возвращает объект RegitsryKey
        /// </summary>
        private RegistryKey GetKey(string path)
        {
            if (path.ToUpper().StartsWith("HKLM"))
            {
                // Using the 64-bit view on a 64-bit OS keeps a 32-bit process from being
                // redirected to WOW6432Node.
                var regView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regView))
                {
                    // Key names are case-insensitive, so upper-casing the path is harmless. The
                    // key is opened writable, and created if it does not exist.
                    return registryKey.CreateSubKey(path.ToUpper().Replace(@"HKLM\", string.Empty));
                }
            }

            // Paths under any hive other than HKLM give null.
            return null;
        }
    }
}
