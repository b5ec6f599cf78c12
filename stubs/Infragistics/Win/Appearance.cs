// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win
{
	/// <summary>
	/// The appearance of an element: the image a button shows.
	/// </summary>
	public class Appearance
	{
		private object image;

		/// <summary>
		/// The image, as the resources hand it over.
		/// </summary>
		public object Image
		{
			get { return this.image; }
			set { this.image = value; }
		}
	}
}
