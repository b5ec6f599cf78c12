using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using Xunit;

namespace Elrora.Shared.Tests
{
	public class SharedTests
	{
		[Fact]
		public void TriBool_reads_each_spelling_converts_and_compares()
		{
			foreach(string s in new string[] { "yes", "TRUE", "T", "1", "Y" })
				Assert.Equal(TriBoolValue.Yes, TriBool.FromString(s).Value);
			foreach(string s in new string[] { "No", "false", "F", "0", "N" })
				Assert.Equal(TriBoolValue.No, TriBool.FromString(s).Value);
			foreach(string s in new string[] { null, "", "DEFAULT", "D" })
				Assert.False(TriBool.FromString(s).IsSet);
			Assert.Throws<InvalidCastException>(() => TriBool.FromString("y"));
			Assert.Throws<InvalidCastException>(() => TriBool.FromString("maybe"));

			TriBool yes = true;
			TriBool no = 0;
			TriBool unset = 7;
			Assert.True(yes);
			Assert.Equal(0, (int)no);
			Assert.Equal(TriBoolValue.Default, (TriBoolValue)unset);
			Assert.Equal("Yes", yes.ToString());
			Assert.True(unset.GetValue(true));
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(TriBool));
			Assert.Equal(TriBoolValue.No, ((TriBool)converter.ConvertFrom("no")).Value);

			Assert.True(unset.CompareTo(no) < 0);
			Assert.True(yes.CompareTo(no) > 0);
			Assert.Equal(0, unset.CompareTo(TriBool.FromString(null)));

			ElroraException e = Assert.Throws<ElroraException>(() => { bool b = unset; });
			Assert.Equal("The value is not set.", e.Message);
		}

		[Fact]
		public void ParsedAssemblyName_parses_and_makes_names()
		{
			const string full = "System.Xml, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
			ParsedAssemblyName name = new ParsedAssemblyName(full);
			Assert.Equal("System.Xml", name.Name);
			Assert.Equal(new Version(4, 0, 0, 0), name.Version);
			Assert.Equal(full, name.MakeFullName());
			AssemblyName made = name.MakeAssemblyName();
			Assert.Equal(new byte[] { 0xb7, 0x7a, 0x5c, 0x56, 0x19, 0x34, 0xe0, 0x89 }, made.GetPublicKeyToken());
			Assert.Equal(name.Version, made.Version);
			Assert.Equal("de-DE", new ParsedAssemblyName("A, Culture=de-DE").MakeAssemblyName().CultureInfo.Name);
			Assert.Equal("A", new ParsedAssemblyName("A, Version=1.0").MakeFullName());
			Assert.Throws<NotSupportedException>(() => new ParsedAssemblyName("A, Processor=x86"));

			Assert.Equal("System.Xml, Culture=neutral, PublicKeyToken=b77a5c561934e089", TypeHelper.GetNonVersionedAssemblyName(full));
			Assert.Equal("Elrora.Shared.TriBool, Elrora.Shared, Culture=neutral, PublicKeyToken=null",
				TypeHelper.GetNonVersionedAssemblyQualifiedName(typeof(TriBool)));
			Assert.Same(typeof(TriBool).Assembly, TypeHelper.FindAssembly("elrora.shared", false, null, null));
			Assert.Same(typeof(TriBool), TypeHelper.FindType("TriBool, Elrora.Shared", false, "Elrora.Shared"));
			Assert.Same(typeof(TriBool), TypeHelper.FindType("TriBool, Elrora.Shared", true, "Elrora.Shared"));
		}

		[Fact]
		public void GetAssemblyVersion_prefers_the_file_version()
		{
			Assert.Equal("2.5.0.7", TypeHelper.GetAssemblyVersion(MakeAssembly("WithFileVersion", "2.5.0.7")).ToString());
			Assert.Equal("2.0.0.0", TypeHelper.GetAssemblyVersion(MakeAssembly("WithoutFileVersion", null)).ToString());
		}

		private static Assembly MakeAssembly(string name, string fileVersion)
		{
			AssemblyName assemblyName = new AssemblyName(name);
			assemblyName.Version = new Version(2, 0, 0, 0);
			AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
			if(fileVersion != null)
				builder.SetCustomAttribute(new CustomAttributeBuilder(
					typeof(AssemblyFileVersionAttribute).GetConstructor(new Type[] { typeof(string) }), new object[] { fileVersion }));
			return builder;
		}

		[Fact]
		public void StringUtility_converts_hex()
		{
			Assert.Equal("1FA0", StringUtility.GetByteString(new byte[] { 0x1f, 0xa0 }));
			Assert.Equal(new byte[] { 0x1f, 0xa0 }, StringUtility.GetStringBytes("1fA0"));
			Assert.Equal("The data must be given as two hex digits per byte.",
				Assert.Throws<ElroraException>(() => StringUtility.GetStringBytes("ABC")).Message);
			Assert.Throws<FormatException>(() => StringUtility.GetStringBytes("0G"));
		}

