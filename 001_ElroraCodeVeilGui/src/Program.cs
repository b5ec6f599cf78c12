using System;
using System.Windows.Forms;

namespace Elrora.CodeVeil.Gui
{
	/// <summary>
	/// The program's start.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
