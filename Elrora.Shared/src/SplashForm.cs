using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Elrora.Shared {
	/// <summary>
	/// Represents the splash form.
	/// </summary>
	public class SplashForm : Form {
		/// <summary>
		/// Backing delegate for FadeIn; the add and remove accessors are synchronized because
		/// handlers may be attached from a thread other than the splash thread.
		/// </summary>
		private EventHandler _fadeIn;
		private bool _finishedFading;
		private Bitmap _theBitmap;
		private int _opacity;

		[DllImport("user32", EntryPoint="GetDC")]
		private static extern IntPtr GetDC (IntPtr hWnd);

		[DllImport("user32", EntryPoint="ReleaseDC")]
		private static extern IntPtr ReleaseDC (IntPtr hWnd, IntPtr hdc);

		[DllImport("gdi32", EntryPoint="DeleteDC")]
		private static extern bool DeleteDC (IntPtr hdc);

		[DllImport("gdi32", EntryPoint="DeleteObject")]
		private static extern bool DeleteObject (IntPtr hobject);

		[DllImport("gdi32", EntryPoint="CreateCompatibleBitmap")]
		private static extern IntPtr CreateCompatibleBitmap (IntPtr hdc, int width, int height);

		[DllImport("gdi32", EntryPoint="CreateCompatibleDC")]
		private static extern IntPtr CreateCompatibleDC (IntPtr hdc);
		
		[DllImport("gdi32", EntryPoint="SelectObject")]
		private static extern IntPtr SelectObject (IntPtr hdc, IntPtr hobject);

		[DllImport("user32", EntryPoint="UpdateLayeredWindow", SetLastError=true)]
		private static extern bool UpdateLayeredWindow (IntPtr hWnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, IntPtr crKey, ref uint pblend, uint dwFlags);

		/// <summary>
		/// Initializes a new instance of the <see cref="SplashForm"/> class.
		/// </summary>
		public SplashForm()
		{
			this.SuspendLayout();

			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint , true);
			SetStyle(ControlStyles.Opaque | ControlStyles.OptimizedDoubleBuffer , false);


			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;

			ResumeLayout();
		}

		/// <summary>
		/// Occurs when the splash screen has finished fading in.
		/// </summary>
		public event EventHandler FadeIn
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _fadeIn += value; } 
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _fadeIn -= value; }
		}

		/// <summary>
		/// Raises the <see cref="FadeIn"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnFadeIn(EventArgs e)
		{
			_finishedFading = true;
			if(_fadeIn != null)
				_fadeIn(this, e);
		}

		/// <summary>
		/// Gets the required creation parameters when the control handle is created.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// UpdateLayeredWindow only works on a window created with WS_EX_LAYERED, so the
				// style has to be in place before the handle exists.
				cp.ExStyle |= NativeMethods.WS_EX_LAYERED;
				return cp;
			}
		}


		/// <summary>
		/// Gets a value indicating whether the form has finished fading open.
		/// </summary>
		public bool FinishedFading
		{
			get { return _finishedFading; }
		}

		/// <summary>
		/// Raises the <see cref="Form.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Under Terminal Services the fade is skipped and FadeIn is raised at once, so remote
			// sessions avoid 32 full-window redraws.
			if(SettingsManager.IsTerminalServices)
			{
				OnFadeIn(EventArgs.Empty);
				return;
			}

			Timer timer = new Timer();
			// Each 10 ms tick adds 8 to the opacity, so it goes from 0 to 255 in 32 ticks, about a
			// third of a second at the nominal rate.
			timer.Interval = 10;
			timer.Tick += new EventHandler(DoFadeIn);
			timer.Start();
		}

		private void DoFadeIn(object sender, EventArgs e)
		{
			if(_opacity < 255)
			{
				// A tick can overshoot (248 + 8 = 256), so the value is clamped to the 255 maximum
				// of the alpha byte.
				_opacity += 8;
				if(_opacity > 255)
					_opacity = 255;

				UseBitmap(_theBitmap, _opacity);
			}
			else
			{
				// FadeIn is raised on the tick after opacity reaches 255, so the fully opaque
				// frame has already been drawn.
				OnFadeIn(EventArgs.Empty);
				((Timer)sender).Stop();
			}
		}

		/// <summary>
		/// Changes the bitmap used as the main image of the splash screen.
		/// </summary>
		/// <param name="bmp">An <see cref="Bitmap"/> containing the bitmap used as the main image of the splash screen.</param>
		public void UseBitmap(Bitmap bmp)
		{
			UseBitmap(bmp, 255);
		}

		/// <summary>
		/// Changes the bitmap used as the main image of the splash screen.
		/// </summary>
		/// <param name="bmp">An <see cref="Bitmap"/> containing the bitmap used as the main image of the splash screen.</param>
		/// <param name="opacity">The opacity of the image, from 0-255</param>
		public void UseBitmap(Bitmap bmp, int opacity)
		{
			if(bmp == null)
				throw new ArgumentNullException("bmp");

			// Per-pixel alpha blending needs a 32-bit ARGB bitmap, so any other format is redrawn
			// onto a 32bpp premultiplied copy first.
			if(bmp.PixelFormat != PixelFormat.Format32bppPArgb && bmp.PixelFormat != PixelFormat.Format32bppArgb)
			{
				Bitmap newBmp = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppPArgb);
				using(Graphics g = Graphics.FromImage(newBmp))
				{
					g.DrawImage(bmp, 0, 0);
				}
				bmp = newBmp;
			}

			this.SuspendLayout();

			Rectangle workingArea = Screen.GetWorkingArea(this);
			// Centres the window in the working area; for example a 1280-wide area and a 400-wide
			// bitmap give x = 440.
			SetBounds ((workingArea.Width - bmp.Width) / 2, (workingArea.Height - bmp.Height) / 2, bmp.Width, bmp.Height);
			IntPtr screenDc = IntPtr.Zero;
			IntPtr memoryDc = IntPtr.Zero;
			IntPtr hBitmap = IntPtr.Zero;
			IntPtr oldBitmap = IntPtr.Zero;

			try
			{
				// The bitmap is kept so every fade tick redraws the same image at the new opacity.
				_theBitmap = bmp;

				screenDc = GetDC (IntPtr.Zero);
				memoryDc = CreateCompatibleDC(screenDc);
				// GetHbitmap creates a new GDI bitmap that the finally block must delete. A
				// transparent background colour keeps the bitmap's alpha.
				hBitmap = bmp.GetHbitmap(Color.FromArgb(0));
				oldBitmap = SelectObject(memoryDc, hBitmap);

				Point pos = new Point(this.Left, this.Top);
				Point zero = new Point(0, 0);
				Size size = new Size(bmp.Width, bmp.Height);

				// Packs a BLENDFUNCTION: the source-over operation in the low byte, the constant
				// alpha in byte 2 and 1 (per-pixel source alpha) in byte 3. The mask keeps opacity
				// within one byte, so 300 becomes 44.
				uint pdwBlender = (uint)(1 << 24 | ((opacity & 255) << 16));

				if(!UpdateLayeredWindow(this.Handle, screenDc, ref pos, ref size, memoryDc, ref zero, IntPtr.Zero, ref pdwBlender, NativeMethods.ULW_ALPHA))
				{
					// SetLastError on the import is what makes GetHRForLastWin32Error report the
					// failure of this call.
					Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
				}
			}
			finally
			{
				// Each handle is released only if it was obtained, so an early failure in the try
				// block does not free an invalid handle. The bitmap is selected out of the memory DC
				// first, since a selected bitmap can't be deleted.
				if(oldBitmap != IntPtr.Zero)
					SelectObject(memoryDc, oldBitmap);
				if(hBitmap != IntPtr.Zero)
					DeleteObject(hBitmap);
				if(memoryDc != IntPtr.Zero)
					DeleteDC(memoryDc);
				if(screenDc != IntPtr.Zero)
					ReleaseDC(IntPtr.Zero, screenDc);
			}

			this.ResumeLayout();
		}

		/// <summary>
		/// Begins showing a splash screen on a new thread.
		/// </summary>
		/// <param name="bmp">An <see cref="Bitmap"/> containing the bitmap used as the main image of the splash screen.</param>
		/// <param name="doFadeIn"><see langword="true"/> to fade the splash screen in; otherwise <see langword="false"/>.</param>
		/// <returns>A new <see cref="SplashForm"/>.</returns>
		public static SplashForm ShowOnNewThread(Bitmap bmp, bool doFadeIn)
		{
			// Starter carries the arguments because ThreadStart takes none.
			Starter s = new Starter(bmp, doFadeIn);
			Thread thread = new Thread(new ThreadStart(s.Start));
			thread.Name = "Splash Thread";
			// A background thread does not keep the process alive after the main thread exits.
			thread.IsBackground = true;
			thread.Start();

			// Polls every 100 ms until the splash thread has created the form.
			while(s.Form == null)
				Thread.Sleep(100);

			return s.Form;
		}

		private class Starter
		{
			private Bitmap _bmp;
			private bool _doFade;
			public SplashForm Form;

			public Starter(Bitmap bmp, bool doFade)
			{
				_bmp = bmp;
				_doFade = doFade;
			}
			public void Start()
			{
				Form = new SplashForm();
				// When fading, the form starts fully transparent, so the first tick shows opacity
				// 8. Otherwise it starts opaque, and the first tick only raises FadeIn.
				Form.UseBitmap(_bmp, _doFade ? 0 : 255);
				Form._opacity = _doFade ? 0 : 255;
				// The form runs its own message loop on this thread, which owns it; other threads
				// must marshal calls onto it.
				Application.Run(Form);
			}
		}
	}
}
