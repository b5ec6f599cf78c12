// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Collections.Generic;

	/// <summary>
	/// Settings of ribbon groups, held by the ribbon, a tab, a contextual tab group or a group:
	/// an appearance for each part and state of a group.
	/// </summary>
	[System.Serializable]
	public class RibbonGroupSettings : Infragistics.Shared.SubObjectBase
	{
		/// <summary>
		/// The parts and states of a group that have an appearance.
		/// </summary>
		public enum AppearanceIds
		{
			Appearance,
			Caption,
			HotTrackCaption,
			Collapsed,
			HotTrackCollapsed,
			PressedCollapsed,
		}

		private readonly Appearance[] appearances = new Appearance[6];

		/// <summary>The appearance of the whole group.</summary>
		public Appearance Appearance
		{
			get { return this.GetAppearance( AppearanceIds.Appearance ); }
		}

		/// <summary>Whether the appearance of the whole group has been made.</summary>
		public bool HasAppearance
		{
			get { return this.appearances[(int)AppearanceIds.Appearance] != null; }
		}

		/// <summary>The appearance of the caption.</summary>
		public Appearance CaptionAppearance
		{
			get { return this.GetAppearance( AppearanceIds.Caption ); }
		}

		/// <summary>The appearance of the caption under the mouse.</summary>
		public Appearance HotTrackCaptionAppearance
		{
			get { return this.GetAppearance( AppearanceIds.HotTrackCaption ); }
		}

		/// <summary>The appearance of the collapsed group's button.</summary>
		public Appearance CollapsedAppearance
		{
			get { return this.GetAppearance( AppearanceIds.Collapsed ); }
		}

		/// <summary>The appearance of the collapsed group's button under the mouse.</summary>
		public Appearance HotTrackCollapsedAppearance
		{
			get { return this.GetAppearance( AppearanceIds.HotTrackCollapsed ); }
		}

		/// <summary>The appearance of the collapsed group's button when pressed.</summary>
		public Appearance PressedCollapsedAppearance
		{
			get { return this.GetAppearance( AppearanceIds.PressedCollapsed ); }
		}

		/// <summary>The appearances that have been made.</summary>
		protected override IEnumerable<Infragistics.Shared.SubObjectBase> SubObjects
		{
			get { return this.appearances; }
		}

		/// <summary>
		/// Hands on what the appearance of the id sets and is still requested, if it has been made.
		/// </summary>
		internal void MergeAppearance( AppearanceIds id, ref AppearanceData appearance, ref AppearancePropFlags requestedProps )
		{
			Appearance settingsAppearance = this.appearances[(int)id];

			if ( settingsAppearance != null )
				settingsAppearance.MergeData( ref appearance, ref requestedProps );
		}

		private Appearance GetAppearance( AppearanceIds id )
		{
			return this.GetSubObject( ref this.appearances[(int)id], () => new Appearance() );
		}
	}
}
