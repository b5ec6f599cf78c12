// Stand-in for part of a third-party toolbar library that no registry serves: only the
// members that the project's code calls, written from those callers.
namespace Infragistics.Win.AppStyling
{
	using System.Collections.Generic;

	/// <summary>
	/// The state of an element that a role holds an appearance for.
	/// </summary>
	public enum RoleState
	{
		/// <summary>No other state.</summary>
		Normal,

		/// <summary>Under the mouse.</summary>
		HotTracked,

		/// <summary>Pressed.</summary>
		Pressed,
	}

	/// <summary>
	/// A kind of element that an application style gives an appearance per state.
	/// </summary>
	public class UIRole
	{
		private readonly Dictionary<RoleState, Appearance> appearances = new Dictionary<RoleState, Appearance>();

		/// <summary>
		/// The style's appearance for a state, made on first use.
		/// </summary>
		public Appearance this[RoleState state]
		{
			get
			{
				Appearance appearance;

				if ( !this.appearances.TryGetValue( state, out appearance ) )
					this.appearances[state] = appearance = new Appearance();

				return appearance;
			}
		}

		/// <summary>
		/// Hands on what the style sets for the state and is still requested.
		/// </summary>
		public void ResolveAppearance( ref AppearanceData appearance, ref AppearancePropFlags requestedProps, RoleState state )
		{
			Appearance styleAppearance;

			if ( this.appearances.TryGetValue( state, out styleAppearance ) )
				styleAppearance.MergeData( ref appearance, ref requestedProps );
		}
	}
}
