/*
 * Declares one call that returns a list of process strings.
 */
using System.Collections.Generic;

namespace VALVOLIX.Analyzer.Agent.SysCheck
{
    public interface IProcessChecker
    {
        List<string> GetProcess();
    }
}
