using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Elrora.Shared
{
	/// <summary>Provides support for drop shadow text.</summary>
	public class ShadowLabel : Label
	{
		private DropShadow _dropShadow;

		/// <summary>Get or set url of link.</summary>
		string _url;

		/// <summary>Occurs when this <see cref="ShadowLabel"/> is clicked.</summary>
		[Category("Action")]
		public event EventHandler LinkClicked;

		/// <summary>
		/// Raises the <see cref="LinkClicked"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnLinkClicked(EventArgs e)
		{
			if (LinkClicked != null)
				LinkClicked(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Control.Click"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);

			// If link, raise the LinkClicked event
			if (_url != null)
				OnLinkClicked(e);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ShadowLabel"/> class.
		/// </summary>
		public ShadowLabel()
		{
			SetStyle(ControlStyles.UserPaint | 
				ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.CacheText |
				ControlStyles.OptimizedDoubleBuffer, true);
			BackColor = Color.Empty;
			// Passing null goes through the setter, which creates a default DropShadow and hooks
			// its Changed event, so _dropShadow is never null after construction.
			DropShadow = null;// initialize with the default
		}

		/// <summary>Drop shadow text changed.</summary>
		private void _dropShadow_Changed(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		/// <summary>Get or set drop shadow specifications.</summary>
		[Category("Appearance")]
		public DropShadow DropShadow
		{
			get { return _dropShadow; }
			// The handler is unhooked from the old shadow first, so a replaced instance can no
			// longer invalidate this label.
			set
			{
				// If an existing object exists, but its event-Handler
				if (_dropShadow != null)
				{
					// Remove the event handler.
					_dropShadow.Changed -= new EventHandler(_dropShadow_Changed);
				}

				// If one wasn't passed, create a new default one.
				if (value == null)
					value = new DropShadow();

				// Set instance variable.
				_dropShadow = value;

				// Register with Changed event.
				_dropShadow.Changed += new EventHandler(_dropShadow_Changed);

				//Redraw control
				this.Invalidate();
			}
		}

		/// <summary>
		/// Whether the <see cref="ShadowLabel.DropShadow"/> property should be serialized at runtime.
		/// </summary>
		/// <remarks>
		/// Called by runtime serialization system to find out whether the <see cref="ShadowLabel.DropShadow"/> property should be serialized at runtime.
		/// </remarks>
		/// <returns>
		/// <b>true</b> if the <see cref="ShadowLabel.DropShadow"/> property's differs from its default value; otherwise <b>false</b>.
		/// </returns>
		private bool ShouldSerializeDropShadow()
		{
			// _dropShadow is never null here because the constructor always assigns it.
			return _dropShadow.ShouldSerialize();
		}

		/// <summary>
		/// Reset the <see cref="ShadowLabel.DropShadow"/> property's value to its default value.
		/// </summary>
		private void ResetDropShadow()
		{
			_dropShadow.Reset();
		}

		/// <summary>Get or set url of link.</summary>
		[
			Category("Behavior")
		]
		public string Url
		{
			get { return _url; }

			set
			{
				// An empty string is stored as null, so an empty Url never shows a hand cursor and
				// never raises LinkClicked.
				if (value != null && value.Length == 0)
					value = null;
				_url = value;
				Cursor = value == null ? Cursors.Default : Cursors.Hand;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets the required creation parameters when the control handle is created.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="CreateParams"/> that contains the required creation parameters when the handle to the control is created.
		/// </returns>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ClassName = null;//prevent PaintBackground (sometimes by parent?)
				return cp;
			}
		}

		/// <summary>
		/// Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			//OnPaintBackground required when custom-drawing
			OnPaintBackground(e); //prevent chevrons at corners, ugly borders, etc.

			Rectangle rctContentBounds = GetOffsetRectangle(Size);

			if (_url != null)
			{
				// The underline is applied to a temporary font only, so the Font property
				// itself keeps no underline.
				using (Font drawFont = new Font(this.Font, this.Font.Style | FontStyle.Underline))
					ImageEffects.PaintText(e.Graphics, Text, this.ForeColor, drawFont, base.TextAlign, 0, 0, Image, false, _dropShadow, rctContentBounds);
			}
			else
			{
				ImageEffects.PaintText(e.Graphics, Text, this.ForeColor, Font, base.TextAlign, 0, 0, Image, false, _dropShadow, rctContentBounds);
			}
		}

		private Rectangle GetOffsetRectangle(Size proposedSize)
		{
			Rectangle rctContentBounds = new Rectangle(0, 0, proposedSize.Width, proposedSize.Height);

			// Compensate for descender area :(
			if (TextAlign == ContentAlignment.BottomCenter ||
				TextAlign == ContentAlignment.BottomLeft ||
				TextAlign == ContentAlignment.BottomRight)
			{
				// The ascent ratio is below 1 for ordinary fonts, so the ceiling normally trims
				// one pixel from the height of bottom-aligned text.
				float fAscentRatio = (float) Font.FontFamily.GetCellAscent(Font.Style) / (float) Font.FontFamily.GetEmHeight(Font.Style);
				rctContentBounds.Height -= (int) Math.Ceiling(fAscentRatio);
			}

			// What's the alignment and whatnot?
			bool bHorizontalAlignment = (TextAlign & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0;
			bool bVerticalAlignment = (TextAlign & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0;

			// Provide room for drop shadows (fudge to the inside)
			if (DropShadow.Visible)
			{
				// Edge-anchored text is shifted inward so the shadow fits; for Size 6, OffsetX 2
				// the left inset is 6/2-2 = 1 and the right inset is 6/2+2 = 5. Centered axes are
				// left alone.
				if (!bHorizontalAlignment)
				{
					 // A negative offset casts the shadow to the left, so the text moves right by
					 // that amount to keep the shadow inside the control; below, only a positive
					 // offset shrinks the room left for the blur.
					 if (DropShadow.OffsetX < 0)
						rctContentBounds.X -= DropShadow.OffsetX;
					rctContentBounds.X += Math.Max(0, DropShadow.Size/2 - Math.Max(0, DropShadow.OffsetX));
					// Width loses whatever X gained, so the right edge stays at the original width
					// before the right-side inset is taken off.
					rctContentBounds.Width -= rctContentBounds.X; // jump back to orig X
					rctContentBounds.Width -= Math.Max(0, DropShadow.Size/2 + DropShadow.OffsetX);
				}
				if (!bVerticalAlignment)
				{
					if (DropShadow.OffsetY < 0)
						rctContentBounds.Y -= DropShadow.OffsetY;
					rctContentBounds.Y += Math.Max(0, DropShadow.Size/2 - Math.Max(0, DropShadow.OffsetY));
					rctContentBounds.Height -= rctContentBounds.Y; // jump back to orig Y
					rctContentBounds.Height -= Math.Max(0, DropShadow.Size/2 + DropShadow.OffsetY);
				}
			}

			return rctContentBounds;
		}

		/// <summary>
		/// Retrieves the size of a rectangular area into which a control can be fitted.
		/// </summary>
		/// <param name="proposedSize">The custom-sized area for a control.</param>
		/// <returns>
		/// An ordered pair of type <see cref="Size"/> representing the width and height of a rectangle.
		/// </returns>
		public override Size GetPreferredSize(Size proposedSize)
		{
			// Empty text gets the base label's size, so no Graphics is created and nothing is
			// measured.
			if (this.Text == null || this.Text.Length == 0)
				return base.GetPreferredSize(proposedSize);

			base.GetPreferredSize(proposedSize);

			// Take off the TAIL for the message
			Rectangle rctContentBounds = GetOffsetRectangle(new Size(int.MaxValue/2, proposedSize.Height));


			using (StringFormat sf = this.MakeStringFormat())
			{
				using (Graphics g = this.CreateGraphics())
				{
					// Measuring uses the same StringFormat as painting, so the preferred size
					// matches what OnPaint draws.
					SizeF szf = g.MeasureString(this.Text, this.Font, int.MaxValue, sf);

					// Adds the combined left and right shadow insets to the measured text width.
					// With the example above that is 1 + 5 = 6 extra pixels.
					szf.Width += Math.Max(0, int.MaxValue/2 - rctContentBounds.Width);
					// The measured height is returned unchanged, so vertical shadow room is not
					// added to the preferred size.
					rctContentBounds.Height += rctContentBounds.Y;

					return new Size((int) Math.Ceiling(szf.Width), (int) Math.Ceiling(szf.Height));
				}
			}
		}

		/// <summary>
		/// Returns the proper-configured string format based on given values.
		/// </summary>
		/// <returns>Provides text layout information.</returns>
		private StringFormat MakeStringFormat()
		{
			//Leave it to the underlying operating system (GUI)
			StringFormat sf = ImageEffects.AdjustFormatToAlignment(StringFormat.GenericTypographic,
				TextAlign);
			sf.HotkeyPrefix = UseMnemonic ? System.Drawing.Text.HotkeyPrefix.Show : System.Drawing.Text.HotkeyPrefix.None;

			// Available?
			sf.FormatFlags &= ~(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit);
			sf.FormatFlags |= StringFormatFlags.NoClip;

			// AutoSize?
			// Added LineLimit to StringFormat to get same character session; good!
			if (this.AutoSize)
			{
				sf.FormatFlags |= StringFormatFlags.LineLimit;
				// Without this, trailing spaces at the end of the first line of multiline text are
				// dropped from the measurement.
				sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces; //or no TAIL in 1st \n in multiline AutoSize ctrls
				sf.LineAlignment = StringAlignment.Near;
				sf.FormatFlags |= StringFormatFlags.NoWrap;
			}
			else if (AutoEllipsis)
			{
				//ei, NoClip is active; flip it off
				sf.FormatFlags &= ~StringFormatFlags.NoClip;
				sf.Trimming = StringTrimming.EllipsisCharacter;
			}

			return sf;
		}
	}
}
