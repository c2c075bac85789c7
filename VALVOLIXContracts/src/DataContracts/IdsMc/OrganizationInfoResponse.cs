/*
 * Organization data as returned by the IdsMc side, with the same keys and order as the create and
 * update payloads.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public class OrganizationInfoResponse : IOrganizationInfoResponse
    {
        /// <summary>
        /// EmitDefaultValue = false on autoConnectHost, isSystem and state leaves those keys out
        /// when they are null. id, name, maxAgentCount and expiredDate are written even when empty.
        /// </summary>
        [DataMember(Name = "autoConnectHost", EmitDefaultValue = false, Order = 5)]
        public bool? AutoConnectHost { get; set; }

        [DataMember(Name = "expiredDate", Order = 4)]
        public string ExpiredDate { get; set; }

        [DataMember(Name = "id", Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Name = "isSystem", EmitDefaultValue = false, Order = 7)]
        public bool? IsSystem { get; set; }

        [DataMember(Name = "maxAgentCount", Order = 3)]
        public int? MaxAgentCount { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public string Name { get; set; }

        [DataMember(Name = "state", EmitDefaultValue = false, Order = 6)]
        public int? State { get; set; }
    }
}
