/*
 * Base for the settings sections: Enabled, Level and Period are written as XML attributes on each
 * section's own element.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
	public class BaseSettingsInfo : ObjectBase
	{
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }
        
        [XmlAttribute("Level")]
        public int Level { get; set; }

        [XmlAttribute("Period")]
        public int Period { get; set; }
	}
}
