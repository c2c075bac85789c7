namespace VALVOLIX.Agent.Threads.Mining
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Eventing.Reader;
    using System.Linq;

    using VALVOLIX.Agent.Caches;
    using VALVOLIX.Analyzer.DataContracts;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Common.Extensions;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.Contracts.Agent;
    using VALVOLIX.Contracts.DataContracts;

    using Unity;

    using NLog;

    /// <summary>
    /// Forwards records from the Windows event logs named in the rule set to LogCache as XML. Each
    /// log name gets one watcher, and the list pairs the name with its watcher.
    /// </summary>
    public class MiningEventLogThread : ThreadBase
    {
        private readonly ILogger log = LogManager.GetLogger(typeof(MiningEventLogThread).ToString());

        private readonly List<Tuple<string, EventLogWatcher>> sources = new List<Tuple<string, EventLogWatcher>>();

        [Dependency]
        public ILogCache LogCache { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        protected override void DoInit()
        {
            // Subscribes before the first ReInit, so every later rule change re-syncs the
            // watchers.
            this.RuleSetProcessorFacade.SubscribeForChanges(this.ReInit);
            this.ReInit();
        }

        protected override bool DoWork()
        {
            // Nothing is done per cycle, because records arrive only through the watcher events.
            return false;
        }

        private void ReInit()
        {
            var settings = this.RuleSetProcessorFacade.GetEventLogSettings();
            // Null settings, a disabled flag and an empty log list all lead to the same result:
            // every watcher is disabled, disposed and forgotten.
            this.NotWork = settings == null || !settings.Enabled || settings.Logs.Count == 0;
            if (this.NotWork)
            {
                foreach (var source in this.sources)
                {
                    try
                    {
                        source.Item2.Enabled = false;
                        source.Item2.Dispose();
                    }
                    catch (Exception e)
                    {
                        this.log.Error(e);
                    }
                }
                this.sources.Clear();
                return;
            }

            foreach (var source in settings.Logs)
            {
                // Only names not already watched get a new watcher. Existing watchers keep running
                // across ReInit calls, so no log is subscribed twice.
                if (!this.sources.Exists(x => x.Item1 == source))
                {
                    // create source
                    var query = new EventLogQuery(source, PathType.LogName);
                    EventLogWatcher watcher = null;
                    try
                    {
                        // init new watcher
                        watcher = new EventLogWatcher(query);
                        watcher.EventRecordWritten += this.WatcherEventRecordWritten;
                        watcher.Enabled = true;
                        // The entry is added only after Enabled succeeds. On failure the
                        // half-built watcher is disposed and the name is tried again on the next
                        // ReInit.
                        this.sources.Add(new Tuple<string, EventLogWatcher>(source, watcher));
                    }
                    catch (EventLogNotFoundException)
                    {
                        watcher?.Dispose();
                        this.log.Warn("Event log source \"{0}\" not found.", source);
                    }
                    catch (Exception e)
                    {
                        watcher?.Dispose();
                        this.log.Error(e);
                    }
                }
            }
            // check removed sources
            foreach (var source in this.sources.Where(x => !settings.Logs.Contains(x.Item1)).ToList())
            {
                try
                {
                    // This loop iterates over a ToList copy, so removing from sources is allowed
                    // here. The entry is removed first, so it is dropped even if disabling or
                    // Dispose throws.
                    this.sources.Remove(source);
                    source.Item2.Enabled = false;
                    source.Item2.Dispose();
                }
                catch (Exception e)
                {
                    this.log.Error(e);
                }
            }
            
        }

        private void WatcherEventRecordWritten(object sender, EventRecordWrittenEventArgs e)
        {       
            // EventRecord is null when the watcher reports an error instead of a record, and such
            // events are dropped.
            var inputXml = e.EventRecord?.ToXml();
            if (inputXml == null)
            {
                return;
            }

            this.LogCache.Add(inputXml, LogCacheType.EventLog);
        }
    }
}
