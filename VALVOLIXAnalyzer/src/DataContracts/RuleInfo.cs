/*
 * Holds one rule's settings: string and RegexEx conditions such as Match, Regex, ProgramName,
 * ports, user and status; numeric settings such as SigID, Level, Frequency and Timeframe; group
 * names; and two lists of child rules. Children merges the two child lists on each read, and
 * ToString writes a summary with one line per field. No matching logic lives here; the class only
 * carries values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VALVOLIX.Analyzer.Constants;

namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    ///     Класс-контейнер для хранения информации из rule
    /// </summary>
    public class RuleInfo
    {
        /// <summary>
        /// These lower-case members are plain public fields rather than properties, so other code
        /// can change them in place or pass them by ref.
        /// </summary>
        public int __frequency;

        public int ckignore;

        public byte context;

        public int firedtimes;

        public int group_prev_matched_sz;

        public int ignore_time;

        public int time_ignored;

        public string Action
        {
            get;
            set;
        }

        public AlertOptions alert_opts
        {
            get;
            set;
        }

        public string Category
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a new list on every read, with IfSigChildren first and then IfSigMatchChildren,
        /// skipping either when null. Adding to or removing from the result does not change the
        /// rule, though the child objects are the same instances.
        /// </summary>
        public List<RuleInfo> Children
        {
            get
            {
                var children = new List<RuleInfo>();
                if (IfSigChildren != null)
                {
                    children.AddRange(IfSigChildren);
                }

                if (IfSigMatchChildren != null)
                {
                    children.AddRange(IfSigMatchChildren);
                }

                return children;
            }
        }

        public string Comment
        {
            get;
            set;
        }

        public ContextOptions ContextOptions
        {
            get;
            set;
        }

        public string DayTime
        {
            get;
            set;
        }

        public string DecodedAs
        {
            get;
            set;
        }

        public List<RuleInfoDetail> Details
        {
            get;
            set;
        }

        /// <summary>
        /// Source and destination IPs are plain strings, while ports, user, id and the other
        /// conditions are RegexEx patterns.
        /// </summary>
        public string DstIp
        {
            get;
            set;
        }

        public RegexEx DstPort
        {
            get;
            set;
        }

        public RegexEx ExtraData
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        ///     Количество правил, которые должны совпадать с правилом
        /// </summary>
        public int Frequency
        {
            get;
            set;
        }

        public List<string> Groups
        {
            get;
            set;
        }

        public RegexEx HostName
        {
            get;
            set;
        }

        public RegexEx Id
        {
            get;
            set;
        }

        public string IfGroup
        {
            get;
            set;
        }

        public List<string> IfMatchedGroups
        {
            get;
            set;
        }

        public string IfMatchedSid
        {
            get;
            set;
        }

        public string IfSid
        {
            get;
            set;
        }

        public List<RuleInfo> IfSigChildren
        {
            get;
            set;
        }

        public List<RuleInfo> IfSigMatchChildren
        {
            get;
            set;
        }

        public FtsValues Ignore
        {
            get;
            set;
        }

        public int IgnorePeriod
        {
            get;
            set;
        }

        public bool IsEnabled
        {
            get;
            set;
        }

        public int Level
        {
            get;
            set;
        }

        public RegexEx Match
        {
            get;
            set;
        }

        public int MaxSize
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so null is a third state besides true and false.
        /// </summary>
        public bool? ProcessResult
        {
            get;
            set;
        }

        public RegexEx ProgramName
        {
            get;
            set;
        }

        /// <summary>
        ///     Полное сообщение, которое получилось
        /// </summary>
        public RegexEx Regex
        {
            get;
            set;
        }

        public int SigID
        {
            get;
            set;
        }

        public string SrcIp
        {
            get;
            set;
        }

        public RegexEx SrcPort
        {
            get;
            set;
        }

        public RegexEx Status
        {
            get;
            set;
        }

        public int Timeframe
        {
            get;
            set;
        }

        public RegexEx Url
        {
            get;
            set;
        }

        public RegexEx User
        {
            get;
            set;
        }

        public string WeekDay
        {
            get;
            set;
        }

        /// <summary>
        ///     To string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // SigID and Level are always written, even when 0, because the int overload has no
            // empty check. Every other field is written only when set, in the fixed order below.
            var sb = new StringBuilder();

            AddNullable(sb, "SigID", SigID);
            AddNullable(sb, "Level", Level);
            AddNullable(sb, "Category", Category);
            AddNullable(sb, "ProgramName", ProgramName);
            // Groups are joined with ", ", so ["sshd", "auth"] prints "Groups: sshd, auth".
            AddNullable(sb, "Groups", Groups);
            AddNullable(sb, "DecodedAs", DecodedAs);
            AddNullable(sb, "Match", Match);
            AddNullable(sb, "Regex", Regex);
            AddNullable(sb, "Status", Status);
            AddNullable(sb, "HostName", HostName);
            AddNullable(sb, "SrcIp", SrcIp);
            AddNullable(sb, "SrcPort", SrcPort);
            AddNullable(sb, "DstIp", DstIp);
            AddNullable(sb, "DstPort", DstPort);
            AddNullable(sb, "User", User);
            AddNullable(sb, "Id", Id);
            AddNullable(sb, "ExtraData", ExtraData);
            AddNullable(sb, "Action", Action);

            return sb.ToString();
        }

        /// <summary>
        /// No guard here, so a default int still produces a line such as "Level: 0".
        /// </summary>
        private static void AddNullable(StringBuilder sb, string name, int value)
        {
            sb.AppendLine(string.Format("{0}: {1}", name, value));
        }

        private static void AddNullable(StringBuilder sb, string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            sb.AppendLine(string.Format("{0}: {1}", name, value));
        }

        private static void AddNullable(StringBuilder sb, string name, List<string> value)
        {
            if (value == null || value.Count == 0)
            {
                return;
            }

            // Aggregate without a seed throws on an empty sequence, which the Count check above
            // prevents; a single item prints unchanged.
            sb.AppendLine(string.Format("{0}: {1}", name, value.Aggregate((x, n) => x + ", " + n)));
        }

        private static void AddNullable(StringBuilder sb, string name, RegexEx value)
        {
            // A null RegexEx is skipped entirely, unlike a RegexEx with no inner regex, which
            // still prints its name.
            if (value == null)
            {
                return;
            }

            // Formats through RegexEx.ToString, which returns null when its inner regex is null;
            // string.Format renders that as empty, giving a line like "Match: ".
            sb.AppendLine(string.Format("{0}: {1}", name, value));
        }
    }
}
