// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers. The colours are this
// stand-in's own, worked out from one face, text and highlight colour per scheme.
namespace Infragistics.Win
{
	using System.Drawing;

	/// <summary>
	/// The colours of the Office2007 style in the colour scheme in use.
	/// </summary>
	public static class Office2007ColorTable
	{
		private static Office2007ColorScheme colorScheme = Office2007ColorScheme.Blue;
		private static Office2007Colors colors = new Office2007Colors( colorScheme );

		/// <summary>
		/// The colour scheme in use; setting it works out the colours again.
		/// </summary>
		public static Office2007ColorScheme ColorScheme
		{
			get { return colorScheme; }
			set
			{
				colorScheme = value;
				colors = new Office2007Colors( value );
			}
		}

		/// <summary>
		/// The colours of the scheme in use.
		/// </summary>
		public static Office2007Colors Colors
		{
			get { return colors; }
		}
	}

	/// <summary>
	/// The colours of one Office2007 colour scheme.
	/// </summary>
	public sealed class Office2007Colors
	{
		internal Office2007Colors( Office2007ColorScheme scheme )
		{
			bool black = scheme == Office2007ColorScheme.Black;
			Color face = black ? Color.FromArgb( 83, 83, 83 ) : Color.FromArgb( 191, 219, 255 );
			Color text = black ? Color.White : Color.FromArgb( 21, 66, 139 );
			Color hot = Color.FromArgb( 255, 214, 104 );
			Color pressed = Color.FromArgb( 251, 140, 60 );
			Color contextual = Utilities.Blend( face, Color.FromArgb( 255, 160, 40 ), 0.5 );

			this.RibbonGroupButtonGradientDark = face;
			this.RibbonGroupButtonGradientLight = Utilities.Blend( face, Color.White, 0.6 );
			this.RibbonGroupButtonHotTrackedGradientDark = hot;
			this.RibbonGroupButtonHotTrackedGradientLight = Utilities.Blend( hot, Color.White, 0.6 );
			this.RibbonGroupButtonPressedGradientDark = pressed;
			this.RibbonGroupButtonPressedGradientLight = Utilities.Blend( pressed, Color.White, 0.6 );
			this.RibbonGroupBorderColor = Utilities.Blend( face, Color.Black, 0.3 );
			this.RibbonGroupBorderColor2 = Utilities.Blend( face, Color.White, 0.3 );
			this.RibbonGroupHotTrackedBorderColor = Utilities.Blend( hot, Color.Black, 0.3 );
			this.RibbonGroupHotTrackedBorderColor2 = Utilities.Blend( hot, Color.White, 0.3 );
			this.GroupBoxHeaderAreaGradientDark = Utilities.Blend( face, Color.Black, 0.1 );
			this.GroupBoxHeaderAreaGradientLight = Utilities.Blend( face, Color.White, 0.3 );
			this.GroupBoxHotTrackedHeaderAreaGradientDark = Utilities.Blend( face, hot, 0.3 );
			this.GroupBoxHotTrackedHeaderAreaGradientLight = Utilities.Blend( face, hot, 0.1 );
			this.ContextualTabGroupCaptionGradientDark = contextual;
			this.ContextualTabGroupCaptionGradientLight = Utilities.Blend( contextual, Color.White, 0.5 );
			this.ContextualTabGroupCaptionHotTrackGradientDark = Utilities.Blend( contextual, hot, 0.5 );
			this.ContextualTabGroupCaptionHotTrackGradientLight = Utilities.Blend( contextual, Color.White, 0.7 );
			this.ButtonForeColor = text;
			this.TabNonSelectedForeColor = black ? Utilities.Blend( text, face, 0.2 ) : text;
		}

		/// <summary>The dark end of a collapsed group button.</summary>
		public Color RibbonGroupButtonGradientDark { get; }

		/// <summary>The light end of a collapsed group button.</summary>
		public Color RibbonGroupButtonGradientLight { get; }

		/// <summary>The dark end of a hot-tracked collapsed group button.</summary>
		public Color RibbonGroupButtonHotTrackedGradientDark { get; }

		/// <summary>The light end of a hot-tracked collapsed group button.</summary>
		public Color RibbonGroupButtonHotTrackedGradientLight { get; }

		/// <summary>The dark end of a pressed collapsed group button.</summary>
		public Color RibbonGroupButtonPressedGradientDark { get; }

		/// <summary>The light end of a pressed collapsed group button.</summary>
		public Color RibbonGroupButtonPressedGradientLight { get; }

		/// <summary>The border of a group.</summary>
		public Color RibbonGroupBorderColor { get; }

		/// <summary>The second border colour of a group.</summary>
		public Color RibbonGroupBorderColor2 { get; }

		/// <summary>The border of a hot-tracked group.</summary>
		public Color RibbonGroupHotTrackedBorderColor { get; }

		/// <summary>The second border colour of a hot-tracked group.</summary>
		public Color RibbonGroupHotTrackedBorderColor2 { get; }

		/// <summary>The dark end of a group caption.</summary>
		public Color GroupBoxHeaderAreaGradientDark { get; }

		/// <summary>The light end of a group caption.</summary>
		public Color GroupBoxHeaderAreaGradientLight { get; }

		/// <summary>The dark end of a hot-tracked group caption.</summary>
		public Color GroupBoxHotTrackedHeaderAreaGradientDark { get; }

		/// <summary>The light end of a hot-tracked group caption.</summary>
		public Color GroupBoxHotTrackedHeaderAreaGradientLight { get; }

		/// <summary>The dark end of a group caption in a contextual tab.</summary>
		public Color ContextualTabGroupCaptionGradientDark { get; }

		/// <summary>The light end of a group caption in a contextual tab.</summary>
		public Color ContextualTabGroupCaptionGradientLight { get; }

		/// <summary>The dark end of a hot-tracked group caption in a contextual tab.</summary>
		public Color ContextualTabGroupCaptionHotTrackGradientDark { get; }

		/// <summary>The light end of a hot-tracked group caption in a contextual tab.</summary>
		public Color ContextualTabGroupCaptionHotTrackGradientLight { get; }

		/// <summary>The text of a button.</summary>
		public Color ButtonForeColor { get; }

		/// <summary>The text of a tab that is not selected.</summary>
		public Color TabNonSelectedForeColor { get; }
	}
}
