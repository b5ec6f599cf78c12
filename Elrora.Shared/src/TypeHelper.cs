using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Security.Principal;

namespace Elrora.Shared
{
	public class TypeHelper
	{
		public TypeHelper()
		{
		}
		
		#region Assembly Name Strings

		public static string GetNonVersionedAssemblyName(System.Reflection.Assembly asm)
		{
			return GetNonVersionedAssemblyName(asm.FullName);
		}

		public static string GetNonVersionedAssemblyName(string assemblyName)
		{
			// Strips the ", Version=x.y.z.w" segment so assemblies differing only by version
			// compare equal. Culture and key token stay.
			return System.Text.RegularExpressions.Regex.Replace(assemblyName, @",\s*Version=([0-9\.]*)\s*",String.Empty,RegexOptions.Compiled);
		}

		public static string GetNonVersionedAssemblyQualifiedName(System.Type type)
		{
			return System.Text.RegularExpressions.Regex.Replace(type.AssemblyQualifiedName, @",\s*Version=([0-9\.]*)\s*",String.Empty,RegexOptions.Compiled);
		}

		#endregion

		#region FindType

		/// <summary>
		/// Resolves a type name in several steps: Type.GetType, then an explicit assembly part
		/// after the last comma, then a scan of loaded assemblies. Each step may also retry with
		/// defaultNamespace prefixed.
		/// </summary>
		public static Type FindType(string typeName, bool throwOnError, string defaultNamespace)
		{
			Type t = null;

			try
			{
				t = Type.GetType(typeName,false,true);
			}
			catch(Exception)
			{}

			// make sure we have a period on the default namespace so we can concatenate
			if(defaultNamespace!=null && defaultNamespace.Length>0 && defaultNamespace[defaultNamespace.Length-1]!='.')
				defaultNamespace+=".";

			if(t==null)
			{
				// first let's see if this is a qualified type --
				// well, Type.GetType should have figured that out,
				// so we don't need that now

				int i = typeName.LastIndexOf(',');
				// A comma before the first '>' lies inside generic arguments, so the name is
				// treated as having no assembly part.
				int j = typeName.IndexOf('>');

				if(i<j)
					i=-1;

				if(i>-1)
				{
					string fullname = typeName.Substring(0,i);
					string asmname = typeName.Substring(i+1).Trim();

					// Escapes characters that Assembly.GetType would otherwise read as type-name
					// syntax.
					fullname = fullname.Replace(",","\\,");
					fullname = fullname.Replace("*","\\*");
					fullname = fullname.Replace("&","\\&");

					// now let's see if we can load the assembly via some assembly resolvers..
					Assembly asm = null;

					try
					{
						asm = FindAssembly(asmname,false,null,null);
					}
					catch
					{}

					// if we found it in one of those, don't go any further
					if(asm==null)
					{
						// now let's see if we can load it via the relently
						// random Assembly.Load method

						try
						{
							asm = Assembly.Load(asmname);
						}
						catch
						{}
					}

					// if we found it in one of those, don't go any further
					if(asm==null)
					{
						// now let's see if we can load it with the version string removed
						// (since Assembly.Load chokes on incomplete version numbers with
						// a NullReferenceException!)

						try
						{
							asmname = System.Text.RegularExpressions.Regex.Replace(asmname,@",\s*Version\s?=\s?[0-9\.]*\s*",String.Empty);
							asm = Assembly.Load(asmname);
						}
						catch
						{}
					}

					// if we found it in one of those, don't go any further
					if(asm==null)
					{
						// now let's see if we can find the assembly itself in our domain
						// we could use AppDomain.Load but that requires the assembly to
						// be in one of the same folders of our application, and generally
						// dynamic proxy scenarios use the directory of the interface assembly
						// which isn't inherited

						// we can also be short cut about it since we know we don't have a fully
						// qualified name

						// no try/catch on this, 'cuz we just want to enumerate the assemblies
						if(asm==null && asmname.IndexOf(',')<0)
						{
							foreach(Assembly x in AppDomain.CurrentDomain.GetAssemblies())
							{
								if(String.Compare(x.GetName().Name,asmname,true)==0)
								{
									asm = x;
									break;
								}
							}
						}
					}

					if(asm!=null)
					{
						// The first lookup doesn't throw, so the default namespace is still tried.
						t = asm.GetType(fullname,false,true);

						if(t==null && defaultNamespace!=null)
							t = asm.GetType(defaultNamespace+fullname,throwOnError,true);
					}
				}
				else
				{
					foreach(Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
					{
						t = asm.GetType(typeName,false,true);
						if(t!=null)
							break;

						if(defaultNamespace!=null)
							t = asm.GetType(defaultNamespace+typeName,false,true);

						if(t!=null)
							break;
					}
				}
			}

			// Throw anyway. In case the type is in an assembly that can't be found 
			// (due to permissions) GetType will throw an appropriate exception
			if(t==null)
			{
				if(throwOnError)
				{
					// Repeats the lookup with throwing enabled only so the caller gets the
					// runtime's own exception describing the failure.
					t = Type.GetType(typeName,true,true);
				}
			}
			return t;
		}
	
		public static Type FindType(string typeName, bool throwOnError)
		{
			return FindType(typeName,throwOnError,null);
		}
		#endregion

		#region GetTypes(string)
		static string _searchFolder;

		public static Type[] GetTypes(string path)
		{
			if(!System.IO.File.Exists(path))
				throw new System.IO.FileNotFoundException(null,path);

			// The handler returns null, so it adds no resolution. It is removed afterwards, also
			// when LoadFrom or GetTypes throws.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(GetTypes_AssemblyResolve);
			try
			{
				Assembly a = Assembly.LoadFrom(path);

				_searchFolder = System.IO.Path.GetDirectoryName(path);

				return a.GetTypes();
			}
			finally
			{
				AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(GetTypes_AssemblyResolve);
			}
		}

		private static Assembly GetTypes_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			return null;
		}
		#endregion

