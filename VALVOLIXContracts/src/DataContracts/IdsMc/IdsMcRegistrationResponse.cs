using System;
using System.Runtime.Serialization;

using VALVOLIX.Contracts.Enums;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Registration reply from the management centre.
    /// </summary>
    [DataContract]
    public class IdsMcRegistrationResponse
    {
        /// <summary>
        /// Wire form of NexRequestTime, which has no DataMember attribute itself; the two hooks
        /// below convert between the two.
        /// </summary>
        [DataMember(Name = "waitTill")]
        private string waitTill;

        /// <summary>
        /// Описание ошибки
        /// </summary>
        [DataMember(Name = "error")]
        public ErrorDescriptionBody Error { get; set; }

        /// <summary>
        /// Следующий запрос на регистрацию в Центре управления возможно выполнить не ранее указанного времени
        /// </summary>
        public DateTime? NexRequestTime { get; set; }

        /// <summary>
        /// Время следующего запроса в секундах
        /// </summary>
        [DataMember(Name = "waitPeriodSeconds")]
        public int? Pause { get; set; }

        /// <summary>
        /// Количество запросов
        /// </summary>
        [DataMember(Name = "requestCount")]
        public int RequestCount { get; set; }

        /// <summary>
        /// Статус запроса
        /// </summary>
        [DataMember(Name = "requestStatus")]
        public IdsMcRequestStatus? RequestStatus { get; set; }

        /// <summary>
        /// Признак успешного запроса
        /// </summary>
        [DataMember(Name = "success")]
        public bool Succes { get; set; }

        /// <summary>
        /// Runs once the fields are filled. A null or empty waitTill leaves NexRequestTime unset.
        /// Text that Convert.ToDateTime cannot read in the current culture throws FormatException.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (!string.IsNullOrEmpty(waitTill))
            {
                NexRequestTime = Convert.ToDateTime(waitTill);
            }
        }

        /// <summary>
        /// Runs before writing, so waitTill is up to date when it is serialized. A null time gives
        /// a null waitTill. ToString uses the current culture.
        /// </summary>
        [OnSerializing]
        private void OnSerialized(StreamingContext context)
        {
            waitTill = NexRequestTime?.ToString();
        }
    }
}
