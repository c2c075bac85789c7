/*
 * Maps the System section. EventId binds the "EventID" element and stays a string, so IDs are
 * compared as text.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Common.EventLogs.DataStructure
{
    [XmlRoot]
    public class System
    {
        [XmlElement("EventID")]
        public string EventId { get; set; }
        [XmlElement]
        public TimeCreated TimeCreated { get; set; }

        [XmlElement]
        public string Computer { get; set; }

        [XmlElement]
        public string Channel { get; set; }
    }
}
