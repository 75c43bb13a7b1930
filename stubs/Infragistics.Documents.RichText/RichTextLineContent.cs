// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// One item of a laid-out line: a piece of text of one run in one font (a word with the spaces after it), a tab, a line break,
	/// the paragraph mark, an inline image, or the list number/bullet of a list paragraph's first line.
	/// </summary>
	public class RichTextLineContent
	{
		#region Member Variables

		private readonly RichTextLineContentType _contentType;
		private readonly string _text;
		private readonly int _trailingSpaces;
		private readonly CharacterSettings _characterSettings;
		private readonly FontSpecification _font;
		private readonly object _content;
		private readonly bool _isNewLine;
		private readonly bool _isParagraphMark;
		private readonly bool _isTab;
		private readonly bool _isInListNumberGroup;
		private double _baselineShift;

		#endregion //Member Variables

		#region Constructor

		private RichTextLineContent(RichTextLineContentType contentType, string text, int trailingSpaces, CharacterSettings characterSettings,
			FontSpecification font, object content, int startOffset, int offsetCount, bool isNewLine, bool isParagraphMark, bool isTab, bool isInListNumberGroup)
		{
			this._contentType = contentType;
			this._text = text;
			this._trailingSpaces = trailingSpaces;
			this._characterSettings = characterSettings;
			this._font = font;
			this._content = content;
			this._isNewLine = isNewLine;
			this._isParagraphMark = isParagraphMark;
			this._isTab = isTab;
			this._isInListNumberGroup = isInListNumberGroup;
			this.StartOffset = startOffset;
			this.OffsetCount = offsetCount;
		}

		#endregion //Constructor

		#region Properties

		#region Public Properties

		/// <summary>Returns the kind of the content.</summary>
		public RichTextLineContentType ContentType
		{
			get { return this._contentType; }
		}

		/// <summary>Returns the text drawn for the content, without its trailing spaces (empty for breaks, tabs and images).</summary>
		public string Text
		{
			get { return this._text; }
		}

		/// <summary>Returns the number of spaces that follow <see cref="Text"/>.</summary>
		public int TrailingSpaces
		{
			get { return this._trailingSpaces; }
		}

		/// <summary>Returns the resolved character settings of the content.</summary>
		public CharacterSettings CharacterSettings
		{
			get { return this._characterSettings; }
		}

		/// <summary>Returns the font the content is drawn and measured with.</summary>
		public FontSpecification Font
		{
			get { return this._font; }
		}

		/// <summary>Returns the <see cref="ImageLayoutNode"/> of an image content, otherwise null.</summary>
		public object Content
		{
			get { return this._content; }
		}

		/// <summary>Returns the left edge of the content relative to the content left of its block.</summary>
		public Extent RelativeOffsetX
		{
			get { return Extent.FromLogicalPixels(this.X); }
		}

		/// <summary>Returns the top of the content's box relative to the top of its line.</summary>
		public Extent RelativeOffsetY
		{
			get { return Extent.FromLogicalPixels(this.Y); }
		}

		/// <summary>Returns the width of the content including its trailing spaces.</summary>
		public Extent OverallWidth
		{
			get { return Extent.FromLogicalPixels(this.OverallWidthValue); }
		}

		/// <summary>Returns the width of the content without its trailing spaces.</summary>
		public Extent ContentWidth
		{
			get { return Extent.FromLogicalPixels(this.ContentWidthValue); }
		}

		/// <summary>Returns the width of the trailing spaces (widened on justified lines).</summary>
		public Extent TrailingSpaceWidth
		{
			get { return Extent.FromLogicalPixels(this.TrailingSpaceWidthValue); }
		}

		/// <summary>Returns the height of the content's box (the font's line height, or the image height).</summary>
		public Extent Height
		{
			get { return Extent.FromLogicalPixels(this.HeightValue); }
		}

		/// <summary>Returns true when the content is on a justified line (its trailing spaces may be widened).</summary>
		public bool IsJustified
		{
			get { return this.IsJustifiedValue; }
		}

		/// <summary>Returns true for a line break.</summary>
		public bool IsNewLine
		{
			get { return this._isNewLine; }
		}

		/// <summary>Returns true for the paragraph mark.</summary>
		public bool IsParagraphMark
		{
			get { return this._isParagraphMark; }
		}

		/// <summary>Returns true for a line break or the paragraph mark.</summary>
		public bool IsNewLineOrParagraphMark
		{
			get { return this._isNewLine || this._isParagraphMark; }
		}

		/// <summary>Returns true for a tab.</summary>
		public bool IsTab
		{
			get { return this._isTab; }
		}

		/// <summary>Returns true for the list number/bullet and the tab after it.</summary>
		public bool IsInListNumberGroup
		{
			get { return this._isInListNumberGroup; }
		}

		#endregion //Public Properties

		#region Internal Properties

		/// <summary>The offset of the content's first position relative to the start of its paragraph (the list prefix is at 0).</summary>
		internal int StartOffset { get; private set; }

		/// <summary>The number of document offsets the content covers (0 for the tab after a list number).</summary>
		internal int OffsetCount { get; private set; }

		/// <summary>The left edge relative to the content left of the block (logical pixels).</summary>
		internal double X { get; set; }

		/// <summary>The top of the content's box relative to the top of its line.</summary>
		internal double Y { get; set; }

		/// <summary>The width without the trailing spaces (for a tab: the distance to its tab stop).</summary>
		internal double ContentWidthValue { get; set; }

		/// <summary>The width of the trailing spaces.</summary>
		internal double TrailingSpaceWidthValue { get; set; }

		/// <summary>The height of the content's box.</summary>
		internal double HeightValue { get; private set; }

		/// <summary>The distance from the line's baseline up to the top of the content's box.</summary>
		internal double Ascent { get; private set; }

		/// <summary>The distance from the line's baseline down to the bottom of the content's box.</summary>
		internal double Descent { get; private set; }

		/// <summary>True when the content is on a justified line.</summary>
		internal bool IsJustifiedValue { get; set; }

		/// <summary>True when a line may not break just before this content (it continues a word, or holds only spaces).</summary>
		internal bool NoBreakBefore { get; set; }

		/// <summary>The hyperlink the content belongs to, or null.</summary>
		internal HyperlinkLayoutNode Hyperlink { get; private set; }

		/// <summary>The width with the trailing spaces.</summary>
		internal double OverallWidthValue
		{
			get { return this.ContentWidthValue + this.TrailingSpaceWidthValue; }
		}

		/// <summary>The right edge (trailing spaces included) relative to the content left of the block.</summary>
		internal double Right
		{
			get { return this.X + this.OverallWidthValue; }
		}

		/// <summary>True for a text content made only of spaces.</summary>
		internal bool IsSpacesOnly
		{
			get { return this._contentType == RichTextLineContentType.Text && this._text.Length == 0; }
		}

		/// <summary>The offset after the content relative to the start of its paragraph.</summary>
		internal int EndOffset
		{
			get { return this.StartOffset + this.OffsetCount; }
		}

		#endregion //Internal Properties

		#endregion //Properties

		#region Methods

		#region Factory Methods

		/// <summary>Creates the content of a word (and the spaces after it) of one run in one font.</summary>
		internal static RichTextLineContent CreateText(string text, int trailingSpaces, CharacterSettings settings, FontSpecification font,
			int startOffset, HyperlinkLayoutNode hyperlink, double baselineShift)
		{
			RichTextLineContent content = new RichTextLineContent(RichTextLineContentType.Text, text, trailingSpaces, settings, font, null,
				startOffset, text.Length + trailingSpaces, false, false, false, false);
			content.ContentWidthValue = font.MeasureWidth(text);
			content.TrailingSpaceWidthValue = trailingSpaces > 0 ? font.MeasureWidth(new string(' ', trailingSpaces)) : 0;
			content.Hyperlink = hyperlink;
			content.SetFontMetrics(baselineShift);
			return content;
		}

		/// <summary>Creates the list number or bullet that starts a list paragraph's first line.</summary>
		internal static RichTextLineContent CreateListNumber(string text, CharacterSettings settings, FontSpecification font, int offsetCount)
		{
			RichTextLineContent content = new RichTextLineContent(RichTextLineContentType.Text, text, 0, settings, font, null,
				0, offsetCount, false, false, false, true);
			content.ContentWidthValue = font.MeasureWidth(text);
			content.SetFontMetrics(0);
			return content;
		}

		/// <summary>Creates a tab (its width is set when the line is made), or the tab after a list number.</summary>
		internal static RichTextLineContent CreateTab(CharacterSettings settings, FontSpecification font, int startOffset, bool isInListNumberGroup,
			HyperlinkLayoutNode hyperlink, double baselineShift)
		{
			RichTextLineContent content = new RichTextLineContent(RichTextLineContentType.WordBreak, string.Empty, 0, settings, font, null,
				startOffset, isInListNumberGroup ? 0 : 1, false, false, true, isInListNumberGroup);
			content.Hyperlink = hyperlink;
			content.SetFontMetrics(baselineShift);
			return content;
		}

		/// <summary>Creates a line break or the paragraph mark (as wide as a space).</summary>
		internal static RichTextLineContent CreateBreak(bool isParagraphMark, CharacterSettings settings, FontSpecification font, int startOffset,
			HyperlinkLayoutNode hyperlink, double baselineShift)
		{
			RichTextLineContent content = new RichTextLineContent(RichTextLineContentType.WordBreak, string.Empty, 0, settings, font, null,
				startOffset, 1, isParagraphMark == false, isParagraphMark, false, false);
			content.ContentWidthValue = isParagraphMark ? font.MeasureWidth(" ") : 0;
			content.Hyperlink = hyperlink;
			content.SetFontMetrics(baselineShift);
			return content;
		}

		/// <summary>Creates the content of an inline image, standing on the baseline.</summary>
		internal static RichTextLineContent CreateImage(ImageLayoutNode image, CharacterSettings settings, FontSpecification font, int startOffset,
			HyperlinkLayoutNode hyperlink)
		{
			RichTextLineContent content = new RichTextLineContent(RichTextLineContentType.Image, string.Empty, 0, settings, font, image,
				startOffset, 1, false, false, false, false);
			content.ContentWidthValue = image.ImageOuterAreaWidth;
			content.HeightValue = image.ImageOuterAreaHeight;
			content.Ascent = image.ImageOuterAreaHeight;
			content.Descent = 0;
			content.Hyperlink = hyperlink;
			return content;
		}

		/// <summary>
		/// Splits a text content at the given character: the first part holds the characters before it, the rest the characters from
		/// it on with the trailing spaces.
		/// </summary>
		internal void SplitText(int characterCount, out RichTextLineContent first, out RichTextLineContent rest)
		{
			first = CreateText(this._text.Substring(0, characterCount), 0, this._characterSettings, this._font,
				this.StartOffset, this.Hyperlink, this._baselineShift);
			first.NoBreakBefore = this.NoBreakBefore;
			rest = CreateText(this._text.Substring(characterCount), this._trailingSpaces, this._characterSettings, this._font,
				this.StartOffset + characterCount, this.Hyperlink, this._baselineShift);
		}

		#endregion //Factory Methods

		#region Position Methods

		/// <summary>
		/// Returns the distance from the content's left edge to the position before its character at the given index (0 to
		/// <see cref="OffsetCount"/>).
		/// </summary>
		internal double GetOffsetX(int index)
		{
			if (index <= 0)
				return 0;

			if (index >= this.OffsetCount)
				return this.OverallWidthValue;

			if (this._contentType != RichTextLineContentType.Text)
				return this.OverallWidthValue;

			int length = this._text.Length;
			if (index < length)
				return this._font.MeasureWidth(this._text.Substring(0, index));

			return this.ContentWidthValue + (index - length) * (this.TrailingSpaceWidthValue / this._trailingSpaces);
		}

		/// <summary>
		/// Returns the index (0 to <see cref="OffsetCount"/>) of the position nearest to the given distance from the content's left edge.
		/// </summary>
		internal int GetIndexFromOffsetX(double offsetX)
		{
			int count = this.OffsetCount;
			if (offsetX <= 0 || count == 0)
				return 0;

			if (offsetX >= this.OverallWidthValue)
				return count;

			int low = 0;
			int high = count;
			while (high - low > 1)
			{
				int middle = (low + high) / 2;
				if (this.GetOffsetX(middle) <= offsetX)
					low = middle;
				else
					high = middle;
			}

			return offsetX - this.GetOffsetX(low) <= this.GetOffsetX(high) - offsetX ? low : high;
		}

		#endregion //Position Methods

		#region Private Methods

		private void SetFontMetrics(double baselineShift)
		{
			this._baselineShift = baselineShift;
			this.HeightValue = this._font.LineHeight;
			this.Ascent = this._font.Baseline + baselineShift;
			this.Descent = this._font.LineHeight - this._font.Baseline - baselineShift;
		}

		#endregion //Private Methods

		#endregion //Methods
	}
}
