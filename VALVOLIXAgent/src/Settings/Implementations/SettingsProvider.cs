/*
 * Exposes agent settings from two sources. Fixed values come from the application's
 * Properties.Settings and the environment. Changeable values live in one AgentSettings object,
 * loaded from settings.xml in the application directory and rewritten whole on every change. The
 * constructor loads or creates that file, so the LoadSettings calls in the getters return at once
 * afterwards, and the setters rely on the object already existing. A missing or unparsable file is
 * replaced by defaults and saved immediately. Only the system-info property is guarded by locker;
 * all other state is read and written without a lock.
 */
using System;
using System.IO;
using VALVOLIX.Common.ViPNet;
using VALVOLIX.Common.Keys;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.Enums;
using Helpers.Utils.Registry;
using Unity;
using NLog;

namespace VALVOLIX.Agent.Settings.Implementations
{
    /// <summary>
    ///     Поставщик настроек агента.
    /// </summary>
    public class SettingsProvider : ISettingsProvider
    {
        /// <summary>
        /// Guards only vipNetInfo. agentSettings and the settings file are accessed without any
        /// lock.
        /// </summary>
        private readonly object locker = new object();
        private readonly Logger log = LogManager.GetLogger(typeof(SettingsProvider).ToString());
        private readonly AgentSettingsParser settingsParser = new AgentSettingsParser();
        /// <summary>
        /// Null only until the constructor's LoadSettings call completes. After that, every
        /// accessor works on this one in-memory copy, and SaveSettings writes it back whole.
        /// </summary>
        private AgentSettings agentSettings;
        private ViPNetSysInfo vipNetInfo;
        /// <summary>
        /// Null means the registry has not been read yet. IsClientPlus fills it on first use and
        /// reuses it for the life of the object.
        /// </summary>
        private bool? clientPlusFlag;
        public SettingsProvider()
        {
            // An IOException other than FileNotFoundException is not caught in LoadSettings, so it
            // escapes the constructor and no provider is created.
            LoadSettings();
        }

        [Dependency]
        public IKeyManager KeyManager { get; set; }

        public Guid AgentId
        {
            // Derived from Key (the stored HostId) through the injected KeyManager, so the
            // container must set KeyManager before this is read. An absent HostId is passed on as
            // an empty string.
            get { return KeyManager.GetId(Key); }
        }

        public string AgentWatcherName
        {
            get { return Properties.Settings.Default.AgentWatcherName; }
        }

        public int AnalysisThreads
        {
            get { return Properties.Settings.Default.AnalysisThreads; }
        }

        public string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public AuditPolicyInfo AuditPolicy
        {
            get
            {
                LoadSettings();
                return agentSettings.AuditPolicy;
            }
            set
            {
                // Every persisted setter follows this pattern: it returns when the value is
                // unchanged, and otherwise updates the field and rewrites the whole file. Setting
                // the same value twice therefore writes once.
                if (agentSettings.AuditPolicy == value) return;
                agentSettings.AuditPolicy = value;
                SaveSettings();
            }
        }

        public int ClientPlusClientPort
        {
            get { return Properties.Settings.Default.ClientPlusClientPort; }
        }

        public long ClientPlusRulesId
        {
            get
            {
                LoadSettings();
                return agentSettings.ClientPlusRulesId;
            }
            set
            {
                if (agentSettings.ClientPlusRulesId == value) return;
                agentSettings.ClientPlusRulesId = value;
                SaveSettings();
            }
        }

        public int ClientPlusServerPort
        {
            get { return Properties.Settings.Default.ClientPlusServerPort; }
        }

        public Guid ConnectionId
        {
            get
            {
                Guid connection;
                // Generated on first use. An empty, whitespace or non-GUID stored value is
                // replaced by a new GUID, which is saved and returned; later reads parse the saved
                // string and return the same GUID. This getter does not call LoadSettings and
                // relies on the constructor having loaded the file.
                if (string.IsNullOrWhiteSpace(agentSettings.ConnectionId) ||
                    !Guid.TryParse(agentSettings.ConnectionId, out connection))
                {
                    connection = Guid.NewGuid();
                    agentSettings.ConnectionId = connection.ToString();
                    SaveSettings();
                }
                return connection;
            }
        }

