using System.Collections;

namespace Elrora.Shared
{
	/// <summary>
	/// The exceptionManagement configuration section as ExceptionManager.Create reads it;
	/// the processors are ProcessorConfigSettings by key.
	/// </summary>
	internal class ExceptionConfigSettings
	{
		internal bool _enabled = true;
		internal bool _debugMode;
		internal bool _getScreenShot;
		internal Hashtable _processors = new Hashtable();
	}
}
