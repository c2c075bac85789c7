namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    /// Элемент кеша локальных логов
    /// </summary>
    public class LogCacheItem
    {
        /// <summary>
        /// Both values are fixed at construction; the private setters allow no later change.
        /// </summary>
        public LogCacheItem(string value, LogCacheType type)
        {
            Value = value;
            LogType = type;
        }

        /// <summary>
        /// Тип
        /// </summary>
        public LogCacheType LogType { get; private set; }

        /// <summary>
        /// Значение
        /// </summary>
        public string Value { get; private set; }
    }
}
