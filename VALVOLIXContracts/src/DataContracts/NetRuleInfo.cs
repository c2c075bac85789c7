namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Network rule information.
	/// </summary>
	public class NetRuleInfo
	{
		/// <summary>
		/// Gets (sets) the rule level.
		/// </summary>
		public int Level { get; set; }

		/// <summary>
		/// Gets (sets) the rule message.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets (sets) the rule signature identifier.
		/// </summary>
		public int Sid { get; set; }

		/// <summary>
		/// Gets (sets) the rule text.
		/// </summary>
		public string Text { get; set; }
	}
}
