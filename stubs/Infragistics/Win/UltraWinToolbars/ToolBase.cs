// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers. Nothing reads a property
// of a tool, so a tool holds only what every sub-object holds.
namespace Infragistics.Win.UltraWinToolbars
{
	/// <summary>
	/// A tool of a toolbar.
	/// </summary>
	[System.Serializable]
	public class ToolBase : Infragistics.Shared.SubObjectBase, IKeyTipProvider
	{
	}
}
