// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// What an automatic colour is resolved for.
	/// </summary>
	public enum AutomaticColorUsageType
	{
		/// <summary>A foreground such as a border line: black, or white on a dark background.</summary>
		Foreground,

		/// <summary>The text of a line: black, or white on a dark background.</summary>
		ForegroundText,

		/// <summary>The text of a run: black, or white on a dark background.</summary>
		RunText,

		/// <summary>A background that is painted: the document background, white by default.</summary>
		Background,

		/// <summary>A background painted over other backgrounds: transparent when automatic.</summary>
		BackgroundAll
	}
}
