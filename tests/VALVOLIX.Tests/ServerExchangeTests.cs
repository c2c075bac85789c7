using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using VALVOLIX.Agent.Communications;
using VALVOLIX.Agent.Communications.Implementations;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Agent.Settings.Implementations;
using VALVOLIX.Analyzer.DataContracts;
using VALVOLIX.Analyzer.Statistics;
using VALVOLIX.Common;
using VALVOLIX.Common.ChannelEncoders;
using VALVOLIX.Common.Keys;
using VALVOLIX.Common.Keys.Implementations;
using VALVOLIX.Common.UnityUtils;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.Enums;
using VALVOLIX.Contracts.ServiceContracts;
using Xunit;

namespace VALVOLIX.Tests
{
    /// <summary>
    /// Single instance, so WCF calls reach this object and its Handler and Requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ServerPeer : IValvoLixAgentInterOp, IDisposable
    {
        private readonly ServiceHost host;

        public ServerPeer()
        {
            host = new ServiceHost(this);
            // 1 << 26 = 67,108,864 bytes for both message and array size, so the large report in
            // the oversize test is not rejected by the host.
            var binding = new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.Streamed, MaxReceivedMessageSize = 1 << 26 };
            binding.ReaderQuotas.MaxArrayLength = 1 << 26;
            // Fixed port: only one ServerPeer can be open at a time.
            host.AddServiceEndpoint(typeof(IValvoLixAgentInterOp), binding, "net.tcp://127.0.0.1:8733/agent");
            host.Open();
        }

        public Func<byte[], byte[]> Handler { get; set; }

        public List<byte[]> Requests { get; } = new List<byte[]>();

