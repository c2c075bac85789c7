/*
 * Maps settings between SettingsInfo and a data contract in which every member is nullable or a
 * reference type, so a missing value can be told apart from a set one. GetInstance builds the
 * contract from a SettingsInfo. It drops the mail-server and proxy address and port unless email
 * notification is on, the proxy is on where relevant, and the value is non-empty or non-zero.
 * GetSettingsInfo goes the other way, writing only the members that carry a value onto an existing
 * SettingsInfo and leaving the rest as they were. A contract with some members absent therefore
 * acts as a partial update.
 */
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Only the [DataMember] properties are serialized, in ascending Order; the gaps in the Order
    /// numbers only fix relative position. Null members are written out as null, except the four
    /// marked EmitDefaultValue = false, which are omitted when null.
    /// </summary>
    [DataContract]
    public class SettingsInfoForIdsMc
    {
        /// <summary>
        /// Время хранения событий для журнала
        /// </summary>
        [DataMember(Name = "auditLifeTime", Order = 1)]
        public int? AuditLifeTime { get; set; }

        /// <summary>
        /// Включение почты
        /// </summary>
        [DataMember(Name = "isEmailNotificationEnabled", Order = 3)]
        public bool? IsEmailNotificationEnabled { get; set; }

        /// <summary>
        /// Включен SNMP агент
        /// </summary>
        [DataMember(Name = "isSnmpEnabled", Order = 5)]
        public bool? IsSnmpEnabled { get; set; }

        /// <summary>
        /// Сервер LDAP
        /// </summary>
        [DataMember(Name = "ldapDomain", Order = 8)]
        public string LdapDomain { get; set; }

        /// <summary>
        /// Аккаунт почты
        /// </summary>
        [DataMember(Name = "mailAccount", Order = 10)]
        public string MailAccount { get; set; }

        /// <summary>
        /// Пароль почты
        /// </summary>
        [DataMember(Name = "mailPassword", Order = 11)]
        public string MailPassword { get; set; }

        /// <summary>
        /// Почта отправителя почты
        /// </summary>
        [DataMember(Name = "mailSenderAddress", Order = 12)]
        public string MailSenderAddress { get; set; }

        /// <summary>
        /// Адрес почтового сервера
        /// </summary>
        [DataMember(Name = "mailServerAddress", Order = 13, EmitDefaultValue = false)]
        public string MailServerAddress { get; set; }

        /// <summary>
        /// Порт почтового сервера
        /// </summary>
        [DataMember(Name = "mailServerPort", Order = 14, EmitDefaultValue = false)]
        public int? MailServerPort { get; set; }

        /// <summary>
        /// Максимальное количество записей в журнале
        /// </summary>
        [DataMember(Name = "maxAuditEntries", Order = 15)]
        public int? MaxAuditEntries { get; set; }

        /// <summary>
        /// Максимальное отклонение времени
        /// </summary>
        [DataMember(Name = "maxAuditEntriesGap", Order = 16)]
        public int? MaxAuditEntriesGap { get; set; }

        /// <summary>
        /// Период синхронизации
        /// </summary>
        [DataMember(Name = "monAgentSyncPeriod", Order = 17)]
        public int? MonAgentSyncPeriod { get; set; }

        /// <summary>
        /// Период рассылки уведомлений
        /// </summary>
        [DataMember(Name = "notifyPeriod", Order = 18)]
        public int? NotifyPeriod { get; set; }

        /// <summary>
        /// Период опроса хостов
        /// </summary>
        [DataMember(Name = "pollPeriod", Order = 19)]
        public int? PollPeriod { get; set; }

        /// <summary>
        /// Адрес проксисервера
        /// </summary>
        [DataMember(Name = "proxyServerAddress", Order = 20, EmitDefaultValue = false)]
        public string ProxyServerAddress { get; set; }

        /// <summary>
        /// Порт проксисервера
        /// </summary>
        [DataMember(Name = "proxyServerPort", Order = 21, EmitDefaultValue = false)]
        public int? ProxyServerPort { get; set; }

        /// <summary>
        /// Защищенное соединение
        /// </summary>
        [DataMember(Name = "secureConnection", Order = 22)]
        public bool? SecureConnection { get; set; }

        /// <summary>
        /// Период диагностики
        /// </summary>
        [DataMember(Name = "selfTestPeriod", Order = 23)]
        public int? SelfTestPeriod { get; set; }

        /// <summary>
        /// Период неактивности
        /// </summary>
        [DataMember(Name = "unactivityPeriod", Order = 27)]
        public int? UnactivityPeriod { get; set; }

        /// <summary>
        /// Использовать прокси
        /// </summary>
        [DataMember(Name = "useProxy", Order = 28)]
        public bool? UseProxy { get; set; }

        /// <summary>
        /// The settings argument is read without a null check, so passing null throws a
        /// NullReferenceException. Mail account, sender and password, the LDAP domain, and all
        /// periods and flags are copied as they are.
        /// </summary>
        public static SettingsInfoForIdsMc GetInstance(SettingsInfo settings)
        {
            // Worked case: email on, UseProxy false, MailServerPort 25 and ProxyServerPort 3128
            // give MailServerPort 25 and ProxyServerPort null, because the proxy fields also
            // require UseProxy. With email off, all four server fields become null whatever they
            // hold. A port of 0 or an empty address also becomes null, so EmitDefaultValue = false
            // leaves it out of the output.
            return new SettingsInfoForIdsMc
            {
                AuditLifeTime = settings.AuditLifeTime,
                MailPassword = settings.MailPassword,
                SecureConnection = settings.SecureConnection,
                NotifyPeriod = settings.NotifyPeriod,
                UseProxy = settings.UseProxy,
                MaxAuditEntriesGap = settings.MaxAuditEntriesGap,
                MonAgentSyncPeriod = settings.MonAgentSyncPeriod,
                IsSnmpEnabled = settings.IsSnmpEnabled,
                SelfTestPeriod = settings.SelfTestPeriod,
                IsEmailNotificationEnabled = settings.IsEmailNotificationEnabled,
                PollPeriod = settings.PollPeriod,
                MaxAuditEntries = settings.MaxAuditEntries,
                UnactivityPeriod = settings.UnactivityPeriod,
                MailServerAddress = !settings.IsEmailNotificationEnabled || string.IsNullOrEmpty(settings.MailServerAddress) ? null : settings.MailServerAddress,
                MailServerPort = settings.IsEmailNotificationEnabled && settings.MailServerPort != 0 ? settings.MailServerPort : (int?)null,
                ProxyServerAddress = !settings.IsEmailNotificationEnabled || !settings.UseProxy || string.IsNullOrEmpty(settings.ProxyServerAddress) ? null : settings.ProxyServerAddress,
                ProxyServerPort = settings.IsEmailNotificationEnabled && settings.UseProxy && settings.ProxyServerPort != 0 ? settings.ProxyServerPort : (int?)null,
                MailSenderAddress = settings.MailSenderAddress,
                MailAccount = settings.MailAccount,
                LdapDomain = settings.LdapDomain
            };
        }

        /// <summary>
        /// Overlays this contract onto the given instance and returns that same instance, not a
        /// copy. If every member is null or empty, settings is never touched and a null argument is
        /// returned as null; otherwise a null argument throws.
        /// </summary>
        public SettingsInfo GetSettingsInfo(SettingsInfo settings)
        {            
            // Nullable numbers are applied only when they have a value; any value, including 0 or
            // a negative number, overwrites the stored setting.
            if (AuditLifeTime.HasValue)
            {
                settings.AuditLifeTime = AuditLifeTime.Value;
            }

            // For the nullable flags, false counts as a value and is written; only null leaves the
            // stored flag alone.
            if (IsEmailNotificationEnabled != null)
            {
                settings.IsEmailNotificationEnabled = IsEmailNotificationEnabled.Value;
            }

            if (IsSnmpEnabled != null)
            {
                settings.IsSnmpEnabled = IsSnmpEnabled.Value;
            }

            // Strings are skipped when null or empty, so an empty string here keeps the current
            // setting instead of clearing it.
            if (!string.IsNullOrEmpty(LdapDomain))
            {
                settings.LdapDomain = LdapDomain;
            }

            if (!string.IsNullOrEmpty(MailAccount))
            {
                settings.MailAccount = MailAccount;
            }

            // An absent or empty password leaves the stored one in place, so other mail fields can
            // be updated without resending it.
            if (!string.IsNullOrEmpty(MailPassword))
            {
                settings.MailPassword = MailPassword;
            }

            if (!string.IsNullOrEmpty(MailSenderAddress))
            {
                settings.MailSenderAddress = MailSenderAddress;
            }

            // GetInstance sends null here whenever email is off, so feeding its own output back in
            // keeps the stored server address.
            if (!string.IsNullOrEmpty(MailServerAddress))
            {
                settings.MailServerAddress = MailServerAddress;
            }

            // GetInstance turns a port of 0 into null, but a supplied 0 is written through here:
            // MailServerPort = 0 sets settings.MailServerPort to 0.
            if (MailServerPort != null)
            {
                settings.MailServerPort = MailServerPort.Value;
            }

            if (MaxAuditEntries != null)
            {
                settings.MaxAuditEntries = MaxAuditEntries.Value;
            }

            if (MaxAuditEntriesGap != null)
            {
                settings.MaxAuditEntriesGap = MaxAuditEntriesGap.Value;
            }

            if (MonAgentSyncPeriod != null)
            {
                settings.MonAgentSyncPeriod = MonAgentSyncPeriod.Value;
            }

            if (NotifyPeriod != null)
            {
                settings.NotifyPeriod = NotifyPeriod.Value;
            }

            if (PollPeriod != null)
            {
                settings.PollPeriod = PollPeriod.Value;
            }

            // UseProxy is applied on its own, and the proxy address and port below are not checked
            // against it. Turning the proxy off therefore keeps the stored address and port.
            if (UseProxy != null)
            {
                settings.UseProxy = UseProxy.Value;
            }

            if (!string.IsNullOrEmpty(ProxyServerAddress))
            {
                settings.ProxyServerAddress = ProxyServerAddress;
            }

            if (ProxyServerPort != null)
            {
                settings.ProxyServerPort = ProxyServerPort.Value;
            }

            if (SecureConnection != null)
            {
                settings.SecureConnection = SecureConnection.Value;
            }

            if (SelfTestPeriod != null)
            {
                settings.SelfTestPeriod = SelfTestPeriod.Value;
            }

            if (UnactivityPeriod != null)
            {
                settings.UnactivityPeriod = UnactivityPeriod.Value;
            }

            return settings;
        }
    }
}
