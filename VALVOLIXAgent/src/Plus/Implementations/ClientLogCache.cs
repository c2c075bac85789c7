namespace VALVOLIX.Agent.Plus.Implementations
{
    using System.Collections.Generic;
    using System.Linq;

    using VALVOLIX.Agent.Watcher;
    using VALVOLIX.Common.Threads;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.Contracts.Agent;

    using Unity;
    using VALVOLIX.Agent.Settings;

    using NLog;

    using VALVOLIX.Common.Helpers;

    using Thrift.Transport;
    using Thrift.Server;
    using Thrift.Protocol;

    using ThriftPipes;

    using System.Security.Principal;
    using System.Security.AccessControl;
    using System.IO.Pipes;

    using ValvoLix.Agent.DpiSubsystem;

    using VALVOLIX.Agent.Plus.Server;
    using ValvoLix.Agent.AntivirusWatcher;

    /// <summary>
    /// Shared FIFO queue: the list and the lock are static, so every instance reads and writes the
    /// same items.
    /// </summary>
    public class ClientLogCache : IClientLogCache
    {
        private const int MaxLength = 100;

        private static readonly List<NetAlertData> items = new List<NetAlertData>();
        private static readonly object locker = new object();

        private readonly Logger log = LogManager.GetLogger(typeof(ClientLogCache).ToString());

        public void Add(NetAlertData line)
        {
            lock (locker)
            {
                // When the queue is full, the new entry is dropped with a warning and the older
                // entries are kept.
                if (items.Count >= MaxLength)
                {
                    log.Warn("Queue ClientLogCache is full.");
                    return;
                }

                items.Add(line);
            } 
        }

        public NetAlertData Get()
        {
            lock (locker)
            {
                // An empty queue returns null at once instead of blocking or throwing.
                if (items.Count == 0)
                {
                    return null;
                }

                // Oldest first: items leave from index 0 in the order Add appended them.
                var top = items.ElementAt(0);
                items.RemoveAt(0);
                return top;
            }
        }
    }
}
