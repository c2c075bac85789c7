/*
 * One Linux log file entry, written as element lf. Format and path use the short attribute names f
 * and p. Mask, host filter and the add, delete, change, recursive and exclude flags use the same
 * attribute names as FileLogInfo.
 */
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("lf")]
	public class LinuxLogFileInfo
	{
		[XmlAttribute("f")]
		public string Format { get; set; }

		[XmlAttribute("p")]
		public string Path { get; set; }

		[XmlAttribute("Mask")]
		public string Mask { get; set; }

		[XmlAttribute("HostFilter")]
		public string Filter { get; set; }

		[XmlAttribute("Add")]
		public bool Add { get; set; }

		[XmlAttribute("Delete")]
		public bool Delete { get; set; }

		[XmlAttribute("Change")]
		public bool Change { get; set; }

		[XmlAttribute("Recursive")]
		public bool Recursive { get; set; }

		[XmlAttribute("Exclude")]
		public bool Exclude { get; set; }
	}
}
