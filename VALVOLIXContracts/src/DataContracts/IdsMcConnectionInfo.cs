using VALVOLIX.Contracts.Enums;
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Represent the information of IDS-MC connection.
	/// </summary>
	[DataContract]
	public class IdsMcConnectionInfo
	{
		/// <summary>
		/// Gets (sets) the connection status between IDS-HS and IDS-MC.
		/// </summary>
		[DataMember]
		public IdsMcConnectionStatus ConnectionStatus { get; set; }

		/// <summary>
		/// Gets (sets) the unique identifier of IDS-HS.
		/// </summary>
		[DataMember]
		public string ValvoLixServerId { get; set; }

		/// <summary>
		/// Gets (sets) the date of IDS-MC last activity.
		/// </summary>
		[DataMember]
		public DateTime? IdsMcLastActivity { get; set; }

		/// <summary>
		/// Gets (sets) the date request by IDS-MC.
		/// </summary>
		[DataMember]
		public DateTime RequestTime { get; set; }
	}
}
