/*
 * Takes queued items from three injected caches and passes them to the analysis processor, one
 * item per DoWork call. File events are tried first, then process events, then log entries. A
 * later cache is read only when every earlier one returned nothing, and DoWork returns true
 * whenever an item was handled.
 */
using VALVOLIX.Analyzer.Processors;
using VALVOLIX.Agent.Caches;
using VALVOLIX.Common.Threads.Implementations;
using Unity;
using System;

namespace VALVOLIX.Agent.Threads
{
    public class AnalysisThread : ThreadBase
    {
        [Dependency]
        public IAnalysisProcessor AnalysisProcessor { get; set; }

        [Dependency]
        public IFileEventCache FileEventCache { get; set; }

        [Dependency]
        public ILogCache LogCache { get; set; }

        [Dependency]
        public IProcessEventCache ProcessEventCache { get; set; }

        protected override void DoInit()
        {
            Period = TimeSpan.FromMilliseconds(50);
        }

        protected override bool DoWork()
        {
            // Short-circuit evaluation means a steady stream of file events keeps process events
            // and log entries waiting.
            return DoProcessFileEvent() ||
                   DoProcessProcessEvent() ||
                   DoProcessLog();
        }

        private bool DoProcessFileEvent()
        {
            var e = FileEventCache.Get();
            if (e == null)
            {
                return false;
            }
            AnalysisProcessor.ProcessFileEvent(e);
            return true;
        }

        private bool DoProcessLog()
        {
            var e = LogCache.Get();
            // A null entry, or one whose Value is empty or whitespace, counts as no work and is
            // not passed on.
            if (string.IsNullOrWhiteSpace(e?.Value))
            {
                return false;
            }
            AnalysisProcessor.Process(e);
            return true;
        }

        private bool DoProcessProcessEvent()
        {
            var e = ProcessEventCache.Get();
            if (e == null)
            {
                return false;
            }
            AnalysisProcessor.ProcessProcessEvent(e);
            return true;
        }
    }
}
