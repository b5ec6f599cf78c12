using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.AppStyling;
using Infragistics.Win.UltraWinToolbars;
using Xunit;
using Flags = Infragistics.Win.AppearancePropFlags;

public class RibbonTests
{
	private const Flags GroupProps = Flags.BackColor | Flags.BackColor2 | Flags.BackGradientStyle | Flags.BorderColor | Flags.BorderColor2 | Flags.ForeColor;
	private const Flags AlignProps = Flags.TextTrimming | Flags.TextHAlign | Flags.TextVAlign | Flags.ImageHAlign | Flags.ImageVAlign;
	private const UIElementButtonState Over = UIElementButtonState.MouseOver;
	private const UIElementButtonState Down = UIElementButtonState.MouseOver | UIElementButtonState.MouseDown;

	private readonly UltraToolbarsManager manager = new UltraToolbarsManager { Style = ToolbarStyle.Office2007 };
	private readonly RibbonTab tab = new RibbonTab();
	private readonly RibbonGroup group = new RibbonGroup();

	private static Office2007Colors Colors
	{
		get { return Office2007ColorTable.Colors; }
	}

	public RibbonTests()
	{
		this.manager.Ribbon.Tabs.Add( this.tab );
		this.tab.Groups.Add( this.group );
	}

	private AppearanceData Button( RibbonGroup group, UIElementButtonState state, ref Flags requested )
	{
		AppearanceData data = new AppearanceData();
		this.manager.Ribbon.ResolveGroupButtonAppearance( group, state, ref data, ref requested );
		return data;
	}

	private AppearanceData Button( UIElementButtonState state )
	{
		Flags requested = GroupProps;
		return this.Button( this.group, state, ref requested );
	}

	private AppearanceData Caption( RibbonGroup group, ref Flags requested )
	{
		AppearanceData data = new AppearanceData();
		this.manager.Ribbon.ResolveGroupCaptionAppearance( group, ref data, ref requested );
		return data;
	}

	private AppearanceData Caption( RibbonGroup group )
	{
		Flags requested = GroupProps | AlignProps;
		return this.Caption( group, ref requested );
	}

	[Fact]
	public void CollapsedGroupButtonTakesSettingsThenManagerAppearanceThenOffice2007Defaults()
	{
		this.group.Settings.PressedCollapsedAppearance.BackColor = Color.Red;
		this.group.Settings.CollapsedAppearance.BackColor2 = Color.Green;
		this.manager.Appearance.BackColor2 = Color.Yellow;
		this.manager.Appearance.BorderColor = Color.Blue;
		this.manager.Appearance.TextHAlign = HAlign.Left;
		Flags requested = GroupProps | Flags.TextHAlign;

		AppearanceData pressed = this.Button( this.group, Down, ref requested );

		Assert.Equal( Color.Red, pressed.BackColor );
		Assert.Equal( Color.Green, pressed.BackColor2 );
		Assert.Equal( Color.Blue, pressed.BorderColor );
		Assert.Equal( GradientStyle.Glass, pressed.BackGradientStyle );
		Assert.Equal( Colors.RibbonGroupHotTrackedBorderColor2, pressed.BorderColor2 );
		Assert.Equal( Colors.ButtonForeColor, pressed.ForeColor );
		Assert.False( pressed.HasPropertyBeenSet( Flags.TextHAlign ) );
		Assert.Equal( Flags.TextHAlign, requested );
	}

	[Fact]
	public void CollapsedGroupButtonDefaultsFollowTheState()
	{
		Assert.Equal( Colors.RibbonGroupButtonGradientDark, this.Button( UIElementButtonState.Normal ).BackColor );
		Assert.Equal( Colors.RibbonGroupButtonGradientLight, this.Button( UIElementButtonState.Normal ).BackColor2 );
		Assert.Equal( Colors.RibbonGroupButtonHotTrackedGradientDark, this.Button( Over ).BackColor );
		Assert.Equal( Colors.RibbonGroupHotTrackedBorderColor, this.Button( Over ).BorderColor );
		Assert.Equal( Colors.RibbonGroupButtonPressedGradientLight, this.Button( Down ).BackColor2 );

		// No group: nothing is open, and the role comes from the manager.
		Flags requested = GroupProps;
		Assert.Equal( Colors.RibbonGroupButtonGradientDark, this.Button( null, UIElementButtonState.Normal, ref requested ).BackColor );

		// A form that is not active shows no hot tracking.
		this.manager.DockWithinContainer = new Form();
		Assert.Equal( Colors.RibbonGroupButtonGradientDark, this.Button( Over ).BackColor );

		// An open popup draws the button pressed; without the mouse over it the border stays normal.
		this.group.IsGroupPopupOpen = true;
		Assert.Equal( Colors.RibbonGroupButtonPressedGradientDark, this.Button( UIElementButtonState.Normal ).BackColor );
		Assert.Equal( Colors.RibbonGroupBorderColor, this.Button( UIElementButtonState.Normal ).BorderColor );
	}

