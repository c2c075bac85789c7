namespace VALVOLIX.Analyzer.Parsers.Implementations
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Xml.Serialization;

	using Ionic.Zip;

	using VALVOLIX.Common.Abstract.Parsers;
	using VALVOLIX.Contracts.DataContracts;

	using NLog;

	/// <summary>
	/// Reads rules.conf from a rule-pack zip into RulesConfig.
	/// </summary>
	public class RulePackParser : IRulePackParser
	{
		private const string RulesConfFileName = "rules.conf";

		private readonly Logger log = LogManager.GetLogger(typeof(RulePackParser).ToString());

		/// <summary>
		/// A pack without rules.conf, or one that cannot be read, gives null; that is logged as an
		/// error only when the file is required.
		/// </summary>
		public RulesConfig GetRulesConfig(string path, bool isRequired)
		{
			try
			{
				using (var zip = ZipFile.Read(path))
				{
					var entry = zip.Entries.FirstOrDefault(x => string.Equals(Path.GetFileName(x.FileName), RulesConfFileName, StringComparison.OrdinalIgnoreCase));
					if (entry == null)
					{
						throw new FileNotFoundException(RulesConfFileName + " is not in the rule pack.", path);
					}

					using (var stream = entry.OpenReader())
					{
						return (RulesConfig)new XmlSerializer(typeof(RulesConfig)).Deserialize(stream);
					}
				}
			}
			catch (Exception ex)
			{
				if (isRequired)
				{
					this.log.Error(ex);
				}
				else
				{
					this.log.Debug(ex.Message);
				}

				return null;
			}
		}
	}
}
