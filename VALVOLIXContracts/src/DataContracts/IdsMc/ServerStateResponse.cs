using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт состояния сервера
    /// </summary>
    [DataContract]
    public sealed class ServerStateResponse
    {
        /// <summary>
        /// Количество запросов подключения
        /// </summary>
        [DataMember(Order = 4, Name = "connectionsRequestCount")]
        public int ConnectionRequestCount { get; set; }

        /// <summary>
        /// Описание тревоги
        /// </summary>
        [DataMember(Order = 2, Name = "descrEvent", EmitDefaultValue = false)]
        public string Description { get; set; }

        /// <summary>
        /// Идентификатор тревоги
        /// </summary>
        [DataMember(Order = 1, Name = "sigEvent", EmitDefaultValue = false)]
        public int? Sig { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        [DataMember(Order = 3, Name = "state", EmitDefaultValue = false)]
        public int? State { get; set; }
    }
}
