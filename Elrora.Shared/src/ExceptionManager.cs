/*
 * Gathers context about an exception into a name/value collection and hands the exception to a
 * table of registered processors. The context covers the process, the OS and, inside a web
 * request, form, query, cookie, session, context, cache, server-variable and header values, with
 * values masked when their names look secret. On the first Process call the processor table is
 * filled from the "exceptionManagement" configuration section, which Create parses, or from
 * built-in defaults. A per-call state table carries a SecurePackage. Event handlers, the
 * screenshot step and MakeReportPackage all add files to it. MakeXmlForException renders an
 * exception chain as XML, and FormatException and FormatStackTrace render it as text, with debug
 * mode adding file and line per frame.
 */
using System;
using System.Globalization;

using System.Threading;
using System.Web;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Principal;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Elrora.Shared {

	/// <summary>
	/// Implements IConfigurationSectionHandler so the configuration system can build
	/// ExceptionConfigSettings through Create; every other method callers use is static, and the
	/// constructor is private.
	/// </summary>
	public class ExceptionManager : IConfigurationSectionHandler {

		private ExceptionManager() {}
		/// <summary>
		/// Reads and writes the flag on the lazily loaded Config object, so the first access loads
		/// the configuration section; the setter changes only that in-memory object. The
		/// parameterless FormatException and FormatStackTrace overloads take their default from
		/// here.
		/// </summary>
		public static bool DebugMode {
			get {
				return Config._debugMode;
			}
			set {
				lock( typeof( ExceptionManager )) {
					Config._debugMode = value;
				}
			}
		}

		/// <summary>
		/// Double-checked lazy load under the type lock; a missing section or one of another type
		/// yields default settings, so this never returns null. This field is loaded apart from
		/// _settings, which Process reads from the same section.
		/// </summary>
		private static ExceptionConfigSettings Config {
			get {
				if( _config == null ) {
					lock( typeof( ExceptionManager )) {
						if( _config == null ) {
							_config = ConfigurationManager.GetSection("exceptionManagement") as ExceptionConfigSettings;
							if( _config == null ) {
								_config = new ExceptionConfigSettings();
							}
						}
					}
				}
				return _config;
			}
		}

		/// <summary>
		/// The add and remove accessors are synchronized, so handlers can be attached from several
		/// threads; handlers get AdditionalInfoEventArgs and may add values and package files.
		/// </summary>
		public static event AdditionalInfoEventHandler NeedAdditionalInfo {
			[MethodImplAttribute(MethodImplOptions.Synchronized)] 
			add { _needAdditionalInfo += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)] 
			remove { _needAdditionalInfo -= value; }
		}

		/// <summary>
		/// A null key becomes the processor type's assembly-qualified name, so two unkeyed
		/// processors of one type share a key, and Hashtable.Add throws ArgumentException for the
		/// second.
		/// </summary>
		public static void RegisterProcessor( string key, IExceptionProcessor processor ) {
			if( processor == null ) throw new ArgumentNullException( "processor" );
			if( key == null ) {
				key = processor.GetType().AssemblyQualifiedName;
			}
			lock( _processors.SyncRoot ) {
				_processors.Add( key, processor );
			}
		}
		/// <summary>
		/// Removing a key that is not registered does nothing, as Hashtable.Remove allows.
		/// </summary>
		public static void UnregisterProcessor( string key ) {
			if(key == null) throw new ArgumentNullException( "key" );
			lock( _processors.SyncRoot ) {
				_processors.Remove( key );
			}
		}
		/// <summary>
		/// Throws IndexOutOfRangeException when nothing is registered under the key, rather than
		/// returning quietly.
		/// </summary>
		public static void EnableProcessor( string key, bool enabled ) {
			if( key == null ) throw new ArgumentNullException( "key" );
			lock( _processors.SyncRoot ) {
				IExceptionProcessor proc = _processors[key] as IExceptionProcessor;
				if( proc == null ) {
					throw new IndexOutOfRangeException();
				}
				proc.Enabled = enabled;
			}
		}



		/// <summary>
		/// Set once by the first Process call, inside the processors lock, before configuration is
		/// read.
		/// </summary>
		private static bool _initialized = false;
		/// <summary>
		/// Only read in Process; when false, Process returns false without running processors.
		/// </summary>
		private static bool _enabled = true;
		/// <summary>
		/// Maps key to IExceptionProcessor; every access here locks its SyncRoot.
		/// </summary>
		private static Hashtable _processors = new Hashtable();
		/// <summary>
		/// The settings Process uses for the enabled switch, screenshots and per-processor config
		/// values, loaded on its first call.
		/// </summary>
		private static ExceptionConfigSettings _settings;
		private static AdditionalInfoEventHandler _needAdditionalInfo;
		private static ExceptionConfigSettings _config;

		/// <summary>
		/// Returns true at once for ExceptionManagementException, false when processing is
		/// disabled, and otherwise the OR of every processor that ran. The caller's collection is
		/// filled in place. Any failure while preparing or running processors comes back as
		/// ExceptionManagementException wrapping both exceptions.
		/// </summary>
		public static bool Process(Exception ex, bool noInteractive, NameValueCollection additionalInformation) {

			//prepare secure package
			Hashtable state = new Hashtable();
			SecurePackage securePackage = new SecurePackage();
			state["SecurePackage"] = securePackage;

			//exception handling
			if(ex == null) throw new ArgumentNullException( "ex" );
			// Process itself throws this type on failure, so if it is passed back in, it returns
			// at once without running processors.
			if(ex is ExceptionManagementException) return true; //rethrow
			if(additionalInformation == null) additionalInformation = new NameValueCollection();

			// Each source has its own try, so a failing one records its error message under the
			// same key and the rest still run; for example, when GetEntryAssembly returns null,
			// "Process.Assembly" holds the NullReferenceException message.
			try {
				additionalInformation.Add( "Process.ClrVersion", Environment.Version.ToString() );
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.ClrVersion", ex2.Message );
			}
			try {
				additionalInformation.Add( "Process.MachineName", Environment.MachineName );
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.MachineName", ex2.Message );
			}
			try {
				// The "s" format gives sortable local time, yyyy-MM-ddTHH:mm:ss.
				additionalInformation.Add( "Process.TimeStamp", DateTime.Now.ToString( "s", CultureInfo.CurrentCulture ));
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.TimeStamp", ex2.Message );
			}
			try {
				additionalInformation.Add( "Process.Assembly", Assembly.GetEntryAssembly().FullName );
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.Assembly", ex2.Message );
			}
			try {
				additionalInformation.Add( "Process.AppDomain", AppDomain.CurrentDomain.FriendlyName );
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.AppDomain", ex2.Message );
			}
			try {
				additionalInformation.Add( "Process.ThreadIdentity", Thread.CurrentPrincipal.Identity.Name );
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.ThreadIdentity", ex2.Message );
			}
			try {
				additionalInformation.Add( "Process.WindowsIdentity", WindowsIdentity.GetCurrent().Name );
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.WindowsIdentity", ex2.Message );
			}
			try {
				additionalInformation.Add( "Process.Culture", String.Format( "{0} / {1}", CultureInfo.CurrentUICulture, CultureInfo.CurrentCulture ));
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.Culture", ex2.Message );
			}
			try {
				additionalInformation.Add( "Process.Encoding", Encoding.Default.EncodingName );
			} catch(Exception ex2) {
				additionalInformation.Add( "Process.Encoding", ex2.Message );
			}
			// The three OS values share one try; values added before a failure stay, and the error
			// goes under a plain "OS" key.
			try {
				additionalInformation.Add( "OS.Platform", Environment.OSVersion.Platform.ToString());
				additionalInformation.Add( "OS.Version", Environment.OSVersion.Version.ToString());
				additionalInformation.Add( "OS.ServicePack", Environment.OSVersion.ServicePack);
			} catch(Exception ex2) {
				additionalInformation.Add( "OS", ex2.Message );
			}

			// Runs only inside an ASP.NET request; any failure ends the copying silently and keeps
			// what was already added. Form, query, cookie, session, server-variable and header
			// values pass through Mask by name, while context items and cache entries go in as
			// their ToString text.
			try {
				HttpContext current = HttpContext.Current;
				if( current != null ) {
					CopyNVC( "Web.Form.", current.Request.Form, additionalInformation );
					CopyNVC( "Web.Query.", current.Request.QueryString, additionalInformation );

					foreach( string key in current.Request.Cookies ) {
						additionalInformation.Add( "Web.Cookies." + key, Mask( key, current.Request.Cookies[key].Value ));
					}
					if( current.Session != null ) {
						foreach( string key in current.Session ) {
							// A null session value is recorded as null instead of calling ToString
							// on it.
							additionalInformation.Add( "Web.Session." + key, (current.Session[key] == null) ? null : Mask( key, current.Session[key].ToString()));
						}
					}
					foreach(DictionaryEntry o in current.Items) {
						// An entry with a null key is stored under the bare "Web.Context" name.
						additionalInformation.Add( (o.Key == null) ? ("Web.Context"):("Web.Context." + o.Key.ToString()), (o.Value == null) ? null : o.Value.ToString() );
					}
					foreach(DictionaryEntry o in current.Cache) {
						additionalInformation.Add( (o.Key == null) ? ("Web.Cache"):("Web.Cache." + o.Key.ToString()), (o.Value == null) ? null : o.Value.ToString() );
					}

					CopyNVC( "Web.Variables.", current.Request.ServerVariables, additionalInformation );
					CopyNVC( "Web.Headers.", current.Request.Headers, additionalInformation );
				}
			} catch {
			}

			//gather and add data
			try {
				// The event is raised here as non-interactive; RequestAdditionalInfo can raise it
				// again later with a caller-chosen flag. A handler's exception is recorded under
				// "Error Gathering" and processing goes on.
				AdditionalInfoEventArgs e = new AdditionalInfoEventArgs(additionalInformation, ex);
				e.IsInteractive = false;
				if(_needAdditionalInfo != null) _needAdditionalInfo(null, e);
				foreach( SecurePackageFile file in e.Files ) {
					securePackage.Files.Add( file );
				}
			} catch(Exception error) {
				additionalInformation.Add("Error Gathering", error.Message);
			}
	
			//prepare processors
			lock( _processors.SyncRoot ) {
				try {
					// The flag is set before the section is read, so a failure during setup is not
					// retried by later calls.
					if(!_initialized) {
						_initialized = true;

						// Attempt to read settings
						_settings = ConfigurationManager.GetSection("exceptionManagement") as ExceptionConfigSettings;
						if( _settings != null ) {
							// Each configured processor is registered under its key and given its
							// configured enabled flag.
							foreach( DictionaryEntry o in _settings._processors ) {
								ProcessorConfigSettings config = o.Value as ProcessorConfigSettings;
								RegisterProcessor( config._key, config._processor );
								config._processor.Enabled = config._enabled;
							}
						} else {
							// No processors defined in the config file, use the defaults.
							_settings = new ExceptionConfigSettings();
						}

						// Defaults are added only when the table is empty, which also counts
						// processors registered in code before the first Process call.
						if(_processors.Count == 0) {
							RegisterProcessor( null, new DefaultExceptionProcessor() );
							RegisterProcessor( null, new XmlLogExceptionProcessor() );
							RegisterProcessor( null, new InteractiveExceptionProcessor() );
						}
						// A "SystemReporter" entry is added whenever none exists, whether or not
						// processors came from configuration.
						if(_processors["SystemReporter"] == null) {
							RegisterProcessor( "SystemReporter", new SystemReportExceptionProcessor() );
						}

					}

					// Checked after initialization, so the first call loads the settings even when
					// processing is disabled.
					if( !_enabled || !_settings._enabled ) {
						return false;
					}

					//determine if we need a screenshot
					bool needScreenShot = _settings._getScreenShot;
					if( !_settings._getScreenShot ) {
						foreach( DictionaryEntry ent in _processors ) {
							ProcessorConfigSettings config = _settings._processors[ent.Key] as ProcessorConfigSettings;
							if(config != null && config._getScreenShot) {
								needScreenShot = true;
								break;
							}
						}
					}

					//get screenshot
					if( needScreenShot ) {
						// GetScreenShot returns null on failure, so Save throws; the empty catch
						// then drops the screenshot and leaves the package without it.
						try {
							SecurePackageFile file = new SecurePackageFile();
							file.Path = "Screenshot.png";
							using (MemoryStream screenshot = new MemoryStream())
							using (Bitmap image = GetScreenShot()) {
								image.Save(screenshot, ImageFormat.Png);
								file.Data = screenshot.ToArray();
							}
							securePackage.Files.Add( file );
						} catch {
						}
					}

					// Each processor gets its own copy of its config values, so changes it makes
					// do not reach the stored settings. Interactive processors are skipped when
					// noInteractive is set. Order follows Hashtable enumeration, not registration
					// order.
					bool ret = false;
					foreach(DictionaryEntry ent in _processors) {
						ProcessorConfigSettings config = _settings._processors[ent.Key] as ProcessorConfigSettings;
						NameValueCollection configValues = (config == null) ? new NameValueCollection() : new NameValueCollection(config._configValues);
						IExceptionProcessor proc = (IExceptionProcessor) ent.Value;
						if(proc.Enabled == true) {
							if(proc.IsInteractive == false || noInteractive == false) {
								ret |= proc.ProcessException(ex, additionalInformation, configValues, state);
							}
						}
					}
					return ret;
				} catch(Exception ex2) {
					// Wraps the original exception together with the processing failure.
					throw new ExceptionManagementException(ex, ex2);
				}
			}
		}



		/// <summary>
		/// Same as the full overload with no extra information.
		/// </summary>
		public static bool Process(Exception ex, bool noInteractive) {
			return Process( ex, noInteractive, null );
		}

		/// <summary>
		/// Allows interactive processors and passes no extra information.
		/// </summary>
		public static bool Process(Exception ex) {
			return Process( ex, false, null );
		}


		/// <summary>
		/// Every value of a multi-valued key is added separately; for example, the query
		/// "?a=1&amp;a=2" with prefix "Web.Query." yields two "Web.Query.a" entries, "1" and "2".
		/// </summary>
		private static void CopyNVC( string prefix, NameValueCollection src, NameValueCollection dst ) {
			foreach(string key1 in src.AllKeys ) {
				foreach(string value1 in src.GetValues(key1)) {
					dst.Add( prefix + key1, Mask( key1, value1 ));
				}
			}
		}

		// Passwords, session and sign-in cookies, and the headers and server variables that carry
		// them are known by their names; their values are kept out of reports and logs.
		private static readonly Regex _secretName = new Regex( "pass|pwd|secret|token|auth|session|cookie|^all_(http|raw)$", RegexOptions.IgnoreCase );

		/// <summary>
		/// Matching is by name, case-insensitive: "ASP.NET_SessionId" (session), "HTTP_COOKIE"
		/// (cookie) and "ALL_RAW" all give "********", while "UserName" keeps its value. A null key
		/// keeps its value.
		/// </summary>
		private static string Mask( string key, string value ) {
			return (key != null && _secretName.IsMatch( key )) ? "********" : value;
		}

		/// <summary>
		/// Uses a synthetic exception and a "SystemReport" entry, with noInteractive set, so only
		/// non-interactive processors run.
		/// </summary>
		public static void GenerateSystemReport() {
			Exception ex = new Exception( "System report trigger." );
			NameValueCollection nvc = new NameValueCollection();
			nvc["SystemReport"] = "true";
			Process( ex, true, nvc );
		}

		/// <summary>
		/// Expects the state table built by Process, holding a SecurePackage. An existing
		/// "__Report.xml" entry is reused and its data replaced, so repeated calls leave one report
		/// file. isRoot is true, so the loaded assemblies are listed.
		/// </summary>
		public static SecurePackage MakeReportPackage( Exception exception, NameValueCollection additionalInformation, Hashtable state ) {
			//create package for saving
			SecurePackage pkg = state["SecurePackage"] as SecurePackage;
			SecurePackageFile file = pkg.Files["__Report.xml"];
			if( file == null ) {
				file = new SecurePackageFile();
				file.Path = "__Report.xml";
				pkg.Files.Add( file );
			}

			//write XML for exception
			XmlNode node = ExceptionManager.MakeXmlForException( null, exception, additionalInformation, true );
			string str = ExceptionManager.MakeXmlString( node );

			// The bytes are UTF-16, as the document's declaration says.
			file.Data = Encoding.Unicode.GetBytes( str );

			return pkg;
		}

		/// <summary>
		/// Returns null for a null node. It writes the node's whole owner document, declaration
		/// included, not just the node, indented one tab per level.
		/// </summary>
		public static string MakeXmlString( XmlNode node ) {
			if(node == null) return null;
			using(StringWriter sw = new StringWriter()) {
				using(XmlTextWriter xw = new XmlTextWriter(sw)) {
					xw.Formatting = Formatting.Indented;
					xw.Indentation = 1;
					xw.IndentChar = '\t';
					node.OwnerDocument.WriteTo(xw);
				}
				return sw.ToString();
			}
		}


		/// <summary>
		/// Builds an Exception element with type and id attributes, then adds property values,
		/// extra information, the assembly list (root only) and nested inner exceptions. It appends
		/// the element to parent, or to the "Exceptions" root of a new document when parent is
		/// null, and returns it. The UI culture is switched to en-US for the duration and restored
		/// in the finally block.
		/// </summary>
		public static XmlNode MakeXmlForException(XmlNode parent, Exception ex, NameValueCollection additionalInformation, bool isRoot) {
			CultureInfo oldci = null;
			try {
				// Running this in the en-US UI culture so we don't have to do culture checks all over
				CultureInfo ci = CultureInfo.CurrentUICulture;
				// oldci is assigned only after the switch succeeds, so if CreateSpecificCulture
				// throws, the finally block has nothing to restore and the culture is unchanged.
				Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");
				oldci = ci;


				// Make sure we're not working with bogus data
				if(ex == null) throw new ArgumentNullException( "ex" );

				XmlDocument doc;
				if(parent == null) {
					// Create XML document to write to.
					doc = new XmlDocument();
					// The "Unicode" encoding in the declaration matches the UTF-16 bytes
					// MakeReportPackage writes.
					doc.AppendChild(doc.CreateXmlDeclaration("1.0", "Unicode", null));
					parent = doc.CreateElement("Exceptions");
					doc.AppendChild(parent);
					XmlAttribute versionAttribute = doc.CreateAttribute("version");
					versionAttribute.Value = "2";
					parent.Attributes.Append(versionAttribute);
				} else {
					doc = parent.OwnerDocument;
				}

				// Create the exception node and add the type attribute
				XmlNode node = doc.CreateElement( "Exception" );
				XmlNode addinfo = null;
				XmlAttribute attribute = doc.CreateAttribute( "type" );
				attribute.Value = ex.GetType().FullName;
				node.Attributes.Append( attribute );
				attribute = doc.CreateAttribute( "id" );
				// A new random id per element in "N" format, 32 hex digits without hyphens.
				attribute.Value = Guid.NewGuid().ToString("N");
				node.Attributes.Append( attribute );

				// Walk exception properties
				foreach( PropertyInfo prop in ex.GetType().GetProperties(BindingFlags.GetProperty | BindingFlags.GetField | BindingFlags.Public | BindingFlags.Instance) ) {
					if(prop.Name == "InnerException") continue;
					object val = prop.GetValue(ex, null);
					if(val == null) continue;
					XmlNode current;
					// A property named AdditionalInformation shares one element with the
					// additionalInformation argument, so both sets of items end up together.
					if(prop.Name == "AdditionalInformation") {
						if(addinfo == null) {
							addinfo = doc.CreateElement("AdditionalInformation");
						}
						current = addinfo;
					} else {
						current = doc.CreateElement(prop.Name);
					}

					// The order of the tests matters: NameValueCollection and IDictionary both
					// also implement ICollection, and testing ICollection first would write only
					// their keys. Collection elements are appended even when empty.
					if(val is NameValueCollection) {
						NameValueCollection nvc = (NameValueCollection) val;
						foreach(string key in nvc.Keys) {
							foreach(string str in nvc.GetValues(key)) {
								XmlNode item = doc.CreateElement("Item");
								attribute = doc.CreateAttribute("key");
								attribute.Value = key;
								item.Attributes.Append(attribute);
								attribute = doc.CreateAttribute("value");
								attribute.Value = str;
								item.Attributes.Append(attribute);
								current.AppendChild(item);
							}
						}
						node.AppendChild(current);
						continue;
					}
					// Exception.Data takes this branch, giving one Item per entry, with null keys
					// or values written as empty strings.
					if(val is IDictionary) {
						foreach( DictionaryEntry o in (IDictionary)val ) {
							XmlNode item = doc.CreateElement("Item");
							attribute = doc.CreateAttribute("key");
							attribute.Value = (o.Key == null) ? "" : o.Key.ToString();
							item.Attributes.Append(attribute);
							attribute = doc.CreateAttribute("value");
							attribute.Value = (o.Value == null) ? "" : o.Value.ToString();
							item.Attributes.Append(attribute);
							current.AppendChild(item);
						}
						node.AppendChild(current);
						continue;
					}
					if(val is ICollection) {
						foreach(object o in (ICollection)val) {
							XmlNode item = doc.CreateElement("Item");
							attribute = doc.CreateAttribute("value");
							attribute.Value = (o == null) ? "" : o.ToString();
							item.Attributes.Append(attribute);
							current.AppendChild(item);
						}
						node.AppendChild(current);
						continue;
					}
					// Scalar values such as Message or Source become element text; empty strings
					// are left out.
					string str2 = val.ToString();
					if(str2 == null || str2.Length == 0) continue;
					current.InnerText = val.ToString();
					node.AppendChild(current);
				}

				// Null keys and keys whose value list is null are skipped; each remaining value
				// becomes its own Item.
				if(additionalInformation != null) {
					if(addinfo == null) {
						addinfo = doc.CreateElement("AdditionalInformation");
					}
					foreach(string key in additionalInformation.Keys) {
						if(key == null) continue;
						string[] values = additionalInformation.GetValues(key);
						if(values == null) continue;
						foreach(string value in values) {
							XmlNode item = doc.CreateElement("Item");
							attribute = doc.CreateAttribute("key");
							attribute.Value = key;
							item.Attributes.Append(attribute);
							attribute = doc.CreateAttribute("value");
							attribute.Value = value;
							item.Attributes.Append(attribute);
							addinfo.AppendChild(item);
						}
					}
				}
				// Appended only if the property branch has not already attached the element and it
				// has at least one item.
				if(addinfo != null && addinfo.ParentNode == null && addinfo.ChildNodes.Count > 0) {
					node.AppendChild( addinfo );
				}

				// Dump assembly data, if interested.
				if(isRoot) {
					XmlNode assems = doc.CreateElement("Assemblies");
					try {
						Assembly[] arr = AppDomain.CurrentDomain.GetAssemblies();
						// Sorted with AssemblyComparer, by name first, so the list is stable from
						// run to run.
						Array.Sort(arr, new AssemblyComparer());

						foreach( Assembly asm in arr) {
							XmlNode item = doc.CreateElement("Assembly");
							try {
								// The full name is set as XML; if it fails to parse, the catch
								// below puts the error message in the element, which is still
								// added.
								item.InnerXml = asm.FullName;
								attribute = doc.CreateAttribute("fileVersion");
								attribute.Value = TypeHelper.GetAssemblyVersion(asm).ToString();
								item.Attributes.Append(attribute);
								attribute = doc.CreateAttribute("location");
								if(asm.GlobalAssemblyCache) {
									attribute.Value = "[GAC]";
								} else if(!(asm is AssemblyBuilder)) {
									if(asm.Location.Length > 0 && 0 == String.Compare("file://", 0, asm.CodeBase, 0, 7, true, CultureInfo.InvariantCulture)) {
										attribute.Value = asm.Location;
									} else {
										attribute.Value = asm.CodeBase;
									}
								} else {
									attribute.Value = "[DYNAMIC]";
								}
								item.Attributes.Append(attribute);
								attribute = doc.CreateAttribute("system");
								string asmName = asm.FullName;
								// A plain prefix test, so any name starting with "System", such as
								// "System.Xml", is flagged true.
								if( asmName.StartsWith("mscorlib") || asmName.StartsWith("System") || asmName.StartsWith("Microsoft.") || asmName.StartsWith("vshost") ) {
									attribute.Value = "true";
								} else {
									attribute.Value = "false";
								}
								item.Attributes.Append(attribute);
							} catch(Exception error) {
								item.InnerText = error.Message;
							}
							assems.AppendChild(item);
						}
					} catch(Exception error) {
						// If listing the assemblies fails, the error message replaces the whole
						// list.
						assems.InnerXml = error.Message;
					}
					node.AppendChild(assems);
				}


				// Recursively format inner exceptions.
				if(ex.InnerException != null) {
					// The inner exception gets this element as its parent, so the chain nests;
					// isRoot is false there, so only the outermost element lists assemblies.
					MakeXmlForException(node, ex.InnerException, null, false);
				}

				// The element is attached only after its children are built.
				parent.AppendChild(node);
				return node;
			} finally {
				if(oldci != null) Thread.CurrentThread.CurrentUICulture = oldci;
			}
		}

		/// <summary>
		/// isRoot is false, so no Assemblies element is written.
		/// </summary>
		public static XmlNode MakeXmlForException(XmlNode parent, Exception ex, NameValueCollection additionalInformation ) {
			return MakeXmlForException(parent, ex, additionalInformation, false );
		}

		public static XmlNode MakeXmlForException(XmlNode parent, Exception ex) {
			return MakeXmlForException(parent, ex, null );
		}

		public static XmlNode MakeXmlForException(Exception ex) {
			return MakeXmlForException(null, ex, null );
		}

		/// <summary>
		/// Does nothing when no handler is attached. The state must hold the SecurePackage that
		/// Process prepares. A handler's file replaces any package file with the same path.
		/// </summary>
		public static void RequestAdditionalInfo( Exception ex, NameValueCollection additionalInformation, Hashtable state, bool isInteractive ) {
			if(_needAdditionalInfo != null) {
				AdditionalInfoEventArgs e = new AdditionalInfoEventArgs(additionalInformation, ex);
				e.IsInteractive = isInteractive;
				_needAdditionalInfo(null, e);
				SecurePackage pkg = state["SecurePackage"] as SecurePackage;
				foreach( SecurePackageFile file in e.Files ) {
					SecurePackageFile existing = pkg.Files[file.Path];
					if( existing != null ) {
						pkg.Files.Remove( existing );
					}
					pkg.Files.Add( file );
				}
			}
		}

		#region GetScreenShot
		/// <summary>
		/// Sequential layout matches the Win32 RECT that GetWindowRect fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct RECT {
			public int left;
			public int top;
			public int right;
			public int bottom;
		}
		private class User32 {
#pragma warning disable 1591
			[DllImport("user32")] public static extern IntPtr GetDesktopWindow();
			[DllImport("user32")] public static extern IntPtr GetWindowDC(IntPtr hWnd);
			[DllImport("user32")] public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
			[DllImport("user32")] public static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);
