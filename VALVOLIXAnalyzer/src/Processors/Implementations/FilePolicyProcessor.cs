/*
 * Reconciles directory audit rules for the Everyone group with a new list of file-system audit
 * policies, matching old and new entries by ControledPath. Apply removes rules for paths that
 * disappeared and adds rules for new paths. For paths whose settings changed, it removes the old
 * rule before adding the new one. Adding maps each succeeded policy item to FileSystemRights,
 * combines them into one success-only audit rule and writes it to the directory's audit section,
 * then purges Everyone rules on each exception path. Errors are logged by Apply and stop the
 * remaining steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using VALVOLIX.Common.Helpers;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using NLog;

namespace VALVOLIX.Analyzer.Processors.Implementations
{
    /// <summary>
    /// Обработчик политики аудита файлов и директорий.
    /// </summary>
    public class FilePolicyProcessor
    {
        private readonly Logger log = LogManager.GetLogger(typeof(FilePolicyProcessor).ToString());

        /// <summary>
        /// Задает политику аудита для файлов и папок.
        /// </summary>
        /// <param name="oldPolicy">Старая политика.</param>
        /// <param name="newPolicy">Новая политика.</param>
        public void Apply(List<FileSystemAudit> oldPolicy, List<FileSystemAudit> newPolicy)
        {
            try
            {
                log.Debug("Applying new audit policies - started.");

                // A null old policy is treated as empty, so every new entry is added and nothing
                // is removed.
                if (oldPolicy == null)
                {
                    oldPolicy = new List<FileSystemAudit>();
                }

                // All rules are created and purged for the Everyone SID, so RemoveRule clears any
                // Everyone audit rule on a directory, including ones not added by this class.
                var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                // Поиск удаленных политик и удаление старых правил аудита.
                foreach (var item in oldPolicy.Where(x => newPolicy.All(y => y.ControledPath != x.ControledPath)).ToList())
                {
                    // Paths are compared with string equality, which is case-sensitive, so the
                    // same directory written with different case counts as removed and added.
                    RemoveRule(item, everyone);
                }

                // Поиск новых политик и добавление новых правил аудита.
                foreach (var item in newPolicy.Where(x => oldPolicy.All(y => y.ControledPath != x.ControledPath)).ToList())
                {
                    AddRule(item, everyone);
                }

                // Поиск измененных политик.
                var modifyNewAudit = newPolicy.Where(x => oldPolicy.Any(y => y.ControledPath == x.ControledPath && !AuditPolicyHelper.IsEquals(x, y))).ToList();

                // Отсуствуют измененные политики.
                if (modifyNewAudit.Count == 0)
                {
                    // Returning here skips only the change handling: the removals and additions
                    // above have already been written.
                    log.Debug("Applying new audit policies - returned. New policies not found.");
                    return;
                }

                // Удаление измененного правила.
                foreach (var item in oldPolicy.Where(x => modifyNewAudit.Any(y => y.ControledPath == x.ControledPath)).ToList())
                {
                    // Old rules are purged before the changed ones are added, because RemoveRule
                    // wipes every Everyone rule on the path and would otherwise remove the new
                    // rule too.
                    RemoveRule(item, everyone);
                }

                // Добавление измененного правила.
                foreach (var item in modifyNewAudit)
                {
                    AddRule(item, everyone);
                }

                log.Debug("Applying new audit policies - finished. Policies are applied.");
            }
            catch (Exception ex)
            {
                // Changes already written to directories before an exception stay in place;
                // nothing is rolled back.
                log.Error(ex);
            }
        }

        /// <summary>
        /// Определяет тип правила.
        /// </summary>
        /// <param name="policyType">Политика аудита.</param>
        /// <returns>Тип аудита.</returns>
        public FileSystemRights GetPolicyType(AuditPolicyItemType policyType)
        {
            // Synchronize is the result for any type not listed below, and it then adds only that
            // bit to the combined rights.
            var type = FileSystemRights.Synchronize;

            switch (policyType)
            {
                case AuditPolicyItemType.FullAccess:
                    type = FileSystemRights.FullControl;
                    break;
                case AuditPolicyItemType.TraverseAndExecution:
                    type = FileSystemRights.ExecuteFile;
                    break;
                case AuditPolicyItemType.ListDir:
                    type = FileSystemRights.ReadData;
                    break;
                case AuditPolicyItemType.ReadAttributes:
                    type = FileSystemRights.ReadAttributes;
                    break;
                case AuditPolicyItemType.ReadExtraAttributes:
                    type = FileSystemRights.ReadExtendedAttributes;
                    break;
                case AuditPolicyItemType.CreateWriteFiles:
                    type = FileSystemRights.WriteData;
                    break;
                case AuditPolicyItemType.CreateDirsRewriteFiles:
                    type = FileSystemRights.AppendData;
                    break;
                case AuditPolicyItemType.WriteAttributes:
                    type = FileSystemRights.WriteAttributes;
                    break;
                case AuditPolicyItemType.WriteExtraAttributes:
                    type = FileSystemRights.WriteExtendedAttributes;
                    break;
                case AuditPolicyItemType.Delete:
                    type = FileSystemRights.Delete;
                    break;
                case AuditPolicyItemType.DeleteDirsAndFiles:
                    type = FileSystemRights.DeleteSubdirectoriesAndFiles;
                    break;
                case AuditPolicyItemType.ReadPermissions:
                    type = FileSystemRights.ReadPermissions;
                    break;
                case AuditPolicyItemType.ChangeOwner:
                    type = FileSystemRights.TakeOwnership;
                    break;
                case AuditPolicyItemType.ChangePermissions:
                    type = FileSystemRights.ChangePermissions;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Задает правило аудита.
        /// </summary>
        /// <param name="fileSystemAudit">Политика аудита для файла или каталога.</param>
        /// <param name="everyone">Группа безопасности.</param>
        private void AddRule(FileSystemAudit fileSystemAudit, SecurityIdentifier everyone)
        {
            log.Debug($"Add audit rule started: {fileSystemAudit.ControledPath}.");

            // Only existing directories are handled; a path to a file or a missing path makes
            // Directory.Exists false, and the entry is skipped.
            if (!Directory.Exists(fileSystemAudit.ControledPath))
            {
                log.Debug($"Add audit rule returned, directory not found: {fileSystemAudit.ControledPath}");
                return;
            }

            var security = Directory.GetAccessControl(fileSystemAudit.ControledPath, AccessControlSections.Audit);

            // Only items flagged Succeed count, and the rule is created with AuditFlags.Success,
            // so Denied settings on the items do not affect directory auditing.
            var rights = GetFileRights(fileSystemAudit.Items.Where(x => x.Succeed).ToList());
            if (!rights.HasValue)
            {
                log.Debug($"Add audit rule returned, rights not found: {fileSystemAudit.ControledPath}");
                return;
            }

            // With IncludeSubfolders the rule is inherited by subfolders and files at every depth;
            // without it, ObjectInherit with NoPropagateInherit limits it to the directory and the
            // files directly inside it.
            security.AddAuditRule(new FileSystemAuditRule(everyone, rights.Value, 
                fileSystemAudit.IncludeSubfolders ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.ObjectInherit, 
                fileSystemAudit.IncludeSubfolders ? PropagationFlags.None : PropagationFlags.NoPropagateInherit, AuditFlags.Success));

            SetAccessToDirectory(fileSystemAudit, security);

            // Удаление запрещенных объектов из под политики аудита.
            foreach (var item in fileSystemAudit.ExceptionPaths)
            {
                // RemoveRule reads only ControledPath, so the copied Items and IncludeSubfolders
                // do not change what is purged; each exception directory loses all its Everyone
                // audit rules.
                var resultItem = new FileSystemAudit {ControledPath = item, IncludeSubfolders = false, Items = fileSystemAudit.Items};
                RemoveRule(resultItem, everyone);
            }

            log.Debug($"Add audit rule finished: {fileSystemAudit.ControledPath}");
        }

        /// <summary>
        /// Генерирует права с учетом прав каждой отдельной политики.
        /// </summary>
        /// <param name="policyItems">Политика.</param>
        /// <returns>Права.</returns>
        private FileSystemRights? GetFileRights(List<AuditPolicyItem> policyItems)
        {
            var rights = policyItems.Select(x => GetPolicyType(x.Type)).ToList();
            if (rights.Count == 0)
            {
                // Null means no succeeded items remain, which AddRule treats as nothing to add.
                return null;
            }

            // Seeding with the first value and then ORing every value, the first included, gives
            // the union of the rights. Example: ReadAttributes and WriteAttributes give
            // ReadAttributes | WriteAttributes.
            var result = rights.First();
            foreach (var item in rights)
            {
                result |= item;
            }

            return result;
        }

        /// <summary>
        /// Удаляет правило аудита.
        /// </summary>
        /// <param name="item">Политика аудита.</param>
        /// <param name="everyone">Группа безопасности.</param>
        private void RemoveRule(FileSystemAudit item, SecurityIdentifier everyone)
        {
            // Если директория не существует, то выходим.
            if (!Directory.Exists(item.ControledPath))
            {
                // A missing directory is skipped silently, unlike in AddRule, which logs it.
                return;
            }

            var security = Directory.GetAccessControl(item.ControledPath, AccessControlSections.Audit);
            // Every audit rule for Everyone is removed whatever its rights or inheritance, not
            // only the one AddRule created.
            security.PurgeAuditRules(everyone);

            SetAccessToDirectory(item, security);
        }

        /// <summary>
        /// Обновляет права доступа на папку.
        /// </summary>
        /// <param name="fileSystemAudit">Данные о политики.</param>
        /// <param name="security">Разрешения на папку.</param>
        private void SetAccessToDirectory(FileSystemAudit fileSystemAudit, DirectorySecurity security)
        {
            log.Debug($"Set access to directory started: {fileSystemAudit.ControledPath}");
            // The modified security object is written back here; exceptions from this call reach
            // Apply's handler.
            Directory.SetAccessControl(fileSystemAudit.ControledPath, security);
            log.Debug($"Set access to directory finished: {fileSystemAudit.ControledPath}");
        }
    }
}
