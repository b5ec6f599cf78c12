// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Infragistics.Win.AppStyling;

	/// <summary>
	/// The component that holds the ribbon and the toolbars of a form.
	/// </summary>
	public class UltraToolbarsManager : System.ComponentModel.Component, System.ComponentModel.ISupportInitialize
	{
		private Infragistics.Win.Appearance appearance;
		private Ribbon ribbon;
		private Control dockWithinContainer;
		private Infragistics.Shared.SubObjectsCollection<UltraToolbar> toolbars;
		private bool initializing;

		// The application style's roles, made on first use.
		internal readonly Dictionary<StyleUtils.Role, UIRole> Roles = new Dictionary<StyleUtils.Role, UIRole>();

		/// <summary>The appearance of the manager's elements.</summary>
		public Infragistics.Win.Appearance Appearance
		{
			get { return this.appearance ?? ( this.appearance = new Infragistics.Win.Appearance() ); }
		}

		/// <summary>Whether the appearance has been made.</summary>
		public bool HasAppearance
		{
			get { return this.appearance != null; }
		}

		/// <summary>The style of the toolbars and the ribbon.</summary>
		public ToolbarStyle Style { get; set; }

		/// <summary>The style in use: Office2007 when none is set.</summary>
		public ToolbarStyle StyleResolved
		{
			get { return this.Style == ToolbarStyle.Default ? ToolbarStyle.Office2007 : this.Style; }
		}

		/// <summary>Whether the application style or the settings come first.</summary>
		public ResolutionOrder ResolutionOrder { get; set; }

		/// <summary>The container the toolbars and the ribbon dock in.</summary>
		public Control DockWithinContainer
		{
			get { return this.dockWithinContainer; }
			set
			{
				Control oldContainer = this.dockWithinContainer;

				this.dockWithinContainer = value;
				this.Ribbon.OnDockWithinContainerChanged( oldContainer, value );
			}
		}

		/// <summary>The ribbon.</summary>
		public Ribbon Ribbon
		{
			get { return this.ribbon ?? ( this.ribbon = new Ribbon( this ) ); }
		}

		/// <summary>The toolbars.</summary>
		public Infragistics.Shared.SubObjectsCollection<UltraToolbar> Toolbars
		{
			get { return this.toolbars ?? ( this.toolbars = new Infragistics.Shared.SubObjectsCollection<UltraToolbar>() ); }
		}

		/// <summary>Whether the manager is not between BeginInit and EndInit.</summary>
		public bool Initialized
		{
			get { return !this.initializing; }
		}

		internal bool Initializing
		{
			get { return this.initializing; }
		}

		/// <summary>Starts the initialization that the designer's code wraps.</summary>
		public void BeginInit()
		{
			this.initializing = true;
		}

		/// <summary>Ends the initialization: the ribbon collapses or not for the container's size.</summary>
		public void EndInit()
		{
			this.initializing = false;
			this.Ribbon.OnEndInit();
		}

		/// <summary>
		/// Makes the accessible object that the context names: { the context kind, the ribbon } for
		/// the caption area, and the system command after them for a caption button.
		/// </summary>
		internal AccessibleObject CreateAccessibilityInstance( object context )
		{
			object[] parts = (object[])context;

			return new RibbonCaptionAccessibleObject( (Ribbon.RibbonAccessibleObjectContext)parts[0], (Ribbon)parts[1],
				parts.Length > 2 ? (int)parts[2] : 0 );
		}

		/// <summary>
		/// The form's outline follows the caption area that the ribbon draws: the form is drawn
		/// again, frame included.
		/// </summary>
		internal void UpdateFormRegion()
		{
			Form form = this.dockWithinContainer != null ? this.dockWithinContainer.FindForm() : null;

			if ( form != null )
				form.Invalidate( true );
		}

		/// <summary>
		/// Disposes the ribbon with the manager.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && this.ribbon != null )
				this.ribbon.Dispose();

			base.Dispose( disposing );
		}
	}
}
