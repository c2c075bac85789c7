/*
 * Pairs one organization identifier with a list of group identifiers. Every constructor chains to
 * the parameterless one, so GroupIds starts as an empty list. The single-group overload wraps its
 * identifier in a one-element array before adding it.
 */
using System;
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts
{
	public class OrganizationsGroups
	{
		public OrganizationsGroups()
		{
			this.GroupIds = new List<Guid>();
		}

		public OrganizationsGroups(Guid organizationId, Guid groupId)
			: this(organizationId, new[] { groupId })
		{

		}
		public OrganizationsGroups(Guid organizationId, IEnumerable<Guid> groupIds)
			: this()
		{
			this.OrganizationId = organizationId;
			this.GroupIds.AddRange(groupIds);
		}

		public List<Guid> GroupIds { get; set; }

		public Guid OrganizationId { get; set; }
	}
}
