/*
 * Declares one call, CheckChangeList, that returns a list of strings.
 */
using System.Collections.Generic;

namespace VALVOLIX.Analyzer.Agent.SysCheck
{
    public interface IRegistryChangeChecker
    {
        List<string> CheckChangeList();
    }

}
