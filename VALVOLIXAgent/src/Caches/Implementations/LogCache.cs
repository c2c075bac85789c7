namespace VALVOLIX.Agent.Caches.Implementations
{
    using System.Linq;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    using NLog;

    using VALVOLIX.Analyzer.DataContracts;

    /// <summary>
    ///     Кэширующий класс для реализации работы с событиями Лога
    /// </summary>
    public class LogCache : ILogCache
    {
        /// <summary>
        /// Static, so all LogCache instances share one queue and one lock.
        /// </summary>
        private static readonly List<LogCacheItem> items = new List<LogCacheItem>();
        private static readonly object locker = new object();

        private readonly Logger log = LogManager.GetLogger("LogCache"); // Ведение лога
        private readonly int maxLength = 1000;

        /// <summary>
        /// Добавление в Кеш строки лога
        /// </summary>
        /// <param name="line">строка сообщения</param>
        /// <param name="logType">тип лога</param>
        public void Add(string line, LogCacheType logType)
        {
            lock (locker)
            {
                // Count > 1000 allows 1001 lines. Beyond that, the new line is dropped with a
                // warning.
                if (items.Count > this.maxLength)
                {
                    this.log.Warn("Queue LogCache is full.");
                    return;
                }

                items.Add(new LogCacheItem(line, logType));
            }
        }

        /// <summary>
        /// Добавление в Кеш сообщений
        /// </summary>
        /// <param name="lines">строки сообщений</param>
        /// <param name="logType">тип лога</param>
        public void AddRange(IEnumerable<string> lines, LogCacheType logType)
        {
            lock (locker)
            {
                // The limit is checked only once before the whole batch is added, so a large batch
                // can take the queue well past 1000.
                if (items.Count > this.maxLength)
                {
                    this.log.Warn("Queue LogCache is full.");
                    return;
                }

                // ToList enumerates lines inside the lock. If the source throws, nothing from the
                // batch is added, and a slow source holds the lock meanwhile.
                var collection = lines.Select(x => new LogCacheItem(x, logType)).ToList();
                items.AddRange(collection);
            }
        }

        /// <summary>
        /// Получение строки лога Журнала
        /// </summary>
        /// <returns>Первый элемент (строка лога) из кеша</returns>
        public LogCacheItem Get()
        {
            lock (locker)
            {
                if (items.Count == 0)
                {
                    return null;
                }

                // Oldest first. Returns null above when the queue is empty.
                var result = items.ElementAt(0);
                items.RemoveAt(0);

                return result;
            }
        }
    }
}
