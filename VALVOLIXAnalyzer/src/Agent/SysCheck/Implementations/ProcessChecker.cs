/*
 * Reports processes started since the previous call by keeping the last snapshot of running
 * processes keyed by id and name. GetProcess takes a new snapshot and GetDifference lists entries
 * whose key was absent before, each with its command line from a WMI query, then stores the new
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Text;

namespace VALVOLIX.Analyzer.Agent.SysCheck.Implementations
{
    public class ProcessChecker : IProcessChecker
    {
      
        /// <summary>
        /// Keys look like "1234: notepad", so a reused id under a different name counts as a new
        /// process.
        /// </summary>
        private Dictionary<string, Tuple<int, string>> processes =
            new Dictionary<string, Tuple<int, string>>();

        #region Implementation of IProcessChecker

        public List<string> GetProcess()
        {
            Dictionary<string, Tuple<int, string>> result =
                Process.GetProcesses()
                       .ToDictionary(x => string.Format("{0}: {1}", x.Id, x.ProcessName), x => new Tuple<int, string>(x.Id, x.ProcessName));

            return GetDifference(result);
        }    

        #endregion
        private static string GetCommandLine(int processId)
        {
            try
            {
                var result = new StringBuilder();
                using (var searcher =
                    new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " +
                                                 processId))
                {
                    foreach (ManagementBaseObject queryObj in searcher.Get())
                    {
                        result.Append((queryObj["CommandLine"]));
                        result.Append(" ");
                    }
                }
                return result.ToString();
            }
            catch (Win32Exception ex) when (ex.ErrorCode == -2147467259)
            {
                // Only a Win32Exception with this exact error code yields an empty command line;
                // other exceptions reach the caller.
                return string.Empty;
            }
        }

        private List<string> GetDifference(Dictionary<string, Tuple<int, string>> newResult)
        {
            // The first call, or a call that finds no processes, stores the snapshot and returns
            // null rather than an empty list, so callers must handle null.
            if (processes.Count == 0 || newResult.Count == 0)
            {
                processes = newResult;
                return null;
            }
            var diff = new List<string>();
            diff.AddRange(
                newResult.Where(item => !processes.ContainsKey(item.Key)).Select(x => string.Format("{0} - {1}", x.Value.Item2, GetCommandLine(x.Value.Item1))));
            processes = newResult;
            return diff;
        }
    }
}
