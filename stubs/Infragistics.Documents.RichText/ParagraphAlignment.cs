// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The horizontal alignment of the lines of a paragraph.
	/// </summary>
	public enum ParagraphAlignment
	{
		/// <summary>Lines start at the left indent.</summary>
		Left,

		/// <summary>Lines are centred.</summary>
		Center,

		/// <summary>Lines end at the right edge.</summary>
		Right,

		/// <summary>Lines except the last are stretched to the full width.</summary>
		Justify
	}
}
