using System;
using VALVOLIX.Agent.Plus;
using VALVOLIX.Agent.Plus.Client;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Contracts.Agent;
using Unity;
using NLog;
using Thrift.Protocol;
using Thrift.Transport;

namespace VALVOLIX.Agent.Threads
{
    /// <summary>
    /// Forwards network alerts and antivirus alarms to the VPN client over one Thrift named-pipe
    /// transport. That transport is shared by two multiplexed services.
    /// </summary>
    public class ClientPlusClient
    {
        private AntivirusWatcherNotifySubscriber.Client antivirusClient;

        [Dependency]
        public IKavEventLogWatcher KavEventLogWatcher { get; set; }
        
        private DpiSubsystemNotifySubscriber.Client dpiClient;
        private readonly Logger log = LogManager.GetLogger(typeof (ClientPlusClient).ToString());
        
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        private TTransport transport;

        public Tuple<int, int, int, int> GetMessage(string message)
        {
            log.Debug(message);
            try
            {
                // Everything after the first '}' is read as "source -> destination". A message
                // without '}' yields null, and Notify then sends nothing.
                int index = message.IndexOf('}');
                if (index == -1)
                {
                    return null;
                }
                var ipPorts = message.Substring(index + 1).Replace(" ", "").Split(new[] {"->"}, StringSplitOptions.RemoveEmptyEntries);
                var source = ipPorts[0];
                var destination = ipPorts[1];
                int sourceIp;
                int sourcePort = 0;
                int destIp;
                int destPort = 0;

                index = source.IndexOf(':');
                // With no colon, or a colon at position 0, the port stays 0. A non-numeric port
                // also ends as 0, because TryParse writes 0 on failure.
                if (index > 0)
                {
                    sourceIp = GetIntIP(source.Substring(0, index));
                    int.TryParse(source.Substring(index + 1), out sourcePort);
                }
                else
                {
                    sourceIp = GetIntIP(source);
                }

                index = destination.IndexOf(':');
                if (index > 0)
                {
                    destIp = GetIntIP(destination.Substring(0, index));
                    int.TryParse(destination.Substring(index + 1), out destPort);
                }
                else
                {
                    destIp = GetIntIP(destination);
                }
                
                // The order is source IP, destination IP, source port, destination port, which is
                // the argument order Notify passes on.
                return new Tuple<int, int, int, int>(sourceIp, destIp, sourcePort, destPort);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return null;
            }
        }

        public void Init()
        {
            // Antivirus alarms reach the VPN client only after Init has hooked this callback.
            KavEventLogWatcher.Notifier = Notifier;
        }

        public void Notify(NetAlertData netEvent)
        {
            try
            {
                // Connects lazily and ignores Connect's result. If the connection fails, the
                // client call throws, and the catch closes the transport.
                if (transport == null || !transport.IsOpen)
                {
                    Connect();
                }
                log.Info("Отправка данных на VPN Client.");
                Tuple<int, int, int, int> message = GetMessage(netEvent.Details);
                if (message != null)
                {
                    // Always reported as TCP under the configured rules id.
                    dpiClient.PolicyMatchedOnPacket(SettingsProvider.ClientPlusRulesId, TransportProtocol.TCP, message.Item1, message.Item2, message.Item3, message.Item4);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                try
                {
                    // Closing makes IsOpen false, so the next call reconnects. If transport is
                    // null, the exception is caught and logged below.
                    transport.Close();
                }
                catch (Exception exc)
                {
                    log.Error(exc);
                }
            }
        }

        private bool Connect()
        {
            try
            {
                log.Info("Осуществляется соединение с ViPNet Client.");
                // Both clients share one framed binary protocol. "DpiSubsystem" and
                // "AntivirusWatcher" must match the service names registered on the pipe server.
                var pipeTransport = new TNamedPipeClientTransport("itcs-iplirctrl-valvolix-notify-subscriber-transport");
                transport = new TFramedTransport(pipeTransport);
                var protocol = new TBinaryProtocol(transport);
                var dpiProtocol = new TMultiplexedProtocol(protocol, "DpiSubsystem");
                var antivirusProtocol = new TMultiplexedProtocol(protocol, "AntivirusWatcher");
                dpiClient = new DpiSubsystemNotifySubscriber.Client(dpiProtocol);
                antivirusClient = new AntivirusWatcherNotifySubscriber.Client(antivirusProtocol);
                transport.Open();
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }

            return true;
        }

        private int GetIntIP(string ip)
        {
            try
            {
                byte[] address = System.Net.IPAddress.Parse(ip).GetAddressBytes();
                Array.Reverse(address);
                return BitConverter.ToInt32(address, 0);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return 0;
            }
        }

        private void Notifier()
        {
            try
            {
                if (transport == null || !transport.IsOpen)
                {
                    Connect();
                }
                log.Info("Оправление сообщения о событии антивируса.");
                antivirusClient.AntivirusStateChanged(AntivirusState.Alarm);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                try
                {
                    transport.Close();
                }
                catch (Exception exc)
                {
                    log.Error(exc);
                }
            }
        }
    }
}
