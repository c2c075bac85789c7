namespace VALVOLIX.Agent.Caches
{
    using System.Collections.Generic;

    using VALVOLIX.Analyzer.DataContracts;

    /// <summary>
    /// In LogCache, AddRange checks the size limit once per batch.
    /// </summary>
    public interface ILogCache
    {
        void Add(string line, LogCacheType logType);

        void AddRange(IEnumerable<string> lines, LogCacheType logType);

        LogCacheItem Get();
    }
}
