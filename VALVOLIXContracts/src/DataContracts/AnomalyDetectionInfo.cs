using VALVOLIX.Contracts.Agent;
using System;
using System.Collections.Generic;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Information about the anomaly.
	/// </summary>
	public class AnomalyDetectionInfo
	{
		/// <summary>
		/// Gets (sets) the date the anomaly is end.
		/// </summary>
        public DateTime? EndTime { get; set; }

		/// <summary>
		/// Gets (sets) the unique identifier anomaly.
		/// </summary>
        public Guid Id { get; set; }

		/// <summary>
		/// Gets (sets) the monitoring method, which found the anomaly.
		/// </summary>
        public MonitoringMethod Method { get; set; }

		/// <summary>
		/// Gets (sets) the unique organization identifier, which found the anomaly.
		/// </summary>
        public Guid OrganizationId { get; set; }

		/// <summary>
		/// Gets (sets) the organization name, which found the anomaly.
		/// </summary>
        public string OrganizationName { get; set; }

        /// <summary>
        /// This list is filled by ParseSigs.
        /// </summary>
        public List<int> Sigs { get; set; }

		/// <summary>
		/// Gets (sets) the date the anomaly is start.
		/// </summary>
        public DateTime? StartTime { get; set; }

		/// <summary>
		/// Parse signature to list.
		/// </summary>
		public void ParseSigs(string sigs)
		{
			// Sigs is replaced on every call, so values from an earlier parse are dropped.
			Sigs = new List<int>();

			try
        {
                // Entries that are not integers are skipped. For example, "10, x,20" gives 10 and
                // 20. A null string throws inside the try, and the exception is swallowed, leaving
                // Sigs empty.
                foreach (var sigStr in sigs.Split(','))
                {
				int sigValue;
                    if(Int32.TryParse(sigStr.Trim(),out sigValue))
                        Sigs.Add(sigValue);
                }
            }
			catch
			{
			}
		}
	}
}
