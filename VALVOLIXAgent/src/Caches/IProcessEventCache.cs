namespace VALVOLIX.Agent.Caches
{
    using VALVOLIX.Analyzer.DataContracts;

    /// <summary>
    /// In ProcessEventCache, Get returns the oldest event, or null when none is queued.
    /// </summary>
    public interface IProcessEventCache
    {
        void Add(SpecialEventInfo eventInfo);

        SpecialEventInfo Get();
    }
}
