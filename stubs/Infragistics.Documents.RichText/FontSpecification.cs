// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A font as the layout uses it (family, size, weight, style) with its measured line metrics. The <see cref="MetricsProvider"/>
	/// gives one instance per distinct font, so two contents with the same font share the same instance.
	/// </summary>
	public class FontSpecification
	{
		#region Member Variables

		private const int MaxCachedWidths = 20000;

		private readonly string _fontName;
		private readonly double _fontSize;
		private readonly bool _bold;
		private readonly bool _italic;
		private readonly Typeface _typeface;
		private readonly double _height;
		private readonly double _baseline;
		private readonly Dictionary<string, double> _widths = new Dictionary<string, double>();

		#endregion //Member Variables

		#region Constructor

		internal FontSpecification(string fontName, double fontSize, bool bold, bool italic)
		{
			this._fontName = fontName;
			this._fontSize = fontSize;
			this._bold = bold;
			this._italic = italic;
			this._typeface = new Typeface(new FontFamily(fontName),
				italic ? FontStyles.Italic : FontStyles.Normal,
				bold ? FontWeights.Bold : FontWeights.Normal,
				FontStretches.Normal);

			FormattedText sample = this.CreateFormattedText("Xg");
			this._height = sample.Height;
			this._baseline = sample.Baseline;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the font family name.
		/// </summary>
		public string FontName
		{
			get { return this._fontName; }
		}

		/// <summary>
		/// Returns the size of the font (the em size the text is drawn with).
		/// </summary>
		public Extent FontSize
		{
			get { return Extent.FromLogicalPixels(this._fontSize); }
		}

		/// <summary>
		/// Returns the height of a line of text in this font.
		/// </summary>
		public Extent Height
		{
			get { return Extent.FromLogicalPixels(this._height); }
		}

		/// <summary>
		/// Returns true for a bold font.
		/// </summary>
		public bool Bold
		{
			get { return this._bold; }
		}

		/// <summary>
		/// Returns true for an italic font.
		/// </summary>
		public bool Italic
		{
			get { return this._italic; }
		}

		/// <summary>
		/// The distance from the top of a line of this font to its baseline, in logical pixels.
		/// </summary>
		internal double Baseline
		{
			get { return this._baseline; }
		}

		/// <summary>
		/// The line height in logical pixels.
		/// </summary>
		internal double LineHeight
		{
			get { return this._height; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns the width of the text (trailing spaces included) in logical pixels, measured with WPF's FormattedText.
		/// </summary>
		internal double MeasureWidth(string text)
		{
			if (string.IsNullOrEmpty(text))
				return 0;

			double width;
			if (this._widths.TryGetValue(text, out width))
				return width;

			width = this.CreateFormattedText(text).WidthIncludingTrailingWhitespace;

			if (this._widths.Count >= MaxCachedWidths)
				this._widths.Clear();

			this._widths[text] = width;
			return width;
		}

		private FormattedText CreateFormattedText(string text)
		{
			return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, this._typeface, this._fontSize,
				Brushes.Black, 1d / Extent.LogicalToDevicePixelFactor);
		}

		#endregion //Methods
	}
}
