/*
 * Loads and saves AgentSettings as XML through the XmlTools helpers. Load adds no error handling
 * of its own, and Save returns the helper's success flag.
 */
using Helpers.Utils.Xml;

namespace VALVOLIX.Agent.Settings.Implementations
{
    public class AgentSettingsParser
    {
        public AgentSettings Load(string filepath)
        {
            return XmlTools.DeserializeFromFile<AgentSettings>(filepath);
        }

        public bool Save(AgentSettings agentSettings, string filepath)
        {
            return XmlTools.SafeSerializeToFile(agentSettings, filepath);
        }
    }
}