        public int CriticalAlertLevel
        {
            get
            {
                LoadSettings();
                return agentSettings.CriticalAlertLevel;
            }
            set
            {
                if (agentSettings.CriticalAlertLevel == value) return;
                agentSettings.CriticalAlertLevel = value;
                SaveSettings();
            }
        }

        public string CurrentRulePackPath
        {
            // For example, the default version "1" gives the RulePack\Version_1 folder under the
            // application directory.
            get { return GetRulePackPathForVersion(RuleSetVersion); }
        }

        public int DelayBeforeInitRequest
        {
            // Fixed at zero; no setting feeds this value.
            get { return 0; }
        }

        public bool IsActivated
        {
            get
            {
                LoadSettings();
                return agentSettings.IsActivated;
            }
            set
            {
                if (agentSettings.IsActivated == value) return;
                agentSettings.IsActivated = value;
                SaveSettings();
            }
        }

        public bool IsAntivirusActivated
        {
            get
            {
                LoadSettings();
                return agentSettings.IsAntivirusActivated;
            }
            set
            {
                if (agentSettings.IsAntivirusActivated == value) return;
                agentSettings.IsAntivirusActivated = value;
                SaveSettings();
            }
        }

        public bool IsClientPlus
        {
            get
            {
                // LoadClientPlusFlag assigns the flag on every path, including its catch block, so
                // Value always exists after this call.
                if (!clientPlusFlag.HasValue)
                {
                    LoadClientPlusFlag();
                }
                return clientPlusFlag.Value;
            }
        }

        public string Key
        {
            get
            {
                LoadSettings();
                // An absent HostId becomes an empty string, so AgentId and other callers never
                // receive null here.
                return agentSettings.HostId ?? string.Empty;
            }
            set
            {
                if (agentSettings.HostId == value) return;
                agentSettings.HostId = value;
                SaveSettings();
            }
        }

        public string MachineName
        {
            get { return Environment.MachineName; }
        }

        public int MaxAlerts
        {
            get { return Properties.Settings.Default.MaxAlerts; }
        }

        public bool NeedCrypt
        {
            get { return Properties.Settings.Default.NeedCrypt; }
        }

        public string NetAgentName
        {
            get { return Properties.Settings.Default.NetAgentName; }
        }

        public string NetAlertLocation
        {
            get { return Properties.Settings.Default.NetLog; }
        }

        public string NetRuleServiceFilePath
        {
            // Only the directory comes from the NetRule setting; the file name is fixed.
            get { return Path.Combine(Properties.Settings.Default.NetRule, "net.rules"); }
        }

        public string OrganizationId
        {
            get
            {
                LoadSettings();
                return agentSettings.OrganizationId;
            }
            set
            {
                if (agentSettings.OrganizationId == value) return;
                agentSettings.OrganizationId = value;
                SaveSettings();
            }
        }

        public DateTime RulePackUpdateTime
        {
            get
            {
                LoadSettings();
                return agentSettings.LastRulePackUpdate;
            }
            set
            {
                if (agentSettings.LastRulePackUpdate == value) return;
                agentSettings.LastRulePackUpdate = value;
                SaveSettings();
            }
        }

        public string RuleSetVersion
        {
            get
            {
                LoadSettings(); 
                return agentSettings.RulesSetVersion;
            }
            set
            {
                if (agentSettings.RulesSetVersion == value) return;
                agentSettings.RulesSetVersion = value;
                SaveSettings();
            }
        }

        public string RuleStoragePath
        {
            get { return Path.Combine(ApplicationPath, "RulePack"); }
        }

        /// <summary>
        /// Created once with the provider and never written to settings.xml.
        /// </summary>
        public SelfReport SelfReport { get; } = new SelfReport();
        public int SelfTestPeriod
        {
            get
            {
                LoadSettings();
                return agentSettings.SelfTestPeriod;
            }
            set
            {
                if (agentSettings.SelfTestPeriod == value) return;
                agentSettings.SelfTestPeriod = value;
                SaveSettings();
            }
        }

