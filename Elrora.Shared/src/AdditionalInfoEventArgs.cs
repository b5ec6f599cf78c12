using System;
using System.Collections.Specialized;

namespace Elrora.Shared
{
	/// <summary>
	/// Lets a handler add information and files to the report of an exception; IsInteractive
	/// tells whether the handler may ask the user.
	/// </summary>
	public class AdditionalInfoEventArgs : EventArgs
	{
		private NameValueCollection _additionalInformation;
		private Exception _exception;
		private bool _isInteractive;
		private SecurePackageFileCollection _files = new SecurePackageFileCollection();

		public AdditionalInfoEventArgs(NameValueCollection additionalInformation, Exception exception)
		{
			_additionalInformation = additionalInformation;
			_exception = exception;
		}

		public NameValueCollection AdditionalInformation
		{
			get { return _additionalInformation; }
		}

		public Exception Exception
		{
			get { return _exception; }
		}

		public bool IsInteractive
		{
			get { return _isInteractive; }
			set { _isInteractive = value; }
		}

		public SecurePackageFileCollection Files
		{
			get { return _files; }
		}
	}
}
