/*
 * Data contract for one organization's syslog and CEF output settings. Order and the
 * lowercase-first Name on each member fix the serialized order and member names.
 */
using System;
using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
	[DataContract]
	public class CefSettings
	{
		[DataMember(Order = 1, Name = "organizationId")]
		public Guid OrganizationId { get; set; }

		[DataMember(Order = 2, Name = "isSyslogEnabled")]
		public bool IsSyslogEnabled { get; set; }

		[DataMember(Order = 3, Name = "syslogServerAddress")]
		public string SyslogServerAddress { get; set; }

		/// <summary>
		/// Port, level and sources are nullable, so each can be left unset independently of
		/// IsSyslogEnabled.
		/// </summary>
		[DataMember(Order = 4, Name = "syslogUdpPort")]
		public int? SyslogUdpPort { get; set; }

		[DataMember(Order = 5, Name = "syslogLevel")]
		public int? SyslogLevel { get; set; }

		[DataMember(Order = 6, Name = "cefSources")]
		public CefEventSources? CefSources { get; set; }
	}
}
