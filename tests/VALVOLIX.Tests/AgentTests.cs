using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Unity;
using VALVOLIX.Agent.Communications;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Agent.Plus;
using VALVOLIX.Agent.Plus.Implementations;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Agent.Settings.Implementations;
using VALVOLIX.Agent.Threads;
using VALVOLIX.Agent.Threads.Mining;
using VALVOLIX.Agent.Threads.Runner;
using VALVOLIX.Agent.Threads.SystemCheck;
using VALVOLIX.Agent.Threads.WatchDog;
using VALVOLIX.Analyzer.Abstract.Cache;
using VALVOLIX.Analyzer.Processors;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common.UnityUtils;
using Xunit;

namespace VALVOLIX.Tests
{
    public class AgentTests
    {
        /// <summary>
        /// Every test here resolves from ServiceContainer, so the container is built once before
        /// any test of this class runs.
        /// </summary>
        static AgentTests()
        {
            new AgentBuilder().Build();
        }

        /// <summary>
        /// Fails on the first [Dependency] property left null, naming it as Type.Property. Only
        /// public properties are checked. With depth 3, the instance and three levels of the values
        /// below it are checked, which also bounds the recursion if dependencies refer back to each
        /// other.
        /// </summary>
        private static void AssertDependenciesFilled(object instance, int depth)
        {
            foreach (var property in instance.GetType().GetProperties().Where(x => x.GetCustomAttribute<DependencyAttribute>() != null))
            {
                var value = property.GetValue(instance);
                Assert.True(value != null, instance.GetType().Name + "." + property.Name + " is not filled");
                if (depth > 0) AssertDependenciesFilled(value, depth - 1);
            }
        }

        [Theory]
        [InlineData(typeof(CommandThread))]
        [InlineData(typeof(MiningEventLogThread))]
        [InlineData(typeof(MiningTextLogThread))]
        [InlineData(typeof(FileCheckerThread))]
        [InlineData(typeof(FileHashCheckerThread))]
        [InlineData(typeof(FileHashMakerThread))]
        [InlineData(typeof(SelfTestThread))]
        [InlineData(typeof(ServerInterOpThread))]
        [InlineData(typeof(ProcessChangerThread))]
        [InlineData(typeof(InstallAppChangerThread))]
        [InlineData(typeof(SyslogNetAlertThread))]
        [InlineData(typeof(NetWatchDog))]
        [InlineData(typeof(UpdateAuditPolicyThread))]
        [InlineData(typeof(RegistryCheckerThread))]
        [InlineData(typeof(RegistryChangeCheckerThread))]
        [InlineData(typeof(ViPNetInfoUpdaterThread))]
        [InlineData(typeof(AnalysisThread))]
        [InlineData(typeof(ClientPlusServer))]
        [InlineData(typeof(ClientPlusClient))]
        public void ContainerFillsEveryDependencyOfTheLaunchersThreads(Type threadType)
        {
            // Activator.CreateInstance needs a parameterless constructor on each listed type.
            // BuildUp then fills the properties of that existing instance.
            AssertDependenciesFilled(ServiceContainer.Container.BuildUp(threadType, Activator.CreateInstance(threadType)), 3);
        }

        [Fact]
        public void SharedServicesAreOneInstanceEach()
        {
            // Resolving twice must give the same object. A type registered as transient would fail
            // here.
            Assert.Same(ServiceContainer.Resolve<ISettingsProvider>(), ServiceContainer.Resolve<ISettingsProvider>());
            Assert.Same(ServiceContainer.Resolve<IRuleSetProcessor>(), ServiceContainer.Resolve<IRuleSetProcessor>());
            Assert.Same(ServiceContainer.Resolve<IRuleSetItemsCache>(), ServiceContainer.Resolve<IRuleSetItemsCache>());
            Assert.Same(ServiceContainer.Resolve<IClientRuleSetProcessor>(), ServiceContainer.Resolve<IClientRuleSetProcessor>());
            Assert.Same(ServiceContainer.Resolve<IKavEventLogWatcher>(), ServiceContainer.Resolve<IKavEventLogWatcher>());
            Assert.Same(ServiceContainer.Resolve<IAgentStateReporter>(), ServiceContainer.Resolve<IAgentStateReporter>());
            var statistics = ServiceContainer.Resolve<IStatisticsAggregator>();
            Assert.IsType<VALVOLIX.Agent.Statistics.StatisticsAggregator>(statistics);
            // The aggregator resolved by interface must be the very object AnalysisThread's
            // processor was built up with, or statistics would be split. The cast fails if another
            // processor type is registered.
            Assert.Same(statistics, ((VALVOLIX.Analyzer.Processors.Implementations.AnalysisProcessor)ServiceContainer.BuildUp(new AnalysisThread()).AnalysisProcessor).StatisticsAggregator);
        }

        [Fact]
        public void SettingsFallBackToDefaultsAndAreWrittenWhenTheFileIsUnreadable()
        {
            // The shipped text is kept and written back in finally, so later tests see the
            // original file even when an assert fails.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
            var shipped = File.ReadAllText(file);
            try
            {
                // Content that does not parse as XML must not stop SettingsProvider. The four
                // values asserted below are the defaults it falls back to.
                File.WriteAllText(file, "not xml");
                var settings = ServiceContainer.BuildUp(new SettingsProvider());
                Assert.Equal("1", settings.RuleSetVersion);
                Assert.Equal(15, settings.ServerPollPeriod);
                Assert.Equal(360, settings.SelfTestPeriod);
                Assert.Equal(3, settings.CriticalAlertLevel);
                // Read back through a separate parser, the file is expected to give 15 for the
                // poll period.
                Assert.Equal(15, new AgentSettingsParser().Load(file).PollPeriod);
            }
            finally
            {
                File.WriteAllText(file, shipped);
            }
        }

        [Fact]
        public void StartFailsAndKeepsTheSettingsWhileTheirFileIsLocked()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
            var shipped = File.ReadAllText(file);
            var launcher = new AgentLauncher();
            // FileShare.None holds the file exclusively until the using block ends, so Start
            // cannot use it and must report false.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.False(launcher.Start());
            }

            // Stop must still succeed after the failed Start, and the settings file must be left
            // byte for byte as shipped.
            Assert.True(launcher.Stop());
            Assert.Equal(shipped, File.ReadAllText(file));
            // The container is built again so tests that run later do not see the state the
            // launcher left in it.
            new AgentBuilder().Build();
        }
    }
}
