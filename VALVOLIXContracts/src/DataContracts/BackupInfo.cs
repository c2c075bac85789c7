/*
 * Plain holder for a single rules path string, with no behaviour.
 */
namespace VALVOLIX.Contracts.DataContracts
{
	public class BackupInfo
	{
		public string RulesPath { get; set; }
	}
}
