// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The kind of a <see cref="RichTextLineContent"/>.
	/// </summary>
	public enum RichTextLineContentType
	{
		/// <summary>Text (and the spaces that follow it), or a list number or bullet.</summary>
		Text,

		/// <summary>A tab, a line break or a paragraph mark: content that draws no text of its own.</summary>
		WordBreak,

		/// <summary>An inline image (<see cref="RichTextLineContent.Content"/> is its <see cref="ImageLayoutNode"/>).</summary>
		Image
	}
}
