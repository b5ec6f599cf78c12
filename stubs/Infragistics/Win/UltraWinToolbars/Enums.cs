// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	/// <summary>
	/// The look of the toolbars and the ribbon.
	/// </summary>
	public enum ToolbarStyle
	{
		/// <summary>Not set.</summary>
		Default,

		/// <summary>The system's plain look.</summary>
		Standard,

		/// <summary>Office 2003.</summary>
		Office2003,

		/// <summary>Visual Studio 2005.</summary>
		VisualStudio2005,

		/// <summary>Office 2007.</summary>
		Office2007,
	}

	/// <summary>
	/// The properties of the toolbars' objects, as their changes are reported.
	/// </summary>
	public enum PropertyIds
	{
		AccessibleDescription,
		Appearance,
		Appearances,
		ApplicationMenu,
		ApplicationMenuButtonImage,
		AutoCollapseThresholdHorizontal,
		AutoCollapseThresholdVertical,
		Caption,
		CaptionInactive,
		ContextualTabGroup,
		ContextualTabGroups,
		GroupBorderStyle,
		GroupSettings,
		IsMinimized,
		QuickAccessToolbar,
		SelectedTab,
		Tabs,
		TabSettings,
		Visible,
	}
}
