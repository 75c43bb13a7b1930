// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Breaks a paragraph into lines: turns its runs, hyperlinks and images into content items (a word with the spaces after it, in
	/// one font; tabs; line breaks; images; the paragraph mark; the list number and its tab) and fills lines up to the available width,
	/// wrapping at spaces, then aligns them.
	/// </summary>
	internal sealed class ParagraphLineBuilder
	{
		#region Member Variables

		/// <summary>The distance between default tab stops (half an inch).</summary>
		internal const double TabInterval = 48;
		/// <summary>The indent of a list number from the list's indent.</summary>
		internal const double ListNumberIndent = 24;
		/// <summary>The indent of a list paragraph's text from the list's indent (and the indent of each list level).</summary>
		internal const double ListTextIndent = 48;
		private const double Epsilon = 0.01;

		private readonly LayoutManagerBase _layoutManager;
		private readonly ParagraphNode _paragraph;
		private readonly ParagraphSettings _settings;
		private readonly List<LayoutNodeBase> _childNodes;
		private readonly List<RichTextLineContent> _contents = new List<RichTextLineContent>();
		private CharacterSettings _lastRunSettings;
		private double _leftIndent;
		private double _right;

		#endregion //Member Variables

		#region Constructor

		/// <param name="layoutManager">The layout manager (fonts, layout nodes of hyperlinks and images).</param>
		/// <param name="paragraph">The paragraph to lay out.</param>
		/// <param name="settings">The resolved settings of the paragraph.</param>
		/// <param name="childNodes">Receives the layout nodes of the paragraph's hyperlinks and images.</param>
		internal ParagraphLineBuilder(LayoutManagerBase layoutManager, ParagraphNode paragraph, ParagraphSettings settings, List<LayoutNodeBase> childNodes)
		{
			this._layoutManager = layoutManager;
			this._paragraph = paragraph;
			this._settings = settings;
			this._childNodes = childNodes;
		}

		#endregion //Constructor

		#region Methods

		#region Internal Methods

		/// <summary>
		/// Returns the lines of the paragraph laid out in the given width (positive infinity: no wrapping).
		/// </summary>
		internal List<RichTextLine> Build(double width, ParagraphLayoutNode owner)
		{
			this._leftIndent = System.Math.Max(0, this._settings.LeftIndent != null ? this._settings.LeftIndent.Value.LogicalPixels : 0);
			this._right = width;

			this.CreateContents(owner);

			bool isList = this._paragraph.PrefixOffsetCount > 0;
			double listStart = this._leftIndent + this._paragraph.ListLevel * ListTextIndent;
			double firstLineStart = isList ? listStart + ListNumberIndent : this._leftIndent;
			double otherLinesStart = isList ? listStart + ListTextIndent : this._leftIndent;

			List<RichTextLine> lines = new List<RichTextLine>();
			int index = 0;
			while (index < this._contents.Count)
			{
				bool isFirstLine = lines.Count == 0;
				double start = isFirstLine ? firstLineStart : otherLinesStart;
				int end = this.FindLineEnd(index, start, isList ? otherLinesStart : -1);

				lines.Add(this.CreateLine(index, end, start, isFirstLine && isList, isList ? otherLinesStart : -1));
				index = end;
			}

			double top = 0;
			foreach (RichTextLine line in lines)
			{
				line.Top = top;
				top += line.Height;
			}

			return lines;
		}

		#endregion //Internal Methods

		#region Private Methods

		#region CreateContents

		private void CreateContents(ParagraphLayoutNode owner)
		{
			int offset = this._paragraph.PrefixOffsetCount;

			foreach (NodeBase child in this._paragraph.ChildNodes)
			{
				this.AddInlineNode(child, null, owner, ref offset);
			}

			CharacterSettings markSettings;
			if (this._paragraph.MarkSettings != null)
				markSettings = CharacterSettings.Resolve(this._paragraph.MarkSettings);
			else
				markSettings = this._lastRunSettings ?? CharacterSettings.Resolve(null);

			FontSpecification markFont = this._layoutManager.MetricsProvider.GetFont(markSettings, false);

			for (int i = 0; i < this._contents.Count; i++)
			{
				RichTextLineContent content = this._contents[i];
				if (content.ContentType == RichTextLineContentType.Image && content.CharacterSettings == null)
					this._contents[i] = RichTextLineContent.CreateImage((ImageLayoutNode)content.Content, markSettings, markFont, content.StartOffset, content.Hyperlink);
			}

			this._contents.Add(RichTextLineContent.CreateBreak(true, markSettings, markFont, offset, null, 0));

			if (this._paragraph.PrefixOffsetCount > 0)
			{
				this._contents.Insert(0, RichTextLineContent.CreateListNumber(this._paragraph.ListPrefixText, markSettings, markFont, this._paragraph.PrefixOffsetCount));
				this._contents.Insert(1, RichTextLineContent.CreateTab(markSettings, markFont, this._paragraph.PrefixOffsetCount, true, null, 0));
			}

			for (int i = 1; i < this._contents.Count; i++)
			{
				RichTextLineContent content = this._contents[i];
				RichTextLineContent previous = this._contents[i - 1];

				content.NoBreakBefore = content.IsSpacesOnly || content.IsInListNumberGroup ||
					(content.ContentType == RichTextLineContentType.Text && previous.ContentType == RichTextLineContentType.Text && previous.TrailingSpaces == 0);
			}
		}

		#endregion //CreateContents

		#region AddInlineNode

		private void AddInlineNode(NodeBase node, HyperlinkLayoutNode hyperlink, ParagraphLayoutNode owner, ref int offset)
		{
			RunNode run = node as RunNode;
			if (run != null)
			{
				CharacterSettings settings = run.SettingsResolved;
				this.AddRunText(run.Text, settings, offset, hyperlink);
				this._lastRunSettings = settings;
				offset += node.AggregateOffsetCount;
				return;
			}

			HyperlinkNode hyperlinkNode = node as HyperlinkNode;
			if (hyperlinkNode != null)
			{
				HyperlinkLayoutNode hyperlinkLayoutNode = this._layoutManager.GetLayoutNode(hyperlinkNode, () => new HyperlinkLayoutNode(this._layoutManager, hyperlinkNode));
				hyperlinkLayoutNode.ParentNode = owner;
				this._childNodes.Add(hyperlinkLayoutNode);

				foreach (NodeBase child in hyperlinkNode.ChildNodes)
					this.AddInlineNode(child, hyperlinkLayoutNode, owner, ref offset);

				return;
			}

			ImageNode imageNode = node as ImageNode;
			if (imageNode != null)
			{
				ImageLayoutNode imageLayoutNode = this._layoutManager.GetLayoutNode(imageNode, () => new ImageLayoutNode(this._layoutManager, imageNode));
				imageLayoutNode.Update(imageNode);
				imageLayoutNode.ParentNode = owner;
				this._childNodes.Add(imageLayoutNode);

				CharacterSettings settings = this._lastRunSettings;
				FontSpecification font = settings != null ? this._layoutManager.MetricsProvider.GetFont(settings, false) : null;
				this._contents.Add(RichTextLineContent.CreateImage(imageLayoutNode, settings, font, offset, hyperlink));
				offset += node.AggregateOffsetCount;
				return;
			}

			offset += node.AggregateOffsetCount;
		}

		#endregion //AddInlineNode

		#region AddRunText

		private void AddRunText(string text, CharacterSettings settings, int startOffset, HyperlinkLayoutNode hyperlink)
		{
			MetricsProvider metrics = this._layoutManager.MetricsProvider;
			bool allCaps = settings.AllCaps == true;
			bool smallCaps = allCaps == false && settings.SmallCaps == true;
			FontSpecification normalFont = metrics.GetFont(settings, false);
			FontSpecification smallFont = smallCaps ? metrics.GetFont(settings, true) : null;
			double shift = MetricsProvider.GetBaselineShift(settings);
			CultureInfo culture = CultureInfo.CurrentCulture;

			StringBuilder word = new StringBuilder();
			int spaces = 0;
			int wordStart = startOffset;
			FontSpecification wordFont = normalFont;

			for (int i = 0; i < text.Length; i++)
			{
				char character = text[i];
				int offset = startOffset + i;

				if (character == '\n' || character == '\t')
				{
					this.FlushWord(word, ref spaces, wordStart, wordFont, settings, hyperlink, shift);

					if (character == '\n')
						this._contents.Add(RichTextLineContent.CreateBreak(false, settings, normalFont, offset, hyperlink, shift));
					else
						this._contents.Add(RichTextLineContent.CreateTab(settings, normalFont, offset, false, hyperlink, shift));

					continue;
				}

				if (character == ' ')
				{
					if (word.Length == 0 && spaces == 0)
					{
						wordStart = offset;
						wordFont = normalFont;
					}

					spaces++;
					continue;
				}

				FontSpecification font = normalFont;
				if (allCaps)
				{
					character = char.ToUpper(character, culture);
				}
				else if (smallCaps && char.IsLower(character))
				{
					character = char.ToUpper(character, culture);
					font = smallFont;
				}

				if (spaces > 0 || (word.Length > 0 && ReferenceEquals(font, wordFont) == false))
					this.FlushWord(word, ref spaces, wordStart, wordFont, settings, hyperlink, shift);

				if (word.Length == 0)
				{
					wordStart = offset;
					wordFont = font;
				}

				word.Append(character);
			}

			this.FlushWord(word, ref spaces, wordStart, wordFont, settings, hyperlink, shift);
		}

		private void FlushWord(StringBuilder word, ref int spaces, int wordStart, FontSpecification font, CharacterSettings settings, HyperlinkLayoutNode hyperlink, double shift)
		{
			if (word.Length == 0 && spaces == 0)
				return;

			this._contents.Add(RichTextLineContent.CreateText(word.ToString(), spaces, settings, font, wordStart, hyperlink, shift));
			word.Length = 0;
			spaces = 0;
		}

		#endregion //AddRunText

		#region FindLineEnd

		/// <summary>
		/// Returns the index after the last content of the line that starts with the content at the given index.
		/// </summary>
		private int FindLineEnd(int first, double start, double listTextStart)
		{
			double x = start;
			int lastBreak = -1;
			int index = first;

			while (index < this._contents.Count)
			{
				RichTextLineContent content = this._contents[index];

				if (content.IsNewLineOrParagraphMark)
					return index + 1;

				double width = content.IsTab ? this.GetTabWidth(content, x, listTextStart) : content.OverallWidthValue;
				double needed = content.ContentType == RichTextLineContentType.Text ? content.ContentWidthValue : width;
				bool canBreakBefore = index > first && content.NoBreakBefore == false;

				if (content.IsSpacesOnly || content.IsInListNumberGroup || x + needed <= this._right + Epsilon)
				{
					if (canBreakBefore)
						lastBreak = index;

					x += width;
					index++;
					continue;
				}

				if (index > first)
				{
					if (canBreakBefore)
						return index;

					if (lastBreak > first)
						return lastBreak;
				}

				// The word that starts the line does not fit: break inside it.
				if (this.SplitToFit(index, this._right - x, index == first))
					return index + 1;

				return index == first ? index + 1 : index;
			}

			return index;
		}

		#endregion //FindLineEnd

		#region SplitToFit

		/// <summary>
		/// Splits the text content at the index so that its first part fits the available width (at least one character when it
		/// starts the line). Returns false when it cannot be split.
		/// </summary>
		private bool SplitToFit(int index, double available, bool startsLine)
		{
			RichTextLineContent content = this._contents[index];
			if (content.ContentType != RichTextLineContentType.Text || content.IsInListNumberGroup || content.Text.Length < 2)
				return false;

			string text = content.Text;
			int low = 0;
			int high = text.Length - 1;
			while (low < high)
			{
				int middle = (low + high + 1) / 2;
				if (content.Font.MeasureWidth(text.Substring(0, middle)) <= available + Epsilon)
					low = middle;
				else
					high = middle - 1;
			}

			if (low == 0)
			{
				if (startsLine == false)
					return false;

				low = 1;
			}

			RichTextLineContent firstPart;
			RichTextLineContent rest;
			content.SplitText(low, out firstPart, out rest);
			this._contents[index] = firstPart;
			this._contents.Insert(index + 1, rest);
			return true;
		}

		#endregion //SplitToFit

		#region CreateLine

		private RichTextLine CreateLine(int first, int end, double start, bool hasPrefix, double listTextStart)
		{
			List<RichTextLineContent> contents = this._contents.GetRange(first, end - first);

			double x = start;
			foreach (RichTextLineContent content in contents)
			{
				content.X = x;
				content.IsJustifiedValue = false;

				if (content.IsTab)
					content.ContentWidthValue = this.GetTabWidth(content, x, listTextStart);

				x += content.OverallWidthValue;
			}

			this.AlignContents(contents);

			return new RichTextLine(contents, hasPrefix ? this._paragraph.PrefixOffsetCount : 0);
		}

		#endregion //CreateLine

		#region AlignContents

		private void AlignContents(List<RichTextLineContent> contents)
		{
			if (double.IsInfinity(this._right))
				return;

			// The right edge of the visible content: without the break or mark at the end and the spaces before it.
			int lastVisible = contents.Count - 1;
			if (contents[lastVisible].IsNewLineOrParagraphMark)
				lastVisible--;

			// A line with only a break or the mark aligns that (the caret of an empty line follows the alignment).
			double extra = this._right - RichTextLine.GetTextRight(contents);

			if (extra <= Epsilon)
				return;

			switch (this._settings.ParagraphAlignment ?? ParagraphAlignment.Left)
			{
				case ParagraphAlignment.Center:
					ShiftContents(contents, extra / 2);
					break;

				case ParagraphAlignment.Right:
					ShiftContents(contents, extra);
					break;

				case ParagraphAlignment.Justify:
					if (contents[contents.Count - 1].IsNewLineOrParagraphMark == false)
						JustifyContents(contents, lastVisible, extra);
					break;
			}
		}

		private static void ShiftContents(List<RichTextLineContent> contents, double shift)
		{
			foreach (RichTextLineContent content in contents)
				content.X += shift;
		}

		private static void JustifyContents(List<RichTextLineContent> contents, int lastVisible, double extra)
		{
			// Only the spaces after the last tab are widened.
			int firstJustified = 0;
			for (int i = 0; i < lastVisible; i++)
			{
				if (contents[i].IsTab)
					firstJustified = i + 1;
			}

			int spaceCount = 0;
			for (int i = firstJustified; i < lastVisible; i++)
			{
				if (contents[i].ContentType == RichTextLineContentType.Text && contents[i].IsInListNumberGroup == false)
					spaceCount += contents[i].TrailingSpaces;
			}

			if (spaceCount == 0)
				return;

			double perSpace = extra / spaceCount;
			double shift = 0;
			for (int i = 0; i < contents.Count; i++)
			{
				RichTextLineContent content = contents[i];
				content.X += shift;
				content.IsJustifiedValue = true;

				if (i >= firstJustified && i < lastVisible && content.ContentType == RichTextLineContentType.Text && content.TrailingSpaces > 0 && content.IsInListNumberGroup == false)
				{
					double added = perSpace * content.TrailingSpaces;
					content.TrailingSpaceWidthValue += added;
					shift += added;
				}
			}
		}

		#endregion //AlignContents

		#region GetTabWidth

		private double GetTabWidth(RichTextLineContent tab, double x, double listTextStart)
		{
			if (tab.IsInListNumberGroup && listTextStart > x + 1)
				return listTextStart - x;

			double stop;
			if (x < this._leftIndent - 1)
				stop = this._leftIndent;
			else
				stop = this._leftIndent + (System.Math.Floor((x - this._leftIndent + 1) / TabInterval) + 1) * TabInterval;

			return stop - x;
		}

		#endregion //GetTabWidth

		#endregion //Private Methods

		#endregion //Methods
	}
}
