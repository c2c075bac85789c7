namespace VALVOLIX.Contracts.Agent.LocalRules
{
    /// <summary>
    /// Plain holder with no contract attributes. Every field, including addresses and ports, is an
    /// unparsed string, so any range or format check falls to the consumer.
    /// </summary>
    public class ClientRule
    {
        /// <summary>
        /// Тип протокола
        /// </summary>
        public string MimeType { get; set; }

        /// <summary>
        /// Идентификатор правила
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Ip-адрес источника
        /// </summary>
        public string SourceIp { get; set; }

        /// <summary>
        /// Ip-адрес назначения
        /// </summary>
        public string DestinationIp { get; set; }

        /// <summary>
        /// Порт источника
        /// </summary>
        public string SourcePort { get; set; }

        /// <summary>
        /// Порт назначения
        /// </summary>
        public string DestinationPort { get; set; }

        /// <summary>
        /// Протокол транспортировки
        /// </summary>
        public string Protocol { get; set; }

        /// <summary>
        /// Команда по установке правила
        /// </summary>
        public string Comand { get; set; }
    }
}
