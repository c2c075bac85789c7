/*
 * Deserialization root: the Data children of EventData become the Data array, alongside the System
 * section.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Common.EventLogs.DataStructure
{
    [XmlRoot]
    public class Event
    {
        [XmlArray("EventData")]
        [XmlArrayItem("Data")]
        public Data[] Data { get; set; }

        [XmlElement]
        public System System { get; set; }
    }
}
