/*
 * Defines the audit policy items as an enum with explicit, sparse integer values. Members carry up
 * to three attributes: a group from AuditPolicyItemGroupType, a resource key for a localized
 * description, and a Category string from System.ComponentModel. Code that reads these attributes
 * can map an item to its group, display text and Category. It gets nothing for any attribute a
 * member lacks. Values are laid out in blocks, so a new member needs an explicit value that falls
 * in its block's free range and does not collide with another.
 */
using System.ComponentModel;
using Attributes = VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Agent.AuditPolicy
{
    /// <summary>
    /// Перечисление для Контроля выполнения политик безопасности
    /// </summary>
    public enum AuditPolicyItemType
    {
        /// <summary>
        /// Default value 0, which an unset AuditPolicyItem.Type holds. It carries no group or
        /// Category attribute.
        /// </summary>
        [Attributes.ContractResourcesLocalizedDescription("Unknown_AuditPolicyItemType")]
        Unknown = 0,

        /// <summary>
        /// Item values follow their group: (group - 1) * 10 + n for groups 1 to 7, so
        /// CredetialsVerification, the first item in Authentication (1), is 1. Both names and
        /// numbers travel in AuditPolicyItem.Type, so keep them stable.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Authentication)]
        [Attributes.ContractResourcesLocalizedDescription("CredentialsVerification_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        CredetialsVerification = 1,

        /// <summary>
        /// Value 2, the second Authentication item. Its Category string appears nowhere else in the
        /// enum, unlike the one CredetialsVerification shares with the PowerShell, file and
        /// registry items.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Authentication)]
        [Attributes.ContractResourcesLocalizedDescription("Kerberos_AuditPolicyItemType")]
        [Category("{0CCE9242-69AE-11D9-BED3-505054503030}")]
        Kerberos = 2,

        /// <summary>
        /// Value 3 closes the Authentication block, leaving 4 to 10 free. A new Authentication item
        /// can take 4 without shifting any other member.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Authentication)]
        [Attributes.ContractResourcesLocalizedDescription("KerberosTickets_AuditPolicyItemType")]
        [Category("{0CCE9240-69AE-11D9-BED3-505054503030}")]
        KerberosTickets = 3,

        /// <summary>
        /// ManageAccounts is group 2, so its items start at 11.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.ManageAccounts)]
        [Attributes.ContractResourcesLocalizedDescription("ManageSecurityGroups_AuditPolicyItemType")]
        [Category("{0CCE9237-69AE-11D9-BED3-505054503030}")]
        ManageSecurityGroups = 11,

        /// <summary>
        /// Value 12. Description keys are literal strings shaped as the member name plus
        /// _AuditPolicyItemType. Renaming a member leaves its key unchanged, so the two must be
        /// edited together to stay matched.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.ManageAccounts)]
        [Attributes.ContractResourcesLocalizedDescription("ManageComputerAccounts_AuditPolicyItemType")]
        [Category("{0CCE9236-69AE-11D9-BED3-505054503030}")]
        ManageComputerAccounts = 12,

        /// <summary>
        /// Value 13. In this block the Category strings descend while the values ascend, so sorting
        /// by Category does not give the order that sorting by value gives.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.ManageAccounts)]
        [Attributes.ContractResourcesLocalizedDescription("ManageUserAccounts_AuditPolicyItemType")]
        [Category("{0CCE9235-69AE-11D9-BED3-505054503030}")]
        ManageUserAccounts = 13,

        /// <summary>
        /// The only DetailedTacking item. Its attributes are listed in a different order, which has
        /// no effect.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.DetailedTacking)]
        [Category("{0CCE922B-69AE-11D9-BED3-505054503030}")]
        [Attributes.ContractResourcesLocalizedDescription("ProcessCreationDetailedTacking_AuditPolicyItemType")]
        ProcessCreationDetailedTacking = 21,

        /// <summary>
        /// LoginAndLogoff is group 4, so (4 - 1) * 10 + 1 gives 31.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.LoginAndLogoff)]
        [Attributes.ContractResourcesLocalizedDescription("Login_AuditPolicyItemType")]
        [Category("{0CCE9215-69AE-11D9-BED3-505054503030}")]
        Login = 31,

        /// <summary>
        /// Value 32. The enum has no Flags attribute, so 31 and 32 are separate codes. They are not
        /// bits to be combined with a bitwise OR.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.LoginAndLogoff)]
        [Attributes.ContractResourcesLocalizedDescription("Logoff_AuditPolicyItemType")]
        [Category("{0CCE9216-69AE-11D9-BED3-505054503030}")]
        Logoff = 32,

        /// <summary>
        /// Value 33. C# lets any int be cast to this enum, including values not listed here. A cast
        /// value such as 35 has no field, so any attribute lookup on it finds nothing.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.LoginAndLogoff)]
        [Attributes.ContractResourcesLocalizedDescription("SpecialLogin_AuditPolicyItemType")]
        [Category("{0CCE921B-69AE-11D9-BED3-505054503030}")]
        SpecialLogin = 33,

        /// <summary>
        /// Value 34 ends the LoginAndLogoff block, leaving 35 to 40 free.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.LoginAndLogoff)]
        [Attributes.ContractResourcesLocalizedDescription("OtherLogin_AuditPolicyItemType")]
        [Category("{0CCE921C-69AE-11D9-BED3-505054503030}")]
        OtherLogin = 34,

        /// <summary>
        /// ObjectAccess is group 5, so its items start at 41.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.ObjectAccess)]
        [Attributes.ContractResourcesLocalizedDescription("CommonFoldersAccess_AuditPolicyItemType")]
        [Category("{0CCE9244-69AE-11D9-BED3-505054503030}")]
        CommonFoldersAccess = 41,

        /// <summary>
        /// Value 42, the last ObjectAccess item that has a group attribute. Values 43 and 44 follow
        /// in the same numeric range but have no group.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.ObjectAccess)]
        [Attributes.ContractResourcesLocalizedDescription("OtherObjectsAccess_AuditPolicyItemType")]
        [Category("{0CCE9227-69AE-11D9-BED3-505054503030}")]
        OtherObjectsAccess = 42,

        /// <summary>
        /// Removable storage and central access policy staging: always enabled for success by the
        /// agent's special policy, in no group.
        /// </summary>
        [Category("{0CCE9245-69AE-11D9-BED3-505054503030}")]
        Removable = 43,

        /// <summary>
        /// Value 44. Like Removable, it has neither a group attribute nor a description attribute.
        /// Code fetching either attribute gets null here and must handle that case; only Category
        /// can be read from it.
        /// </summary>
        [Category("{0CCE9246-69AE-11D9-BED3-505054503030}")]
        Central = 44,

        /// <summary>
        /// System is group 6, so its items start at 51.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.System)]
        [Attributes.ContractResourcesLocalizedDescription("ChangeSecurityState_AuditPolicyItemType")]
        [Category("{0CCE9210-69AE-11D9-BED3-505054503030}")]
        ChangeSecurityState = 51,

        /// <summary>
        /// Value 52 closes the System block, leaving 53 to 60 free.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.System)]
        [Attributes.ContractResourcesLocalizedDescription("ExtendSecuritySystem_AuditPolicyItemType")]
        [Category("{0CCE9211-69AE-11D9-BED3-505054503030}")]
        ExtendSecuritySystem = 52,

        /// <summary>
        /// The three PowerShell items share one Category string with each other, with
        /// CredetialsVerification and with every file and registry item. A lookup from Category to
        /// item is therefore ambiguous; apart from that shared string, each Category appears once.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.PowershellLogging)]
        [Attributes.ContractResourcesLocalizedDescription("PowershellModulesLog_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        PowershellModulesLog = 61,

        /// <summary>
        /// Value 62. Only the group attribute separates the PowerShell items from the file and
        /// registry items, because all of them share one Category string.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.PowershellLogging)]
        [Attributes.ContractResourcesLocalizedDescription("RegisterPowershellScenario_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        RegisterPowershellScenario = 62,

        /// <summary>
        /// Value 63 closes the PowerShell block. The next value in use is 101, so 64 to 100 are
        /// free.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.PowershellLogging)]
        [Attributes.ContractResourcesLocalizedDescription("PowershellTranscription_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        PowershellTranscription = 63,

        /// <summary>
        /// File audit items run from 101 to 114, one above FileAudit 100. They all carry the same
        /// Category string, so only the enum value tells them apart.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("FullAccess_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        FullAccess = 101,

        /// <summary>
        /// Value 102. Among the file items, only the value and the description key differ; the
        /// group and Category are identical for all of them.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("TraverseAndExecution_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        TraverseAndExecution = 102,

        /// <summary>
        /// Value 103, a FileAudit item with its own description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("ListDir_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ListDir = 103,

        /// <summary>
        /// Value 104. It is a separate member from ReadExtraAttributes at 105, and each has its own
        /// resource key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("ReadAttributes_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ReadAttributes = 104,

        /// <summary>
        /// Value 105, the extended-attribute read counterpart of ReadAttributes.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("ReadExtraAttributes_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ReadExtraAttributes = 105,

        /// <summary>
        /// Value 106, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("CreateWriteFiles_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        CreateWriteFiles = 106,

        /// <summary>
        /// Value 107, which follows CreateWriteFiles in the same block.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("CreateDirsRewriteFiles_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        CreateDirsRewriteFiles = 107,

        /// <summary>
        /// Value 108. WriteExtraAttributes at 109 is a separate member, just as the read pair is.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("WriteAttributes_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        WriteAttributes = 108,

        /// <summary>
        /// Value 109, the extended-attribute write counterpart of WriteAttributes.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("WriteExtraAttributes_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        WriteExtraAttributes = 109,

        /// <summary>
        /// Value 110. It is distinct from Delete at 111, and the two are told apart only by value
        /// and description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("DeleteDirsAndFiles_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        DeleteDirsAndFiles = 110,

        /// <summary>
        /// Value 111. Its resource key is the shortest in the enum.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("Delete_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        Delete = 111,

        /// <summary>
        /// Value 112, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("ReadPermissions_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ReadPermissions = 112,

        /// <summary>
        /// Value 113, paired in this block with ChangePermissions at 114.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("ChangeOwner_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ChangeOwner = 113,

        /// <summary>
        /// Value 114 ends the FileAudit block, leaving 115 to 120 free.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.FileAudit)]
        [Attributes.ContractResourcesLocalizedDescription("ChangePermissions_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ChangePermissions = 114,

        /// <summary>
        /// Registry items run from 121 to 131, one above Registry 120, and also share the common
        /// Category string.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("FullRegistryAccess_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        FullRegistryAccess = 121,

        /// <summary>
        /// Value 122. Like the file items, the registry items differ only by value and description
        /// key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("ReadRegistryValue_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ReadRegistryValue = 122,

        /// <summary>
        /// Value 123, the write counterpart of ReadRegistryValue.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("WriteRegistryValue_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        WriteRegistryValue = 123,

        /// <summary>
        /// Value 124, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("CreateRegistryHive_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        CreateRegistryHive = 124,

        /// <summary>
        /// Value 125, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("ReadRegistryHives_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ReadRegistryHives = 125,

        /// <summary>
        /// Value 126, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("NotifyRegistry_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        NotifyRegistry = 126,

        /// <summary>
        /// Value 127, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("CreateRegistryLink_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        CreateRegistryLink = 127,

        /// <summary>
        /// Value 128, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("DeleteRegistryElement_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        DeleteRegistryElement = 128,

        /// <summary>
        /// Value 129, with its own localized description key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("WriteRegistryDac_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        WriteRegistryDac = 129,

        /// <summary>
        /// Value 130. It matches ChangeOwner in the file block but has a separate value and key.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("ChangeRegistryElementOwner_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ChangeRegistryElementOwner = 130,

        /// <summary>
        /// Value 131 ends the Registry block. Values 132 to 199 are free before FileSystem at 200.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Registry)]
        [Attributes.ContractResourcesLocalizedDescription("ReadRegistryPermissions_AuditPolicyItemType")]
        [Category("{0CCE923F-69AE-11D9-BED3-505054503030}")]
        ReadRegistryPermissions = 131,

        /// <summary>
        /// FileSystem and Regedit sit in group Unknown, outside both the file and registry ranges,
        /// so any grouping by attribute lists them with Unknown, not with FileAudit or Registry.
        /// Each has its own Category string.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Unknown)]
        [Attributes.ContractResourcesLocalizedDescription("FileSystem_AuditPolicyItemType")]
        [Category("{0CCE921D-69AE-11D9-BED3-505054503030}")]
        FileSystem = 200,

        /// <summary>
        /// Regedit is 201, directly after FileSystem.
        /// </summary>
        [AuditPolicyItemGroup(AuditPolicyItemGroupType.Unknown)]
        [Attributes.ContractResourcesLocalizedDescription("Regedit_AuditPolicyItemType")]
        [Category("{0CCE921E-69AE-11D9-BED3-505054503030}")]
        Regedit = 201
    }
}
