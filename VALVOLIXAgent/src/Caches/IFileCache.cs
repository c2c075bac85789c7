namespace VALVOLIX.Agent.Caches
{
    using System;

    /// <summary>
    /// In FileCache, both Add overloads queue the same tuple, and Get returns null when empty.
    /// </summary>
    public interface IFileCache
    {
        void Add(string line, int sig, DateTime date, int count);

        void Add(Tuple<string, int, DateTime, int> item);

        Tuple<string, int, DateTime, int> Get();
    }
}
