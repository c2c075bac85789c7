using System;
namespace VALVOLIX.Contracts.Exceptions
{
	/// <summary>
	/// Exception occured when no authentication or authentication timeout.
	/// HTTP status is 401.
	/// </summary>
	public sealed class AuthenticationException : ExceptionBase
	{
		/// <summary>
		/// Only a message constructor exists, so every throw must supply a message.
		/// </summary>
		public AuthenticationException(string message) : base(message)
		{
		}
	}
}
