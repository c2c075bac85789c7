using System;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Information holder for valvolix user identification.
	/// </summary>
	public class LogonInfo
	{
		/// <summary>
		/// Gets (sets) connection identifier.
		/// </summary>
		public string ConnectionId { get; set; }

		/// <summary>
		/// Gets (sets) server machine name.
		/// </summary>
		public string ServerMachineName { get; set; }

		/// <summary>
		/// Gets (sets) system organization identifier.
		/// </summary>
		public Guid SystemOrganizationId { get; set; }        
		
		/// <summary>
		/// Gets (sets) user info.
		/// </summary>
		public UserInfo UserData { get; set; }
	}
}
