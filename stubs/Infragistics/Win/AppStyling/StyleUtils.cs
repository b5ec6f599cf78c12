// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.AppStyling
{
	/// <summary>
	/// Which comes first where both the application style and the control's own settings set an
	/// appearance.
	/// </summary>
	public enum ResolutionOrder
	{
		/// <summary>The control's settings, then the style.</summary>
		Default,

		/// <summary>The control's settings only.</summary>
		ControlOnly,

		/// <summary>The style only.</summary>
		StyleOnly,

		/// <summary>The style, then the control's settings.</summary>
		StyleThenControl,
	}

	/// <summary>
	/// Which sources an appearance is resolved from, in the order before, control, after.
	/// </summary>
	public struct ResolutionOrderInfo
	{
		/// <summary>
		/// Works out the sources from an order.
		/// </summary>
		public ResolutionOrderInfo( ResolutionOrder order )
		{
			this.UseStyleBefore = order == ResolutionOrder.StyleOnly || order == ResolutionOrder.StyleThenControl;
			this.UseControlInfo = order != ResolutionOrder.StyleOnly;
			this.UseStyleAfter = order == ResolutionOrder.Default;
		}

		/// <summary>The style is resolved before the control's settings.</summary>
		public bool UseStyleBefore { get; }

		/// <summary>The control's settings are resolved.</summary>
		public bool UseControlInfo { get; }

		/// <summary>The style is resolved after the control's settings.</summary>
		public bool UseStyleAfter { get; }
	}

	/// <summary>
	/// Application style helpers.
	/// </summary>
	public static class StyleUtils
	{
		/// <summary>
		/// The resolution order that a toolbars manager is set to.
		/// </summary>
		public static ResolutionOrderInfo GetResolutionOrder( Infragistics.Win.UltraWinToolbars.UltraToolbarsManager manager )
		{
			return new ResolutionOrderInfo( manager.ResolutionOrder );
		}
	}
}
