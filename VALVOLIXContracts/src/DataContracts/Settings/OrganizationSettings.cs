/*
 * Per-organization syslog and CEF settings stored as XML rooted at organization-settings, with
 * kebab-case element names; missing elements leave 0, false or null.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts.Settings
{
    [XmlRoot("organization-settings")]
    public sealed class OrganizationSettings
    {
        [XmlElement("syslog-server-address")]
        public string SyslogServerAddress { get; set; }

        [XmlElement("syslog-udp-port")]
        public int SyslogUdpPort { get; set; }

        /// <summary>
        /// Kept as an int; SettingsInfo exposes the same name as the CefEventSources enum.
        /// </summary>
        [XmlElement("cef-sources")]
        public int CefSources { get; set; }

        [XmlElement("is-syslog-enabled")]
        public bool IsSyslogEnabled { get; set; }        

        [XmlElement("syslog-level")]
        public int SyslogLevel { get; set; }        
    }
}
