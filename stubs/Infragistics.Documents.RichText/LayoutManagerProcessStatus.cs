// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The state of a layout manager's layout.
	/// </summary>
	public enum LayoutManagerProcessStatus
	{
		/// <summary>The state is not known.</summary>
		Unknown,

		/// <summary>No layout has been made yet.</summary>
		NotFormatted,

		/// <summary>The document or the target width changed; a new layout is pending.</summary>
		WaitingForLayout,

		/// <summary>A layout is being made.</summary>
		LayoutPhase1,

		/// <summary>The layout is complete and matches the document.</summary>
		NormalCompleted
	}
}
