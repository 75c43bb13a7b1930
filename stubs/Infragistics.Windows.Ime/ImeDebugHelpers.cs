// Stand-in for the maker's shared IME library (Infragistics.Windows.Ime), written for this project from its callers.
using System.Diagnostics;

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// Writes IME diagnostics to the debug output.
	/// </summary>
	public static class ImeDebugHelpers
	{
		/// <summary>
		/// Writes a message about an IME editor to <see cref="Debug"/> (debug builds only).
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="debugId">The <see cref="IImeEditor.DebugId"/> of the editor the message is about.</param>
		public static void WriteImeDebugMessage(string message, int debugId)
		{
			Debug.WriteLine(string.Format("IME [{0}]: {1}", debugId, message));
		}
	}
}
