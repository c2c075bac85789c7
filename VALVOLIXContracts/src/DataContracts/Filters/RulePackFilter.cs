using System;

using VALVOLIX.L10n.Properties;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// Rule pack filter. Name, OrganizationId and States all stay null unless set.
    /// </summary>
    public class RulePackFilter
    {

        /// <summary>
        /// Имя или отображаемое имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Организация
        /// </summary>
        public Guid? OrganizationId { get; set; }

        /// <summary>
        /// Состояния
        /// </summary>
        public RulePackStates[] States { get; set; }
    }
}
