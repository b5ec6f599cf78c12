// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Shared
{
	/// <summary>
	/// Handles the change of a property of a sub-object.
	/// </summary>
	public delegate void PropChangeEventHandler( PropChangeInfo propChange );

	/// <summary>
	/// One change: the object that reports it, the property that changed, and the change in a
	/// sub-object that caused it, if any.
	/// </summary>
	public class PropChangeInfo
	{
		private readonly object source;
		private readonly System.Enum propId;
		private readonly PropChangeInfo trigger;

		/// <summary>
		/// Creates the report of a change.
		/// </summary>
		public PropChangeInfo( object source, System.Enum propId, PropChangeInfo trigger )
		{
			this.source = source;
			this.propId = propId;
			this.trigger = trigger;
		}

		/// <summary>
		/// The object that reports the change.
		/// </summary>
		public object Source
		{
			get { return this.source; }
		}

		/// <summary>
		/// The property of the source that changed.
		/// </summary>
		public System.Enum PropId
		{
			get { return this.propId; }
		}

		/// <summary>
		/// The change in a sub-object that caused this one; null when the source itself changed.
		/// </summary>
		public PropChangeInfo Trigger
		{
			get { return this.trigger; }
		}
	}
}
