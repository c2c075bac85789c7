using System;
using VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.DataContracts
{
    /// <summary>
    /// Источник CEF-события
    /// </summary>
    [Flags]
    public enum CefEventSources
    {
        /// <summary>
        /// Установка правил на узел
        /// </summary>
        [ContractResourcesLocalizedDescription("LocalRules_CefEventSources")]
        LocalRules = 1,

        /// <summary>
        /// На основе набора правил
        /// </summary>
        [ContractResourcesLocalizedDescription("NetAgentRules_CefEventSources")]
        NetAgentRules = 2,

        /// <summary>
        /// Управление узлами через группы
        /// </summary>
        [ContractResourcesLocalizedDescription("Commands_CefEventSources")]
        Commands = 4,

        /// <summary>
        /// Обновление или изменение настроек
        /// </summary>
        [ContractResourcesLocalizedDescription("Setup_CefEventSources")]
        Setup = 8
    }
}
