using System.Collections;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Описание ошибки
    /// </summary>
    [DataContract]
    public class ErrorDescriptionBody
    {
        /// <summary>
        /// Код ошибки
        /// </summary>
        [DataMember(Name = "code", Order = 1)]
        public string Code { get; set; }

        /// <summary>
        /// Аргументы сообщения ошибки в формате Строка-Значение
        /// </summary>
        [DataMember(Name = "nargs", Order = 3)]
        public IDictionary ErrorArgs { get; set; }

        /// <summary>
        /// Сообщение об ошибки
        /// </summary>
        [DataMember(Name = "msg", Order = 2)]
        public string Message { get; set; }
    }
}
