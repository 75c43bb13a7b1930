// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The line style of a border.
	/// </summary>
	public enum RichTextBorderType
	{
		/// <summary>No border.</summary>
		None,
		/// <summary>One solid line.</summary>
		Single,
		/// <summary>A dotted line.</summary>
		Dotted,
		/// <summary>A dashed line.</summary>
		Dashed,
		/// <summary>Dash and dot segments.</summary>
		DashDotSegments,
		/// <summary>Dash, dot, dot segments.</summary>
		DashDotDotSegments,
		/// <summary>Large dash and dot segments.</summary>
		DashDotLargeSegments,
		/// <summary>Large dash, dot, dot segments.</summary>
		DashDotDotLargeSegments,
		/// <summary>A thin line then a thick line with a small gap.</summary>
		ThinThickSmallGap,
		/// <summary>A thin line then a thick line with a medium gap.</summary>
		ThinThickMediumGap,
		/// <summary>A thin line then a thick line with a large gap.</summary>
		ThinThickLargeGap,
		/// <summary>A thick line then a thin line with a small gap.</summary>
		ThickThinSmallGap,
		/// <summary>A thick line then a thin line with a medium gap.</summary>
		ThickThinMediumGap,
		/// <summary>A thick line then a thin line with a large gap.</summary>
		ThickThinLargeGap,
		/// <summary>Three equal lines.</summary>
		TripleDash,
		/// <summary>Thin, thick and thin lines with small gaps.</summary>
		ThinThickThinSmallGap
	}
}
