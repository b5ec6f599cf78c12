// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win
{
	/// <summary>
	/// How the back colours blend. Glass (11) is the collapsed group button's default in Ribbon.cs.
	/// </summary>
	public enum GradientStyle
	{
		/// <summary>Not set.</summary>
		Default = 0,

		/// <summary>From BackColor at the top to BackColor2 at the bottom.</summary>
		Vertical = 1,

		/// <summary>A vertical gradient with a glassy upper half.</summary>
		Glass = 11,
	}

	/// <summary>
	/// A horizontal alignment.
	/// </summary>
	public enum HAlign
	{
		/// <summary>Not set.</summary>
		Default,

		/// <summary>At the left.</summary>
		Left,

		/// <summary>In the centre.</summary>
		Center,
	}

	/// <summary>
	/// A vertical alignment.
	/// </summary>
	public enum VAlign
	{
		/// <summary>Not set.</summary>
		Default,

		/// <summary>In the middle.</summary>
		Middle,
	}

	/// <summary>
	/// How text that does not fit is cut.
	/// </summary>
	public enum TextTrimming
	{
		/// <summary>Not set.</summary>
		Default,

		/// <summary>Cut at a character, with an ellipsis.</summary>
		EllipsisCharacter,
	}

	/// <summary>
	/// The state of the mouse over a button element.
	/// </summary>
	[System.Flags]
	public enum UIElementButtonState
	{
		/// <summary>Neither over nor down.</summary>
		Normal = 0,

		/// <summary>The mouse is over the element.</summary>
		MouseOver = 1,

		/// <summary>The mouse button went down on the element.</summary>
		MouseDown = 2,
	}

	/// <summary>
	/// The style of a border.
	/// </summary>
	public enum UIElementBorderStyle
	{
		/// <summary>Not set.</summary>
		Default,

		/// <summary>No border.</summary>
		None,

		/// <summary>A solid line.</summary>
		Solid,
	}

	/// <summary>
	/// A boolean that may be left to a default.
	/// </summary>
	public enum DefaultableBoolean
	{
		/// <summary>Not set.</summary>
		Default,

		/// <summary>True.</summary>
		True,

		/// <summary>False.</summary>
		False,
	}

	/// <summary>
	/// The colour schemes of the Office2007 style.
	/// </summary>
	public enum Office2007ColorScheme
	{
		/// <summary>Blue.</summary>
		Blue,

		/// <summary>Black.</summary>
		Black,
	}
}
