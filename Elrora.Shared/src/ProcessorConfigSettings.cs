using System;
using System.Collections.Specialized;

namespace Elrora.Shared
{
	/// <summary>
	/// One processor element of the exceptionManagement section: its key, type, the processor
	/// made from it, and its other attributes as configuration values.
	/// </summary>
	internal class ProcessorConfigSettings
	{
		internal string _key;
		internal bool _enabled = true;
		internal bool _getScreenShot;
		internal Type _type;
		internal IExceptionProcessor _processor;
		internal NameValueCollection _configValues = new NameValueCollection();
	}
}
