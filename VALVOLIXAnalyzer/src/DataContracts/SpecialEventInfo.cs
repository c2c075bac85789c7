using System;

namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    /// Класс хранит данные по спец событию при обработке строк
    /// </summary>
    public class SpecialEventInfo
    {
        /// <summary>
        /// Ид спец события, такие указаны во всем клиенте
        /// </summary>
        public int SigId { get; set; }

        /// <summary>
        /// Комментарии, если было заданно несколько, то берется самый высокий
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Дата обнаружения спец события
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Уровень тревоги данного события, если было заданно несколько, то берется самый высокий
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Лог, которое вызвало данное спец событие
        /// </summary>
        public string Log { get; set; }
    }
}
