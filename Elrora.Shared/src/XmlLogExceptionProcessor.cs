using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Xml;

namespace Elrora.Shared
{
	/// <summary>
	/// Adds each exception, with its inner exceptions and additional information, to the XML log
	/// file named by the "fileName" setting (default Exceptions.xml), relative to the program's folder.
	/// </summary>
	public class XmlLogExceptionProcessor : IExceptionProcessor
	{
		private bool _enabled = true;

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool IsInteractive
		{
			get { return false; }
		}

		public bool ProcessException(Exception exception, NameValueCollection additionalInformation, NameValueCollection configValues, Hashtable state)
		{
			string fileName = configValues["fileName"];
			if (fileName == null || fileName.Length == 0)
				fileName = "Exceptions.xml";
			fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

			XmlNode parent = null;
			if (File.Exists(fileName))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(fileName);
				parent = doc.DocumentElement;
			}
			XmlNode node = ExceptionManager.MakeXmlForException(parent, exception, additionalInformation, true);
			File.WriteAllText(fileName, ExceptionManager.MakeXmlString(node), Encoding.Unicode);
			return false;
		}
	}
}
