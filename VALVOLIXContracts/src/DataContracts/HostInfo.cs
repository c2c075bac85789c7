using VALVOLIX.Contracts.Enums;
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Information about the host.
	/// </summary>
	[DataContract]
	public class HostInfo
	{
		/// <summary>
		/// Gets (sets) the IP address of the host.
		/// </summary>
		[DataMember]
		public string AgentAddress { get; set; }

		/// <summary>
		/// Gets (sets) the current set of rules.
		/// </summary>
		[DataMember]
		public string CurrentRuleSetName { get; set; }

		/// <summary>
		/// Gets (sets) the current version of the host rule set.
		/// </summary>
		[DataMember]
		public int CurrentRuleVersion { get; set; }

		/// <summary>
		/// Gets (sets) a host group.
		/// </summary>
		[DataMember]
		public GroupInfo Group { get; set; }

		/// <summary>
		/// Gets (sets) the host identifier.
		/// </summary>
		[DataMember]
		public Guid Id { get; set; }

		/// <summary>
		/// Gets (sets) a <see cref="System.Boolean"/> value indicating whether the host is limited agent work.
		/// </summary>
		[DataMember]
		public bool IsActive { get; set; }

		/// <summary>
		/// Gets (sets) the host key.
		/// </summary>
		[DataMember]
		public string Key { get; set; }

		/// <summary>
		/// Gets (sets) the last attempt to connect to a host server.
		/// </summary>
		[DataMember]
		public DateTime LastActive { get; set; }

		/// <summary>
		/// Gets (sets) the date of last received alert from host.
		/// </summary>
		[DataMember]
		public DateTime LastResponse { get; set; }

		/// <summary>
		/// Gets (sets) the last self-test date.
		/// </summary>
		[DataMember]
		public DateTime LastSelfTest { get; set; }

		/// <summary>
		/// Gets (sets) LDAP information for the host.
		/// </summary>
		[DataMember]
		public LdapInfo LdapData { get; set; }

		/// <summary>
		/// Gets (sets) name of the machine.
		/// </summary>
		[DataMember]
		public string MachineName { get; set; }

		/// <summary>
		/// Gets (sets) host alias.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets (sets) the number of new alerts by the host.
		/// </summary>
		[DataMember]
		public int NewAlerts { get; set; }

		/// <summary>
		/// Gets (sets) agent up time.
		/// </summary>
		[DataMember]
		public TimeSpan OnTime { get; set; }

		/// <summary>
		/// Gets (sets) the name of the operating system, the host.
		/// </summary>
		[DataMember]
		public string OperationSystem { get; set; }

		/// <summary>
		/// Gets (sets) the name of the current rule set for the host.
		/// </summary>
		[DataMember]
		public string OrderedRuleSetName { get; set; }

		/// <summary>
		/// Gets (sets) the version of the current rule set for the host.
		/// </summary>
		[DataMember]
		public int OrderedRuleSetVersion { get; set; }

		/// <summary>
		/// Gets (sets) the identifier of mission to which the host.
		/// </summary>
		[DataMember]
		public Guid OrganizationId { get; set; }

		/// <summary>
		/// Gets (sets) wheather server time synchronized with agent time.
		/// </summary>
		[DataMember]
		public bool ServerTimeSync { get; set; }

		/// <summary>
		/// Gets (sets) host level.
		/// </summary>
		[DataMember]
		public HostStates State { get; set; }

		/// <summary>
		/// Gets (sets) the total number of alerts by the host.
		/// </summary>
		[DataMember]
		public int TotalAlerts { get; set; }

		/// <summary>
		/// Gets (sets) user account host.
		/// </summary>
		[DataMember]
		public string UserLogin { get; set; }

		/// <summary>
		/// Gets (sets) the name of the user logged on the host.
		/// </summary>
		[DataMember]
		public string UserName { get; set; }
	}
}
