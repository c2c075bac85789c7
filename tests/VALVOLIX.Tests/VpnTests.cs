using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VALVOLIX.Agent.Lanchers;
using VALVOLIX.Agent.Plus;
using VALVOLIX.Agent.Settings;
using VALVOLIX.Agent.Threads;
using VALVOLIX.Common.UnityUtils;
using VALVOLIX.Common.ViPNet;
using Xunit;

namespace VALVOLIX.Tests
{
    public class VpnTests
    {
        static VpnTests()
        {
            new AgentBuilder().Build();
        }

        private static int Ip(string address) => BitConverter.ToInt32(IPAddress.Parse(address).GetAddressBytes().Reverse().ToArray(), 0);

        [Fact]
        public void SnortLineGivesAddressesAndPorts()
        {
            var client = ServiceContainer.BuildUp(new ClientPlusClient());
            Assert.Equal(Tuple.Create(Ip("10.0.0.5"), Ip("10.0.0.6"), 5555, 23),
                client.GetMessage("[1:4000001:1] blocked [Classification: Policy] [Priority: 1] {TCP} 10.0.0.5:5555 -> 10.0.0.6:23"));
            // A line with no ports gives 0 for both.
            Assert.Equal(Tuple.Create(Ip("10.0.0.7"), Ip("10.0.0.8"), 0, 0),
                client.GetMessage("[1:4000002:1] icmp [Classification: Policy] [Priority: 2] {ICMP} 10.0.0.7 -> 10.0.0.8"));
            // A line without a {PROTO} tag yields null.
            Assert.Null(client.GetMessage("[1:4000003:1] no protocol 10.0.0.7 -> 10.0.0.8"));
        }

        [Fact]
        public void SysInfoIsReadFromTheUdbPeer()
        {
            // The peer is fixed at loopback port 2047, and GetSysInfo must connect there. The test
            // fails if another process holds the port.
            var listener = new TcpListener(IPAddress.Loopback, 2047);
            listener.Start();
            var peer = Task.Run(() =>
            {
                using (var socket = listener.AcceptSocket())
                {
                    // The 24-byte greeting is echoed back unchanged.
                    var greeting = Receive(socket, 24);
                    socket.Send(greeting);
                    var request = Receive(socket, 44);
                    // A failure here surfaces only through peer.Wait, as an AggregateException.
                    Assert.Equal(1, BitConverter.ToInt32(request, 40));
                    var user = new byte[32];
                    Encoding.Default.GetBytes("bob").CopyTo(user, 0);
                    var body = new[] { 1, 1, 28, 32 }.SelectMany(BitConverter.GetBytes).ToArray();
                    // The reply is an int 0, then the body length (16), then the four-int body,
                    // then the 32-byte zero-padded user name.
                    socket.Send(BitConverter.GetBytes(0).Concat(BitConverter.GetBytes(body.Length)).Concat(body).Concat(user).ToArray());
                }
            });
            try
            {
                Assert.Equal("bob", new ViPNetHelper().GetSysInfo().CurrentUserName);
                peer.Wait();
            }
            finally
            {
                // Runs even when an assert fails, so the port is released.
                listener.Stop();
            }
        }

        private static byte[] Receive(Socket socket, int length)
        {
            var data = new byte[length];
            // Receive can return fewer bytes than asked, so the loop reads until the buffer is
            // full.
            for (var got = 0; got < length;) got += socket.Receive(data, got, length - got, SocketFlags.None);
            return data;
        }

        [Fact]
        public void AntivirusWatcherNotifiesOnlyForItsEventsWhileEnabled()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var log = Directory.CreateDirectory(Path.Combine(root, "Kaspersky Event Log")).FullName;
            var settings = ServiceContainer.Resolve<ISettingsProvider>();
            var list = Path.Combine(settings.RuleStoragePath, "LocalRules", "antivirusEvent.list");
            var shipped = File.ReadAllText(list);
            // Points the watcher at the temporary log folder instead of the real one.
            Environment.SetEnvironmentVariable("VALVOLIX_EVENTLOG_ROOT", root);
            // Replaces the shipped list with a single pattern. The finally block restores the
            // original.
            File.WriteAllText(list, "Threat found\n");
            settings.IsAntivirusActivated = false;
            var watcher = ServiceContainer.Resolve<IKavEventLogWatcher>();
            var notified = 0;
            // Interlocked is used because the notifier may run on a watcher thread.
            watcher.Notifier = () => Interlocked.Increment(ref notified);
            try
            {
                watcher.Init();
                settings.IsAntivirusActivated = true;
                watcher.ChangeState(true);
                var i = 0;
                foreach (var id in new[] { 302, 4660, 1000 })
                {
                    File.WriteAllText(Path.Combine(log, (++i) + ".xml"), $"<Event><System><EventID>{id}</EventID></System><EventData><Data>Threat found: EICAR</Data></EventData></Event>");
                }
                // Four files are written and three contain the listed text, yet exactly two
                // notifications are expected.
                File.WriteAllText(Path.Combine(log, "4.xml"), "<Event><System><EventID>302</EventID></System><EventData><Data>Scan finished</Data></EventData></Event>");
                for (var wait = 0; wait < 30 && notified < 2; wait++) Thread.Sleep(100);
                // The extra wait lets any late notification arrive, so a third one would still be
                // caught.
                Thread.Sleep(700);
                Assert.Equal(2, notified);

                settings.IsAntivirusActivated = false;
                watcher.ChangeState(false);
                File.WriteAllText(Path.Combine(log, "5.xml"), "<Event><System><EventID>302</EventID></System><EventData><Data>Threat found</Data></EventData></Event>");
                // While disabled, a matching event must not raise the count.
                Thread.Sleep(1200);
                Assert.Equal(2, notified);
            }
            finally
            {
                // Stops watching before the folder is deleted.
                watcher.ChangeState(false);
                File.WriteAllText(list, shipped);
                Environment.SetEnvironmentVariable("VALVOLIX_EVENTLOG_ROOT", null);
                Directory.Delete(root, true);
            }
        }
    }
}
