using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Контракт уведомленного почтового сообщения
    /// </summary>
    [DataContract]
    public class MailNotificationInfo
    {
        /// <summary>
        /// Адрес получателя
        /// </summary>
        [DataMember(Name = "address", Order = 2)]
        public string Address { get; set; }

        /// <summary>
        /// Идентификаторы групп хостов
        /// </summary>
        [DataMember(Name = "groupIds", Order = 3)]
        public List<Guid> GroupIds { get; set; }

        /// <summary>
        /// Идентификатор
        /// </summary>
        [DataMember(EmitDefaultValue = true, Name = "id", Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// Уровни тревоги
        /// </summary>
        [DataMember(Name = "levels", Order = 4)]
        public int Levels { get; set; }

        /// <summary>
        /// Идентификатор организации
        /// </summary>
        [DataMember(Name = "organizationId", Order = 5)]
        public Guid OrganizationId { get; set; }
    }
}
