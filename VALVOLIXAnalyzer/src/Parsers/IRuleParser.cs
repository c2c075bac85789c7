/*
 * Declares loading rules from a file, with isArrangedRules true unless the caller passes it.
 */
using System.Collections.Generic;
using VALVOLIX.Analyzer.DataContracts;

namespace VALVOLIX.Analyzer.Parsers
{
    public interface IRuleParser
    {
        IList<RuleInfo> LoadRulesFromFile(string filepath, bool isArrangedRules = true);
        void NotifyUnknowns();
    }
}
