// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Collections.Generic;

	/// <summary>
	/// A set of tabs that show together for a context, with settings for their groups.
	/// </summary>
	[System.Serializable]
	public class ContextualTabGroup : Infragistics.Shared.SubObjectBase
	{
		private RibbonGroupSettings groupSettings;

		/// <summary>The settings of the groups on the tabs.</summary>
		public RibbonGroupSettings GroupSettings
		{
			get { return this.GetSubObject( ref this.groupSettings, () => new RibbonGroupSettings() ); }
		}

		/// <summary>Whether the settings have been made.</summary>
		public bool HasGroupSettings
		{
			get { return this.groupSettings != null; }
		}

		/// <summary>The settings, once made.</summary>
		protected override IEnumerable<Infragistics.Shared.SubObjectBase> SubObjects
		{
			get { return new Infragistics.Shared.SubObjectBase[] { this.groupSettings }; }
		}
	}
}
