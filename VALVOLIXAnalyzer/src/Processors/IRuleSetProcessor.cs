/*
 * Declares the rule set kept for each organization: parsed rules, decoders, net rules and
 * categories, and raw Linux and Windows source text. It also covers loading from and saving to a
 * rule pack path, change subscriptions and agent settings. Most rule and raw-text calls take an
 * organization Guid, while the settings methods, the agent config calls and AgentConfig take none.
 */
namespace VALVOLIX.Analyzer.Processors
{
    using System;
    using System.Collections.Generic;
    using VALVOLIX.Analyzer.DataContracts;
    using VALVOLIX.Analyzer.Parsers;
    using VALVOLIX.Contracts.Agent;
    using VALVOLIX.Contracts.DataContracts;

    public interface IRuleSetProcessor
    {
        IEnumerable<RuleInfo> GetFileRules(Guid organizationId);

        IEnumerable<NetRuleInfo> GetNetRules(Guid organizationId);

        IEnumerable<RuleInfo> GetProcessRules(Guid organizationId);

        IEnumerable<RuleInfo> GetRules(Guid organizationId);

        /// <summary>
        /// Parsed decoders are offered only for Windows; Linux decoders are available only as raw
        /// text.
        /// </summary>
        IEnumerable<DecoderInfo> GetWindowsDecoders(Guid organizationId);

        string GetRawLinuxDecoders(Guid organizationId);

        string GetRawLinuxNetRules(Guid organizationId);

        string GetRawWindowsDecoders(Guid organizationId);

        /// <summary>
        /// Local rules are split into named groups. List the groups first, then read, set or delete
        /// one group's text by name.
        /// </summary>
        IEnumerable<string> GetRawLinuxLocalRulesGroups(Guid organizationId);

        string GetRawLinuxLocalRules(Guid organizationId, string groupName);

        IEnumerable<string> GetRawWindowsLocalRulesGroups(Guid organizationId);

        string GetRawWindowsLocalRules(Guid organizationId, string groupName);
        
        string GetRawWindowsNetRules(Guid organizationId);

        IEnumerable<AlertCategory> GetCategories(Guid organizationId);
        /// <summary>
        /// Takes a byte array instead of an organization Guid.
        /// </summary>
        RuleInfo[] GetOnlyEventRules(byte[] zipData);

        /// <summary>
        /// parseRules defaults to true, as it does in IRulePackProcessor.UnpackAndLoad.
        /// </summary>
        bool LoadRuleSet(Guid organizationId, string rulePackPath, bool saveRawSources, bool parseRules = true);
        /// <summary>
        /// The isLoadedRulePack flag also appears on IRulePackProcessor.SavePack.
        /// </summary>
        bool Save(Guid organizationId, string rulePackPath, bool isLoadedRulePack);

        void SetRawLinuxDecoders(Guid organizationId, string text);

        void SetRawLinuxLocalRules(Guid organizationId, string groupName, string text);

        void SetRawLinuxNetRules(Guid organizationId, string value);

        void SetRawWindowsDecoders(Guid organizationId, string text);

        void SetRawWindowsLocalRules(Guid organizationId, string groupName, string text);

        void SetRawWindowsNetRules(Guid organizationId, string value);

        /// <summary>
        /// Registers a callback for each organization; IRuleSetItemsCache.GetSubscribers also
        /// returns a list of Action for each organization.
        /// </summary>
        void SubscribeForChanges(Guid organizationId, Action ruleSetChangedCallback);

        void DeleteLocalRules(Guid organizationId, string group);

        /// <summary>
        /// The settings getters and setters below come in pairs. Several kinds share
        /// FileCheckerSettingsInfo, so the method name, not the type, picks which settings are
        /// meant.
        /// </summary>
        NetAgentSettingsInfo GetNetAgentSettings();

        EventLogSettingsInfo GetEventLogSettings();

        RegistryCheckerSettingsInfo GetRegistryCheckSettings();
        RegistryChangeCheckerSettingsInfo GetRegistryChangeCheckSettings();
        FileCheckerSettingsInfo GetFileCheckerSettings();
        FileCheckerSettingsInfo GetWindowsFileHashControlSettings();

        CustomLogSettingsInfo GetCustomLogSettings();

        ProcessesChangerSettingsInfo GetProcessesChangerSettings();

        CommandSettingsInfo GetCommandSettings();
        BaseSettingsInfo GetInstallAppChangerSettings();

        LinuxLogSettingsInfo GetLinuxCustomLogsSettings();
        FileCheckerSettingsInfo GetLinuxFileControlSettings();
        FileCheckerSettingsInfo GetLinuxFileHashControlSettings();

        void SetNetAgentSettings(NetAgentSettingsInfo netAgentSettingsInfo);

        void SetEventLogSettings(EventLogSettingsInfo settings);

        void SetFileCheckerSettings(FileCheckerSettingsInfo settings);
        void SetWindowsFileHashControlSettings(FileCheckerSettingsInfo settings);

        void SetRegistryCheckSettings(RegistryCheckerSettingsInfo settings);
        void SetRegistryChangeCheckSettings(RegistryChangeCheckerSettingsInfo settings);

        void SetCustomLogSettings(CustomLogSettingsInfo settings);

        void SetProcessesChangerSettings(ProcessesChangerSettingsInfo settings);

        void SetCommandSettings(CommandSettingsInfo settings);
        /// <summary>
        /// Paired with GetInstallAppChangerSettings despite the different spelling.
        /// </summary>
        void SetInstallAppChackerSettings(BaseSettingsInfo settings);

        void SetLinuxCustomLogSettings(LinuxLogSettingsInfo settings);

        /// <summary>
        /// Maps a rule pack path to a path for Windows net rules, with no organization involved.
        /// </summary>
        string GetWindowsNetRulePath(string rulePackPath);

        void SetLinuxFileControlSettings(FileCheckerSettingsInfo settings);
        void SetLinuxFileHashControlSettings(FileCheckerSettingsInfo settings);

        /// <summary>
        /// Loading uses a Windows-specific name but saving does not, and AgentConfig below exposes
        /// a config directly.
        /// </summary>
        AgentConfigInfo LoadWindowsAgentConfig(string rulePackPath);
        void SaveAgentConfig(string rulePackPath, AgentConfigInfo agentConfig);

        AgentConfigInfo AgentConfig { get; set; }
    }
}
