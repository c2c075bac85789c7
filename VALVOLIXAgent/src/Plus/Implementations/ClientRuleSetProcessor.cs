using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Helpers.Utils.Xml;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Agent.Plus.Implementations
{
    using System.IO;

    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Analyzer.Parsers;
    using VALVOLIX.Common.Helpers;
    using VALVOLIX.Contracts.Agent.LocalRules;
    using VALVOLIX.Agent.Watcher;

    using VALVOLIX.Common.UnityUtils;

    using NLog;

    using Unity;

    using Thrift.Server;
    using Thrift.Transport;
    using Thrift.Protocol;

    using ThriftPipes;

    using ValvoLix.Agent.DpiSubsystem;

    /// <summary>
    /// Holds client rules converted from the policy text, keeping both the parsed rules and the XML
    /// template in memory.
    /// </summary>
    public class ClientRuleSetProcessor : IClientRuleSetProcessor
    {
        private const string AntivirusTemplate = "antivirusEvent.list";

        private const string ClientRulesFileName = "client.rules";

        private const string ClientRulesFolderName = "LocalRules";

        private const string ClientRulesTemplate = "RuleTemplate.xml";

        private readonly Logger log = LogManager.GetLogger(typeof(ClientRuleSetProcessor).ToString());

        private readonly List<Action> subscribers = new List<Action>();

        private IEnumerable<NetRuleInfo> netRules;

        private NetRuleTemplate template;

        [Dependency]
        public INetRulesParser NetRulesParser { get; set; }

        [Dependency]
        public IRuleConverter RuleConverter { get; set; }

        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        /// <summary>
        /// Loaded on first use and then cached. Changes to RuleTemplate.xml on disk are not seen
        /// while the object lives.
        /// </summary>
        private NetRuleTemplate RuleTemplate
        {
            get
            {
                if (this.template == null)
                {
                    this.template = XmlTools.DeserializeFromFile<NetRuleTemplate>(Path.Combine(this.SettingsProvider.RuleStoragePath, ClientRulesFolderName, ClientRulesTemplate));
                }

                return this.template;
            }
        }

        public void ChangeClientRules(string rules, long code)
        {
            try
            {
                // Order matters: the rules are converted and saved before they, the id and the
                // subscribers change. If any earlier step fails, the old rules and id stay and no
                // one is notified.
                rules = rules.Trim();
                var converted = RuleConverter.Convert(rules, RuleTemplate);
                NetRulesParser.Save(Path.Combine(this.SettingsProvider.RuleStoragePath, ClientRulesFolderName, ClientRulesFileName), converted);
                this.netRules = converted;
                SettingsProvider.ClientPlusRulesId = code;
                this.NotifySubscribers();
            }
            catch (Exception e)
            {
                log.Error(e);
                log.Debug("start" + rules + "end");
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when antivirusEvent.list does not exist. Otherwise each
        /// line is one template.
        /// </summary>
        public List<string> GetAntivirusEventList()
        {
            var filePath = Path.Combine(this.SettingsProvider.RuleStoragePath, ClientRulesFolderName, AntivirusTemplate);

            if (!File.Exists(filePath))
            {
                return null;
            }

            return File.ReadAllLines(filePath).ToList();
        }

        /// <summary>
        /// client.rules is read only once. After that the cached rules are returned, and only
        /// ChangeClientRules replaces them.
        /// </summary>
        public IEnumerable<NetRuleInfo> GetClientRules()
        {
            if (this.netRules == null)
            {
                this.netRules = this.NetRulesParser.LoadFromFile(Path.Combine(this.SettingsProvider.RuleStoragePath, ClientRulesFolderName, ClientRulesFileName)).ToList();
            }

            return this.netRules;
        }

        /// <summary>
        /// Callbacks are never removed, and a callback added twice runs twice.
        /// </summary>
        public void SubscribeForChanges(Action ruleSetChangedCallback)
        {
            this.subscribers.Add(ruleSetChangedCallback);
        }

        private void NotifySubscribers()
        {
            // A throwing callback skips the remaining ones and ends in the catch of
            // ChangeClientRules, after the id has already been stored.
            this.subscribers.ForEach(x =>
            {
                x.Invoke();
            });
        }
    }
}
