/*
 * Registry key settings in two shapes: RegistryCheckerSettingsInfo for XmlSerializer and
 * RegistryChangeCheckerSettingsInfo for the data contract serializer. Both hold a list of
 * RegistryKeyInfo key and mask pairs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("RegistryCheckerSettings")]
    public class RegistryCheckerSettingsInfo : BaseSettingsInfo
    {
        /// <summary>
        /// Written as a Keys element with one Key child element per entry, each carrying Key and
        /// Mask attributes.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Key")]
        public List<RegistryKeyInfo> Keys { get; set; }
    }

    [DataContract(Name = "RegistryChange")]
    public class RegistryChangeCheckerSettingsInfo : BaseSettingsInfo
    {
        [DataMember]
        public List<RegistryKeyInfo> Keys { get; set; }
    }

    public class RegistryKeyInfo
    {
        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("Mask")]
        public string Mask { get; set; }
    }


}
