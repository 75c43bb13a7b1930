// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// How a versioned offset moves when content is inserted exactly at it.
	/// </summary>
	public enum OffsetTrackingMode
	{
		/// <summary>The offset stays before the inserted content.</summary>
		Default,

		/// <summary>The offset moves after the inserted content.</summary>
		Ahead
	}
}
