// Stand-in for part of a third-party toolbar library that no registry serves. The dialog imports
// this namespace and calls nothing in it; a namespace exists only through a type.
namespace Infragistics.Win.UltraWinStatusBar
{
	internal static class NamespaceDoc
	{
	}
}
