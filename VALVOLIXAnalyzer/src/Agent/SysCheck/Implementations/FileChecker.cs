/*
 * Watches one folder, described by a FileLogInfo, for file and directory events and reports each
 * event as a text line through the onchange callback. Init stores the settings and calls DoInit,
 * which builds a FileSystemWatcher only if the folder exists; otherwise needInit stays set and
 * later CheckReInit calls retry. The Add, Change and Delete flags choose which watcher events are
 * wired. With Exclude set, the mask is applied in the handlers as an extension to drop. Stop
 * disables and disposes the watcher.
 */
using System;
using VALVOLIX.Analyzer.Agent.SysCheck;
using VALVOLIX.Contracts.DataContracts;
using NLog;

using System.IO;

namespace VALVOLIX.Analyzer.Agent.SysCheck.Implementations
{
    public class FileChecker : IFileChecker
    {
        private readonly NLog.Logger log = LogManager.GetLogger(typeof (FileChecker).ToString());
        private FileLogInfo info;
        /// <summary>
        /// Set when the folder was missing or the watcher failed to start; CheckReInit retries only
        /// while it is true.
        /// </summary>
        private bool needInit;
        private Func<string, int> onchange;

        private FileSystemWatcher watcher;

        #region Implementation of IFileChecker



        public void CheckReInit()
        {

            if (needInit)
            {

                DoInit();
            }
        }

        public void Init(FileLogInfo info, Func<string, int> onchange)
        {
            this.info = info;
            this.onchange = onchange;
            DoInit();
            // DoInit has already run once here, so needInit tells whether this first attempt
            // failed.
            if (needInit)
            {
                log.Warn("Folder '{0}' is not watched yet; it is tried again every period.", info.Path);
            }
        }

        public void Stop()
        {
            if (watcher == null)
            {
                return;
            }
            // Event raising is turned off before disposal, and watcher is cleared so a second Stop
            // returns early and a later DoInit can build a new watcher.
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
            watcher = null;
        }

        #endregion

        #region Private

        private void DoInit()
        {
            if (!Directory.Exists(info.Path))
            {
                needInit = true;
                return;
            }

            try
            {
                // Disposes a watcher left from an earlier attempt before replacing it.
                watcher?.Dispose();
                // With Exclude set or no mask, the watcher sees every file through "*.*" and
                // excluded extensions are dropped in the handlers; otherwise the mask itself is
                // the watcher's filter.
                watcher = new FileSystemWatcher
                              {
                                  Path = info.Path,
                                  NotifyFilter =
                                      NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite |
                                      NotifyFilters.LastAccess,
                                  Filter =
                                      string.IsNullOrEmpty(info.Mask) || info.Exclude ? "*.*" : info.Mask,
                                  IncludeSubdirectories = info.Recursive
                              };
                if (info.Change)
                {
                    watcher.Changed += OnChanged;
                    watcher.Renamed += OnRenamed;
                }
                if (info.Add)
                {
                    watcher.Created += OnChanged;
                }
                if (info.Delete)
                {
                    watcher.Deleted += OnChanged;
                }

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
            // Example: Mask "*.log" becomes ".log", so with Exclude set an event for "a.log" is
            // skipped; the test is a substring check on the extension.
            if (info.Exclude && !string.IsNullOrEmpty(info.Mask) && Path.GetExtension(e.FullPath).Contains(info.Mask.Replace("*.", ".")))
            {
                return;
            }
            onchange(string.Format("{0} - {1}", e.ChangeType, e.FullPath));
        }

        private void OnRenamed(object source, RenamedEventArgs e)
        {
            // Renames are filtered on the old name's extension, so renaming a file to an excluded
            // extension is still reported.
            if (info.Exclude && !string.IsNullOrEmpty(info.Mask) && Path.GetExtension(e.OldFullPath).Contains(info.Mask.Replace("*.", ".")))
            {
                return;
            }
            onchange(string.Format("rename {0} to {1}", e.OldFullPath, e.FullPath));
        }

        #endregion
    }
}
