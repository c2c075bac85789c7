/*
 * Reports this host's state to the server and applies the configuration the server sends back.
 * SendReport collects settings, last login, self-test result and, for an active host with a rule
 * set, alerts and logs. It encodes them with HostDataEncoder and ChannelEncoder and sends them
 * through ServerInterop over a reused WCF client. A decoded HostConfig goes through ProcessConfig,
 * which stores settings, applies the audit policy, may set the clock and loads a new rule pack
 * when the version differs. TryConnectToServer runs the initial connection exchange through
 * InitialConnectionManager, then takes the same config path.
 */
namespace VALVOLIX.Agent.Communications.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;

    using Unity;

    using VALVOLIX.Agent.Communications.Interfaces;
    using VALVOLIX.Agent.Helpers;
    using VALVOLIX.Agent.ValvoLixServer;
    using VALVOLIX.Agent.Settings;

    using VALVOLIX.Analyzer.Constants;
    using VALVOLIX.Analyzer.Processors;
    using VALVOLIX.Analyzer.Statistics;
    using VALVOLIX.Common.ChannelEncoders;
    using VALVOLIX.Common.ViPNet;
    using VALVOLIX.Contracts;
    using VALVOLIX.Contracts.Agent;
    using VALVOLIX.Contracts.Agent.AuditPolicy;
    using VALVOLIX.Contracts.Constants;
    using VALVOLIX.Contracts.Enums;

    using global::Helpers.Extensions;
    using global::Helpers.Utils.Network;
    using global::Helpers.Utils.Xml;

    using NLog;

    /// <summary>
    /// Клиент для оправки статуса в консоль и получения конфигурации.
    /// </summary>
    public class AgentStateReporter : IAgentStateReporter
    {
        /// <summary>
        /// Максимально возможная длина канала
        /// </summary>
        private const int MaxPossibleLength = 500000;

        #region Fields

        private readonly Logger log = LogManager.GetLogger(typeof(AgentStateReporter).ToString());

        /// <summary>
        /// Конфигурация полученна.
        /// </summary>
        private volatile bool processingConfig;

        /// <summary>
        /// Время запуска.
        /// </summary>
        private readonly DateTime systemStartTime = DateTime.Now;
        /// <summary>
        /// Cached MAC address; an empty value means it has not been found yet, so SendReport looks
        /// it up again on the next report.
        /// </summary>
        private string mac = string.Empty;
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Визиователь для кодирования данных.
        /// </summary>
        [Dependency]
        public IChannelEncoder ChannelEncoder { get; set; }

        /// <summary>
        /// Клиент для транспорта.
        /// </summary>
        public ValvoLixAgentInterOpClient Client { get; set; }

        /// <summary>
        /// Декодер данных хоста..
        /// </summary>
        [Dependency]
        public IHostDataEncoder HostDataEncoder { get; set; }

        /// <summary>
        /// Менеджер соединений.
        /// </summary>
        [Dependency]
        public IInitialConnectionManager InitialConnectionManager { get; set; }

        /// <summary>
        /// Applies audit policy changes; ApplyAuditPolicy passes it both the stored policy and the
        /// new one.
        /// </summary>
        [Dependency]
        public IPolicyProcessor PolicyProcessor { get; set; }

        /// <summary>
        /// Менеджер правил.
        /// </summary>
        [Dependency]
        public IRulePackProcessor RulePackProcessor { get; set; }

        /// <summary>
        /// Менеджер настроек.
        /// </summary>
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }

        /// <summary>
        /// Сборщик статистики.
        /// </summary>
        [Dependency]
        public IStatisticsAggregator StatisticsAggregator { get; set; }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Отсылает отчет на сервер.
        /// </summary>
        /// <param name="retry">Повторный вызов отсылки отчета.</param>
        public void SendReport(bool retry = false)
        {
            var currentStatus = this.SettingsProvider.Status;
            // With status None no report is built or sent, so no config is fetched by this call
            // either.
            if (currentStatus == HostStatus.None)
            {
                return;
            }

            // GetLastLogin catches its own errors, and its second item is null on every path, so
            // LastLogin is sent as null.
            var loginData = UserLoginHelper.GetLastLogin();
            var vipNetData = this.SettingsProvider.ViPNetSysInfo;

            var now = DateTime.Now;
            var selfReport = SettingsProvider.SelfReport;
            // The lookup is repeated on each report until it returns a non-empty value, then
            // reused.
            if (mac == String.Empty)
            {
                this.mac = IpAddressHelper.GetMacByIp();
            }
            // OnTime is measured from when this reporter object was created, not from system boot.
            // Alerts and Logs start as empty lists so the encoder gets lists even when the block
            // below is skipped.
            var hostData = new HostData
                {
                    Alerts = new List<AlertData>(),
                    Logs = new List<LogItem>(),
                    Id = this.SettingsProvider.AgentId,
                    MachineName = this.SettingsProvider.MachineName,
                    OnTime = DateTime.Now - this.systemStartTime,
                    RuleVersion = this.SettingsProvider.RuleSetVersion,
                    LastSelfTestDate = selfReport.Date,
                    LastSelfTestResult = selfReport.Get(),
                    LastUser = loginData.Item1,
                    LastLogin = loginData.Item2,
                    Mac = mac,
                    ViPNetUser = vipNetData == null ? string.Empty : vipNetData.CurrentUserName
                };

            // The self report is reset after its date and result were copied, and before the send,
            // so this happens whether or not the server answers.
            selfReport.Reset(now);

            // Если у нас активирован хост, и он не только что сменил хэш, то отправляем алерты и логи.
            if (currentStatus == HostStatus.Active && this.SettingsProvider.RuleSetVersion != "0")
            {
                // GetAlerts returns a pair: Item1 holds the alerts and Item2 the log items.
                var alertsAndLogs = this.StatisticsAggregator.GetAlerts();
                hostData.Alerts = alertsAndLogs.Item1.ToList();
                hostData.Logs = alertsAndLogs.Item2.ToList();
            }

            bool clear;
            // SendHostData returns null both when the server gave no usable reply and when the
            // data was too large; clear tells the second case apart.
            var config = this.SendHostData(hostData, out clear);
            // The collected alerts leave the cache once the server has answered, or when the report
            // was too large to send at all; otherwise they go with the next report.
            if (config != null || clear)
            {
                this.StatisticsAggregator.AlertsSent(hostData.Alerts);
            }
            // The follow-up report passes retry as true, so its reply's config is not processed;
            // this call returns without processing anything. The follow-up can itself hit the size
            // limit and recurse again.
            if (clear)
            {
                this.SendReport(true);
                return;
            }

            // A config received in a retry is ignored. Example: a first call gets a config with a
            // new rule version, ProcessConfig returns true, and SendReport(true) reports the new
            // RuleVersion; that second call stops here, so there is no third report.
            if (config == null || retry)
            {
                return;
            }

            // ProcessConfig returns true only when a new rule pack was loaded, and false when
            // another config is already being processed.
            if (this.ProcessConfig(config))
            {
                this.SendReport(true);
            }
        }

      

        /// <summary>Конфигурнуть новое соединение</summary>
        /// <returns>Статус</returns>
        public bool TryConnectToServer()
        {
            var data = this.InitialConnectionManager.CreateRequest();
            // ServerInterop returns null for no reply, an empty reply, an error-type reply or an
            // exception.
            var response = this.ServerInterop(data);
            if (response == null)
            {
                // A failed connect on a Client Plus host sets the poll period to 86400 (60*60*24).
                if (this.SettingsProvider.IsClientPlus)
                {
                    this.SettingsProvider.ServerPollPeriod = 60 * 60 * 24;
                }

                return false;
            }

            // ProcessResponse decrypts with the private key saved by the CreateRequest call above,
            // so no other request may come between the two.
            var config = this.InitialConnectionManager.ProcessResponse(response);
            if (config == null)
            {
                return false;
            }

            if (this.ProcessConfig(config))
            {
                // retry is false here, so the config in this report's reply is processed too.
                this.SendReport();
            }

            // True once a config was received, even if nothing in it changed or the rule pack
            // failed to load.
            return true;
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Обрабатываем конфигурацию полученную с сервера.
        /// </summary>
        /// <param name="config">Конфигурация.</param>
        /// <returns>Признак, что нужно передать данные повторно.</returns>
        private bool DoProcessConfig(HostConfig config)
        {
            this.log.Debug(
                string.Format(
                    "New config PollPeriod={0} SelfTestPeriod={1} RuleSet={2} IsActivated={3} Status={4} ServerTime={5} ServerTimeSync={6}.",
                    config.PollPeriod,
                    config.SelfTestPeriod,
                    config.RulesSetVersion,
                    config.IsActivated,
                    config.Status.ToString(),
                    config.ServerTime,
                    config.ServerTimeSync));
            // The organization id is cleared on every config received, so later connection
            // requests carry null.
            this.SettingsProvider.OrganizationId = null;
            // Audit policy errors are logged inside ApplyAuditPolicy and do not stop the steps
            // below.
            this.ApplyAuditPolicy(config.AuditPolicy);
            if (config.ServerTimeSync)
            {
                // SetSystemTime treats ServerTime as local time and converts it to UTC before
                // setting the clock.
                SystemTimeHelper.SetSystemTime(config.ServerTime);
            }

            // These settings are stored before the rule set checks, so they take effect even when
            // the rule pack below fails.
            this.SettingsProvider.CriticalAlertLevel = config.CriticalAlertLevel;
            this.SettingsProvider.ServerPollPeriod = config.PollPeriod;
            this.SettingsProvider.SelfTestPeriod = config.SelfTestPeriod;
            this.SettingsProvider.IsActivated = config.IsActivated;
            this.SettingsProvider.Status = config.Status;

            // An unchanged version returns false without downloading anything.
            if (this.SettingsProvider.RuleSetVersion == config.RulesSetVersion)
            {
                return false;
            }

            // A null or "0" version from the server keeps the current rule set.
            if (config.RulesSetVersion == null || config.RulesSetVersion == "0")
            {
                this.log.Warn("There is none rule set version on server. Still using current verion.");
                return false;
            }

            // Null when the server did not answer or refused the version.
            var data = this.GetRulePackForVersion(config.RulesSetVersion);

            if (data == null)
            {
                return false;
            }

            var rulePackPath = this.SettingsProvider.GetRulePackPathForVersion(config.RulesSetVersion);
            // On failure RuleSetVersion stays unchanged, so the next config naming this version
            // starts a new download.
            if (!this.RulePackProcessor.UnpackToFolderAndLoad(AgentConstants.OrganizationId, rulePackPath, data))
            {
                return false;
            }

            // The version is recorded only after the pack is loaded. The true result makes
            // SendReport send again with the new version.
            this.SettingsProvider.RuleSetVersion = config.RulesSetVersion;
            this.SettingsProvider.RulePackUpdateTime = DateTime.Now;
            this.StatisticsAggregator.Reset();
            return true;
        }

        /// <summary>
        /// Устанавливает политику аудита.
        /// </summary>
        /// <param name="auditPolicy">Политика аудита.</param>
        private void ApplyAuditPolicy(AuditPolicyInfo auditPolicy)
        {
            // A null policy clears the stored one without calling PolicyProcessor.
            if (auditPolicy == null)
            {
                log.Info("None audit policy.");
                SettingsProvider.AuditPolicy = null;
                return;
            }

            var current = SettingsProvider.AuditPolicy;
            var newSerial = XmlTools.Serialize(auditPolicy, false, null);
            // Policies are compared by their XML form, so equal content held in different objects
            // counts as unchanged.
            if (current != null && XmlTools.Serialize(current, false, null) == newSerial)
            {
                log.Debug("Audit policy not changed.");
                return;
            }

            log.Info(string.Format("New audit policy: {0}.", newSerial));
            try
            {
                // current may be null when no policy was stored before.
                PolicyProcessor.Apply(current, auditPolicy);
            }
            catch (Exception ex)
            {
                // On error the stored policy stays the old one, so the next config carrying the
                // same policy is applied again.
                log.Error(ex, "Audit policy apply error.");
                return;
            }

            SettingsProvider.AuditPolicy = auditPolicy;
        }

        /// <summary>The check wrong request. Проверяем, если сервер отказался работать с агентом говорим об этом
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool CheckWrongRequest(byte[] response)
        {
            // Null or empty replies count as a refusal.
            if (response == null || response.Length == 0)
            {
                log.Debug("Server broke off connection.");
                return true;
            }

            // An error reply is its type byte followed by a text message. Example: the Error byte
            // then the bytes of "no key" logs "no key".
            if (response[0] == (byte)HostMessageTypes.Error)
            {
                string text = EncodingConstants.DataEncoding.GetString(response.Skip(1).ToArray());
                log.Warn(text);
                return true;
            }

            // Any other first byte passes, and the whole response goes back to the caller.
            return false;
        }

        /// <summary>The create wcf address from host.</summary>
        /// <param name="remoteAddress">The remote address.</param>
        /// <param name="remotePort">The remote port.</param>
        /// <returns>Address.</returns>
        private string CreateWcfAddressFromHost(string remoteAddress, int remotePort)
        {
            return string.Format("net.tcp://{0}:{1}/agent", remoteAddress, remotePort);
        }

        /// <summary>The get client.
        /// Получем клиента если он еще не определен
        /// </summary>
        /// <returns>
        /// The <see cref="ValvoLixAgentInterOpClient"/>.
        /// </returns>
        private ValvoLixAgentInterOpClient GetClient()
        {
            if (Client != null)
            {
                // Created and Opened clients are reused; a client in any other state is aborted
                // and replaced.
                if (Client.State == CommunicationState.Opened || Client.State == CommunicationState.Created)
                {
                    return Client;
                }

                Client.Abort();
            }

            try
            {
                // Address and port are read only when a client is made, so changed server settings
                // take effect on the next rebuild.
                var url = this.CreateWcfAddressFromHost(this.SettingsProvider.ServerAddress, this.SettingsProvider.ServerPort);
                // The first argument names the WCF endpoint configuration; the address overrides
                // the one configured there.
                Client = new ValvoLixAgentInterOpClient("NetTcpBinding_IValvoLixAgentInterOp", url);
            }
            catch (Exception ex)
            {
                // On failure the error is logged, and the method returns whatever Client holds at
                // that point.
                this.log.Error(ex);
            }

            return Client;
        }

        /// <summary>Получить пакет правил с сервера.</summary>
        /// <param name="rulesSetVersion">Получить версию правил с сервера.</param>
        /// <returns>Пакет правил.</returns>
        private byte[] GetRulePackForVersion(string rulesSetVersion)
        {
            // The request carries only the version text. It is channel-encoded for AgentId, with
            // encryption when NeedCrypt is set.
            var dataEncoded = this.HostDataEncoder.EncodeTextRequest(rulesSetVersion);
            var encodedChannelData = this.ChannelEncoder.Encode(
                this.SettingsProvider.AgentId, dataEncoded, this.SettingsProvider.NeedCrypt);

            var response = this.ServerInterop(encodedChannelData);

            if (response == null)
            {
                return null;
            }

            var packData = this.ChannelEncoder.Decode(
                response, this.SettingsProvider.NeedCrypt, this.SettingsProvider.AgentId);

            var serverError = false;
            var message = string.Empty;
            var result = packData;
            // Decoded replies under 1000 bytes are read as a text refusal message. Example: a
            // 120-byte reply logs a warning and returns null, while a 40000-byte reply is returned
            // as the pack.
            if (packData.Length < 1000)
            {
                try
                {
                    message = EncodingConstants.DataEncoding.GetString(packData);
                    serverError = true;
                    result = null;
                }
                catch (Exception ex)
                {
                    // If the text decode throws, the short data is returned as a pack.
                    log.Error(ex);
                    serverError = false;
                }
            }

            if (serverError)
            {
                log.Warn("Server refused for rule set version {0}: '{1}'.", rulesSetVersion, message);
                return null;
            }
            
            // The logged size is the raw response before channel decoding.
            this.log.Debug(string.Format("Got {0} bytes for RuleSet {1}.", response.Length, rulesSetVersion));
            return result;
        }

        /// <summary>The process config.
        /// Обрабатываем конфигурацию полученную с сервера
        /// </summary>
        /// <param name="config">
        /// The config.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool ProcessConfig(HostConfig config)
        {
            // While one config is being processed, another is dropped and false is returned.
            if (this.processingConfig)
            {
                return false;
            }

            this.processingConfig = true;

            try
            {
                return this.DoProcessConfig(config);
            }
            finally
            {
                // The flag is cleared even when DoProcessConfig throws, and the exception then
                // reaches the caller.
                this.processingConfig = false;
            }
        }

        /// <summary>Отослать данные на сервер.</summary>
        /// <param name="hostData">Данные хоста.</param>
        /// <param name="needClear">Признак, что данные слишком велики и их нужно отправить заново.</param>
        /// <returns>Полученная конфигурация.</returns>
        private HostConfig SendHostData(HostData hostData, out bool needClear)
        {
            needClear = false;
            var encodedHostData = this.HostDataEncoder.EncodeHostData(hostData);

            var encodedChannelData = this.ChannelEncoder.Encode(
                this.SettingsProvider.AgentId, encodedHostData, this.SettingsProvider.NeedCrypt);
            // Example: a first encoding of 600000 bytes has its log texts emptied; a re-encoding
            // of 450000 is sent, while 520000 sets needClear and nothing is sent.
            if (encodedChannelData.Length > MaxPossibleLength)
            {
                // Only each entry's Log text is emptied; the entries themselves stay in the
                // report.
                foreach (var log in hostData.Logs)
                {
                    log.Log = String.Empty;
                }

                encodedHostData = this.HostDataEncoder.EncodeHostData(hostData);
                encodedChannelData = this.ChannelEncoder.Encode(
                    this.SettingsProvider.AgentId, encodedHostData, this.SettingsProvider.NeedCrypt);

                if (encodedChannelData.Length > MaxPossibleLength)
                {
                    needClear = true;
                    return null;
                }
            }

            var response = this.ServerInterop(encodedChannelData);
            if (response == null)
            {
                // No usable reply means no config; the alerts then stay for the next report.
                return null;
            }

            var decodedChannelResponse = this.ChannelEncoder.Decode(
                response, this.SettingsProvider.NeedCrypt, this.SettingsProvider.AgentId);

            // The reply is channel-decoded first and then parsed into a HostConfig.
            return this.HostDataEncoder.DecodeHostConfig(decodedChannelResponse);
        }

        /// <summary>Взаимодейстовать с сервером.</summary>
        /// <param name="data">Данные.</param>
        /// <returns>Ответ.</returns>
        private byte[] ServerInterop(byte[] data)
        {
            // Statistics.
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                var client = this.GetClient();
                this.log.Debug("Send {0} bytes.", data.Length);
                if (log.IsTraceEnabled)
                {
                    this.log.Trace(string.Format("Request: {0}.", data.ToBinaryString()));
                }

                // The request and response dumps are built only when trace logging is on.
                var response = client.Send(data);
                this.log.Debug("Received {0} bytes.", response == null ? "null" : response.Length.ToString());
                if (log.IsTraceEnabled)
                {
                    this.log.Trace(string.Format("Response: {0}.", response.ToBinaryString()));
                }

                // Error-type and empty replies become null here, so callers see them like a
                // missing reply.
                var result = this.CheckWrongRequest(response) ? null : response;
                sw.Stop();
                // The elapsed time is logged only when the exchange completes without an
                // exception.
                this.log.Debug("Server interop completed in {0}.", sw.Elapsed);

                return result;
            }
            catch (Exception ex)
            {
                // Exceptions from GetClient, Send or logging are logged here and end as a null
                // result.
                this.log.Error(ex);
            }

            return null;
        }

        #endregion
    }
}
