using System;
using System.IO;
using System.Net.NetworkInformation;
using VALVOLIX.Agent.Plus;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Agent.Threads.Mining;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Common.ServiceControllers.Enums;
using VALVOLIX.Common.ServiceControllers.Implementations;
using VALVOLIX.Common.Threads.Implementations;
using VALVOLIX.Contracts.DataContracts;
using VALVOLIX.L10n.Properties;
using Unity;
using NLog;
using Helpers.Utils.Network;

namespace VALVOLIX.Agent.Threads.WatchDog
{
    /// <summary>
    /// Keeps the watcher service running and the sensor service matching the net agent rule set. It
    /// also keeps HOME_NET in snort.conf in line with local addresses.
    /// </summary>
    public class NetWatchDog : ThreadBase
    {
        readonly object locker = new object();
        private readonly Logger log = LogManager.GetLogger(typeof (NetWatchDog).ToString());
        
        [Dependency]
        public IClientRuleSetProcessor ClientRuleSetProcessor { get; set; }

        [Dependency]
        public INetRuleAggregator NetRuleAggregator { get; set; }
        
        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }
        
        public SyslogNetAlertThread Syslog { get; set; }

        public NetWatchDog()
        {
            // Subscribed in the constructor, so address changes are handled on a system thread
            // independent of DoWork.
            NetworkChange.NetworkAddressChanged += AddressChangedCallback;
        }

        protected override void DoInit()
        {
            RuleSetProcessorFacade.SubscribeForChanges(ReInit);
            ClientRuleSetProcessor.SubscribeForChanges(ReInit);
            // Applies the current settings before the first pass. The config update follows, and
            // if HOME_NET changes, it runs ReInit again.
            ReInit();

            UpdateSensorIpAddressesInConfig();
        }

        protected override bool DoWork()
        {
            // The watcher is checked on every pass, whatever the sensor settings.
            DoStartWatcher();
            
            // locker serialises this with RestartService, which rule-set change callbacks can run
            // on other threads.
            lock (locker)
            {
                var networkRuleSet = RuleSetProcessorFacade.GetNetAgentSettings();
                var networkAgentServiceName = SettingsProvider.NetAgentName;
                var state = ServiceInstaller.GetServiceStatus(networkAgentServiceName);
                
                // At most one start or stop per pass.
                if (!networkRuleSet.Enabled && NeedStop(state))
                {
                    StopSensorService(networkAgentServiceName);
                    return false;
                }
                if (networkRuleSet.Enabled && NeedStart(state))
                {
                    StartSensorService(networkAgentServiceName);
                    return false;
                }
            }

            return false;
        }

        private void AddressChangedCallback(object sender, EventArgs e)
        {
            log.Debug("IP address has changed.");
            UpdateSensorIpAddressesInConfig();
        }

        private void DoStartWatcher()
        {
            var serviceName = SettingsProvider.AgentWatcherName;
            var state = ServiceInstaller.GetServiceStatus(serviceName);
            
            if (NeedStart(state))
            {
                log.Debug("Start agent watcher service {0}...", serviceName);
                ServiceInstaller.StartService(serviceName);
                SettingsProvider.SelfReport.AgentWatcherStateChange(string.Format(Resources.ControlServiceRestoredAt, DateTime.Now));
                log.Debug("Agent watcher service {0} started.", serviceName);
            }
        }

        /// <summary>
        /// Paused and PausePending satisfy both NeedStart and NeedStop. RestartService therefore
        /// stops and restarts a paused sensor.
        /// </summary>
        private bool NeedStart(ServiceState state)
        {
            return state == ServiceState.Paused ||
                   state == ServiceState.PausePending ||
                   state == ServiceState.StopPending ||
                   state == ServiceState.Stopped;
        }

        private bool NeedStop(ServiceState state)
        {
            return state == ServiceState.Paused ||
                   state == ServiceState.PausePending ||
                   state == ServiceState.StartPending ||
                   state == ServiceState.Running;
        }

        private void ReInit()
        {
            var netAgentRuleSet = RuleSetProcessorFacade.GetNetAgentSettings();
            // Period is taken in seconds from the net agent rule set.
            Period = TimeSpan.FromSeconds(netAgentRuleSet.Period);
            RestartService(netAgentRuleSet);
        }

        private void RestartService(NetAgentSettingsInfo settings)
        {
            lock (locker)
            {
                var sensorServiceName = SettingsProvider.NetAgentName;

                // State is read before stopping, so a Running sensor is stopped here and not
                // started again. DoWork starts it on its next pass if enabled.
                var state = ServiceInstaller.GetServiceStatus(sensorServiceName);
                if (NeedStop(state))
                {
                    StopSensorService(sensorServiceName);
                }
                
                if (!(settings.Enabled))
                {
                    return;
                }

                // Rules are written while the sensor is not running, before any start.
                NetRuleAggregator.WriteNewRules();
                if (NeedStart(state))
                {
                    StartSensorService(sensorServiceName);
                }
            }
        }

        private void StartSensorService(string sensorServiceName)
        {
            log.Debug("Start sensor service {0}...", sensorServiceName);
            ServiceInstaller.StartService(sensorServiceName);
            // The syslog listener is reinitialised after every start, and its socket is closed
            // before every stop.
            Syslog.Init();
            log.Debug("Sensor service {0} started.", sensorServiceName);
        }

        private void StopSensorService(string sensorServiceName)
        {
            log.Debug("Stop sensor service {0}...", sensorServiceName);
            Syslog.StopSocket();
            ServiceInstaller.StopService(sensorServiceName);
            log.Debug("Sensor service {0} stopped.", sensorServiceName);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void UpdateSensorIpAddressesInConfig()
        {
            try
            {
                string configFile = Path.Combine(SettingsProvider.GetSnortRootFolderPath(), "etc", "snort.conf");
                string[] configLines = File.ReadAllLines(configFile);
                for (int i = 0; i < configLines.Length; i++)
                {
                    // Only the first HOME_NET line is rewritten. The match ignores case and needs
                    // the trailing space.
                    if (configLines[i].StartsWith("var HOME_NET ", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string newIpAddresses = IpAddressHelper.GetIpAddresses();
                        string homeNetLine = string.Format("var HOME_NET [{0}]", newIpAddresses);
                        // Unchanged addresses mean no write and no sensor restart.
                        if (string.Equals(configLines[i], homeNetLine))
                        {
                            log.Debug(string.Format("Current ip addresses for sensor: {0}.", newIpAddresses));
                            return;
                        }
                        configLines[i] = homeNetLine;
                        File.WriteAllLines(configFile, configLines);
                        log.Debug(string.Format("IP addresses in snort.conf changed to {0}.", newIpAddresses));
                        // Restarts the sensor so it loads the new addresses.
                        ReInit();
                        return;
                    }
                }
                log.Warn("There is no HOME_NET property in snort.conf");
            }
            catch(Exception ex)
            {
                // A missing or unreadable snort.conf is only logged.
                log.Error(ex, "Can not update snort.conf.");
            }
        }
    }
}
