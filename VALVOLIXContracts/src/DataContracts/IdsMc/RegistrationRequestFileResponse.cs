using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт файла запроса на регистрацию
    /// </summary>
    [DataContract]
    public sealed class RegistrationRequestFileResponse
    {
        public RegistrationRequestFileResponse()
        { }

        /// <summary>
        /// Base64 makes the data a third larger: 3 bytes give 4 characters. A null array throws
        /// ArgumentNullException.
        /// </summary>
        public RegistrationRequestFileResponse(Byte[] data)
        {
            DataInBase64 = Convert.ToBase64String(data);
        }

        /// <summary>
        /// Запрос на регистрацию в центре управления файл в формате Base64
        /// </summary>
        [DataMember(Name = "data")]
        public String DataInBase64 { get; set; }
    }
}
