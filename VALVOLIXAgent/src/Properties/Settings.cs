namespace VALVOLIX.Agent.Properties
{
    /// <summary>
    /// Настройки приложения из секции applicationSettings файла конфигурации.
    /// </summary>
    [global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that the worker threads read it through a
        /// thread-safe wrapper. Default always returns this same object.
        /// </summary>
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application-scoped settings are read-only at run time. The value in the default
        /// attribute applies when the configuration file has no entry under the property's name.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VALVOLIXAgentWatcher")]
        public string AgentWatcherName
        {
            // The indexer key must match the property name exactly, because lookup is by that
            // string.
            get { return ((string)(this["AgentWatcherName"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int AnalysisThreads
        {
            get { return ((int)(this["AnalysisThreads"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9091")]
        public int ClientPlusClientPort
        {
            get { return ((int)(this["ClientPlusClientPort"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9090")]
        public int ClientPlusServerPort
        {
            get { return ((int)(this["ClientPlusServerPort"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int MaxAlerts
        {
            get { return ((int)(this["MaxAlerts"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool NeedCrypt
        {
            get { return ((bool)(this["NeedCrypt"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VALVOLIXSensor")]
        public string NetAgentName
        {
            get { return ((string)(this["NetAgentName"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("sensor/log")]
        public string NetLog
        {
            get { return ((string)(this["NetLog"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("sensor/rules")]
        public string NetRule
        {
            get { return ((string)(this["NetRule"])); }
        }
    }
}
