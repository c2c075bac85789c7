using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALVOLIX.Contracts.DataContracts;
using NLog;

namespace VALVOLIX.Analyzer.Parsers.Implementations
{
    /// <summary>
    /// Reads network signature lines, keeping only those with a msg and a numeric sid. Text keeps
    /// the whole line, so Save writes it back unchanged.
    /// </summary>
    public class NetRulesParser : INetRulesParser
    {
        private readonly Logger log = LogManager.GetLogger(typeof(NetRulesParser).ToString());

        public IEnumerable<NetRuleInfo> LoadFromFile(string filepath)
        {
            List<NetRuleInfo> result = new List<NetRuleInfo>();
            // A missing file gives an empty list rather than an error. A read failure is logged
            // and also gives the empty list, because result is replaced only on success.
            if (!File.Exists(filepath))
            {
                return result;
            }

            try
            {
                result = File.ReadAllLines(filepath).Select(ParseLine).Where(x => x != null).ToList();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// For example, 'alert tcp any any -&gt; any any (msg:"Test"; sid:1000; rev:1;)' gives
        /// Message "Test" and Sid 1000. Returns null for a blank line, or when msg, its closing
        /// quote-semicolon, a later sid, its semicolon or an integer sid is missing. Markers match
        /// case-insensitively.
        /// </summary>
        public NetRuleInfo ParseLine(string line)
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                return null;
            }

            string msgStart = "(msg:\"";
            int firstIndex = line.IndexOf(msgStart, 0, StringComparison.InvariantCultureIgnoreCase);
            if (firstIndex < 0)
            {
                return null;
            }

            string msgEnd = "\";";
            int lastIndex = line.IndexOf(msgEnd, firstIndex + msgStart.Length, StringComparison.InvariantCultureIgnoreCase);
            if (lastIndex < 0)
            {
                return null;
            }

            string message = line.Substring(firstIndex + msgStart.Length, lastIndex - firstIndex - msgStart.Length);

            string sidKey = "sid:";
            // sid is searched only after the message ends, so "sid:" inside the message text is
            // not picked up.
            firstIndex = line.IndexOf(sidKey, lastIndex + msgEnd.Length, StringComparison.InvariantCultureIgnoreCase);
            if (firstIndex < 0)
            {
                return null;
            }
            lastIndex = line.IndexOf(";", firstIndex + sidKey.Length, StringComparison.InvariantCultureIgnoreCase);
            if (lastIndex < 0)
            {
                return null;
            }
            int sid;
            if (!Int32.TryParse(line.Substring(firstIndex + sidKey.Length, lastIndex - firstIndex - sidKey.Length).Trim(), out sid))
            {
                return null;
            }

            return new NetRuleInfo
            {
                Message = message,
                Sid = sid,
                Level = 0,
                Text = line
            };
        }


        /// <summary>
        /// Null rules leave the file empty. Returns false only when writing throws, after logging
        /// it.
        /// </summary>
        public bool Save(string filepath, IEnumerable<NetRuleInfo> rules)
        {
            try
            {
                if (rules != null)
                {
                    IEnumerable<string> lines = rules.Select(x => x.Text);
                    File.WriteAllLines(filepath, lines);
                }
                else
                {
                    File.WriteAllText(filepath, string.Empty);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
            return true;
        }
    }
}
