using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using VALVOLIX.Agent.Caches;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Agent.Threads;
using VALVOLIX.Agent.Threads.SystemCheck;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common.Extensions;
using VALVOLIX.Common.Threads.Implementations;
using VALVOLIX.Common.UnityUtils;
using VALVOLIX.Contracts.DataContracts;
using Xunit;

namespace VALVOLIX.Tests
{
    /// <summary>
    /// Each check runs through the agent's container with a pack whose agent.config enables it on
    /// folders and keys made for the test.
    /// </summary>
    public class SystemCheckThreadTests : IDisposable
    {
        private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly string registryPath = @"Software\ValvolixTests\" + Guid.NewGuid().ToString("N");
        private readonly IStatisticsAggregator statistics;

        // Held open for the whole test: under Mono, closing another handle of the same key
        // invalidates the checkers' handles.
        private readonly RegistryKey registryKey;

        public SystemCheckThreadTests()
        {
            new AgentBuilder().Build();
            Directory.CreateDirectory(Path.Combine(root, "files"));
            Directory.CreateDirectory(Path.Combine(root, "hash", "a", "in"));
            registryKey = Registry.CurrentUser.CreateSubKey(registryPath);
            registryKey.SetValue("a", "1");
            var pack = Path.Combine(root, "pack");
            Directory.CreateDirectory(Path.Combine(pack, "rules"));
            // Only the rules subfolder is created beforehand, so a shipped file in any other
            // subfolder makes File.Copy throw.
            foreach (var file in Directory.GetFiles(ShippedPack.Folder, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(ShippedPack.Folder, pack));
            }
            // Each Replace must match the shipped agent.config text exactly, including the newline
            // and four-space indent. If it does not match, nothing is replaced, no error is
            // raised, and that check stays disabled.
            var config = File.ReadAllText(Path.Combine(pack, "agent.config"))
                .Replace("<Registry Enabled=\"false\" Level=\"3\" Period=\"60\">\n    <Keys />", $"<Registry Enabled=\"true\" Level=\"4\" Period=\"60\">\n    <Keys><Key Key=\"HKEY_CURRENT_USER\\{registryPath}\" /></Keys>")
                .Replace("<RegistryChange Enabled=\"false\" Level=\"3\" Period=\"60\">\n    <Keys />", $"<RegistryChange Enabled=\"true\" Level=\"4\" Period=\"60\">\n    <Keys><RegistryKeyInfo Key=\"HKCU\\{registryPath}\" /></Keys>")
                .Replace("<Files Enabled=\"false\" Level=\"3\" Period=\"60\">\n    <Folders />", $"<Files Enabled=\"true\" Level=\"3\" Period=\"60\">\n    <Folders><Folder Path=\"{root}/files\" Mask=\"*.txt\" Add=\"true\" /></Folders>")
                .Replace("<FileHashes Enabled=\"false\" Level=\"3\" Period=\"60\">\n    <Folders />", $"<FileHashes Enabled=\"true\" Level=\"3\" Period=\"60\">\n    <Folders><Folder Path=\"{root}/hash/*\\in\" Add=\"true\" /></Folders>")
                .Replace("<InstallApp Enabled=\"false\"", "<InstallApp Enabled=\"true\"")
                .Replace("<Processes Enabled=\"false\"", "<Processes Enabled=\"true\"");
            File.WriteAllText(Path.Combine(pack, "agent.config"), config);
            // The container now runs on the edited copy. Dispose reloads the shipped pack so later
            // tests see the shipped settings.
            ServiceContainer.Resolve<IRuleSetProcessorFacade>().LoadRuleSet(pack);
            statistics = ServiceContainer.Resolve<IStatisticsAggregator>();
            // Alerts left from the constructor or earlier tests would break the Single calls in
            // SingleAlert.
            statistics.Reset();
        }

        public void Dispose()
        {
            statistics.Reset();
            registryKey.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(registryPath);
            ServiceContainer.Resolve<IRuleSetProcessorFacade>().LoadRuleSet(ShippedPack.Folder);
            Directory.Delete(root, true);
        }

        private static T Thread<T>() where T : ThreadBase, new()
        {
            var thread = ServiceContainer.BuildUp(new T());
            thread.Init();
            return thread;
        }

