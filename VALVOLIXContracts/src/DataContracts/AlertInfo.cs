using VALVOLIX.Contracts.Agent;
using System;
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// General alert information.
	/// </summary>
	public class AlertInfo
	{
		/// <summary>
		/// Gets (sets) the unique identifier of the alert.
		/// </summary>
        public Guid AlertUid { get; set; }

		/// <summary>
		/// Gets (sets) the last period alert count.
		/// </summary>
        public int CountLastPeriod { get; set; }

		/// <summary>
		/// Gets (sets) the total alert count.
		/// </summary>
        public int CountTotal { get; set; }

		/// <summary>
		/// Gets (sets) the time alert.
		/// </summary>
        public DateTime Date { get; set; }

		/// <summary>
		/// Gets (sets) the information about the number of alerts since the last update.
		/// </summary>
        public List<AlertDelta> Deltas { get; set; }

		/// <summary>
		/// Gets (sets) the description of event which triggered the alert.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets (sets) the unique identifier of the group. Which regitered host.
		/// </summary>
        public Guid HostGroupId { get; set; }

		/// <summary>
		/// Gets (sets) the group name. Which regitered host.
		/// </summary>
		public string HostGroupName { get; set; }

		/// <summary>
		/// Gets (sets) the unique identifier of the host.
		/// </summary>
		public Guid HostId { get; set; }

		/// <summary>
		/// Gets (sets) the host level.
		/// </summary>
        public HostStates HostLevel { get; set; }

		/// <summary>
		/// Gets (sets) the host name.
		/// </summary>
		public string HostName { get; set; }

		/// <summary>
		/// Gets (sets) the unique identifier of the alert.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Gets (sets) a <see cref="System.Boolean"/> value indicating whether to find anomalies.
		/// </summary>
        public bool IsAnomaly { get; set; }

		/// <summary>
		/// Gets (sets) level alert.
		/// </summary>
        public int Level { get; set; }

		/// <summary>
		/// Gets (sets) the method monitoring.
		/// </summary>
		public MonitoringMethod Method { get; set; }

		/// <summary>
		/// Gets (sets) the unique mission identitifer, related to host.
		/// </summary>
		public Guid OrganizationId { get; set; }

		/// <summary>
		/// Gets (sets) the name mission, related to host.
		/// </summary>
		public string OrganizationDisplayName { get; set; }

		/// <summary>
		/// Gets (sets) the signature identifier.
		/// </summary>
        public string Sig { get; set; }
	}
}
