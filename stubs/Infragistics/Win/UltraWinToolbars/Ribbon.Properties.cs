// Stand-in for part of a third-party toolbar library that no registry serves: the rest of class
// Ribbon, whose other part is Infragistics.Win.UltraWinToolbars/src/Ribbon.cs. Only the members
// that part calls, and the properties that set what it writes, written from those callers. The
// ribbon's drawing and layout are not rebuilt: they stand in as redrawing the container.
namespace Infragistics.Win.UltraWinToolbars
{
	using System.Drawing;
	using System.Runtime.Serialization;
	using System.Windows.Forms;
	using Infragistics.Shared;

	[System.Serializable]
	public partial class Ribbon
	{
		private UltraToolbarsManager toolbarsManager;
		private RibbonTabCollection tabs;
		private AppearancesCollection appearances;
		private string accessibleDescription;
		private int autoCollapseThresholdHorizontal = -1;
		private int autoCollapseThresholdVertical = -1;
		private string caption;
		private string captionInactive;
		private SubObjectsCollection<ContextualTabGroup> contextualTabGroups;
		private ApplicationMenu applicationMenu;
		private Image applicationMenuButtonImage;
		private UIElementBorderStyle groupBorderStyle;
		private RibbonGroupSettings groupSettings;
		private bool isMinimized;
		private QuickAccessToolbar quickAccessToolbar;
		private RibbonTab selectedTab;
		private RibbonTabSettings tabSettings;
		private bool visible;
		internal bool isAutoCollapsed;
		private RibbonMetrics metrics;
		private AccessibleObject ribbonCaptionAreaAccessibilityObject;
		private AccessibleObject ribbonCaptionMinimizeButtonAccessibilityObject;
		private AccessibleObject ribbonCaptionMaximizeButtonAccessibilityObject;

		// The container's text that the caption metrics were last worked out for.
		internal string lastDockWithinContainerText;

		/// <summary>
		/// What the context of an accessible object of the caption names.
		/// </summary>
		internal enum RibbonAccessibleObjectContext
		{
			CaptionArea,
			CaptionButton,
		}

		internal Ribbon( UltraToolbarsManager toolbarsManager )
		{
			this.toolbarsManager = toolbarsManager;
		}

		/// <summary>
		/// Restores a ribbon from the values <see cref="System.Runtime.Serialization.ISerializable.GetObjectData"/> wrote.
		/// </summary>
		protected Ribbon( SerializationInfo info, StreamingContext context )
		{
			foreach ( SerializationEntry entry in info )
			{
				switch ( entry.Name )
				{
					case "AccessibleDescription": this.accessibleDescription = (string)entry.Value; break;
					case "Appearances": this.appearances = (AppearancesCollection)entry.Value; break;
					case "AutoCollapseThresholdHorizontal": this.autoCollapseThresholdHorizontal = (int)entry.Value; break;
					case "AutoCollapseThresholdVertical": this.autoCollapseThresholdVertical = (int)entry.Value; break;
					case "Caption": this.caption = (string)entry.Value; break;
					case "CaptionInactive": this.captionInactive = (string)entry.Value; break;
					case "ContextualTabGroups": this.contextualTabGroups = (SubObjectsCollection<ContextualTabGroup>)entry.Value; break;
					case "ApplicationMenu": this.applicationMenu = (ApplicationMenu)entry.Value; break;
					case "ApplicationMenuButtonImage": this.applicationMenuButtonImage = (Image)entry.Value; break;
					case "GroupBorderStyle": this.groupBorderStyle = (UIElementBorderStyle)entry.Value; break;
					case "GroupSettings": this.groupSettings = (RibbonGroupSettings)entry.Value; break;
					case "IsMinimized": this.isMinimized = (bool)entry.Value; break;
					case "QuickAccessToolbar": this.quickAccessToolbar = (QuickAccessToolbar)entry.Value; break;
					case "SelectedTab": this.selectedTab = (RibbonTab)entry.Value; break;
					case "Tabs": this.tabs = (RibbonTabCollection)entry.Value; this.tabs.ribbon = this; break;
					case "TabSettings": this.tabSettings = (RibbonTabSettings)entry.Value; break;
					case "Visible": this.visible = (bool)entry.Value; break;
					case "Tag": this.Tag = entry.Value; break;
				}
			}
		}

		/// <summary>The toolbars manager the ribbon belongs to.</summary>
		public UltraToolbarsManager ToolbarsManager
		{
			get { return this.toolbarsManager; }
		}

		/// <summary>The description that accessibility tools read.</summary>
		public string AccessibleDescription
		{
			get { return this.accessibleDescription; }
			set { this.Set( ref this.accessibleDescription, value, PropertyIds.AccessibleDescription ); }
		}

