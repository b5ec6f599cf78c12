// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win
{
	using System.Drawing;

	/// <summary>
	/// Helpers for elements.
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// Whether a button draws pressed: the mouse went down on it and is still over it.
		/// </summary>
		public static bool IsPressed( UIElementButtonState state )
		{
			const UIElementButtonState pressed = UIElementButtonState.MouseDown | UIElementButtonState.MouseOver;

			return ( state & pressed ) == pressed;
		}

		/// <summary>
		/// Whether the mouse is over a button.
		/// </summary>
		public static bool IsHotTracked( UIElementButtonState state )
		{
			return ( state & UIElementButtonState.MouseOver ) != 0;
		}

		/// <summary>
		/// The colour that lies the given part of the way from one colour to another.
		/// </summary>
		internal static Color Blend( Color from, Color to, double part )
		{
			return Color.FromArgb(
				(int)( from.R + ( to.R - from.R ) * part ),
				(int)( from.G + ( to.G - from.G ) * part ),
				(int)( from.B + ( to.B - from.B ) * part ) );
		}
	}
}
