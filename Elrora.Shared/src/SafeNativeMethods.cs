using System;
using System.Runtime.InteropServices;

namespace Elrora.Shared
{
	/// <summary>
	/// The advapi32 security calls that <see cref="Toolbox.GrantEveryoneAccess"/> makes. Windows
	/// only: elsewhere the calls fail.
	/// </summary>
	internal sealed class SafeNativeMethods
	{
		internal const int ERROR_SUCCESS = 0;

		// SE_OBJECT_TYPE
		internal const int SE_FILE_OBJECT = 1;
		internal const int SE_REGISTRY_KEY = 4;

		// SECURITY_INFORMATION
		internal const int DACL_SECURITY_INFORMATION = 0x00000004;
		internal const int UNPROTECTED_DACL_SECURITY_INFORMATION = 0x20000000;

		internal const int NO_INHERITANCE = 0;

		// TRUSTEE_FORM and TRUSTEE_TYPE
		internal const int TRUSTEE_IS_SID = 0;
		internal const int TRUSTEE_IS_WELL_KNOWN_GROUP = 5;

		[StructLayout(LayoutKind.Sequential)]
		internal struct TRUSTEE
		{
			public IntPtr MultipleTrustee;
			public int MultipleTrusteeOperation;
			public int TrusteeForm;
			public int TrusteeType;
			public IntPtr Name;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct EXPLICIT_ACCESS
		{
			public uint AccessPermissions;
			public int AccessMode;
			public int Inheritance;
			public TRUSTEE Trustee;
		}

		private SafeNativeMethods()
		{
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetNamedSecurityInfoW")]
		internal static extern int GetNamedSecurityInfo(string objectName, int objectType, int securityInfo,
			IntPtr owner, IntPtr group, out IntPtr dacl, IntPtr sacl, out IntPtr securityDescriptor);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "SetNamedSecurityInfoW")]
		internal static extern int SetNamedSecurityInfo(string objectName, int objectType, int securityInfo,
			IntPtr owner, IntPtr group, IntPtr dacl, IntPtr sacl);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "ConvertStringSidToSidW", SetLastError = true)]
		internal static extern bool ConvertStringSidToSid(string stringSid, ref IntPtr sid);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "SetEntriesInAclW")]
		internal static extern int SetEntriesInAcl(int countOfExplicitEntries, ref EXPLICIT_ACCESS explicitEntries,
			IntPtr oldAcl, out IntPtr newAcl);

		[DllImport("advapi32.dll")]
		internal static extern bool DeleteAce(IntPtr acl, int aceIndex);
	}
}
