// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Collections.Generic;
	using Infragistics.Win.AppStyling;

	/// <summary>
	/// A group of tools on a ribbon tab. The group's elements, which are not rebuilt here, set the
	/// state of the mouse and of the popup of a collapsed group.
	/// </summary>
	[System.Serializable]
	public class RibbonGroup : Infragistics.Shared.SubObjectBase
	{
		internal RibbonTab tab;
		private RibbonGroupSettings settings;

		/// <summary>The tab the group is on.</summary>
		public RibbonTab Tab
		{
			get { return this.tab; }
		}

		/// <summary>The group's own settings.</summary>
		public RibbonGroupSettings Settings
		{
			get { return this.GetSubObject( ref this.settings, () => new RibbonGroupSettings() ); }
		}

		/// <summary>Whether the group's own settings have been made.</summary>
		public bool HasSettings
		{
			get { return this.settings != null; }
		}

		internal bool IsGroupPopupOpen { get; set; }

		internal bool IsGroupPopupOpening { get; set; }

		internal bool IsHotTracked { get; set; }

		/// <summary>
		/// Under the mouse, and the ribbon shows hot tracking.
		/// </summary>
		internal bool IsHotTrackResolved
		{
			get
			{
				Ribbon ribbon = this.tab != null ? this.tab.Ribbon : null;

				return this.IsHotTracked && ( ribbon == null || ribbon.CanHotTrack( this ) );
			}
		}

		internal UIRole UIRoleCaption
		{
			get { return this.GetRole( StyleUtils.Role.RibbonGroupCaption ); }
		}

		internal UIRole UIRoleCollapsed
		{
			get { return this.GetRole( StyleUtils.Role.RibbonGroupCollapsed ); }
		}

		/// <summary>The settings, once made.</summary>
		protected override IEnumerable<Infragistics.Shared.SubObjectBase> SubObjects
		{
			get { return new Infragistics.Shared.SubObjectBase[] { this.settings }; }
		}

		// The role of the manager the group's ribbon belongs to; none while the group is on no ribbon.
		private UIRole GetRole( StyleUtils.Role role )
		{
			Ribbon ribbon = this.tab != null ? this.tab.Ribbon : null;

			return ribbon != null && ribbon.ToolbarsManager != null ? StyleUtils.GetRole( ribbon.ToolbarsManager, role ) : null;
		}
	}

	/// <summary>
	/// The groups of a tab.
	/// </summary>
	[System.Serializable]
	public class RibbonGroupCollection : Infragistics.Shared.SubObjectsCollection<RibbonGroup>
	{
		private readonly RibbonTab tab;

		internal RibbonGroupCollection( RibbonTab tab )
		{
			this.tab = tab;
		}

		/// <summary>Adds a group to the tab.</summary>
		public override void Add( RibbonGroup item )
		{
			item.tab = this.tab;
			base.Add( item );
		}
	}
}
