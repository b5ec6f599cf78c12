/*
 * Resolves the appearance of collapsed ribbon-group buttons and group captions. It layers the
 * style roles, the group, tab, contextual-tab-group and ribbon settings, the toolbars manager's
 * appearance and fixed per-style defaults onto one AppearanceData. The requestedProps bitmask,
 * passed by ref through every step, carries the properties still unresolved, and each default step
 * clears the flags it fills. The same partial class also lazily creates the caption-area
 * accessibility objects, writes and restores the ribbon through runtime serialization, disposes
 * its sub-objects, re-raises their change notifications under ribbon-level property ids and builds
 * the key-tip provider list.
 */
namespace Infragistics.Win.UltraWinToolbars
{
    #region Ribbon Class

    /// <summary>
    /// Provides functionality for displaying a ribbon.
    /// </summary>
    public partial class Ribbon : Infragistics.Shared.SubObjectBase, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback, IKeyTipContainer
    {
        #region Private members

        #region Constants

        // Appearance properties that are resolved for ribbon groups here and removed from the
        // requested properties afterwards.
        //
        private const Infragistics.Win.AppearancePropFlags GroupResolvedPropFlags = (Infragistics.Win.AppearancePropFlags)0x3E00008L;

        // All appearance properties except the ones above; these are withheld while the
        // toolbars manager's appearance is merged.
        //
        private const Infragistics.Win.AppearancePropFlags ToolbarsManagerExcludedPropFlags = (Infragistics.Win.AppearancePropFlags)0x3FFC1FFFF7L;

        // Appearance property that is only resolved for the normal state and from the
        // ribbon level settings.
        //
        private const Infragistics.Win.AppearancePropFlags ForElementPropFlag = (Infragistics.Win.AppearancePropFlags)0x2000000L;

        // Default gradient style of a collapsed group button in the Office2007 style.
        //
        private const Infragistics.Win.GradientStyle CollapsedGroupButtonGradientStyle = Infragistics.Win.GradientStyle.Glass;

        #endregion // Constants

        #region ResolveGroupButtonAppearance

