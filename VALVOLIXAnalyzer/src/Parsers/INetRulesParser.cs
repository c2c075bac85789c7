/*
 * Declares loading net rules from a file, parsing one line into a rule, and saving rules.
 */
using System.Collections.Generic;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Analyzer.Parsers
{
    public interface INetRulesParser
    {
        IEnumerable<NetRuleInfo> LoadFromFile(string filepath);

        NetRuleInfo ParseLine(string line);

        bool Save(string filepath, IEnumerable<NetRuleInfo> rules);
    }
}
