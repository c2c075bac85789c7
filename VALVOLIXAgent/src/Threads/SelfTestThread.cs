using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Common.ServiceControllers.Enums;
using VALVOLIX.Common.ServiceControllers.Implementations;
using VALVOLIX.Common.Threads.Implementations;
using VALVOLIX.L10n.Properties;
using Unity;
using NLog;

namespace VALVOLIX.Agent.Threads
{
    /// <summary>
    /// Rebuilds the self-report at most once per SelfTestPeriod. The check itself runs every
    /// second.
    /// </summary>
    public class SelfTestThread : ThreadBase
    {
        private const string StartInfFileName = "start.inf";

        private readonly Logger log = LogManager.GetLogger(typeof (SelfTestThread).ToString());
        private DateTime lastTest = DateTime.MinValue;
        
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        protected override void DoInit()
        {
            Period = TimeSpan.FromSeconds(1);
            // Runs at once so a report exists before the first tick. lastTest starts at MinValue,
            // so the period check passes.
            DoWork();
        }

        protected override bool DoWork()
        {
            var selfTestPeriod = TimeSpan.FromSeconds(SettingsProvider.SelfTestPeriod);

            if (DateTime.Now - lastTest < selfTestPeriod)
            {
                return false;
            }

            var strings = new List<string>();

            var version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            strings.Add(string.Format(Resources.ValvoLixAppVersion_Text, version));

            bool restricted;
            // restricted becomes true when the watcher service is stopped or not found.
            var watcherServiceStatus = GetServiceStatus(SettingsProvider.AgentWatcherName, out restricted,
                                                        Resources.AgentWatcherIsRunning_Text,
                                                        Resources.AgentWatcherIsStopped_Text,
                                                        Resources.AgentWatcherIsNotFound_Text);

            bool limitedNetAgentMode;
            var netAgentServiceStatus = GetServiceStatus(SettingsProvider.NetAgentName, out limitedNetAgentMode,
                                                         Resources.NetAgentIsRunning_Text,
                                                         Resources.NetAgentIsStopped_Text,
                                                         Resources.NetAgentIsNotFound_Text);

            // The sensor line goes before the watcher line, although the watcher status was read
            // first.
            if (!string.IsNullOrWhiteSpace(netAgentServiceStatus))
            {
                strings.Add(netAgentServiceStatus);
            }

            if (!string.IsNullOrWhiteSpace(watcherServiceStatus))
            {
                strings.Add(watcherServiceStatus);
            }

            if (SettingsProvider.IsClientPlus)
            {
                strings.Add(Resources.AgentWorksAsPartOfClientPlus_Text);
            }

            bool netRulesMissing = false;

            // netRulesMissing is set only when the rule file is absent. It then forces restricted
            // mode.
            if (File.Exists(SettingsProvider.NetRuleServiceFilePath))
            {
                var rulePackTime = SettingsProvider.RulePackUpdateTime;
                // DateTime.MinValue marks the default rule pack that has no update date.
                var rulesPackTimeStr = rulePackTime == DateTime.MinValue
                                           ? Resources.DefaultNetRules_Text
                                           : string.Format(Resources.NetRulesUpdateDate_Text, rulePackTime);

                strings.Add(rulesPackTimeStr);
            }
            else
            {
                strings.Add(Resources.NoneSensorNetRules_Text);
                netRulesMissing = true;
            }

            var ruleSetVersion = string.Format(Resources.RuleSetVersion_Text, SettingsProvider.RuleSetVersion);
            strings.Add(ruleSetVersion);

            // Restricted if the net rule file is missing, the sensor service is stopped or
            // missing, or the watcher is stopped or missing.
            var restrictedLevel = (netRulesMissing || limitedNetAgentMode || restricted)
                                      ? Resources.SensorRestrictedMode_Text
                                      : Resources.SensorFullMode_Text;

            strings.Add(restrictedLevel);

            var extRestoreString = GetExternalRestoreString();
            if(!string.IsNullOrWhiteSpace(extRestoreString))
                strings.Add(extRestoreString);

            // lastTest is updated only after the report is stored. An exception before this point
            // leaves the test due on the next tick.
            SettingsProvider.SelfReport.Set(strings);

            lastTest = DateTime.Now;

            PrintSelfTestResults();
            return false;
        }

        private string GetExternalRestoreString()
        {
            try
            {
                // The whole text of start.inf in the application folder is inserted. A missing
                // file or read error returns null, and the line is omitted.
                string infFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StartInfFileName);
                if (!File.Exists(infFilePath))
                    return null;
                string infFileData = File.ReadAllText(infFilePath);
                return string.Format(Resources.AgentStartedByControllerAt, infFileData);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return null;
        }

        private string GetServiceStatus(string serviceName, out bool limitedMode, string serviceIsRunningText, string serviceIsStoppedText, string serviceIsNotFoundText)
        {
            var status = ServiceInstaller.GetServiceStatus(serviceName);
            limitedMode = false;
            
            // Pending and paused states return null and leave limitedMode false. Such a service
            // adds no line and does not count as restricted.
            switch (status)
            {
                case ServiceState.Running:
                    return serviceIsRunningText;
                case ServiceState.Stopped:
                    limitedMode = true;
                    return serviceIsStoppedText;
                case ServiceState.NotFound:
                    limitedMode = true;
                    return serviceIsNotFoundText;
            }
            return null;
        }

        private void PrintSelfTestResults()
        {
            var sb = new StringBuilder();
            sb.AppendLine(Resources.SelfTestResult_Label);

            SettingsProvider.SelfReport.Get().ForEach(x => sb.AppendLine(x));

            // The lambda defers ToString until Info logging is enabled, although the builder is
            // filled regardless.
            log.Info(() => sb.ToString());
        }
    }
}
