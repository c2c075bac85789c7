using System;

namespace VALVOLIX.Contracts.DataContracts
{
	/// <summary>
	/// Information about host without various data.
	/// </summary>
	public class HostInfoLite
	{
		/// <summary>
		/// Gets (sets) group identifier.
		/// </summary>
		public Guid GroupId { get; set; }

		/// <summary>
		/// Gets (sets) Host identifier.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// Gets (sets) Host name.
		/// </summary>
		public string Name { get; set; }
	}
}
