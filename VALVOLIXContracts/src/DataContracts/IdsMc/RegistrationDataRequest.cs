using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт запроса данных регистрации
    /// </summary>
    [DataContract]
    public class RegistrationDataRequest
    {
        /// <summary>
        /// Код машины
        /// </summary>
        [DataMember(Name = "computerCode")]
        public string ComputerCode { get; set; }

        /// <summary>
        /// Код активации
        /// </summary>
        [DataMember(Name = "registrationCode")]
        public string RegistrationCode { get; set; }

        /// <summary>
        /// Серийный номер
        /// </summary>
        [DataMember(Name = "serialNumber")]
        public string SerialNumber { get; set; }
    }
}
