// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The list a paragraph belongs to, shown by its list prefix.
	/// </summary>
	public enum ParagraphListStyle
	{
		/// <summary>Not in a list; the paragraph has no prefix.</summary>
		None,

		/// <summary>A bulleted list item.</summary>
		Bullet,

		/// <summary>A numbered list item.</summary>
		Number
	}
}
