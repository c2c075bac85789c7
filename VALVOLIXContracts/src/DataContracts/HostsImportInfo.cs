/*
 * Carries host import options, the LDAP and ViPNet entries, a license limit and counts of new
 * hosts and groups.
 */
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts
{
	public class HostsImportInfo
	{
		public bool ImportUsers { get; set; }

		public List<LdapImportInfo> LdapInfos { get; set; }

		public int LicenseLimit { get; set; }

		public bool MoveAgentToGroups { get; set; }

		public int NewGroups { get; set; }

		public int NewHosts { get; set; }

		public bool UseLdap { get; set; }

		public List<ViPNetImportInfo> ViPNetInfos { get; set; }

		/// <summary>
		/// Creates no lists, so LdapInfos and ViPNetInfos stay null until they are assigned.
		/// </summary>
		public HostsImportInfo()
		{

		}
	}
}