		/// <summary>The appearances the ribbon holds.</summary>
		public AppearancesCollection Appearances
		{
			get
			{
				if ( this.appearances == null )
				{
					this.GetSubObject( ref this.appearances, () => new AppearancesCollection() );
					this.appearances.Initialize( null, this.AppearanceManagerPropIds );
				}

				return this.appearances;
			}
		}

		/// <summary>The container width below which the ribbon collapses; -1 for none.</summary>
		public int AutoCollapseThresholdHorizontal
		{
			get { return this.autoCollapseThresholdHorizontal; }
			set
			{
				this.Set( ref this.autoCollapseThresholdHorizontal, value, PropertyIds.AutoCollapseThresholdHorizontal );
				this.VerifyAutoCollapseState();
			}
		}

		/// <summary>The container height below which the ribbon collapses; -1 for none.</summary>
		public int AutoCollapseThresholdVertical
		{
			get { return this.autoCollapseThresholdVertical; }
			set
			{
				this.Set( ref this.autoCollapseThresholdVertical, value, PropertyIds.AutoCollapseThresholdVertical );
				this.VerifyAutoCollapseState();
			}
		}

		/// <summary>The caption.</summary>
		public string Caption
		{
			get { return this.caption; }
			set { this.Set( ref this.caption, value, PropertyIds.Caption ); }
		}

		/// <summary>The caption while the form is not active.</summary>
		public string CaptionInactive
		{
			get { return this.captionInactive; }
			set { this.Set( ref this.captionInactive, value, PropertyIds.CaptionInactive ); }
		}

		/// <summary>The contextual tab groups.</summary>
		public SubObjectsCollection<ContextualTabGroup> ContextualTabGroups
		{
			get { return this.GetSubObject( ref this.contextualTabGroups, () => new SubObjectsCollection<ContextualTabGroup>() ); }
		}

		/// <summary>The application menu.</summary>
		public ApplicationMenu ApplicationMenu
		{
			get { return this.GetSubObject( ref this.applicationMenu, () => new ApplicationMenu() ); }
		}

		/// <summary>The image of the application menu button.</summary>
		public Image ApplicationMenuButtonImage
		{
			get { return this.applicationMenuButtonImage; }
			set { this.Set( ref this.applicationMenuButtonImage, value, PropertyIds.ApplicationMenuButtonImage ); }
		}

		/// <summary>The border style of the groups.</summary>
		public UIElementBorderStyle GroupBorderStyle
		{
			get { return this.groupBorderStyle; }
			set { this.Set( ref this.groupBorderStyle, value, PropertyIds.GroupBorderStyle ); }
		}

		/// <summary>The settings of all groups.</summary>
		public RibbonGroupSettings GroupSettings
		{
			get { return this.GetSubObject( ref this.groupSettings, () => new RibbonGroupSettings() ); }
		}

		/// <summary>Whether the group settings have been made.</summary>
		public bool HasGroupSettings
		{
			get { return this.groupSettings != null; }
		}

		/// <summary>Whether the ribbon shows its tabs only.</summary>
		public bool IsMinimized
		{
			get { return this.isMinimized; }
			set { this.Set( ref this.isMinimized, value, PropertyIds.IsMinimized ); }
		}

		/// <summary>The quick access toolbar.</summary>
		public QuickAccessToolbar QuickAccessToolbar
		{
			get { return this.GetSubObject( ref this.quickAccessToolbar, () => new QuickAccessToolbar() ); }
		}

		/// <summary>The selected tab.</summary>
		public RibbonTab SelectedTab
		{
			get { return this.selectedTab; }
			set { this.Set( ref this.selectedTab, value, PropertyIds.SelectedTab ); }
		}

		/// <summary>The tabs.</summary>
		public RibbonTabCollection Tabs
		{
			get { return this.GetSubObject( ref this.tabs, () => new RibbonTabCollection( this ) ); }
		}

		/// <summary>The settings of all tabs.</summary>
		public RibbonTabSettings TabSettings
		{
			get { return this.GetSubObject( ref this.tabSettings, () => new RibbonTabSettings() ); }
		}

		/// <summary>Whether the tab settings have been made.</summary>
		public bool HasTabSettings
		{
			get { return this.tabSettings != null; }
		}

		/// <summary>Whether the ribbon shows.</summary>
		public bool Visible
		{
			get { return this.visible; }
			set { this.Set( ref this.visible, value, PropertyIds.Visible ); }
		}

		internal bool Initializing
		{
			get { return this.toolbarsManager != null && this.toolbarsManager.Initializing; }
		}

		internal bool IsApplicationMenuVisible
		{
			get { return this.applicationMenu != null && this.applicationMenu.Visible; }
		}

		internal RibbonMetrics Metrics
		{
			get { return this.metrics ?? ( this.metrics = new RibbonMetrics( this ) ); }
		}

