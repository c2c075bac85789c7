using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVOLIX.Agent.Plus.Implementations
{
    using System.Collections.Generic;
    using System.Diagnostics.Eventing.Reader;

    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Agent.Watcher;

    using Unity;

    using NLog;

    /// <summary>
    /// Watches the antivirus event log and calls Notifier when an event's XML contains any template
    /// from antivirusEvent.list.
    /// </summary>
    public class KavEventLogWatcher : IKavEventLogWatcher
    {
        private const string EventLogPath = "Kaspersky Event Log";

        private readonly Logger log = LogManager.GetLogger(typeof(KavEventLogWatcher).ToString());

        private List<string> templates;

        private EventLogWatcher watcher = null;

        [Dependency]
        public IClientRuleSetProcessor ClientRuleSetProcessor { get; set; } 

        public Action Notifier { get; set; }

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        /// <summary>
        /// Requires Init to have created the watcher.
        /// </summary>
        public void ChangeState(bool state)
        {
            watcher.Enabled = state;
        }

        public void Init()
        {
            log.Info("Run watcher for '{0}'.", EventLogPath);

            // Templates are read once here, so edits to the list file apply only after Init runs
            // again.
            this.templates = this.ClientRuleSetProcessor.GetAntivirusEventList();

            var query = new EventLogQuery(EventLogPath, PathType.LogName);

            try
            {
                this.watcher = new EventLogWatcher(query);
                this.watcher.EventRecordWritten += WatcherEventRecordWritten;
                // The initial state follows the stored setting, so the watcher resumes as it was
                // left when the agent restarts.
                watcher.Enabled = this.SettingsProvider.IsAntivirusActivated;
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        private void WatcherEventRecordWritten(object sender, EventRecordWrittenEventArgs e)
        {
            try
            {
                var eventInXmlFormat = e.EventRecord.ToXml();

                this.log.Info("Event published to the event log: {0}.", eventInXmlFormat);

                // The setting is checked again for each event, so events delivered after the
                // switch is turned off are ignored.
                if (!this.SettingsProvider.IsAntivirusActivated)
                {
                    this.log.Info("Antivirus watcher is not activated.");
                    return;
                }

                // Условие для обнаружения событий обнаружения угроз
                if (e.EventRecord.Id != 4660 && e.EventRecord.Id != 302)
                {
                    this.log.Info("Event ID {0} will be skipped.", e.EventRecord.Id);
                    return;
                }

                // A plain substring match on the whole event XML. The first matching template
                // wins, so Notifier fires at most once per event.
                foreach (var template in this.templates)
                {
                    if (eventInXmlFormat.Contains(template))
                    {
                        this.log.Info("Event contains {0}.", template);
                        if (Notifier != null)
                        {
                            Notifier.Invoke();
                        }

                        return;
                    }
                }

                this.log.Info("The event does not contain a matching by mask.");
            }
            catch (Exception ex)
            {
                this.log.Error(ex);
            }
        }
    }
}
