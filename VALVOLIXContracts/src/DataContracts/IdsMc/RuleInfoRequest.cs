/*
 * Asks for the rule information of one organization at a given version; the keys are
 * organizationId, then version.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{

    [DataContract]
    public class RuleInfoRequest
    {
        [DataMember(Name = "organizationId", Order = 1)]
        public Guid OrganizationId { get; set; }

        [DataMember(Name = "version", Order = 2)]
        public int Version { get; set; }
    }
}
