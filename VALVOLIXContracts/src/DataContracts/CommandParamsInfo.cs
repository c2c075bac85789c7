/*
 * One command entry: the command string is written as XML attribute Text, together with the Delta
 * and Mask attributes.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    public class CommandParamsInfo : ObjectBase
    {
        [XmlAttribute("Text")]
		public string Command { get; set; }
        
        [XmlAttribute("Delta")]
		public bool Delta { get; set; }

        [XmlAttribute("Mask")]
		public string Mask { get; set; }
    }
}
