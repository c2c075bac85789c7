using System;

namespace VALVOLIX.Contracts.Exceptions
{
	/// <summary>
	/// Base of the service's own exceptions.
	/// </summary>
	public abstract class ExceptionBase : Exception
	{
		protected ExceptionBase() : base()
		{ }

		protected ExceptionBase(string message) : base(message)
		{ }
	}
}
