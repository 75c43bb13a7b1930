// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The plane (layer) of a layout that a content host renders. All text, tables and inline images of a web layout are in the
	/// <see cref="Middle"/> plane.
	/// </summary>
	public enum LayoutPlane
	{
		/// <summary>The text plane: paragraphs, tables and inline images.</summary>
		Middle
	}
}
