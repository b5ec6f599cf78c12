/*
 * Splits a comma-separated assembly display name into its simple name, version, culture and public
 * key token. It can rebuild those parts either as a System.Reflection.AssemblyName or as a display
 * string. The constructor fills the fields, setters may change them, and both Make methods read
 * them back.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace Elrora.Shared
{
	public class ParsedAssemblyName
	{
		public ParsedAssemblyName(string name)
		{
			if(name==null)
				throw new ArgumentNullException("name");

			string[] parts = name.Split(new char[] { ',' } );
			foreach(string s in parts)
			{
				int i = s.IndexOf('=');
				// A segment without '=' is taken as the simple name, so if several such segments
				// appear, the last one wins.
				if(i==-1)
					_name = s.Trim();
				else
				{
					// Keys match case-insensitively, and any key other than the three below throws
					// NotSupportedException.
					string part = s.Substring(0,i).ToLower(CultureInfo.InvariantCulture).Trim();
					switch(part)
					{
						case "version": _version = new Version(s.Substring(i+1).Trim()); break;
						case "culture": _culture = s.Substring(i+1).Trim(); break;
						case "publickeytoken" : _publicKeyToken = s.Substring(i+1).Trim(); break;
						default: throw new NotSupportedException();
					}
				}
			}
		}

		private string _name;
		private Version _version;
		private string _culture;
		private string _publicKeyToken;

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public Version Version
		{
			get { return _version; }
			set { _version = value; }
		}

		public string Culture
		{
			get { return _culture; }
			set { _culture = value; }
		}

		public string PublicKeyToken
		{
			get { return _publicKeyToken; }
			set { _publicKeyToken = value; }
		}

		public System.Reflection.AssemblyName MakeAssemblyName()
		{
			AssemblyName name = new AssemblyName();
			name.Name = this.Name;
			name.Version = this.Version;

			// Culture "neutral" leaves CultureInfo unset.
			if(this.Culture!=null && this.Culture!="neutral")
				name.CultureInfo = new System.Globalization.CultureInfo(this.Culture);

			if(this.PublicKeyToken!=null && this.PublicKeyToken!="null")
			{
				byte[] b = new byte[8];
				// Each two hex digits become one byte, so "ab12" gives b[0]=0xAB and b[1]=0x12.
				for(int i=0;i<this.PublicKeyToken.Length;i+=2)
				{
					b[i>>1] = (byte)Convert.ToInt32(this.PublicKeyToken.Substring(i,2),16);
				}
				name.SetPublicKeyToken(b);
			}

			return name;
		}

		public string MakeFullName()
		{
			// format: [Name],[Version],[Culture],[PublicKeyToken]
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if(_name!=null)
			{
				sb.Append(_name);
				// Version, culture and token are appended only when all three are set; otherwise
				// the string holds just the name.
				if(_version!=null && _culture!=null && _publicKeyToken!=null)
				{

					sb.Append(", ");
					if(_version!=null)
					{
						sb.Append("Version=");
						sb.Append(_version.ToString());
					}

					sb.Append(", ");
					if(_culture!=null)
					{
						sb.Append("Culture=");
						sb.Append(_culture);
					}

					sb.Append(", ");
					if(_publicKeyToken!=null)
					{
						sb.Append("PublicKeyToken=");
						sb.Append(_publicKeyToken);
					}
				}
			}

			return sb.ToString();
		}
	}
}
