// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.Misc
{
	/// <summary>
	/// A button that shows the image of its appearance.
	/// </summary>
	public class UltraButton : System.Windows.Forms.Button
	{
		private Infragistics.Win.Appearance appearance;
		private bool hotTracking;

		/// <summary>
		/// The appearance whose image the button shows.
		/// </summary>
		public Infragistics.Win.Appearance Appearance
		{
			get { return this.appearance; }
			set
			{
				this.appearance = value;
				this.Image = value != null ? value.Image as System.Drawing.Image : null;
			}
		}

		/// <summary>
		/// Whether the button lights up under the mouse: a flat button that does, a standard one
		/// that doesn't.
		/// </summary>
		public bool HotTracking
		{
			get { return this.hotTracking; }
			set
			{
				this.hotTracking = value;
				this.FlatStyle = value ? System.Windows.Forms.FlatStyle.Flat : System.Windows.Forms.FlatStyle.Standard;
			}
		}
	}
}
