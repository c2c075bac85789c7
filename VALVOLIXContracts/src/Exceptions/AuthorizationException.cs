namespace VALVOLIX.Contracts.Exceptions
{
	/// <summary>
	/// Exception occured when user doesn't have access to the resource.
	/// HTTP status is 403.
	/// </summary>
	public sealed class AuthorizationException : ExceptionBase
	{
		/// <summary>
		/// Only a message constructor exists, so every throw must supply a message.
		/// </summary>
		public AuthorizationException(string mesaage)
			: base(mesaage)
		{ }

	}
}