		#region LoadReferencedAssembly

		public static Assembly LoadReferencedAssembly(Assembly original, string assemblyName, bool readToMemory, AppDomain domain)
		{
			if(original==null)
				throw new ArgumentNullException("original");

			if(assemblyName==null)
				throw new ArgumentNullException("assemblyName");

			// default to the execution domain
			if(domain==null)
				domain = AppDomain.CurrentDomain;

			if(!readToMemory)
			{
				try
				{
					// A by-name load in the domain comes first; the folder search below runs only
					// if that fails or readToMemory is set.
					return domain.Load(assemblyName);
				}
				catch
				{
					// if we're here, it couldn't be loaded in our execution domain
					// so let's manually load it from the same folder
				}
			}

			// first, we need to locate the file
			string p = original.Location;
			if(p==null)
				return null;

			// Location may come back as a URI, such as from shadow-copied or web-hosted code, so
			// it is turned into a local path.
			if(p.IndexOf("://")>-1)
				p = new Uri(p).LocalPath;

			string folder = System.IO.Path.GetDirectoryName(p);
	
			ParsedAssemblyName name = new ParsedAssemblyName(assemblyName);

			// we might have a version number and public key
			// but we for now just assume that all referenced
			// assemblies are in the same folder

			string path = System.IO.Path.Combine(folder, name.Name);

			return FindRealAssembly(name, path, readToMemory, domain);
		}

		/// <summary>
		/// Tries path.dll or path.exe, then the same name inside a folder called path, path.dll or
		/// path.exe. A file counts only if its name matches apart from the version.
		/// </summary>
		private static Assembly FindRealAssembly(ParsedAssemblyName name, string path, bool readToMemory, AppDomain domain)
		{
			// <path> is singly unqualified

			Assembly o = TryLoadAssemblyFile(path, readToMemory, domain);
			if(o!=null && CompareNames(o.GetName(),name))
				return o;

			// <path> might be a directory holding the assembly: doubly qualified
			o = TryLoadAssemblyFile(System.IO.Path.Combine(path, name.Name), readToMemory, domain);
			if(o!=null  && CompareNames(o.GetName(),name))
				return o;

			// <path> might be a folder named after the .dll
			o = TryLoadAssemblyFile(System.IO.Path.Combine(path + ".dll", name.Name), readToMemory, domain);

			if(o!=null  && CompareNames(o.GetName(),name))
				return o;

			// <path> might be a folder named after the .exe
			o = TryLoadAssemblyFile(System.IO.Path.Combine(path + ".exe", name.Name), readToMemory, domain);

			if(o!=null  && CompareNames(o.GetName(),name))
				return o;

			return null;
		}

		private static Assembly TryLoadAssemblyFile(string path, bool readToMemory, AppDomain domain)
		{
			string p;

			if(System.IO.File.Exists(path + ".dll"))
				p = (path + ".dll");
			else if(System.IO.File.Exists(path + ".exe"))
				p = (path + ".exe");
			else return null;

			// Other domains and readToMemory both use byte loading, which leaves no lock on the
			// file.
			if(readToMemory || domain!=AppDomain.CurrentDomain)
				return LoadIndirect(p,domain);

			// LoadFrom is required for compatibility with ASP.NET
			return Assembly.LoadFrom(p);
		}

