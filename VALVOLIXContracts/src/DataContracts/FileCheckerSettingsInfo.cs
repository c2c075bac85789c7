/*
 * Settings type shared by the Files and FileHashes sections: the base attributes plus Folders,
 * each written as a Folder element. FileLogInfo describes one watched location entirely through
 * XML attributes: path, mask, host filter and the add, change, delete, exclude and recursive
 * flags.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("FileCheckerSettings")]
    public class FileCheckerSettingsInfo : BaseSettingsInfo
    {
        [XmlArray, XmlArrayItem("Folder")]
        public List<FileLogInfo> Folders { get; set; }
    }

    [XmlRoot("FileLogInfo")]
    public class FileLogInfo
    {
        [XmlAttribute("Add")]
        public bool Add { get; set; }
        
        [XmlAttribute("Change")]
        public bool Change { get; set; }
        
        [XmlAttribute("Delete")]
        public bool Delete { get; set; }
        
        [XmlAttribute("Exclude")]
        public bool Exclude { get; set; }
        
        /// <summary>
        /// The property is named Filter but its XML attribute is HostFilter, so renaming either
        /// side changes what is read or written.
        /// </summary>
        [XmlAttribute("HostFilter")]
        public string Filter { get; set; }
        
        [XmlAttribute("Mask")]
        public string Mask { get; set; }
        
        [XmlAttribute("Path")]
        public string Path { get; set; }
        
        [XmlAttribute("Recursive")]
        public bool Recursive { get; set; }
    }
}
