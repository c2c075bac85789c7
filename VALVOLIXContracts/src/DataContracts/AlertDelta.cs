using System;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Alert information, related to host.
	/// </summary>
	public class AlertDelta
	{
		/// <summary>
		/// Gets (sets) date/time alert which occured by the host.
		/// </summary>
        public DateTime Date { get; set; }

		/// <summary>
		/// Gets (sets) new alert count since previous update.
		/// </summary>
        public int NewCount { get; set; }

		/// <summary>
		/// Gets (sets) total alert count.
		/// </summary>
        public int TotalCount { get; set; }

		/// <summary>
		/// The output shows the date, the time, TotalCount and then "+ NewCount". For example,
		/// TotalCount 12 and NewCount 3 end in "12 + 3". Current culture formats apply.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} {1} {2} + {3}",
			  Date.ToShortDateString(), Date.ToLongTimeString(), TotalCount, NewCount);
		}
	}
}
