/*
 * Organization payload used on creation; it shares IOrganizationInfoResponse and its field set
 * with the info and update types. No member here sets EmitDefaultValue = false, so null optional
 * fields are still written as nulls.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    [DataContract]
    public class OrganizationCreateRequest : IOrganizationInfoResponse
    {
        [DataMember(Name = "autoConnectHost", Order = 5)]
        public bool? AutoConnectHost { get; set; }

        [DataMember(Name = "expiredDate", Order = 4)]
        public string ExpiredDate { get; set; }

        [DataMember(Name = "id", Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Name = "isSystem", Order = 7)]
        public bool? IsSystem { get; set; }

        [DataMember(Name = "maxAgentCount", Order = 3)]
        public int? MaxAgentCount { get; set; }

        [DataMember(Name = "name", Order = 2)]
        public string Name { get; set; }

        [DataMember(Name = "state", Order = 6)]
        public int? State { get; set; }
        

        public override string ToString()
        {
            // Prints every field for logging, including IsSystem; nullable fields without a value
            // print as empty text, e.g. state= followed by nothing.
            return $"id={Id}, name={Name}, maxAgentCount={MaxAgentCount}, expiredDate={ExpiredDate}, " +
                $"autoConnectHost={AutoConnectHost}, state={State}, isSystem={IsSystem}";
        }
    }
}
