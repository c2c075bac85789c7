/*
 * Custom log section: the base attributes plus a public Info field of FileLogInfo entries, which
 * XmlSerializer writes like a property.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("CustomLogSettings")]
    public class CustomLogSettingsInfo : BaseSettingsInfo
    {
        public List<FileLogInfo> Info;
    }
}
