// Stand-in for System.Diagnostics.Eventing.Reader (the Windows event log), whose types Mono lacks at run time:
// the log "X" is the folder X under $VALVOLIX_EVENTLOG_ROOT (default: eventlog/ in the current folder),
// and each event is one XML file (<Event>...</Event>) that appears in it after the watcher is enabled.
// Compiled into the agent; write a file under another name and rename it to *.xml so it is read whole.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Diagnostics.Eventing.Reader
{
    public enum PathType
    {
        LogName = 1,
        FilePath = 2
    }

    public class EventLogQuery
    {
        public EventLogQuery(string path, PathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public string Path { get; private set; }

        public PathType PathType { get; private set; }

        /// <summary>
        /// The folder that holds the log's events.
        /// </summary>
        internal string Folder
        {
            get
            {
                if (PathType == PathType.FilePath) return Path;
                var root = Environment.GetEnvironmentVariable("VALVOLIX_EVENTLOG_ROOT");
                return System.IO.Path.Combine(string.IsNullOrEmpty(root) ? "eventlog" : root, Path);
            }
        }
    }

    public class EventLogException : Exception
    {
        public EventLogException(string message) : base(message)
        {
        }
    }

    public class EventLogNotFoundException : EventLogException
    {
        public EventLogNotFoundException(string message) : base(message)
        {
        }
    }

    public class EventRecord
    {
        private static readonly Regex EventIdRegex = new Regex(@"<EventID[^>]*>\s*(\d+)\s*</EventID>");

        private readonly string xml;

        public EventRecord(string xml)
        {
            this.xml = xml;
            var match = EventIdRegex.Match(xml);
            Id = match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        public int Id { get; private set; }

        public string ToXml()
        {
            return xml;
        }
    }

    public class EventRecordWrittenEventArgs : EventArgs
    {
        public EventRecordWrittenEventArgs(EventRecord eventRecord)
        {
            EventRecord = eventRecord;
        }

        public EventRecord EventRecord { get; private set; }

        public Exception EventException { get; private set; }
    }

    /// <summary>
    /// Raises EventRecordWritten for each event file that appears in the log's folder while enabled,
    /// in the order of the files' names.
    /// </summary>
    public class EventLogWatcher : IDisposable
    {
        private const int PollMilliseconds = 500;

        private readonly EventLogQuery query;
        private readonly HashSet<string> seen = new HashSet<string>();
        private readonly object locker = new object();
        private Timer timer;

        public EventLogWatcher(EventLogQuery eventQuery)
        {
            query = eventQuery;
        }

        public event EventHandler<EventRecordWrittenEventArgs> EventRecordWritten;

        public bool Enabled
        {
            get
            {
                return timer != null;
            }

            set
            {
                lock (locker)
                {
                    if (value == Enabled) return;
                    if (!value)
                    {
                        timer.Dispose();
                        timer = null;
                        return;
                    }

                    if (!Directory.Exists(query.Folder)) throw new EventLogNotFoundException("The specified channel could not be found: " + query.Path);
                    seen.Clear();
                    seen.UnionWith(EventFiles());
                    timer = new Timer(_ => Poll(), null, PollMilliseconds, PollMilliseconds);
                }
            }
        }

        public void Dispose()
        {
            Enabled = false;
        }

        private IEnumerable<string> EventFiles()
        {
            return Directory.Exists(query.Folder) ? Directory.GetFiles(query.Folder, "*.xml") : new string[0];
        }

        private void Poll()
        {
            lock (locker)
            {
                if (timer == null) return;
                foreach (var file in EventFiles().Where(x => !seen.Contains(x)).OrderBy(x => x, StringComparer.Ordinal))
                {
                    seen.Add(file);
                    EventRecord record;
                    try
                    {
                        record = new EventRecord(File.ReadAllText(file));
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    EventRecordWritten?.Invoke(this, new EventRecordWrittenEventArgs(record));
                }
            }
        }
    }
}
