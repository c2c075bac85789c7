using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.DataContracts
{
    /// <summary>
    /// Состояние узла
    /// </summary>
    public enum HostStates
    {
        /// <summary>
        /// Неизвестное состояние
        /// </summary>
        [ContractResourcesLocalizedDescription("Unknown_HostStates")] 
        Unknown = -1,

        /// <summary>
        /// Нормальное состояние
        /// </summary>
        [ContractResourcesLocalizedDescription("Normal_HostStates")] 
        Normal = 0,

        /// <summary>
        /// Предупреждение
        /// </summary>
        [ContractResourcesLocalizedDescription("Warning_HostStates")] 
        Warning = 1,

        /// <summary>
        /// Опасное состояние
        /// </summary>
        [ContractResourcesLocalizedDescription("Danger_HostStates")] 
        Danger = 2,

        /// <summary>
        /// Критическое состояние
        /// </summary>
        [ContractResourcesLocalizedDescription("Critical_HostStates")] 
        Critical = 3,
    }
}