        /// <summary>
        /// Resolves a collapsed group's button for one element state in four stages: settings and
        /// role passes, the toolbars manager's appearance, Office2007 defaults, and finally
        /// clearing the group-resolved flags. Pressed takes precedence over hot-tracked. A null
        /// group is allowed: the role then comes from the manager's RibbonGroupCollapsed role, and
        /// the helper consults only the ribbon-level settings.
        /// </summary>
        internal void ResolveGroupButtonAppearance(RibbonGroup group, Infragistics.Win.UIElementButtonState state, ref Infragistics.Win.AppearanceData appearance, ref Infragistics.Win.AppearancePropFlags requestedProps)
        {
            // if the ribbon group is to be collapsed use them
            //
            Infragistics.Win.AppStyling.UIRole collapseRole = group != null
                ? group.UIRoleCollapsed
                : StyleUtils.GetRole(this.ToolbarsManager, StyleUtils.Role.RibbonGroupCollapsed);

            // determine whether the group button is pressed
            //
            bool isPressed = Infragistics.Win.Utilities.IsPressed(state);

            // A group whose popup is open or still opening is treated as pressed even when the
            // element state is not, so the button keeps its pressed look while the popup is shown.
            if (!isPressed && group != null)
                isPressed = group.IsGroupPopupOpen || group.IsGroupPopupOpening;

            // Hover counts only when CanHotTrack(null) allows it; otherwise a hovered button
            // resolves exactly like the normal state.
            bool isHotTracked = Infragistics.Win.Utilities.IsHotTracked(state) && this.CanHotTrack(null);
            
            // The two arrays are parallel: the helper merges ids[i] from the settings and uses
            // states[i] with the role in the same pass. It indexes states by the position in ids,
            // so both arrays must have the same length.
            RibbonGroupSettings.AppearanceIds[] appearanceIds;
            Infragistics.Win.AppStyling.RoleState[] roleStates;

            if (isPressed)
            {
                // Example, pressed: the first pass resolves PressedCollapsed with the Pressed role
                // state. The second pass resolves the plain Collapsed id with the Normal state,
                // and requestedProps carries over only what the first pass left unresolved.
                appearanceIds = new RibbonGroupSettings.AppearanceIds[] {
                        RibbonGroupSettings.AppearanceIds.PressedCollapsed,
                        RibbonGroupSettings.AppearanceIds.Collapsed };

                roleStates = new Infragistics.Win.AppStyling.RoleState[] {
                        Infragistics.Win.AppStyling.RoleState.Pressed,
                        Infragistics.Win.AppStyling.RoleState.Normal  };
            }
            else if (isHotTracked)
            {
                appearanceIds = new RibbonGroupSettings.AppearanceIds[] {
                        RibbonGroupSettings.AppearanceIds.HotTrackCollapsed,
                        RibbonGroupSettings.AppearanceIds.Collapsed    };
            
                roleStates = new Infragistics.Win.AppStyling.RoleState[] {
                        Infragistics.Win.AppStyling.RoleState.HotTracked,
                        Infragistics.Win.AppStyling.RoleState.Normal  };
            }
            else
            {
                appearanceIds = new RibbonGroupSettings.AppearanceIds[] { RibbonGroupSettings.AppearanceIds.Collapsed };
                roleStates = new Infragistics.Win.AppStyling.RoleState[] { Infragistics.Win.AppStyling.RoleState.Normal };
            }

            // Passing false keeps the helper from merging each level's general Appearance object,
            // so only the appearance-id entries and the role contribute at this stage.
            this.ResolveGroupAppearanceHelper(group, appearanceIds, roleStates, collapseRole, ref appearance, ref requestedProps, false);

            // Merge the toolbars manager's appearance, restricted to the properties
            // resolved for ribbon groups.
            //
            Infragistics.Win.AppStyling.ResolutionOrderInfo resOrderInfo = Infragistics.Win.AppStyling.StyleUtils.GetResolutionOrder( this.ToolbarsManager );

            // The resolution order decides whether control-level information is used at all; when
            // UseControlInfo is false, the manager's appearance is skipped and only the roles and
            // the defaults below apply.
            if ( resOrderInfo.UseControlInfo && this.ToolbarsManager.HasAppearance )
            {
                // The flags in ToolbarsManagerExcludedPropFlags are taken out of the request
                // before the merge, so the manager's appearance can only fill the remaining
                // properties. They are put back afterwards so the defaults below and the caller
                // still see them as requested.
                Infragistics.Win.AppearancePropFlags savedPropFlags = requestedProps & ToolbarsManagerExcludedPropFlags;
                requestedProps = requestedProps & ~savedPropFlags;
                this.toolbarsManager.Appearance.MergeData( ref appearance, ref requestedProps );
                requestedProps = requestedProps | savedPropFlags;
            }

            // Apply the Office2007 defaults even in the absence of a style
            if (this.ToolbarsManager.StyleResolved == ToolbarStyle.Office2007)
            {
                // BackColor
                if ((requestedProps & AppearancePropFlags.BackColor) != 0
                    && !appearance.HasPropertyBeenSet(AppearancePropFlags.BackColor))
                {
                    // The gradient's dark end follows the same pressed, hot-tracked, normal
                    // precedence used to build the id arrays.
                    if (isPressed)
                        appearance.BackColor = Office2007ColorTable.Colors.RibbonGroupButtonPressedGradientDark;
                    else if (isHotTracked)
                        appearance.BackColor = Office2007ColorTable.Colors.RibbonGroupButtonHotTrackedGradientDark;
                    else
                        appearance.BackColor = Office2007ColorTable.Colors.RibbonGroupButtonGradientDark;

                    // Unset the backcolor now that we've resolved it
                    requestedProps = requestedProps & ~AppearancePropFlags.BackColor;
                }

                // BackColor2
                if ((requestedProps & AppearancePropFlags.BackColor2) != 0
                    && !appearance.HasPropertyBeenSet(AppearancePropFlags.BackColor2))
                {
                    if (isPressed)
                        appearance.BackColor2 = Office2007ColorTable.Colors.RibbonGroupButtonPressedGradientLight;
                    else if (isHotTracked)
                        appearance.BackColor2 = Office2007ColorTable.Colors.RibbonGroupButtonHotTrackedGradientLight;
                    else
                        appearance.BackColor2 = Office2007ColorTable.Colors.RibbonGroupButtonGradientLight;

                    // Each default clears its flag right after setting the value, so that on
                    // return requestedProps lists only what is still unresolved.
                    requestedProps = requestedProps & ~AppearancePropFlags.BackColor2;
                }

                // GradientStyle
                if ((requestedProps & AppearancePropFlags.BackGradientStyle) != 0
                    && !appearance.HasPropertyBeenSet(AppearancePropFlags.BackGradientStyle))
                {
                    // All states share the same gradient style; only the colors vary with the
                    // state.
                    appearance.BackGradientStyle = CollapsedGroupButtonGradientStyle;
                    requestedProps = requestedProps & ~AppearancePropFlags.BackGradientStyle;
                }

                // BorderColor
                if ((requestedProps & AppearancePropFlags.BorderColor) != 0
                    && !appearance.HasPropertyBeenSet(AppearancePropFlags.BorderColor))
                {
                    // Border colors depend only on hot-tracking, so a pressed button that is not
                    // also hot-tracked gets the normal border colors.
                    if (isHotTracked)
                        appearance.BorderColor = Office2007ColorTable.Colors.RibbonGroupHotTrackedBorderColor;
                    else
                        appearance.BorderColor = Office2007ColorTable.Colors.RibbonGroupBorderColor;

                    requestedProps = requestedProps & ~AppearancePropFlags.BorderColor;
                }
                // BorderColor2
                if ((requestedProps & AppearancePropFlags.BorderColor2) != 0
                    && !appearance.HasPropertyBeenSet(AppearancePropFlags.BorderColor2))
                {
					// Mirrors the BorderColor step: hot-tracked buttons get the hot-tracked second
					// border color, every other state the normal one.
					if (isHotTracked)
						appearance.BorderColor2 = Office2007ColorTable.Colors.RibbonGroupHotTrackedBorderColor2;
					else
						appearance.BorderColor2 = Office2007ColorTable.Colors.RibbonGroupBorderColor2;

					requestedProps = requestedProps & ~AppearancePropFlags.BorderColor2;
				}
				// ForeColor
				if ((requestedProps & AppearancePropFlags.ForeColor) != 0
					&& !appearance.HasPropertyBeenSet(AppearancePropFlags.ForeColor))
				{
					// The fore color is the same for every state in this style.
					appearance.ForeColor = Office2007ColorTable.Colors.ButtonForeColor;
					requestedProps = requestedProps & ~AppearancePropFlags.ForeColor;
				}
			}

            // Remove the flags that have been resolved here so they are not applied
            // to the ui elements again.
            //
            requestedProps = requestedProps & ~GroupResolvedPropFlags;
        }

        #endregion // ResolveGroupButtonAppearance

