/*
 * Declares a checker set up from a FileLogInfo and a callback, and ended by Stop.
 */
using System;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Analyzer.Agent.SysCheck
{
    public interface IFileChecker
    {
        #region Public methods

        void Init(FileLogInfo info, Func<string, int> onchange);

        void Stop();

        #endregion
    }
}
