namespace VALVOLIX.Agent.Caches.Implementations
{
    using System.Linq;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    using NLog;

    using VALVOLIX.Analyzer.DataContracts;

    /// <summary>
    /// Кэширующий класс для реализации работы с событиями Журнала
    /// </summary>
    public class ProcessEventCache : IProcessEventCache
    {
        /// <summary>
        /// Static, so every ProcessEventCache instance shares this queue and its lock.
        /// </summary>
        private static readonly List<SpecialEventInfo> items = new List<SpecialEventInfo>();
        private static readonly object locker = new object();

        private readonly Logger log = LogManager.GetLogger(typeof(ProcessEventCache).ToString()); // Ведение лога
        private readonly int maxLength = 1000;

        /// <summary>
        /// Добавление в Кеш строки лога
        /// </summary>
        public void Add(SpecialEventInfo eventInfo)
        {
            lock (locker)
            {
                // Count > 1000 allows 1001 events. Further events are dropped with a warning.
                if (items.Count > this.maxLength)
                {
                    this.log.Warn("Queue ProcessEventCache is full.");
                    return;
                }

                items.Add(eventInfo);
            }
        }

        /// <summary>
        /// Получение строки лога Журнала
        /// </summary>
        /// <returns>Первый элемент (строка лога) из кеша</returns>
        public SpecialEventInfo Get()
        {
            lock (locker)
            {
                if (items.Count == 0)
                {
                    return null;
                }

                // Oldest first. RemoveAt(0) shifts all remaining events.
                var result = items.ElementAt(0);
                items.RemoveAt(0);

                return result;
            }
        }
    }
}