	[Fact]
	public void CollapsedGroupButtonOutsideOffice2007TakesNoDefaultsButClearsTheGroupProperties()
	{
		this.manager.Style = ToolbarStyle.Office2003;
		Flags requested = GroupProps | Flags.TextVAlign;

		AppearanceData data = this.Button( this.group, UIElementButtonState.Normal, ref requested );

		Assert.False( data.HasPropertyBeenSet( Flags.BackColor ) );
		Assert.Equal( Flags.TextVAlign, requested );
	}

	[Fact]
	public void GroupCaptionTakesAlignmentDefaultsAndStyleColours()
	{
		this.group.Settings.CaptionAppearance.TextHAlign = HAlign.Left;
		Flags requested = GroupProps | AlignProps;

		AppearanceData caption = this.Caption( this.group, ref requested );

		Assert.Equal( HAlign.Left, caption.TextHAlign );
		Assert.Equal( VAlign.Middle, caption.TextVAlign );
		Assert.Equal( TextTrimming.EllipsisCharacter, caption.TextTrimming );
		Assert.Equal( HAlign.Left, caption.ImageHAlign );
		Assert.Equal( VAlign.Middle, caption.ImageVAlign );
		Assert.Equal( Colors.GroupBoxHeaderAreaGradientLight, caption.BackColor );
		Assert.Equal( Colors.GroupBoxHeaderAreaGradientDark, caption.BackColor2 );
		Assert.Equal( GradientStyle.Vertical, caption.BackGradientStyle );
		Assert.Equal( Colors.TabNonSelectedForeColor, caption.ForeColor );
		Assert.Equal( (Flags)0, requested );
		Assert.Equal( Colors.GroupBoxHeaderAreaGradientLight, this.Caption( null ).BackColor );
		Assert.Equal( HAlign.Center, this.Caption( null ).TextHAlign );

		this.group.IsHotTracked = true;
		Assert.Equal( Colors.GroupBoxHotTrackedHeaderAreaGradientDark, this.Caption( this.group ).BackColor );

		this.manager.Style = ToolbarStyle.Office2003;
		requested = GroupProps;
		caption = this.Caption( this.group, ref requested );
		Assert.Equal( MSColors.ToolbarGradientDark, caption.BackColor );
		Assert.Equal( MSColors.ToolbarGradientLight, caption.BackColor2 );
		Assert.False( caption.HasPropertyBeenSet( Flags.ForeColor ) );
		Assert.Equal( (Flags)0, requested );

		this.manager.Style = ToolbarStyle.Standard;
		Assert.Equal( SystemColors.ControlDark, this.Caption( this.group ).BackColor );
	}

	[Fact]
	public void GroupCaptionInAContextualTabTakesItsColoursTheBlackSchemeTheOtherWayRound()
	{
		this.tab.ContextualTabGroup = new ContextualTabGroup();
		try
		{
			Assert.Equal( Colors.ContextualTabGroupCaptionGradientDark, this.Caption( this.group ).BackColor );
			Office2007ColorTable.ColorScheme = Office2007ColorScheme.Black;
			Assert.Equal( Colors.ContextualTabGroupCaptionGradientLight, this.Caption( this.group ).BackColor );
			this.group.IsHotTracked = true;
			Assert.Equal( Colors.ContextualTabGroupCaptionHotTrackGradientDark, this.Caption( this.group ).BackColor2 );
			Office2007ColorTable.ColorScheme = Office2007ColorScheme.Blue;
			Assert.Equal( Colors.ContextualTabGroupCaptionHotTrackGradientDark, this.Caption( this.group ).BackColor );
		}
		finally
		{
			Office2007ColorTable.ColorScheme = Office2007ColorScheme.Blue;
		}
	}

