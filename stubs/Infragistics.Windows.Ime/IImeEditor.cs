// Stand-in for the maker's shared IME library (Infragistics.Windows.Ime), written for this project from its callers.

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// An element that edits text through an input method editor (IME).
	/// </summary>
	public interface IImeEditor
	{
		/// <summary>
		/// Returns a number that tells this editor apart in IME debug messages (<see cref="ImeDebugHelpers.WriteImeDebugMessage"/>).
		/// </summary>
		int DebugId { get; }
	}
}
