using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;

namespace Elrora.Shared
{
	/// <summary>
	/// The processor used where the configuration names no type: writes the exception and its
	/// additional information to the trace listeners as an error.
	/// </summary>
	public class DefaultExceptionProcessor : IExceptionProcessor
	{
		private bool _enabled = true;

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool IsInteractive
		{
			get { return false; }
		}

		public bool ProcessException(Exception exception, NameValueCollection additionalInformation, NameValueCollection configValues, Hashtable state)
		{
			StringBuilder sb = new StringBuilder(ExceptionManager.FormatException(exception));
			foreach (string key in additionalInformation.AllKeys)
			{
				sb.Append(Environment.NewLine);
				sb.AppendFormat("{0}: {1}", key, additionalInformation[key]);
			}
			Trace.TraceError(sb.ToString());
			return false;
		}
	}
}
