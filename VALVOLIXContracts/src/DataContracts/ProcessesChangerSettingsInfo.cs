/*
 * Process section: the base attributes plus an Exclude flag and a Mask, both written as XML
 * attributes.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("ProcessesChangerSettings")]
    public class ProcessesChangerSettingsInfo : BaseSettingsInfo
    {
        [XmlAttribute("Exclude")]
        public bool Exclude { get; set; }
        
        [XmlAttribute("Mask")]
		public string Mask { get; set; }
    }
}
