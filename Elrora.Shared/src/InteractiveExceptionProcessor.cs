using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace Elrora.Shared
{
	/// <summary>
	/// Lets the AdditionalInfo handlers ask the user, then shows the exception in a message box.
	/// </summary>
	public class InteractiveExceptionProcessor : IExceptionProcessor
	{
		private bool _enabled = true;

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool IsInteractive
		{
			get { return true; }
		}

		public bool ProcessException(Exception exception, NameValueCollection additionalInformation, NameValueCollection configValues, Hashtable state)
		{
			ExceptionManager.RequestAdditionalInfo(exception, additionalInformation, state, true);
			MessageBox.Show(ExceptionManager.FormatException(exception), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}
	}
}
