/*
 * Event log section: the base attributes, an HoursBefore attribute, and the log names written as
 * Key children of a Logs element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("EventLogSettings")]
    public class EventLogSettingsInfo : BaseSettingsInfo
    {
        [XmlAttribute("HoursBefore")]
		public int HoursBefore { get; set; }

        [XmlArray,XmlArrayItem("Key")]
		public List<string> Logs { get; set; }
    }
}