        #region ResolveGroupCaptionAppearance

        /// <summary>
        /// Resolves a group caption. It runs the settings and role passes, merges the toolbars
        /// manager's appearance, fixes the alignment and trimming defaults, then fills gradient
        /// colors chosen by toolbar style, contextual-tab membership and hot-tracking.
        /// Group-resolved flags are cleared at the end as for the button.
        /// </summary>
        internal void ResolveGroupCaptionAppearance(RibbonGroup group, ref Infragistics.Win.AppearanceData appearance, ref Infragistics.Win.AppearancePropFlags requestedProps)
        {
            Infragistics.Win.AppStyling.UIRole captionRole = group != null
                ? group.UIRoleCaption
                : StyleUtils.GetRole(this.ToolbarsManager, StyleUtils.Role.RibbonGroupCaption);

            // Caption hot-tracking comes from the group's resolved state, not from an element
            // state; with no group, the caption always resolves as not hot-tracked.
            bool isHotTrack = group != null ? group.IsHotTrackResolved : false;

            RibbonGroupSettings.AppearanceIds[] appearanceIds;
            Infragistics.Win.AppStyling.RoleState[] roleStates;

            // Hot-tracked captions resolve HotTrackCaption first, then fall back to the plain
            // Caption id with the Normal role state.
            if (isHotTrack)
            {
                appearanceIds = new RibbonGroupSettings.AppearanceIds[] {
                        RibbonGroupSettings.AppearanceIds.HotTrackCaption,
                        RibbonGroupSettings.AppearanceIds.Caption };
                roleStates = new Infragistics.Win.AppStyling.RoleState[] {
                        Infragistics.Win.AppStyling.RoleState.HotTracked,
                        Infragistics.Win.AppStyling.RoleState.Normal };
            }
            else
            {
                appearanceIds = new RibbonGroupSettings.AppearanceIds[] { RibbonGroupSettings.AppearanceIds.Caption };
                roleStates = new Infragistics.Win.AppStyling.RoleState[] { Infragistics.Win.AppStyling.RoleState.Normal };
            }

            // As for the button, only the appearance-id entries and the role are consulted here,
            // not the general Appearance objects.
            this.ResolveGroupAppearanceHelper(group, appearanceIds, roleStates, captionRole, ref appearance, ref requestedProps, false);

			// Merge the toolbars manager's appearance, restricted to the properties
			// resolved for ribbon groups.
			//
			Infragistics.Win.AppStyling.ResolutionOrderInfo resOrderInfo = Infragistics.Win.AppStyling.StyleUtils.GetResolutionOrder( this.ToolbarsManager );

			// Same restricted merge as for the button: the excluded flags are withheld during the
			// manager merge and restored after it.
			if ( resOrderInfo.UseControlInfo && this.ToolbarsManager.HasAppearance )
			{
				Infragistics.Win.AppearancePropFlags savedPropFlags = requestedProps & ToolbarsManagerExcludedPropFlags;
				requestedProps = requestedProps & ~savedPropFlags;
				this.toolbarsManager.Appearance.MergeData( ref appearance, ref requestedProps );
				requestedProps = requestedProps | savedPropFlags;
			}

			// these properties cannot be resolved because they are enums that inherit from the base
            // whose values are not nullable, so set a default before the style gets in
            // a chance to set a value for them
            if ( (requestedProps & AppearancePropFlags.TextTrimming)!= 0 )
            {
                // Set whenever still requested, before any default colors, so these enum
                // properties always end with a defined value.
                appearance.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
                // The if above guarantees the bit is set, so XOR here clears it just as AND-NOT
                // would.
                requestedProps = requestedProps ^ AppearancePropFlags.TextTrimming;
            }
            if ( (requestedProps & AppearancePropFlags.TextHAlign)!= 0 )
            {
                appearance.TextHAlign = Infragistics.Win.HAlign.Center;
                requestedProps = requestedProps ^ AppearancePropFlags.TextHAlign;
            }

            if ( (requestedProps & AppearancePropFlags.TextVAlign)!= 0 )
            {
                appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
                requestedProps = requestedProps ^ AppearancePropFlags.TextVAlign;
            }

            // Caption images are placed at the left and vertically centered, while the caption
            // text is centered both ways.
            if ( (requestedProps & AppearancePropFlags.ImageHAlign)!= 0 )
            {
                // Images resolved in left alignment.
                // 
                appearance.ImageHAlign = Infragistics.Win.HAlign.Left;
                requestedProps = requestedProps ^ AppearancePropFlags.ImageHAlign;
            }

            if ( (requestedProps & AppearancePropFlags.ImageVAlign)!= 0 )
            {
                appearance.ImageVAlign = Infragistics.Win.VAlign.Middle;
                requestedProps = requestedProps ^ AppearancePropFlags.ImageVAlign;
            }



            // These system colors remain the gradient defaults for any toolbar style the switch
            // below does not handle.
            System.Drawing.Color defBackColorGradLT = System.Drawing.SystemColors.ControlDark;
            System.Drawing.Color defBackColorGradEnd = System.Drawing.SystemColors.Control;
            // Only the start and end colors are chosen here; they are applied further down, and
            // only to color properties that are still requested and not yet set.
            switch ( this.ToolbarsManager.StyleResolved )
            {
                case ToolbarStyle.Office2007:
                    // Groups on a tab that belongs to a contextual tab group get
                    // contextual-caption colors; all other groups use the group-box header colors.
                    if ( group != null && group.Tab.ContextualTabGroup != null )
                    {
                        if ( isHotTrack )
                        {
                            // Under the Black color scheme the light color starts the gradient and
                            // the dark color ends it; the other schemes use the reverse order.
                            if ( Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black )
                            {
                                defBackColorGradLT = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionHotTrackGradientLight;
                                defBackColorGradEnd = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionHotTrackGradientDark;
                            }
                            else
                            {
                                defBackColorGradLT = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionHotTrackGradientDark;
                                defBackColorGradEnd = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionHotTrackGradientLight;
                            }
                        }
                        else
                        {
                            // Same scheme-dependent ordering as the hot-tracked branch, using the
                            // non-hot-tracked contextual caption colors.
                            if ( Infragistics.Win.Office2007ColorTable.ColorScheme == Office2007ColorScheme.Black )
                            {
                                defBackColorGradLT = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionGradientLight;
                                defBackColorGradEnd = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionGradientDark;
                            }
                            else
                            {
                                defBackColorGradLT = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionGradientDark;
                                defBackColorGradEnd = Infragistics.Win.Office2007ColorTable.Colors.ContextualTabGroupCaptionGradientLight;
                            }
                        }
                    }
                    else
                    {
                        if ( isHotTrack )
                        {
                            // For ordinary groups, a hot-tracked caption runs from dark to light,
                            // while a normal caption runs from light to dark.
                            defBackColorGradLT = Infragistics.Win.Office2007ColorTable.Colors.GroupBoxHotTrackedHeaderAreaGradientDark;
                            defBackColorGradEnd = Infragistics.Win.Office2007ColorTable.Colors.GroupBoxHotTrackedHeaderAreaGradientLight;
                        }
                        else
                        {
                            defBackColorGradLT = Infragistics.Win.Office2007ColorTable.Colors.GroupBoxHeaderAreaGradientLight;
                            defBackColorGradEnd = Infragistics.Win.Office2007ColorTable.Colors.GroupBoxHeaderAreaGradientDark;
                        }
                    }

					// ForeColor
					if ((requestedProps & AppearancePropFlags.ForeColor) != 0
						&& !appearance.HasPropertyBeenSet(AppearancePropFlags.ForeColor))
					{
						// The caption fore color is defaulted only in the Office2007 style; the
						// other styles leave ForeColor requested for later resolution.
						appearance.ForeColor = Office2007ColorTable.Colors.TabNonSelectedForeColor;
						requestedProps = requestedProps & ~AppearancePropFlags.ForeColor;
					}
                    break;
                // Office2003 and VisualStudio2005 share the toolbar gradient colors, and
                // hot-tracking does not change them.
                case ToolbarStyle.Office2003:
                case ToolbarStyle.VisualStudio2005:
                    defBackColorGradLT = MSColors.ToolbarGradientDark;
                    defBackColorGradEnd = MSColors.ToolbarGradientLight;
                    break;
            }

            // BackColor
            if ( (requestedProps & AppearancePropFlags.BackColor) != 0
                && !appearance.HasPropertyBeenSet( AppearancePropFlags.BackColor ) )
            {
                // BackColor takes the start color and BackColor2 the end color; the vertical
                // gradient set below runs between the two.
                appearance.BackColor = defBackColorGradLT;
                requestedProps = requestedProps & ~AppearancePropFlags.BackColor;
            }

            // BackColor2
            if ((requestedProps & AppearancePropFlags.BackColor2) != 0
                && !appearance.HasPropertyBeenSet(AppearancePropFlags.BackColor2))
            {
                appearance.BackColor2 = defBackColorGradEnd;
                requestedProps = requestedProps & ~AppearancePropFlags.BackColor2;
            }

            // GradientStyle
            if ( ( requestedProps & AppearancePropFlags.BackGradientStyle ) == AppearancePropFlags.BackGradientStyle
                && !appearance.HasPropertyBeenSet( AppearancePropFlags.BackGradientStyle ) )
            {
				// Every style gets a vertical caption gradient when no earlier layer has set the
				// gradient style.
				appearance.BackGradientStyle = GradientStyle.Vertical;
				requestedProps = requestedProps & ~AppearancePropFlags.BackGradientStyle;
            }

			// Remove the flags that have been resolved here so they are not applied
			// to the ui elements again.
			//
			requestedProps = requestedProps & ~GroupResolvedPropFlags;
        }