		[Fact]
		public void StringUtility_dumps_bytes()
		{
			byte[] data = new byte[] { 0x41, 0x42, 0x43, 0x00, 0x61 };
			Assert.Equal("      16: 41 42 43 00  61 " + new string(' ', 3 * 11 + 3) + "ABC.a" + new string(' ', 11) + "\n",
				StringUtility.GetDumpString(data, 0, data.Length, 16));
			Assert.Equal(2, StringUtility.GetDumpString(new byte[17]).Split('\n').Length - 1);
			Assert.Throws<ArgumentOutOfRangeException>(() => StringUtility.GetDumpString(data, 2, 4));
		}

		[Fact]
		public void StringUtility_formats_sizes_dates_and_words()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				Assert.Equal("1,024 KB", StringUtility.FormatSize(1048576));
				Assert.Equal("1 MB", StringUtility.FormatSize(1572864));
				Assert.Equal("512 bytes", StringUtility.FormatSize(512));
				Assert.Equal("", StringUtility.FormatSize(-1));

				DateTime now = DateTime.Now;
				Assert.Equal("Today", StringUtility.FormatDate(now));
				Assert.Equal("Yesterday", StringUtility.FormatDate(now.AddDays(-1.5)));
				Assert.Equal("Tomorrow", StringUtility.FormatDate(now.AddDays(1.5)));
				Assert.Equal(now.AddDays(3).ToUniversalTime().ToString("dddd"), StringUtility.FormatDate(now.AddDays(3)));
				Assert.Equal("Next " + now.AddDays(10).ToUniversalTime().ToString("dddd"), StringUtility.FormatDate(now.AddDays(10)));
				Assert.Equal("Next Month", StringUtility.FormatDate(now.AddDays(20)));
				Assert.Equal("Last Month", StringUtility.FormatDate(now.AddDays(-20)));
				bool shortDuration = true;
				DateTime late = new DateTime(2020, 1, 1, 23, 0, 0, DateTimeKind.Utc);
				Assert.Equal("01/02/2020 @ 1:00 AM", StringUtility.FormatShortDateAndTime(late, 2, CultureInfo.InvariantCulture, ref shortDuration));
				Assert.False(shortDuration);
				Assert.StartsWith("Today @ ", StringUtility.FormatShortDateAndTime(now));

				Assert.Equal("Hello Nasa World", StringUtility.Capitalize("hello NASA world"));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void StringUtility_formats_time_spans_from_its_strings()
		{
			Assert.Equal("1 year, 1 month, 5 days", StringUtility.FormatTimeSpan(TimeSpan.FromDays(400)));
			Assert.Equal("1 hour, 30 minutes", StringUtility.FormatTimeSpan(new TimeSpan(1, 29, 31), TimeSpan.FromMinutes(1)));
			Assert.Equal("less than 1 minute", StringUtility.FormatTimeSpan(TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(1)));
		}

		[Fact]
		public void StringUtility_removes_and_translates_html()
		{
			Assert.Equal("<b>bold</b> x", StringUtility.RemoveTags("<b>bold</b> <i>x</i>", "b", "/b"));
			string nl = Environment.NewLine;
			Assert.Equal("a&b" + nl + nl + "line" + nl + "A(C) &foo;",
				StringUtility.TranslateHtml("<p>a&amp;b</p>\r\nline<BR>&#65;&copy; &foo;"));
			Assert.Equal("&#x41; &#; &#-1;", StringUtility.TranslateHtml("&#x41; &#; &#-1;"));
		}

		[Fact]
		public void StringUtility_trims()
		{
			const string text = "hello world again ";
			Assert.Equal("hello w...", StringUtility.Trim(text, 10));
			Assert.Equal("hello...", StringUtility.Trim(text, 10, StringTrimming.EllipsisWord));
			Assert.Equal("hello", StringUtility.Trim(text, 10, StringTrimming.Word));
			Assert.Equal("hello worl", StringUtility.Trim(text, 10, StringTrimming.Character));
			Assert.Equal("he", StringUtility.Trim(text, 2));
			Assert.Equal("hello world again", StringUtility.Trim(text, 17, StringTrimming.Character));
		}

		[Fact]
		public void StaticResources_finds_strings_and_localizes_controls()
		{
			StaticResources resources = StaticResources.CreateForAssembly(typeof(SharedTests).Assembly);
			Assert.Equal("Hello, you!", resources.GetString("Greeting", false, "you"));
			Assert.Equal("Missing", resources.GetString("Missing", false));

			using(Form form = new Form())
			{
				Label title = new Label();
				title.Text = "#Title";
				Label missing = new Label();
				missing.Text = "#Missing";
				Label plain = new Label();
				plain.Text = "plain";
				Panel panel = new Panel();
				panel.Controls.Add(missing);
				form.Controls.Add(title);
				form.Controls.Add(panel);
				form.Controls.Add(plain);

				resources.LocalizeControl(form, true, true);

				Assert.Equal("Localized title", title.Text);
				Assert.Equal("Missing", missing.Text);
				Assert.Equal("plain", plain.Text);
			}
			using(Label own = new Label())
			{
				own.Text = "#Title";
				resources.LocalizeControl(own, false, false);
				Assert.Equal("Localized title", own.Text);
			}
		}

