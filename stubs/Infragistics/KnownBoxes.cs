// Stand-in for the maker's shared WPF library (Infragistics), written for this project from its callers.

namespace Infragistics
{
	/// <summary>
	/// Shared boxed values, so that frequently used values are not boxed again each time.
	/// </summary>
	public static class KnownBoxes
	{
		#region Fields

		/// <summary>
		/// A boxed <b>false</b>.
		/// </summary>
		public static readonly object FalseBox = false;

		/// <summary>
		/// A boxed <b>true</b>.
		/// </summary>
		public static readonly object TrueBox = true;

		#endregion //Fields
	}
}
