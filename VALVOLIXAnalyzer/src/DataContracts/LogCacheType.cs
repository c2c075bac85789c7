using System.Collections.Concurrent;

namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    /// Implicit values make EventLog 0 and Other 1, so order matters.
    /// </summary>
    public enum LogCacheType
    {
        EventLog, //Все что необходимо вычиатать из App и System
        Other //Остальные лог файлы
    }
}
