using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Xml;
using Elrora.Shared;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Records the processors called (by their "name" setting) for each exception; throws Fault when set.
	/// </summary>
	public class RecordingProcessor : IExceptionProcessor
	{
		public static readonly List<KeyValuePair<Exception, string>> Calls = new List<KeyValuePair<Exception, string>>();
		public Exception Fault;

		private bool _enabled = true;

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public virtual bool IsInteractive
		{
			get { return false; }
		}

		public bool ProcessException(Exception exception, NameValueCollection additionalInformation, NameValueCollection configValues, Hashtable state)
		{
			if (Fault != null)
				throw Fault;
			Calls.Add(new KeyValuePair<Exception, string>(exception, configValues["name"]));
			return false;
		}

		public static List<string> CalledFor(Exception exception)
		{
			List<string> names = new List<string>();
			foreach (KeyValuePair<Exception, string> call in Calls)
			{
				if (call.Key == exception)
					names.Add(call.Value);
			}
			names.Sort(StringComparer.Ordinal);
			return names;
		}
	}

	public class InteractiveRecordingProcessor : RecordingProcessor
	{
		public override bool IsInteractive
		{
			get { return true; }
		}
	}

	/// <summary>
	/// ExceptionManager as a program sets it up: the exceptionManagement section of Tests.dll.config (App.config).
	/// </summary>
	public class ExceptionManagerTests
	{
		private static string Output(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
		}

		[Fact]
		public void ProcessCallsTheEnabledProcessors()
		{
			Exception quiet = new InvalidOperationException("quiet " + Guid.NewGuid());
			Exception asked = new InvalidOperationException("asked " + Guid.NewGuid());
			StringWriter trace = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(trace);
			Trace.Listeners.Add(listener);
			try
			{
				Assert.False(ExceptionManager.Process(quiet, true));
				Assert.False(ExceptionManager.Process(asked, false));
			}
			finally
			{
				Trace.Listeners.Remove(listener);
			}

			Assert.Equal(new[] { "first", "unkeyed" }, RecordingProcessor.CalledFor(quiet));
			Assert.Equal(new[] { "asking", "first", "unkeyed" }, RecordingProcessor.CalledFor(asked));
			Assert.Contains("InvalidOperationException: " + quiet.Message, trace.ToString());

			RecordingProcessor failing = new RecordingProcessor();
			failing.Fault = new IOException("disk full");
			ExceptionManager.RegisterProcessor("failing", failing);
			try
			{
				ExceptionManagementException error = Assert.Throws<ExceptionManagementException>(() => ExceptionManager.Process(quiet, true));
				Assert.Same(failing.Fault, error.InnerException);
				Assert.True(ExceptionManager.Process(error, true));
			}
			finally
			{
				ExceptionManager.UnregisterProcessor("failing");
			}
		}

		[Fact]
		public void XmlLogWritesTheExceptionsToItsFile()
		{
			string file = Output("ExceptionLog.xml");
			File.Delete(file);
			string id = Guid.NewGuid().ToString();
			NameValueCollection info = new NameValueCollection();
			info.Add("Order", id);
			ExceptionManager.Process(new InvalidOperationException("first " + id), true);
			ExceptionManager.Process(new InvalidOperationException("second " + id, new ArgumentException("inner " + id)), true, info);
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/login", "user=bob&password=hunter2"), new HttpResponse(TextWriter.Null));
			try
			{
				ExceptionManager.Process(new InvalidOperationException("web " + id), true);
			}
			finally
			{
				HttpContext.Current = null;
			}

			XmlDocument log = new XmlDocument();
			log.Load(file);
			Assert.NotNull(log.SelectSingleNode("/Exceptions/Exception[Message='first " + id + "']"));
			XmlNode second = log.SelectSingleNode("/Exceptions/Exception[Message='second " + id + "']");
			Assert.Equal("System.ArgumentException", second.SelectSingleNode("Exception/@type").Value);
			Assert.Equal("inner " + id, second.SelectSingleNode("Exception/Message").InnerText);
			Assert.Equal(id, second.SelectSingleNode("AdditionalInformation/Item[@key='Order']/@value").Value);
			XmlNode web = log.SelectSingleNode("/Exceptions/Exception[Message='web " + id + "']/AdditionalInformation");
			Assert.Equal("bob", web.SelectSingleNode("Item[@key='Web.Query.user']/@value").Value);
			Assert.Equal("********", web.SelectSingleNode("Item[@key='Web.Query.password']/@value").Value);
		}

		[Fact]
		public void SystemReportHoldsTheReportAndTheHandlersFiles()
		{
			string folder = Output("SystemReport");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			AdditionalInfoEventHandler handler = delegate(object sender, AdditionalInfoEventArgs e)
			{
				SecurePackageFile file = new SecurePackageFile();
				file.Path = "notes.txt";
				file.Data = Encoding.UTF8.GetBytes("user notes");
				e.Files.Add(file);
			};
			ExceptionManager.NeedAdditionalInfo += handler;
			try
			{
				ExceptionManager.GenerateSystemReport();
			}
			finally
			{
				ExceptionManager.NeedAdditionalInfo -= handler;
			}

			Assert.Equal("user notes", File.ReadAllText(Path.Combine(folder, "notes.txt")));
			XmlDocument report = new XmlDocument();
			report.Load(Path.Combine(folder, "__Report.xml"));
			Assert.Equal("System report trigger.", report.SelectSingleNode("/Exceptions/Exception/Message").InnerText);
			Assert.NotNull(report.SelectSingleNode("/Exceptions/Exception/AdditionalInformation/Item[@key='SystemReport']"));
			Assert.NotNull(report.SelectSingleNode("/Exceptions/Exception/Assemblies/Assembly[starts-with(., 'Elrora.Shared,')]"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ThrowInner()
		{
			throw new ArgumentException("inner");
		}

		private static void ThrowOuter()
		{
			try
			{
				ThrowInner();
			}
			catch (Exception e)
			{
				throw new InvalidOperationException("outer", e);
			}
		}

		[Fact]
		public void FormatExceptionGivesTheExceptionsText()
		{
			Exception ex = Assert.Throws<InvalidOperationException>(() => ThrowOuter());

			string plain = ExceptionManager.FormatException(ex, false);
			Assert.StartsWith("InvalidOperationException: outer ---> ArgumentException: inner", plain);
			Assert.Contains(ex.InnerException.StackTrace, plain);
			Assert.EndsWith(ex.StackTrace, plain);

			string debug = ExceptionManager.FormatException(ex, true);
			Assert.Contains("Tests.ExceptionManagerTests.ThrowInner()", debug);
			Assert.DoesNotContain(ex.InnerException.StackTrace, debug);
			Assert.EndsWith(ExceptionManager.FormatStackTrace(ex, true), debug);
			Assert.Contains("Tests.ExceptionManagerTests.ThrowOuter()", ExceptionManager.FormatStackTrace(ex, true));
		}

		[Fact]
		public void CreateRejectsAnUnknownAttributeOrProcessorType()
		{
			IConfigurationSectionHandler handler = (IConfigurationSectionHandler) Activator.CreateInstance(typeof(ExceptionManager), true);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<exceptionManagement verbose='true' />");
			Assert.Throws<ConfigurationErrorsException>(() => handler.Create(null, null, doc.DocumentElement));
			doc.LoadXml("<exceptionManagement><processor type='NoSuchProcessor' /></exceptionManagement>");
			Assert.Throws<ConfigurationErrorsException>(() => handler.Create(null, null, doc.DocumentElement));
		}
	}
}
