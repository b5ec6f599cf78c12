// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	/// <summary>
	/// An object that shows a key tip: a tab, the application menu, a toolbar or a tool.
	/// </summary>
	public interface IKeyTipProvider
	{
	}

	/// <summary>
	/// An object whose key tips show together.
	/// </summary>
	public interface IKeyTipContainer
	{
		/// <summary>Called when its key tips are hidden.</summary>
		void Deactivate();

		/// <summary>The objects whose key tips show, in order.</summary>
		IKeyTipProvider[] GetKeyTipProviders();

		/// <summary>Whether the key tips of the parent container are kept.</summary>
		bool ReuseParentKeyTips { get; }
	}
}
