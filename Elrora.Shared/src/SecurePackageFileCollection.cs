using System.Collections.ObjectModel;

namespace Elrora.Shared
{
	/// <summary>
	/// The files of a SecurePackage, also found by their path.
	/// </summary>
	public class SecurePackageFileCollection : Collection<SecurePackageFile>
	{
		public SecurePackageFile this[string path]
		{
			get
			{
				foreach (SecurePackageFile file in this)
				{
					if (file.Path == path)
						return file;
				}
				return null;
			}
		}
	}
}