        #endregion // ResolveGroupCaptionAppearance

        #region ResolveGroupAppearanceHelper

        /// <summary>
        /// Gathers up to four settings levels, from most specific to least: the group, its tab, the
        /// tab's contextual tab group and the ribbon. Only levels that exist and report settings
        /// are consulted, so with a null group only the ribbon settings remain. It runs one
        /// resolution pass per id and state pair. When includeAppearance is true, it then merges
        /// each level's general Appearance between the role lookups for the Normal state.
        /// </summary>
        private void ResolveGroupAppearanceHelper( RibbonGroup group,
                                                RibbonGroupSettings.AppearanceIds[] ids,
                                                Infragistics.Win.AppStyling.RoleState[] states,
                                                Infragistics.Win.AppStyling.UIRole role,
                                                ref Infragistics.Win.AppearanceData appearance,
                                                ref Infragistics.Win.AppearancePropFlags requestedProps,
                                                bool includeAppearance )
        {
            RibbonTab tab = group != null ? group.Tab : null;
            ContextualTabGroup contextualTabGroup = tab != null ? tab.ContextualTabGroup : null;

            RibbonGroupSettings groupSettings = group != null && group.HasSettings ? group.Settings : null;
            RibbonGroupSettings tabSettings = tab != null && tab.HasGroupSettings ? tab.GroupSettings : null;
            RibbonGroupSettings tabGroupSettings = contextualTabGroup != null && contextualTabGroup.HasGroupSettings
                ? contextualTabGroup.GroupSettings : null;
            RibbonGroupSettings ribbonSettings = this.HasGroupSettings ? this.GroupSettings : null;

            Infragistics.Win.AppStyling.ResolutionOrderInfo resOrder = Infragistics.Win.AppStyling.StyleUtils.GetResolutionOrder( this.ToolbarsManager );

            // Passes run in array order, and requestedProps carries what is still unresolved from
            // each pass to the next.
            for ( int i = 0; i < ids.Length; i++ )
            {
                ResolveGroupAppearanceHelper( ref appearance, ref requestedProps,
                    groupSettings,
                    tabSettings,
                    tabGroupSettings,
                    ribbonSettings,
                    ids[i], 
                    role,
                    states[i],
                    resOrder );
            }

            if ( includeAppearance )
            {
                // The role is consulted before or after the control settings according to the
                // resolution order, and it is skipped when no role is available.
                if ( resOrder.UseStyleBefore && role != null )
                    role.ResolveAppearance( ref appearance, ref requestedProps, Infragistics.Win.AppStyling.RoleState.Normal );

                if ( resOrder.UseControlInfo )
                {
                    // ForElementPropFlag is withheld while the group, tab and contextual-tab-group
                    // appearances merge. It is restored before the ribbon-level merge, so only the
                    // ribbon settings can supply that property.
                    Infragistics.Win.AppearancePropFlags savedPropFlags = requestedProps & ForElementPropFlag;
                    requestedProps = requestedProps & ~savedPropFlags;

                    if ( groupSettings != null && groupSettings.HasAppearance )
                        groupSettings.Appearance.MergeData( ref appearance, ref requestedProps );
                    if ( tabSettings != null && tabSettings.HasAppearance )
                        tabSettings.Appearance.MergeData( ref appearance, ref requestedProps );
                    if ( tabGroupSettings != null && tabGroupSettings.HasAppearance )
                        tabGroupSettings.Appearance.MergeData( ref appearance, ref requestedProps );

                    requestedProps = requestedProps | savedPropFlags;

                    if ( ribbonSettings != null && ribbonSettings.HasAppearance )
                        ribbonSettings.Appearance.MergeData( ref appearance, ref requestedProps );
                }

                if ( resOrder.UseStyleAfter && role != null )
                    role.ResolveAppearance( ref appearance, ref requestedProps, Infragistics.Win.AppStyling.RoleState.Normal );
            }
        }

