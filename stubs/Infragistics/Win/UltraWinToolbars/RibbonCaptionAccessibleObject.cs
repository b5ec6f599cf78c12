// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Windows.Forms;

	/// <summary>
	/// The accessible object of the ribbon's caption area, or of one of its caption buttons.
	/// </summary>
	internal class RibbonCaptionAccessibleObject : AccessibleObject
	{
		private readonly Ribbon.RibbonAccessibleObjectContext context;
		private readonly Ribbon ribbon;
		private readonly int systemCommand;

		internal RibbonCaptionAccessibleObject( Ribbon.RibbonAccessibleObjectContext context, Ribbon ribbon, int systemCommand )
		{
			this.context = context;
			this.ribbon = ribbon;
			this.systemCommand = systemCommand;
		}

		/// <summary>A title bar, or a push button.</summary>
		public override AccessibleRole Role
		{
			get { return this.context == Ribbon.RibbonAccessibleObjectContext.CaptionArea ? AccessibleRole.TitleBar : AccessibleRole.PushButton; }
		}

		/// <summary>The form's text, or the command of the button.</summary>
		public override string Name
		{
			get
			{
				if ( this.context == Ribbon.RibbonAccessibleObjectContext.CaptionArea )
					return this.ribbon.DockWithinContainerCaption;

				switch ( this.systemCommand )
				{
					case 0xF020: return "Minimize";
					case 0xF030: return "Maximize";
					default: return null;
				}
			}
		}
	}
}
