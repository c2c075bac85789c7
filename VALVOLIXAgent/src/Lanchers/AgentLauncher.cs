/*
 * Runs the agent as a service. Start builds the dependency container, loads the current rule set,
 * creates the worker threads and injects their dependencies, then initializes every thread before
 * starting any of them. Stop stops every thread that was put in the list. Name and DisplayName
 * supply the service name and the display name.
 */
namespace VALVOLIX.Agent.Lanchers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceProcess;

    using VALVOLIX.Agent.Communications.Interfaces;
    using VALVOLIX.Agent.Plus;
    using VALVOLIX.Agent.Plus.Implementations;
    using VALVOLIX.Agent.Plus.IO;
    using VALVOLIX.Agent.Plus.Log;
    using VALVOLIX.Agent.Plus.Scanners;
    using VALVOLIX.Agent.Plus.Scanners.Implementations;
    using VALVOLIX.Agent.Plus.Utils;
    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Agent.Threads;
    using VALVOLIX.Agent.Threads.Base;
    using VALVOLIX.Agent.Threads.Mining;
    using VALVOLIX.Agent.Threads.Runner;
    using VALVOLIX.Agent.Threads.SystemCheck;
    using VALVOLIX.Agent.Threads.WatchDog;
    using VALVOLIX.Common.ServiceControllers;
    using VALVOLIX.Common.Threads;
    using VALVOLIX.Common.UnityUtils;
    using VALVOLIX.Contracts.Enums;
    using VALVOLIX.Analyzer.Rules;

    using NLog;

    /// <summary>
    /// Класс запуска агента.
    /// </summary>
    public class AgentLauncher : IHybridLaunchApplication
    {
        #region Constants

        /// <summary>The agent display name.</summary>
        private const string AgentDisplayName = "ViPNet IDS HS Agent";

        /// <summary>The agent service name.</summary>
        private const string AgentServiceName = "VALVOLIXAgent";

        #endregion

        #region Fields

        /// <summary>
        /// Все потоки агента.
        /// </summary>
        private List<IThread> threads;

        private readonly Logger log = LogManager.GetLogger(typeof(AgentLauncher).ToString());

        #endregion

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return AgentDisplayName;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return AgentServiceName;
            }
        }

        #region Class Methods

        /// <summary>
        /// Запускаем все потоки.
        /// </summary>
        public bool Start()
        {
            // The container, rules and threads are set up before Start returns (the service wrapper
            // already calls it on a thread of its own), so a failure in DoStart returns false.
            try
            {
                this.DoStart();
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Останавливаем все потоки.
        /// </summary>
        public bool Stop()
        {
            // threads is assigned only inside DoStart, so it is null before a start or after an
            // early failure. Threads are stopped one at a time, in the order they were added.
            this.threads?.ForEach(x => x.Stop());
            return true;
        }

        /// <summary>
        /// The do start.
        /// </summary>
        private void DoStart()
        {
            // Build runs before any Resolve or BuildUp below, all of which use ServiceContainer.
            new AgentBuilder().Build();

            var settings = ServiceContainer.Resolve<ISettingsProvider>();
            var ruleProcessor = ServiceContainer.Resolve<IRuleSetProcessorFacade>();
            // The rule set is loaded from CurrentRulePackPath before any thread exists.
            ruleProcessor.LoadRuleSet(settings.CurrentRulePackPath);

            var syslogThread = new SyslogNetAlertThread();
            // The same syslog thread instance goes into the thread list, into NetWatchDog.Syslog
            // and, on Client Plus hosts, receives the ClientPlusClient.
            var netWatchDog = new NetWatchDog { Syslog = syslogThread };
            // BuildUp injects dependencies into instances that already exist. The list order is
            // the order of Init, Start and Stop.
            this.threads = new List<IThread>
                               {
                                   ServiceContainer.BuildUp(new CommandThread()),
                                   ServiceContainer.BuildUp(new MiningEventLogThread()),
                                   ServiceContainer.BuildUp(new MiningTextLogThread()),
                                   ServiceContainer.BuildUp(new FileCheckerThread()),
                                   ServiceContainer.BuildUp(new FileHashCheckerThread()),
                                   ServiceContainer.BuildUp(new FileHashMakerThread()),
                                   ServiceContainer.BuildUp(new SelfTestThread()),
                                   ServiceContainer.BuildUp(new ServerInterOpThread()),
                                   ServiceContainer.BuildUp(new ProcessChangerThread()),
                                   ServiceContainer.BuildUp(new InstallAppChangerThread()),
                                   ServiceContainer.BuildUp(syslogThread),
                                   ServiceContainer.BuildUp(netWatchDog),
                                   ServiceContainer.BuildUp(new UpdateAuditPolicyThread()),
                                   ServiceContainer.BuildUp(new RegistryCheckerThread()),
                                   ServiceContainer.BuildUp(new RegistryChangeCheckerThread()),
                                   ServiceContainer.BuildUp(new ViPNetInfoUpdaterThread()),
                               };

            // AnalysisThreads sets how many analysis threads are added: zero adds none, while a
            // negative count makes Enumerable.Range throw, which Start logs before returning
            // false.
            var analysisThreads = Enumerable.Range(0, settings.AnalysisThreads).Select(
                x => ServiceContainer.BuildUp(new AnalysisThread())).ToList();
            this.threads.AddRange(analysisThreads);

            // On Client Plus hosts only the server thread joins the list. ClientPlusClient is
            // initialized here and handed to the syslog thread, but it is not in the list, so the
            // launcher neither starts nor stops it.
            if (settings.IsClientPlus)
            {
                var clientPlusServer = ServiceContainer.BuildUp(new ClientPlusServer());
                // The KAV event log watcher is initialized after the server thread is built and
                // before any thread in the list is initialized.
                ServiceContainer.Resolve<IKavEventLogWatcher>().Init();
                this.threads.Add(clientPlusServer);
                var clientPlusClient = ServiceContainer.BuildUp(new ClientPlusClient());
                syslogThread.Client = clientPlusClient;
                clientPlusClient.Init();
            }

            // Every thread gets Init before any gets Start; an exception in one Init skips the
            // remaining Init calls, no thread is started, and Start returns false.
            this.threads.ForEach(x => x.Init());
            this.threads.ForEach(x => x.Start());
        }

        #endregion
    }
}