		private static bool CompareNames(System.Reflection.AssemblyName name1, ParsedAssemblyName name2)
		{
			string asmname2 = name2.MakeFullName();
			// The comparison is case-sensitive and ignores the version, but culture and key token
			// must match text for text. MakeFullName includes those only when all three parts are
			// known.
			return String.Compare(GetNonVersionedAssemblyName(name1.FullName),GetNonVersionedAssemblyName(asmname2))==0;
		}
		#endregion

		#region FindAssembly

		public static Assembly FindAssembly(string name, bool readToMemory, AppDomain domain, string[] paths)
		{
			// default to the execution domain
			if(domain==null)
				domain = AppDomain.CurrentDomain;

			ParsedAssemblyName aname = new ParsedAssemblyName(name);

			if(paths!=null)
			{
				foreach(string s in paths)
				{
					if(s==null || s.Length==0)
						continue;

					string path = System.IO.Path.Combine(s, aname.Name);
					Assembly o = FindRealAssembly(aname, path, readToMemory, domain);
					if(o!=null)
						return o;
				}
			}
			// If neither version nor public key token is given, we enumerate the
			// assemblies in the domain and check by name.
			if(aname.Version==null && aname.PublicKeyToken==null)
			{
				foreach(Assembly a in domain.GetAssemblies())
				{
					// Matches only when name is a case-insensitive prefix of the full name
					// followed directly by a comma, so "Foo" matches "Foo, Version=..." but not
					// "FooBar, ...".
					if(String.Compare(name, 0, a.FullName,0, name.Length, true)==0)
					{
						if(a.FullName.Length>name.Length && a.FullName[name.Length]==',')
						{
							return a;
						}
					}
				}
			}

			return null;
		}
		#endregion

		#region GetAssemblyVersion

		public static ParsedVersion GetAssemblyVersion(System.Reflection.Assembly assembly)
		{
			if(assembly==null)
				throw new ArgumentNullException("assembly");

			// Try to get the file version attribute so we can get a human-oriented version number.
			System.Reflection.AssemblyFileVersionAttribute o = System.Attribute.GetCustomAttribute(assembly,typeof(System.Reflection.AssemblyFileVersionAttribute),true) as System.Reflection.AssemblyFileVersionAttribute;
			
			// Couldn't find it, so let's use the assembly version attribute.
			if(o==null)
				return new ParsedVersion(assembly.GetName().Version.ToString());

			// Found it... let's use that to get a 'release' number.
			return new ParsedVersion(o.Version);
		}
		#endregion

		#region LoadIndirect

		private static Hashtable _indirect = new Hashtable();

		class LoadContext : IDisposable
		{
			public string OriginalPath;
			ResolveEventHandler _handler;

			/// <summary>
			/// Registers a resolver on creation that looks in the loaded file's folder. Only
			/// Dispose removes it.
			/// </summary>
			public LoadContext(string path)
			{
				OriginalPath = System.IO.Path.GetDirectoryName(path);

				_handler = new ResolveEventHandler(CurrentDomain_AssemblyResolve);
				AppDomain.CurrentDomain.AssemblyResolve += _handler;
			}

			private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
			{
				string name = args.Name;
				bool readToMemory = false;
				string[] paths = new string[] { OriginalPath };

				return TypeHelper.FindAssembly(name,readToMemory,null,paths);
			}
			public void Dispose()
			{
				AppDomain.CurrentDomain.AssemblyResolve -= _handler;
			}
		}

		public static Assembly LoadIndirect(string path, AppDomain domain)
		{
			if(path==null)
				return null;

			// default to the current domain
			if(domain==null)
				domain = AppDomain.CurrentDomain;

			path = System.IO.Path.GetFullPath(path);

			// read into memory to not leave a lock on the disk
			byte[] data;
			using(System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
			{
				data = new byte[fs.Length];
				// A single Read is assumed to fill the whole buffer.
				fs.Read(data,0,data.Length);
			}

			return domain.Load(data);
		}
		#endregion

		#region LoadAssemblyFrom

		public static Assembly LoadAssemblyFrom(string path)
		{
			if(path==null || path.Length==0)
				return null;

			Assembly o = Assembly.LoadFrom(path);
			if(o==null)
				return null;

			// Walk assembly in 'preload' and load all dependencies
			// so that if this is an async-service, we can set permissions
			// correctly for referenced assemblies
			try
			{
				// The context's resolver is attached only while the types load. Exceptions from
				// GetTypes are swallowed, and the assembly is returned anyway.
				using(new LoadContext(path))
					o.GetTypes();
			}
			catch
			{
			}
			return o;
		}
		#endregion
	}
}
