/*
 * Describes one log decoder: its name, optional parent and children, the program pattern it
 * applies to, its PreMatch and Regex element lists, and a FieldOrdering list of setters that copy
 * captured strings onto an EventInfo. The Set* methods share the Action<EventInfo, string> shape,
 * so they can be placed in FieldOrdering as method groups. The Has* properties give null-safe
 * tests for optional parts, and IsMatchProgram decides whether the decoder applies to a given
 * program name. ToString produces a multi-line summary that leaves out every empty part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VALVOLIX.Analyzer.DataContracts
{
    /// <summary>
    /// Класс для хранения данных по декодеру
    /// </summary>
    public class DecoderInfo
    {
        public bool IsValid { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Nullable, so null is a third state besides true and false.
        /// </summary>
        public bool? ProcessResult { get; set; }

        public string ValidationError { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        public string Parent { get; set; }

        /// <summary>
        /// Регулярное выражение по которому производится отбор строк из лога
        /// </summary>
        public List<DecoderElement> Regex { get; set; }

        /// <summary>
        /// Набор выражений, по которым рассчитывается сдвиг для последующей работы регулярными выражениями в поле Regex
        /// </summary>
        public List<DecoderElement> PreMatch { get; set; }

        public List<DecoderInfo> Children { get; set; }

        public RegexEx Program { get; set; }

        public string FtsComment { get; set; }

        public bool UseOwnName { get; set; }

        /// <summary>
        /// Правило предварительной обработки строки, содержит имя плагина для предварительного разбора строки
        /// </summary>
        public string Plugin { get; set; }

        public DecoderTypes Type { get; set; }

        public FtsValues Fts { get; set; }

        /// <summary>
        /// A whitespace-only Parent counts as no parent, the same as null or empty.
        /// </summary>
        public bool HasParent
        {
            get { return !string.IsNullOrWhiteSpace(Parent); }
        }

        /// <summary>
        /// Null and an empty list both count as absent; HasPreMatch and HasChildren follow the same
        /// rule.
        /// </summary>
        public bool HasRegex
        {
            get { return Regex != null && Regex.Count > 0; }
        }

        public bool HasPreMatch
        {
            get { return PreMatch != null && PreMatch.Count > 0; }
        }

        public bool HasChildren
        {
            get { return Children != null && Children.Count > 0; }
        }

        /// <summary>
        /// Список действий по назначению полям EventInfo значений из полученных регулярных выражений в поле Regex и PreMatch
        /// </summary>
        public List<Action<EventInfo, string>> FieldOrdering { get; set; }

        public bool IsMatchProgram(string program)
        {
            // With no program name, the decoder matches only when it has no Program pattern. With
            // a name, it needs a pattern that matches, so a null Program rejects a line from
            // "sshd" but accepts a line with no program.
            if (string.IsNullOrWhiteSpace(program))
            {
                return Program == null;
            }

            return Program != null && Program.IsMatch(program);
        }

        public void SetDstUser(EventInfo lf, string field)
        {
            lf.DstUser = field;
        }

        public void SetSrcUser(EventInfo lf, string field)
        {
            lf.SrcUser = field;
        }

        public void SetSrcIp(EventInfo lf, string field)
        {
            lf.SrcIp = field;
        }

        public void SetDstIp(EventInfo lf, string field)
        {
            lf.DstIp = field;
        }

        public void SetSrcPort(EventInfo lf, string field)
        {
            lf.SrcPort = field;
        }

        public void SetDstPort(EventInfo lf, string field)
        {
            lf.DstPort = field;
        }

        public void SetProtocol(EventInfo lf, string field)
        {
            lf.Protocol = field;
        }

        public void SetAction(EventInfo lf, string field)
        {
            lf.Action = field;
        }

        public void SetId(EventInfo lf, string field)
        {
            lf.Id = field;
        }

        public void SetUrl(EventInfo lf, string field)
        {
            lf.Url = field;
        }

        public void SetData(EventInfo lf, string field)
        {
            lf.Data = field;
        }

        public void SetStatus(EventInfo lf, string field)
        {
            lf.Status = field;
        }

        public void SetSystemName(EventInfo lf, string field)
        {
            lf.SystemName = field;
        }

        /// <summary>
        /// Accepts the value and does nothing, for use where an Action&lt;EventInfo, string&gt; is
        /// required but no field should be set.
        /// </summary>
        public void SetNone(EventInfo lf, string field)
        {
        }

        /// <summary>
        /// Получить строственное представление декодера
        /// </summary>
        public override string ToString()
        {
            // Each AddNullable overload writes one "Name: value" line only when its value is
            // present, so a decoder with just a Name and a known Type prints two lines.
            var sb = new StringBuilder();

            AddNullable(sb, "Name", Name);
            AddNullable(sb, "PreMatch", PreMatch);
            AddNullable(sb, "Regex", Regex);
            AddNullable(sb, "Program", Program);
            AddNullable(sb, "FtsComment", FtsComment);
            // Type is omitted when it equals DecoderTypes.UnKnown.
            AddNullable(sb, "Type", Type);

            return sb.ToString();
        }

        private void AddNullable(StringBuilder sb, string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            sb.AppendLine(string.Format("{0}: {1}", name, value));
        }

        private void AddNullable(StringBuilder sb, string name, DecoderTypes value)
        {
            if (value == DecoderTypes.UnKnown)
            {
                return;
            }

            sb.AppendLine(string.Format("{0}: {1}", name, value));
        }

        private void AddNullable(StringBuilder sb, string name, List<string> value)
        {
            if (value == null || value.Count == 0)
            {
                return;
            }

            // The empty-list guard matters because Aggregate without a seed throws on an empty
            // sequence. Items are joined with ", ", so ["a", "b"] gives "PreMatch: a, b".
            sb.AppendLine(string.Format("{0}: {1}", name, value.Aggregate((x, n) => x + ", " + n)));
        }

        private void AddNullable(StringBuilder sb, string name, RegexEx value)
        {
            if (value == null)
            {
                return;
            }

            sb.AppendLine(string.Format("{0}: {1}", name, value));
        }

        private void AddNullable(StringBuilder sb, string name, List<DecoderElement> value)
        {
            if (value == null || value.Count == 0)
            {
                return;
            }

            // An element whose Regex is null yields a null string, and concatenation treats it as
            // empty, so elements a, null, b print as "a, , b".
            AddNullable(sb, name, value.Select(x => x.Regex?.ToString()).ToList());
        }
    }
}
