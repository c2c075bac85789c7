using System;

namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    ///     Результат разбора строки
    /// </summary>
    public class EventInfo
    {
        /// <summary>
        /// Log and FullLog both start as the same line.
        /// </summary>
        public EventInfo(string line) : this()
        {
            FullLog = Log = line;
        }

        /// <summary>
        /// Leaves every string null and Date at default(DateTime).
        /// </summary>
        public EventInfo()
        {
        }

        /// <summary>
        /// All fields, ports included, are plain strings; nothing here parses or validates them.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        ///     Остаток строки
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        ///     Дата записи в логе
        /// </summary>
        public DateTime Date { get; set; }

        public string Decoder { get; set; }

        /// <summary>
        ///     IP-адрес назначения
        /// </summary>
        public string DstIp { get; set; }

        /// <summary>
        ///     Порт назначения
        /// </summary>
        public string DstPort { get; set; }

        /// <summary>
        ///     Пользователь назначения
        /// </summary>
        public string DstUser { get; set; }

        /// <summary>
        ///     Полная строка из лога
        /// </summary>
        public string FullLog { get; set; }

        /// <summary>
        ///     Хост, содержащийся в логе
        /// </summary>
        public string HostName { get; set; }

        public string Id { get; set; }

        /// <summary>
        ///     Строка из лога
        /// </summary>
        public string Log { get; set; }

        /// <summary>
        ///     Program - для syslog
        ///     Например sshd в
        ///     Aug 31 11:55:52 xxx sshd[7399]: reverse mapping ...
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        ///     Протокол
        /// </summary>
        public string Protocol { get; set; }

        /// <summary>
        ///     IP-адрес источника
        /// </summary>
        public string SrcIp { get; set; }

        /// <summary>
        ///     Порт источника
        /// </summary>
        public string SrcPort { get; set; }

        /// <summary>
        ///     Пользователь источника
        /// </summary>
        public string SrcUser { get; set; }

        public string Status { get; set; }

        public string SystemName { get; set; }

        public string Url { get; set; }
    }
}
