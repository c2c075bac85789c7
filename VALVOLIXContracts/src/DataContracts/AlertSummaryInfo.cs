namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Alert summury information.
	/// </summary>
	public class AlertSummaryInfo
	{
		/// <summary>
		/// Gets (sets) the host level.
		/// </summary>
        public HostStates HostLevel { get; set; }

		/// <summary>
		/// Gets (sets) last period count alert with host level.
		/// </summary>
        public int LastPeriod { get; set; }

		/// <summary>
		/// Gets (sets) alert level.
		/// </summary>
        public int Level { get; set; }

		/// <summary>
		/// Gets (sets) total count alert with host level.
		/// </summary>
        public int Total { get; set; }
	}
}