        public string ServerAddress
        {
            // ServerAddress and ServerPort have no setters and skip LoadSettings; they come only
            // from the file. Under the generated defaults they are null and 0.
            get { return agentSettings.ServerAddress; }
        }

        public int ServerPollPeriod
        {
            get
            {
                LoadSettings();
                return agentSettings.PollPeriod;
            }
            set
            {
                if (agentSettings.PollPeriod == value) return;
                agentSettings.PollPeriod = value;
                SaveSettings();
            }
        }

        public int ServerPort
        {
            get { return agentSettings.ServerPort; }
        }

        public HostStatus Status
        {
            get
            {
                LoadSettings();
                // The enum cast does no range check, so an unknown number in the file becomes an
                // undefined HostStatus value rather than an error.
                return (HostStatus) agentSettings.Status;
            }
            set
            {
                var status = (int) value;
                if (agentSettings.Status == status) return;
                agentSettings.Status = status;
                SaveSettings();
            }
        }

        public ViPNetSysInfo ViPNetSysInfo
        {
            get
            {
                // The only member read and written under locker.
                lock (locker) { return vipNetInfo; }
            }
            set
            {
                lock (locker) { vipNetInfo = value; }
            }
        }
        public string GetRulePackPathForVersion(string ruleSetVersion)
        {
            // string.Format turns a null version into an empty string, giving a folder named
            // Version_.
            return Path.Combine(RuleStoragePath, string.Format("Version_{0}", ruleSetVersion));
        }

        public string GetSnortRootFolderPath()
        {
            // Takes the parent of the NetRule directory. A root path has no Parent, and this line
            // then throws.
            return new DirectoryInfo(Properties.Settings.Default.NetRule).Parent.FullName;
        }

        private string GetSettingsFilePath()
        {
            // The file sits in the application base directory, so saving needs write access there.
            return Path.Combine(ApplicationPath, "settings.xml");
        }

        private void LoadClientPlusFlag()
        {
            try
            {
                // A missing key means the flag is false; the value is read only when the key
                // exists.
                var viPNetKey = RegistryHelper.GetKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Infotecs\FeaturesAndComponents\Monitor_Feature\");

                if (viPNetKey == null)
                {
                    log.Info("ViPNet Client не установлен, запуск сервера интеграции не возможен.");
                    clientPlusFlag = false;
                    return;
                }

                var packageInfo = viPNetKey.GetValue("PackageInfo");
                // True only when the PackageInfo value, as a string, equals the fixed text
                // exactly. A missing or different value gives false, and any registry exception is
                // logged and also gives false.
                clientPlusFlag = packageInfo != null && packageInfo.ToString() == "Client Plus";
            }
            catch (Exception ex)
            {
                log.Error(ex);
                clientPlusFlag = false;
            }
        }

        private void LoadSettings()
        {
            // After the first successful load or default creation, this returns at once, so the
            // file is not re-read during the provider's lifetime.
            if (agentSettings != null) return;
            try
            {
                agentSettings = settingsParser.Load(GetSettingsFilePath());
            }
            catch (Exception ex) when (!(ex is IOException) || ex is FileNotFoundException)
            {
                log.Error(ex);
                // A missing or unparsable file is replaced by the defaults: version "1", critical
                // level 3, self-test 360, poll 15. A file that exists but cannot be opened now (an
                // IOException, e.g. a lock) is kept; the error reaches the caller and the next
                // access reads the file again.
                agentSettings = new AgentSettings { RulesSetVersion = "1", CriticalAlertLevel = 3, SelfTestPeriod = 360, PollPeriod = 15 };
                SaveSettings();
            }
        }

        private void SaveSettings()
        {
            // Every setter and the default-creation path go through here, and each call rewrites
            // the whole file.
            settingsParser.Save(agentSettings, GetSettingsFilePath());
        }
    }
}