	[Fact]
	public void GroupSettingsGoFromTheGroupOutwardsAndTheForeColorOnlyFromTheRibbonInTheNormalState()
	{
		Ribbon ribbon = this.manager.Ribbon;
		ContextualTabGroup contextual = new ContextualTabGroup();
		RibbonTab contextualTab = new RibbonTab { ContextualTabGroup = contextual };
		RibbonGroup contextualGroup = new RibbonGroup();
		RibbonGroup plainGroup = new RibbonGroup();
		ribbon.Tabs.Add( contextualTab );
		contextualTab.Groups.Add( contextualGroup );
		this.tab.Groups.Add( plainGroup );
		this.tab.ContextualTabGroup = contextual;

		ribbon.GroupSettings.CollapsedAppearance.BackColor = Color.Gray;
		ribbon.GroupSettings.PressedCollapsedAppearance.ForeColor = Color.Pink;
		contextual.GroupSettings.CollapsedAppearance.BackColor = Color.Yellow;
		contextual.GroupSettings.CollapsedAppearance.ForeColor = Color.Black;
		this.tab.GroupSettings.CollapsedAppearance.BackColor = Color.Green;
		this.group.Settings.CollapsedAppearance.BackColor = Color.Red;
		this.group.Settings.CollapsedAppearance.ForeColor = Color.Black;

		Flags requested = GroupProps;
		Assert.Equal( Color.Red, this.Button( this.group, Down, ref requested ).BackColor );
		requested = GroupProps;
		Assert.Equal( Color.Green, this.Button( plainGroup, UIElementButtonState.Normal, ref requested ).BackColor );
		requested = GroupProps;
		Assert.Equal( Color.Yellow, this.Button( contextualGroup, UIElementButtonState.Normal, ref requested ).BackColor );
		Assert.Equal( Colors.ButtonForeColor, this.Button( Down ).ForeColor );
		Assert.Equal( Colors.ButtonForeColor, this.Button( UIElementButtonState.Normal ).ForeColor );

		ribbon.GroupSettings.CollapsedAppearance.ForeColor = Color.White;
		Assert.Equal( Color.White, this.Button( Down ).ForeColor );
	}

	[Fact]
	public void ResolutionOrderPlacesTheApplicationStyleBeforeOrAfterTheSettings()
	{
		UIRole role = this.group.UIRoleCollapsed;
		role[RoleState.Normal].BackColor = Color.Purple;
		role[RoleState.Normal].BorderColor = Color.Orange;
		this.group.Settings.CollapsedAppearance.BackColor = Color.Red;
		this.manager.Appearance.BackColor2 = Color.Yellow;

		Assert.Equal( Color.Red, this.Button( UIElementButtonState.Normal ).BackColor );
		Assert.Equal( Color.Orange, this.Button( UIElementButtonState.Normal ).BorderColor );

		this.manager.ResolutionOrder = ResolutionOrder.StyleThenControl;
		Assert.Equal( Color.Purple, this.Button( UIElementButtonState.Normal ).BackColor );

		this.manager.ResolutionOrder = ResolutionOrder.ControlOnly;
		Assert.Equal( Colors.RibbonGroupBorderColor, this.Button( UIElementButtonState.Normal ).BorderColor );

		this.manager.ResolutionOrder = ResolutionOrder.StyleOnly;
		Assert.Equal( Color.Purple, this.Button( UIElementButtonState.Normal ).BackColor );
		Assert.Equal( Colors.RibbonGroupButtonGradientLight, this.Button( UIElementButtonState.Normal ).BackColor2 );
	}

