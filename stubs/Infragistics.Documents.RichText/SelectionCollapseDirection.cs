// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Says how <see cref="Selection.Collapse(SelectionCollapseDirection)"/> is followed: both values collapse the selection onto the caret
	/// (its active end), from where the next navigation goes on.
	/// </summary>
	public enum SelectionCollapseDirection
	{
		/// <summary>The caret moves forward next (e.g. to the end of the line).</summary>
		BeforeCaretPosition,
		/// <summary>The caret moves backward next (e.g. to the start of the line).</summary>
		AfterCaretPosition
	}
}
