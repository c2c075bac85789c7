// Stand-in for the management server: hosts IValvoLixAgentInterOp on net.tcp://127.0.0.1:<port>/agent,
// prints each agent report, answers with a config built from its arguments, serves one rule pack
// version from a folder, and refuses registrations (it has no private key for the agent's embedded
// server key). It uses the project's own ChannelEncoder, HostDataEncoder and KeyManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Helpers.Utils.Xml;
using Ionic.Zip;
using VALVOLIX.Common.ChannelEncoders.Implementations;
using VALVOLIX.Common.Keys;
using VALVOLIX.Common.Keys.Implementations;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.Agent.AuditPolicy;
using VALVOLIX.Contracts.Constants;
using VALVOLIX.Contracts.Enums;
using VALVOLIX.Contracts.ServiceContracts;

namespace VALVOLIX.Stubs.Server
{
    public static class Program
    {
        private const string Usage =
            "ManagementServerStandIn [--port 8733] [--agent GUID --key KEY] [--needcrypt true] [--poll 15] [--selftest 360]\n" +
            "  [--level 3] [--status 1] [--version 1] [--pack FOLDER] [--policy AUDITPOLICY.xml]";

        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (!args[i].StartsWith("--")) { Console.WriteLine(Usage); return; }
                options[args[i].Substring(2)] = args[i + 1];
            }
            string Get(string name, string fallback) => options.TryGetValue(name, out var value) ? value : fallback;

            var keyManager = new KeyManager();
            var needCrypt = bool.Parse(Get("needcrypt", "true"));
            var agentId = options.ContainsKey("agent") ? Guid.Parse(options["agent"]) : Guid.NewGuid();
            var key = Get("key", null) ?? keyManager.CreateHostKey(agentId, needCrypt);
            Console.WriteLine("Agent key (settings.xml HostId): " + key);

            var service = new AgentInterOp(agentId, key, needCrypt, keyManager)
            {
                PollPeriod = int.Parse(Get("poll", "15")),
                SelfTestPeriod = int.Parse(Get("selftest", "360")),
                CriticalLevel = int.Parse(Get("level", "3")),
                Status = (HostStatus)int.Parse(Get("status", "1")),
                RuleSetVersion = Get("version", "1"),
                PackFolder = Get("pack", null),
                AuditPolicy = options.ContainsKey("policy") ? XmlTools.DeserializeFromFile<AuditPolicyInfo>(options["policy"]) : null
            };

