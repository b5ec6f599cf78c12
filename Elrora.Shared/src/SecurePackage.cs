namespace Elrora.Shared
{
	/// <summary>
	/// The report package of an exception: the report and the files gathered with it.
	/// </summary>
	public class SecurePackage
	{
		private SecurePackageFileCollection _files = new SecurePackageFileCollection();

		public SecurePackageFileCollection Files
		{
			get { return _files; }
		}
	}
}