	[Fact]
	public void SerializationWritesOnlyWhatIsSetAndRestoresTheChangeHandlers()
	{
		Ribbon ribbon = this.manager.Ribbon;
		ribbon.Caption = "Home";
		ribbon.IsMinimized = true;
		ribbon.ApplicationMenu.Visible = true;
		SerializationInfo info = new SerializationInfo( typeof( Ribbon ), new FormatterConverter() );

		( (ISerializable)ribbon ).GetObjectData( info, new StreamingContext() );

		List<string> names = new List<string>();
		foreach ( SerializationEntry entry in info )
			names.Add( entry.Name );
		Assert.Equal( new[] { "Caption", "IsMinimized", "Tabs" }, names );

		ribbon.ContextualTabGroups.Add( new ContextualTabGroup() );
		ribbon.ApplicationMenu.Visible = false;
		ribbon.QuickAccessToolbar.Visible = DefaultableBoolean.True;
		ribbon.GroupSettings.CollapsedAppearance.BackColor = Color.Red;
		ribbon.Appearances.Add( new Infragistics.Win.Appearance { ForeColor = Color.Blue } );

		BinaryFormatter formatter = new BinaryFormatter();
		MemoryStream stream = new MemoryStream();
		formatter.Serialize( stream, ribbon );
		stream.Position = 0;
		Ribbon copy = (Ribbon)formatter.Deserialize( stream );
		List<PropChangeInfo> changes = new List<PropChangeInfo>();
		copy.SubObjectPropChanged += changes.Add;

		copy.Tabs.Single().Groups.Single().Settings.CollapsedAppearance.BackColor = Color.Red;
		copy.ContextualTabGroups.Single().GroupSettings.Appearance.BackColor = Color.Red;
		copy.ApplicationMenu.Visible = true;
		copy.QuickAccessToolbar.Visible = DefaultableBoolean.False;
		copy.GroupSettings.CollapsedAppearance.BackColor = Color.Green;
		copy.Appearances.Single().ForeColor = Color.Red;

		Assert.Equal( "Home", copy.Caption );
		Assert.Equal( new System.Enum[] { PropertyIds.Tabs, PropertyIds.ContextualTabGroups, PropertyIds.ApplicationMenu, PropertyIds.QuickAccessToolbar, PropertyIds.GroupSettings, PropertyIds.Appearance },
			changes.Select( change => change.PropId ) );
	}

	[Fact]
	public void TheContainersCaptionAndSizeRedrawTheCaptionLayOutTheDockAreaAndCollapseTheRibbon()
	{
		Ribbon ribbon = this.manager.Ribbon;
		using ( Form form = new Form { Text = "One", Size = new Size( 400, 300 ) } )
		{
			this.manager.BeginInit();
			this.manager.DockWithinContainer = form;
			ribbon.AutoCollapseThresholdHorizontal = 600;
			this.manager.EndInit();
			form.Show();
			Assert.True( ribbon.isAutoCollapsed );

			int layouts = 0;
			Rectangle redrawn = Rectangle.Empty;
			form.Layout += delegate { layouts++; };
			form.Invalidated += ( sender, e ) => redrawn = e.InvalidRect;
			form.Text = "Two";
			Assert.Equal( 0, layouts );
			Assert.Equal( new Rectangle( 0, 0, form.Width, ribbon.Metrics.CaptionAreaHeight ), redrawn );
			form.Text = "Two\nlines\nhigh";
			Assert.Equal( 1, layouts );

			form.Width = 700;
			Assert.False( ribbon.isAutoCollapsed );
			ribbon.AutoCollapseThresholdHorizontal = 800;
			Assert.True( ribbon.isAutoCollapsed );
			ribbon.AutoCollapseThresholdHorizontal = 500;
			Assert.False( ribbon.isAutoCollapsed );
			form.Width = 450;
			Assert.True( ribbon.isAutoCollapsed );
		}
	}

