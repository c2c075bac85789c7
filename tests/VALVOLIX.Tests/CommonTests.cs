using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using VALVOLIX.Common.ChannelEncoders.Implementations;
using VALVOLIX.Common.Convertors;
using VALVOLIX.Common.EventLogs;
using VALVOLIX.Common.Keys;
using VALVOLIX.Common.Keys.Implementations;
using VALVOLIX.Common.Validators;
using VALVOLIX.Common.ViPNet.Udb;
using VALVOLIX.Contracts.Agent;
using VALVOLIX.Contracts.DataContracts;
using Xunit;

namespace VALVOLIX.Tests
{
    public class ChannelTests
    {
        /// <summary>
        /// Knows exactly one host. Any other id gets string.Empty, as an unknown host would.
        /// </summary>
        private class OneHostKey : IHostKeyProvider
        {
            private readonly Guid id;
            private readonly string key;

            public OneHostKey(Guid id, string key)
            {
                this.id = id;
                this.key = key;
            }

            public string GetById(Guid hostId, bool needCrypt) => hostId == id ? key : string.Empty;
        }

        /// <summary>
        /// Each call builds a separate encoder, so the "server" side shares nothing with the sender
        /// except the key string.
        /// </summary>
        private static ChannelEncoder Channel(Guid id, string key) =>
            new ChannelEncoder { KeyManager = new KeyManager(), HostKeyProvider = new OneHostKey(id, key) };

        [Fact]
        public void EncryptedReportIsDecodedTheServersWayAndAWrongKeyFails()
        {
            var keyManager = new KeyManager();
            var id = Guid.NewGuid();
            var key = keyManager.CreateHostKey(id, true);
            Assert.Equal(id, keyManager.GetId(key));
            // An empty or malformed key yields Guid.Empty rather than an exception.
            Assert.Equal(Guid.Empty, keyManager.GetId(""));
            Assert.Equal(Guid.Empty, keyManager.GetId("not a key"));

            var report = new HostData
            {
                Id = id,
                MachineName = "host1",
                RuleVersion = "1",
                Alerts = new List<AlertData> { new AlertData { SigId = "100", Level = 2, Description = "logon failure", Total = 1 } },
                Logs = new List<LogItem> { new LogItem { Id = 1, Log = "line" } }
            };
            var hostDataEncoder = new HostDataEncoder();
            var sent = Channel(id, key).Encode(id, hostDataEncoder.EncodeHostData(report), true);

            var server = Channel(id, key);
            // The host id is read before decryption, so the receiver can pick the key for that
            // host.
            Assert.Equal(id, server.GetHostId(sent));
            var received = hostDataEncoder.DecodeHostData(server.Decode(sent, true, id));
            Assert.Equal("host1", received.MachineName);
            Assert.Equal("logon failure", received.Alerts.Single().Description);
            Assert.Equal("line", received.Logs.Single().Log);

            // A second key created for the same id is different, so decoding with it must throw.
            // ThrowsAny also accepts subclasses of CryptographicException.
            var otherKey = keyManager.CreateHostKey(id, true);
            Assert.ThrowsAny<CryptographicException>(() => Channel(id, otherKey).Decode(sent, true, id));
        }

        [Fact]
        public void TextRequestRoundTripsAndIsNoReport()
        {
            var encoder = new HostDataEncoder();
            var request = encoder.EncodeTextRequest("2");
            // The first byte of an encoded message is its HostMessageTypes value.
            Assert.Equal((byte)HostMessageTypes.Rules, request[0]);
            Assert.Equal("2", encoder.DecodeTextRequest(request));
            // Decoding a message of another type returns null instead of throwing, in both
            // directions.
            Assert.Null(encoder.DecodeHostData(request));
            Assert.Null(encoder.DecodeTextRequest(encoder.EncodeHostConfig(new HostConfig())));
        }

        [Fact]
        public void AsymmetricKeysCarryPayloadsLongerThanOneBlock()
        {
            var manager = new AsymmetricKeyManager();
            var pair = manager.CreateKeyPair();
            // 300 bytes, more than one block as the test name says, must come back whole.
            var data = Encoding.UTF8.GetBytes(new string('x', 300));
            var encrypted = manager.Encrypt(pair.Item1, data);
            Assert.Equal(data, manager.Decrypt(pair.Item2, encrypted));
            // A wrong private key gives different bytes without throwing, while input too short to
            // decrypt gives null.
            Assert.NotEqual(data, manager.Decrypt(manager.CreateKeyPair().Item2, encrypted));
            Assert.Null(manager.Decrypt(pair.Item2, new byte[] { 1, 2, 3 }));
        }
    }

