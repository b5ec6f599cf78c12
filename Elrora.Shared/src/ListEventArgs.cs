using System;

namespace Elrora.Shared
{
	/// <summary>
	/// Carries the list item that a <see cref="ListEventHandler{T}"/> event is about.
	/// </summary>
	public class ListEventArgs<T> : EventArgs
	{
		private T _item;

		public ListEventArgs(T item)
		{
			_item = item;
		}

		public T Item
		{
			get { return _item; }
		}
	}
}
