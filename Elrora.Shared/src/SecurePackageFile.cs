namespace Elrora.Shared
{
	/// <summary>
	/// One file of a SecurePackage: its path within the package and its bytes.
	/// </summary>
	public class SecurePackageFile
	{
		private string _path;
		private byte[] _data;

		public string Path
		{
			get { return _path; }
			set { _path = value; }
		}

		public byte[] Data
		{
			get { return _data; }
			set { _data = value; }
		}
	}
}
