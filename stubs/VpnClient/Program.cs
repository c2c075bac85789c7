// Stand-in for the VPN client: "serve" hosts the notify-subscriber pipe and prints each
// PolicyMatchedOnPacket and AntivirusStateChanged the agent sends; the other commands call the
// agent's DpiSubsystem and AntivirusWatcher services and print the answers. It uses the agent's
// generated Thrift classes.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using ThriftPipes;
using ValvoLix.Agent.AntivirusWatcher;
using ValvoLix.Agent.DpiSubsystem;
using VALVOLIX.Agent.Plus.Client;

namespace VALVOLIX.Stubs.VpnClient
{
    public static class Program
    {
        private const string AgentPipe = "veldeto-valvolix-iplirctrl-transport";
        private const string NotifyPipe = "itcs-iplirctrl-valvolix-notify-subscriber-transport";
        private const string Usage = "VpnClientStandIn serve | setpolicy POLICY.xml ID | getpolicy | enable true|false | isenabled";

        public static void Main(string[] args)
        {
            switch (args.FirstOrDefault())
            {
                case "serve":
                    Serve();
                    return;
                case "setpolicy" when args.Length == 3:
                    Call((dpi, antivirus) => { dpi.SetPolicy(File.ReadAllText(args[1]), long.Parse(args[2])); return "SetPolicy done."; });
                    return;
                case "getpolicy":
                    Call((dpi, antivirus) => "Active policy: " + dpi.GetActivePolicy());
                    return;
                case "enable" when args.Length == 2:
                    Call((dpi, antivirus) => { antivirus.Enable(bool.Parse(args[1])); return "Enable(" + args[1] + ") done."; });
                    return;
                case "isenabled":
                    Call((dpi, antivirus) => "Antivirus watcher enabled: " + antivirus.IsEnabled());
                    return;
                default:
                    Console.WriteLine(Usage);
                    return;
            }
        }

        private static void Call(Func<DpiSubsystem.Client, AntivirusWatcher.Client, string> call)
        {
            var transport = new TFramedTransport(new TNamedPipeClientTransport(AgentPipe));
            var protocol = new TBinaryProtocol(transport);
            transport.Open();
            try
            {
                Console.WriteLine(call(new DpiSubsystem.Client(new TMultiplexedProtocol(protocol, "DpiSubsystem")),
                    new AntivirusWatcher.Client(new TMultiplexedProtocol(protocol, "AntivirusWatcher"))));
            }
            catch (NoActivePolicyError)
            {
                Console.WriteLine("NoActivePolicyError: the agent has no active policy.");
            }
            finally
            {
                transport.Close();
            }
        }

        private static void Serve()
        {
            var processor = new TMultiplexedProcessor();
            processor.RegisterProcessor("DpiSubsystem", new DpiSubsystemNotifySubscriber.Processor(new Printer()));
            processor.RegisterProcessor("AntivirusWatcher", new AntivirusWatcherNotifySubscriber.Processor(new Printer()));
            var server = new TSimpleServer(processor, new SecurePipeServer(NotifyPipe, new SecurePipeFactory()),
                new TFramedTransport.Factory(), new TBinaryProtocol.Factory(true, true));
            Console.WriteLine("Serving " + NotifyPipe + ".");
            server.Serve();
        }

        private class Printer : DpiSubsystemNotifySubscriber.ISync, AntivirusWatcherNotifySubscriber.ISync
        {
            public void PolicyMatchedOnPacket(long policyId, TransportProtocol proto, int srcIpAddr, int destIpAddr, int srcPort, int destPort)
            {
                Console.WriteLine("PolicyMatchedOnPacket policy {0} {1} {2}:{3} -> {4}:{5}", policyId, proto, Ip(srcIpAddr), srcPort, Ip(destIpAddr), destPort);
            }

            public void AntivirusStateChanged(AntivirusState state)
            {
                Console.WriteLine("AntivirusStateChanged " + state);
            }

            private static IPAddress Ip(int address)
            {
                return new IPAddress(BitConverter.GetBytes(address).Reverse().ToArray());
            }
        }
    }
}
