// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using Infragistics.Win.AppStyling;

	/// <summary>
	/// The application style roles of the toolbars.
	/// </summary>
	internal static class StyleUtils
	{
		/// <summary>
		/// The kinds of element that have a role.
		/// </summary>
		internal enum Role
		{
			RibbonGroupCaption,
			RibbonGroupCollapsed,
		}

		/// <summary>
		/// The manager's role for a kind of element, made on first use.
		/// </summary>
		internal static UIRole GetRole( UltraToolbarsManager manager, Role role )
		{
			UIRole uiRole;

			if ( !manager.Roles.TryGetValue( role, out uiRole ) )
				manager.Roles[role] = uiRole = new UIRole();

			return uiRole;
		}
	}
}
