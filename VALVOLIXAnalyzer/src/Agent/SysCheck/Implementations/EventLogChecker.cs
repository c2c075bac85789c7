/*
 * Satisfies the event-log checker interface without watching anything: Init and CheckReInit both
 * route to DoInit, whose body is empty, and Stop returns at once, so no callback is invoked.
 */
using System;
using VALVOLIX.Analyzer.Agent.SysCheck;

namespace VALVOLIX.Analyzer.Agent.SysCheck.Implementations
{
    public class EventLogChecker : IEventLogChecker
    {
        #region Implementation of IEventLogChecker

        public void CheckReInit()
        {
            DoInit();
        }

        public void Init(string info, Func<string, int> onchange)
        {
            DoInit();
        }

        public void Stop()
        {
        }

        #endregion

        #region Private methods

        private void DoInit()
        {
        }

        #endregion
    }
}
