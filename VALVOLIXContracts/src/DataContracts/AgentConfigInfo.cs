/*
 * Maps the agent configuration to and from an AgentConfig XML document. Each monitoring section is
 * its own settings object and becomes a child element; most derive from BaseSettingsInfo and so
 * carry its attributes. Files and FileHashes share the FileCheckerSettingsInfo type but are
 * written under separate element names. The Linux part is written as a lowercase linux element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VALVOLIX.Contracts.DataContracts
{
    [XmlRoot("AgentConfig")]
    public class AgentConfigInfo : ObjectBase
    {
        [XmlElement]
		public NetAgentSettingsInfo NetAgent { get; set; }

        [XmlElement]
		public EventLogSettingsInfo EventLog { get; set; }

        [XmlElement]
		public CustomLogSettingsInfo CustomLog { get; set; }

        [XmlElement]
		public CommandSettingsInfo Commands { get; set; }

        /// <summary>
        /// Written as a DisabledDecoders element with one D child per name; DisabledRules below
        /// uses R children for its integers.
        /// </summary>
        [XmlArrayItem("D")]
		public List<string> DisabledDecoders { get; set; }

        [XmlArrayItem("R")]
		public List<int> DisabledRules { get; set; }

        [XmlElement]
		public RegistryCheckerSettingsInfo Registry { get; set; }

        [XmlElement]
		public FileCheckerSettingsInfo Files { get; set; }

        [XmlElement]
		public FileCheckerSettingsInfo FileHashes { get; set; }

        [XmlElement]
		public BaseSettingsInfo InstallApp { get; set; }

        [XmlElement]
		public ProcessesChangerSettingsInfo Processes { get; set; }

        [XmlElement]
		public RegistryChangeCheckerSettingsInfo RegistryChange { get; set; }

        [XmlElement]
		public bool IsLocalRulesEnabled { get; set; }

        [XmlElement]
		public bool IsDecodersEnabled { get; set; }

		[XmlElement]
		public string Name { get; set; }

		[XmlElement("linux")]
		public LinuxConfigInfo Linux {get;set;}
    }
}
