// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The vertical position of text relative to the baseline.
	/// </summary>
	public enum RunVerticalAlignment
	{
		/// <summary>Normal text.</summary>
		Baseline,

		/// <summary>Smaller text below the baseline.</summary>
		Subscript,

		/// <summary>Smaller text above the baseline.</summary>
		Superscript
	}
}
