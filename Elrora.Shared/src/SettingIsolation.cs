/*
 * Flags for setting scopes; All is 0x7f, the OR of every other bit.
 */
using System;

namespace Elrora.Shared
{
	[Flags]
	public enum SettingIsolation
	{
		Unknown = 0x0,
		BuiltIn = 0x1,
		Application = 0x2,
		User = 0x4,
		AllUsers = 0x8,
		Roaming = 0x10,
		ApplicationStartup = 0x20,
		Config = 0x40,
		All = 0x7f,
	}
}
