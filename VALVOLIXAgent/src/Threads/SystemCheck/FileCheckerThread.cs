namespace VALVOLIX.Agent.Threads.SystemCheck
{
    using System;
    using System.Collections.Generic;

    using VALVOLIX.Agent.Caches;
    using VALVOLIX.Analyzer.Agent.SysCheck.Implementations;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Common.Extensions;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.Contracts.DataContracts;

    using Unity;

    using NLog;

    using L10n = VALVOLIX.L10n.Properties;
    using VALVOLIX.Analyzer.DataContracts;
    using System.Linq;

    /// <summary>
    /// Runs one FileChecker per configured folder and stores each change it reports in
    /// FileEventCache as a SpecialEventInfo.
    /// </summary>
    public class FileCheckerThread : ThreadBase
    {
        private readonly List<FileChecker> checkers = new List<FileChecker>();

        private readonly ILogger log = LogManager.GetLogger(typeof(FileCheckerThread).ToString());

        [Dependency]
        public IFileEventCache FileEventCache { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        protected override void DoInit()
        {
            this.RuleSetProcessorFacade.SubscribeForChanges(this.ReInit);
            this.ReInit();
        }

        protected override void DoStop()
        {
            base.DoStop();
            // Stopped checkers stay in the list until the next ReInit.
            this.checkers.ForEach(x => x.Stop());
        }

        protected override bool DoWork()
        {
            this.checkers.ForEach(x => x.CheckReInit());
            return false;
        }

        private int AddLog(string s, FileCheckerSettingsInfo settings, int sig)
        {
            this.log.Info("возникло новое событие FileChecker: {0}", s);
            this.FileEventCache.Add(new SpecialEventInfo
            {
                Date = DateTime.Now,
                Level = settings.Level,
                SigId = sig,
                Comment = L10n.Resources.FileSystemChanges,
                Log = s
            });

            // Always returns 0.
            return 0;
        }

        private void ClearCheckers()
        {
            // Iterates over a ToArray copy so checkers can be removed inside the loop.
            foreach (var checker in this.checkers.ToArray())
            {
                checker.Stop();
                this.checkers.Remove(checker);
            }
        }

        private void ReInit()
        {
            var settings = this.RuleSetProcessorFacade.GetFileCheckerSettings();
            // Every rule change stops and drops all checkers, even when the folder settings are
            // unchanged.
            this.ClearCheckers();
            this.NotWork = settings == null || !settings.Enabled;
            if (this.NotWork)
            {
                return;
            }

            this.Period = TimeSpan.FromSeconds(settings.Period);

            // The first folder gets minSig + 1, the second minSig + 2, and so on. sig advances
            // even when Init throws, so a folder's SigId depends only on its position in Folders.
            var sig = 1;
            var minSig = MonitoringMethod.FileControl.GetMinSig();
            foreach (var folder in settings.Folders)
            {
                var checker = new FileChecker();
                try
                {
                    // This is a fresh local per iteration, so each callback keeps its own folder's
                    // SigId.
                    var folderSig = minSig + sig;
                    checker.Init(folder, s => this.AddLog(s, settings, folderSig));

                    this.checkers.Add(checker);
                }
                catch (Exception e)
                {
                    this.log.Error(e);
                }

                sig++;
            }
        }
    }
}
