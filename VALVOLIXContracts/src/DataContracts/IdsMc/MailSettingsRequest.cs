using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Реквизиты почты
    /// </summary>
    [DataContract]
    public sealed class MailSettingsRequest
    {
        /// <summary>
        /// Аккаунт почты
        /// </summary>
        [DataMember(Name = "mailAccount", Order = 1)]
        public string MailAccount { get; set; }

        /// <summary>
        /// Пароль почты
        /// </summary>
        [DataMember(Name = "mailPassword", Order = 2)]
        public string MailPassword { get; set; }

        /// <summary>
        /// Почта отправителя почты
        /// </summary>
        [DataMember(Name = "mailSenderAddress", Order = 3)]
        public string MailSenderAddress { get; set; }

        /// <summary>
        /// Адрес почтового сервера
        /// </summary>
        [DataMember(Name = "mailServerAddress", Order = 4)]
        public string MailServerAddress { get; set; }

        /// <summary>
        /// Порт почтового сервера
        /// </summary>
        [DataMember(Name = "mailServerPort", Order = 5)]
        public int MailServerPort { get; set; }

        /// <summary>
        /// Адрес проксисервера
        /// </summary>
        [DataMember(Name = "proxyServerAddress", Order = 6)]
        public string ProxyServerAddress { get; set; }

        /// <summary>
        /// Порт проксисервера
        /// </summary>
        [DataMember(Name = "proxyServerPort", Order = 7)]
        public int ProxyServerPort { get; set; }

        /// <summary>
        /// Защищенное соединение
        /// </summary>
        [DataMember(Name = "secureConnection", Order = 8)]
        public bool SecureConnection { get; set; }

        /// <summary>
        /// Использовать прокси
        /// </summary>
        [DataMember(Name = "useProxy", Order = 9)]
        public bool UseProxy { get; set; }
    }
}
