// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Shared
{
	using System.Collections.Generic;

	/// <summary>
	/// A list of sub-objects that passes on their changes and disposes them with itself.
	/// </summary>
	[System.Serializable]
	public class SubObjectsCollection<T> : SubObjectBase, IEnumerable<T> where T : SubObjectBase
	{
		private readonly List<T> items = new List<T>();

		/// <summary>
		/// The number of items.
		/// </summary>
		public int Count
		{
			get { return this.items.Count; }
		}

		/// <summary>
		/// The items, for disposal, deserialization and writing.
		/// </summary>
		protected override IEnumerable<SubObjectBase> SubObjects
		{
			get { return this.items; }
		}

		/// <summary>
		/// Adds an item and listens to its changes.
		/// </summary>
		public virtual void Add( T item )
		{
			this.items.Add( item );
			item.SubObjectPropChanged += this.SubObjectPropChangeHandler;
		}

		/// <summary>
		/// Copies the items into an array of any type they convert to, from the index on.
		/// </summary>
		public void CopyTo( System.Array array, int index )
		{
			( (System.Collections.ICollection)this.items ).CopyTo( array, index );
		}

		/// <summary>
		/// Whether there are items to write.
		/// </summary>
		public override bool ShouldSerialize()
		{
			return this.items.Count > 0 || base.ShouldSerialize();
		}

		/// <summary>
		/// Enumerates the items in the order they were added.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