#pragma warning restore 1591
		}
		private class GDI32 {
#pragma warning disable 1591
			/// <summary>
			/// The raster operation BitBlt uses to copy source pixels as they are.
			/// </summary>
			public const int SRCCOPY = 0x00CC0020;
			[DllImport("gdi32")] public static extern bool BitBlt( IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjectSource, int nXSrc, int nYSrc, int dwRop );
			[DllImport("gdi32")] public static extern IntPtr CreateCompatibleBitmap( IntPtr hDC, int nWidth, int nHeight );
			[DllImport("gdi32")] public static extern IntPtr CreateCompatibleDC( IntPtr hDC );
			[DllImport("gdi32")] public static extern bool DeleteDC( IntPtr hDC );
			[DllImport("gdi32")] public static extern bool DeleteObject( IntPtr hObject );
			[DllImport("gdi32")] public static extern IntPtr SelectObject( IntPtr hDC, IntPtr hObject );
#pragma warning restore 1591
		}

		/// <summary>
		/// Copies the desktop window into a memory bitmap and converts it to a managed Bitmap; any
		/// exception gives null. The caller owns and disposes the result.
		/// </summary>
		public static Bitmap GetScreenShot() {
			try {
				IntPtr hDesk = ExceptionManager.User32.GetDesktopWindow();
				IntPtr hSrc = ExceptionManager.User32.GetWindowDC( hDesk );
				RECT rect = new RECT();
				ExceptionManager.User32.GetWindowRect( hDesk, ref rect );
				// For a desktop rectangle of (0,0)-(1920,1080), the bitmap is 1920 by 1080.
				int nWidth = rect.right - rect.left;
				int nHeight = rect.bottom - rect.top;

				IntPtr hDCMem = ExceptionManager.GDI32.CreateCompatibleDC( hSrc );
				IntPtr hBmp = ExceptionManager.GDI32.CreateCompatibleBitmap( hSrc, nWidth, nHeight );
				IntPtr hBmpOld = ExceptionManager.GDI32.SelectObject( hDCMem, hBmp );
				ExceptionManager.GDI32.BitBlt( hDCMem, 0, 0, nWidth, nHeight, hSrc, 0, 0, GDI32.SRCCOPY );
				// The old bitmap is selected back before the memory DC is deleted, so hBmp is no
				// longer selected into it when it is converted and freed.
				ExceptionManager.GDI32.SelectObject( hDCMem, hBmpOld );
				ExceptionManager.GDI32.DeleteDC( hDCMem );
				ExceptionManager.User32.ReleaseDC( hDesk, hSrc );

				// FromHbitmap copies the pixels into a managed image, so the GDI bitmap can be
				// deleted right after.
				Image img = Image.FromHbitmap( hBmp );
				ExceptionManager.GDI32.DeleteObject( hBmp );

				return img as Bitmap;
			} catch {
				
			}
			return null;
		}
		#endregion



		/// <summary>
		/// For an unthrown InvalidOperationException("x") wrapping ArgumentException("y"), this
		/// gives "InvalidOperationException: x ---&gt; ArgumentException: y", then a newline, "
		/// --- EOE ---" and a newline; neither has a stack trace, so none is added. Short type
		/// names are used.
		/// </summary>
		public static string FormatException( Exception ex, bool debugMode ) {
			if(ex == null) return null;
			StringBuilder sb = new StringBuilder();
			string type = ex.GetType().Name;
			if(ex.Message != null && ex.Message.Length > 0) {
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", type, ex.Message);
			} else {
				sb.Append(type);
			}

			// Mesh in detailed error
			Type xt = ex.GetType();
			// Any exception type with a DetailedMessage property adds its text on a new
			// tab-indented line; values that are not strings are ignored.
			PropertyInfo p = xt.GetProperty("DetailedMessage");
			if (p != null) {
				string detailed = p.GetValue(ex, null) as string;
				if (detailed != null && detailed.Length > 0) {
					sb.Append(Environment.NewLine);
					sb.Append("\t");
					sb.Append(detailed);
				}
			}

			if(ex.InnerException != null) {
				sb.Append(" ---> ");
				sb.Append(FormatException(ex.InnerException, debugMode));
				sb.Append(Environment.NewLine);
				sb.Append("   --- EOE ---");
				sb.Append(Environment.NewLine);
			}
			if(ex.StackTrace != null) {
				sb.Append(Environment.NewLine);
				sb.Append(FormatStackTrace(ex, debugMode));
			}

			return sb.ToString();
		}

		public static string FormatException(Exception ex) {
			// DebugMode loads the configuration on first use.
			return FormatException(ex, DebugMode);
		}


		public static string FormatStackTrace(Exception ex, bool debugMode) {
			if(debugMode) {
				String msgFormatLineInformation = "{0}({1},{2}): {3} ";
				System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(ex, true);
				String strNewLine = System.Environment.NewLine;
				System.Text.StringBuilder sb = new System.Text.StringBuilder(255);

				for (int i = 0; i < st.FrameCount; i++)
				{
					System.Diagnostics.StackFrame sf = st.GetFrame(i);
					sb.Append("    ");

					// The file prefix is written only when the IL offset is known and the file
					// name is available, which needs debug symbols and permission; a
					// SecurityException just leaves the prefix out.
					if (sf.GetILOffset() != -1)
					{
						// file line, column and error picked up from the native stack trace
						String fileName = null;

						// filename, line and column can't be retrieved without sufficient permissions
						try
						{
							fileName = sf.GetFileName();
						}
						catch(System.Security.SecurityException)
						{
						}

						if (fileName != null)
						{
							sb.AppendFormat(CultureInfo.InvariantCulture,
								msgFormatLineInformation,
								fileName, sf.GetFileLineNumber(), sf.GetFileColumnNumber() - 1, ex.Message);
						}
					}

					MethodBase mb = sf.GetMethod();
					Type declaringType = mb.DeclaringType;
					// Methods with no declaring type are written by bare name.
					if (declaringType != null)
					{
						String namespaceName = declaringType.Namespace;
						if (namespaceName != null)
						{
							sb.Append(namespaceName);
							if (sb != null)
							{
								sb.Append(".");
							}                               
						}

						sb.Append(declaringType.Name);
						sb.Append(".");
					}

					sb.Append(mb.Name);
					if (mb is MethodInfo)
					{        
						MethodInfo mi = (MethodInfo)mb;

						if (mi.IsGenericMethod)
						{
							Type[] gargs = mi.GetGenericArguments();
							sb.Append("<");
							// Generic arguments are joined by commas using their short type names,
							// giving for example "Run<Int32,String>".
							for (int j = 0, first = 1; j < gargs.Length; j++)
							{
								if (first == 0)
								{
									sb.Append(",");
								}
								else
								{
									first = 0;
								}
								sb.Append(gargs[j].Name);
							}
							sb.Append(">");
						}
					}

					sb.Append("(");
					ParameterInfo[] args = mb.GetParameters();
					for (int j = 0; j < args.Length; j++)
					{
						// A placeholder is used when the parameter type is unavailable.
						string typeName = "<UnknownType>";
						if (args[j].ParameterType != null) typeName = args[j].ParameterType.Name;
						sb.Append((j > 0 ? ", " : "") + typeName + " " + args[j].Name);
					}
					sb.Append(")");

					if (i != st.FrameCount - 1)
						sb.Append(strNewLine);
				}

				return sb.ToString();
			} else {
				return ex.StackTrace;        
			}
		}
		public static string FormatStackTrace(Exception ex) {
			return FormatStackTrace(ex, DebugMode);
		}


		/// <summary>
		/// Orders nulls first, then by simple name, version, presence of a key pair, and code base,
		/// with null code bases first.
		/// </summary>
		private class AssemblyComparer : IComparer {
			public AssemblyComparer() {}
			public int Compare( Object x, Object y ) {
				if(x == null) {
					if(y != null) return -1;
					return 0;
				}
				if(y == null) return 1;
				if(Object.ReferenceEquals(x, y)) return 0;

				Assembly A = x as Assembly;
				Assembly B = y as Assembly;

				AssemblyName aA = A.GetName();
				AssemblyName aB = B.GetName();

				int i = aA.Name.CompareTo(aB.Name);
				if( i != 0 ) return i;

				i = aA.Version.CompareTo(aB.Version);
				if( i != 0 ) return i;

				if( aA.KeyPair == null && aB.KeyPair != null) return -1;
				if( aA.KeyPair != null && aB.KeyPair == null ) return 1;

				String cbA = aA.CodeBase;
				String cbB = aB.CodeBase;

				if(cbA == null) {
					if(cbB != null) return -1;
					return 0;
				}
				if(cbB == null) return 1;

				return cbA.CompareTo(cbB);
			}
		}

		/// <summary>
		/// Starts from the parent section's settings object when there is one, so values set here
		/// are written onto that object. Only "enabled", "debugMode" and "getScreenShot" are
		/// allowed on the section element; each value goes through XmlConvert.ToBoolean, which
		/// accepts "true", "false", "1" or "0". Any other attribute fails the load.
		/// </summary>
		public object Create(object parent, object configContext, XmlNode section) {
			ExceptionConfigSettings settings = (parent is ExceptionConfigSettings) ? (ExceptionConfigSettings) parent : new ExceptionConfigSettings();

			if(section == null) {
				return settings;
			}
			foreach (XmlAttribute attr in section.Attributes)
			{
				switch( attr.LocalName ) {
					case "enabled":
						settings._enabled = XmlConvert.ToBoolean( section.Attributes["enabled"].Value );
						break;
					case "debugMode":
						settings._debugMode = XmlConvert.ToBoolean( section.Attributes["debugMode"].Value );
						break;
					case "getScreenShot":
						settings._getScreenShot = XmlConvert.ToBoolean( section.Attributes["getScreenShot"].Value );
						break;
					default:
						throw new ConfigurationErrorsException(SR.GetString("E_UnknownConfigurationAttribute", attr.LocalName, "exceptionManagement"), section);
				}
			}

			// iterate over each node under the "processors" node
			foreach (XmlNode processorNode in section.ChildNodes)
			{
				// look only for the "processor" node
				if (processorNode.Name == "processor")
				{
					// set up processor configuration
					ProcessorConfigSettings processorSettings = new ProcessorConfigSettings();

					// key is optional
					XmlNode attrib = processorNode.Attributes.RemoveNamedItem("key");
					if (attrib != null)
						processorSettings._key = attrib.Value.Trim();

					attrib = processorNode.Attributes.RemoveNamedItem("enabled");
					if (attrib != null)
						processorSettings._enabled = XmlConvert.ToBoolean(attrib.Value);

					attrib = processorNode.Attributes.RemoveNamedItem("getScreenShot");
					if (attrib != null)
						processorSettings._getScreenShot = XmlConvert.ToBoolean(attrib.Value);

					// type is optional
					attrib = processorNode.Attributes.RemoveNamedItem("type");
					if (attrib != null)
					{
						// Grab the underlying type of this processor
						processorSettings._type = Type.GetType( attrib.Value.Trim(), false, true );
						if(processorSettings._type == null) {
							processorSettings._type = Type.GetType( GetType().Namespace + '.' + attrib.Value.Trim(), false, true );
						}
						if(processorSettings._type == null) {
							processorSettings._type = Type.GetType( GetType().Namespace + '.' + attrib.Value.Trim() + "ExceptionProcessor", false, true );
						}
						if(processorSettings._type == null) {
							throw new ConfigurationErrorsException(SR.GetString("E_InvalidConfigurationProcessor", attrib.Value), section);
						}
					}
					else
						// Use the default instead
						processorSettings._type = typeof(DefaultExceptionProcessor);

					// One instance is created per processor element and reused for every
					// exception.
					processorSettings._processor = Activator.CreateInstance( processorSettings._type ) as IExceptionProcessor;

					foreach (XmlNode addNode in processorNode.Attributes)
					{
						// Store key/value pair
						processorSettings._configValues.Add( addNode.Name, addNode.Value.Trim() );
					}

					// Unkeyed processors get the same default key RegisterProcessor would use, so
					// two unkeyed elements of one type make Hashtable.Add throw.
					if(processorSettings._key == null)
						processorSettings._key = processorSettings._type.AssemblyQualifiedName;
					settings._processors.Add(processorSettings._key, processorSettings);
				}
			}
			return settings;
		}
	}
}
