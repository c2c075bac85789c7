using System;
using System.IO;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Agent.Plus;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Agent.Threads;
using VALVOLIX.Agent.Threads.Mining;
using VALVOLIX.Common.UnityUtils;
using VALVOLIX.L10n.Properties;
using Xunit;

namespace VALVOLIX.Tests
{
    public class SensorTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test holds the SCM state files, the sensor rules folder and the
        /// working directory.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly string currentDirectory = Environment.CurrentDirectory;

        public SensorTests()
        {
            new AgentBuilder().Build();
            // Each service's state is read from a file named after it in this folder. No file
            // means the service is not found.
            Environment.SetEnvironmentVariable("VALVOLIX_SCM_DIR", Path.Combine(folder, "scm"));
            Directory.CreateDirectory(Path.Combine(folder, "scm"));
            Directory.CreateDirectory(Path.Combine(folder, "sensor", "rules"));
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = currentDirectory;
            Environment.SetEnvironmentVariable("VALVOLIX_SCM_DIR", null);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The self test reads the agent's version from the entry assembly, so it runs in a domain
        /// whose entry assembly is the agent (its Main returns at once outside mono-service).
        /// </summary>
        private static string[] SelfTest()
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            };
            var domain = AppDomain.CreateDomain("agent", null, setup);
            try
            {
                // Runs the agent first so it is the new domain's entry assembly before the
                // callback.
                domain.ExecuteAssembly(Path.Combine(setup.ApplicationBase, "VALVOLIXAgent.exe"));
                domain.DoCallBack(RunSelfTest);
                // Lines come back through domain data because the domain and its objects are
                // unloaded right after.
                return (string[])domain.GetData("lines");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void RunSelfTest()
        {
            // The container in the new domain is separate from the test domain's, so it is built
            // again there.
            new AgentBuilder().Build();
            ServiceContainer.BuildUp(new SelfTestThread()).Init();
            AppDomain.CurrentDomain.SetData("lines", ServiceContainer.Resolve<ISettingsProvider>().SelfReport.Get().ToArray());
        }

        [Fact]
        public void SelfTestReportsEachServiceState()
        {
            var settings = ServiceContainer.Resolve<ISettingsProvider>();
            var lines = SelfTest();
            Assert.Contains(Resources.NetAgentIsNotFound_Text, lines);
            Assert.Contains(Resources.AgentWatcherIsNotFound_Text, lines);
            Assert.Contains(Resources.NoneSensorNetRules_Text, lines);
            Assert.Contains(string.Format(Resources.RuleSetVersion_Text, settings.RuleSetVersion), lines);
            Assert.Contains(Resources.SensorRestrictedMode_Text, lines);

            // These files make the net agent read as running ("4") and the watcher as stopped
            // ("1").
            File.WriteAllText(Path.Combine(folder, "scm", settings.NetAgentName), "4\n");
            File.WriteAllText(Path.Combine(folder, "scm", settings.AgentWatcherName), "1\n");
            lines = SelfTest();
            Assert.Contains(Resources.NetAgentIsRunning_Text, lines);
            Assert.Contains(Resources.AgentWatcherIsStopped_Text, lines);

            File.WriteAllText(Path.Combine(folder, "scm", settings.AgentWatcherName), "4\n");
            // An empty file is enough: the sensor switches to full mode when the net rule file
            // exists.
            File.WriteAllText(settings.NetRuleServiceFilePath, "");
            lines = SelfTest();
            Assert.Contains(Resources.AgentWatcherIsRunning_Text, lines);
            Assert.Contains(Resources.SensorFullMode_Text, lines);
        }

        [Fact]
        public void NetRuleAggregatorWritesThePacksNetRules()
        {
            var settings = ServiceContainer.Resolve<ISettingsProvider>();
            ServiceContainer.Resolve<INetRuleAggregator>().WriteNewRules();
            Assert.Equal(File.ReadAllText(Path.Combine(settings.CurrentRulePackPath, "net.rules")), File.ReadAllText(settings.NetRuleServiceFilePath));
        }

        [Fact]
        public void SyslogLinesAreParsedIntoNetAlerts()
        {
            var thread = ServiceContainer.BuildUp(new SyslogNetAlertThread());
            var alert = thread.ParseData("[1:2000001:1] Telnet connection attempt [Classification: Attempted Admin] [Priority: 1] {TCP} 10.0.0.5:5555 -> 10.0.0.6:23");
            Assert.Equal(2000001, alert.Sid);
            Assert.Equal("Telnet connection attempt", alert.Title);
            // The classification keeps the space that follows the colon.
            Assert.Equal(" Attempted Admin", alert.Classification);
            Assert.Equal(3, alert.Level);
            // A sid this low is shifted: 100 becomes 2500100, i.e. 100 + 2500000.
            Assert.Equal(2500100, thread.ParseData("[1:100:1] Low sid [Classification: x] [Priority: 3] {TCP} a -> b").Sid);
            // Lines without the bracketed id or with too few parts give null, not an exception.
            Assert.Null(thread.ParseData("no brackets at all"));
            Assert.Null(thread.ParseData("[1:5:1] too few parts"));
        }
    }
}
