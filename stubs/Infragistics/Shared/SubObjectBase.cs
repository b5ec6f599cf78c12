// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Shared
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// An object owned by another that tells its owner of each change to its properties and
	/// passes on the changes of the sub-objects it owns.
	/// </summary>
	[System.Serializable]
	public abstract class SubObjectBase : System.IDisposable
	{
		[System.NonSerialized]
		private bool disposed;
		private object tag;

		/// <summary>
		/// Raised when a property of this object or of one of its sub-objects changes.
		/// </summary>
		[field: System.NonSerialized]
		public event PropChangeEventHandler SubObjectPropChanged;

		/// <summary>
		/// Any object the user keeps with this one.
		/// </summary>
		public object Tag
		{
			get { return this.tag; }
			set { this.tag = value; }
		}

		/// <summary>
		/// Whether <see cref="Dispose"/> has run.
		/// </summary>
		public bool Disposed
		{
			get { return this.disposed; }
		}

		/// <summary>
		/// The sub-objects this object has created: they are disposed with it, their changes are
		/// listened to again after deserialization, and they are written when they hold values.
		/// </summary>
		protected virtual IEnumerable<SubObjectBase> SubObjects
		{
			get { return new SubObjectBase[0]; }
		}

		/// <summary>
		/// Disposes the object once.
		/// </summary>
		public void Dispose()
		{
			if ( this.disposed )
				return;

			this.disposed = true;
			this.OnDispose();
		}

		/// <summary>
		/// Disposes the sub-objects and lets go of the listeners.
		/// </summary>
		protected virtual void OnDispose()
		{
			foreach ( SubObjectBase subObject in this.SubObjects )
			{
				if ( subObject != null )
					subObject.Dispose();
			}

			this.SubObjectPropChanged = null;
		}

		/// <summary>
		/// Whether the object holds a value worth writing: a tag, or a sub-object that does.
		/// </summary>
		public virtual bool ShouldSerialize()
		{
			if ( this.tag != null )
				return true;

			foreach ( SubObjectBase subObject in this.SubObjects )
			{
				if ( subObject != null && subObject.ShouldSerialize() )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Writes the tag, when there is one that can be serialized.
		/// </summary>
		protected void SerializeTag( SerializationInfo info )
		{
			if ( this.tag != null && this.tag.GetType().IsSerializable )
				Serialization.Utils.SerializeProperty( info, "Tag", this.tag );
		}

		/// <summary>
		/// The handler hooked to the SubObjectPropChanged event of each sub-object.
		/// </summary>
		protected void SubObjectPropChangeHandler( PropChangeInfo propChange )
		{
			this.OnSubObjectPropChanged( propChange );
		}

		/// <summary>
		/// Called when a sub-object changes: passes the change on under the same property id.
		/// </summary>
		protected virtual void OnSubObjectPropChanged( PropChangeInfo propChange )
		{
			this.NotifyPropChange( propChange.PropId, propChange );
		}

		/// <summary>
		/// Tells the listeners that a property of this object changed, or, with a trigger, that the
		/// change started in a sub-object.
		/// </summary>
		protected void NotifyPropChange( System.Enum propId, PropChangeInfo trigger = null )
		{
			PropChangeEventHandler handler = this.SubObjectPropChanged;

			if ( handler != null )
				handler( new PropChangeInfo( this, propId, trigger ) );
		}

		/// <summary>
		/// Creates a sub-object on first use and listens to its changes.
		/// </summary>
		protected T GetSubObject<T>( ref T subObject, System.Func<T> create ) where T : SubObjectBase
		{
			if ( subObject == null )
			{
				subObject = create();
				subObject.SubObjectPropChanged += this.SubObjectPropChangeHandler;
			}

			return subObject;
		}

		[OnDeserialized]
		private void RestoreSubObjectHandlers( StreamingContext context )
		{
			foreach ( SubObjectBase subObject in this.SubObjects )
			{
				if ( subObject != null )
					subObject.SubObjectPropChanged += this.SubObjectPropChangeHandler;
			}
		}
	}
}
