using System;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// Host list filter; the flag defaults to false and OrganizationId to null.
    /// </summary>
    public class HostLiteFilter
    {
        /// <summary>
        /// Необходимо включить подключающиеся хосты
        /// </summary>
        public bool IncludeConnectionRequestsHosts { get; set; }

        /// <summary>
        /// Организация
        /// </summary>
        public Guid? OrganizationId { get; set; }
    }
}
