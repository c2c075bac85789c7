/*
 * Command section: the base attributes plus a Commands list whose entries are written as Command
 * child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("CommandSettings")]
    public class CommandSettingsInfo : BaseSettingsInfo
    {
        [XmlArray, XmlArrayItem("Command")]
        public List<CommandParamsInfo> Commands { get; set; }
    }
}
