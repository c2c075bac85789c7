using System;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// Filter by organisation and search text; either may be null.
    /// </summary>
    public sealed class AnomalyDetectionFilter
    {
        /// <summary>
        /// Организация
        /// </summary>
        public Guid? OrganizationId { get; set; }

        /// <summary>
        /// Текст поиска
        /// </summary>
        public string SearchText { get; set; }
    }
}
