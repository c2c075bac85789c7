using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using VALVOLIX.Analyzer.DataContracts;
using NLog;

namespace VALVOLIX.Analyzer.Parsers.Implementations
{
    /// <summary>
    /// Parses rule XML files into RuleInfo and can optionally nest each rule under the earlier
    /// rules it depends on.
    /// </summary>
    public class RuleParser : XmlParserBase, IRuleParser
    {
        private readonly Logger log = LogManager.GetLogger(typeof (RuleParser).ToString());

        public IList<RuleInfo> LoadRulesFromFile(string filepath, bool isArrangedRules = true)
        {
            List<RuleInfo> rules = new List<RuleInfo>();
            try
            {
                string filename = Path.GetFileName(filepath);
                StreamReader sr = new StreamReader(filepath);
                // A rule file holds several top-level elements, so it is wrapped in one root to
                // parse as a single element.
                string group = "<body>" + sr.ReadToEnd() + "</body>";
                sr.Close();

                // Variables are replaced as plain text across the whole file, and the text is
                // parsed again so rules see the substituted values. For example, a var named X
                // with value 10 turns every "$X" into "10", but not the start of "$XY".
                foreach (XElement variable in XElement.Parse(group).Elements("var"))
                {
                    string varName = GetAttributeValue(variable, "name");
                    group = Regex.Replace(group, Regex.Escape("$" + varName) + @"(?!\w)", x => variable.Value);
                }
                // Only rule elements directly inside a group are read. Each one receives the
                // group's name attribute.
                foreach (XElement element in XElement.Parse(group).Elements("group"))
                {
                    string groups = GetAttributeValue(element, "name");
                    foreach (XElement ruleElement in element.Elements("rule"))
                    {
                        RuleInfo ri = ParseRule(ruleElement, groups);
                        if (ri != null)
                        {
                            ri.FileName = filename;
                            rules.Add(ri);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the rules parsed so far are still returned, and arranged if
                // requested.
                log.Error(ex, "Error parse file with rules.");
            }

            if (!isArrangedRules)
            {
                return rules;
            }
            return ArrangeRules(rules);
        }

        private static List<string> GetCommaSeparatedData(XElement element, string name)
        {
            string data = GetAllElementsContent(element, name);
            if (!string.IsNullOrWhiteSpace(data))
            {
                return data.Split(',').ToList().Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            }
            return new List<string>();
        }

        /// <summary>
        /// Depth-first search that collects every rule with the id at any depth, through both child
        /// lists. A null or empty collection yields nothing.
        /// </summary>
        private static List<RuleInfo> GetFromHierarchy(ICollection<RuleInfo> rules, int sigId)
        {
            List<RuleInfo> result = new List<RuleInfo>();
            if (rules == null || rules.Count == 0)
            {
                return result;
            }
            foreach (RuleInfo ruleInfo in rules)
            {
                if (ruleInfo.SigID == sigId)
                {
                    result.Add(ruleInfo);
                }
                result.AddRange(GetFromHierarchy(ruleInfo.IfSigChildren, sigId));
                result.AddRange(GetFromHierarchy(ruleInfo.IfSigMatchChildren, sigId));
            }
            return result;
        }

        /// <summary>
        /// Any value at or below zero becomes 0.
        /// </summary>
        private static int GetIntZeroAttributeValue(XElement element, string name)
        {
            int val = GetIntAttributeValue(element, name);
            if (val <= 0)
            {
                return 0;
            }
            return val;
        }

        /// <summary>
        /// "5700, 5701" becomes [5700, 5701], and a blank string gives an empty list. A non-numeric
        /// entry makes int.Parse throw.
        /// </summary>
        private static IEnumerable<int> GetSigIds(string sigIds)
        {
            if (string.IsNullOrWhiteSpace(sigIds))
            {
                return new List<int>();
            }
            return sigIds.Split(',').Select(x => x.Trim()).Select(int.Parse).ToList();
        }

        /// <summary>
        /// Rules are taken in file order, so a parent is found only if it came earlier. A rule
        /// whose if_sid and if_matched_sid match nothing already arranged stays at the top level.
        /// Ids are looked up at any depth, and a rule can be attached under several parents in both
        /// child lists, once under each parent.
        /// </summary>
        private IList<RuleInfo> ArrangeRules(IEnumerable<RuleInfo> rules)
        {
            List<RuleInfo> arranged = new List<RuleInfo>();
            foreach (RuleInfo ri in rules)
            {
                var sigParents = GetSigIds(ri.IfSid).SelectMany(x => GetFromHierarchy(arranged, x)).Distinct().ToList();
                var matchParents = GetSigIds(ri.IfMatchedSid).SelectMany(x => GetFromHierarchy(arranged, x)).Distinct().ToList();
                if (sigParents.Count == 0 && matchParents.Count == 0)
                {
                    arranged.Add(ri);
                }
                else
                {
                    foreach (RuleInfo parent in sigParents)
                    {
                        if (parent.IfSigChildren == null)
                        {
                            parent.IfSigChildren = new List<RuleInfo>();
                        }
                        parent.IfSigChildren.Add(ri);
                    }
                    foreach (RuleInfo parent in matchParents)
                    {
                        if (parent.IfSigMatchChildren == null)
                        {
                            parent.IfSigMatchChildren = new List<RuleInfo>();
                        }
                        parent.IfSigMatchChildren.Add(ri);
                    }
                }
            }
            return arranged;
        }

        /// <summary>
        /// More than one occurrence is logged but still counts as present.
        /// </summary>
        private bool ElementPresent(XElement element, string name)
        {
            List<XElement> entries = element.Elements(name).ToList();
            if (entries.Count == 0)
            {
                return false;
            }
            if (entries.Count > 1)
            {
                log.Error("To many elements '{0}'.", name);
            }
            return true;
        }

        /// <summary>
        /// A missing type counts as text. An unknown type is logged and leaves Type at its default.
        /// </summary>
        private RuleInfoDetail ParseDetails(XElement element)
        {
            RuleInfoDetail info = new RuleInfoDetail {Data = element.Value};
            switch (GetAttributeValue(element, "type"))
            {
                case null:
                case "text":
                    info.Type = RuleInfoDetailTypes.Text;
                    break;
                case "link":
                    info.Type = RuleInfoDetailTypes.Link;
                    break;
                case "cve":
                    info.Type = RuleInfoDetailTypes.Cve;
                    break;
                case "osvdb":
                    info.Type = RuleInfoDetailTypes.Osvdb;
                    break;
                case "bugtrack":
                    info.Type = RuleInfoDetailTypes.BugTrack;
                    break;
                default:
                    log.Error(string.Format("Unknown type RuleInfoDetail {0}.", GetAttributeValue(element, "type")));
                    break;
            }
            return info;
        }

        /// <summary>
        /// Each field named in the comma-separated ignore attribute sets its flag. The attribute is
        /// parsed as a period only when no flag was set.
        /// </summary>
        private FtsValues ParseIgnores(XElement element, out int ignorePeriod)
        {
            List<string> ignores = GetAttributeValue(element, "ignore").Split(',').Select(x => x.Trim()).ToList();
            FtsValues result = FtsValues.FTS_NO;
            if (ignores.Contains("user"))
            {
                result = result | FtsValues.FTS_DSTUSER;
            }
            if (ignores.Contains("srcip"))
            {
                result = result | FtsValues.FTS_SRCIP;
            }
            if (ignores.Contains("dstip"))
            {
                result = result | FtsValues.FTS_DSTIP;
            }
            if (ignores.Contains("id"))
            {
                result = result | FtsValues.FTS_ID;
            }
            if (ignores.Contains("location"))
            {
                result = result | FtsValues.FTS_LOCATION;
            }
            if (ignores.Contains("data"))
            {
                result = result | FtsValues.FTS_DATA;
            }
            if (ignores.Contains("name"))
            {
                result = result | FtsValues.FTS_NAME;
            }
            ignorePeriod = 0;
            if (result == 0)
            {
                ignorePeriod = int.Parse(GetAttributeValue(element, "ignore"));
            }
            return result;
        }

        private RuleInfo ParseRule(XElement rule, string groups)
        {
            RuleInfo ri = new RuleInfo();
            ri.SigID = GetIntAttributeValue(rule, "id");
            ri.Level = GetIntAttributeValue(rule, "level");
            // The rule is dropped when its id or level falls below these bounds.
            if (ri.SigID < 0 || ri.Level < -1)
            {
                log.Error("Invalid rule - at least ID and level must be specified.");
                return null;
            }
            List<string> options = new List<string> {"id", "level", "noalert", "frequency", "timeframe", "ignore", "maxsize"};
            List<string> subOptions = new List<string>
            {
                "group", "description", "if_sid", "srcip", "dstip", "match", "regex", "decoded_as", "same_source_ip", "if_matched_sid", "info", "program_name", "id", "action", "url", "user", "extra_data", "weekday", "hostname", "status", "category", "if_group", "if_matched_group"
            };
            // Attributes and elements outside these lists are handed to StoreUnknowns.
            StoreUnknowns(rule, options, subOptions);
            if (GetIntAttributeValue(rule, "noalert") >= 0)
            {
                ri.alert_opts |= AlertOptions.NO_ALERT;
            }
            ri.Frequency = GetIntZeroAttributeValue(rule, "frequency");
            ri.Timeframe = GetIntZeroAttributeValue(rule, "timeframe");
            ri.MaxSize = GetIntZeroAttributeValue(rule, "maxsize");
            if (GetIntAttributeValue(rule, "ignore") >= 0)
            {
                int ignorePeriod;
                ri.Ignore = ParseIgnores(rule, out ignorePeriod);
                ri.IgnorePeriod = ignorePeriod;
            }
            // A rule with no child elements is rejected even if its attributes are valid.
            if (!rule.Elements().Any())
            {
                log.Error("Invalid rule - no rule options found.");
                return null;
            }
            // The enclosing group name is joined to the rule's own groups without a separator, so
            // it must end with a comma to stay separate. For example, "syslog," + "sshd," splits
            // into [syslog, sshd], and empty pieces are dropped.
            string allGroups = groups + GetAllElementsContent(rule, "group");
            if (String.IsNullOrEmpty(allGroups))
            {
                log.Error("Invalid rule - no group options found.");
                return null;
            }
            ri.Groups = allGroups.Split(',').ToList().Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
            ri.IfGroup = GetSingleElementValue(rule, "if_group");
            ri.IfMatchedGroups = GetCommaSeparatedData(rule, "if_matched_group");
            ri.Comment = GetAllElementsContent(rule, "description");
            ri.ProgramName = ParseRegexIfExists(rule, "program_name");
            ri.Id = ParseRegexIfExists(rule, "id");
            ri.Action = GetSingleElementValue(rule, "action");
            ri.Url = ParseRegexIfExists(rule, "url");
            ri.User = ParseRegexIfExists(rule, "user");
            ri.ExtraData = ParseRegexIfExists(rule, "extra_data");
            ri.WeekDay = GetSingleElementValue(rule, "weekday");
            ri.HostName = ParseRegexIfExists(rule, "hostname");
            ri.Status = ParseRegexIfExists(rule, "status");
            ri.Category = GetSingleElementValue(rule, "category");
            ri.IfSid = GetSingleElementValue(rule, "if_sid");
            ri.SrcIp = GetSingleElementValue(rule, "srcip");
            ri.DstIp = GetSingleElementValue(rule, "dstip");
            ri.Match = ParseMultiFieldRegex(rule, "match");
            ri.Regex = ParseMultiFieldRegex(rule, "regex");
            ri.DecodedAs = GetSingleElementValue(rule, "decoded_as");
            if (ElementPresent(rule, "same_source_ip"))
            {
                ri.ContextOptions |= ContextOptions.SAME_SRCIP;
            }
            ri.IfMatchedSid = GetSingleElementValue(rule, "if_matched_sid");
            foreach (XElement infoElement in rule.Elements("info"))
            {
                RuleInfoDetail detail = ParseDetails(infoElement);
                if (detail != null)
                {
                    if (ri.Details == null)
                    {
                        ri.Details = new List<RuleInfoDetail>();
                    }
                    ri.Details.Add(detail);
                }
            }
            return ri;
        }
    }
}