		[Fact]
		public void ImageEffects_changes_a_bitmap()
		{
			using(Bitmap source = new Bitmap(9, 9, PixelFormat.Format32bppArgb))
			{
				source.SetPixel(4, 4, Color.Red);

				using(Bitmap part = ImageEffects.Clone(source, new Rectangle(3, 3, 3, 3), PixelFormat.Format32bppArgb))
					Assert.Equal(Color.Red.ToArgb(), part.GetPixel(1, 1).ToArgb());

				using(Bitmap faded = ImageEffects.MakeTransparent(source, 128))
					Assert.InRange(faded.GetPixel(4, 4).A, 127, 129);

				using(Bitmap filled = ImageEffects.FillImageColor(source, Color.FromArgb(0x80, 0, 0, 255), true))
				{
					Assert.Equal(Color.FromArgb(0x80, 0, 0, 255).ToArgb(), filled.GetPixel(4, 4).ToArgb());
					Assert.Equal(0, filled.GetPixel(0, 0).A);
				}

				ConvolutionMatrix gaussian = ImageEffects.CreateGaussianMatrix(3);
				Assert.Equal(new int[,] { { 449 }, { 531 }, { 449 } }, gaussian.Matrix);
				Assert.Equal(1429, gaussian.Factor);
				using(Bitmap blurred = ImageEffects.Convolution(source, gaussian))
				{
					Assert.Equal(255, blurred.GetPixel(4, 4).R);
					Assert.True(blurred.GetPixel(5, 5).A > 0);
					Assert.Equal(0, blurred.GetPixel(0, 0).A);
				}
			}
		}

		[Fact]
		public void ImageEffects_adjusts_and_writes_colours()
		{
			Assert.Equal(Color.FromArgb(9, 255, 20, 15), ImageEffects.CreateAdjustedColor(Color.FromArgb(9, 250, 10, 5), 10));
			Assert.Equal(127, ImageEffects.CreateDodgeColor(Color.FromArgb(100, 100, 100), 55).R);
			Assert.Equal(185, ImageEffects.CreateBurnColor(Color.FromArgb(200, 200, 200), 55).R);

			Assert.Equal("Red", ImageEffects.ToRGBHex(Color.Red));
			Assert.Equal("#102030", ImageEffects.ToRGBHex(Color.FromArgb(0x10, 0x20, 0x30)));
			Assert.Equal("#10203080", ImageEffects.ToRGBHex(Color.FromArgb(0x80, 0x10, 0x20, 0x30)));
			Assert.Equal(Color.FromArgb(0x80, 0x10, 0x20, 0x30), ImageEffects.FromRGBHex("#10203080"));
			Assert.Equal(Color.Red, ImageEffects.FromRGBHex("Red"));
		}

		[Fact]
		public void ImageEffects_paints_text_with_its_shadow()
		{
			DropShadow shadow = new DropShadow();
			shadow.Color = Color.Red;
			shadow.Opacity = 255;
			shadow.OffsetX = 6;
			shadow.OffsetY = 6;
			using(Bitmap image = new Bitmap(6, 6, PixelFormat.Format32bppArgb))
			using(Bitmap bmp = new Bitmap(100, 40, PixelFormat.Format32bppArgb))
			using(Graphics g = Graphics.FromImage(bmp))
			using(Font font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold))
			{
				using(Graphics ig = Graphics.FromImage(image))
					ig.Clear(Color.Blue);
				g.Clear(Color.White);
				ImageEffects.PaintText(g, "WW", Color.Black, font, ContentAlignment.TopLeft, 0, 0, image, false, shadow, new Rectangle(0, 0, 100, 40));

				bool red = false, blue = false, black = false;
				for(int x = 0; x < bmp.Width; x++)
					for(int y = 0; y < bmp.Height; y++)
					{
						Color c = bmp.GetPixel(x, y);
						red |= c.R > 200 && c.G < 150;
						// The image sits at the left; the text is moved past it.
						blue |= x < 6 && c.B > 200 && c.R < 60;
						black |= x >= 10 && c.R < 60 && c.G < 60 && c.B < 60;
						Assert.False(x < 10 && c.R < 60 && c.B < 60, "text over the image");
					}
				Assert.True(red, "no shadow");
				Assert.True(blue, "no image");
				Assert.True(black, "no text");
			}
		}

		[Fact]
		public void ShadowLabel_preferred_size_grows_by_the_shadow()
		{
			using(ShadowLabel label = new ShadowLabel())
			{
				label.Text = "Hello";
				label.DropShadow.Visible = false;
				Size plain = label.GetPreferredSize(Size.Empty);
				label.DropShadow.Visible = true;
				Size shadowed = label.GetPreferredSize(Size.Empty);

				Assert.Equal(plain.Width + label.DropShadow.Size, shadowed.Width);
				Assert.Equal(plain.Height, shadowed.Height);
			}
		}
	}
}
