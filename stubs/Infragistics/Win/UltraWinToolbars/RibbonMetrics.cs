// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Windows.Forms;

	/// <summary>
	/// What in the ribbon changed, so that its metrics are worked out again.
	/// </summary>
	[System.Flags]
	internal enum RibbonMetricsFlags
	{
		RibbonCaptionChanged = 1,
	}

	/// <summary>
	/// The sizes of the parts of a ribbon, worked out when first asked for after a change.
	/// </summary>
	internal class RibbonMetrics
	{
		private readonly Ribbon ribbon;
		private int captionAreaHeight = -1;

		internal RibbonMetrics( Ribbon ribbon )
		{
			this.ribbon = ribbon;
		}

		/// <summary>
		/// The height of the caption area: a system caption, or the container's text in the caption
		/// font where that is higher. The text it was worked out for is recorded on the ribbon.
		/// </summary>
		internal int CaptionAreaHeight
		{
			get
			{
				if ( this.captionAreaHeight < 0 )
				{
					string text = this.ribbon.DockWithinContainerCaption;

					this.ribbon.lastDockWithinContainerText = text;
					this.captionAreaHeight = System.Math.Max( SystemInformation.CaptionHeight,
						TextRenderer.MeasureText( text ?? string.Empty, System.Drawing.SystemFonts.CaptionFont ).Height );
				}

				return this.captionAreaHeight;
			}
		}

		internal void Dirty( RibbonMetricsFlags flags )
		{
			if ( ( flags & RibbonMetricsFlags.RibbonCaptionChanged ) != 0 )
				this.captionAreaHeight = -1;
		}
	}
}
