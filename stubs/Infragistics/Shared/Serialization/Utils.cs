// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Shared.Serialization
{
	/// <summary>
	/// Serialization helpers.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Writes one property's value under its name.
		/// </summary>
		public static void SerializeProperty( System.Runtime.Serialization.SerializationInfo info, string name, object value )
		{
			info.AddValue( name, value );
		}
	}
}
