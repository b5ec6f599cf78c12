using System.Windows.Forms;

namespace Elrora.Shared
{
	/// <summary>
	/// Settings of the environment the program runs in.
	/// </summary>
	public sealed class SettingsManager
	{
		private SettingsManager()
		{
		}

		/// <summary>
		/// Whether the program runs in a Terminal Services (remote desktop) session.
		/// </summary>
		public static bool IsTerminalServices
		{
			get { return SystemInformation.TerminalServerSession; }
		}
	}
}
