/*
 * Static helpers open a web address on a background thread, percent-encode text, fetch streams or
 * images from a '|'-separated list of addresses with optional temp-file caching, turn identifiers
 * into readable labels, build relative paths and replace the DACL of a file, folder or registry
 * key with a single Everyone grant. TransparentForm shows a bitmap with per-pixel alpha through a
 * layered window and moves its child controls onto an owned HostForm laid exactly over it. Each
 * child sits in a ControlWrapper that paints the matching region of the same bitmap behind it, so
 * the controls blend with the image. Fading, dragging, moving, resizing, showing and closing keep
 * the two windows aligned and in step.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Globalization;
using System.Net;
using System.Resources;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Elrora.Shared
{
	/// <summary>
	/// Abstract with a private constructor, so it can't be instantiated from outside and serves
	/// only as a holder for static helpers.
	/// </summary>
	public abstract class Toolbox
	{
		private Toolbox()
		{
		}

		/// <summary>
		/// Returns at once. The browser is started from BrowserHelper's own thread, and any failure
		/// there is swallowed, so the caller gets neither a result nor an error.
		/// </summary>
		public static void OpenUrl(string url, bool newWindow)
		{
			BrowserHelper bh = new BrowserHelper(url, newWindow);
			bh.Show();
		}
		/// <summary>
		/// Carries the address and window choice to ShowThread, since a ThreadStart entry point
		/// takes no arguments.
		/// </summary>
		private class BrowserHelper
		{
			private string _url;
			private bool _newWindow;

			public BrowserHelper(string url, bool newWindow)
			{
				_url = url;
				_newWindow = newWindow;
			}

			public void Show()
			{
				Thread t = new Thread(new ThreadStart(ShowThread));
				t.SetApartmentState(ApartmentState.STA);
				// As a background thread it won't keep the process alive after the application's
				// foreground threads end.
				t.IsBackground = true;
				t.Name = "Browser Helper - " + _url;
				t.Start();
			}

			private void ShowThread()
			{
				try
				{
					// With newWindow set, the command registered for http under HKCR is run
					// directly rather than through the shell. When newWindow is false, or the key
					// or its default value is missing, control falls through to shell-executing
					// the address.
					if(_newWindow)
					{
						using(RegistryKey hkcrHttp = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false))
						{
							if(hkcrHttp != null)
							{
								string httpCommand = hkcrHttp.GetValue(null) as string;
								if(httpCommand != null)
								{
									if(httpCommand.IndexOf("%1") > -1)
										httpCommand = httpCommand.Replace("%1", _url);
									else
										httpCommand += " " + _url;

									string arguments = null;
									if(httpCommand.StartsWith("\""))
									{
										int firstQuote = httpCommand.IndexOf('"', 1);
										if(firstQuote > -1)
										{
											arguments = httpCommand.Substring(firstQuote + 1).Trim();
											httpCommand = httpCommand.Substring(1, firstQuote - 1);
										}
									}
									else
									{
										int firstSpace = httpCommand.IndexOf(' ');
										if(firstSpace > -1)
										{
											arguments = httpCommand.Substring(firstSpace + 1);
											httpCommand = httpCommand.Substring(0, firstSpace);
										}
									}

									Process.Start(httpCommand, arguments);
									return;
								}
							}
						}
					}

					// Shell-executes the address, so the system's default handler for its scheme
					// opens it.
					Process.Start(_url);
				}
				catch(Exception)
				{
					// Any failure in the handler lookup falls back to shell-executing the address; when
					// that fails too, nothing opens.
					try
					{
						Process.Start(_url);
					}
					catch(Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// A null value throws NullReferenceException at the foreach. Letters, digits and other
		/// printable ASCII such as '-', '?', '&amp;', '=' and '%' pass through unchanged. Codes 128
		/// to 255 take two hex digits, so 'é' (0xE9) becomes %E9.
		/// </summary>
		public static string UrlEncode(string value)
		{
			StringBuilder buffer = new StringBuilder();
			
			foreach(char c in value)
			{
				// Control characters, codes from DEL (127) up and the listed punctuation become %XX,
				// or %uXXXX above 255, using the UTF-16 code unit in hex. For example, ' ' becomes
				// %20, ':' becomes %3A and '\u20AC' becomes %u20AC.
				if(c < 32 || c > 126 || c == '(' || c == ')' || c == '/' || c == ' ' || c == '+' || c == ',' || c == ':')
				{
					buffer.Append('%');
					buffer.AppendFormat(CultureInfo.InvariantCulture, c > 255 ? "u{0:X4}" : "{0:X2}", (int)c);
				}
				else
				{
					buffer.Append(c);
				}
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Fetches the address through GetResource without caching and returns an independent
		/// Bitmap copy. Failures while fetching or decoding give null instead of an exception.
		/// Reading Scheme happens before the try, so an address without a scheme still throws.
		/// </summary>
		public static Image GetImage(Uri address)
		{
			string scheme = address.Scheme.ToLower();
			// The resource stream is closed once the image is copied, since Image.FromStream may
			// still read from it. The Bitmap copy lets the image outlive the stream.
			Stream s = null;
			try
			{
				s = Toolbox.GetResource(address.ToString());
				if(s == null) return null;

				Image img = Image.FromStream(s);

				if(img == null)
					return null;

				try
				{
					return new Bitmap(img, img.Size);
				}
				finally
				{
					img.Dispose();
				}
			}
			catch(Exception)
			{
				return null;
			}
			finally
			{
				if(s != null)
					s.Dispose();
			}
		}

		/// <summary>
		/// Null is returned as null. For example, "HomePageUrl" with titleCase true becomes "Home
		/// Page Url" and then "Home Page URL". With titleCase false it becomes "Home page url",
		/// which keeps its lowercase "url" because the suffix checks are case-sensitive. The first
		/// character is never changed.
		/// </summary>
		public static string MakeFriendlyName(string originalName, bool titleCase)
		{
			if(originalName != null)
			{
				StringBuilder buffer = new StringBuilder(originalName);

				// A space is inserted before an uppercase letter and before the first digit of a
				// run. The index skips past the inserted space, and the loop past the current
				// character.
				for(int i = 1; i < buffer.Length; i++)
				{
					bool space = char.IsUpper(buffer[i]);
					// A digit starts a new word only after a non-digit, so "Item2Count" becomes
					// "Item 2 Count" and "Area51" becomes "Area 51".
					if(!space && char.IsNumber(buffer[i]))
						space = !char.IsNumber(buffer[i - 1]);

					// The check on the previous character leaves names that already contain
					// spaces, such as "Home Page", unchanged.
					if(space && buffer[i - 1] != ' ')
					{
						if(!titleCase)
							buffer[i] = char.ToLower(buffer[i]);
						buffer.Insert(i, ' ');
						i++;
					}
				}

				if(buffer.ToString().EndsWith("Url"))
				{
					buffer.Length -= 3;
					buffer.Append("URL");
				}
				else if(buffer.ToString().EndsWith("Gui"))
				{
					buffer.Length -= 3;
					buffer.Append("GUI");
				}

				return buffer.ToString();
			}

			return originalName;
		}

		/// <summary>
		/// Tries each '|'-separated address in order and returns the first stream that opens, or
		/// null when the list is null, empty or every address fails. With a non-zero cachePeriod, a
		/// fresh temp-file copy is served before any address is tried, and a newly fetched stream
		/// is written to that file.
		/// </summary>
		public static Stream GetResource(string addresses, out string address, TimeSpan cachePeriod)
		{
			address = null;
			if(addresses == null || addresses.Length == 0)
				return null;

			Uri u = null;
			try
			{
				// The cache file is named from the string hash of the whole address list. An
				// existing file is returned while it is younger than cachePeriod.
				string tempFile = Path.Combine(Path.GetTempPath(), addresses.GetHashCode().ToString("X") + ".tmp");
				// When cachePeriod is TimeSpan.Zero the file's age is never below it, so the cache
				// is neither read nor written.
				if(File.Exists(tempFile) && DateTime.UtcNow - File.GetLastWriteTimeUtc(tempFile) < cachePeriod)
				{
					try
					{
						// A cached result leaves u null, so address comes back null.
						return File.OpenRead(tempFile);
					}
					catch {}
				}
				char[] delim = {'|'};
				foreach(string a in addresses.Split(delim))
				{
					Stream s = null;
					try
					{					
						u = new Uri(a);
						// The scheme comparison ignores case. asmres addresses go to
						// AsmResProtocol and every other scheme goes through WebRequest.
						if(string.Compare(u.Scheme, "asmres", true) == 0)
						{
							AsmResProtocol p = new AsmResProtocol();
							s = p.GetResourceStream(u);
						}
						else
						{
							WebRequest req = WebRequest.Create(u);
							// Each web address gets a 5000 ms timeout.
							req.Timeout = 5000;
							WebResponse response = req.GetResponse();
							s = response.GetResponseStream();
						}
					}
					catch(Exception)
					{
						continue;
					}
				
					if(s != null)
					{
						// The source is copied in 4096-byte chunks into both the temp file and
						// memory and then closed. The caller receives the rewound MemoryStream.
						if(cachePeriod != TimeSpan.Zero)
						{
							FileStream file = null;
							try
							{
								MemoryStream mem = new MemoryStream();
								const int bufSize = 4096;
								file = File.Open(tempFile, FileMode.Create);
								try
								{
									byte[] buf = new byte[bufSize];
									int read = s.Read(buf, 0, buf.Length);
									while(read > 0)
									{
										file.Write(buf, 0, read);
										mem.Write(buf, 0, read);
										read = s.Read(buf, 0, buf.Length);
									}
								}
								finally
								{
									if(file != null)
										file.Dispose();
									s.Close();
								}
								mem.Seek(0, SeekOrigin.Begin);
								return mem;
							}
							catch
							{
								// A copy that failed partway leaves neither the stream nor the cache
								// file whole, so the file is dropped and the address skipped.
								if(file != null)
								{
									File.Delete(tempFile);
									continue;
								}
							}
						}

						return s; //use responseStream because using MemoryStream does not work for images
					}
				}
			}
			finally
			{
				// Reports the last address that parsed as a Uri, which is the one returned on
				// success or the last one tried when all fail.
				if(u != null)
					address = u.ToString();
			}
			return null;
		}
		/// <summary>
		/// Fetches without caching and discards the address that answered.
		/// </summary>
		public static Stream GetResource(string addresses)
		{
			string address;
			return GetResource(addresses, out address, TimeSpan.Zero);
		}
		/// <summary>
		/// Accepts a file, a folder, or a registry key written as "reg::" plus its path. Null,
		/// empty or missing file and folder paths return silently, while registry paths aren't
		/// checked for existence. Any failing Win32 call throws Win32Exception with its error code.
		/// </summary>
		public static void GrantEveryoneAccess(string path)
		{
			if(path == null || path.Length == 0)
				return;

			bool isRegKey = path.StartsWith("reg::");

			if(!isRegKey && !File.Exists(path) && !Directory.Exists(path))
				return; // not a reg key, file or folder so no point going any further

			if(isRegKey)
			{
				// Converts hive prefixes to the forms GetNamedSecurityInfo takes for
				// SE_REGISTRY_KEY. "reg::HKLM\Software\X" becomes "MACHINE\Software\X", and
				// "reg::HKEY_CURRENT_USER\X" becomes "CURRENT_USER\X" by cutting the 10 characters
				// of "reg::HKEY_". Any other path only loses "reg::".
				if(path.StartsWith("reg::HKEY_CURRENT_USER"))
					path = path.Substring(10);
				else if(path.StartsWith("reg::HKCU"))
					path = @"CURRENT_USER" + path.Substring(9);
				else if(path.StartsWith("reg::HKEY_LOCAL_MACHINE"))
					path = @"MACHINE" + path.Substring(23);
				else if(path.StartsWith("reg::HKLM"))
					path = @"MACHINE" + path.Substring(9);
				else if(path.StartsWith("reg::HKEY_CLASSES_ROOT"))
					path = path.Substring(10);
				else if(path.StartsWith("reg::HKCR"))
					path = @"CLASSES_ROOT" + path.Substring(9);
				else if(path.StartsWith("reg::HKEY_USERS"))
					path = path.Substring(10);
				else if(path.StartsWith("reg::HKU"))
					path = @"USERS" + path.Substring(8);
				else
					path = path.Substring(5);
			}

			IntPtr pOldDACL    = IntPtr.Zero;
            IntPtr pSD	       = IntPtr.Zero;
			IntPtr pNewDACL    = IntPtr.Zero;

			// Replace '0' characters, if any
			if(path.IndexOf('\0') > -1)
				path = path.Replace("\0","");

			try
			{
				int result = SafeNativeMethods.GetNamedSecurityInfo(path,
					isRegKey ? SafeNativeMethods.SE_REGISTRY_KEY : SafeNativeMethods.SE_FILE_OBJECT,
					SafeNativeMethods.DACL_SECURITY_INFORMATION,
					IntPtr.Zero,	// ownership information not needed
					IntPtr.Zero,	// SACL not needed
					out pOldDACL,
					IntPtr.Zero,	// new DACL will be built directly, SD not needed
					out pSD);
                
				if(result == SafeNativeMethods.ERROR_SUCCESS)
				{
					SafeNativeMethods.EXPLICIT_ACCESS access = new SafeNativeMethods.EXPLICIT_ACCESS();
					access.AccessPermissions = 0xF01FFFFF;

					access.AccessMode = 1; // grant access
					access.Inheritance = SafeNativeMethods.NO_INHERITANCE;
                    
					if(!SafeNativeMethods.ConvertStringSidToSid(
						"S-1-1-0", // This is the Everyone user group SID
						ref access.Trustee.Name))							
						Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                
					access.Trustee.MultipleTrustee = IntPtr.Zero;
					access.Trustee.TrusteeForm    = SafeNativeMethods.TRUSTEE_IS_SID;
					access.Trustee.TrusteeType    = SafeNativeMethods.TRUSTEE_IS_WELL_KNOWN_GROUP;

					// DeleteAce at index 0 is repeated until it fails, which empties the old DACL
					// in place. The list SetEntriesInAcl builds from it therefore holds only the
					// Everyone entry.
					while(SafeNativeMethods.DeleteAce(pOldDACL, 0))
					{}
                    
					result = SafeNativeMethods.SetEntriesInAcl(1,
										         ref access,
										         pOldDACL, 
										         out pNewDACL);

					if(result == SafeNativeMethods.ERROR_SUCCESS)
					{
						result = SafeNativeMethods.SetNamedSecurityInfo(path,
							isRegKey ? SafeNativeMethods.SE_REGISTRY_KEY : SafeNativeMethods.SE_FILE_OBJECT,
							SafeNativeMethods.DACL_SECURITY_INFORMATION | SafeNativeMethods.UNPROTECTED_DACL_SECURITY_INFORMATION,
							IntPtr.Zero,	// ownership information not needed
							IntPtr.Zero,	// SACL not needed
							pNewDACL,
							IntPtr.Zero);	// SD not needed

						if(result != SafeNativeMethods.ERROR_SUCCESS)
							throw new System.ComponentModel.Win32Exception( result );
					}
					else
					{
						throw new System.ComponentModel.Win32Exception( result );
					}
				}
				else
				{
					throw new System.ComponentModel.Win32Exception( result );
				}
			}
			finally
			{
                // pOldDACL points inside the descriptor pSD, so it is released with pSD and not
                // freed on its own.
                if(pSD != System.IntPtr.Zero)
                    Marshal.FreeHGlobal(pSD);
                if(pNewDACL != IntPtr.Zero)
                    Marshal.FreeHGlobal(pNewDACL);
			}
		}

		/// <summary>
		/// root is taken as a file path whose directory is the base. Segments are compared without
		/// case. For example, root C:\a\b\f.txt and newPath C:\a\c\x.txt give ..\c\x.txt. newPath
		/// comes back unchanged when either path is null, empty or unrooted, or when the first
		/// segments differ, such as on different drives.
		/// </summary>
		public static string MakeRelativePath(string root, string newPath)
		{
			if(root == null || newPath == null || root.Length == 0 || newPath.Length == 0)
				return newPath;

			if(!Path.IsPathRooted(root) || !Path.IsPathRooted(newPath))
				return newPath; //no relative path from one to the other.

			//eliminate the file part of root
			root = Path.GetDirectoryName(root);
			string[] rootPath = root.Split(new char[]{Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar});
			string[] newPathPath = newPath.Split(new char[]{Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar});

			//find a mutual ancestor starting at the drive root
			//If there isn't one then the relative path is the newPath
			int mutualAncestorIndex = -1;
			int count = Math.Min(rootPath.Length,newPathPath.Length);
			for(int i=0; i<count; ++i)
			{
				if(string.Compare(rootPath[i],newPathPath[i],true)!=0)
					break;

				++mutualAncestorIndex;
			}

			if(mutualAncestorIndex == -1)
				return newPath;
			// Turns the index of the last shared segment into the index of the first segment that
			// differs.
			++mutualAncestorIndex;

			StringBuilder relativePath = new StringBuilder();
			// Adds one ".." for each base segment below the shared ancestor.
			for(int i=mutualAncestorIndex; i<rootPath.Length; ++i)
			{
				if(relativePath.Length > 0)
					relativePath.Append(Path.DirectorySeparatorChar);
				relativePath.Append("..");
			}
			for(int i=mutualAncestorIndex; i<newPathPath.Length; ++i)
			{
				if(relativePath.Length > 0)
					relativePath.Append(Path.DirectorySeparatorChar);
				relativePath.Append(newPathPath[i]);
			}
			return relativePath.ToString();
		}
	}

	/// <summary>
	/// A borderless layered form whose whole look comes from a 32bpp bitmap pushed with
	/// UpdateLayeredWindow. Child controls live on an owned HostForm that uses a transparency key
	/// and is kept at the same bounds, z-order and visibility.
	/// </summary>
	public class TransparentForm : Form
	{
		private const int WS_EX_LAYERED = 0x80000;
		private const int AC_SRC_ALPHA = 0x01;
		private const uint ULW_ALPHA = 0x02;
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOACTIVATE = 0x0010;
		private const uint SWP_SHOWWINDOW = 0x0040;
		private const int HWND_TOPMOST = -1;
		private const int HWND_NOTOPMOST = -2;

		/// <summary>
		/// Created on first need by CreateHostForm and holds every ControlWrapper.
		/// </summary>
		private HostForm _hostForm;
		public event EventHandler FadeIn;
		/// <summary>
		/// Applied as the host form's Opacity, so it fades the controls but not the bitmap.
		/// </summary>
		private double _childOpacity = 1;
		private Color _hostTransparencyKey;
		private bool _finishedFading = false;
		private int _fadeSpeed = 200;
		private bool _fadeInForm = false;
		private int _fadeStep = 8;
		/// <summary>
		/// The alpha from 0 to 255 last passed to UseBitmap. The host form is shown only when it
		/// reaches 255.
		/// </summary>
		private int _opacity = 0;
		/// <summary>
		/// The 32bpp bitmap last drawn. ControlWrapper paints its backgrounds from it.
		/// </summary>
		private Bitmap _theBitmap;
		private bool _mouseDown = false;
		private bool _easyMove = true;
		/// <summary>
		/// The client point of the left-button press, used as the drag anchor.
		/// </summary>
		private Point _firstClick = Point.Empty;

		[DllImport("user32", EntryPoint = "GetDC")]
		private static extern IntPtr GetDC(IntPtr hWnd);
		[DllImport("user32", EntryPoint = "ReleaseDC")]
		private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hdc);
		[DllImport("gdi32", EntryPoint = "DeleteDC")]
		private static extern bool DeleteDC(IntPtr hdc);
		[DllImport("gdi32", EntryPoint = "DeleteObject")]
		private static extern bool DeleteObject(IntPtr hobject);
		[DllImport("gdi32", EntryPoint = "CreateCompatibleBitmap")]
		private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);
		[DllImport("gdi32", EntryPoint = "CreateCompatibleDC")]
		private static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		[DllImport("gdi32", EntryPoint = "SelectObject")]
		private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hobject);
		[DllImport("user32", EntryPoint = "UpdateLayeredWindow", SetLastError = true)]
		private static extern bool UpdateLayeredWindow(IntPtr hWnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, IntPtr crKey, ref uint pblend, uint dwFlags);
		[DllImport("user32", EntryPoint = "SetWindowPos")]
		private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hwndAfter, int x, int y, int cx, int cy, uint flags);

		public TransparentForm()
		{
			this.ControlBox = false;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			// The host doesn't exist yet, so the colour is stored and applied to it in
			// CreateHostForm.
			this.HostTransparencyKey = Color.FromArgb(254, 254, 254);
			
			this.SuspendLayout();
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.FixedWidth | ControlStyles.FixedHeight |
				ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer
				, true);
			this.FormBorderStyle = FormBorderStyle.None;
			this.ResumeLayout();

			// Any control added to the form, including designer-generated ones, is moved onto the
			// host at once.
			this.ControlAdded += new ControlEventHandler(TransparentForm_ControlAdded);
		}

		/// <summary>
		/// Marks fading done and redraws at 255, which makes UseBitmap align and show the host when
		/// the form is visible.
		/// </summary>
		protected virtual void OnFadeIn(EventArgs e)
		{
			_finishedFading = true;
			if(this.FadeIn != null)
				this.FadeIn(this, e);

			if(_theBitmap != null)
				this.UseBitmap(_theBitmap, 255);
		}

		/// <summary>
		/// The layered style is required for UpdateLayeredWindow. It is left out in the designer,
		/// so the form draws normally there.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				if(this.DesignMode)
					return base.CreateParams;

				CreateParams cp = base.CreateParams;
				cp.ExStyle |= WS_EX_LAYERED;
				return cp;
			}
		}
		[System.ComponentModel.ParenthesizePropertyName(true), 
		System.ComponentModel.Description("The color to use for the background of the host form. Any transparent controls will use this as their base for soft edges."), 
		System.ComponentModel.Category("Appearance")]
		public Color HostTransparencyKey
		{
			get
			{
				if(_hostForm == null)
					return _hostTransparencyKey;

				return _hostForm.TransparencyKey;
			}
			// Besides updating the host, wrapped controls still using the old key follow the new
			// one. Each host child is a ControlWrapper whose first child is the wrapped control.
			set
			{
				Color oldValue = (_hostForm == null) ? _hostTransparencyKey : _hostForm.TransparencyKey;

				_hostTransparencyKey = value;
				if(_hostForm != null)
				{
					_hostForm.TransparencyKey = value;
					_hostForm.BackColor = value;

					foreach(Control ctl in _hostForm.Controls)
					{
						if(ctl.Controls[0].BackColor == oldValue)
							ctl.Controls[0].BackColor = value;
					}
				}
			}
		}
       
		[Category("Appearance"), TypeConverterAttribute(typeof(OpacityConverter)), 
		Description("The opacity of the controls on top of the bitmap.")]
		public double ControlsOpacity
		{
			get { return _childOpacity; }
			set 
			{ 
				if(_hostForm != null)
					_hostForm.Opacity = value;

				_childOpacity = value;
			}
		}

		[Browsable(false)]
		public bool FinishedFading
		{
			get { return _finishedFading; }
		}

		[Description("Indicates if the form should fade in when it is first displayed."), Category("Behavior")]
		public bool FadeInForm
		{
			get { return _fadeInForm; }
			set { _fadeInForm = value; }
		}

		/// <summary>
		/// Total fade duration; OnLoad derives the step size and timer interval from it.
		/// </summary>
		[Description("The time in milliseconds it takes to fade in the form."), DefaultValue(200)]
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		public int FadeSpeed
		{
			get { return _fadeSpeed; }
			set { _fadeSpeed = value; }
		}

		/// <summary>
		/// When true, dragging with the left button anywhere on the form moves it.
		/// </summary>
		public bool EasyMove
		{
			get { return _easyMove; }
			set { _easyMove = value; }
		}

		protected override void OnBackgroundImageChanged(EventArgs e)
		{
			base.OnBackgroundImageChanged (e);

			//Make sure the form is of the same size as the image
			if(this.BackgroundImage != null)
			{
				this.SetBounds(0, 0, this.BackgroundImage.Width, this.BackgroundImage.Height,
					BoundsSpecified.Size);
			}
		}

		/// <summary>
		/// BackgroundImage must be a Bitmap, or the as-cast gives null and UseBitmap throws. With
		/// fading on, drawing starts fully transparent; otherwise the alpha is Opacity times 255,
		/// so 0.5 gives 127.
		/// </summary>
		protected override void OnCreateControl()
		{
			if(this.BackgroundImage != null
				&& _theBitmap != this.BackgroundImage)
			{
				UseBitmap(this.BackgroundImage as Bitmap, 
					(_fadeInForm ? 0 : (int)(this.Opacity * 255)));
			}

			base.OnCreateControl ();
		}

		/// <summary>
		/// Converts the bitmap to 32bpp ARGB if needed, sizes the window to it and pushes it with
		/// the given alpha. Below full alpha the host is hidden; at full alpha, on a visible form,
		/// the host is aligned and shown.
		/// </summary>
		protected void UseBitmap(Bitmap bmp, int opacity)
		{
			if(bmp == null)
				throw new ArgumentNullException("bmp");
			if(this.IsDisposed)
				return;

			//take care of the case where the bitmap is indexed format and add it 
			//into a 32bit argb format. This is neccessary because indexed formats
			//cause the transparency information to be lost.
			if(bmp.PixelFormat != PixelFormat.Format32bppPArgb && 
				bmp.PixelFormat != PixelFormat.Format32bppArgb)
			{						
				Bitmap transparentCapableClone = 
					new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppPArgb);
				using(Graphics g = Graphics.FromImage(transparentCapableClone))
				{
					g.DrawImage(bmp, 0, 0);
				}
				bmp = transparentCapableClone;
			}
			
			// UpdateLayeredWindow is given the bitmap's size, so the form's bounds must match for
			// the host form and the wrappers' bitmap regions to line up.
			this.SetBounds(0, 0, bmp.Width, bmp.Height, BoundsSpecified.Size);
			
			IntPtr screenDc = IntPtr.Zero, memDc = IntPtr.Zero, hBitmap = IntPtr.Zero, oldBitmap = IntPtr.Zero;
			try
			{
				_theBitmap = bmp;
				screenDc = GetDC(IntPtr.Zero);
				memDc = CreateCompatibleDC(screenDc);
				// The HBITMAP and the DCs are released in the finally block on every path,
				// including when UpdateLayeredWindow fails. A transparent background colour keeps
				// the bitmap's alpha.
				hBitmap = bmp.GetHbitmap(Color.FromArgb(0));
				oldBitmap = SelectObject(memDc, hBitmap);

				Point topLoc = new Point(this.Left, this.Top);
				Point srcLoc = new Point(0, 0);
				Size size = new Size(bmp.Width, bmp.Height);				
				// Packs a BLENDFUNCTION: AC_SRC_OVER (0) in the low byte, zero flags, the constant
				// alpha in the third byte and AC_SRC_ALPHA in the top byte. Opacity 128 gives
				// 0x01800000, and the mask turns 256 into 0.
				uint blend = (uint)(AC_SRC_ALPHA << 24) | (uint)((opacity & 0xff) << 16);
								
				bool isUpdate = UpdateLayeredWindow(this.Handle, screenDc, ref topLoc, 
					ref size, memDc, ref srcLoc, IntPtr.Zero, ref blend, ULW_ALPHA);
				
				if(!isUpdate)
					Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}
			finally
			{
				// The bitmap is selected out of the memory DC first, since a selected bitmap can't
				// be deleted.
				if(oldBitmap != IntPtr.Zero)
					SelectObject(memDc, oldBitmap);

				if(hBitmap != IntPtr.Zero)
					DeleteObject(hBitmap);

				if(memDc != IntPtr.Zero)
					DeleteDC(memDc);

				if(screenDc != IntPtr.Zero)
					ReleaseDC(IntPtr.Zero, screenDc);
			}

			//we would want host form to disappear if we are not reaching full opacity
			if(opacity < 255 && _hostForm != null)
				_hostForm.Visible = false;
			else if(this.Visible)
			{
				if(_hostForm != null)
					_hostForm.SetBounds(this.Left, this.Top, this.Width, this.Height);
				this.ShowHostForm();
			}

			_opacity = opacity;
		}
		
		/// <summary>
		/// Without a bitmap there is no fade and FadeIn is never raised. When fading is off, or
		/// SettingsManager.IsTerminalServices is true, the form is shown at full alpha at once.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if(this.DesignMode)
				return;

			if(_theBitmap == null)
				return;
						
			if(!_fadeInForm || SettingsManager.IsTerminalServices)
			{
				OnFadeIn(EventArgs.Empty);
				return;
			}
			
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

			// Longer durations use smaller steps: 200 to 399 ms gives 16, and under 100 ms gives
			// 64.
			if(_fadeSpeed < 100)
				_fadeStep = 64;
			else if(_fadeSpeed < 200)
				_fadeStep = 32;
			else if(_fadeSpeed < 400)
				_fadeStep = 16;
			else if(_fadeSpeed < 800)
				_fadeStep = 8;
			else if(_fadeSpeed < 1600)
				_fadeStep = 4;
			else
				_fadeStep = 2;
			
			// The interval spreads about 256 / step ticks over the duration. 200 ms with step 16
			// gives 200 / 16 = 12 ms, and a duration of 0 is clamped to 1 ms.
			timer.Interval = Math.Max(_fadeSpeed / (256 / _fadeStep), 1);
			timer.Tick += new EventHandler(DoFadeIn);
			timer.Start();
		}

		/// <summary>
		/// Each tick raises the alpha by the step, capped at 255. With step 16 this reaches 255 on
		/// the sixteenth tick; the next tick calls OnFadeIn and stops the timer.
		/// </summary>
		private void DoFadeIn(object sender, EventArgs e)
		{
			if(_opacity < 255)
			{
				_opacity += _fadeStep;
				if(_opacity > 255)
					_opacity = 255;
				
				this.UseBitmap(_theBitmap, _opacity);
			}
			else
			{
				OnFadeIn(EventArgs.Empty);
				((System.Windows.Forms.Timer)sender).Stop();
			}
		}

		/// <summary>
		/// Showing at full alpha brings up the host form when either form holds controls. Hiding,
		/// or showing mid-fade, hides the host.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			if(this.DesignMode)
			{
				base.SetVisibleCore (value);
				return;
			}

			base.SetVisibleCore (value);
			if(value && _opacity >= 255)
			{
				if(_hostForm != null && _hostForm.Controls.Count > 0)
					this.ShowHostForm();
				else if(this.Controls.Count > 0)
					this.ShowHostForm();
			}
			else if(_hostForm != null)
				_hostForm.Visible = false;
		}
		
		private void TransparentForm_ControlAdded(object sender, ControlEventArgs e)
		{
			if(this.DesignMode)
				return;
			
			AddChildControl(e.Control);
		}

		/// <summary>
		/// Acts only while the host is visible, moves each of the form's controls onto it and
		/// brings the host to the front.
		/// </summary>
		private void AddChildControls()
		{
			if(_hostForm != null && _hostForm.Visible && this.Controls.Count > 0)
			{
				foreach(Control ctl in this.Controls)
					AddChildControl(ctl);

				_hostForm.BringToFront();
			}
		}

		/// <summary>
		/// Empty or default Control back colours are replaced by the transparency key, so those
		/// areas of the host turn see-through and the layered bitmap shows beneath.
		/// </summary>
		private void AddChildControl(Control ctl)
		{
			CreateHostForm();

			if(ctl.BackColor == Color.Empty || ctl.BackColor == SystemColors.Control)
				ctl.BackColor = HostTransparencyKey;

			if(ctl.Parent == this)
				this.Controls.Remove(ctl);
			
			_hostForm.Controls.Add(new ControlWrapper(this, ctl));

			if(!_hostForm.Visible && this.Visible)
				this.ShowHostForm();
		}
		
		public void AddControl(Control ctl)
		{
			AddChildControl(ctl);
		}
		
		/// <summary>
		/// Does nothing when the host is already visible. Otherwise it places and shows the host
		/// over the form when there are controls, then moves any controls still on the form.
		/// </summary>
		private void ShowHostForm()
		{
			if(_hostForm != null && _hostForm.Visible)
				return;

			CreateHostForm();
			if(_hostForm.Controls.Count > 0 || this.Controls.Count > 0)
			{
				_hostForm.StartPosition = FormStartPosition.Manual;
				_hostForm.SetBounds(this.Left, this.Top, this.Width, this.Height, 
					BoundsSpecified.All);
				_hostForm.Show();
				// Owning the host keeps it above this form and ties its lifetime to it.
				_hostForm.Owner = this;
				_hostForm.TopMost = this.TopMost;
			}

			if(_hostForm.Controls.Count == 0 && this.Controls.Count > 0)
			{
				this.AddChildControls();
			}
		}

		/// <summary>
		/// Runs its body only once. The 10x10 size is a placeholder replaced when the host is
		/// shown. The new host isn't visible yet, so AddChildControls does nothing here.
		/// </summary>
		private void CreateHostForm()
		{
			if(_hostForm == null)
			{
				_hostForm = new HostForm(this);
				_hostForm.FormBorderStyle = FormBorderStyle.None;
				_hostForm.ShowInTaskbar = false;
				_hostForm.Size = new Size(10, 10);
				_hostForm.StartPosition = FormStartPosition.Manual;
				this.HostTransparencyKey = _hostTransparencyKey;

				AddChildControls();
				_hostForm.Owner = this;
				_hostForm.TopMost = this.TopMost;
				_hostForm.Opacity = _childOpacity;
			}
		}

		/// <summary>
		/// Closes the host too, unless the close started from the host, whose IsClosing flag stops
		/// the two forms from closing each other in a loop.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);
			
			if(this.DesignMode)
				return;

			if(_hostForm != null && !_hostForm.IsClosing)
				_hostForm.Close();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if(e.Button == MouseButtons.Left && _easyMove)
			{
				_mouseDown = true;
				_firstClick = new Point(e.X, e.Y);
				// Capturing the mouse keeps move events coming while the pointer leaves the form
				// during a drag.
				this.Capture = true;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if(e.Button == MouseButtons.Left)
			{
				_mouseDown = false;
				_firstClick = Point.Empty;
				this.Capture = false;
				if(_hostForm != null)
				{
					// Activating the host returns focus to the window that holds the controls.
					_hostForm.Activate();
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{	
			base.OnMouseMove (e);
			// Moves by the pointer's offset from the press point. With a press at (10,10) and a
			// move to (15,12), the form shifts by (5,2), after which the pointer sits at (10,10)
			// in client terms again.
			if(_mouseDown)
			{
				// While dragging, the host form is moved to the form's position after the form
				// itself moves, so the two stay aligned.
				this.SetBounds(this.Left + (e.X - _firstClick.X), this.Top + (e.Y - _firstClick.Y), -1, 
					-1,  BoundsSpecified.Location);
				if(_hostForm != null)
					_hostForm.SetBounds(this.Left, this.Top, -1, -1, BoundsSpecified.Location);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			// Skipped while dragging, since OnMouseMove already places the host then.
			if(!_mouseDown && this.Visible && _hostForm != null)
				_hostForm.SetBounds(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.Size);
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove (e);
			if(!_mouseDown && _hostForm != null)
				_hostForm.SetBounds(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.Location);
		}

		/// <summary>
		/// Places the window in the topmost or non-topmost band and shows it without activating it.
		/// Setting Visible afterwards brings WinForms' state in line and runs SetVisibleCore, which
		/// shows the host.
		/// </summary>
		public void ShowNoActivate(bool topMost)
		{
			uint flags = SWP_NOSIZE | SWP_NOMOVE | 
				SWP_NOACTIVATE  | SWP_SHOWWINDOW;
			SetWindowPos(this.Handle, (IntPtr)(topMost ? HWND_TOPMOST : HWND_NOTOPMOST), 0, 0, 0, 0, flags);
			this.Visible = true;
		}

		/// <summary>
		/// The owned window that holds the controls. Closing it closes its owner.
		/// </summary>
		private class HostForm : Form
		{
			private TransparentForm _tf;

			public HostForm(TransparentForm tf)
			{
				_tf = tf;
			}

			private bool _isClosing;
			public bool IsClosing
			{
				get {return _isClosing;}
				set {_isClosing = value;}
			}

			/// <summary>
			/// Copies the host's DialogResult to the owner and closes the owner. If the owner is
			/// still undisposed afterwards, the host's own close is cancelled so it stays with its
			/// owner.
			/// </summary>
			protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
			{
				_isClosing = true;
				base.OnClosing (e);
				//Let it close only if the parent wasn't going to let it close (in case the parent was going to cancel
				//the close)
				if(!e.Cancel)
				{
					Owner.DialogResult = DialogResult;
					Owner.Close();
					
					if(Owner != null && !Owner.IsDisposed)
						e.Cancel = true;
				}
				_isClosing = false;
			}
		}

		/// <summary>
		/// Hosts one control at that control's former position and paints the matching part of the
		/// form's bitmap behind it.
		/// </summary>
		private class ControlWrapper : Control
		{
			private TransparentForm _tf;
			private Control _ctl;
			
			public ControlWrapper(TransparentForm tf, Control ctl)
			{
				_tf = tf;
				_ctl = ctl;

				base.SetBounds(ctl.Left, ctl.Top, ctl.Width, ctl.Height);
				this.Controls.Add(ctl);
				// The wrapper takes the control's old bounds, so the control moves to the
				// wrapper's origin.
				ctl.Location = new Point(0, 0);
				
				this.SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
				this.BackColor = Color.Transparent;

				Button button = ctl as Button;
				// The button now lives on the host form, so its DialogResult is copied to the
				// TransparentForm by hand.
				if(button != null && button.DialogResult != DialogResult.None)
					button.Click += new EventHandler(btn_Click);

				this.Visible = ctl.Visible;
				ctl.SizeChanged +=new EventHandler(ctl_SizeChanged);
				ctl.VisibleChanged +=new EventHandler(ctl_VisibleChanged);
			}

			private void btn_Click(object sender, EventArgs e)
			{
				Button btn = sender as Button;
				_tf.DialogResult = btn.DialogResult;
			}

			protected override Size DefaultSize
			{
				get
				{
					if(_ctl != null)
						return _ctl.Size;
					return base.DefaultSize;
				}
			}


			private void ctl_VisibleChanged(object sender, EventArgs e)
			{
				if(this.Visible != _ctl.Visible)
					this.Visible = _ctl.Visible;
			}

			private void ctl_SizeChanged(object sender, EventArgs e)
			{
				this.Size = _ctl.Size;
			}

			/// <summary>
			/// The host lies exactly over the form, so the wrapper's bounds in host coordinates are
			/// also pixel coordinates in the bitmap. That rectangle is drawn at the wrapper's
			/// origin.
			/// </summary>
			protected override void OnPaintBackground(PaintEventArgs e)
			{
				e.Graphics.DrawImage(_tf._theBitmap, 0, 0, this.Bounds, 
					GraphicsUnit.Pixel);
			}
		}
	}
}
