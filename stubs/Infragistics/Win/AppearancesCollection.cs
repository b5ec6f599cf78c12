// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win
{
	/// <summary>
	/// The appearances an owner holds. It reports its changes under the owner's property ids.
	/// </summary>
	[System.Serializable]
	public class AppearancesCollection : Infragistics.Shared.SubObjectsCollection<Appearance>
	{
		[System.NonSerialized]
		private System.Enum[] propIds;

		/// <summary>
		/// Sets the ids the changes are reported under: the first when an appearance is added, the
		/// second when one of the appearances changes. The owner is the component whose images the
		/// appearances could name; this stand-in keeps images in the appearances themselves.
		/// </summary>
		public void Initialize( object owner, System.Enum[] propIds )
		{
			this.propIds = propIds;
		}

		/// <summary>
		/// Adds an appearance and reports it.
		/// </summary>
		public override void Add( Appearance item )
		{
			base.Add( item );
			this.NotifyPropChange( this.propIds[0] );
		}

		/// <summary>
		/// Reports the change of an appearance under the owner's id, with the appearance's own
		/// change as the trigger.
		/// </summary>
		protected override void OnSubObjectPropChanged( Infragistics.Shared.PropChangeInfo propChange )
		{
			this.NotifyPropChange( this.propIds[1], propChange );
		}
	}
}
