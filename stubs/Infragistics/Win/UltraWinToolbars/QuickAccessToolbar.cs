// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers. Its layout is not rebuilt:
// the element that lays it out sets whether tools have been bumped.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Collections.Generic;

	/// <summary>
	/// The ribbon's quick access toolbar.
	/// </summary>
	[System.Serializable]
	public class QuickAccessToolbar : Infragistics.Shared.SubObjectBase
	{
		private DefaultableBoolean visible;
		private Infragistics.Shared.SubObjectsCollection<ToolBase> tools;
		private ToolBase quickCustomizeTool;

		/// <summary>Whether the toolbar shows; it does by default.</summary>
		public DefaultableBoolean Visible
		{
			get { return this.visible; }
			set
			{
				this.visible = value;
				this.NotifyPropChange( PropertyIds.Visible );
			}
		}

		/// <summary>Whether the toolbar shows, the default resolved.</summary>
		public bool VisibleResolved
		{
			get { return this.visible != DefaultableBoolean.False; }
		}

		/// <summary>The tools on the toolbar.</summary>
		public Infragistics.Shared.SubObjectsCollection<ToolBase> Tools
		{
			get { return this.GetSubObject( ref this.tools, () => new Infragistics.Shared.SubObjectsCollection<ToolBase>() ); }
		}

		/// <summary>Whether some tools did not fit and moved to the quick customize menu.</summary>
		internal bool ToolsHaveBeenBumped { get; set; }

		/// <summary>The tool that opens the quick customize menu.</summary>
		internal ToolBase QuickCustomizeTool
		{
			get { return this.quickCustomizeTool ?? ( this.quickCustomizeTool = new ToolBase() ); }
		}

		/// <summary>The tools, once made.</summary>
		protected override IEnumerable<Infragistics.Shared.SubObjectBase> SubObjects
		{
			get { return new Infragistics.Shared.SubObjectBase[] { this.tools }; }
		}

		/// <summary>Whether the visibility is set, or there is another value to write.</summary>
		public override bool ShouldSerialize()
		{
			return this.visible != DefaultableBoolean.Default || base.ShouldSerialize();
		}
	}
}
