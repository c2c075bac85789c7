/*
 * Declares a checker that Init prepares from a path and reports success for, before
 * CheckChangeList is used.
 */
using System.Collections.Generic;

namespace VALVOLIX.Analyzer.Agent.SysCheck
{
    public interface IRegistryChecker
    {
        #region Public properties

        int ID { get; set; }

        #endregion

        #region Public methods

        List<string> CheckChangeList();

        bool Init(string path);

        #endregion
    }

}
