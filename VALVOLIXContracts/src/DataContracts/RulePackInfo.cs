/*
 * Raw rule pack bytes together with the organization and the group ids linked to it.
 */
namespace VALVOLIX.Contracts.DataContracts
{
    using System;
    using System.Collections.Generic;

    public class RulePackInfo
    {
        public byte[] Data { get; set; }

        public List<Guid> GroupIds { get; set; }

        public Guid OrganizationId { get; set; } 
    }
}