    public class CmdCommandsValidatorTests
    {
        /// <summary>
        /// Commands must match a listed command or template exactly: a doubled space fails, and
        /// chaining with "&amp;" fails. A pipe into findstr passes only where the template allows
        /// it.
        /// </summary>
        [Theory]
        [InlineData("netstat -nabop tcp", true)]
        [InlineData("NET USE", true)]
        [InlineData("ping 10.0.0.1", true)]
        [InlineData("nslookup -q=mx example.com 8.8.8.8", true)]
        [InlineData("nslookup -type=srv _ldap._tcp.example.com | findstr \"internet address\"", true)]
        [InlineData("nslookup -type=srv _ldap._tcp.example.com & del /q C:\\x", false)]
        [InlineData("ping 10.0.0.1 & del /q C:\\x", false)]
        [InlineData("netstat  -nabop tcp", false)]
        public void AcceptsOnlyListedCommandsAndTemplates(string command, bool valid)
        {
            Assert.Equal(valid, new CmdCommandsValidator().IsValid(command));
        }
    }

    public class EventLogTests
    {
        /// <summary>
        /// The body is a separate constant so one InlineData can wrap it in an &lt;Event&gt;
        /// without the namespace.
        /// </summary>
        public const string FailedLogon = "<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'>" + FailedLogonBody;
        public const string FailedLogonBody = "<System><EventID>4625</EventID>" +
            "<Computer>pc1</Computer><Channel>Security</Channel></System><EventData>" +
            "<Data Name='TargetUserName'>alice</Data><Data Name='TargetDomainName'>CORP</Data>" +
            "<Data Name='FailureReason'>%%2313</Data><Data Name='LogonType'>3</Data>" +
            "<Data Name='IpAddress'>10.1.1.5</Data><Data Name='IpPort'>5000</Data></EventData></Event>";

        [Fact]
        public void PreprocessorDescribesAFailedLogon()
        {
            var text = new EventLogPreprocessor().Preprocess(FailedLogon);
            Assert.Contains(L10n.Properties.Resources.Event_FailedLogon, text);
            Assert.Contains(L10n.Properties.Resources.Event_UserAccount_Label + " alice", text);
            Assert.Contains(L10n.Properties.Resources.Event_4625_2313, text);
            Assert.Contains(L10n.Properties.Resources.Event_SourceIpAddress_Label + " 10.1.1.5", text);
            // Input that is not event XML comes back unchanged.
            Assert.Equal("plain text", new EventLogPreprocessor().Preprocess("plain text"));

            var serviceInstalled = new EventLogPreprocessor().Preprocess("<Event><System><EventID>7045</EventID><Channel>System</Channel></System>" +
                "<EventData><Data Name='ServiceName'>svc1</Data><Data Name='ImagePath'>C:\\svc1.exe</Data></EventData></Event>");
            Assert.Contains(L10n.Properties.Resources.Event_ServiceImageFullPath_Label + " C:\\svc1.exe", serviceInstalled);
        }

