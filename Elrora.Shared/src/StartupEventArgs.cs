using System;

namespace Elrora.Shared
{
	/// <summary>
	/// Arguments of a <see cref="StartupEventHandler"/> event.
	/// </summary>
	public class StartupEventArgs : EventArgs
	{
	}
}
