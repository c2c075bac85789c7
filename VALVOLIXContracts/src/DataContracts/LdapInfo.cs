using System;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// LDAP information registration agent and ViPNet connection information.
	/// </summary>
	public class LdapInfo
	{
		/// <summary>
		/// This is true only when Name has non-whitespace text.
		/// </summary>
		public bool HasLdapData { get { return !(String.IsNullOrWhiteSpace(Name)); } }

		public bool HasViPNetData
		{
			// This is true when either ViPNetName or LastViPNetUserName has text. ViPNetAddress
			// alone does not count.
			get { return !(String.IsNullOrWhiteSpace(ViPNetName) && String.IsNullOrWhiteSpace(LastViPNetUserName)); }
		}

		/// <summary>
		/// Gets (sets) the account name user last logged on in the server system.
		/// </summary>
		public string LastLoginName { get; set; }

		/// <summary>
		/// Gets (sets) the date of server system user last log in.
		/// </summary>
		public DateTime LastLogonDate { get; set; }

		/// <summary>
		/// Gets (sets) the name of the user last logged in the server system, vipnet.
		/// </summary>
		public string LastViPNetUserName { get; set; }

		/// <summary>
		/// Gets (sets) the AD-name of the host.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets (sets) the host path in the AS.
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// Gets (sets) the VipNet address computer.
		/// </summary>
		public string ViPNetAddress { get; set; }

		/// <summary>
		/// Get (sets) the name computer in VipNet.
		/// </summary>
		public string ViPNetName { get; set; }
	}
}
