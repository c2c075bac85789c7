using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVOLIX.Contracts.Agent
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers")]
    public class SelfReport
    {
        private readonly List<Tuple<DateTime, string>> agentWatcherEvents = new List<Tuple<DateTime, string>>();
        private readonly object locker = new object();

        private bool isNew;
        private List<string> report;

        public DateTime Date { get; private set; }

        /// <summary>
        /// Null or blank messages are ignored. Kept ones get a local-time stamp that Reset compares
        /// against.
        /// </summary>
        public void AgentWatcherStateChange(string message)
        {
            if (string.IsNullOrWhiteSpace(message)) return;

            lock (locker)
            {
                isNew = true;
                agentWatcherEvents.Add(new Tuple<DateTime, string>(DateTime.Now, message));
            }
        }

        /// <summary>
        /// Returns null when nothing is new. Otherwise returns a new list of the stored report
        /// followed by every buffered message; the stored report is left as it is.
        /// </summary>
        public List<string> Get()
        {
            if (!isNew) return null;

            lock (locker)
            {
                return (report ?? new List<string>()).Concat(from x in agentWatcherEvents select x.Item2).ToList();
            }
        }

        /// <summary>
        /// Removes events stamped before since and keeps isNew true only while some remain. The
        /// stored report is untouched.
        /// </summary>
        public void Reset(DateTime since)
        {
            lock (locker)
            {
                agentWatcherEvents.RemoveAll(x => x.Item1 < since);
                isNew = agentWatcherEvents.Any();
            }
        }

        /// <summary>
        /// Stores the caller's list itself.
        /// </summary>
        public void Set(List<string> reports)
        {
            lock (locker)
            {
                isNew = true;
                Date = DateTime.Now;
                report = reports;
            }
        }
    }
}