	[Fact]
	public void DisposeDisposesTheSubObjectsAndChangesAreForwardedUnderTheirPropertyIds()
	{
		Ribbon ribbon = this.manager.Ribbon;
		Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
		List<PropChangeInfo> changes = new List<PropChangeInfo>();
		ribbon.SubObjectPropChanged += changes.Add;

		this.tab.Caption = "Home";
		ribbon.ApplicationMenu.Visible = false;
		ribbon.QuickAccessToolbar.Visible = DefaultableBoolean.True;
		ribbon.GroupSettings.CollapsedAppearance.BackColor = Color.Red;
		RibbonTabSettings tabSettings = ribbon.TabSettings;
		ribbon.ContextualTabGroups.Add( new ContextualTabGroup() );
		ribbon.ContextualTabGroups.Single().GroupSettings.Appearance.BackColor = Color.Red;
		ribbon.Appearances.Add( appearance );
		appearance.ForeColor = Color.Blue;

		Assert.Equal( new System.Enum[] { PropertyIds.Tabs, PropertyIds.ApplicationMenu, PropertyIds.QuickAccessToolbar, PropertyIds.GroupSettings, PropertyIds.ContextualTabGroups, PropertyIds.Appearances, PropertyIds.Appearance },
			changes.Select( change => change.PropId ) );
		Assert.Equal( PropertyIds.Caption, changes[0].Trigger.Trigger.PropId );
		Assert.Same( appearance, changes.Last().Trigger.Source );
		Assert.Equal( Flags.ForeColor, changes.Last().Trigger.PropId );

		this.manager.Dispose();

		Assert.All( new SubObjectBase[] { ribbon, ribbon.Tabs, this.tab, this.group, ribbon.ApplicationMenu, ribbon.QuickAccessToolbar,
			ribbon.GroupSettings, tabSettings, ribbon.ContextualTabGroups.Single(), appearance }, subObject => Assert.True( subObject.Disposed ) );
	}

	[Fact]
	public void KeyTipProvidersAreTabsMenuVisibleToolbarsQuickAccessToolsThenQuickCustomizeTool()
	{
		Ribbon ribbon = this.manager.Ribbon;
		RibbonTab secondTab = new RibbonTab();
		UltraToolbar shown = new UltraToolbar();
		ToolBase tool = new ToolBase();
		ribbon.Tabs.Add( secondTab );
		this.manager.Toolbars.Add( shown );
		this.manager.Toolbars.Add( new UltraToolbar { Visible = false } );
		IKeyTipContainer container = ribbon;

		Assert.Empty( ( (IKeyTipContainer)new UltraToolbarsManager().Ribbon ).GetKeyTipProviders() );
		Assert.Equal( new IKeyTipProvider[] { this.tab, secondTab, shown }, container.GetKeyTipProviders() );

		ribbon.ApplicationMenu.Visible = true;
		ribbon.QuickAccessToolbar.Tools.Add( tool );
		ribbon.QuickAccessToolbar.ToolsHaveBeenBumped = true;
		Assert.Equal( new IKeyTipProvider[] { this.tab, secondTab, ribbon.ApplicationMenu, shown, tool, ribbon.QuickAccessToolbar.QuickCustomizeTool },
			container.GetKeyTipProviders() );

		ribbon.QuickAccessToolbar.ToolsHaveBeenBumped = false;
		Assert.Equal( new IKeyTipProvider[] { this.tab, secondTab, ribbon.ApplicationMenu, shown, tool }, container.GetKeyTipProviders() );

		ribbon.QuickAccessToolbar.Visible = DefaultableBoolean.False;
		ribbon.ApplicationMenu.Visible = false;
		Assert.Equal( new IKeyTipProvider[] { this.tab, secondTab, shown }, container.GetKeyTipProviders() );
	}

	[Fact]
	public void CaptionAccessibilityObjectsAreMadeOnceThroughTheManager()
	{
		Ribbon ribbon = this.manager.Ribbon;
		this.manager.DockWithinContainer = new Form { Text = "Document" };

		AccessibleObject area = ribbon.RibbonCaptionAreaAccessibilityObject;
		AccessibleObject minimize = ribbon.RibbonCaptionMinimizeButtonAccessibilityObject;
		AccessibleObject maximize = ribbon.RibbonCaptionMaximizeButtonAccessibilityObject;

		Assert.Same( area, ribbon.RibbonCaptionAreaAccessibilityObject );
		Assert.Same( minimize, ribbon.RibbonCaptionMinimizeButtonAccessibilityObject );
		Assert.Same( maximize, ribbon.RibbonCaptionMaximizeButtonAccessibilityObject );
		Assert.Equal( AccessibleRole.TitleBar, area.Role );
		Assert.Equal( "Document", area.Name );
		Assert.Equal( AccessibleRole.PushButton, minimize.Role );
		Assert.Equal( "Minimize", minimize.Name );
		Assert.Equal( "Maximize", maximize.Name );
	}
}
