using System;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Information LDAP in registration agent.
	/// </summary>
	public class LdapImportInfo
	{
		/// <summary>
		/// Gets (sets) the server name for which the agent is installed.
		/// </summary>
		public string ComputerName { get; set; }

		/// <summary>
		/// Gets (sets) the group name.
		/// </summary>
		public string Group { get; set; }

		/// <summary>
		/// Gets (sets) the identifier of the host.
		/// </summary>
		public Guid HostId { get; set; }

		/// <summary>
		/// Gets (sets) the server login account.
		/// </summary>
		public string UserLogin { get; set; }

		/// <summary>
		/// Gets (sets) the name of the user logged on the account in the server system.
		/// </summary>
		public string UserName { get; set; }
	}
}
