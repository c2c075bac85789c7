using System;

using VALVOLIX.L10n.Properties;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// Audit query filter. Action and KeySetId default to zero and both dates to DateTime.MinValue.
    /// Users stays null unless set.
    /// </summary>
    public class AuditFilter
    {
        /// <summary>
        /// Действие
        /// </summary>
        public Int32 Action { get; set; }

        /// <summary>
        /// Конец диапазона
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Идентификатор набора ключей
        /// </summary>
        public Int32 KeySetId { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Организация
        /// </summary>
        public Guid? OrganizationId { get; set; }

        /// <summary>
        /// Начало диапазона
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Пользователь
        /// </summary>
        public Int32[] Users { get; set; }
    }
}