        private static void DoWork(ThreadBase thread)
        {
            // This runs one pass synchronously on the test thread. Exceptions from the pass arrive
            // wrapped in TargetInvocationException.
            thread.GetType().GetMethod("DoWork", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(thread, null);
        }

        private Tuple<string, string> SingleAlert()
        {
            var alerts = statistics.GetAlerts();
            var alert = alerts.Item1.Single();
            // Throws unless there is exactly one alert with exactly one detail, and exactly one
            // log whose Id matches that detail's LogId.
            return Tuple.Create(alert.SigId, alerts.Item2.Single(x => x.Id == alert.Details.Single().LogId).Log);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls at most 50 times, 100 ms apart, so about 5 s. On timeout it returns silently
            // and the assert that follows reports the failure.
            for (var i = 0; i < 50 && !condition(); i++) System.Threading.Thread.Sleep(100);
        }

        [Fact]
        public void FileCreatedInAWatchedFolderFiresTheNativeFsRule()
        {
            var thread = Thread<FileCheckerThread>();
            var cache = ServiceContainer.Resolve<IFileEventCache>();
            var file = Path.Combine(root, "files", "a.txt");
            File.WriteAllText(file, "x");
            // This file is outside the watched folder, so the Assert.Null below shows it produced
            // no event.
            File.WriteAllText(Path.Combine(root, "a.txt"), "outside");
            SpecialEventInfo fileEvent = null;
            WaitFor(() => (fileEvent = cache.Get()) != null);
            thread.Stop();
            Assert.Equal(MonitoringMethod.FileControl.GetMinSig() + 1, fileEvent.SigId);
            Assert.Equal("Created - " + file, fileEvent.Log);
            Assert.Null(cache.Get());

            // Get removed the event, so it is put back for the analysis pass to consume.
            cache.Add(fileEvent);
            DoWork(Thread<AnalysisThread>());
            Assert.Equal(Tuple.Create("300", "Created - " + file), SingleAlert());
        }

        [Fact]
        public void FileCreatedUnderAStarPathIsHashed()
        {
            var checker = Thread<FileHashCheckerThread>();
            var file = Path.Combine(root, "hash", "a", "in", "h.bin");
            File.WriteAllText(file, "data");
            var maker = Thread<FileHashMakerThread>();
            // Each poll runs one maker pass. The loop ends once any alert exists.
            WaitFor(() => { DoWork(maker); return statistics.GetAlerts().Item1.Any(); });
            checker.Stop();
            // The hash depends on the content written above, so changing that text changes the
            // expected value.
            Assert.Equal(Tuple.Create((MonitoringMethod.FileHashControl.GetMinSig() + 1).ToString(), "file created: " + file + " hash: 8D777F385D3DFEC8815D20F7496026DC"), SingleAlert());
        }

        [Fact]
        public void NewProcessFiresTheNativeProcessesRule()
        {
            var thread = Thread<ProcessChangerThread>();
            // The first pass records the processes already running, so the second pass reports
            // only the new one.
            DoWork(thread);
            using (var process = Process.Start(new ProcessStartInfo("sleep", "7") { UseShellExecute = false }))
            {
                // Gives the new process time to become visible before the second pass.
                System.Threading.Thread.Sleep(300);
                DoWork(thread);
                process.Kill();
            }
            var processEvent = ServiceContainer.Resolve<IProcessEventCache>().Get();
            Assert.Equal(MonitoringMethod.ProcessControl.GetMinSig(), processEvent.SigId);
            Assert.Matches(@"sleep - \S*sleep 7", processEvent.Log);

            ServiceContainer.Resolve<IProcessEventCache>().Add(processEvent);
            DoWork(Thread<AnalysisThread>());
            Assert.Equal("400", SingleAlert().Item1);
        }

        [Fact]
        public void ApplicationAddedUnderUninstallIsReported()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            // Init runs after this, so the Uninstall key exists when the thread takes its starting
            // state.
            Registry.LocalMachine.CreateSubKey(uninstall).Dispose();
            var thread = Thread<InstallAppChangerThread>();
            var name = "App" + Guid.NewGuid().ToString("N");
            using (var app = Registry.LocalMachine.CreateSubKey(uninstall + @"\" + name)) app.SetValue("DisplayName", name);
            DoWork(thread);
            // The key is removed before the assert, so a failed assert still leaves nothing
            // behind.
            Registry.LocalMachine.DeleteSubKeyTree(uninstall + @"\" + name);
            // Vendor and version are empty because only DisplayName was set.
            Assert.Equal(Tuple.Create(MonitoringMethod.InstallAppControl.GetMinSig().ToString(), $"install app:'{name}' vendor:'' ver:"), SingleAlert());
        }

        [Fact]
        public void ChangedRegistryValueIsReportedByBothRegistryChecks()
        {
            var checker = Thread<RegistryCheckerThread>();
            var changeChecker = Thread<RegistryChangeCheckerThread>();
            // Both checkers were initialised while the value was still "1", so each sees this
            // write as a change.
            registryKey.SetValue("a", "2");
            DoWork(checker);
            var alert = SingleAlert();
            Assert.Equal((MonitoringMethod.RegeditControl.GetMinSig() + 101).ToString(), alert.Item1);
            // Compared case-insensitively; only the text matters here, not the case of the key
            // path.
            Assert.Equal($"registry HKEY_CURRENT_USER\\{registryPath} changed".ToLowerInvariant(), alert.Item2.ToLowerInvariant());

            // Clears the first checker's alert so SingleAlert sees only the change checker's.
            statistics.Reset();
            DoWork(changeChecker);
            alert = SingleAlert();
            Assert.Equal((MonitoringMethod.RegeditControl.GetMinSig() + 1).ToString(), alert.Item1);
            // Only a ten-character prefix of the resource is compared, so the resource must be at
            // least that long.
            Assert.StartsWith(L10n.Properties.Resources.RegistryKeyNewValue.Substring(0, 10), alert.Item2);
        }
    }
}
