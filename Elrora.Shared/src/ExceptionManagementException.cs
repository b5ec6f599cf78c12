using System;

namespace Elrora.Shared
{
	/// <summary>
	/// Thrown when ExceptionManager fails while processing an exception; the failure is the inner exception.
	/// </summary>
	public class ExceptionManagementException : Exception
	{
		public ExceptionManagementException(Exception exception, Exception innerException)
			: base(SR.GetString("E_ExceptionManagementFailed", exception.GetType().FullName, exception.Message), innerException)
		{
		}
	}
}
