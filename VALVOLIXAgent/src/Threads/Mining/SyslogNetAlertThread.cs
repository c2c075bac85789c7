namespace VALVOLIX.Agent.Threads.Mining
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    using VALVOLIX.Analyzer.DataContracts;
    using VALVOLIX.Analyzer.Rules;
    using VALVOLIX.Analyzer.Statistics;
    using VALVOLIX.Common.Threads.Implementations;
    using VALVOLIX.Contracts.Agent;

    using Unity;

    using NLog;
    using System.Linq;

    /// <summary>
    /// Listens on UDP port 25060 for alert lines of the form shown in ParseData. Every parsed alert
    /// goes to statistics; high SIDs also go to Client.
    /// </summary>
    public class SyslogNetAlertThread : ThreadBase
    {
        private readonly ILogger log = LogManager.GetLogger(typeof(SyslogNetAlertThread).ToString());

        private bool needStop;

        private UdpClient socket;

        public ClientPlusClient Client { get; set; }

        [Dependency]
        public IRuleSetProcessorFacade RuleSetProcessorFacade { get; set; }

        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        /// <summary>
        /// Returns null when there is no '[', when there are fewer than five non-empty fields, or
        /// on any exception. For the sample line, the fields are "1:2001404:1", the title,
        /// "Classification: ...", "Priority: 1" and ": {TCP} ...".
        /// </summary>
        public NetAlertData ParseData(string data)
        {
            /*
  [1:2001404:1] ET CHAT MSN Message Headers [Classification: Potential Corporate Privacy Violation] [Priority: 1]: {TCP} ...
            */
            try
            {
                var pos = data.IndexOf('[');
                if (pos == -1)
                {
                    return null;
                }
                
                // Text before the first '[', such as a syslog header, is discarded. Details puts
                // the bracket back.
                data = data.Substring(pos + 1);
                var fields = data.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                fields = fields.Select(x => x.Trim()).Where(x => x != string.Empty).ToArray();
                if (fields.Length < 5)
                {
                    return null;
                }
                var res = new NetAlertData { Title = fields[1].Trim() };
                try
                {
                    var ids = fields[0].Split(':');
                    if (ids.Length > 1)
                    {
                        // The second colon part is the SID, so "1:2001404:1" gives 2001404. Values
                        // below 200 get 2500000 added, so 150 becomes 2500150. A parse failure
                        // gives 2000000.
                        res.Sid = int.Parse(ids[1]);
                        if (res.Sid < 200)
                        {
                            res.Sid += 2500000;
                        }
                    }
                }
                catch (Exception)
                {
                    res.Sid = 2000000;
                }

                res.Details = "[" + data;
                res.Classification = fields[2].Replace("Classification:", string.Empty);
                var level = 0;
                // If the priority text does not parse, level stays 0 and maps to level 0.
                int.TryParse(fields[3].Replace("Priority:", string.Empty), out level);
                res.Level = this.InvertLevel(level);
                return res;
            }
            catch (Exception e)
            {
                this.log.Error(e);
                return null;
            }
        }

        public void StopSocket()
        {
            try
            {
                this.needStop = true;
                if (this.socket != null)
                    this.socket.Close();
            }
            catch (Exception e)
            {
                this.log.Error(e);
            }
        }

        protected override void DoInit()
        {
            this.RuleSetProcessorFacade.SubscribeForChanges(this.ReInit);
            this.ReInit();
        }

        protected override bool DoWork()
        {
            // Rebuilds the listener when there is none or it has no socket, unless StopSocket was
            // called.
            if (!this.needStop && (this.socket == null || this.socket.Client == null))
            {
                this.ReInit();
            }

            return false;
        }

        /// <summary>
        /// Reverses the priority scale: 1 becomes 3, 2 stays 2, 3 becomes 1, and anything else
        /// becomes 0.
        /// </summary>
        private int InvertLevel(int level)
        {
            switch (level)
            {
                case 1:
                    return 3;
                case 2:
                    return 2;
                case 3:
                    return 1;
                default:
                    return 0;
            }
        }

        private void ReceiveCallback(IAsyncResult state)
        {
            try
            {
                var receiver = state.AsyncState as UdpClient;
                var sender = new IPEndPoint(0, 0);
                var bytes = receiver.EndReceive(state, ref sender);
                var data = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                var res = this.ParseData(data);
                if (res != null)
                {
                    // Only SIDs of 4000000 or more are sent to Client.
                    if (res.Sid >= 4000000)
                    {
                        if (res.Sid > 4500000 && res.Sid < 4600000)
                        {
                            // SIDs strictly between 4500000 and 4600000 are stepped down by 10000
                            // until they are at most 4500000, then 490000 is subtracted. For
                            // example, 4512345 becomes 4502345, then 4492345, then 4002345.
                            while (res.Sid > 4500000)
                            {
                                res.Sid -= 10000;
                            }
                            res.Sid -= 490000;
                        }
                        if (this.Client != null)
                        {
                            this.log.Info(string.Format("Сработало правило SIG: {0}.", res.Sid));
                            this.Client.Notify(res);
                        }
                    }

                    var ruleInfo = new RuleInfo
                                 {
                                     Comment = res.Title,
                                     Level = res.Level,
                                     SigID = res.Sid
                                 };
                    this.StatisticsAggregator.NetRuleFired(ruleInfo, res.Details);
                }

                // The next receive is started only after this datagram is handled, so at most one
                // receive is pending. After StopSocket no new receive is started.
                if (this.needStop)
                {
                    return;
                }

                receiver.BeginReceive(this.ReceiveCallback, receiver);
            }
            catch (Exception e)
            {
                // A disposed socket and socket errors end the receive loop without calling ReInit.
                // Closing the socket in StopSocket or ReInit ends the pending receive this way.
                if (e is ObjectDisposedException || e is SocketException || this.needStop)
                {
                    return;
                }

                this.log.Error(e, "Error while ReceiveCallback.");
                this.ReInit();
            }
        }

        private void ReInit()
        {
            // Clears needStop, so a rule change after StopSocket opens the listener again.
            this.needStop = false;
            try
            {
                var settings = this.RuleSetProcessorFacade.GetNetAgentSettings();
                this.NotWork = settings == null || !settings.Enabled;
                if (this.socket != null)
                {
                    // The old socket is closed before the new one binds to the same fixed port.
                    this.socket.Close();
                }

                if (this.NotWork)
                {
                    return;
                }

                this.socket = new UdpClient(25060);
                this.socket.BeginReceive(this.ReceiveCallback, this.socket);
                // Period is set only when the listener is enabled, and settings.Period is in
                // seconds.
                this.Period = TimeSpan.FromSeconds(settings.Period);
            }
            catch (Exception e)
            {
                this.log.Error(e, "Error has thrown while reinit.");
            }
        }
    }
}
