/*
 * Binds one named EventData entry: the Name attribute, with the element text as Content.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Common.EventLogs.DataStructure
{
    [XmlRoot]
    public class Data
    {
        [XmlText]
        public string Content { get; set; }
    
        [XmlAttribute]
        public string Name { get; set; }
    }
}
