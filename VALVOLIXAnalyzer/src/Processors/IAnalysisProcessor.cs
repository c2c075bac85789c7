/*
 * Declares handling a LogCacheItem and two kinds of SpecialEventInfo, file events and process
 * events.
 */
using VALVOLIX.Analyzer.DataContracts;

namespace VALVOLIX.Analyzer.Processors
{
    public interface IAnalysisProcessor
    {
        void Process(LogCacheItem data);
        void ProcessFileEvent(SpecialEventInfo eventInfo);
        void ProcessProcessEvent(SpecialEventInfo eventInfo);
    }
}
