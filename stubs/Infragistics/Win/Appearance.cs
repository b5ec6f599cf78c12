// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win
{
	using System.Drawing;

	/// <summary>
	/// The appearance of an element: the image a button shows, and the values it hands on to the
	/// appearance being resolved.
	/// </summary>
	[System.Serializable]
	public class Appearance : Infragistics.Shared.SubObjectBase
	{
		private object image;
		private AppearanceData data;

		/// <summary>
		/// The image, as the resources hand it over.
		/// </summary>
		public object Image
		{
			get { return this.image; }
			set { this.image = value; }
		}

		/// <summary>The back colour.</summary>
		public Color BackColor
		{
			get { return this.data.BackColor; }
			set { this.data.BackColor = value; this.NotifyPropChange( AppearancePropFlags.BackColor ); }
		}

		/// <summary>The colour the gradient ends with.</summary>
		public Color BackColor2
		{
			get { return this.data.BackColor2; }
			set { this.data.BackColor2 = value; this.NotifyPropChange( AppearancePropFlags.BackColor2 ); }
		}

		/// <summary>The gradient.</summary>
		public GradientStyle BackGradientStyle
		{
			get { return this.data.BackGradientStyle; }
			set { this.data.BackGradientStyle = value; this.NotifyPropChange( AppearancePropFlags.BackGradientStyle ); }
		}

		/// <summary>The border colour.</summary>
		public Color BorderColor
		{
			get { return this.data.BorderColor; }
			set { this.data.BorderColor = value; this.NotifyPropChange( AppearancePropFlags.BorderColor ); }
		}

		/// <summary>The second border colour.</summary>
		public Color BorderColor2
		{
			get { return this.data.BorderColor2; }
			set { this.data.BorderColor2 = value; this.NotifyPropChange( AppearancePropFlags.BorderColor2 ); }
		}

		/// <summary>The text colour.</summary>
		public Color ForeColor
		{
			get { return this.data.ForeColor; }
			set { this.data.ForeColor = value; this.NotifyPropChange( AppearancePropFlags.ForeColor ); }
		}

		/// <summary>The horizontal alignment of the text.</summary>
		public HAlign TextHAlign
		{
			get { return this.data.TextHAlign; }
			set { this.data.TextHAlign = value; this.NotifyPropChange( AppearancePropFlags.TextHAlign ); }
		}

		/// <summary>The vertical alignment of the text.</summary>
		public VAlign TextVAlign
		{
			get { return this.data.TextVAlign; }
			set { this.data.TextVAlign = value; this.NotifyPropChange( AppearancePropFlags.TextVAlign ); }
		}

		/// <summary>How text that does not fit is cut.</summary>
		public TextTrimming TextTrimming
		{
			get { return this.data.TextTrimming; }
			set { this.data.TextTrimming = value; this.NotifyPropChange( AppearancePropFlags.TextTrimming ); }
		}

		/// <summary>The horizontal alignment of the image.</summary>
		public HAlign ImageHAlign
		{
			get { return this.data.ImageHAlign; }
			set { this.data.ImageHAlign = value; this.NotifyPropChange( AppearancePropFlags.ImageHAlign ); }
		}

		/// <summary>The vertical alignment of the image.</summary>
		public VAlign ImageVAlign
		{
			get { return this.data.ImageVAlign; }
			set { this.data.ImageVAlign = value; this.NotifyPropChange( AppearancePropFlags.ImageVAlign ); }
		}

		/// <summary>
		/// Hands on each property that this appearance sets and that is still requested, and takes
		/// it off the request, so that no later source overrides it.
		/// </summary>
		public void MergeData( ref AppearanceData appearance, ref AppearancePropFlags requestedProps )
		{
			AppearancePropFlags merged = requestedProps & this.data.SetProps;

			appearance.Merge( ref this.data, merged );
			requestedProps &= ~merged;
		}

		/// <summary>
		/// Whether the appearance sets anything.
		/// </summary>
		public override bool ShouldSerialize()
		{
			return this.data.SetProps != 0 || this.image != null || base.ShouldSerialize();
		}
	}
}
