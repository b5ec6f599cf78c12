// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	/// <summary>
	/// The menu behind the ribbon's application menu button.
	/// </summary>
	[System.Serializable]
	public class ApplicationMenu : Infragistics.Shared.SubObjectBase, IKeyTipProvider
	{
		private bool visible = true;

		/// <summary>Whether the application menu button shows.</summary>
		public bool Visible
		{
			get { return this.visible; }
			set
			{
				this.visible = value;
				this.NotifyPropChange( PropertyIds.Visible );
			}
		}

		/// <summary>Whether the menu is hidden, or holds another value to write.</summary>
		public override bool ShouldSerialize()
		{
			return !this.visible || base.ShouldSerialize();
		}
	}
}
