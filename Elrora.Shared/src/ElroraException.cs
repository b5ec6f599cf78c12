using System;

namespace Elrora.Shared
{
	/// <summary>
	/// An error of this library, raised with the key of its message, such as "E_ValueNotSet". The
	/// message is the key's text in the library's own string resources, or the key itself when
	/// there is none.
	/// </summary>
	public class ElroraException : Exception
	{
		public ElroraException(string messageKey) : base(SR.GetString(messageKey))
		{
		}
	}
}
