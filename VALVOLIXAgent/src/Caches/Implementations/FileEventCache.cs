namespace VALVOLIX.Agent.Caches.Implementations
{
    using System.Linq;
    using System.Collections.Generic;

    using NLog;

    using VALVOLIX.Analyzer.DataContracts;

    /// <summary>
    ///     Кэшируюший класс для реализации работы с событиями Лога файловых операций
    /// </summary>
    public class FileEventCache : IFileEventCache
    {
        /// <summary>
        /// Static, so every FileEventCache instance shares this queue and its lock.
        /// </summary>
        private static readonly List<SpecialEventInfo> items = new List<SpecialEventInfo>();
        private static readonly object locker = new object();

        private readonly Logger log = LogManager.GetLogger(typeof(FileEventCache).ToString()); // Ведение лога.
        private readonly int maxLength = 1000;

        /// <summary>
        ///     Добавление в Кеш строки лога Файловых операций
        /// </summary>
        public void Add(SpecialEventInfo eventInfo)
        {
            lock (locker)
            {
                // Count > 1000 allows up to 1001 items. Once that is reached, the new event is
                // dropped and only the warning remains.
                if (items.Count > this.maxLength)
                {
                    this.log.Warn("Queue FileEventCache is full.");
                    return;
                }

                items.Add(eventInfo);
            }
        }

        /// <summary>
        /// Получение строки лога Файловых операций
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

                // Oldest first. Each removal shifts every remaining event down one place.
                var result = items.ElementAt(0);
                items.RemoveAt(0);

                return result;
            }
        }
    }
}
