using System;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// Notification filter by organisation and search text; both may be null.
    /// </summary>
    public sealed class NotificationFilter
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
