/*
 * Loads and saves the agent configuration as XML through XmlTools; any exception is logged and
 * becomes null from Load or false from Save.
 */
namespace VALVOLIX.Analyzer.Parsers.Implementations
{
	using System;


	using Helpers.Utils.Xml;

	using VALVOLIX.Contracts.DataContracts;

	using NLog;

	public class AgentConfigParser : IAgentConfigParser
	{
		private readonly Logger log = LogManager.GetLogger(typeof(AgentConfigParser).ToString());

		public AgentConfigInfo Load(string filepath)
		{
			try
			{
				// Every failure inside this call reaches callers only as a null result.
				return XmlTools.DeserializeFromFile<AgentConfigInfo>(filepath);
			}
			catch (Exception ex)
			{
				log.Error(ex);
				return null;
			}
		}

		public bool Save(string filepath, AgentConfigInfo agentConfig)
		{
			try
			{
				return XmlTools.SafeSerializeToFile(agentConfig, filepath);
			}
			catch (Exception ex)
			{
				log.Error(ex);
				return false;
			}
		}
	}
}
