using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection.Emit;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Elrora.Shared  {
	/// <summary>
	/// Represents a resource manager that manages static assembly-level resources.
	/// </summary>
	public class StaticResources {
		/// <summary>
		/// Cache shared by all instances, keyed by the assembly's hash code.
		/// </summary>
		private static Hashtable _staticResources = new Hashtable();
		private string _resourceName;
		private Hashtable _managers = new Hashtable();
		
		/// <summary>
		/// Initializes a new instance from <see cref="StaticResources"/> class.
		/// </summary>
		public StaticResources() {
		}
		
		/// <summary>
		/// Initializes a new instance from <see cref="StaticResources"/> class.
		/// </summary>
		/// <param name="resourceName">The resource to use.</param>
		public StaticResources(string resourceName) {
			_resourceName = resourceName;
		}

		/// <summary>
		/// Gets or sets the resource name that this <see cref="StaticResources"/> will look for.
		/// </summary>
		public string ResourceName {
			get { return _resourceName; }
			set { _resourceName = value; }
		}

		/// <summary>
		/// Gets a static instance of an <see cref="StaticResources"/> for the specified <see cref="Assembly"/>.
		/// </summary>
		/// <param name="asm">The <see cref="Assembly"/> to create the <see cref="StaticResources"/> instance for.</param>
		/// <returns>A new instance of <see cref="StaticResources"/>.</returns>
		public static StaticResources CreateForAssembly(Assembly asm) {
			// A null assembly gives an uncached instance with no resource name; GetString on it
			// throws.
			if(asm == null)
				return new StaticResources();

			StaticResources result = _staticResources[asm.GetHashCode()] as StaticResources;
			if(result == null) {
				result = new StaticResources((asm == null ? null : asm.GetName().Name));
				_staticResources[asm.GetHashCode()] = result;
			}
			return result;
		}

		/// <summary>
		/// Gets the requested string.
		/// </summary>
		/// <param name="name">The name of the string.</param>
		/// <param name="inherit"><see langword="true"/> to search for the string amongst all assemblies on the stack; otherwise <see langword="false"/>.</param>
		/// <param name="args">An array of arguments to format the resource with.</param>
		/// <returns>The resource with the specified name, autoformatted with the specified arguments.  <see langword="null"/> if the resource is not found.</returns>
		public string GetString(string name, bool inherit, params object[] args) {
			if(_resourceName == null)
				throw new ArgumentNullException("this.ResourceName");

			// Skipping one frame, and then the frames of this class's own methods such as
			// LocalizeControl, makes frame 0 the method that called into this class.
			StackTrace trace = new StackTrace(1, false);
			int skip = 1;
			while(skip <= trace.FrameCount && trace.GetFrame(skip - 1).GetMethod().DeclaringType == typeof(StaticResources))
				skip++;
			trace = new StackTrace(skip, false);
			// Without inherit, only the immediate caller's assembly is searched.
			int max = inherit ? trace.FrameCount : 1;

			ResourceManager manager = null;

			// This is the immediate caller's assembly, not the process entry assembly.
			Assembly entryAsm = GetAssemblyFromStack(trace, 0);
			string entryAsmName = entryAsm == null ? null : GetAssemblyName(entryAsm);

			string output = name;

			ArrayList triedAssemblies = new ArrayList();

			for(int i = 0; i < max; i++) {
				Assembly asm = GetAssemblyFromStack(trace, i);

				// Each assembly is searched at most once per call, even if many frames come from
				// it.
				if(asm == null || triedAssemblies.Contains(asm.GetHashCode()))
					continue;
				triedAssemblies.Add(asm.GetHashCode());

				// Dynamic assemblies are skipped because they have no manifest resources to
				// enumerate.
				if(asm != null && !(asm is AssemblyBuilder)) {
				
					object obj = _managers[asm.GetHashCode()];
					if(obj == null) {
						// Lookup order: the configured resource name, then the caller's assembly
						// name, then the name of this assembly itself.
						manager = FindResourceManager(_resourceName, asm);
						if(manager == null && entryAsm != null && entryAsm != asm)
							manager = FindResourceManager(entryAsmName, asm);
						if(manager == null)
							manager = FindResourceManager(GetAssemblyName(asm), asm);
							
						if(manager == null) {							
							// A plain object marks an assembly known to have no match, so later
							// calls skip the manifest scan.
							_managers[asm.GetHashCode()] = new object();
							continue;
						}
					} else {
						manager = obj as ResourceManager;
						if(manager == null)
							continue;
					}

					try {
						// A missing resource set moves the search on to the next assembly.
						output = manager.GetString(name);
					} catch(MissingManifestResourceException) {
						continue;
					}
					// A result equal to the key counts as not found, so the search continues.
					if(output != name && output != null)
					{
						if(args == null || args.Length == 0)
							return output;
						return string.Format(output, args);
					}
				}
			}
			// When nothing is found, the key itself is returned, not null.
			return name;
		}

		private static string GetAssemblyName(Assembly asm) {
			// Spaces become underscores to match how the name appears in manifest resource names.
			return asm.GetName().Name.Replace(' ', '_');
		}

		private static Assembly GetAssemblyFromStack(StackTrace trace, int index) {
			Assembly result = null;
			try {
				// Any failure, such as a frame without a method or declaring type, yields null.
				result = trace.GetFrame(index).GetMethod().DeclaringType.Assembly;
			} catch {}
			return result;
		} 

		private ResourceManager FindResourceManager(string resourceName, Assembly asm)
		{
			ResourceManager manager = null;

			foreach(string name in asm.GetManifestResourceNames())
			{
				// 10 is the length of ".resources". "App.Strings.resources" matches the name
				// "strings" by suffix, ignoring case, giving the base name "App.Strings".
				if((name.Length - 10) >= resourceName.Length && string.Compare(name, name.Length - resourceName.Length - 10, resourceName, 0, resourceName.Length, true) == 0)
				{
					string resName = name.Substring(0, name.Length - 10);
					manager = new ResourceManager(resName, asm);
					// The manager found is cached for the assembly, replacing any earlier entry.
					_managers[asm.GetHashCode()] = manager;
					break;
				}
			}
			return manager;
		}

		/// <summary>
		/// Localizes all resource values on the specified object.
		/// </summary>
		/// <param name="root">The object to localize.</param>
		/// <param name="inherit">If <see langword="true"/>, search for resources in all assemblies up the stack.</param>
		/// <param name="includeChildren">If <see langword="true"/>, search for resources in any child objects.</param>
		/// <param name="args">An array of arguments to format the resource with.</param>
		public void LocalizeObject(object root, bool inherit, bool includeChildren, params object[] args) {
			ArrayList stack = new ArrayList();
			this.LocalizeObjectInternal(root, inherit, includeChildren, stack, null, args);
		}
		private void LocalizeObjectInternal(object root, bool inherit, bool includeChildren, ArrayList stack, string childType, object[] args) {
			// Visited objects are never removed from the stack, so an object reached twice is
			// localized only once.
			if(root == null || stack.Contains(root))
				return;
			stack.Add(root);	// Avoid circular references

			Type type = root.GetType();
			MemberInfo[] members = type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.GetProperty);
			object[] empty = new object[0];

			foreach(MemberInfo member in members) {
				PropertyInfo pi = member as PropertyInfo;
				if(pi != null){
					//handle Properties
					if(pi.PropertyType == typeof(string) && pi.CanWrite && pi.CanRead) {
						//if its an editable string property
						string prop = (pi.GetValue(root, empty)) as string;
						// Only values of the form "#Key" are localized; a lone "#" is left alone.
						if(prop != null && prop.Length > 1 && prop[0] == '#') {
							string key = prop.Substring(1);
							prop = GetString(key, inherit, args);
							// The property is written only when a resource was found.
							if(prop != key)
								pi.SetValue(root, prop, empty);
						}
					}

				} else {
					FieldInfo fi = member as FieldInfo;
					if(fi != null && fi.FieldType == typeof(string)) {
						//if its an editable field
						string field = (fi.GetValue(root)) as string;
						if(field != null && field.Length > 1 && field[0] == '#') {
							string key = field.Substring(1);
							field = GetString(key, inherit, args);
							if (field != key)
								fi.SetValue(root, field);
						}
					}
				}
			}


			//deal with Child controls
			if(includeChildren) {
				//go thru the members
				foreach(MemberInfo member in members) {
					PropertyInfo pi = member as PropertyInfo;
					if(pi != null && pi.CanRead) {
						//if its a read property
						if(pi.PropertyType.IsValueType || pi.PropertyType == typeof(string))//ignore property types that can't have embeded controls
							continue;

						// Getters that throw are ignored so one bad property does not stop the
						// walk.
						try {
							object child = pi.GetValue(root, empty);
							LocalizeChild(inherit, stack, childType, args, child);
						} catch {}
					}

					FieldInfo fi = member as FieldInfo;
					if(fi != null && !fi.FieldType.IsValueType && fi.FieldType != typeof(string)) {
						try {
							object child = fi.GetValue(root);
							LocalizeChild(inherit, stack, childType, args, child);
						} catch {}
					}
				}
			}
		}

		private void LocalizeChild(bool inherit, ArrayList stack, string childType, object[] args, object child) {
			// For a collection, each item is localized rather than the collection itself.
			if(child is IEnumerable) {
				foreach(object o in ((IEnumerable)child)) {
					if(child != null){
						if(childType == null || IsOfType(child.GetType(), childType))
							this.LocalizeObjectInternal(o, inherit, true, stack, childType, args);
					}
				}
			} else {
				if(child != null){
					if(childType == null || IsOfType(child.GetType(), childType))
						this.LocalizeObjectInternal(child, inherit, true, stack, childType, args);
				}
			}
		}

		/// <summary>
		/// Compares simple type names up the inheritance chain; object itself is never matched.
		/// </summary>
		private bool IsOfType(Type type, string stringType) {
			while(type != null) {
				if(type.Name == stringType) return true;
				type = type.BaseType;
				if(type == typeof(object)) break;
			}
			return false;
		}


		/// <summary>
		/// Localizes all resource values on the specified control.
		/// </summary>
		/// <param name="root">The control to localize.</param>
		/// <param name="inherit">If <see langword="true"/>, search for resources in all assemblies up the stack.</param>
		/// <param name="includeChildren">If <see langword="true"/>, search for resources in the control's children.</param>
		/// <param name="args">An array of arguments to format the resource with.</param>
		public void LocalizeControl(Control root, bool inherit, bool includeChildren, params object[] args) {
			ArrayList stack = new ArrayList();
			this.LocalizeControl(root, inherit, includeChildren, args, stack);
		}
		private void LocalizeControl(Control root, bool inherit, bool includeChildren, object[] args, ArrayList stack) {
			if(root == null || stack.Contains(root))
				return;

			// A control's text of the form "#Key" is replaced by the resource, or by the key if
			// none is found.
			if(IsAutoName(root.Text))
				root.Text = this.GetString(root.Text.Substring(1), inherit, args);

			if(includeChildren)
				foreach(Control ctrl in root.Controls)
					this.LocalizeControl(ctrl, inherit, true, args);
		}

		private bool IsAutoName(string name) {
			if(name != null && name.Length > 1 && name[0] == '#')
				return true;
			return false;
		}
	}
}
