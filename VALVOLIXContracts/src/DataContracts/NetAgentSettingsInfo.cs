/*
 * Net agent section, with nothing beyond the inherited Enabled, Level and Period attributes.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("NetAgentSettings")]
    public class NetAgentSettingsInfo : BaseSettingsInfo
    {
    }
}
