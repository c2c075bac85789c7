namespace VALVOLIX.Agent.Threads.SystemCheck
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using VALVOLIX.Agent.Caches;
    using VALVOLIX.Analyzer.Agent.SysCheck.Implementations;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Common.Extensions;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.Contracts.DataContracts;

    using Unity;

    using NLog;

    /// <summary>
    /// Runs one FileHashChecker per directory matched by each configured path, where a path may
    /// contain '*' segments.
    /// </summary>
    public class FileHashCheckerThread : ThreadBase
    {
        private readonly List<FileHashChecker> checkers = new List<FileHashChecker>();

        private readonly ILogger log = LogManager.GetLogger(typeof(FileHashCheckerThread).ToString());

        [Dependency]
        public IFileCache FileCache { get; set; }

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
            this.checkers.ForEach(x => x.Stop());
        }

        protected override bool DoWork()
        {
            this.checkers.ForEach(x => x.CheckReInit());
            return false;
        }

        /// <summary>
        /// A literal segment descends into that name, and "*" descends into every subdirectory. A
        /// root that does not exist, or a "*" with no subdirectories, adds nothing. When all
        /// segments are used up, the root itself is added.
        /// </summary>
        private static void GetDir(string root, List<string> list, List<string> segments, int index = 0)
        {
            if (!Directory.Exists(root))
            {
                return;
            }

            if (segments.Count <= index)
            {
                list.Add(root);
                return;
            }

            var cur = segments[index];
            index++;
            if (cur != "*")
            {
                GetDir(Path.Combine(root, cur), list, segments, index);
            }
            else
            {
                var dirs = Directory.GetDirectories(root);
                if (dirs.Length == 0)
                {
                    return;
                }

                foreach (var dir in dirs)
                {
                    GetDir(Path.Combine(root, dir), list, segments, index);
                }
            }
        }

        private static List<string> GetDirs(string path)
        {
            var res = new List<string>();
            // Callers pass only paths that contain '*'. For example, "C:\Data\*\logs" gives root
            // "C:\Data\" and segments "*" and "logs", matching each existing
            // C:\Data\<subdir>\logs.
            var index = path.IndexOf('*');
            var rootDir = path.Substring(0, index);
            var stars = path.Substring(index).Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            GetDir(rootDir, res, stars);
            return res;
        }

        private int AddLog(string s, int sig)
        {
            // The timestamp is local time.
            this.FileCache.Add(s, sig, DateTime.Now, 0);
            return 0;
        }

        private void ClearCheckers()
        {
            foreach (var checker in this.checkers.ToArray())
            {
                checker.Stop();
                this.checkers.Remove(checker);
            }
        }

        private List<string> GetPath(string path)
        {
            // A path without '*' is used only if the directory exists. Otherwise null is returned
            // and ReInit skips the folder.
            if (!path.Contains("*"))
            {
                if (Directory.Exists(path))
                {
                    return new List<string> { path };
                }

                return null;
            }

            return GetDirs(path);
        }

        private void ReInit()
        {
            var settings = this.RuleSetProcessorFacade.GetFileHashCheckerSettings();
            this.ClearCheckers();
            this.NotWork = settings == null || !settings.Enabled;
            if (this.NotWork)
            {
                return;
            }

            this.Period = TimeSpan.FromSeconds(settings.Period);

            // sig advances only after a successful Init, so numbering counts working checkers
            // across all folders. For example, two folders matching 2 and 3 directories get minSig
            // + 1 through minSig + 5.
            var sig = 1;
            var minSig = MonitoringMethod.FileHashControl.GetMinSig();
            foreach (var folder in settings.Folders)
            {
                var paths = this.GetPath(folder.Path);
                if (paths == null || paths.Count == 0)
                {
                    continue;
                }

                foreach (var path in paths)
                {
                    var checker = new FileHashChecker();
                    try
                    {
                        var folderSig = minSig + sig;
                        checker.Init(folder, path, folderSig, this.AddLog);
                        this.checkers.Add(checker);
                        sig++;
                    }
                    catch (Exception e)
                    {
                        this.log.Error(e);
                    }
                }
            }
        }
    }
}
