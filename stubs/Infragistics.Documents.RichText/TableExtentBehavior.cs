// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// How a table's content behaves when it does not fit its columns.
	/// </summary>
	public enum TableExtentBehavior
	{
		/// <summary>Content wider than its cell is clipped.</summary>
		ClipElements
	}
}
