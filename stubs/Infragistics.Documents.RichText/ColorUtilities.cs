// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Windows.Media;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Colour helpers of the document model.
	/// </summary>
	public static class ColorUtilities
	{
		#region Methods

		/// <summary>
		/// Returns the colour of a highlight, or null when there is none.
		/// </summary>
		public static Color? ResolveHighlightColor(HighlightColor? highlightColor)
		{
			if (highlightColor == null || highlightColor.Value.IsNone)
				return null;

			return ColorInfo.ToColor(highlightColor.Value.Argb);
		}

		#endregion //Methods
	}
}
