using System.Runtime.Serialization;

using VALVOLIX.Contracts.Enums;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт состояния лицензии
    /// </summary>
    [DataContract]
    public sealed class LicenseStateResponse
    {
        /// <summary>
        /// Дата окончания срока действия лицензии в демонстрационном режиме
        /// </summary>
        [DataMember(Name = "demoExpiredDate")]
        public string DemoExpiredDate { get; set; }
        /// <summary>
        /// Дата окончания срока действия лицензии
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "expiredDate")]
        public string ExpiredDate { get; set; }

        /// <summary>
        /// Идентификатор лицензии
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Издатель
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "issuer")]
        public string Issuer { get; set; }

        /// <summary>
        /// Максимально доступное количество адриотов
        /// </summary>
        [DataMember(Name = "maxAgentCount")]
        public int MaxAgentCount { get; set; }

        /// <summary>
        /// Максимально возможная версия сервера безопасности
        /// </summary>
        [DataMember(Name = "maxServerVersion")]
        public string MaxServerVersion { get; set; }

        /// <summary>
        /// Владелец лицензии
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "owner")]
        public string Owner { get; set; }

        /// <summary>
        /// Дата истечения срока действия лицензии на обновление правил
        /// </summary>
        [DataMember(Name = "rulesLastUpdateDate")]
        public string RulesLastUpdateDate { get; set; }

        /// <summary>
        /// Серийный номер лицензии
        /// </summary>
        [DataMember(Name = "serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Текущая версия сервера безопасности
        /// </summary>
        [DataMember(Name = "serverVersion")]
        public string ServerVersion { get; set; }

        /// <summary>
        /// Дата старта лицензии
        /// </summary>
        [DataMember(Name = "startDate")]
        public string StartDate { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        [DataMember(Name = "state")]
        public LicenseState State { get; set; }

        /// <summary>
        /// the expiry date for updates
        /// </summary>
        [DataMember(Name = "updateRulesExpiredDate")]
        public string UpdateRulesExpiredDate { get; set; }

        /// <summary>
        /// Ошибки валидации лицензии
        /// </summary>
        [DataMember(Name = "validationErrors")]
        public LicenseValidationErrors ValidationErrors { get; set; }
    }
}
