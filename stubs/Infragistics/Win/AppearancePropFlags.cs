// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win
{
	/// <summary>
	/// One bit per appearance property, over bits 0 to 37. The bit values agree with the masks in
	/// Ribbon.cs: the six properties it resolves for ribbon groups (the back and border colours,
	/// the gradient and the fore colour) sit on bits 3 and 21 to 25, and ForeColor, the property
	/// taken only for the normal state and from the ribbon level settings, is bit 25. The bits not
	/// named here belong to properties that nothing calls.
	/// </summary>
	[System.Flags]
	public enum AppearancePropFlags : long
	{
		/// <summary>The horizontal alignment of the text.</summary>
		TextHAlign = 0x1,

		/// <summary>The vertical alignment of the text.</summary>
		TextVAlign = 0x2,

		/// <summary>How text that does not fit is cut.</summary>
		TextTrimming = 0x4,

		/// <summary>The back colour, where a gradient starts.</summary>
		BackColor = 0x8,

		/// <summary>The horizontal alignment of the image.</summary>
		ImageHAlign = 0x10,

		/// <summary>The vertical alignment of the image.</summary>
		ImageVAlign = 0x20,

		/// <summary>The colour a gradient ends with.</summary>
		BackColor2 = 0x200000,

		/// <summary>The gradient of the back colours.</summary>
		BackGradientStyle = 0x400000,

		/// <summary>The border colour.</summary>
		BorderColor = 0x800000,

		/// <summary>The second border colour.</summary>
		BorderColor2 = 0x1000000,

		/// <summary>The text colour.</summary>
		ForeColor = 0x2000000,
	}
}
