/*
 * Watches a folder for newly created files and passes each file's full path, together with the
 * number sig given at Init, to the onchange callback. Init stores the settings and calls DoInit to
 * build the watcher; if that throws, needInit is set and CheckReInit retries. When Exclude is set,
 * the mask becomes an anchored regular expression and matching names are dropped in OnChanged.
 * Stop only turns event raising off.
 */
using System;
using System.Text.RegularExpressions;
using VALVOLIX.Analyzer.Agent.SysCheck;
using VALVOLIX.Contracts.DataContracts;
using NLog;
using System.IO;

namespace VALVOLIX.Analyzer.Agent.SysCheck.Implementations
{
    public class FileHashChecker
    {
        #region Fields

        private readonly NLog.Logger log = LogManager.GetLogger(typeof (FileHashChecker).ToString());
        private FileLogInfo info;
        private bool needInit;
        private Func<string, int, int> onchange;
        private string path;
        private Regex maskRegex;
        private FileSystemWatcher watcher;
        private int sig;

        #endregion

        #region Public

        public void CheckReInit()
        {
           
            if (needInit)
            {
                
                DoInit();
            }
           
        }

        public void Init(FileLogInfo info, string path, int sig, Func<string, int, int> onchange)
        {
            this.path = path;
            this.sig = sig;
            this.info = info;
            this.onchange = onchange;
            DoInit();
            
        }

        public void Stop()
        {
            if (watcher == null)
            {
                return;
            }
            watcher.EnableRaisingEvents = false;
        }

        #endregion

        #region Private

        private void DoInit()
        {
            try
            {
                watcher = new FileSystemWatcher
                {
                    Path = path,
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.LastAccess,
                    Filter =
                        string.IsNullOrEmpty(info.Mask) || info.Exclude ? "*.*" : info.Mask,
                    IncludeSubdirectories = info.Recursive
                };
                // The mask is placed between ^ and $ as regex text and is matched against the name
                // relative to the watched folder.
                if (info.Exclude)
                {
                    maskRegex = new Regex("^" + info.Mask + "$");
                }
                    // Only creation events are subscribed, whatever the Add, Change or Delete
                    // flags say.
                    watcher.Created += OnChanged;
                    watcher.EnableRaisingEvents = true;
                needInit = false;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                needInit = true;
            }
        }

        private void OnChanged(object source, FileSystemEventArgs e)
        {
            log.Debug(string.Format("пришел файл :{0}", e.FullPath));
            // With Exclude set and a non-empty mask, names matching the regex are dropped; an
            // empty mask excludes nothing.
            if (info.Exclude && !string.IsNullOrEmpty(info.Mask) && maskRegex.IsMatch(e.Name))
            {
                return;
            }
            onchange(e.FullPath, sig);
        }

        #endregion
    }
}
