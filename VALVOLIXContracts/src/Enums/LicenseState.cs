using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.Enums
{
    /// <summary>
    /// Статусы лицензии
    /// </summary>
    public enum LicenseState
    {
        /// <summary>
        /// Статус не определен
        /// </summary>
        [ContractResourcesLocalizedDescription("Undefined_LicenseState")] 
        Undefined = -1,

        /// <summary>
        /// Лицензия отсутствует
        /// </summary>
        [ContractResourcesLocalizedDescription("None_LicenseState")] 
        None = 0,

        /// <summary>
        /// Лицензия не активирована
        /// </summary>
        [ContractResourcesLocalizedDescription("NotActivated_LicenseState")]
        NotActivated = 1,

        /// <summary>
        /// Лицензия активирована
        /// </summary>
        [ContractResourcesLocalizedDescription("Activated_LicenseState")] 
        Activated = 2,

        /// <summary>
        /// Лицензия не прошла проверку на подлинность - вероятно, была повреждена.
        /// </summary>
        [ContractResourcesLocalizedDescription("Invalid_LicenseState")] 
        Invalid = 3
    }
}
