namespace VALVOLIX.Agent.Threads.SystemCheck
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using VALVOLIX.Agent.Caches;
    using VALVOLIX.Analyzer.Agent.SysCheck;
    using VALVOLIX.Analyzer.Agent.SysCheck.Implementations;
    using VALVOLIX.Analyzer.DataContracts;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Common.Extensions;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.L10n.Properties;
    using VALVOLIX.Contracts.DataContracts;

    using Unity;

    using NLog;

    public class ProcessChangerThread : ThreadBase
    {
        private readonly IProcessChecker checker = new ProcessChecker();

        private readonly ILogger log = LogManager.GetLogger(typeof(ProcessChangerThread).ToString());
        
        [Dependency]
        public IProcessEventCache ProcessEventCache { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        private Regex MaskRegex { get; set; }

        protected override void DoInit()
        {
            this.RuleSetProcessorFacade.SubscribeForChanges(this.ReInit);
            this.ReInit();
        }

        protected override bool DoWork()
        {
            // Settings are read again on every pass, while MaskRegex stays as it was built at the
            // last ReInit.
            var info = this.RuleSetProcessorFacade.GetProcessesChangerSettings();
            // As in the file checks, an empty mask keeps every process; otherwise the matching
            // processes are kept, or dropped when Exclude is set.
            var res = this.checker.GetProcess()?.Where(x => string.IsNullOrEmpty(info.Mask) || this.MaskRegex.IsMatch(x) != info.Exclude).ToList();
            // The checker can return null, which counts the same as no new processes.
            if (res == null || res.Count == 0)
            {
                return false;
            }
            
            this.log.Info("Мониторинг процессов, появилось новых записей: {0}.", res.Count);
            var minSig = MonitoringMethod.ProcessControl.GetMinSig();
            var sb = new StringBuilder();
            // All new processes go into one event, one per line, instead of firing one rule per
            // process.
            res.ForEach(x => sb.AppendLine(x));
            var text = sb.ToString();
            var eventInfo = new SpecialEventInfo
                         {
                             Date = DateTime.Now,
                             Level = info.Level,
                             SigId = minSig,
                             Comment = Resources.ProcessChanges,
                             Log = text
                         };
            this.ProcessEventCache.Add(eventInfo);
            
            return false;
        }

        private void ReInit()
        {
            var info = this.RuleSetProcessorFacade.GetProcessesChangerSettings();
            this.NotWork = info == null || !info.Enabled;
            if (this.NotWork)
            {
                return;
            }

            // A Period of 0 means the 15-second default; any other value counts seconds.
            this.Period = info.Period == 0 ? TimeSpan.FromSeconds(15) : TimeSpan.FromSeconds(info.Period);
            // The regex is built even for an empty mask, but DoWork skips the regex whenever the
            // mask is empty.
            this.MaskRegex = new Regex(info.Mask, RegexOptions.Compiled);
        }
    }
}
