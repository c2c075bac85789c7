using System;
using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Enums
{
    /// <summary>
    /// Flags with no zero member: a default value is 0, matches no name and prints as "0". States
    /// combine bitwise, e.g. Expired | AgentsExceeded = 10. OrganizationExpired = 128 is the
    /// highest bit, so a new state takes 256.
    /// </summary>
    [Flags]
    public enum ValidationLicenseStates
    {
        /// <summary>
        /// неизвестная лицензия
        /// </summary>
        [ContractResourcesLocalizedDescription("ValidationLicenseState_Invalid")]
        Invalid = 1,

        /// <summary>
        /// Лицензия истекла
        /// </summary>
        [ContractResourcesLocalizedDescription("ValidationLicenseState_Expired")]
        Expired = 2,

        /// <summary>
        /// Лицензия - не активированна
        /// </summary>
        [ContractResourcesLocalizedDescription("ValidationLicenseState_NotActivated")]
        NotActivated = 4,

        /// <summary>
        /// Превышение допустимого количества агентов
        /// </summary>
        [ContractResourcesLocalizedDescription("ValidationLicenseState_AgentsExceeded")]
        AgentsExceeded = 8,

        /// <summary>
        /// Период пробной версии
        /// </summary>
        [ContractResourcesLocalizedDescription("ValidationLicenseState_ActivationFreePeriod")]
        ActivationFreePeriod = 16,

        /// <summary>
        /// Лицензия активированна
        /// </summary>
        
        
        [ContractResourcesLocalizedDescription("ValidationLicenseState_Activated")]
        Activated = 32,

        /// <summary>
        /// Продукт без ликензии
        /// </summary>
        [ContractResourcesLocalizedDescription("ValidationLicenseState_Undefined")]
        Undefined = 64
        ,[ContractResourcesLocalizedDescription("ValidationLicenseState_OrganizationExpired")]
         OrganizationExpired = 128
    }
}
