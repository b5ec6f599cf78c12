// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win
{
	using System.Drawing;

	/// <summary>
	/// The values of an appearance being resolved, each marked once it has been set.
	/// </summary>
	[System.Serializable]
	public struct AppearanceData
	{
		private AppearancePropFlags setProps;
		private Color backColor;
		private Color backColor2;
		private GradientStyle backGradientStyle;
		private Color borderColor;
		private Color borderColor2;
		private Color foreColor;
		private HAlign textHAlign;
		private VAlign textVAlign;
		private TextTrimming textTrimming;
		private HAlign imageHAlign;
		private VAlign imageVAlign;

		/// <summary>The back colour.</summary>
		public Color BackColor
		{
			get { return this.backColor; }
			set { this.backColor = value; this.setProps |= AppearancePropFlags.BackColor; }
		}

		/// <summary>The colour the gradient ends with.</summary>
		public Color BackColor2
		{
			get { return this.backColor2; }
			set { this.backColor2 = value; this.setProps |= AppearancePropFlags.BackColor2; }
		}

		/// <summary>The gradient.</summary>
		public GradientStyle BackGradientStyle
		{
			get { return this.backGradientStyle; }
			set { this.backGradientStyle = value; this.setProps |= AppearancePropFlags.BackGradientStyle; }
		}

		/// <summary>The border colour.</summary>
		public Color BorderColor
		{
			get { return this.borderColor; }
			set { this.borderColor = value; this.setProps |= AppearancePropFlags.BorderColor; }
		}

		/// <summary>The second border colour.</summary>
		public Color BorderColor2
		{
			get { return this.borderColor2; }
			set { this.borderColor2 = value; this.setProps |= AppearancePropFlags.BorderColor2; }
		}

		/// <summary>The text colour.</summary>
		public Color ForeColor
		{
			get { return this.foreColor; }
			set { this.foreColor = value; this.setProps |= AppearancePropFlags.ForeColor; }
		}

		/// <summary>The horizontal alignment of the text.</summary>
		public HAlign TextHAlign
		{
			get { return this.textHAlign; }
			set { this.textHAlign = value; this.setProps |= AppearancePropFlags.TextHAlign; }
		}

		/// <summary>The vertical alignment of the text.</summary>
		public VAlign TextVAlign
		{
			get { return this.textVAlign; }
			set { this.textVAlign = value; this.setProps |= AppearancePropFlags.TextVAlign; }
		}

		/// <summary>How text that does not fit is cut.</summary>
		public TextTrimming TextTrimming
		{
			get { return this.textTrimming; }
			set { this.textTrimming = value; this.setProps |= AppearancePropFlags.TextTrimming; }
		}

		/// <summary>The horizontal alignment of the image.</summary>
		public HAlign ImageHAlign
		{
			get { return this.imageHAlign; }
			set { this.imageHAlign = value; this.setProps |= AppearancePropFlags.ImageHAlign; }
		}

		/// <summary>The vertical alignment of the image.</summary>
		public VAlign ImageVAlign
		{
			get { return this.imageVAlign; }
			set { this.imageVAlign = value; this.setProps |= AppearancePropFlags.ImageVAlign; }
		}

		/// <summary>
		/// The properties that have been set.
		/// </summary>
		internal AppearancePropFlags SetProps
		{
			get { return this.setProps; }
		}

		/// <summary>
		/// Whether all of the given properties have been set.
		/// </summary>
		public bool HasPropertyBeenSet( AppearancePropFlags props )
		{
			return ( this.setProps & props ) == props;
		}

		/// <summary>
		/// Copies the given properties from the source.
		/// </summary>
		internal void Merge( ref AppearanceData source, AppearancePropFlags props )
		{
			if ( ( props & AppearancePropFlags.BackColor ) != 0 ) this.BackColor = source.backColor;
			if ( ( props & AppearancePropFlags.BackColor2 ) != 0 ) this.BackColor2 = source.backColor2;
			if ( ( props & AppearancePropFlags.BackGradientStyle ) != 0 ) this.BackGradientStyle = source.backGradientStyle;
			if ( ( props & AppearancePropFlags.BorderColor ) != 0 ) this.BorderColor = source.borderColor;
			if ( ( props & AppearancePropFlags.BorderColor2 ) != 0 ) this.BorderColor2 = source.borderColor2;
			if ( ( props & AppearancePropFlags.ForeColor ) != 0 ) this.ForeColor = source.foreColor;
			if ( ( props & AppearancePropFlags.TextHAlign ) != 0 ) this.TextHAlign = source.textHAlign;
			if ( ( props & AppearancePropFlags.TextVAlign ) != 0 ) this.TextVAlign = source.textVAlign;
			if ( ( props & AppearancePropFlags.TextTrimming ) != 0 ) this.TextTrimming = source.textTrimming;
			if ( ( props & AppearancePropFlags.ImageHAlign ) != 0 ) this.ImageHAlign = source.imageHAlign;
			if ( ( props & AppearancePropFlags.ImageVAlign ) != 0 ) this.ImageVAlign = source.imageVAlign;
		}
	}
}