        /// <summary>
        /// The sig id picks the family and its fields. 700000 escapes "=" in msg as "\=". With a
        /// null log, only the header and the host extension are written, and the header severity is
        /// not the alert Level.
        /// </summary>
        [Theory]
        [InlineData("100", FailedLogon, "deviceFacility=eventlog cat=LoginControl duser=alice")]
        [InlineData("100", "<Event>" + FailedLogonBody, "deviceFacility=eventlog cat=LoginControl duser=alice")]
        [InlineData("750000", "Installed: app1", "deviceFacility=newsoft cat=InstallAppControl")]
        [InlineData("700000", "output a=b", "deviceFacility=command_control cat=CommandControl msg=output a\\=b")]
        [InlineData("800000", "app line", "deviceFacility=applog cat=AppControl msg=app line")]
        [InlineData("790000", "file created: C:\\a.txt hash: 00ff", "cat=SystemActivity filePath=C:\\a.txt LantevanVALVOLIXFileHash=00ff")]
        [InlineData("2000001", "[**] [1:2000001:1] scan [**] {TCP} 10.0.0.1:1234 -> 10.0.0.2:80", "deviceFacility=snort cat=NetAgentRules src=10.0.0.1 spt=1234 dst=10.0.0.2 dpt=80")]
        [InlineData("2000001", null, "|2000001|alert|6|LantevanIDSHShost=host1")]
        [InlineData("5000000", "none", "deviceFacility=none cat=none")]
        public void CefLineFollowsTheMethodFamilyOfTheSig(string sig, string log, string expected)
        {
            var message = new CefMessage
            {
                Alert = new AlertData { SigId = sig, Description = "alert", Level = 1, Total = 1 },
                Log = log == null ? null : new LogItem { Log = log },
                Name = "host1",
                Category = "cat1",
                DateTimeOffset = new DateTime(2026, 1, 2, 3, 4, 5)
            };
            var line = Encoding.UTF8.GetString(new CefConverter().ConvertCefMessage(message, "srv", Guid.Empty, "org"));
            // Every line starts with a syslog-style time with milliseconds, then the fixed CEF
            // header.
            Assert.StartsWith("Jan 02 03:04:05.000 HS-Server CEF:1|Lantevan|IDS HS|", line);
            Assert.Contains(expected, line);
        }

        [Fact]
        public void CefTimeIsUtcAndALongHashAlertKeepsTheByteBudget()
        {
            // Runs in a non-UTC zone so a local time left unconverted would show. ClearCachedData
            // makes TimeZoneInfo reread TZ.
            var tz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Europe/Moscow");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var message = new CefMessage
                {
                    Alert = new AlertData { SigId = "790000", Description = "alert", Level = 1, Total = 1 },
                    Log = new LogItem { Log = "file created: C:\\" + new string('a', 2000) + " hash: 00ff" },
                    Name = "host1",
                    Category = "cat1",
                    DateTimeOffset = new DateTime(1970, 1, 1, 3, 0, 1, DateTimeKind.Local)
                };
                // 03:00:01 local time in Moscow (UTC+3) is 00:00:01 UTC, which is 1000 ms after
                // the epoch, hence rt=1000. The 2000-character path would push the line past 1200
                // bytes. It must be shortened while cat= stays the last field.
                var bytes = new CefConverter().ConvertCefMessage(message, "srv", Guid.Empty, "org");
                Assert.Contains(" rt=1000 ", Encoding.UTF8.GetString(bytes));
                Assert.EndsWith("cat=SystemActivity", Encoding.UTF8.GetString(bytes));
                Assert.True(bytes.Length <= 1200);
            }
            finally
            {
                // Restored in finally so later tests see the machine's zone again.
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }

    public class UdbTests
    {
        [Fact]
        public void SysInfoRequestAndResponse()
        {
            var request = new UdbRequestCreator().GetSysInfoRequest();
            Assert.Equal(0xdeadbeef, BitConverter.ToUInt32(request, 0));
            Assert.Equal(32u, BitConverter.ToUInt32(request, 4));
            Assert.Equal(1, BitConverter.ToInt32(request, request.Length - 4));
            Assert.Equal(24, new UdbRequestCreator().GetGreeting().Length);

            // Column ids pair with the cells of each row by position. Cell values end in NULs,
            // which are stripped.
            var response = new UdbResponse
            {
                ColumnIds = new List<int> { 25, 28, 31 },
                Data = new List<List<byte[]>> { new List<byte[]> { Encoding.Default.GetBytes("sys\0\0"), Encoding.Default.GetBytes(" \0"), Encoding.Default.GetBytes("pc1\0") } }
            };
            var info = new UdbResponseParser().ParseSysInfoResponse(response);
            Assert.Equal("sys", info.CurrentUserName);
            Assert.Equal("pc1", info.HostName);

            // A blank value in column 28 falls back to column 25 ("sys"). A name in column 28
            // takes precedence.
            response.Data[0][1] = Encoding.Default.GetBytes("bob\0");
            Assert.Equal("bob", new UdbResponseParser().ParseSysInfoResponse(response).CurrentUserName);

            // Column 37 holds seconds since the Unix epoch: 86400 is 1970-01-02 00:00 UTC.
            response.ColumnIds[2] = 37;
            response.Data[0][2] = BitConverter.GetBytes(86400);
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), new UdbResponseParser().ParseSysInfoResponse(response).LastActivity);
        }
    }
}
