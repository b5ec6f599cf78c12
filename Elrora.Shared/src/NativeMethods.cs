namespace Elrora.Shared
{
	/// <summary>
	/// Windows constants for layered windows (user32), as <see cref="TransparentForm"/> also holds
	/// them privately.
	/// </summary>
	internal sealed class NativeMethods
	{
		internal const int WS_EX_LAYERED = 0x80000;
		internal const uint ULW_ALPHA = 0x02;

		private NativeMethods()
		{
		}
	}
}
