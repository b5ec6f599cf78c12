using System;

namespace Elrora.Shared
{
	/// <summary>
	/// Arguments of <see cref="IObjectChange.Changed"/>; the sender is the object that changed.
	/// </summary>
	public class ObjectChangeEventArgs : EventArgs
	{
	}
}
