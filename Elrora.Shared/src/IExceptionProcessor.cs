using System;
using System.Collections;
using System.Collections.Specialized;

namespace Elrora.Shared
{
	/// <summary>
	/// A processor that ExceptionManager hands each exception to, with the additional information,
	/// the processor's own configuration values and the state shared by the processors of one call.
	/// Returns true when the exception should be rethrown.
	/// </summary>
	public interface IExceptionProcessor
	{
		bool Enabled { get; set; }
		bool IsInteractive { get; }
		bool ProcessException(Exception exception, NameValueCollection additionalInformation, NameValueCollection configValues, Hashtable state);
	}
}
