/*
 * XML descriptor for a rules package: creation date, file name, and server and agent version
 * strings.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("RulesConfig")]
    public class RulesConfig
    {
        private const string DateTimeFormat = "yyyyMMddTHHmmss";

        [XmlIgnore]
        public DateTime CreationDate { get; set; }

        [XmlElement("Date")]
        public string CreationDateValue
        {
            // CreationDate goes to XML as a Date element in the fixed invariant form
            // yyyyMMddTHHmmss; for example, a time of 08:05:09 becomes the suffix T080509.
            get { return CreationDate.ToString(DateTimeFormat, CultureInfo.InvariantCulture); }
            // ParseExact throws on any other layout, so a malformed Date element fails
            // deserialization; the parsed value has an unspecified DateTimeKind.
            set { CreationDate = DateTime.ParseExact(value, DateTimeFormat, CultureInfo.InvariantCulture); }
        }

        [XmlElement("Name")]
        public string FileName { get; set; }

        [XmlElement("ServerVersion")]
        public string ServerVersion { get; set; }

        [XmlElement("AgentVersion")]
        public string AgentVersion { get; set; }
    }
}
