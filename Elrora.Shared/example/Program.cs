using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Elrora.Shared;

namespace Elrora.Shared.Example
{
	/// <summary>
	/// Calls the jobs of Elrora.Shared on the input given on the command line and prints the
	/// results.
	/// </summary>
	public static class Program
	{
		private const string Usage = @"usage: Elrora.Shared.Example <command> <input>...
  tribool <text>                 TriBool.FromString and its conversions
  assembly <full name>           ParsedAssemblyName and TypeHelper's assembly names
  version <assembly file>        TypeHelper.GetAssemblyVersion
  text <text> <length>           StringUtility: Capitalize, Trim, hex bytes and dump
  html <html>                    StringUtility.TranslateHtml and RemoveTags
  size <bytes>                   StringUtility.FormatSize
  timespan <d.hh:mm:ss>          StringUtility.FormatTimeSpan
  string <key> [args...]         StaticResources.GetString from this program's resources
  friendly <name>                Toolbox.MakeFriendlyName
  urlencode <text>               Toolbox.UrlEncode
  relative <root file> <path>    Toolbox.MakeRelativePath
  resource <address|address...>  Toolbox.GetResource, e.g.
                                 asmres://Elrora.Shared.Example/Elrora.Shared.Example.hello.txt
  image <address>                Toolbox.GetImage
  shadow <text> <png file>       ImageEffects.PaintText with a DropShadow, saved as PNG
  exception <message>            ExceptionManager.Process through App.config's XML log";

		public static int Main(string[] args)
		{
			if(args.Length < 2)
			{
				Console.WriteLine(Usage);
				return 1;
			}

			string input = args[1];
			try
			{
				switch(args[0])
				{
					case "tribool":
						TriBool value = TriBool.FromString(input);
						Console.WriteLine("value {0}, set {1}, int {2}", value, value.IsSet, (int)value);
						Console.WriteLine("bool {0}", (bool)value);
						break;
					case "assembly":
						ParsedAssemblyName name = new ParsedAssemblyName(input);
						Console.WriteLine("name {0}, version {1}, culture {2}, token {3}", name.Name, name.Version, name.Culture, name.PublicKeyToken);
						Console.WriteLine("full name: {0}", name.MakeFullName());
						Console.WriteLine("assembly name: {0}", name.MakeAssemblyName().FullName);
						Console.WriteLine("without version: {0}", TypeHelper.GetNonVersionedAssemblyName(input));
						break;
					case "version":
						Console.WriteLine(TypeHelper.GetAssemblyVersion(Assembly.LoadFrom(input)));
						break;
					case "text":
						Console.WriteLine(StringUtility.Capitalize(input));
						Console.WriteLine(StringUtility.Trim(input, int.Parse(args[2])));
						byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
						Console.WriteLine(StringUtility.GetByteString(bytes));
						Console.Write(StringUtility.GetDumpString(bytes));
						break;
					case "html":
						Console.WriteLine(StringUtility.TranslateHtml(input));
						Console.WriteLine(StringUtility.RemoveTags(input, "b", "/b"));
						break;
					case "size":
						Console.WriteLine(StringUtility.FormatSize(long.Parse(input)));
						break;
					case "timespan":
						Console.WriteLine(StringUtility.FormatTimeSpan(TimeSpan.Parse(input)));
						break;
					case "string":
						string[] formatArgs = new string[args.Length - 2];
						Array.Copy(args, 2, formatArgs, 0, formatArgs.Length);
						Console.WriteLine(StaticResources.CreateForAssembly(typeof(Program).Assembly).GetString(input, false, formatArgs));
						break;
					case "friendly":
						Console.WriteLine(Toolbox.MakeFriendlyName(input, true));
						break;
					case "urlencode":
						Console.WriteLine(Toolbox.UrlEncode(input));
						break;
					case "relative":
						Console.WriteLine(Toolbox.MakeRelativePath(input, args[2]));
						break;
					case "resource":
						string address;
						using(Stream s = Toolbox.GetResource(input, out address, TimeSpan.Zero))
						{
							if(s == null)
								throw new FileNotFoundException("no address yields a resource", input);
							Console.WriteLine("from {0}:", address);
							Console.Write(new StreamReader(s).ReadToEnd());
						}
						break;
					case "image":
						using(Image image = Toolbox.GetImage(new Uri(input)))
							Console.WriteLine(image == null ? "no image" : image.Width + "x" + image.Height);
						break;
					case "shadow":
						using(Bitmap bmp = new Bitmap(320, 60, PixelFormat.Format32bppArgb))
						using(Graphics g = Graphics.FromImage(bmp))
						using(Font font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold))
						{
							g.Clear(Color.White);
							ImageEffects.PaintText(g, input, Color.Navy, font, ContentAlignment.MiddleCenter, 0, 0, null, false, new DropShadow(), new Rectangle(0, 0, bmp.Width, bmp.Height));
							bmp.Save(args[2], ImageFormat.Png);
							Console.WriteLine("wrote {0} ({1}x{2})", args[2], bmp.Width, bmp.Height);
						}
						break;
					case "exception":
						try
						{
							throw new InvalidOperationException(input);
						}
						catch(InvalidOperationException e)
						{
							ExceptionManager.Process(e, true);
						}
						Console.Write(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exceptions.xml")));
						break;
					default:
						Console.WriteLine(Usage);
						return 1;
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
				return 2;
			}
			return 0;
		}
	}
}
