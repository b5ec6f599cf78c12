using System.Runtime.CompilerServices;

namespace Elrora.Shared
{
	/// <summary>
	/// The library's own strings (Elrora.Shared.resx), read through <see cref="StaticResources"/>.
	/// A name with no entry returns the name itself.
	/// </summary>
	internal sealed class SR
	{
		private static readonly StaticResources _resources = StaticResources.CreateForAssembly(typeof(SR).Assembly);

		private SR()
		{
		}

		internal static string GetString(string name)
		{
			return GetString(name, null);
		}

		/// <summary>
		/// StaticResources searches the assembly of the method that calls it, so this method must
		/// stay a frame of its own.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetString(string name, params object[] args)
		{
			return _resources.GetString(name, false, args);
		}
	}
}
