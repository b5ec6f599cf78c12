using System;
using System.Reflection;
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
			Application.AddMessageFilter(new HelpKeyFilter());
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Windows turns F1 into a help request that starts at the focused control and goes up
		/// its parents until one handles it; Mono's Windows Forms does neither, so it is done here.
		/// </summary>
		private class HelpKeyFilter : IMessageFilter
		{
			private const int WM_KEYDOWN = 0x100;
			private static readonly MethodInfo onHelpRequested = typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance);

			public bool PreFilterMessage(ref Message m)
			{
				Control control = m.Msg == WM_KEYDOWN && (Keys)(int)m.WParam == Keys.F1 ? Control.FromHandle(m.HWnd) : null;
				if(control == null)
					return false;

				HelpEventArgs e = new HelpEventArgs(Control.MousePosition);
				for(; control != null && !e.Handled; control = control.Parent)
					onHelpRequested.Invoke(control, new object[] { e });
				return true;
			}
		}
	}
}
