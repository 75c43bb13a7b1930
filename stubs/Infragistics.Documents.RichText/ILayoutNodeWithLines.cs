// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A layout node whose lines map to document offsets.
	/// </summary>
	public interface ILayoutNodeWithLines
	{
		/// <summary>
		/// Returns the number of document offsets in the line.
		/// </summary>
		/// <param name="line">A line of this node.</param>
		/// <param name="includeListNumbers">True to count the list number (prefix) of the paragraph's first line.</param>
		/// <param name="includeNewLine">True to count the line break or paragraph mark that ends the line.</param>
		int GetDocumentOffsetCountOfLine(IRichTextLine line, bool includeListNumbers, bool includeNewLine);

		/// <summary>
		/// Returns the document offset of the start of the line, or null when the line does not belong to this node.
		/// </summary>
		/// <param name="line">A line of this node.</param>
		/// <param name="includeListNumbers">True to return the offset of the list number on the paragraph's first line, false for the offset after it.</param>
		int? GetDocumentOffsetOfLine(IRichTextLine line, bool includeListNumbers);

		/// <summary>
		/// Returns the space above the line that belongs to it (the paragraph's spacing before, for its first line).
		/// </summary>
		Extent GetExtraSpacingAtTop(IRichTextLine line);

		/// <summary>
		/// Returns the space below the line that belongs to it (the paragraph's spacing after, for its last line).
		/// </summary>
		Extent GetExtraSpacingAtBottom(IRichTextLine line);
	}
}
