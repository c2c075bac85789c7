using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Информация о наборе правил
    /// </summary>
    [DataContract]
    public class RuleSetInfoResponse
    {
        /// <summary>
        /// Идентификаторы групп, в которые входит данный набор правил
        /// </summary>
        [DataMember(Name = "groupIds", Order = 4)]
        public IEnumerable<Guid> GroupIds { get; set; }

        /// <summary>
        /// Дата происхождения правила
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "issued", Order = 6)]
        public string Issued { get; set; }

        /// <summary>
        /// Наименование набора правил
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "name", Order = 2)]
        public string Name { get; set; }

        /// <summary>
        /// Идентификатор организации
        /// </summary>
        [DataMember(Name = "organizationId", Order = 5)]
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// Статус набора правил
        /// </summary>
        [DataMember(Name = "status", Order = 3)]
        public RulePackStates State { get; set; }
        
        /// <summary>
        /// Версия набора правил
        /// </summary>
        [DataMember(Name = "version", Order = 1)]
        public int Version { get; set; }
    }
}
