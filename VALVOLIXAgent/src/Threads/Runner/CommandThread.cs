using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALVOLIX.Analyzer.Agent.Command;
using VALVOLIX.Analyzer.Agent.Command.Implementations;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common.Extensions;
using VALVOLIX.Common.Threads.Implementations;
using VALVOLIX.Contracts.DataContracts;
using Unity;
using NLog;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Common.Abstract.Validators;

namespace VALVOLIX.Agent.Threads.Runner
{
    /// <summary>
    /// Runs the configured commands every period and reports new or mask-matching output as a fired
    /// rule.
    /// </summary>
    public class CommandThread : ThreadBase
    {
        private readonly List<CommandInfo> commands = new List<CommandInfo>();
        private readonly ICmdExecutor executor = new CmdExecutor();
        private readonly Logger log = LogManager.GetLogger(typeof (CommandThread).ToString());
        
        [Dependency]
        public ICmdCommandsValidator CmdCommandsValidator { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        protected override void DoInit()
        {
            RuleSetProcessorFacade.SubscribeForChanges(ReInit);
            ReInit();
        }

        protected override bool DoWork()
        {
            // Commands run while the lock is held, so a reconfiguration waits until the whole
            // batch ends.
            lock (commands)
            {
                foreach (var item in commands)
                {
                    ProcessCommand(item);
                }
            }
            return false;
        }

        private void ProcessCommand(CommandInfo item)
        {
            var result = executor.RunAsync(item.Text);    
            result = item.GetDifference(result);
            // Empty output after filtering means nothing is reported.
            if (result == string.Empty)
            {
                return;
            }

            log.Info("Команда {0} выполнена", item.Text);
            // SigID is the Command base plus the command's position among valid commands, so the
            // first valid command gets base + 1. Skipping an invalid command shifts the IDs of the
            // ones after it.
            var minSigId = MonitoringMethod.CommandControl.GetMinSig();
            var ruleInfo = new RuleInfo
                      {
                          Comment = item.Text, 
                          Level = item.Level, 
                          SigID = minSigId + item.ID
                      };
            StatisticsAggregator.SysRuleFired(ruleInfo, result);
        }

        private void ReInit()
        {
            var settings = RuleSetProcessorFacade.GetCommandSettings();
            lock (commands)
            {
                commands.Clear();
                // Null settings, disabled settings or an empty list stop work, and the old
                // commands are already cleared.
                NotWork = settings == null || !settings.Enabled || settings.Commands.Count == 0;
                if (NotWork)
                {
                    return;
                }

                var newCommands = new List<CommandInfo>();
                int id = 1;
                foreach (var commandParams in settings.Commands)
                {
                    if (CmdCommandsValidator.IsValid(commandParams.Command))
                    {
                        newCommands.Add(new CommandInfo(commandParams, id++, settings.Level));
                    }
                    else
                    {
                        log.Warn(string.Format("Invalid command \"{0}\" skipped.", commandParams.Command));
                    }
                }

                if (newCommands.Count == 0)
                {
                    NotWork = true;
                    return;
                }

                commands.AddRange(newCommands);
            }
            // A period of 0 means 15 seconds. This is not reached when the thread is set not to
            // work.
            Period = settings.Period == 0
                         ? TimeSpan.FromSeconds(15)
                         : TimeSpan.FromSeconds(settings.Period);
        }

        private class CommandInfo
        {
            private readonly bool delta;
            private readonly Regex maskRegex;
            private List<string> commandResult = new List<string>();

            public CommandInfo(CommandParamsInfo info, int id, int level)
            {
                ID = id;
                Text = info.Command;
                delta = info.Delta;
                Level = level;
                // A null mask becomes an empty pattern, which matches every string.
                var mask = info.Mask ?? string.Empty;
                maskRegex = new Regex(mask, RegexOptions.Compiled);
            }

            internal int ID { get; }

            internal int Level { get; }

            internal string Text { get; }

            public string GetDifference(string newResult)
            {
                if (!delta)
                {
                    // Without delta, the whole output is reported if the mask matches anywhere in
                    // it.
                    return maskRegex.IsMatch(newResult) ? newResult : string.Empty;
                }

                // Split on Environment.NewLine, and blank lines are dropped.
                var lines = newResult.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries).ToList();
                // With no previous lines, or an empty result, the whole output is returned
                // unfiltered by the mask, and the baseline is reset.
                if (commandResult.Count == 0 || lines.Count == 0)
                {
                    commandResult = lines;
                    return newResult;
                }

                // Only lines absent from the previous run and matching the mask are kept. The
                // baseline becomes the full current output, so a line that disappears and comes
                // back is reported again.
                var newLines = lines.Where(line => !commandResult.Contains(line) && maskRegex.IsMatch(line)).ToArray();
                commandResult = lines;
                return string.Join(Environment.NewLine, newLines).Trim();
            }
        }
    }
}
