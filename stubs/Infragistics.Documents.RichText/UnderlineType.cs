// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The style of the line under text.
	/// </summary>
	public enum UnderlineType
	{
		/// <summary>No underline.</summary>
		None,

		/// <summary>One line.</summary>
		Single,

		/// <summary>One line under words only.</summary>
		Word,

		/// <summary>Two lines.</summary>
		Double,

		/// <summary>Two wavy lines.</summary>
		WavyDouble,

		/// <summary>One thick line.</summary>
		Thick,

		/// <summary>A thick wavy line.</summary>
		WavyHeavy,

		/// <summary>A dotted line.</summary>
		Dotted,

		/// <summary>A thick dotted line.</summary>
		DottedHeavy,

		/// <summary>A dashed line.</summary>
		Dash,

		/// <summary>A thick dashed line.</summary>
		DashedHeavy,

		/// <summary>A line of long dashes.</summary>
		DashLong,

		/// <summary>A thick line of long dashes.</summary>
		DashLongHeavy,

		/// <summary>Dots and dashes.</summary>
		DotDash,

		/// <summary>Thick dots and dashes.</summary>
		DotDashHeavy,

		/// <summary>Two dots and a dash.</summary>
		DotDotDash,

		/// <summary>Thick: two dots and a dash.</summary>
		DotDotDashHeavy
	}
}
