using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

namespace Elrora.Shared
{
	/// <summary>
	/// Answers ExceptionManager.GenerateSystemReport: makes the report package and writes its files
	/// to the folder named by the "folder" setting (default SystemReport), relative to the program's folder.
	/// Other exceptions are left to the other processors.
	/// </summary>
	public class SystemReportExceptionProcessor : IExceptionProcessor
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
			if (additionalInformation["SystemReport"] != "true")
				return false;

			string folder = configValues["folder"];
			if (folder == null || folder.Length == 0)
				folder = "SystemReport";
			folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);

			SecurePackage package = ExceptionManager.MakeReportPackage(exception, additionalInformation, state);
			foreach (SecurePackageFile file in package.Files)
			{
				string path = Path.Combine(folder, file.Path);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, file.Data);
			}
			return false;
		}
	}
}
