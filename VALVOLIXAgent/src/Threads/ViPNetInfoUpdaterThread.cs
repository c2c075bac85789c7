using System;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Common.ViPNet;
using VALVOLIX.Common.Threads.Implementations;
using Unity;

namespace VALVOLIX.Agent.Threads
{
    public class ViPNetInfoUpdaterThread : ThreadBase
    {
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        protected override void DoInit()
        {
            Period = TimeSpan.FromSeconds(5);
        }

        protected override bool DoWork()
        {
            var sysInfo = new ViPNetHelper().GetSysInfo();

            // A null result keeps the previous info instead of clearing it. Polled every 5
            // seconds.
            if (sysInfo != null)
            {
                SettingsProvider.ViPNetSysInfo = sysInfo;
            }

            return false;
        }
    }
}
