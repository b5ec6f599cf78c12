using System;
using System.IO;
using System.Reflection;

namespace Elrora.Shared
{
	/// <summary>
	/// Serves "asmres" addresses from embedded assembly resources. The host names the assembly
	/// by its simple name and the path names the manifest resource, so
	/// "asmres://Elrora.Shared.Example/Elrora.Shared.Example.hello.txt" is the resource
	/// "Elrora.Shared.Example.hello.txt" of the assembly Elrora.Shared.Example.
	/// </summary>
	public class AsmResProtocol
	{
		/// <summary>
		/// Returns the resource's stream, or null when the assembly holds no such resource. An
		/// assembly that is neither loaded nor found by name throws.
		/// </summary>
		public Stream GetResourceStream(Uri address)
		{
			// The host comes back lower-cased from Uri, so the loaded assemblies are matched
			// without case before a load by name is tried.
			string assemblyName = address.Host;
			Assembly asm = TypeHelper.FindAssembly(assemblyName, false, null, null);
			if(asm == null)
				asm = Assembly.Load(assemblyName);

			string resourceName = Uri.UnescapeDataString(address.AbsolutePath.TrimStart('/'));
			return asm.GetManifestResourceStream(resourceName);
		}
	}
}
