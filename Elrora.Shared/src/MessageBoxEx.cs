namespace Elrora.Shared
{
	/// <summary>
	/// The extended message box that an <see cref="IMessageBoxHelper"/> gives help for. The files
	/// of this library use only its type, so it holds no members yet.
	/// </summary>
	public class MessageBoxEx
	{
	}
}
