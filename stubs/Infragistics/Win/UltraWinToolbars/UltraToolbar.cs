// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	/// <summary>
	/// A toolbar of the manager.
	/// </summary>
	[System.Serializable]
	public class UltraToolbar : Infragistics.Shared.SubObjectBase, IKeyTipProvider
	{
		private bool visible = true;

		/// <summary>Whether the toolbar shows.</summary>
		public bool Visible
		{
			get { return this.visible; }
			set
			{
				this.visible = value;
				this.NotifyPropChange( PropertyIds.Visible );
			}
		}
	}
}
