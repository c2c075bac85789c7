/*
 * Linux part of the agent configuration: file checks, file hashes and local log file settings.
 */
namespace VALVOLIX.Contracts.DataContracts
{
	public class LinuxConfigInfo
	{
		public FileCheckerSettingsInfo FileHashes { get; set; }

		public FileCheckerSettingsInfo Files { get; set; }

		public LinuxLogSettingsInfo LocalFiles { get; set; }
	}
}
