using System;
using Helpers.Utils.Xml;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Agent.Plus.Server
{
    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Common.Helpers;
    using VALVOLIX.Contracts.Agent.LocalRules;
    using VALVOLIX.Agent.Watcher;

    using NLog;

    using Unity;

    using Thrift.Server;

    using ThriftPipes;

    using ValvoLix.Agent.DpiSubsystem;
    using ValvoLix.Agent.AntivirusWatcher;
    using VALVOLIX.Common.Threads.Implementations;

    using global::Helpers.Utils;
    using System.Diagnostics.Eventing.Reader;

    /// <summary>
    /// Thrift handler for the antivirus switch. Its dependencies come from Unity property
    /// injection, so it must be built up through the container before use.
    /// </summary>
    public class AntivirusWatcherHandler : AntivirusWatcher.ISync
    {
        private readonly Logger log = LogManager.GetLogger(typeof(AntivirusWatcherHandler).ToString());

        [Dependency]
        public IKavEventLogWatcher KavEventLogWatcher { get; set; } 

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        public void Enable(bool enable)
        {
            try
            {
                // The setting is stored after the watcher is toggled. If ChangeState throws, the
                // flag keeps the old state, and the exception is only logged, so the caller gets
                // no error.
                KavEventLogWatcher.ChangeState(enable);
                SettingsProvider.IsAntivirusActivated = enable;
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        public bool IsEnabled()
        {
            try
            {
                return SettingsProvider.IsAntivirusActivated;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            // Reached only when reading the setting throws, in which case the antivirus reads as
            // disabled.
            return false;
        }
    }
}
