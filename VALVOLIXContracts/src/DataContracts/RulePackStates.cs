using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.DataContracts
{
    /// <summary>
    /// Состояние набора правил
    /// </summary>
    public enum RulePackStates
    {
        /// <summary>
        /// Все правила обработаны
        /// </summary>
        [ContractResourcesLocalizedDescription("None_RulePackStates")]
        None = 0,

        /// <summary>
        /// Актуальный набор правил
        /// </summary>
        [ContractResourcesLocalizedDescription("Active_RulePackStates")]
        Active = 1,

        /// <summary>
        /// Старый набор правил
        /// </summary>
        [ContractResourcesLocalizedDescription("Old_RulePackStates")]
        Old = 2
    }
}
