// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The unit in which the value of an <see cref="Extent"/> is given.
	/// </summary>
	public enum ExtentUnitType
	{
		/// <summary>A device independent pixel, 1/96 inch.</summary>
		LogicalPixels,

		/// <summary>An inch.</summary>
		Inch,

		/// <summary>A typographic point, 1/72 inch.</summary>
		Points
	}
}
