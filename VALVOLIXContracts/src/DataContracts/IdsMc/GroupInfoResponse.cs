/*
 * Group description received from the IdsMc side: id, name, agent count and type.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public class GroupInfoResponse
    {
        /// <summary>
        /// The wire key is count, not the property name, so changing the attribute changes the
        /// contract.
        /// </summary>
        [DataMember(Name = "count", Order = 3)]
        public int AgentsCount { get; set; }

        [DataMember(Name = "id", Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a missing type stays distinct from zero.
        /// </summary>
        [DataMember(Name = "type", Order = 4)]
        public int? Type { get; set; }
    }
}
