using System;

using VALVOLIX.Contracts.Constants;

namespace VALVOLIX.Contracts.DataContracts.Filters
{
    /// <summary>
    /// Alert query filter. StartDate and EndDate are not nullable, so an unset range holds
    /// DateTime.MinValue in both. Hosts, HostGroups and Level stay null unless set. Method and
    /// LastHostStateStampId default to zero.
    /// </summary>
    public class AlertFilter
    {
        /// <summary>
        /// Режимы обнаружения только аномалий
        /// </summary>
        public bool AnomalyDetectionOnly { get; set; }

        /// <summary>
        /// Конец диапазона
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Добавить группы
        /// </summary>
        public Guid[] HostGroups { get; set; }

        /// <summary>
        /// Добавить хосты
        /// </summary>
        public Guid[] Hosts { get; set; }

        /// <summary>
        /// Последний идентификатор отметки
        /// </summary>
        public int LastHostStateStampId { get; set; }

        /// <summary>
        /// Уровни
        /// </summary>
        public int[] Level { get; set; }

        /// <summary>
        /// Способ обнаружения
        /// </summary>
        public int Method { get; set; }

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
    }
}