        public byte[] Send(byte[] request)
        {
            Requests.Add(request);
            return Handler(request);
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    public class ServerExchangeTests : IDisposable
    {
        private readonly ServerPeer peer = new ServerPeer();
        private readonly ISettingsProvider settings;
        private readonly IChannelEncoder channel;
        private readonly IHostDataEncoder encoder;
        /// <summary>
        /// Applying a server config rewrites settings.xml, so its shipped text is kept and written
        /// back in Dispose.
        /// </summary>
        private readonly string settingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
        private readonly string shippedSettings;

        public ServerExchangeTests()
        {
            new AgentBuilder().Build();
            shippedSettings = File.ReadAllText(settingsFile);
            settings = ServiceContainer.Resolve<ISettingsProvider>();
            settings.Key = new KeyManager().CreateHostKey(Guid.NewGuid(), true);
            settings.Status = HostStatus.Active;
            // The baseline value that the refusal test checks is left untouched.
            settings.ServerPollPeriod = 15;
            settings.RuleSetVersion = "1";
            channel = ServiceContainer.Resolve<IChannelEncoder>();
            encoder = ServiceContainer.Resolve<IHostDataEncoder>();
            ServiceContainer.Resolve<IStatisticsAggregator>().Reset();
        }

        public void Dispose()
        {
            peer.Dispose();
            settings.RuleSetVersion = "1";
            settings.Key = string.Empty;
            ServiceContainer.Resolve<IStatisticsAggregator>().Reset();
            File.WriteAllText(settingsFile, shippedSettings);
            // Removes the version 2 rule pack unpacked by the report test.
            var version2 = settings.GetRulePackPathForVersion("2");
            if (Directory.Exists(version2)) Directory.Delete(version2, true);
        }

        /// <summary>
        /// Uses the agent's own channel and key, so this side decodes what the agent encodes and
        /// the reverse.
        /// </summary>
        private byte[] Decode(byte[] request) => channel.Decode(request, true, settings.AgentId);

        private byte[] Reply(byte[] data) => channel.Encode(settings.AgentId, data, true);

        private static void Fire(int sig, string log) =>
            ServiceContainer.Resolve<IStatisticsAggregator>().LocalRuleFired(new RuleInfo { SigID = sig, Level = 1, Comment = "rule " + sig }, log);

        [Fact]
        public void ReportCarriesTheAlertsAndTheReplyConfigIsApplied()
        {
            Fire(100, "failed logon");
            var reports = new List<HostData>();
            peer.Handler = request =>
            {
                var data = Decode(request);
                // After the config names version "2", the agent requests that rule pack and gets
                // the zipped shipped pack.
                if (data[0] == (byte)HostMessageTypes.Rules)
                {
                    Assert.Equal("2", encoder.DecodeTextRequest(data));
                    return Reply(ShippedPack.Zip(ShippedPack.Folder));
                }
                reports.Add(encoder.DecodeHostData(data));
                return Reply(encoder.EncodeHostConfig(new HostConfig { PollPeriod = 7, SelfTestPeriod = 60, CriticalAlertLevel = 5, Status = HostStatus.Active, RulesSetVersion = "2" }));
            };

            ServiceContainer.Resolve<IAgentStateReporter>().SendReport();

            Assert.Equal("failed logon", reports[0].Logs.Single().Log);
            Assert.Equal("100", reports[0].Alerts.Single().SigId);
            // The first report carries version 1. The report sent after the pack is installed
            // carries version 2.
            Assert.Equal("1", reports[0].RuleVersion);
            Assert.Equal("2", reports.Last().RuleVersion);
            var saved = new AgentSettingsParser().Load(settingsFile);
            Assert.Equal(7, saved.PollPeriod);
            Assert.Equal("2", saved.RulesSetVersion);
            Assert.True(File.Exists(Path.Combine(settings.GetRulePackPathForVersion("2"), "rules", "local_rules.xml")));
        }

        /// <summary>
        /// A short reply that is not channel-encoded and an empty reply are both treated as
        /// refusals. One request, no retry, and settings and alerts stay for the next report.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 6, (byte)'n', (byte)'o' })]
        [InlineData(new byte[0])]
        public void RefusalOrEmptyReplyLeavesTheSettingsAndTheAlerts(byte[] reply)
        {
            Fire(100, "failed logon");
            peer.Handler = request => reply;
            ServiceContainer.Resolve<IAgentStateReporter>().SendReport();
            Assert.Single(peer.Requests);
            Assert.Equal(15, settings.ServerPollPeriod);
            Assert.Equal("1", settings.RuleSetVersion);
            Assert.Equal("100", ServiceContainer.Resolve<IStatisticsAggregator>().GetAlerts().Item1.Single().SigId);
        }

        [Fact]
        public void AConfigThatFailsDoesNotBlockTheNextOne()
        {
            // The rules request gets bytes that cannot be decoded, so applying this config throws
            // out of SendReport.
            peer.Handler = request => Decode(request)[0] == (byte)HostMessageTypes.Rules
                ? new byte[] { 1, 2, 3 }
                : Reply(encoder.EncodeHostConfig(new HostConfig { PollPeriod = 7, Status = HostStatus.Active, RulesSetVersion = "2" }));
            Assert.ThrowsAny<Exception>(() => ServiceContainer.Resolve<IAgentStateReporter>().SendReport());

            // The failed config must not leave anything that stops the next one from being
            // applied.
            peer.Handler = request => Reply(encoder.EncodeHostConfig(new HostConfig { PollPeriod = 9, Status = HostStatus.Active, RulesSetVersion = "1" }));
            ServiceContainer.Resolve<IAgentStateReporter>().SendReport();
            Assert.Equal(9, settings.ServerPollPeriod);
        }

        [Fact]
        public void CriticalAlertIsReportedAtOnce()
        {
            var statistics = ServiceContainer.Resolve<IStatisticsAggregator>();
            var reporter = ServiceContainer.Resolve<IAgentStateReporter>();
            var reports = new List<HostData>();
            peer.Handler = request =>
            {
                reports.Add(encoder.DecodeHostData(Decode(request)));
                return Reply(encoder.EncodeHostConfig(new HostConfig { PollPeriod = 15, CriticalAlertLevel = 3, Status = HostStatus.Active, RulesSetVersion = "1" }));
            };
            settings.CriticalAlertLevel = 3;
            // The callback is expected to send a report as soon as an alert reaches
            // CriticalAlertLevel.
            statistics.RegisterCallback(() => reporter.SendReport(false));
            try
            {
                statistics.LocalRuleFired(new RuleInfo { SigID = 100, Level = 2, Comment = "low" }, "same text");
                // Differs only by a trailing space and still merges into the first hit's detail,
                // giving a count of 2.
                statistics.LocalRuleFired(new RuleInfo { SigID = 100, Level = 2, Comment = "low" }, "same text ");
                Assert.Empty(reports);
                Assert.Equal(2, statistics.GetAlerts().Item1.Single().Details.Single().Count);

                // Level 3 reaches CriticalAlertLevel 3, so the report goes out at once with both
                // alerts. The two merged low hits share one log.
                statistics.LocalRuleFired(new RuleInfo { SigID = 101, Level = 3, Comment = "critical" }, "critical text");
                Assert.Equal(2, reports.Single().Alerts.Count);
                Assert.Equal(2, reports.Single().Logs.Count);
            }
            finally
            {
                statistics.RegisterCallback(null);
            }
        }

        [Fact]
        public void ReportTooLargeForTheChannelIsSentWithoutLogTexts()
        {
            var random = new Random(1);
            for (var i = 0; i < 4; i++)
            {
                // Random bytes do not compress. Each log is 253,336 base64 characters (63,334 ×
                // 4), about 1 MB in all, enough to exceed the channel's limit.
                var bytes = new byte[190000];
                random.NextBytes(bytes);
                Fire(200 + i, Convert.ToBase64String(bytes));
            }
            HostData report = null;
            peer.Handler = request =>
            {
                report = encoder.DecodeHostData(Decode(request));
                return Reply(encoder.EncodeHostConfig(new HostConfig { PollPeriod = 15, Status = HostStatus.Active, RulesSetVersion = "1" }));
            };

            ServiceContainer.Resolve<IAgentStateReporter>().SendReport();

            Assert.Single(peer.Requests);
            Assert.Equal(4, report.Alerts.Count);
            Assert.Equal(4, report.Logs.Count);
            // Alerts and log entries remain; only their texts are emptied, and a single request is
            // sent.
            Assert.All(report.Logs, x => Assert.Equal(string.Empty, x.Log));
        }
    }

    public class InitialConnectionTests
    {
        /// <summary>
        /// Delegates to a real manager but keeps the pair it creates, so the test can encrypt for
        /// the agent's key.
        /// </summary>
        private class RecordingKeys : IAsymmetricKeyManager
        {
            private readonly AsymmetricKeyManager keys = new AsymmetricKeyManager();
            public Tuple<string, string> Pair;

            public Tuple<string, string> CreateKeyPair() => Pair = keys.CreateKeyPair();
            public byte[] Decrypt(string privateKey, byte[] data) => keys.Decrypt(privateKey, data);
            public byte[] Encrypt(string publicKey, byte[] data) => keys.Encrypt(publicKey, data);
        }

        [Fact]
        public void RequestIsFramedAndOnlyAReplyForItsKeyPairIsTaken()
        {
            new AgentBuilder().Build();
            var keys = new RecordingKeys();
            var manager = ServiceContainer.BuildUp(new InitialConnectionManager());
            manager.AsymmetricKeyManager = keys;
            var settings = ServiceContainer.Resolve<ISettingsProvider>();

            var request = manager.CreateRequest();
            // The frame is an empty 16-byte host id (no key yet), the type byte at offset 16, then
            // a body in whole 128-byte blocks.
            Assert.Equal(Guid.Empty, new Guid(request.Take(16).ToArray()));
            Assert.Equal((byte)HostMessageTypes.Connection, request[16]);
            Assert.Equal(0, (request.Length - 17) % 128);

            var otherPair = new AsymmetricKeyManager().CreateKeyPair();
            var response = new ConnectionResponse { Key = "agent-key", Config = new HostConfig { PollPeriod = 9 } };
            // A reply encrypted for another pair does not decrypt to a response: null, and the key
            // is not stored.
            Assert.Null(manager.ProcessResponse(keys.Encrypt(otherPair.Item1, JsonTools.Encode(response))));
            Assert.NotEqual("agent-key", settings.Key);

            var config = manager.ProcessResponse(keys.Encrypt(keys.Pair.Item1, JsonTools.Encode(response)));
            Assert.Equal(9, config.PollPeriod);
            Assert.Equal("agent-key", settings.Key);
            // The settings provider is shared through the container, so the stored key is cleared
            // for other tests.
            settings.Key = string.Empty;
        }
    }
}