		// The ids the appearances report under: one added, one changed.
		internal System.Enum[] AppearanceManagerPropIds
		{
			get { return new System.Enum[] { PropertyIds.Appearances, PropertyIds.Appearance }; }
		}

		// The text of the form the ribbon docks in.
		internal string DockWithinContainerCaption
		{
			get { return this.DockWithinContainer != null ? this.DockWithinContainer.Text : null; }
		}

		private Control DockWithinContainer
		{
			get { return this.toolbarsManager != null ? this.toolbarsManager.DockWithinContainer : null; }
		}

		private bool ShouldSerializeAccessibleDescription()
		{
			return this.accessibleDescription != null;
		}

		private bool ShouldSerializeContextualTabGroups()
		{
			return this.contextualTabGroups != null && this.contextualTabGroups.ShouldSerialize();
		}

		private bool ShouldSerializeApplicationMenu()
		{
			return this.applicationMenu != null && this.applicationMenu.ShouldSerialize();
		}

		private bool ShouldSerializeGroupSettings()
		{
			return this.groupSettings != null && this.groupSettings.ShouldSerialize();
		}

		private bool ShouldSerializeIsMinimized()
		{
			return this.isMinimized;
		}

		private bool ShouldSerializeQuickAccessToolbar()
		{
			return this.quickAccessToolbar != null && this.quickAccessToolbar.ShouldSerialize();
		}

		private bool ShouldSerializeTabs()
		{
			return this.tabs != null && this.tabs.ShouldSerialize();
		}

		private bool ShouldSerializeTabSettings()
		{
			return this.tabSettings != null && this.tabSettings.ShouldSerialize();
		}

		/// <summary>
		/// Whether elements may show hot tracking: only while the form the ribbon docks in is the
		/// active one, or where it docks in none. The element does not change the answer.
		/// </summary>
		internal bool CanHotTrack( object element )
		{
			Form form = this.DockWithinContainer != null ? this.DockWithinContainer.FindForm() : null;

			return form == null || Form.ActiveForm == form;
		}

		/// <summary>
		/// A change in a sub-object may change the ribbon's size and look: the dock area is laid
		/// out again, unless the manager is initializing.
		/// </summary>
		private void ProcessPropChange( PropChangeInfo propChange )
		{
			if ( !this.Initializing )
				this.RefreshDockAreaSize();
		}

		/// <summary>
		/// Collapses the ribbon while the container is narrower or lower than a threshold that is
		/// set, and lays the dock area out again when that changes.
		/// </summary>
		internal void OnDockWithinContainerResized( Size size )
		{
			bool collapse = ( this.autoCollapseThresholdHorizontal != -1 && size.Width < this.autoCollapseThresholdHorizontal )
				|| ( this.autoCollapseThresholdVertical != -1 && size.Height < this.autoCollapseThresholdVertical );

			if ( collapse != this.isAutoCollapsed )
			{
				this.isAutoCollapsed = collapse;
				this.RefreshDockAreaSize();
			}
		}

		/// <summary>
		/// Follows the container the manager docks in: its text makes the caption, its size the
		/// collapsed state.
		/// </summary>
		internal void OnDockWithinContainerChanged( Control oldContainer, Control newContainer )
		{
			if ( oldContainer != null )
			{
				oldContainer.TextChanged -= this.OnDockWithinContainerTextChanged;
				oldContainer.SizeChanged -= this.OnDockWithinContainerSizeChanged;
			}

			if ( newContainer != null )
			{
				newContainer.TextChanged += this.OnDockWithinContainerTextChanged;
				newContainer.SizeChanged += this.OnDockWithinContainerSizeChanged;
				this.VerifyFormCaption();
				this.VerifyAutoCollapseState();
			}
		}

		internal void OnEndInit()
		{
			this.VerifyAutoCollapseState();
		}

		private void OnDockWithinContainerTextChanged( object sender, System.EventArgs e )
		{
			this.VerifyFormCaption();
		}

		private void OnDockWithinContainerSizeChanged( object sender, System.EventArgs e )
		{
			this.VerifyAutoCollapseState();
		}

		private void RefreshDockAreaSize()
		{
			if ( this.DockWithinContainer != null )
			{
				this.DockWithinContainer.PerformLayout();
				this.DockWithinContainer.Invalidate();
			}
		}

		private void DirtyRibbonCaptionElement()
		{
			if ( this.DockWithinContainer != null )
				this.DockWithinContainer.Invalidate( new Rectangle( 0, 0, this.DockWithinContainer.Width, this.Metrics.CaptionAreaHeight ) );
		}

		private void Set<T>( ref T field, T value, PropertyIds propId )
		{
			field = value;
			this.NotifyPropChange( propId );
		}
	}
}
