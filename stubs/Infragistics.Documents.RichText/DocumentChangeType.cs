// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The kind of change a ContentChanged event reports.
	/// </summary>
	public enum DocumentChangeType
	{
		/// <summary>Only settings (formatting) changed.</summary>
		Format,

		/// <summary>Text or structure changed.</summary>
		DocumentContentsChanged
	}
}
