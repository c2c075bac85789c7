// Stand-in for System.Management (WMI), which Mono does not implement: only the one query that
// ProcessChecker makes ("SELECT CommandLine FROM Win32_Process WHERE ProcessId = N"), answered
// from /proc/<pid>/cmdline. Compiled into the analyzer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        public ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementObject(Dictionary<string, object> properties) : base(properties)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex ProcessQuery =
            new Regex(@"^SELECT\s+CommandLine\s+FROM\s+Win32_Process\s+WHERE\s+ProcessId\s*=\s*(\d+)$", RegexOptions.IgnoreCase);

        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// One object with the process's command line (arguments joined by spaces), none when the
        /// process is gone.
        /// </summary>
        public IEnumerable<ManagementObject> Get()
        {
            var match = ProcessQuery.Match(queryString.Trim());
            if (!match.Success) throw new ManagementException("Unsupported query: " + queryString);
            var cmdlineFile = Path.Combine("/proc", match.Groups[1].Value, "cmdline");
            string cmdline;
            try
            {
                cmdline = File.ReadAllText(cmdlineFile);
            }
            catch (IOException)
            {
                yield break;
            }
            yield return new ManagementObject(new Dictionary<string, object>
            {
                { "CommandLine", cmdline.TrimEnd('\0').Replace('\0', ' ') }
            });
        }

        public void Dispose()
        {
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
