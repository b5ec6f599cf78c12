// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Collections.Generic;

	/// <summary>
	/// A tab of the ribbon.
	/// </summary>
	[System.Serializable]
	public class RibbonTab : Infragistics.Shared.SubObjectBase, IKeyTipProvider
	{
		internal RibbonTabCollection collection;
		private string caption;
		private ContextualTabGroup contextualTabGroup;
		private RibbonGroupCollection groups;
		private RibbonGroupSettings groupSettings;

		/// <summary>The text on the tab.</summary>
		public string Caption
		{
			get { return this.caption; }
			set
			{
				this.caption = value;
				this.NotifyPropChange( PropertyIds.Caption );
			}
		}

		/// <summary>The contextual tab group the tab shows in; null for none.</summary>
		public ContextualTabGroup ContextualTabGroup
		{
			get { return this.contextualTabGroup; }
			set
			{
				this.contextualTabGroup = value;
				this.NotifyPropChange( PropertyIds.ContextualTabGroup );
			}
		}

		/// <summary>The groups on the tab.</summary>
		public RibbonGroupCollection Groups
		{
			get { return this.GetSubObject( ref this.groups, () => new RibbonGroupCollection( this ) ); }
		}

		/// <summary>The settings of the tab's groups.</summary>
		public RibbonGroupSettings GroupSettings
		{
			get { return this.GetSubObject( ref this.groupSettings, () => new RibbonGroupSettings() ); }
		}

		/// <summary>Whether the settings of the tab's groups have been made.</summary>
		public bool HasGroupSettings
		{
			get { return this.groupSettings != null; }
		}

		/// <summary>The ribbon the tab is on.</summary>
		public Ribbon Ribbon
		{
			get { return this.collection != null ? this.collection.ribbon : null; }
		}

		/// <summary>The groups and their settings, once made.</summary>
		protected override IEnumerable<Infragistics.Shared.SubObjectBase> SubObjects
		{
			get { return new Infragistics.Shared.SubObjectBase[] { this.groups, this.groupSettings }; }
		}

		/// <summary>Whether the tab holds anything to write.</summary>
		public override bool ShouldSerialize()
		{
			return this.caption != null || this.contextualTabGroup != null || base.ShouldSerialize();
		}
	}

	/// <summary>
	/// The tabs of a ribbon.
	/// </summary>
	[System.Serializable]
	public class RibbonTabCollection : Infragistics.Shared.SubObjectsCollection<RibbonTab>
	{
		[System.NonSerialized]
		internal Ribbon ribbon;

		internal RibbonTabCollection( Ribbon ribbon )
		{
			this.ribbon = ribbon;
		}

		/// <summary>Adds a tab to the ribbon.</summary>
		public override void Add( RibbonTab item )
		{
			item.collection = this;
			base.Add( item );
		}
	}
}
