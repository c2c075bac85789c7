/*
 * Group record with the same fields as GroupInfo plus a long Count. The empty constructor leaves
 * every property at its default.
 */
using VALVOLIX.Contracts.Enums;
using System;

namespace VALVOLIX.Contracts.DataContracts
{
	public class HostGroupInfo
	{
		public long Count { get; set; }

		public GroupType GroupType { get; set; }

		public Guid Id { get; set; }

		public string Name { get; set; }

		public Guid OrganizationId { get; set; }

		public HostGroupInfo() { }
	}
}
