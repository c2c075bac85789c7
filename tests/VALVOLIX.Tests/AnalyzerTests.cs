using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Microsoft.Win32;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Analyzer.Agent.Parser.Implementations;
using VALVOLIX.Analyzer.Agent.SysCheck.Implementations;
using VALVOLIX.Analyzer.Constants;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Processors;
using VALVOLIX.Analyzer.Rules;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common.UnityUtils;
using VALVOLIX.Contracts.DataContracts;
using Xunit;

namespace VALVOLIX.Tests
{
    /// <summary>
    /// Walks up from the test binaries until a folder holding VALVOLIXAgent is found. If no
    /// ancestor has one, dir becomes null past the root and the loop test throws
    /// NullReferenceException.
    /// </summary>
    public static class ShippedPack
    {
        public static string Folder
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "VALVOLIXAgent"))) dir = dir.Parent;
                return Path.Combine(dir.FullName, "VALVOLIXAgent", "RulePack", "Version_1");
            }
        }

        /// <summary>
        /// The folder's contents go in at the root of the archive, which is why the test below
        /// expects rules/local_rules.xml directly under the unpack folder.
        /// </summary>
        public static byte[] Zip(string folder)
        {
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                zip.AddDirectory(folder);
                zip.Save(stream);
                return stream.ToArray();
            }
        }
    }

    public class AnalyzerTests
    {
        private readonly IStatisticsAggregator statistics;

        /// <summary>
        /// xUnit creates a new instance for every test, so each test rebuilds the container,
        /// reloads the shipped pack and resets the statistics. Fired then counts only that test's
        /// alerts.
        /// </summary>
        public AnalyzerTests()
        {
            new AgentBuilder().Build();
            ServiceContainer.Resolve<IRuleSetProcessorFacade>().LoadRuleSet(ShippedPack.Folder);
            statistics = ServiceContainer.Resolve<IStatisticsAggregator>();
            statistics.Reset();
        }

        /// <summary>
        /// The sig of each fired rule, once per firing.
        /// </summary>
        private int[] Fired() => statistics.GetAlerts().Item1.SelectMany(x => Enumerable.Repeat(int.Parse(x.SigId), x.Details.Sum(d => d.Count))).OrderBy(x => x).ToArray();

        private static IAnalysisProcessor Analysis => ServiceContainer.Resolve<IAnalysisProcessor>();

        [Fact]
        public void ShippedPackLoadsAllItsParts()
        {
            var processor = ServiceContainer.Resolve<IRuleSetProcessor>();
            var id = AgentConstants.OrganizationId;
            // Assert.Equal compares the sequences in order, so the load order of decoders and
            // rules is part of what is checked.
            Assert.Equal(new[] { "windows", "sshd" }, processor.GetWindowsDecoders(id).Select(x => x.Name));
            Assert.Equal(new[] { 100, 200 }, processor.GetRules(id).Select(x => x.SigID));
            Assert.Equal(300, processor.GetFileRules(id).Single().SigID);
            Assert.Equal(400, processor.GetProcessRules(id).Single().SigID);
            Assert.Equal(2000001, processor.GetNetRules(id).Single().Sid);
            Assert.Equal("authentication_failed", processor.GetCategories(id).Single().Tag);
            Assert.Equal("Security", processor.GetEventLogSettings().Logs.Single());
        }

        [Fact]
        public void TextLineFiresItsRuleOnceAndOtherLinesNothing()
        {
            // Of these six lines, only the first and the last are expected to fire. The cron line
            // carries the same text as the first but must not fire rule 200.
            Analysis.Process(new LogCacheItem("Dec 14 10:00:00 host1 sshd[12]: Failed password for bob", LogCacheType.Other));
            Analysis.Process(new LogCacheItem("Dec 14 10:00:01 host1 sshd[12]: Accepted password for bob", LogCacheType.Other));
            Analysis.Process(new LogCacheItem("Dec 14 10:00:02 host1 cron[3]: Failed password", LogCacheType.Other));
            Analysis.Process(new LogCacheItem("error at Dec 14 10:00:03", LogCacheType.Other));
            Analysis.Process(new LogCacheItem("Dec 14 10:00:04 host1 reboot", LogCacheType.Other));
            Analysis.Process(new LogCacheItem("[5710:7]", LogCacheType.Other));
            Assert.Equal(new[] { 200, 5710 }, Fired());
        }

        [Fact]
        public void EventXmlFiresItsRule()
        {
            Analysis.Process(new LogCacheItem(EventLogTests.FailedLogon, LogCacheType.EventLog));
            // The same event with 4624 in place of 4625 must not fire, so rule 100 is expected
            // exactly once.
            Analysis.Process(new LogCacheItem(EventLogTests.FailedLogon.Replace("4625", "4624"), LogCacheType.EventLog));
            Assert.Equal(new[] { 100 }, Fired());
        }

        [Fact]
        public void FileAndProcessEventsFireTheirNativeRules()
        {
            Analysis.ProcessFileEvent(new SpecialEventInfo { Log = "Created - /tmp/a.txt", Date = DateTime.Now });
            Analysis.ProcessProcessEvent(new SpecialEventInfo { Log = "sleep - sleep 5 ", Date = DateTime.Now });
            Assert.Equal(new[] { 300, 400 }, Fired());
        }

        [Fact]
        public void RulePackZipIsUnpackedIntoANewFolderAndLoaded_BrokenZipIsNot()
        {
            var packs = ServiceContainer.Resolve<IRulePackProcessor>();
            // A fresh GUID-named folder keeps runs from colliding, and it is deleted in finally.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(packs.UnpackToFolderAndLoad(AgentConstants.OrganizationId, folder, ShippedPack.Zip(ShippedPack.Folder)));
                Assert.True(File.Exists(Path.Combine(folder, "rules", "local_rules.xml")));
                // Three bytes are not a zip archive. The call must return false rather than throw.
                Assert.False(packs.UnpackToFolderAndLoad(AgentConstants.OrganizationId, folder, new byte[] { 1, 2, 3 }));

                var sourcesOnly = Guid.NewGuid();
                // A new id is used, and with the last argument false no rules are expected under
                // it afterwards.
                Assert.True(packs.UnpackAndLoad(sourcesOnly, ShippedPack.Zip(ShippedPack.Folder), false));
                Assert.Empty(ServiceContainer.Resolve<IRuleSetProcessor>().GetRules(sourcesOnly));
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }

    public class RuleParserTests
    {
        [Fact]
        public void IgnorePeriodStaysBesideMatchersAndAChildIsAttachedOncePerParent()
        {
            var file = Path.GetTempFileName();
            // Rule 3 lists both 1 and 2 in if_sid, with a space after the comma. It must end up as
            // one shared child object under both parents and keep its ignore="60" beside the user
            // matcher. Rule 4 then hangs under rule 3.
            File.WriteAllText(file, "<group name=\"g,\">" +
                "<rule id=\"1\" level=\"1\"><match>a</match></rule><rule id=\"2\" level=\"1\"><match>b</match></rule>" +
                "<rule id=\"3\" level=\"1\" ignore=\"60\"><if_sid>1, 2</if_sid><user>bob</user></rule>" +
                "<rule id=\"4\" level=\"1\"><if_sid>3</if_sid><match>c</match></rule></group>");
            var rules = new VALVOLIX.Analyzer.Parsers.Implementations.RuleParser().LoadRulesFromFile(file);
            File.Delete(file);

            var third = rules.Single(x => x.SigID == 1).IfSigChildren.Single();
            Assert.Same(third, rules.Single(x => x.SigID == 2).IfSigChildren.Single());
            Assert.Equal(60, third.IgnorePeriod);
            Assert.Equal(4, third.IfSigChildren.Single().SigID);
        }
    }

    public class SystemCheckerTests
    {
        [Fact]
        public void AnyLogParserReturnsOnlyNewMeaningfulLines()
        {
            var file = Path.GetTempFileName();
            // The comment line and the empty line are skipped in the result but still counted as
            // lines read.
            File.WriteAllLines(file, new[] { "one", "# comment", "", "two" });
            var parser = new AnyLogParser();
            Assert.Equal(new[] { "one", "two" }, parser.GetAllList(file, out var last));
            File.AppendAllLines(file, new[] { "three", "#x" });
            Assert.Equal(new[] { "three" }, parser.GetNextList(file, last, out last));
            // After the append the file has 6 lines (one, # comment, the empty line, two, three,
            // #x), so 6 is the position to continue from.
            Assert.Equal(6, last);
            File.Delete(file);
        }

        [Fact]
        public void FileCheckerReportsAFileCreatedInTheWatchedFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var changes = new List<string>();
            var checker = new FileChecker();
            // The lock is there because the callback adds to changes while the test thread polls
            // its Count.
            checker.Init(new FileLogInfo { Path = folder, Add = true, Mask = "*.txt" }, x => { lock (changes) changes.Add(x); return 0; });
            File.WriteAllText(Path.Combine(folder, "a.txt"), "x");
            // Polls for up to 50 × 100 ms = 5 s before giving up.
            for (var i = 0; i < 50 && changes.Count == 0; i++) System.Threading.Thread.Sleep(100);
            checker.Stop();
            Directory.Delete(folder, true);
            Assert.Contains("Created - " + Path.Combine(folder, "a.txt"), changes);
        }

        [Fact]
        public void RegistryCheckersReportAChangedValueUnderAKeyWithASubkey()
        {
            // A GUID in the key path keeps each run under its own key in HKCU.
            var path = @"Software\ValvolixTests\" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(path))
            using (var sub = key.CreateSubKey(@"sub\deep"))
            {
                sub.SetValue("a", "1");
                key.SetValue("top", "x");
                var checker = new RegistryChecker();
                // The two checkers take the root in different spellings: HKEY_CURRENT_USER here,
                // and HKCU with a trailing backslash below.
                Assert.True(checker.Init(@"HKEY_CURRENT_USER\" + path));
                var changeChecker = new RegistryChangeChecker(@"HKCU\" + path + @"\", 1);
                // A check right after construction, with nothing changed yet, must report nothing.
                Assert.Empty(changeChecker.CheckChangeList());

                sub.SetValue("a", "2");
                key.SetValue("top", "y");
                // Two values changed, but RegistryChecker is expected to report exactly one entry.
                Assert.Single(checker.CheckChangeList());
                // RegistryChangeChecker must report both values, including the one two subkeys
                // deep. Both sides are sorted because the report order is not fixed.
                Assert.Equal(new[]
                {
                    string.Format(L10n.Properties.Resources.RegistryKeyNewValue, sub.Name + @"\a", "2"),
                    string.Format(L10n.Properties.Resources.RegistryKeyNewValue, key.Name + @"\top", "y")
                }.OrderBy(x => x), changeChecker.CheckChangeList().OrderBy(x => x));
                // A second check with no change in between must be empty.
                Assert.Empty(checker.CheckChangeList());
            }
            Registry.CurrentUser.DeleteSubKeyTree(path);
        }

        [Fact]
        public void InstallAppCheckerReportsAnApplicationAddedUnderUninstall()
        {
            // Writing under HKLM needs administrator rights. The key is created first so the
            // checker below takes its snapshot before the test application exists.
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            Registry.LocalMachine.CreateSubKey(uninstall).Dispose();
            var checker = new InstallAppChecker();
            var name = "TestApp" + Guid.NewGuid().ToString("N");
            using (var app = Registry.LocalMachine.CreateSubKey(uninstall + @"\" + name))
            {
                app.SetValue("DisplayName", name);
                app.SetValue("Publisher", "Lab");
                app.SetValue("DisplayVersion", "1.0");
            }
            // The first call reports only the application added since the checker was created. The
            // second call reports only its removal.
            Assert.Equal(new[] { $"install app:'{name}' vendor:'Lab' ver:1.0" }, checker.GetDifference());
            Registry.LocalMachine.DeleteSubKeyTree(uninstall + @"\" + name);
            Assert.Equal(new[] { $"uninstall app:'{name}' vendor:'Lab' ver:1.0" }, checker.GetDifference());
        }
    }
}
