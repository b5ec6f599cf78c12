// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers. Nothing reads a tab
// setting, so the settings hold only what every sub-object holds.
namespace Infragistics.Win.UltraWinToolbars
{
	/// <summary>
	/// Settings of all tabs of a ribbon.
	/// </summary>
	[System.Serializable]
	public class RibbonTabSettings : Infragistics.Shared.SubObjectBase
	{
	}
}
