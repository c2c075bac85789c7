using System;
using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.DataContracts
{
    /// <summary>
    /// Роли пользователей
    /// </summary>
    [Flags]
    public enum UserRoles
    {
        /// <summary>
        /// Роль не назначена
        /// </summary>
        [ContractResourcesLocalizedDescription("NoRole_UserRoles")]
        None = 0,

        /// <summary>
        /// Обычный пользователь
        /// </summary>
        [ContractResourcesLocalizedDescription("User_UserRoles")]
        User = 1,

        /// <summary>
        /// Администратор СОПКА
        /// </summary>
        [ContractResourcesLocalizedDescription("Admin_UserRoles")]
        Admin = 2,

        /// <summary>
        /// Администратор безопасности
        /// </summary>
        [ContractResourcesLocalizedDescription("Audit_UserRoles")]
        Audit = 4,

        /// <summary>
        /// Администратор ФСТЭК.
        /// </summary>
        [ContractResourcesLocalizedDescription("AdminIdsMc_UserRoles")]
        AdminIdsMc = 8
    }
}
