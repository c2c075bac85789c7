namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Log file information.
	/// </summary>
	public class LogInfo
	{
		/// <summary>
		/// Gets (sets) uses in the identifier rule set.
		/// </summary>
		public int Count { get; set; }

		/// <summary>
		/// Gets (sets) log file in which found alert.
		/// </summary>
		public string Log { get; set; }
	}
}
