// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A clipboard operation of a <see cref="Selection"/>.
	/// </summary>
	public enum ClipboardOperation
	{
		/// <summary>The selected content is copied to the clipboard and then deleted.</summary>
		Cut,
		/// <summary>The selected content is copied to the clipboard.</summary>
		Copy,
		/// <summary>The clipboard content replaces the selected content.</summary>
		Paste
	}
}
