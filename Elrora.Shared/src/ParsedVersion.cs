namespace Elrora.Shared
{
	/// <summary>
	/// A version as read from an assembly's file version or version attribute. The text is kept
	/// as written, since a file version need not be four numbers.
	/// </summary>
	public class ParsedVersion
	{
		private string _version;

		public ParsedVersion(string version)
		{
			_version = version;
		}

		public override string ToString()
		{
			return _version;
		}
	}
}
