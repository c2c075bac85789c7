using VALVOLIX.Contracts.Enums;
using System;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Organization information.
	/// </summary>
	public class OrganizationInfo
	{
		/// <summary>
		/// Gets (sets) the value of the count of agents installed on hosts organization.
		/// </summary>
		public int AgentCount { get; set; }

		/// <summary>
		/// Gets (sets) a <see cref="System.Boolean"/> value indicating whether to automatically join the
		///  host and server missions.
		/// </summary>
		public bool AutoConnectHost { get; set; }

		/// <summary>
		/// Gets (sets) the organization date expiry.
		/// </summary>
		public DateTime? ExpiredDate { get; set; }

		/// <summary>
		/// Gets (sets) the unique organization identifier.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// Gets (sets) a <see cref="System.Boolean"/> value indicating whether the organization is system (default).
		/// </summary>
		public bool IsSystem { get; set; }

		/// <summary>
		/// Gets (sets) the organization name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets (sets) the organization start date.
		/// </summary>
		public DateTime StartDate { get; set; }

		/// <summary>
		/// Gets (sets) the organization state.
		/// </summary>
		public OrganizationState State { get; set; }
	}
}
