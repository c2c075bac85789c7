using VALVOLIX.Contracts.DataContracts;
using System;

namespace VALVOLIX.Contracts.EventArgs
{
	/// <summary>
	/// Provides data for the host alert collection.
	/// </summary>
	public class HostAlertCollectionEventArgs : System.EventArgs
	{
		/// <summary>
		/// Gets (sets) the id collection of mission for collection alert notification.
		/// </summary>
		public Guid[] OrganizationIds { get; set; }
	}
}
