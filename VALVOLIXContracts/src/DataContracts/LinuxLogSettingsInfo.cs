/*
 * Linux log section: the base attributes plus a public Info field of LinuxLogFileInfo entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("LinuxCustomLogSettings")]
	public class LinuxLogSettingsInfo : BaseSettingsInfo
	{
		public List<LinuxLogFileInfo> Info; 
	}
}
