using VALVOLIX.Contracts.Enums;
using System;

namespace VALVOLIX.Contracts.EventArgs
{
	/// <summary>
	/// Provides data for the changing server mode.
	/// </summary>
	public class ServerModeEventArgs : System.EventArgs
	{
		/// <summary>
		/// Gets (sets) the new server mode.
		/// </summary>
		public ServerMode NewServerMode { get; set; }

		/// <summary>
		/// Gets (sets) the old server mode.
		/// </summary>
		public ServerMode OldServerMode { get; set; }
	}
}
