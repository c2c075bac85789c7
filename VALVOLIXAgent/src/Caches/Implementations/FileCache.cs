namespace VALVOLIX.Agent.Caches.Implementations
{
    using System;
    using System.Linq;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    using NLog;

    /// <summary>
    ///     Кэширующий класс для реализации работы с событиями Лога файловых операций
    /// </summary>
    public class FileCache : IFileCache
    {
        /// <summary>
        /// Static, so every FileCache instance shares this one queue and its lock.
        /// </summary>
        private static readonly List<Tuple<string, int, DateTime, int>> items = new List<Tuple<string, int, DateTime, int>>();
        private static readonly object locker = new object();

        private readonly Logger log = LogManager.GetLogger("FileCache"); // Ведение лога
        private readonly int maxLength = 1000;

        public void Add(string line, int sig, DateTime date, int count)
        {
            this.Add(new Tuple<string, int, DateTime, int>(line, sig, date, count));
        }

        /// <summary>
        /// Добавление в Кеш строки лога Файловых операций
        /// </summary>
        public void Add(Tuple<string, int, DateTime, int> item)
        {
            lock (locker)
            {
                // The test is Count > 1000, so the queue can reach 1001 items. After that, new
                // items are dropped and the oldest are kept.
                if (items.Count > this.maxLength)
                {
                    this.log.Warn("Queue FileCache is full.");
                    return;
                }

                items.Add(item);
            }
        }

        /// <summary>
        /// Получение строки лога Файловых операций
        /// </summary>
        /// <returns>Первый элемент (строка лога) из кеша</returns>
        public Tuple<string, int, DateTime, int> Get()
        {
            lock (locker)
            {
                if (items.Count == 0)
                {
                    // Returns null instead of waiting when nothing is queued.
                    return null;
                }

                // First in, first out. RemoveAt(0) shifts the remaining items, so each Get costs
                // time in proportion to the queue length.
                var result = items.ElementAt(0);
                items.RemoveAt(0);

                return result;
            }
        }
    }
}
