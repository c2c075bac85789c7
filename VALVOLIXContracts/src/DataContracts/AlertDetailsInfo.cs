using VALVOLIX.Contracts.Agent;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Rule details informationf which triggered the alert.
	/// </summary>
	public class AlertDetailsInfo
	{
		/// <summary>
		/// Gets (sets) unique identifier alert.
		/// </summary>
		public int AlertId { get; set; }

		/// <summary>
		/// Gets (sets) the category of monitoring.
		/// </summary>
        public AlertCategory Category { get; set; }

		/// <summary>
		/// Gets (sets) comments for the rule which triggered the alert.
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// Gets (sets) log or file name.
		/// </summary>
		public string Filename { get; set; }

		/// <summary>
		/// Gets (sets) grouped alert.
		/// </summary>
		public string Groups { get; set; }

		/// <summary>
		/// Gets (sets) level alert.
		/// </summary>
		public string Level { get; set; }

		/// <summary>
		/// Gets (sets) text mask that used to detect alert.
		/// </summary>
		public string Match { get; set; }

		/// <summary>
		/// Gets (sets) string of regular expressions.
		/// </summary>
		public string Regex { get; set; }

		/// <summary>
		/// Gets (sets) version rule set for which the alert was triggered by.
		/// </summary>
		public int RuleVersion { get; set; }

		/// <summary>
		/// Gets (sets) signature identifier alert.
		/// </summary>
		public string SigId { get; set; }

		/// <summary>
		/// Gets (sets) the string message about alert.
		/// </summary>
		public string SubSystem { get; set; }
	}
}
