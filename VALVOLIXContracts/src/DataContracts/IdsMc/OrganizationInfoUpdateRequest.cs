/*
 * Partial update payload for an organization. Every data member except id has EmitDefaultValue =
 * false, so only fields that were set are sent, while id is always written so the target can be
 * identified.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public class OrganizationInfoUpdateRequest : IOrganizationInfoResponse
    {
        [DataMember(Name = "autoConnectHost", EmitDefaultValue = false, Order = 5)]
        public bool? AutoConnectHost { get; set; }

        [DataMember(Name = "expiredDate", EmitDefaultValue = false, Order = 4)]
        public string ExpiredDate { get; set; }

        [DataMember(Name = "id", Order = 1)]
        public Guid Id { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so the data contract serializer ignores it; it shows up
        /// only through the interface and ToString.
        /// </summary>
        public bool? IsSystem { get; set; }

        [DataMember(Name = "maxAgentCount", EmitDefaultValue = false, Order = 3)]
        public int? MaxAgentCount { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false, Order = 2)]
        public string Name { get; set; }

        [DataMember(Name = "state", EmitDefaultValue = false, Order = 6)]
        public int? State { get; set; }


        public override string ToString()
        {
            return $"id={Id}, name={Name}, maxAgentCount={MaxAgentCount}, expiredDate={ExpiredDate}, " +
                $"autoConnectHost={AutoConnectHost}, state={State}, isSystem={IsSystem}";
        }
    }
}
