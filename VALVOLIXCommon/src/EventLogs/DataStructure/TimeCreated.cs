/*
 * Carries the SystemTime attribute of TimeCreated as unparsed text.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Common.EventLogs.DataStructure
{
    [XmlRoot]
    public class TimeCreated
    {
        [XmlAttribute]
        public string SystemTime { get; set; }
    }
}
