using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт информации о хосте
    /// </summary>
    [DataContract]
    public class HostInfoResponse
    {
        /// <summary>
        /// Идентификатор группы хостов
        /// </summary>
        [DataMember(Order = 3, Name = "groupId")]
        public Guid? GroupId { get; set; }

        /// <summary>
        /// Идентификатор хоста
        /// </summary>
        [DataMember(Order = 1, Name = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Имя хоста
        /// </summary>
        [DataMember(Order = 2, Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Признак синхронизации времени
        /// </summary>
        [DataMember(Order = 4, Name = "syncTime")]
        public bool SyncTime { get; set; }
    }
}
