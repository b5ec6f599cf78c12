using System;

namespace Elrora.Shared
{
	/// <summary>
	/// Carries the address that a <see cref="UrlEventHandler"/> event is about.
	/// </summary>
	public class UrlEventArgs : EventArgs
	{
		private string _url;

		public UrlEventArgs(string url)
		{
			_url = url;
		}

		public string Url
		{
			get { return _url; }
		}
	}
}
