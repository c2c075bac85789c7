/*
 * Declares loading an AgentConfigInfo from a file path and saving one back.
 */
using VALVOLIX.Contracts.DataContracts;

namespace VALVOLIX.Analyzer.Parsers
{
    public interface IAgentConfigParser
    {
        AgentConfigInfo Load(string filepath);
        bool Save(string filepath, AgentConfigInfo settings);
    }
}
