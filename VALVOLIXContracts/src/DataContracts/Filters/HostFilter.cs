using System;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// Host query filter. OrganizationId is a plain Guid here, so it is never null. Activity is
    /// nullable.
    /// </summary>
    public class HostFilter
    {
        /// <summary>
        /// Активность
        /// </summary>
        public Boolean? Activity { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Организация
        /// </summary>
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        public HostStates[] States { get; set; }
    }
}