		/// <summary>
		/// Performs one resolution pass for a single appearance id and role state. The order is:
		/// the role when the style comes first, then the settings from group to ribbon, then the
		/// role when the style comes last. ForElementPropFlag is hidden for the whole pass in
		/// non-normal states, and inside the settings merge it reaches only the ribbon level.
		/// </summary>
		private static void ResolveGroupAppearanceHelper( ref Infragistics.Win.AppearanceData appearance, ref Infragistics.Win.AppearancePropFlags requestedProps,
                                                        RibbonGroupSettings groupSettings,
                                                        RibbonGroupSettings tabSettings,
                                                        RibbonGroupSettings tabGroupSettings,
                                                        RibbonGroupSettings ribbonSettings,
                                                        RibbonGroupSettings.AppearanceIds appearanceId,
                                                        Infragistics.Win.AppStyling.UIRole role,
                                                        Infragistics.Win.AppStyling.RoleState state,
                                                        Infragistics.Win.AppStyling.ResolutionOrderInfo order )
        {
			// The element flag only applies to the normal state.
			// 
			bool isNormalState = state == Infragistics.Win.AppStyling.RoleState.Normal;
			// Example: a HotTracked pass with the flag requested stores it in origElementFlag and
			// removes it, so neither the role nor the settings see it. The final line puts it back
			// for the Normal pass that follows. In a Normal pass origElementFlag is zero, so the
			// removal and restore change nothing.
			AppearancePropFlags origElementFlag = isNormalState ? 0 : requestedProps & ForElementPropFlag;
			requestedProps = requestedProps & ~origElementFlag;

			if ( order.UseStyleBefore && null != role )
				role.ResolveAppearance( ref appearance, ref requestedProps, state );

			if ( order.UseControlInfo )
			{
				// Save the old state in temp variable and turn the flag off. It only pertains
				// to the ribbon level settings.
				//
				AppearancePropFlags savedPropFlags = requestedProps & ForElementPropFlag;
				// The flag stays off for the group, tab and contextual-tab-group merges and comes
				// back just before the ribbon-level merge.
				requestedProps = requestedProps & ~savedPropFlags;

				if ( null != groupSettings )
					groupSettings.MergeAppearance( appearanceId, ref appearance, ref requestedProps );
				if ( null != tabSettings )
					tabSettings.MergeAppearance( appearanceId, ref appearance, ref requestedProps );
				if ( null != tabGroupSettings )
					tabGroupSettings.MergeAppearance( appearanceId, ref appearance, ref requestedProps );

				requestedProps = requestedProps | savedPropFlags;

				if ( null != ribbonSettings )
					ribbonSettings.MergeAppearance( appearanceId, ref appearance, ref requestedProps );
			}

			if ( order.UseStyleAfter && null != role )
				role.ResolveAppearance( ref appearance, ref requestedProps, state );

			// Restores the flag hidden for a non-normal state, so the caller still sees it as
			// requested.
			requestedProps = requestedProps | origElementFlag;
        }

