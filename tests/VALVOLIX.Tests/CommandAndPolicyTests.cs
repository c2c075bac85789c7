using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALVOLIX.Analyzer.Agent.Command.Implementations;
using VALVOLIX.Analyzer.Processors.Implementations;
using VALVOLIX.Common.Extensions;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using Xunit;

namespace VALVOLIX.Tests
{
    /// <summary>
    /// Runs with the cmd.exe and AUDITPOL stand-ins on PATH and the advapi32 stand-in's folder in a
    /// temporary directory.
    /// </summary>
    public class CommandAndPolicyTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so auditpol lines recorded by one test never
        /// show up in another's Recorded().
        /// </summary>
        private readonly string scmFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor prepends the stubs folder, so Dispose can restore the exact
        /// original PATH.
        /// </summary>
        private readonly string path = Environment.GetEnvironmentVariable("PATH");

        public CommandAndPolicyTests()
        {
            // Goes up three levels from the shipped pack folder to reach stubs/bin. Moving
            // ShippedPack.Folder breaks this path.
            var stubs = Path.Combine(ShippedPack.Folder, "..", "..", "..", "stubs", "bin");
            // Prepended rather than appended, so these cmd and AUDITPOL programs win over any
            // same-named ones later on PATH.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(stubs) + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("VALVOLIX_SCM_DIR", scmFolder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Environment.SetEnvironmentVariable("VALVOLIX_SCM_DIR", null);
            if (Directory.Exists(scmFolder)) Directory.Delete(scmFolder, true);
        }

        private static AuditPolicyGroup Group(params AuditPolicyItem[] items) =>
            new AuditPolicyGroup { IsEnabled = true, Items = items.ToList() };

        private static AuditPolicyInfo Policy() => new AuditPolicyInfo
        {
            Authentication = Group(
                new AuditPolicyItem { Type = AuditPolicyItemType.CredetialsVerification, Succeed = true },
                new AuditPolicyItem { Type = AuditPolicyItemType.Kerberos, Denied = true }),
            LoginAndLogoff = Group(new AuditPolicyItem { Type = AuditPolicyItemType.Login, Succeed = true, Denied = true }),
            ManageAccounts = Group(),
            System = Group(),
            ObjectAccess = Group(),
            DetailedTacking = Group(),
            PowershellLogging = Group(),
            FileSystem = new List<FileSystemAudit>(),
            Registry = new List<RegistryAudit>()
        };

        /// <summary>
        /// Sorted because only the set of settings is asserted, not the order in which
        /// PolicyProcessor issues them.
        /// </summary>
        private string[] Recorded() => File.ReadAllLines(Path.Combine(scmFolder, "auditpol")).OrderBy(x => x).ToArray();

        [Fact]
        public void CmdExecutorReturnsTheOutputWithoutTheEchoedLine()
        {
            var output = new CmdExecutor().Run("echo one && echo two");
            Assert.StartsWith("one\ntwo", output.Replace("\r", string.Empty));
            Assert.DoesNotContain("cmd /c", output);

            var started = DateTime.Now;
            // With Timeout = 1 against a five-second sleep, the four-second bound fails if
            // RunAsync waits for the command to finish instead of returning what was printed so
            // far.
            Assert.Equal("start", new CmdExecutor { Timeout = 1 }.RunAsync("echo start && sleep 5"));
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(4));
        }

        [Fact]
        public void ApplyIssuesOneAuditpolSettingPerItem()
        {
            new PolicyProcessor().Apply(null, Policy());
            // Each line is the category followed by 1/0 for success and 1/0 for failure. For
            // example, Kerberos with only Denied gives " 0 1". Removable and Central are not in
            // Policy(), yet each is expected as " 1 0".
            Assert.Equal(new[]
            {
                AuditPolicyItemType.CredetialsVerification.GetCategory() + " 1 0",
                AuditPolicyItemType.Kerberos.GetCategory() + " 0 1",
                AuditPolicyItemType.Login.GetCategory() + " 1 1",
                AuditPolicyItemType.Removable.GetCategory() + " 1 0",
                AuditPolicyItemType.Central.GetCategory() + " 1 0"
            }.OrderBy(x => x), Recorded());
        }

        [Fact]
        public void SyncSeesTheAppliedPolicyAndADriftedSetting()
        {
            var policy = Policy();
            new PolicyProcessor().Apply(null, policy);
            var sync = new PolicySyncProcessor();
            Assert.False(sync.IsChanged(policy));

            var file = Path.Combine(scmFolder, "auditpol");
            // Clears only the Kerberos failure flag in the recorded state, so exactly one setting
            // drifts from the applied policy.
            File.WriteAllLines(file, File.ReadAllLines(file).Select(x => x.StartsWith(AuditPolicyItemType.Kerberos.GetCategory()) ? x.Replace(" 0 1", " 0 0") : x));
            Assert.True(sync.IsChanged(policy));
        }
    }
}
