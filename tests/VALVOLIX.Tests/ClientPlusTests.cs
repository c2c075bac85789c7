using System;
using System.IO;
using System.Linq;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;
using ValvoLix.Agent.AntivirusWatcher;
using ValvoLix.Agent.DpiSubsystem;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Agent.Plus;
using VALVOLIX.Agent.Plus.Implementations;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Common.UnityUtils;
using VALVOLIX.Contracts.Agent.LocalRules;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALVOLIX.Tests
{
    public class ClientPlusTests
    {
        public const string TwoRulePolicy =
            "<Rules><ClientRule><MimeType>tcp</MimeType><Id>4000001</Id><SourceIp>10.0.0.1</SourceIp><DestinationIp>10.0.0.2</DestinationIp>" +
            "<SourcePort>any</SourcePort><DestinationPort>80</DestinationPort><Comand>block</Comand></ClientRule>" +
            "<ClientRule><MimeType>udp</MimeType><Id>4000002</Id><SourceIp>any</SourceIp><DestinationIp>10.0.0.3</DestinationIp>" +
            "<SourcePort>any</SourcePort><DestinationPort>53</DestinationPort><Comand>block</Comand></ClientRule></Rules>";

        static ClientPlusTests()
        {
            new AgentBuilder().Build();
        }

        [Fact]
        public void DpiSubsystemAndAntivirusWatcherCallsReachTheHandlersOverThePipe()
        {
            var settings = ServiceContainer.Resolve<ISettingsProvider>();
            // With -1 the agent has no active policy, which the first call below expects. It is
            // set again in finally so later tests start the same way.
            settings.ClientPlusRulesId = -1;
            var root = Path.Combine(Path.GetTempPath(), "valvolix-eventlog-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(root, "Kaspersky Event Log"));
            // The watcher is pointed at a temporary root holding the event log subfolder it
            // expects. The variable is cleared in finally.
            Environment.SetEnvironmentVariable("VALVOLIX_EVENTLOG_ROOT", root);
            var server = ServiceContainer.BuildUp(new ClientPlusServer());
            ServiceContainer.Resolve<IKavEventLogWatcher>().Init();
            server.Init();
            server.Start();
            try
            {
                var transport = new TFramedTransport(new TNamedPipeClientTransport("veldeto-valvolix-iplirctrl-transport"));
                var protocol = new TBinaryProtocol(transport);
                // Both clients share one framed transport. The multiplexed names must match the
                // names the server registers.
                var dpi = new DpiSubsystem.Client(new TMultiplexedProtocol(protocol, "DpiSubsystem"));
                var antivirus = new AntivirusWatcher.Client(new TMultiplexedProtocol(protocol, "AntivirusWatcher"));
                // The server may not be listening yet. Up to 20 failed opens are retried 200 ms
                // apart (about 4 s); the 21st failure is not caught and fails the test.
                for (var i = 0; !transport.IsOpen; i++)
                {
                    try { transport.Open(); }
                    catch (TTransportException) when (i < 20) { Thread.Sleep(200); }
                }

                Assert.Throws<NoActivePolicyError>(() => dpi.GetActivePolicy());
                dpi.SetPolicy(TwoRulePolicy, 4000000);
                // The policy id is the second argument given to SetPolicy, not one of the rule
                // ids.
                Assert.Equal(4000000, dpi.GetActivePolicy());
                // One client rule is expected per ClientRule element in TwoRulePolicy.
                Assert.Equal(2, ServiceContainer.Resolve<IClientRuleSetProcessor>().GetClientRules().Count());

                antivirus.Enable(true);
                Assert.True(antivirus.IsEnabled());
                antivirus.Enable(false);
                Assert.False(antivirus.IsEnabled());
                transport.Close();
            }
            finally
            {
                server.Stop();
                settings.ClientPlusRulesId = -1;
                Environment.SetEnvironmentVariable("VALVOLIX_EVENTLOG_ROOT", null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void RuleConverterFillsTheTemplateOfEachRule()
        {
            // The template is read from LocalRules, a sibling of the shipped pack's Version_1
            // folder.
            var template = Helpers.Utils.Xml.XmlTools.DeserializeFromFile<NetRuleTemplate>(
                System.IO.Path.Combine(ShippedPack.Folder, "..", "LocalRules", "RuleTemplate.xml"));
            var rules = ServiceContainer.Resolve<IRuleConverter>().Convert(TwoRulePolicy, template).ToList();
            Assert.Equal(new[] { 4000001, 4000002 }, rules.Select(x => x.Sid));
            // The whole generated text is compared exactly, so any change in spacing or field
            // order fails here.
            Assert.Equal("alert tcp 10.0.0.1 any -> 10.0.0.2 80 (msg:\"Client policy: blocked TCP traffic\"; sid:4000001; rev:1;)", rules[0].Text);
            Assert.Equal("Client policy: blocked UDP traffic", rules[1].Message);
        }
    }
}