        #endregion // ResolveGroupAppearanceHelper

        #region VerifyAutoCollapseState

			/// <summary>
			/// Re-runs the container-resize handling with the container's current size so the
			/// collapsed state of the groups matches it. Nothing happens while the ribbon is
			/// initializing or when there is no dock-within container.
			/// </summary>
			private void VerifyAutoCollapseState()
			{
				if (this.Initializing == false && this.ToolbarsManager.DockWithinContainer != null)
				{
					this.OnDockWithinContainerResized(this.ToolbarsManager.DockWithinContainer.Size);
				}
			}

        #endregion // VerifyAutoCollapseState

        #region VerifyFormCaption

			/// <summary>
			/// Compares the last recorded container caption with the current one. When the caption
			/// has changed, it marks the caption metrics dirty. If that changes the caption area
			/// height, the whole dock area is resized; otherwise only the caption element is
			/// refreshed.
			/// </summary>
			private void VerifyFormCaption()
			{
				string oldText = this.lastDockWithinContainerText;

				// The height is read before the metrics are dirtied, so it can be compared with
				// the recalculated value.
				int oldH = this.Metrics.CaptionAreaHeight;

            if (oldText != this.DockWithinContainerCaption)
				{
					this.Metrics.Dirty(RibbonMetricsFlags.RibbonCaptionChanged);

					int newH = this.Metrics.CaptionAreaHeight;

					// A height change affects the dock area's layout; an unchanged height needs
					// only a repaint of the caption element.
					if (oldH != newH)
					{
						this.RefreshDockAreaSize();
					}
					else
					{
						//  this method will check to see if the element exists and if
						//  it is in the UIElement heirarchy and will then dirty it.
						//
						this.DirtyRibbonCaptionElement();
					}
				}
			}

        #endregion // VerifyFormCaption

        #endregion Private members

        #region Accessibility

        /// <summary>
        /// Returns the accessible object representing the caption area of the ribbon.
        /// </summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
        [System.ComponentModel.Browsable( false )]
        public System.Windows.Forms.AccessibleObject RibbonCaptionAreaAccessibilityObject
        {
            // Created on first access and cached in a field, so later reads return the same
            // instance.
            get
            {
                if ( this.ribbonCaptionAreaAccessibilityObject == null )
                {
                    // The context passes the kind of caption part and the owning ribbon to the
                    // manager's factory; the button objects below also pass a system command
                    // value.
                    object context = new object[] { Ribbon.RibbonAccessibleObjectContext.CaptionArea, this };
                    this.ribbonCaptionAreaAccessibilityObject = this.ToolbarsManager.CreateAccessibilityInstance( context );
                }

                return this.ribbonCaptionAreaAccessibilityObject;
            }
        }

        /// <summary>
        /// Returns the accessible object representing the minimize button in the caption area of the ribbon.
        /// </summary>
        [System.ComponentModel.Browsable( false )]
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
        public System.Windows.Forms.AccessibleObject RibbonCaptionMinimizeButtonAccessibilityObject
        {
            get
            {
                // Same lazy creation as the caption area, with the button's command value as the
                // third context entry.
                if ( this.ribbonCaptionMinimizeButtonAccessibilityObject == null )
                {
                    // 0xF020 is the system minimize command
                    object[] context = new object[] { Ribbon.RibbonAccessibleObjectContext.CaptionButton, this, 0xF020 };
                    this.ribbonCaptionMinimizeButtonAccessibilityObject = this.ToolbarsManager.CreateAccessibilityInstance( context );
                }

                return this.ribbonCaptionMinimizeButtonAccessibilityObject;
            }
        }

