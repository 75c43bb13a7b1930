// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Gives the fonts a layout uses and measures text in them (WPF FormattedText). Fonts are shared: the same family, size,
	/// weight and style give the same <see cref="FontSpecification"/> instance, which caches the widths it measured.
	/// </summary>
	public class MetricsProvider
	{
		#region Member Variables

		/// <summary>The font family used when none is set.</summary>
		internal const string DefaultFontName = "Calibri";
		/// <summary>The font size (11 points, in logical pixels) used when none is set.</summary>
		internal const double DefaultFontSize = 11 * 96d / 72d;

		private readonly Dictionary<string, FontSpecification> _fonts = new Dictionary<string, FontSpecification>();

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a metrics provider with an empty font cache.
		/// </summary>
		public MetricsProvider()
		{
		}

		#endregion //Constructor

		#region Methods

		/// <summary>
		/// Returns the shared font of the given family, size (logical pixels), weight and style.
		/// </summary>
		internal FontSpecification GetFont(string fontName, double fontSize, bool bold, bool italic)
		{
			if (string.IsNullOrEmpty(fontName))
				fontName = DefaultFontName;

			if (fontSize <= 0 || double.IsNaN(fontSize) || double.IsInfinity(fontSize))
				fontSize = DefaultFontSize;

			string key = fontName + "|" + fontSize.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + (bold ? "|b" : "|") + (italic ? "i" : "");

			FontSpecification font;
			if (this._fonts.TryGetValue(key, out font) == false)
			{
				font = new FontSpecification(fontName, fontSize, bold, italic);
				this._fonts.Add(key, font);
			}

			return font;
		}

		/// <summary>
		/// Returns the font in which text with the given resolved settings is drawn (smaller for subscript, superscript and the
		/// lower case letters of small capitals).
		/// </summary>
		internal FontSpecification GetFont(CharacterSettings settings, bool isSmallCapital)
		{
			double size = GetBaseFontSize(settings);
			RunVerticalAlignment alignment = settings.VerticalAlignment ?? RunVerticalAlignment.Baseline;

			if (alignment != RunVerticalAlignment.Baseline)
				size *= 0.65;

			if (isSmallCapital)
				size *= 0.8;

			return this.GetFont(settings.FontName, size, settings.Bold == true, settings.Italics == true);
		}

		/// <summary>
		/// Returns how far text with the given settings is raised above the baseline (negative: lowered).
		/// </summary>
		internal static double GetBaselineShift(CharacterSettings settings)
		{
			switch (settings.VerticalAlignment ?? RunVerticalAlignment.Baseline)
			{
				case RunVerticalAlignment.Superscript:
					return GetBaseFontSize(settings) * 0.33;
				case RunVerticalAlignment.Subscript:
					return -GetBaseFontSize(settings) * 0.14;
				default:
					return 0;
			}
		}

		private static double GetBaseFontSize(CharacterSettings settings)
		{
			return settings.FontSize != null && settings.FontSize.Value.LogicalPixels > 0 ? settings.FontSize.Value.LogicalPixels : DefaultFontSize;
		}

		#endregion //Methods
	}
}
