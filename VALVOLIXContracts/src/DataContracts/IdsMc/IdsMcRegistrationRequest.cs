using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт запроса на регистрацию
    /// </summary>
    [DataContract]
    public class IdsMcRegistrationRequest
    {
        /// <summary>
        /// Количество подключенных адриотов
        /// </summary>
        [DataMember(Name = "agentCount")]
        public int ConnectedAgentsCount { get; set; }

        /// <summary>
        /// Имя машины, на которой установлен сервер безопасности
        /// </summary>
        [DataMember(Name = "hsServerName")]
        public string MachineName { get; set; }

        /// <summary>
        /// Версия серверной части
        /// </summary>
        [DataMember(Name = "softVersion")]
        public string ProductVersion { get; set; }

        /// <summary>
        /// Открытый ключ сервера безопасности в формате Base64
        /// </summary>
        [DataMember(Name = "x509_req_pubKey")]
        public string PublickKey { get; set; }

        /// <summary>
        /// Идентификатор сервера безопасности
        /// </summary>
        [DataMember(Name = "hsServerID")]
        public string ServerId { get; set; }

        /// <summary>
        /// Содержимое файла лицензии
        /// </summary>
        [DataMember(Name = "license", EmitDefaultValue = false)]
        public string LicenseContent { get; set; }
    }
}
