using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Elrora.Shared.Tests
{
	public class ToolboxTests
	{
		private const string Dot = "asmres://Tests/Tests.data.dot.png";

		private static byte[] ReadAll(Stream s)
		{
			using(s)
			using(MemoryStream mem = new MemoryStream())
			{
				s.CopyTo(mem);
				return mem.ToArray();
			}
		}

		private static string CacheFile(string addresses)
		{
			return Path.Combine(Path.GetTempPath(), addresses.GetHashCode().ToString("X") + ".tmp");
		}

		[Fact]
		public void GetResource_reads_an_embedded_resource()
		{
			File.Delete(CacheFile(Dot));
			byte[] png = ReadAll(Toolbox.GetResource(Dot));
			Assert.Equal(73, png.Length);
			Assert.Equal((byte)'P', png[1]);
			Assert.Null(Toolbox.GetResource("asmres://Tests/Tests.data.none.png"));
			Assert.Null(Toolbox.GetResource("asmres://NoSuchAssembly/x.png"));
		}

		[Fact]
		public void GetResource_takes_the_first_address_that_works_and_caches_it()
		{
			string missing = new Uri(Path.Combine(Path.GetTempPath(), "no-such-file.png")).ToString();
			string addresses = "not a uri|" + missing + "|" + Dot;
			string cache = CacheFile(addresses);
			File.Delete(cache);
			try
			{
				string address;
				byte[] png = ReadAll(Toolbox.GetResource(addresses, out address, TimeSpan.FromMinutes(1)));
				Assert.Equal(Dot.ToLowerInvariant(), address.ToLowerInvariant());
				Assert.Equal(73, png.Length);
				Assert.Equal(png, File.ReadAllBytes(cache));

				File.WriteAllBytes(cache, new byte[] { 1, 2 });
				Assert.Equal(new byte[] { 1, 2 }, ReadAll(Toolbox.GetResource(addresses, out address, TimeSpan.FromMinutes(1))));
				Assert.Equal(png, ReadAll(Toolbox.GetResource(addresses)));
			}
			finally
			{
				File.Delete(cache);
			}
		}

		[Fact]
		public void GetResource_with_a_cache_period_frees_the_connection_for_the_next_fetch()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Thread server = new Thread(() =>
			{
				try
				{
					while(true)
						using(TcpClient client = listener.AcceptTcpClient())
						{
							NetworkStream net = client.GetStream();
							StreamReader reader = new StreamReader(net);
							string request = reader.ReadLine();
							while(!string.IsNullOrEmpty(reader.ReadLine())) {}
							byte[] body = Encoding.ASCII.GetBytes(request.Split(' ')[1]);
							byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n\r\n");
							net.Write(head, 0, head.Length);
							// The body comes in two parts, so the first read is short.
							net.Write(body, 0, 1);
							Thread.Sleep(100);
							net.Write(body, 1, body.Length - 1);
						}
				}
				catch(Exception) {} // the listener was stopped
			});
			server.IsBackground = true;
			server.Start();
			string root = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			try
			{
				foreach(string name in new string[] { "/a.txt", "/b.txt", "/c.txt" })
				{
					File.Delete(CacheFile(root + name));
					string address;
					Assert.Equal(name, Encoding.ASCII.GetString(ReadAll(Toolbox.GetResource(root + name, out address, TimeSpan.FromMinutes(1)))));
					File.Delete(CacheFile(root + name));
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void GetImage_makes_an_image_from_an_address()
		{
			File.Delete(CacheFile(new Uri(Dot).ToString()));
			using(Image image = Toolbox.GetImage(new Uri(Dot)))
			{
				Assert.Equal(new Size(2, 2), image.Size);
				Assert.Equal(Color.Red.ToArgb(), ((Bitmap)image).GetPixel(1, 1).ToArgb());
			}
			Assert.Null(Toolbox.GetImage(new Uri("asmres://Tests/Tests.Tests.resources")));
		}

		[Fact]
		public void MakeFriendlyName_splits_words_and_numbers()
		{
			Assert.Equal("Home Page URL", Toolbox.MakeFriendlyName("HomePageUrl", true));
			Assert.Equal("Home page title", Toolbox.MakeFriendlyName("HomePageTitle", false));
			Assert.Equal("Item 42 Count", Toolbox.MakeFriendlyName("Item42Count", true));
			Assert.Equal("Main GUI", Toolbox.MakeFriendlyName("MainGui", true));
			Assert.Null(Toolbox.MakeFriendlyName(null, true));
		}

		[Fact]
		public void UrlEncode_escapes_reserved_and_wide_characters()
		{
			Assert.Equal("a%20b%3Ac%2F%28d%29%2B%2C%E9~", Toolbox.UrlEncode("a b:c/(d)+,\u00e9~"));
			Assert.Equal("%u20AC%7F%80", Toolbox.UrlEncode("\u20ac\u007f\u0080"));
		}

		[Fact]
		public void OpenUrl_gives_up_quietly_when_no_program_opens_the_address()
		{
			// The browser thread's own method, run here, where a throw fails the test instead of
			// ending the process.
			Type helper = typeof(Toolbox).GetNestedType("BrowserHelper", BindingFlags.NonPublic);
			object browser = Activator.CreateInstance(helper, "nosuchscheme://x", false);
			helper.GetMethod("ShowThread", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, null);
		}

		[Fact]
		public void MakeRelativePath_climbs_from_the_root_file_folder()
		{
			string s = Path.DirectorySeparatorChar.ToString();
			string root = Path.Combine(Path.GetTempPath(), "a" + s + "b" + s + "f.txt");
			string target = Path.Combine(Path.GetTempPath(), "a" + s + "c" + s + "g.txt");
			Assert.Equal(".." + s + "c" + s + "g.txt", Toolbox.MakeRelativePath(root, target));
			Assert.Equal("c" + s + "g.txt", Toolbox.MakeRelativePath(root, "c" + s + "g.txt"));
		}

		[Fact]
		public void TransparentForm_hosts_added_controls_on_the_key_colour()
		{
			using(TransparentForm form = new TransparentForm())
			{
				Label label = new Label();
				form.AddControl(label);
				Assert.NotSame(form, label.Parent);
				Assert.Equal(Color.FromArgb(254, 254, 254), label.BackColor);

				form.HostTransparencyKey = Color.Magenta;
				Assert.Equal(Color.Magenta, label.BackColor);
				Assert.Equal(Color.Magenta, form.HostTransparencyKey);
			}
		}
	}
}
