using System.Collections.Generic;
using System.Runtime.Serialization;
using System;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Represents information about notifications.
	/// </summary>
	[DataContract]
	public class NotificationInfo
	{
		/// <summary>
		/// Gets (sets) information about notification contact (e-mail or phone number).
		/// </summary>
		[DataMember(Order = 2)]
		public string Contact { get; set; }

		/// <summary>
		/// Gets (sets) information about groups.
		/// </summary>
		[DataMember(Order = 4)]
		public List<GroupInfo> Groups { get; set; }

		/// <summary>
		/// Gets (sets) a unique identifier for notification.
		/// </summary>
		[DataMember(Order = 1)]
		public int Id { get; set; }

		/// <summary>
		/// Gets (sets) the alert levels.
		/// </summary>
		[DataMember(Order = 5)]
		public AlertLevels Levels { get; set; }

		/// <summary>
		/// Gets (sets) a unique identifier of the organization.
		/// </summary>
		[DataMember(Order = 6)]
		public Guid OrganizationId { get; set; }

		/// <summary>
		/// Gets (sets) a type of notification.
		/// </summary>
		[DataMember(Order = 3)]
		public NotificationTypes Type { get; set; }
	}
}
