namespace VALVOLIX.Agent.Caches
{
    using VALVOLIX.Analyzer.DataContracts;

    /// <summary>
    /// In FileEventCache, Get returns the oldest event, or null when none is queued.
    /// </summary>
    public interface IFileEventCache
    {
        void Add(SpecialEventInfo eventInfo);

        SpecialEventInfo Get();
    }
}
