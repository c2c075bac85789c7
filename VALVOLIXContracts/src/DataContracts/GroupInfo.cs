/*
 * Plain group record with type, identifier, name and owning organization identifier, and no
 * behaviour.
 */
using System;
using VALVOLIX.Contracts.Enums;

namespace VALVOLIX.Contracts.DataContracts
{
    public class GroupInfo
    {
        public GroupType GroupType { get; set; }
        
        public Guid Id { get; set; }
        
        public string Name { get; set; }
        
        public Guid OrganizationId { get; set; }
    }
}
