using System;
using System.IO;
using System.Linq;
using System.Threading;
using VALVOLIX.Agent.Caches;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Agent.Threads;
using VALVOLIX.Agent.Threads.Mining;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common.UnityUtils;
using Xunit;

namespace VALVOLIX.Tests
{
    public class MiningTests
    {
        /// <summary>
        /// Builds the container once for every test in this class.
        /// </summary>
        static MiningTests()
        {
            new AgentBuilder().Build();
        }

        [Fact]
        public void EventsAndLogLinesEndAsAlerts()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var security = Directory.CreateDirectory(Path.Combine(root, "eventlog", "Security")).FullName;
            var customLog = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "customlogs")).FullName, "auth.log");
            // Written before Init so it counts as already read. If it were mined, rule 200 would
            // count 2 and the per-alert count of 1 would fail.
            File.WriteAllText(customLog, "Dec 14 09:00:00 host1 sshd[1]: Failed password for old\n");
            var currentDirectory = Environment.CurrentDirectory;
            // The event log thread reads per-channel folders under this root. The current
            // directory moves so that the relative customlogs/auth.log resolves.
            Environment.SetEnvironmentVariable("VALVOLIX_EVENTLOG_ROOT", Path.Combine(root, "eventlog"));
            Environment.CurrentDirectory = root;
            var statistics = ServiceContainer.Resolve<IStatisticsAggregator>();
            statistics.Reset();
            ServiceContainer.Resolve<IRuleSetProcessorFacade>().LoadRuleSet(ShippedPack.Folder);
            var threads = new VALVOLIX.Common.Threads.IThread[]
            {
                ServiceContainer.BuildUp(new MiningEventLogThread()),
                ServiceContainer.BuildUp(new MiningTextLogThread()),
                ServiceContainer.BuildUp(new AnalysisThread())
            };
            try
            {
                foreach (var thread in threads) thread.Init();
                File.WriteAllText(Path.Combine(security, "1.xml"), EventLogTests.FailedLogon);
                // The 4624 file must not add a hit, so each alert still totals exactly 1.
                File.WriteAllText(Path.Combine(security, "2.xml"), EventLogTests.FailedLogon.Replace("4625", "4624"));
                File.AppendAllText(customLog, "Dec 14 10:00:00 host1 sshd[2]: Failed password for bob\nDec 14 10:00:01 host1 sshd[2]: Accepted password for bob\n");
                foreach (var thread in threads) thread.Start();

                // Waits up to 50 × 200 ms = 10 s for two alerts, then 500 ms more so a late extra
                // hit would show in the counts.
                for (var i = 0; i < 50 && statistics.GetAlerts().Item1.Count() < 2; i++) Thread.Sleep(200);
                Thread.Sleep(500);
                var alerts = statistics.GetAlerts();
                Assert.Equal(new[] { "100", "200" }, alerts.Item1.Select(x => x.SigId).OrderBy(x => x));
                Assert.All(alerts.Item1, x => Assert.Equal(1, x.Details.Sum(d => d.Count)));
                Assert.Contains(alerts.Item2, x => x.Log.EndsWith("Failed password for bob"));
            }
            finally
            {
                foreach (var thread in threads) thread.Stop();
                Environment.CurrentDirectory = currentDirectory;
                Environment.SetEnvironmentVariable("VALVOLIX_EVENTLOG_ROOT", null);
                statistics.Reset();
                // Gives the stopped threads time to release the files before the folder is
                // deleted.
                Thread.Sleep(300);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void LogCacheHandsOutItemsInOrder()
        {
            var cache = ServiceContainer.Resolve<ILogCache>();
            // Drains leftovers, because the cache comes from the shared container.
            while (cache.Get() != null) { }
            cache.Add("first", LogCacheType.EventLog);
            cache.AddRange(new[] { "second", "third" }, LogCacheType.Other);
            Assert.Equal(new[] { "first", "second", "third" }, new[] { cache.Get(), cache.Get(), cache.Get() }.Select(x => x.Value));
            Assert.Null(cache.Get());
        }
    }
}
