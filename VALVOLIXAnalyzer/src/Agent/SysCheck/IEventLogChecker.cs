/*
 * Declares a checker started by Init with a string and a change callback, and ended by Stop.
 */
using System;

namespace VALVOLIX.Analyzer.Agent.SysCheck
{
    public interface IEventLogChecker
    {
        #region IEventLogChecker Members

        void Init(string info, Func<string, int> onchange);

        void Stop();

        #endregion
    }
}