        /// <summary>
        /// Returns the accessible object representing the maximize button in the caption area of the ribbon.
        /// </summary>
        [System.ComponentModel.Browsable( false )]
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Advanced )]
        public System.Windows.Forms.AccessibleObject RibbonCaptionMaximizeButtonAccessibilityObject
        {
            get
            {
                // Built like the minimize button object, with the maximize command value.
                if ( this.ribbonCaptionMaximizeButtonAccessibilityObject == null )
                {
                    // 0xF030 is the system maximize command
                    object[] context = new object[] { Ribbon.RibbonAccessibleObjectContext.CaptionButton, this, 0xF030 };
                    this.ribbonCaptionMaximizeButtonAccessibilityObject = this.ToolbarsManager.CreateAccessibilityInstance( context );
                }

                return this.ribbonCaptionMaximizeButtonAccessibilityObject;
            }
        }

        #endregion // Accessibility

        #region ISerializable Members

        // Added a virtual GetObjectData method so that derived classes may
        // serialize their own unique information.
        //
        [System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter )]
        void System.Runtime.Serialization.ISerializable.GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
        {
            // Each property is written only when it differs from its default, so the stream
            // carries just the entries that were changed. The tag is written next, and the
            // derived-class hook runs last.
            if ( this.ShouldSerializeAccessibleDescription() )
                Shared.Serialization.Utils.SerializeProperty( info, "AccessibleDescription", this.accessibleDescription );

            if ( this.appearances != null && this.appearances.ShouldSerialize() )
                Shared.Serialization.Utils.SerializeProperty( info, "Appearances", this.appearances );

            // -1 marks a threshold that has not been set, so such thresholds are not written.
            if ( this.autoCollapseThresholdHorizontal != -1 )
                Shared.Serialization.Utils.SerializeProperty( info, "AutoCollapseThresholdHorizontal", this.autoCollapseThresholdHorizontal );

            if ( this.autoCollapseThresholdVertical != -1 )
                Shared.Serialization.Utils.SerializeProperty( info, "AutoCollapseThresholdVertical", this.autoCollapseThresholdVertical );

            if ( this.caption != null )
                Shared.Serialization.Utils.SerializeProperty( info, "Caption", this.caption );

            if ( this.captionInactive != null )
                Shared.Serialization.Utils.SerializeProperty( info, "CaptionInactive", this.captionInactive );

            if ( this.ShouldSerializeContextualTabGroups() )
                Shared.Serialization.Utils.SerializeProperty( info, "ContextualTabGroups", this.contextualTabGroups );

            if ( this.ShouldSerializeApplicationMenu() )
                Shared.Serialization.Utils.SerializeProperty( info, "ApplicationMenu", this.applicationMenu );

            if ( this.applicationMenuButtonImage != null )
                Shared.Serialization.Utils.SerializeProperty( info, "ApplicationMenuButtonImage", this.applicationMenuButtonImage );

            // The group border style is written only when it is not Default.
            if ( this.groupBorderStyle != Infragistics.Win.UIElementBorderStyle.Default )
                Shared.Serialization.Utils.SerializeProperty( info, "GroupBorderStyle", this.groupBorderStyle );

            if ( this.ShouldSerializeGroupSettings() )
                Shared.Serialization.Utils.SerializeProperty( info, "GroupSettings", this.groupSettings );

            if ( this.ShouldSerializeIsMinimized() )
                Shared.Serialization.Utils.SerializeProperty( info, "IsMinimized", this.isMinimized );

            if ( this.ShouldSerializeQuickAccessToolbar() )
                Shared.Serialization.Utils.SerializeProperty( info, "QuickAccessToolbar", this.quickAccessToolbar );

            // The selected tab is written only when one is set.
            if ( null != this.selectedTab )
                Shared.Serialization.Utils.SerializeProperty( info, "SelectedTab", this.selectedTab );

            if ( this.ShouldSerializeTabs() )
                Shared.Serialization.Utils.SerializeProperty( info, "Tabs", this.tabs );

            if ( this.ShouldSerializeTabSettings() )
                Shared.Serialization.Utils.SerializeProperty( info, "TabSettings", this.tabSettings );

            // Only a true Visible value is written; a ribbon with visible false writes no entry
            // for it.
            if ( this.visible )
                Shared.Serialization.Utils.SerializeProperty( info, "Visible", this.visible );

            this.SerializeTag( info );

            // Runs after all ribbon entries are added, so a derived override can append its own
            // entries.
            this.GetObjectData( info, context );
        }

        /// <summary>
        /// Called during serialization so that derived classes may add their own information.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The streaming context.</param>
        protected virtual void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
        {
        }

        // Added a virtual OnDeserialization method so that it may be 
        // overridden by derived classes.
        //
        /// <summary>
        /// Called when deserialization of the object is complete.
        /// </summary>
        protected virtual void OnDeserialization( object sender )
        {
        }

        /// <summary>
        /// GetObjectData writes only property values, so the change handlers that link the restored
        /// sub-objects to this ribbon are attached here once deserialization has finished. Any
        /// sub-object that was not restored is left null and skipped.
        /// </summary>
        void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization( object sender )
        {
            // Restore event handlers
            // 
            if ( null != this.contextualTabGroups )
                this.contextualTabGroups.SubObjectPropChanged += this.SubObjectPropChangeHandler;

            if ( null != this.applicationMenu )
                this.applicationMenu.SubObjectPropChanged += this.SubObjectPropChangeHandler;

            if ( null != this.quickAccessToolbar )
                this.quickAccessToolbar.SubObjectPropChanged += this.SubObjectPropChangeHandler;

            if ( null != this.groupSettings )
                this.groupSettings.SubObjectPropChanged += new Infragistics.Shared.PropChangeEventHandler( this.SubObjectPropChangeHandler );

            if ( this.tabs != null )
                this.tabs.SubObjectPropChanged += new Infragistics.Shared.PropChangeEventHandler( this.SubObjectPropChangeHandler );

            if ( null != this.tabSettings )
                this.tabSettings.SubObjectPropChanged += new Infragistics.Shared.PropChangeEventHandler( this.SubObjectPropChangeHandler );

            if ( null != this.appearances )
            {
                this.appearances.SubObjectPropChanged += this.SubObjectPropChangeHandler;

                // The restored appearances collection is initialized with the ribbon's
                // appearance-manager property ids before the derived-class hook runs.
                this.appearances.Initialize( null, this.AppearanceManagerPropIds );
            }

            // The derived-class hook runs after the ribbon has rewired its own sub-objects.
            this.OnDeserialization( sender );
        }

        #endregion // ISerializable Members

        #region Base Class Overrides

        #region OnDispose

        /// <summary>
        /// Overridden. Called when the object is being disposed.
        /// </summary>
        protected override void OnDispose()
        {
            // release these so the garbage collector knows to collect these objects
            //
            if ( null != this.appearances )
                this.appearances.Dispose();

            // The Has checks dispose only settings objects that exist; the base disposal runs
            // after all owned sub-objects are released.
            if ( this.HasTabSettings )
                this.TabSettings.Dispose();

            if ( this.HasGroupSettings )
                this.GroupSettings.Dispose();

            if ( this.tabs != null )
                this.tabs.Dispose();

            if ( this.contextualTabGroups != null )
                this.contextualTabGroups.Dispose();

            if ( this.applicationMenu != null )
                this.applicationMenu.Dispose();

            if ( null != this.quickAccessToolbar )
                this.quickAccessToolbar.Dispose();

            base.OnDispose();
        }

        #endregion // OnDispose

        #region OnSubObjectPropChanged

        /// <summary>
        /// Handles the PropChangeEvent for subobjects
        /// </summary>
        /// <param name="propChange">The change object</param>
        protected override void OnSubObjectPropChanged( Infragistics.Shared.PropChangeInfo propChange )
        {
            // The change is processed first; it is then mapped to a ribbon-level property id and
            // raised again from this ribbon.
            this.ProcessPropChange( propChange );

            PropertyIds propId;

            // Each known sub-object maps to its own ribbon property id, and the original change
            // object is forwarded as the trigger.
            if ( propChange.Source == this.tabs )
                propId = PropertyIds.Tabs;
            else if ( propChange.Source == this.applicationMenu )
            {
                // Update the form region since the system caption button area is controled by the application menu.
                //
                if ( null != this.toolbarsManager && this.toolbarsManager.Initialized && PropertyIds.Visible == (PropertyIds)propChange.PropId )
                    this.toolbarsManager.UpdateFormRegion();

                // The region update above happens only for a change to the menu's Visible
                // property, and only after the manager has finished initializing.
                propId = PropertyIds.ApplicationMenu;
            }
            else if ( propChange.Source == this.quickAccessToolbar )
                propId = PropertyIds.QuickAccessToolbar;
            else if ( propChange.Source == this.tabSettings )
                propId = PropertyIds.TabSettings;
            else if ( propChange.Source == this.groupSettings )
                propId = PropertyIds.GroupSettings;
            else if ( propChange.Source == this.contextualTabGroups )
                propId = PropertyIds.ContextualTabGroups;
            else if ( propChange.Source == this.appearances )
            {
                // For the appearances collection, the collection's own PropId is passed on as the
                // ribbon property id and its inner Trigger replaces the wrapper, so listeners
                // receive the change that started it.
                propId = (PropertyIds)propChange.PropId;
                propChange = propChange.Trigger;
            }
            else
            {
                // A change from any other source is forwarded with -1 as the property id.
                propId = (PropertyIds)( -1 );
            }

            // just bounce the notification
            //
            this.NotifyPropChange( propId, propChange );
        }

        #endregion // OnSubObjectPropChanged

        #region ToString
        /// <summary>
        /// Returns the string representation of this ribbon.
        /// </summary>
        /// <returns>An empty string.</returns>
        public override string ToString()
        {
            return string.Empty;
        }
        #endregion // ToString

        #endregion Base Class Overrides

        #region IKeyTipContainer

        /// <summary>
        /// The ribbon has nothing to reset when key tips are deactivated.
        /// </summary>
        void IKeyTipContainer.Deactivate()
        {

        }

        /// <summary>
        /// Builds the provider array in two passes: it counts first, then fills in the same order,
        /// so both passes must apply the same conditions or the array will be too short or end with
        /// empty slots. The order is tabs, application menu, visible toolbars, quick access tools,
        /// then the quick customize tool. Example: 3 tabs, a visible menu, 1 of 2 toolbars visible
        /// and a visible quick access toolbar with 4 tools and bumped tools gives 3 + 1 + 1 + 4 + 1
        /// = 10.
        /// </summary>
        IKeyTipProvider[] IKeyTipContainer.GetKeyTipProviders()
        {
            int count = 0;
            if ( null != this.tabs )
                count += this.Tabs.Count;

            if ( this.IsApplicationMenuVisible )
                count++;

            foreach ( UltraToolbar toolbar in this.ToolbarsManager.Toolbars )
            {
                if ( toolbar.Visible )
                    count++;
            }

            // Quick access tools count only when the toolbar is visible as resolved, not merely
            // when it exists.
            if ( null != this.quickAccessToolbar && this.QuickAccessToolbar.VisibleResolved )
            {
                count += this.QuickAccessToolbar.Tools.Count;
                // Bumped tools add one slot for the quick customize tool, which then becomes the
                // provider for reaching them.
                if ( this.QuickAccessToolbar.ToolsHaveBeenBumped )
                    count++;
            }

            IKeyTipProvider[] list = new IKeyTipProvider[count];
            int index = 0;

            if ( null != this.tabs )
            {
                // The tabs fill the first Tabs.Count slots, and index then points just past them.
                this.Tabs.CopyTo( list, index );
                index += this.Tabs.Count;
            }

            if ( this.IsApplicationMenuVisible )
                list[index++] = this.ApplicationMenu;

            foreach ( UltraToolbar toolbar in this.ToolbarsManager.Toolbars )
            {
                if ( toolbar.Visible )
                    list[index++] = toolbar;
            }

            if ( null != this.quickAccessToolbar && this.QuickAccessToolbar.VisibleResolved )
            {
                // The quick access tools are copied as a block after the toolbars; the customize
                // tool, when present, takes the last slot.
                this.QuickAccessToolbar.Tools.CopyTo( list, index );
                index += this.QuickAccessToolbar.Tools.Count;

                if ( this.QuickAccessToolbar.ToolsHaveBeenBumped )
                    list[index++] = this.QuickAccessToolbar.QuickCustomizeTool;
            }

            return list;
        }

        /// <summary>
        /// Always false, so the ribbon's key tips are never reused from a parent container.
        /// </summary>
        bool IKeyTipContainer.ReuseParentKeyTips
        {
            get { return false; }
        }

        #endregion // IKeyTipContainer
    }

    #endregion // Ribbon Class
}
