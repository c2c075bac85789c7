using VALVOLIX.Contracts.Enums;
using System;

namespace VALVOLIX.Contracts.EventArgs
{
	/// <summary>
	/// Provides data for the force logout processing.
	/// </summary>
	public class ForceLogoutEventArgs : System.EventArgs
	{
		/// <summary>
		/// Gets (sets) force logout type.
		/// </summary>
		public ForceLogoutType ForceType { get; set; }
	}
}
