/*
 * Loads a rule pack folder into a per-organization IRuleSetItemsCache and writes the cached
 * content back to disk. LoadRuleSet reads the agent config first, then decoders, raw Linux
 * sources, Windows rules, rules.conf, net rules and categories. It stores each in the cache and
 * then invokes the callbacks registered through SubscribeForChanges. Save works the other way: it
 * creates the folders, writes raw text from the cache and deletes local rule files that no cache
 * entry names. The settings getters read the single AgentConfig property and fall back to
 * defaults, and the setters write into it, so the last LoadRuleSet on this instance decides the
 * config for every organization.
 */
namespace VALVOLIX.Analyzer.Processors.Implementations
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;

	using Analyzer.Abstract.Cache;
	using Analyzer.DataContracts;
	using Analyzer.Parsers;
	using Analyzer.Parsers.Implementations;
	using Common.Helpers;
	using Contracts.Agent;
	using Contracts.DataContracts;
	using Helpers.Utils.IO;

	using Unity;

	using NLog;

	public class RuleSetProcessor : IRuleSetProcessor
	{
		#region Constants

		/// <summary>
		/// Used for both the Windows decoder file at the pack root and the Linux one under the
		/// "linux" subfolder.
		/// </summary>
		private const string DecodersFileName = "decoder.xml";

		/// <summary>
		/// Period given to every fallback settings object built when its config section is missing.
		/// </summary>
		private const int DefaultPeriod = 60;

		/// <summary>
		/// Subfolder holding local rule files under both the Windows and Linux folders; it is also
		/// part of the zip entry pattern.
		/// </summary>
		private const string LocalRulesFolderName = "rules";

		private const string NetRulesFileName = "net.rules";

		private const string RulesConfFileName = "rules.conf";

		private const string WindowsAgentConfigFileName = "agent.config";

		#endregion

		#region Fields

		/// <summary>
		/// Anchored pattern that picks the event rules entry out of a zip archive in
		/// GetOnlyEventRules.
		/// </summary>
		private readonly Regex regexLocalRulesFileName;

		private readonly Logger log = LogManager.GetLogger(typeof(RuleSetProcessor).ToString());

		#endregion

		#region Constructors and Destructors

		public RuleSetProcessor()
		{
			// The pattern is "rules" combined with "EventRules.xml" and lowercased; any backslash
			// separator is rewritten as an escaped forward slash.
			string localRulesFilePattern = string.Format("^{0}$", Path.Combine(LocalRulesFolderName, "EventRules.xml").ToLower().Replace("\\", "\\/"));
			this.regexLocalRulesFileName = new Regex(localRulesFilePattern, RegexOptions.Compiled);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Replaced by LoadRuleSet. The Set...Settings methods dereference it without a null check,
		/// so it must be assigned before they are called.
		/// </summary>
		public AgentConfigInfo AgentConfig { get; set; }

		/// <summary>
		/// Unity fills the [Dependency] properties when this class is resolved through the
		/// container.
		/// </summary>
		[Dependency]
		public IAgentConfigParser AgentConfigParser { get; set; }

		[Dependency]
		public IAlertCategoryParser AlertCategoryParser { get; set; }

		[Dependency]
		public IDecoderParser DecoderParser { get; set; }

		[Dependency]
		public INetRulesParser NetRulesParser { get; set; }

		[Dependency]
		public IRuleParser RuleParser { get; set; }

		[Dependency]
		public IRuleSetItemsCache RuleSetItemsCache { get; set; }

		#endregion

		#region Public Methods and Operators

		/// <summary>
		/// Removes the first pair whose key equals groupName from the list the cache returns. Save
		/// later writes local rule files from that list and deletes files with no matching entry.
		/// </summary>
		public void DeleteLocalRules(Guid organizationId, string groupName)
		{
			List<KeyValuePair<string, string>> rawWindowsLocalRules = RuleSetItemsCache.GetRawWindowsLocalRules(organizationId);

			KeyValuePair<string, string> item = rawWindowsLocalRules.FirstOrDefault(x => x.Key == groupName);

			rawWindowsLocalRules.Remove(item);
		}

		public IEnumerable<AlertCategory> GetCategories(Guid organizationId)
		{
			return RuleSetItemsCache.GetAlertCategories(organizationId);
		}

		/// <summary>
		/// With no config or no Commands section, a fresh default is built on each call and not
		/// stored. Edits to it are lost unless passed to SetCommandSettings.
		/// </summary>
		public CommandSettingsInfo GetCommandSettings()
		{
			if (this.AgentConfig?.Commands == null)
			{
				return new CommandSettingsInfo { Period = DefaultPeriod, Commands = new List<CommandParamsInfo>() };
			}

			return this.AgentConfig.Commands;
		}

		public CustomLogSettingsInfo GetCustomLogSettings()
		{
			if (this.AgentConfig?.CustomLog == null)
			{
				return new CustomLogSettingsInfo { Period = DefaultPeriod, Info = new List<FileLogInfo>() };
			}

			return this.AgentConfig.CustomLog;
		}

		public EventLogSettingsInfo GetEventLogSettings()
		{
			if (this.AgentConfig?.EventLog == null)
			{
				return new EventLogSettingsInfo { HoursBefore = 12, Logs = new List<string>(), Period = DefaultPeriod };
			}

			return this.AgentConfig.EventLog;
		}

		public FileCheckerSettingsInfo GetFileCheckerSettings()
		{
			if (this.AgentConfig?.Files == null)
			{
				return new FileCheckerSettingsInfo { Period = DefaultPeriod, Folders = new List<FileLogInfo>() };
			}

			return this.AgentConfig.Files;
		}

		public IEnumerable<RuleInfo> GetFileRules(Guid organizationId)
		{
			return RuleSetItemsCache.GetFileRules(organizationId);
		}

		public BaseSettingsInfo GetInstallAppChangerSettings()
		{
			if (this.AgentConfig?.InstallApp == null)
			{
				return new BaseSettingsInfo { Period = 600, Level = 1 };
			}

			return this.AgentConfig.InstallApp;
		}

		public LinuxLogSettingsInfo GetLinuxCustomLogsSettings()
		{
			// The second check is reached only when Linux is non-null, so it guards LocalFiles
			// alone.
			if (this.AgentConfig?.Linux == null || this.AgentConfig.Linux?.LocalFiles == null)
			{
				return new LinuxLogSettingsInfo { Period = DefaultPeriod, Info = new List<LinuxLogFileInfo>() };
			}

			return this.AgentConfig.Linux.LocalFiles;
		}

		public FileCheckerSettingsInfo GetLinuxFileControlSettings()
		{
			if (this.AgentConfig?.Linux == null || this.AgentConfig.Linux?.Files == null)
			{
				return new FileCheckerSettingsInfo { Period = DefaultPeriod, Folders = new List<FileLogInfo>() };
			}

			return this.AgentConfig.Linux.Files;
		}

		public FileCheckerSettingsInfo GetLinuxFileHashControlSettings()
		{
			if (this.AgentConfig?.Linux?.FileHashes == null)
			{
				return new FileCheckerSettingsInfo { Period = DefaultPeriod, Folders = new List<FileLogInfo>() };
			}

			return this.AgentConfig.Linux.FileHashes;
		}

		public NetAgentSettingsInfo GetNetAgentSettings()
		{
			if (this.AgentConfig?.NetAgent == null)
			{
				return new NetAgentSettingsInfo { Enabled = false, Period = DefaultPeriod };
			}

			return this.AgentConfig.NetAgent;
		}

		public IEnumerable<NetRuleInfo> GetNetRules(Guid organizationId)
		{
			return RuleSetItemsCache.GetNetRules(organizationId);
		}

		/// <summary>
		/// Unpacks only zip entries matching the event rules pattern. It parses the first one from
		/// a temporary copy and returns an empty array on any error, which is logged.
		/// </summary>
		public RuleInfo[] GetOnlyEventRules(byte[] zipData)
		{
			List<RuleInfo> result = new List<RuleInfo>();

			string tmpDir = FileSystemTools.CreateRandomTempSubfolder();

			try
			{
				var files = ZipHelper.UnpackFiles(zipData, true, this.regexLocalRulesFileName);

				if (files.Count > 0)
				{
					// With more than one matching entry, only the first key in the dictionary's
					// enumeration order is parsed.
					string file = files.Keys.First();

					string tmpFile = Path.Combine(tmpDir, Path.GetFileName(file));

					File.WriteAllBytes(tmpFile, files[file]);

					result.AddRange(this.RuleParser.LoadRulesFromFile(tmpFile, false));
				}
			}
			catch (Exception ex)
			{
				this.log.Error(ex);
			}
			finally
			{
				// Runs after both success and failure, so the random temp folder never outlives
				// the call.
				Directory.Delete(tmpDir, true);
			}

			return result.ToArray();
		}

		public ProcessesChangerSettingsInfo GetProcessesChangerSettings()
		{
			if (this.AgentConfig?.Processes == null)
			{
				return new ProcessesChangerSettingsInfo { Period = DefaultPeriod };
			}

			return this.AgentConfig.Processes;
		}

		public IEnumerable<RuleInfo> GetProcessRules(Guid organizationId)
		{
			return RuleSetItemsCache.GetProcessRules(organizationId);
		}

		public string GetRawLinuxDecoders(Guid organizationId)
		{
			return RuleSetItemsCache.GetRawLinuxDecoders(organizationId);
		}

		/// <summary>
		/// Looks up the group by exact key. A missing group gives the default pair, which the
		/// comparison turns into an empty string.
		/// </summary>
		public string GetRawLinuxLocalRules(Guid organizationId, string groupName)
		{
			KeyValuePair<string, string> item = RuleSetItemsCache.GetRawLinuxLocalRules(organizationId).FirstOrDefault(x => x.Key == groupName);

			if (!item.Equals(default(KeyValuePair<string, string>)))
			{
				return item.Value;
			}

			return string.Empty;
		}

		/// <summary>
		/// ToList returns a snapshot, so later changes to the cache list do not show in the
		/// returned keys.
		/// </summary>
		public IEnumerable<string> GetRawLinuxLocalRulesGroups(Guid organizationId)
		{
			return RuleSetItemsCache.GetRawLinuxLocalRules(organizationId).Select(x => x.Key).ToList();
		}

		public string GetRawLinuxNetRules(Guid organizationId)
		{
			return RuleSetItemsCache.GetRawLinuxNetRules(organizationId);
		}

		public string GetRawWindowsDecoders(Guid organizationId)
		{
			return this.RuleSetItemsCache.GetRawWindowsDecoders(organizationId);
		}

		public string GetRawWindowsLocalRules(Guid organizationId, string groupName)
		{
			KeyValuePair<string, string> item = this.RuleSetItemsCache.GetRawWindowsLocalRules(organizationId).FirstOrDefault(x => x.Key == groupName);

			if (!item.Equals(default(KeyValuePair<string, string>)))
			{
				return item.Value;
			}

			return string.Empty;
		}

		public IEnumerable<string> GetRawWindowsLocalRulesGroups(Guid organizationId)
		{
			return RuleSetItemsCache.GetRawWindowsLocalRules(organizationId).Select(x => x.Key).ToList();
		}

		public string GetRawWindowsNetRules(Guid organizationId)
		{
			return RuleSetItemsCache.GetRawWindowsNetRules(organizationId);
		}

		public RegistryChangeCheckerSettingsInfo GetRegistryChangeCheckSettings()
		{
			if (this.AgentConfig?.RegistryChange == null)
			{
				return new RegistryChangeCheckerSettingsInfo { Period = DefaultPeriod, Keys = new List<RegistryKeyInfo>() };
			}

			return this.AgentConfig.RegistryChange;
		}

		public RegistryCheckerSettingsInfo GetRegistryCheckSettings()
		{
			if (this.AgentConfig?.Registry == null)
			{
				return new RegistryCheckerSettingsInfo { Period = DefaultPeriod, Keys = new List<RegistryKeyInfo>() };
			}

			return this.AgentConfig.Registry;
		}

		public IEnumerable<RuleInfo> GetRules(Guid organizationId)
		{
			return RuleSetItemsCache.GetRules(organizationId);
		}

		public byte[] GetRulesConf(Guid organizationId)
		{
			return this.RuleSetItemsCache.GetRulesConf(organizationId);
		}

		public IEnumerable<DecoderInfo> GetWindowsDecoders(Guid organizationId)
		{
			return this.RuleSetItemsCache.GetDecoders(organizationId);
		}

		public FileCheckerSettingsInfo GetWindowsFileHashControlSettings()
		{
			if (this.AgentConfig?.FileHashes == null)
			{
				return new FileCheckerSettingsInfo { Period = DefaultPeriod, Folders = new List<FileLogInfo>() };
			}

			return this.AgentConfig.FileHashes;
		}

		/// <summary>
		/// The Windows rules folder is the pack root, so this resolves to rulePackPath/net.rules.
		/// </summary>
		public string GetWindowsNetRulePath(string rulePackPath)
		{
			return Path.Combine(GetWindowsRulesFolder(rulePackPath), NetRulesFileName);
		}

		public string GetWindowsRuleConfPath(string rulePackPath)
		{
			return Path.Combine(GetWindowsRulesFolder(rulePackPath), RulesConfFileName);
		}

		/// <summary>
		/// Order matters: the agent config must load first because its DisabledDecoders and
		/// DisabledRules lists are applied to what is parsed next. Returns true on every path that
		/// finishes. A missing rules folder throws from Directory.GetFiles and aborts the load
		/// before the cache is fully updated.
		/// </summary>
		public bool LoadRuleSet(Guid organizationId, string rulePackPath, bool saveRawSources, bool parseRules = true)
		{
			this.AgentConfig = this.AgentConfigParser.Load(this.GetWindowsConfigPath(rulePackPath));

			var decoders = LoadDecoders(organizationId, this.GetWindowsDecodersPath(rulePackPath), saveRawSources, parseRules).ToList();
			this.RuleSetItemsCache.SetDecoders(organizationId, decoders);
			// Enabled flags are applied to the decoder objects after they are handed to the cache.
			decoders.ForEach(x => DisableDecoders(x, this.AgentConfig.DisabledDecoders));

			string rawLinuxDecoders = null;
			List<KeyValuePair<string, string>> rawLinuxLocalRules = RuleSetItemsCache.GetRawLinuxLocalRules(organizationId);
			// Cleared on every load, so with saveRawSources false the Linux local rules stay empty
			// after loading.
			rawLinuxLocalRules.Clear();
			
			if (saveRawSources)
			{
				// Stays null unless raw sources are saved. A null value is stored below, and Save
				// then skips writing the Linux decoder file.
				rawLinuxDecoders = this.GetFileContent(this.GetLinuxDecodersPath(rulePackPath));
				string rawLinuxNetRules = this.GetFileContent(this.GetLinuxNetRulePath(rulePackPath));
				SetRawLinuxNetRules(organizationId, rawLinuxNetRules);
 
				var linuxRuleFiles = GetDirectoryFiles(Path.Combine(GetLinuxRulesFolder(rulePackPath), LocalRulesFolderName));
				// PLINQ without AsOrdered, so entry order need not match file order; each key is a
				// file name without its extension.
				rawLinuxLocalRules.AddRange(linuxRuleFiles.AsParallel().Select(GetRawRule).ToList());
			}

			SetRawLinuxDecoders(organizationId, rawLinuxDecoders);

			var rules = this.LoadRules(organizationId, this.GetWindowsRulesPath(rulePackPath), saveRawSources, parseRules).ToList();
			rules.ForEach(x => DisableRules(x, this.AgentConfig.DisabledRules));

			// A rule whose groups satisfy both tests is put in both the process list and the file
			// list.
			var processRules = rules.Where(x => x.Groups.Contains("native_processes")).ToList();
			RuleSetItemsCache.SetProcessRules(organizationId, processRules);

			var fileRules = rules.Where(x => x.Groups.Contains("native_fs")).ToList();
			RuleSetItemsCache.SetFileRules(organizationId, fileRules);

			// What remains after removing both native groups becomes the general rule set. For
			// example, rules {1: native_fs, 2: other} leave only rule 2 here.
			rules.RemoveAll(x => x.Groups.Contains("native_processes"));
			rules.RemoveAll(x => x.Groups.Contains("native_fs"));

			RuleSetItemsCache.SetRules(organizationId, rules);

			// Null when rules.conf is absent; Save's SaveFileData then writes nothing.
			var rulesConf = this.LoadRulesConf(this.GetWindowsRuleConfPath(rulePackPath));
			RuleSetItemsCache.SetRulesConf(organizationId, rulesConf);

			var netRules = this.LoadNetRules(organizationId, this.GetWindowsNetRulePath(rulePackPath), saveRawSources, parseRules).ToList();
			RuleSetItemsCache.SetNetRules(organizationId, netRules);

			var categories = LoadAlertCategories(GetCategoriesPath(rulePackPath)).ToList();
			RuleSetItemsCache.SetAlertCategories(organizationId, categories);

			// Callbacks run synchronously on this thread only after every cache entry for the
			// organization has been replaced.
			this.NotifySubscribers(organizationId);

			this.log.Info("Rule pack '{0}' loaded.", rulePackPath);
			return true;
		}

		public AgentConfigInfo LoadWindowsAgentConfig(string rulePackPath)
		{
			// Because the Windows folder is the pack root, both branches give
			// rulePackPath/agent.config.
			var path = Directory.Exists(GetWindowsRulesFolder(rulePackPath)) ?
				this.GetWindowsConfigPath(rulePackPath) : Path.Combine(rulePackPath, WindowsAgentConfigFileName);

			return this.AgentConfigParser.Load(path);
		}

		/// <summary>
		/// rules.conf is written only when isLoadedRulePack is true. The return value reflects only
		/// the final agent config save; earlier write errors are logged inside the helpers.
		/// AgentConfig must be non-null because its Linux section is read here.
		/// </summary>
		public bool Save(Guid organizationId, string rulePackPath, bool isLoadedRulePack)
		{
			this.CreateDirectories(rulePackPath);

			if (isLoadedRulePack)
			{
				this.SaveRulesConfFile(organizationId, rulePackPath);
			}

			this.SaveDecoderXmlFile(organizationId, rulePackPath);
			this.SaveNetRulesFile(organizationId, rulePackPath);
			this.SaveCategoriesCsvFile(organizationId, rulePackPath);

			var rawWindowsLocalRules = this.RuleSetItemsCache.GetRawWindowsLocalRules(organizationId);
			this.SaveLocalRules(GetWindowsRulesFolder(rulePackPath), rawWindowsLocalRules);

			var rawLinuxLocalRules = this.RuleSetItemsCache.GetRawLinuxLocalRules(organizationId);
			this.SaveLocalRules(GetLinuxRulesFolder(rulePackPath), rawLinuxLocalRules);

			this.SaveLinuxConfig(GetLinuxRulesFolder(rulePackPath), this.AgentConfig.Linux);

			return this.AgentConfigParser.Save(this.GetWindowsConfigPath(rulePackPath), this.AgentConfig);
		}

		public void SaveAgentConfig(string rulePackPath, AgentConfigInfo agentConfig)
		{
			var path = Directory.Exists(GetWindowsRulesFolder(rulePackPath)) ?
				this.GetWindowsConfigPath(rulePackPath) : Path.Combine(rulePackPath, WindowsAgentConfigFileName);

			this.AgentConfigParser.Save(path, agentConfig);
		}

		public void SetCommandSettings(CommandSettingsInfo settings)
		{
			this.AgentConfig.Commands = settings;
		}

		public void SetCustomLogSettings(CustomLogSettingsInfo settings)
		{
			this.AgentConfig.CustomLog = settings;
		}

		public void SetEventLogSettings(EventLogSettingsInfo settings)
		{
			this.AgentConfig.EventLog = settings;
		}

		public void SetFileCheckerSettings(FileCheckerSettingsInfo settings)
		{
			this.AgentConfig.Files = settings;
		}

		public void SetInstallAppChackerSettings(BaseSettingsInfo settings)
		{
			this.AgentConfig.InstallApp = settings;
		}

		public void SetLinuxCustomLogSettings(LinuxLogSettingsInfo settings)
		{
			// The Linux section is created on demand so one Linux setting can be set without the
			// others existing.
			if (this.AgentConfig.Linux == null)
			{
				this.AgentConfig.Linux = new LinuxConfigInfo();
			}

			this.AgentConfig.Linux.LocalFiles = settings;
		}

		public void SetLinuxFileControlSettings(FileCheckerSettingsInfo settings)
		{
			if (this.AgentConfig.Linux == null)
			{
				this.AgentConfig.Linux = new LinuxConfigInfo();
			}

			this.AgentConfig.Linux.Files = settings;
		}

		public void SetLinuxFileHashControlSettings(FileCheckerSettingsInfo settings)
		{
			if (this.AgentConfig.Linux == null)
			{
				this.AgentConfig.Linux = new LinuxConfigInfo();
			}

			this.AgentConfig.Linux.FileHashes = settings;
		}

		public void SetNetAgentSettings(NetAgentSettingsInfo netAgentSettingsInfo)
		{
			this.AgentConfig.NetAgent = netAgentSettingsInfo;
		}

		public void SetProcessesChangerSettings(ProcessesChangerSettingsInfo settings)
		{
			this.AgentConfig.Processes = settings;
		}

		public void SetRawLinuxDecoders(Guid organizationId, string text)
		{
			this.RuleSetItemsCache.SetRawLinuxDecoders(organizationId, text);
		}

		/// <summary>
		/// Replaces any entry with the same group name; the new entry goes to the end of the list.
		/// </summary>
		public void SetRawLinuxLocalRules(Guid organizationId, string groupName, string text)
		{
			List<KeyValuePair<string, string>> rawLocalRules = this.RuleSetItemsCache.GetRawLinuxLocalRules(organizationId);
			this.SetRawLocalRules(rawLocalRules, groupName, text);
		}

		public void SetRawLinuxNetRules(Guid organizationId, string value)
		{
			this.RuleSetItemsCache.SetRawLinuxNetRules(organizationId, value);
		}

		public void SetRawWindowsDecoders(Guid organizationId, string text)
		{
			this.RuleSetItemsCache.SetRawWindowsDecoders(organizationId, text);
		}

		public void SetRawWindowsLocalRules(Guid organizationId, string groupName, string text)
		{
			List<KeyValuePair<string, string>> rawLocalRules = this.RuleSetItemsCache.GetRawWindowsLocalRules(organizationId);
			this.SetRawLocalRules(rawLocalRules, groupName, text);
		}

		public void SetRawWindowsNetRules(Guid organizationId, string value)
		{
			this.RuleSetItemsCache.SetRawWindowsNetRules(organizationId, value);
		}

		public void SetRegistryChangeCheckSettings(RegistryChangeCheckerSettingsInfo settings)
		{
			this.AgentConfig.RegistryChange = settings;
		}

		public void SetRegistryCheckSettings(RegistryCheckerSettingsInfo settings)
		{
			this.AgentConfig.Registry = settings;
		}

		public void SetWindowsFileHashControlSettings(FileCheckerSettingsInfo settings)
		{
			this.AgentConfig.FileHashes = settings;
		}

		/// <summary>
		/// Callbacks accumulate with no duplicate check, so adding one twice makes
		/// NotifySubscribers call it twice.
		/// </summary>
		public void SubscribeForChanges(Guid organizationId, Action ruleSetChangedCallback)
		{
			this.RuleSetItemsCache.GetSubscribers(organizationId).Add(ruleSetChangedCallback);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Walks the decoder tree recursively and matches on Name. With disabled {"a"}, decoder "a"
		/// becomes false and its child "b" true. A null list leaves every flag as it was rather
		/// than enabling all.
		/// </summary>
		private static void DisableDecoders(DecoderInfo decoderInfo, ICollection<string> disabledDecodersIds)
		{
			if (disabledDecodersIds == null)
			{
				return;
			}

			decoderInfo.IsEnabled = !disabledDecodersIds.Contains(decoderInfo.Name);
			decoderInfo.Children?.ForEach(x => DisableDecoders(x, disabledDecodersIds));
		}

		/// <summary>
		/// Same walk as DisableDecoders, matching SigID against the disabled ids.
		/// </summary>
		private static void DisableRules(RuleInfo ruleInfo, ICollection<int> disabledRulesIds)
		{
			if (disabledRulesIds == null)
			{
				return;
			}

			ruleInfo.IsEnabled = !disabledRulesIds.Contains(ruleInfo.SigID);
			ruleInfo.Children?.ForEach(x => DisableRules(x, disabledRulesIds));
		}

		private static string GetLinuxRulesFolder(string rulePackPath)
		{
			return Path.Combine(rulePackPath, "linux");
		}

		/// <summary>
		/// Windows files sit directly in the pack root, while Linux files use its "linux"
		/// subfolder.
		/// </summary>
		private static string GetWindowsRulesFolder(string rulePackPath)
		{
			return rulePackPath;
		}

		/// <summary>
		/// Ensures root, root/rules, root/linux and root/linux/rules exist. SaveLocalRules lists
		/// both rules folders and needs them present.
		/// </summary>
		private void CreateDirectories(string rulePackPath)
		{
			var windowsFolder = GetWindowsRulesFolder(rulePackPath);
			if (!Directory.Exists(windowsFolder))
			{
				Directory.CreateDirectory(windowsFolder);
			}

			var windowsLocalFilesFolder = Path.Combine(windowsFolder, LocalRulesFolderName);
			if (!Directory.Exists(windowsLocalFilesFolder))
			{
				Directory.CreateDirectory(windowsLocalFilesFolder);
			}

			var linuxFolder = GetLinuxRulesFolder(rulePackPath);
			if (!Directory.Exists(linuxFolder))
			{
				Directory.CreateDirectory(linuxFolder);
			}

			var linuxLocalFilesFolder = Path.Combine(linuxFolder, LocalRulesFolderName);
			if (!Directory.Exists(linuxLocalFilesFolder))
			{
				Directory.CreateDirectory(linuxLocalFilesFolder);
			}
		}

		private string GetCategoriesPath(string rulePackPath)
		{
			return Path.Combine(rulePackPath, "categories.csv");
		}

		private List<string> GetDirectoryFiles(string path)
		{
			if (!Directory.Exists(path))
			{
				return new List<string>();
			}

			return Directory.GetFiles(path).ToList();
		}

		/// <summary>
		/// A missing file or a read error both yield an empty string; the error is logged.
		/// </summary>
		private string GetFileContent(string path)
		{
			try
			{
				return !File.Exists(path) ? string.Empty : File.ReadAllText(path);
			}
			catch (Exception e)
			{
				this.log.Error(e);
			}

			return string.Empty;
		}

		private string GetLinuxDecodersPath(string rulePackPath)
		{
			return Path.Combine(GetLinuxRulesFolder(rulePackPath), DecodersFileName);
		}

		private string GetLinuxNetRulePath(string rulePackPath)
		{
			return Path.Combine(GetLinuxRulesFolder(rulePackPath), NetRulesFileName);
		}

		/// <summary>
		/// The key is the file name without extension, so "rules/foo.xml" becomes "foo".
		/// SaveLocalRules appends ".xml" when writing it back.
		/// </summary>
		private KeyValuePair<string, string> GetRawRule(string file)
		{
			string key = Path.GetFileNameWithoutExtension(file);
			string value = this.GetFileContent(file);
			return new KeyValuePair<string, string>(key, value);
		}

		private string GetWindowsConfigPath(string rulePackPath)
		{
			return Path.Combine(GetWindowsRulesFolder(rulePackPath), WindowsAgentConfigFileName);
		}

		private string GetWindowsDecodersPath(string rulePackPath)
		{
			return Path.Combine(GetWindowsRulesFolder(rulePackPath), DecodersFileName);
		}

		private string GetWindowsRulesPath(string rulePackPath)
		{
			return Path.Combine(GetWindowsRulesFolder(rulePackPath), LocalRulesFolderName);
		}

		private IEnumerable<AlertCategory> LoadAlertCategories(string path)
		{
			return this.AlertCategoryParser.LoadCategories(path);
		}

		/// <summary>
		/// Raw text is stored before parsing, so it is kept even if parsing throws. Any error is
		/// logged and gives an empty list.
		/// </summary>
		private IEnumerable<DecoderInfo> LoadDecoders(
			Guid organizationId,
			string decodersFilePath,
			bool saveRawSources,
			bool parseRules)
		{
			try
			{
				string rawDecoders = null;
				if (saveRawSources)
				{
					rawDecoders = this.GetFileContent(decodersFilePath);
				}

				// With saveRawSources false this stores null, which later makes Save skip the
				// Windows decoder file.
				SetRawWindowsDecoders(organizationId, rawDecoders);

				if (!parseRules)
				{
					return new List<DecoderInfo>();
				}

				return this.DecoderParser.LoadFromFile(decodersFilePath);
			}
			catch (Exception ex)
			{
				this.log.Error(ex);
			}

			return new List<DecoderInfo>();
		}

		/// <summary>
		/// When saveRawSources is false, the raw Windows net rules in the cache are left untouched
		/// rather than reset. Parser exceptions are not caught here and propagate to LoadRuleSet.
		/// </summary>
		private IEnumerable<NetRuleInfo> LoadNetRules(
			Guid organizationId,
			string path,
			bool saveRawSources,
			bool parseRules)
		{
			if (saveRawSources)
			{
				var rawNetRules = this.GetFileContent(path);
				this.SetRawWindowsNetRules(organizationId, rawNetRules);
			}

			if (!parseRules)
			{
				return new List<NetRuleInfo>();
			}

			return this.NetRulesParser.LoadFromFile(path).ToList();
		}

		/// <summary>
		/// Clears the raw Windows local rules on every call and reads every file in the folder.
		/// They are parsed in parallel, so rule order is not fixed.
		/// </summary>
		private IEnumerable<RuleInfo> LoadRules(
			Guid organizationId,
			string path,
			bool saveRawSources,
			bool parseRules)
		{
			List<KeyValuePair<string, string>> rawWindowsLocalRules = RuleSetItemsCache.GetRawWindowsLocalRules(organizationId);

			rawWindowsLocalRules.Clear();

			List<string> files = Directory.GetFiles(path).ToList();
			if (saveRawSources)
			{
				rawWindowsLocalRules.AddRange(files.AsParallel().Select(this.GetRawRule).ToList());
			}

			if (!parseRules)
			{
				return new List<RuleInfo>();
			}

			List<RuleInfo> rules = files.AsParallel().SelectMany(x => this.RuleParser.LoadRulesFromFile(x, true)).ToList();

			this.log.Info("Rules total: {0}.", rules.Count);

			// Called once after all files are parsed in parallel rather than per file.
			this.RuleParser.NotifyUnknowns();

			return rules;
		}

		/// <summary>
		/// Null stands for an absent file, so an existing but empty file and a missing one are
		/// handled differently by callers only through SaveFileData's empty check.
		/// </summary>
		private byte[] LoadRulesConf(string ruleConfPath)
		{
			if (!File.Exists(ruleConfPath))
			{
				return null;
			}

			return File.ReadAllBytes(ruleConfPath);
		}

		private void NotifySubscribers(Guid organizationId)
		{
			this.RuleSetItemsCache.GetSubscribers(organizationId).ForEach(x => x.Invoke());
		}

		private void SaveCategoriesCsvFile(Guid organizationId, string rulePackPath)
		{
			List<AlertCategory> categories = this.RuleSetItemsCache.GetAlertCategories(organizationId);
			this.AlertCategoryParser.Save(this.GetCategoriesPath(rulePackPath), categories);
		}

		private void SaveDecoderXmlFile(Guid organizationId, string rulePackPath)
		{
			string rawWindowsDecoders = this.GetRawWindowsDecoders(organizationId);
			this.SaveFileContent(this.GetWindowsDecodersPath(rulePackPath), rawWindowsDecoders);

			string rawLinuxDecoders = this.GetRawLinuxDecoders(organizationId);
			this.SaveFileContent(this.GetLinuxDecodersPath(rulePackPath), rawLinuxDecoders);
		}

		/// <summary>
		/// Null or empty text writes nothing, leaving any existing file unchanged. Write errors are
		/// logged, not thrown.
		/// </summary>
		private void SaveFileContent(string path, string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			try
			{
				File.WriteAllText(path, text);
			}
			catch (Exception e)
			{
				this.log.Error(e);
			}
		}

		/// <summary>
		/// Skips null or zero-length data; write errors are logged.
		/// </summary>
		private void SaveFileData(string path, byte[] data)
		{
			if (data == null || !data.Any())
			{
				return;
			}

			try
			{
				File.WriteAllBytes(path, data);
			}
			catch (Exception e)
			{
				this.log.Error(e);
			}
		}

		private void SaveLinuxConfig(string folder, LinuxConfigInfo linuxConfig)
		{
			// The file is written only when the creator returns non-empty text.
			var result = new LinuxLocalConfigCreator().Create(linuxConfig);

			var path = Path.Combine(folder, "local.conf");

			this.SaveFileContent(path, result);
		}

		/// <summary>
		/// Starts from every file in the rules folder, strikes out each one an entry writes, and
		/// deletes the rest. For example, a.xml and b.xml on disk with entries {a} writes a.xml and
		/// deletes b.xml. Paths are compared as exact strings, so a file with another extension is
		/// deleted.
		/// </summary>
		private void SaveLocalRules(
			string ruleFolder,
			IEnumerable<KeyValuePair<string, string>> rawLocalRules)
		{
			string directory = Path.Combine(ruleFolder, LocalRulesFolderName);

			var files = Directory.GetFiles(directory).ToList();

			foreach (var rule in rawLocalRules)
			{
				string path = Path.Combine(directory, rule.Key + ".xml");

				// Removed from the delete list even when the entry's text is empty and nothing is
				// written, so such a file is kept as it was.
				files.Remove(path);

				this.SaveFileContent(path, rule.Value);
			}

			files.ForEach(File.Delete);
		}

		private void SaveNetRulesFile(Guid organizationId, string rulePackPath)
		{
			string rawWindowsNetRules = this.GetRawWindowsNetRules(organizationId);
			this.SaveFileContent(this.GetWindowsNetRulePath(rulePackPath), rawWindowsNetRules);

			string rawLinuxNetRules = this.GetRawLinuxNetRules(organizationId);
			this.SaveFileContent(this.GetLinuxNetRulePath(rulePackPath), rawLinuxNetRules);
		}

		private void SaveRulesConfFile(Guid organizationId, string rulePackPath)
		{
			byte[] rawRulesConf = this.GetRulesConf(organizationId);
			this.SaveFileData(this.GetWindowsRuleConfPath(rulePackPath), rawRulesConf);
		}

		/// <summary>
		/// Removes the existing pair for groupName, if any, before adding, so each group keeps at
		/// most one entry added through here.
		/// </summary>
		private void SetRawLocalRules(List<KeyValuePair<string, string>> rawLocalRules, string groupName, string text)
		{
			KeyValuePair<string, string> item = rawLocalRules.FirstOrDefault(x => x.Key == groupName);
			if (!item.Equals(default(KeyValuePair<string, string>)))
			{
				rawLocalRules.Remove(item);
			}

			rawLocalRules.Add(new KeyValuePair<string, string>(groupName, text));
		}

		#endregion
	}
}
