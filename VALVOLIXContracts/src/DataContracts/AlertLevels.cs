/*
 * Flags enum of alert severities using powers of two, so levels combine into one value. For
 * example, Low | High gives 2 + 8 = 10, and HasFlag tests each part.
 */
using System;
using Attributes = VALVOLIX.Contracts.Attributes;

namespace VALVOLIX.Contracts.DataContracts
{
    [Flags]
    public enum AlertLevels
    {
        /// <summary>
        /// None is zero, has no localized description, and is the default value.
        /// </summary>
        None = 0,

        [Attributes.ContractResourcesLocalizedDescription("Info_AlertLevels")]
        Info = 1,

        [Attributes.ContractResourcesLocalizedDescription("Low_AlertLevels")]
        Low = 2,

        [Attributes.ContractResourcesLocalizedDescription("Medium_AlertLevels")]
        Medium = 4,

        [Attributes.ContractResourcesLocalizedDescription("High_AlertLevels")]
        High = 8
    }
}
