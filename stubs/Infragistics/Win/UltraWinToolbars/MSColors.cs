// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Drawing;

	/// <summary>
	/// The colours of the Office2003 and VisualStudio2005 styles, from the system's colours.
	/// </summary>
	internal static class MSColors
	{
		/// <summary>The dark end of a toolbar.</summary>
		internal static Color ToolbarGradientDark
		{
			get { return Utilities.Blend( SystemColors.Control, SystemColors.ControlDark, 0.5 ); }
		}

		/// <summary>The light end of a toolbar.</summary>
		internal static Color ToolbarGradientLight
		{
			get { return Utilities.Blend( SystemColors.Control, SystemColors.Window, 0.5 ); }
		}
	}
}
