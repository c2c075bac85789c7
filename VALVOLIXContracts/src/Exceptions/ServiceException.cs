/*
 * Exception type derived from ExceptionBase, offering a parameterless constructor and a message
 * constructor.
 */
namespace VALVOLIX.Contracts.Exceptions
{
	public class ServiceException : ExceptionBase
	{
		public ServiceException() : base()
		{ }

		public ServiceException(string message) : base(message)
		{ }
	}
}