            var address = "net.tcp://127.0.0.1:" + Get("port", "8733") + "/agent";
            using (var host = new ServiceHost(service))
            {
                host.AddServiceEndpoint(typeof(IValvoLixAgentInterOp), CreateBinding(), address);
                host.Open();
                Console.WriteLine("Listening on " + address + ". Press Ctrl+C to stop.");
                new System.Threading.ManualResetEvent(false).WaitOne();
            }
        }

        /// <summary>
        /// The agent's NetTcpBinding_IValvoLixAgentInterOp: no security, streamed, quotas large enough for a rule pack.
        /// </summary>
        public static NetTcpBinding CreateBinding()
        {
            const int Max = 64 * 1024 * 1024;
            var binding = new NetTcpBinding(SecurityMode.None)
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = Max,
                MaxBufferSize = Max
            };
            binding.ReaderQuotas.MaxArrayLength = Max;
            binding.ReaderQuotas.MaxBytesPerRead = Max;
            binding.ReaderQuotas.MaxStringContentLength = Max;
            return binding;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class AgentInterOp : IValvoLixAgentInterOp
    {
        private readonly Guid agentId;
        private readonly bool needCrypt;
        private readonly ChannelEncoder channel;
        private readonly HostDataEncoder encoder = new HostDataEncoder();

        public AgentInterOp(Guid agentId, string key, bool needCrypt, IKeyManager keyManager)
        {
            this.agentId = agentId;
            this.needCrypt = needCrypt;
            channel = new ChannelEncoder { KeyManager = keyManager, HostKeyProvider = new OneAgentKey(agentId, key) };
        }

        public int PollPeriod { get; set; }
        public int SelfTestPeriod { get; set; }
        public int CriticalLevel { get; set; }
        public HostStatus Status { get; set; }
        public string RuleSetVersion { get; set; }
        public string PackFolder { get; set; }
        public AuditPolicyInfo AuditPolicy { get; set; }

        public byte[] Send(byte[] request)
        {
            try
            {
                if (request.Length > 16 && request[16] == (byte)HostMessageTypes.Connection && channel.GetHostId(request) == Guid.Empty)
                {
                    Console.WriteLine("Registration request of " + request.Length + " bytes: refused.");
                    return Refusal("Registration refused: this server cannot read the request.");
                }

                var hostId = channel.GetHostId(request);
                if (hostId != agentId)
                {
                    Console.WriteLine("Request from unknown agent " + hostId + ": refused.");
                    return Refusal("Unknown agent.");
                }

                var data = channel.Decode(request, needCrypt, hostId);
                var version = encoder.DecodeTextRequest(data);
                if (version != null)
                {
                    return channel.Encode(hostId, RulePack(version), needCrypt);
                }

                var report = encoder.DecodeHostData(data);
                if (report == null)
                {
                    return Refusal("Unknown message type " + data[0] + ".");
                }

                Print(report);
                return channel.Encode(hostId, encoder.EncodeHostConfig(CreateConfig(hostId)), needCrypt);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Bad request: " + ex.Message);
                return Refusal("Bad request.");
            }
        }

        private static byte[] Refusal(string text)
        {
            return new[] { (byte)HostMessageTypes.Error }.Concat(EncodingConstants.DataEncoding.GetBytes(text)).ToArray();
        }

        /// <summary>
        /// The zip of the pack folder for the offered version; a short refusal text for any other.
        /// </summary>
        private byte[] RulePack(string version)
        {
            if (version != RuleSetVersion || PackFolder == null)
            {
                Console.WriteLine("Rule pack " + version + " requested: not offered.");
                return EncodingConstants.DataEncoding.GetBytes("Rule set version " + version + " is not available.");
            }

            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                zip.AddDirectory(PackFolder);
                zip.Save(stream);
                Console.WriteLine("Rule pack " + version + " sent (" + stream.Length + " bytes).");
                return stream.ToArray();
            }
        }

        private HostConfig CreateConfig(Guid hostId)
        {
            return new HostConfig
            {
                Id = hostId,
                PollPeriod = PollPeriod,
                SelfTestPeriod = SelfTestPeriod,
                CriticalAlertLevel = CriticalLevel,
                Status = Status,
                IsActivated = true,
                RulesSetVersion = RuleSetVersion,
                ServerTime = DateTime.Now,
                ServerTimeSync = false,
                AuditPolicy = AuditPolicy
            };
        }

        private static void Print(HostData report)
        {
            Console.WriteLine("{0:HH:mm:ss} report: agent {1}, machine {2}, rules {3}, user {4}, VPN user {5}, MAC {6}",
                DateTime.Now, report.Id, report.MachineName, report.RuleVersion, report.LastUser, report.ViPNetUser, report.Mac);
            foreach (var alert in report.Alerts ?? new List<AlertData>())
            {
                Console.WriteLine("  alert sig {0} level {1} count {2}: {3}", alert.SigId, alert.Level, alert.Total, alert.Description);
            }
            foreach (var log in report.Logs ?? new List<LogItem>())
            {
                Console.WriteLine("  log {0}: {1}", log.Id, log.Log);
            }
            foreach (var line in report.LastSelfTestResult ?? new List<string>())
            {
                Console.WriteLine("  self-test: " + line);
            }
        }

        private class OneAgentKey : IHostKeyProvider
        {
            private readonly Guid id;
            private readonly string key;

            public OneAgentKey(Guid id, string key)
            {
                this.id = id;
                this.key = key;
            }

            public string GetById(Guid hostId, bool needCrypt)
            {
                return hostId == id ? key : string.Empty;
            }
        }
    }
}
