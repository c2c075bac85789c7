namespace VALVOLIX.Agent.Lanchers
{
    using NLog;

    using Unity;

    using VALVOLIX.Agent.Caches;
    using VALVOLIX.Agent.Caches.Implementations;
    using VALVOLIX.Agent.Communications;
    using VALVOLIX.Agent.Communications.Implementations;
    using VALVOLIX.Agent.Keys.Implementations;
    using VALVOLIX.Agent.Plus;
    using VALVOLIX.Agent.Plus.Implementations;
    using VALVOLIX.Agent.Settings;
    using VALVOLIX.Agent.Settings.Implementations;
    using VALVOLIX.Agent.Statistics;
    using VALVOLIX.Analyzer.Abstract.Cache;
    using VALVOLIX.Analyzer.Agent.Parser;
    using VALVOLIX.Analyzer.Agent.Parser.Implementations;
    using VALVOLIX.Analyzer.Cache;
    using VALVOLIX.Analyzer.Parsers;
    using VALVOLIX.Analyzer.Parsers.Implementations;
    using VALVOLIX.Analyzer.Processors;
    using VALVOLIX.Analyzer.Processors.Implementations;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Analyzer.Rules.Implementations;
    using VALVOLIX.Analyzer.Statistics;
    using VALVOLIX.Common.Abstract.Parsers;
    using VALVOLIX.Common.Abstract.Validators;
    using VALVOLIX.Common.ChannelEncoders;
    using VALVOLIX.Common.ChannelEncoders.Implementations;
    using VALVOLIX.Common.Keys;
    using VALVOLIX.Common.Keys.Implementations;
    using VALVOLIX.Common.UnityUtils;
    using VALVOLIX.Common.Validators;

    /// <summary>
    /// Собирает контейнер служб агента.
    /// </summary>
    public class AgentBuilder
    {
        /// <summary>
        /// The logger is named after the type's full name.
        /// </summary>
        private readonly Logger log = LogManager.GetLogger(typeof(AgentBuilder).ToString());

        /// <summary>
        /// Registers every service the agent's threads and processors ask for; the ones that hold
        /// state shared between threads are singletons.
        /// </summary>
        public void Build()
        {
            // Each of these resolves to one shared instance, so state kept in it is seen by every
            // thread and processor that asks for it.
            ServiceContainer.RegisterSingletonService<ISettingsProvider, SettingsProvider>();
            ServiceContainer.RegisterSingletonService<IRuleSetProcessor, RuleSetProcessor>();
            ServiceContainer.RegisterSingletonService<IRuleSetItemsCache, AgentRuleSetItemsCache>();
            ServiceContainer.RegisterSingletonService<IStatisticsAggregator, StatisticsAggregator>();
            ServiceContainer.RegisterSingletonService<IClientRuleSetProcessor, ClientRuleSetProcessor>();
            ServiceContainer.RegisterSingletonService<IKavEventLogWatcher, KavEventLogWatcher>();
            ServiceContainer.RegisterSingletonService<IAgentStateReporter, AgentStateReporter>();

            // The rest go straight to the Unity container without a lifetime manager, so every
            // resolve builds a new instance and nothing held inside is shared between consumers.
            var container = ServiceContainer.Container;
            // Unity builds dependencies at resolve time, so the order here does not matter. Every
            // interface a constructor asks for must be registered before the first resolve,
            // though.
            container.RegisterType<IAgentConfigParser, AgentConfigParser>();
            container.RegisterType<IAlertCategoryParser, AlertCategoryParser>();
            container.RegisterType<IDecoderParser, DecoderParser>();
            container.RegisterType<INetRulesParser, NetRulesParser>();
            container.RegisterType<IRuleParser, RuleParser>();
            container.RegisterType<IRulePackParser, RulePackParser>();
            container.RegisterType<IAnyLogParser, AnyLogParser>();
            container.RegisterType<IRuleProcessor, RuleProcessor>();
            container.RegisterType<IRuleSetProcessorFacade, RuleSetProcessorFacade>();
            container.RegisterType<IRulePackProcessor, RulePackProcessor>();
            container.RegisterType<IDecoderProcessor, DecoderProcessor>();
            container.RegisterType<IAnalysisProcessor, AnalysisProcessor>();
            container.RegisterType<IPolicyProcessor, PolicyProcessor>();
            container.RegisterType<IPolicySyncProcessor, PolicySyncProcessor>();
            // These caches are transient, so each consumer gets its own. Only the rule set items
            // cache above is shared.
            container.RegisterType<ILogCache, LogCache>();
            container.RegisterType<IFileCache, FileCache>();
            container.RegisterType<IFileEventCache, FileEventCache>();
            container.RegisterType<IProcessEventCache, ProcessEventCache>();
            container.RegisterType<IInitialConnectionManager, InitialConnectionManager>();
            container.RegisterType<INetRuleAggregator, NetRuleAggregator>();
            container.RegisterType<IRuleConverter, RuleConverter>();
            container.RegisterType<IKeyManager, KeyManager>();
            container.RegisterType<IAsymmetricKeyManager, AsymmetricKeyManager>();
            container.RegisterType<IHostKeyProvider, AgentHostKeyProvider>();
            container.RegisterType<IChannelEncoder, ChannelEncoder>();
            container.RegisterType<IHostDataEncoder, HostDataEncoder>();
            container.RegisterType<ICmdCommandsValidator, CmdCommandsValidator>();
            // Reached only when every registration succeeded; a failing one throws before this.
            this.log.Info("Service container built.");
        }
    }
}
