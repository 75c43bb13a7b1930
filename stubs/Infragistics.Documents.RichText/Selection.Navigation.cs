// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Infragistics.Documents.RichText
{
	public partial class Selection
	{
		#region Nested Types

		// Kinds of characters for word navigation; Break (paragraph, cell and row marks, line breaks) and Object (images)
		// count as one unit each.
		private enum CharacterKind
		{
			Word,
			Space,
			Punctuation,
			Break,
			Object
		}

		// One laid out line of a paragraph, with its offsets and its place in layout coordinates.
		private struct LineInfo
		{
			internal ParagraphLayoutNode Paragraph;
			internal int Index;
			internal int Start;         // the first offset of the line's content (after a list prefix)
			internal int End;           // the offset after the content, at the line break or paragraph mark if the line has one
			internal bool IsWrapped;    // the line ends without a break, so End is also the start of the next line
			internal double Top;
			internal double Height;
		}

		#endregion //Nested Types

		#region Public Methods

		#region Move...

		/// <summary>
		/// Moves the caret to the line below, keeping the owner's preferred horizontal position.
		/// </summary>
		public void MoveDown()
		{
			this.MoveToAdjacentLine(true, false);
		}

		/// <summary>
		/// Moves the caret to the line above, keeping the owner's preferred horizontal position.
		/// </summary>
		public void MoveUp()
		{
			this.MoveToAdjacentLine(false, false);
		}

		/// <summary>
		/// Moves the caret to the next position (or to the end of a selection, collapsing it).
		/// </summary>
		public void MoveToNextCharacter()
		{
			if (this._document == null)
				return;

			int target = this.HasSelectedContent ? this.End : this.GetNextCaretOffset(this.ActiveOffset);
			this.NavigateTo(target, false, true, false, false);
		}

		/// <summary>
		/// Moves the caret to the previous position (or to the start of a selection, collapsing it).
		/// </summary>
		public void MoveToPreviousCharacter()
		{
			if (this._document == null)
				return;

			int target = this.HasSelectedContent ? this.Start : this.GetPreviousCaretOffset(this.ActiveOffset);
			this.NavigateTo(target, false, true, false, false);
		}

		/// <summary>
		/// Moves the caret to the start of the next word.
		/// </summary>
		public void MoveToNextWord()
		{
			if (this._document != null)
				this.NavigateTo(this.GetNextWordOffset(this.ActiveOffset), false, true, false, false);
		}

		/// <summary>
		/// Moves the caret to the start of the current or previous word.
		/// </summary>
		public void MoveToPreviousWord()
		{
			if (this._document != null)
				this.NavigateTo(this.GetPreviousWordOffset(this.ActiveOffset), false, true, false, false);
		}

		/// <summary>
		/// Moves the caret to the start of its line.
		/// </summary>
		public void MoveToStartOfLine()
		{
			this.MoveToLineEdge(true, false);
		}

		/// <summary>
		/// Moves the caret to the end of its line (before a line break or paragraph mark).
		/// </summary>
		public void MoveToEndOfLine()
		{
			this.MoveToLineEdge(false, false);
		}

		/// <summary>
		/// Moves the caret to the start of the document.
		/// </summary>
		public void MoveToStartOfDocument()
		{
			if (this._document != null)
				this.NavigateTo(this.SnapToCaretOffset(0), false, true, true, false);
		}

		/// <summary>
		/// Moves the caret to the end of the document (before its final paragraph mark).
		/// </summary>
		public void MoveToEndOfDocument()
		{
			if (this._document != null)
				this.NavigateTo(this.SnapToCaretOffset(this.DocumentLength - 1), false, true, false, true);
		}

		#endregion //Move...

		#region Select...

		/// <summary>
		/// Extends the selection to the line below.
		/// </summary>
		public void SelectDown()
		{
			this.MoveToAdjacentLine(true, true);
		}

		/// <summary>
		/// Extends the selection to the line above.
		/// </summary>
		public void SelectUp()
		{
			this.MoveToAdjacentLine(false, true);
		}

		/// <summary>
		/// Extends the selection by one position forward.
		/// </summary>
		public void SelectNextCharacter()
		{
			if (this._document != null)
				this.NavigateTo(this.GetNextCaretOffset(this.ActiveOffset), true, true, false, false);
		}

		/// <summary>
		/// Extends the selection by one position backward.
		/// </summary>
		public void SelectPreviousCharacter()
		{
			if (this._document != null)
				this.NavigateTo(this.GetPreviousCaretOffset(this.ActiveOffset), true, true, false, false);
		}

		/// <summary>
		/// Extends the selection to the start of the next word.
		/// </summary>
		public void SelectNextWord()
		{
			if (this._document != null)
				this.NavigateTo(this.GetNextWordOffset(this.ActiveOffset), true, true, false, false);
		}

		/// <summary>
		/// Extends the selection to the start of the current or previous word.
		/// </summary>
		public void SelectPreviousWord()
		{
			if (this._document != null)
				this.NavigateTo(this.GetPreviousWordOffset(this.ActiveOffset), true, true, false, false);
		}

		/// <summary>
		/// Extends the selection to the start of the caret's line.
		/// </summary>
		public void SelectToStartOfLine()
		{
			this.MoveToLineEdge(true, true);
		}

		/// <summary>
		/// Extends the selection to the end of the caret's line.
		/// </summary>
		public void SelectToEndOfLine()
		{
			this.MoveToLineEdge(false, true);
		}

		/// <summary>
		/// Extends the selection to the start of the document.
		/// </summary>
		public void SelectToStartOfDocument()
		{
			if (this._document != null)
				this.NavigateTo(0, true, true, true, false);
		}

		/// <summary>
		/// Extends the selection to the end of the document (before its final paragraph mark).
		/// </summary>
		public void SelectToEndOfDocument()
		{
			if (this._document != null)
				this.NavigateTo(Math.Max(0, this.DocumentLength - 1), true, true, false, true);
		}

		#endregion //Select...

		#region ExtendSelectionToIncludeEntireLineIfNecessary

		/// <summary>
		/// When a selection made forward across paragraphs ends at a paragraph mark, extends it over that mark so that its last line is selected entirely.
		/// </summary>
		/// <param name="isSelectingForward">True when the selection is being extended forward (the mouse moved right or down).</param>
		public void ExtendSelectionToIncludeEntireLineIfNecessary(bool isSelectingForward)
		{
			if (this._document == null || isSelectingForward == false)
				return;

			this.EnsureCurrent();
			int start = this._range.Start;
			int end = this._range.End;

			if (end <= start || this._isSelectionInverted || end >= this.DocumentLength - 1 ||
				this._document.GetTextInSpan(new DocumentSpan(end, 1)) != "\r")
				return;

			ParagraphNode startParagraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(start);
			ParagraphNode endParagraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(end);
			if (startParagraph == null || startParagraph == endParagraph)
				return;

			this.SetMainRange(start, end + 1, false);
			this.RaiseChanges();
		}

		#endregion //ExtendSelectionToIncludeEntireLineIfNecessary

		#region SelectCurrentWord

		/// <summary>
		/// Selects the word (or run of spaces or punctuation) at the start of the main range, with the spaces after a word.
		/// </summary>
		public void SelectCurrentWord()
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			int offset = this._range.Start;
			ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			if (paragraph == null)
				return;

			int contentStart = paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount;
			int markOffset = paragraph.GetDocumentOffset() + paragraph.AggregateOffsetCount - 1;
			if (markOffset <= contentStart)
				return;

			string text = this._document.GetTextInSpan(new DocumentSpan(contentStart, markOffset - contentStart));
			int index = Math.Max(0, Math.Min(offset - contentStart, text.Length - 1));
			CharacterKind kind = GetCharacterKind(text[index]);
			int start = index;
			int end = index + 1;

			if (kind != CharacterKind.Break && kind != CharacterKind.Object)
			{
				while (start > 0 && GetCharacterKind(text[start - 1]) == kind)
					start--;

				while (end < text.Length && GetCharacterKind(text[end]) == kind)
					end++;
			}

			if (kind != CharacterKind.Space)
			{
				while (end < text.Length && GetCharacterKind(text[end]) == CharacterKind.Space)
					end++;
			}

			this.ClearListIndicators();
			if (this._isCellSelection)
				this.ClearExtraRanges();

			this._selectionAnchorOffset = null;
			this.SetMainRange(contentStart + start, contentStart + end, false);
			this.RaiseChanges();
		}

		#endregion //SelectCurrentWord

		#endregion //Public Methods

		#region Private Methods

		#region GetCharacterKind

		private static CharacterKind GetCharacterKind(char c)
		{
			switch (c)
			{
				case NodeBase.ParagraphMarkCharacter:
				case '\n':
				case NodeBase.CellMarkCharacter:
					return CharacterKind.Break;
				case NodeBase.ObjectCharacter:
					return CharacterKind.Object;
			}

			if (char.IsWhiteSpace(c))
				return CharacterKind.Space;

			if (char.IsLetterOrDigit(c) || c == '_')
				return CharacterKind.Word;

			return CharacterKind.Punctuation;
		}

		#endregion //GetCharacterKind

		#region GetDistance

		// The vertical distance from y to the line (0 when y lies within it).
		private static double GetDistance(LineInfo line, double y)
		{
			if (y < line.Top)
				return line.Top - y;

			return Math.Max(0, y - (line.Top + line.Height));
		}

		#endregion //GetDistance

		#region GetLines

		private List<LineInfo> GetLines(ParagraphLayoutNode paragraph)
		{
			List<LineInfo> lines = new List<LineInfo>();
			NodeBase node = paragraph.DocumentNode;
			if (node == null)
				return lines;

			int start = node.GetDocumentOffset() + node.PrefixOffsetCount;
			double contentTop = paragraph.ContentOverallOffsetY.LogicalPixels;
			int lineCount = paragraph.LineCount;

			for (int i = 0; i < lineCount; i++)
			{
				IRichTextLine line = paragraph.GetLineAtIndex(i);
				if (line == null)
					break;

				int count = paragraph.GetDocumentOffsetCountOfLine(line, false, false);
				int countWithBreak = paragraph.GetDocumentOffsetCountOfLine(line, false, true);

				lines.Add(new LineInfo
				{
					Paragraph = paragraph,
					Index = i,
					Start = start,
					End = start + count,
					IsWrapped = countWithBreak == count && i < lineCount - 1,
					Top = contentTop + line.RelativeOffsetY.LogicalPixels,
					Height = line.OverallHeight.LogicalPixels
				});

				start += countWithBreak;
			}

			return lines;
		}

		#endregion //GetLines

		#region GetNextCaretOffset / GetPreviousCaretOffset

		// The next offset after the given one where the caret can be (skipping list prefixes, row marks and the end of the document).
		private int GetNextCaretOffset(int offset)
		{
			int length = this.DocumentLength;
			for (int i = Math.Max(0, offset + 1); i < length; i++)
			{
				if (this.IsCaretOffset(i))
					return i;
			}

			return this.SnapToCaretOffset(offset);
		}

		private int GetPreviousCaretOffset(int offset)
		{
			for (int i = Math.Min(offset - 1, this.DocumentLength - 1); i >= 0; i--)
			{
				if (this.IsCaretOffset(i))
					return i;
			}

			return this.SnapToCaretOffset(offset);
		}

		#endregion //GetNextCaretOffset / GetPreviousCaretOffset

		#region GetNextWordOffset / GetPreviousWordOffset

		// The start of the next word: the rest of the current word (or punctuation) and the spaces after it are skipped;
		// a line break or image is one step, and the paragraph mark leads to the next paragraph.
		private int GetNextWordOffset(int offset)
		{
			ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			if (paragraph == null)
				return this.GetNextCaretOffset(offset);

			int markOffset = paragraph.GetDocumentOffset() + paragraph.AggregateOffsetCount - 1;
			if (offset >= markOffset)
				return this.GetNextCaretOffset(offset);

			string text = this._document.GetTextInSpan(new DocumentSpan(offset, markOffset - offset));
			if (text.Length == 0)
				return this.GetNextCaretOffset(offset);

			int index = 0;
			CharacterKind kind = GetCharacterKind(text[0]);
			if (kind == CharacterKind.Break || kind == CharacterKind.Object)
				index = 1;
			else if (kind != CharacterKind.Space)
			{
				while (index < text.Length && GetCharacterKind(text[index]) == kind)
					index++;
			}

			while (index < text.Length && GetCharacterKind(text[index]) == CharacterKind.Space)
				index++;

			return offset + index;
		}

		// The start of the word before the offset (spaces before the offset are skipped first); at the start of a paragraph,
		// the start of the last word of the previous one.
		private int GetPreviousWordOffset(int offset)
		{
			ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			if (paragraph == null)
				return this.GetPreviousCaretOffset(offset);

			int contentStart = paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount;
			if (offset <= contentStart)
			{
				// Into the previous paragraph (the end of its text), then to the start of its last word.
				int previous = this.GetPreviousCaretOffset(offset);
				ParagraphNode previousParagraph = previous < offset ? this._document.GetNodeAtDocumentOffset<ParagraphNode>(previous) : null;
				if (previousParagraph == null || previous <= previousParagraph.GetDocumentOffset() + previousParagraph.PrefixOffsetCount)
					return previous;

				return this.GetPreviousWordOffset(previous);
			}

			string text = this._document.GetTextInSpan(new DocumentSpan(contentStart, offset - contentStart));
			int index = text.Length;

			while (index > 0 && GetCharacterKind(text[index - 1]) == CharacterKind.Space)
				index--;

			if (index > 0)
			{
				CharacterKind kind = GetCharacterKind(text[index - 1]);
				if (kind == CharacterKind.Break || kind == CharacterKind.Object)
					index--;
				else
				{
					while (index > 0 && GetCharacterKind(text[index - 1]) == kind)
						index--;
				}
			}

			return contentStart + index;
		}

		#endregion //GetNextWordOffset / GetPreviousWordOffset

		#region GetPreferredOffsetX

		private double GetPreferredOffsetX(int offset)
		{
			double x = this._owner != null ? this._owner.PreferredCaretOffsetX : double.NaN;
			if (double.IsNaN(x) == false && double.IsInfinity(x) == false)
				return x;

			CaretLayoutInfo? caret = this._layoutManager.GetCaretLayoutFromDocumentOffset(offset, null, LayoutManagerBase.CaretContext.Default);
			return caret != null ? caret.Value.OverallTopLeftCaretPoint.X : 0;
		}

		#endregion //GetPreferredOffsetX

		#region IsCaretOffset

		// True when the caret can be placed at the offset: inside a paragraph but not in its list prefix, or on a row-end mark
		// (so not after the final paragraph mark).
		private bool IsCaretOffset(int offset)
		{
			if (offset < 0 || offset >= this.DocumentLength)
				return false;

			if (this._document.GetNodeAtDocumentOffset(offset) is TableRowNode)
				return true;

			ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			return paragraph != null && offset >= paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount;
		}

		#endregion //IsCaretOffset

		#region MoveToAdjacentLine

		// Moves (or extends) the caret to the line below or above at the owner's preferred horizontal position. With no
		// line there, the caret goes to the end (or start) of its line.
		private void MoveToAdjacentLine(bool down, bool extend)
		{
			if (this._document == null || this._layoutManager == null)
				return;

			int active = this.ActiveOffset;
			LineInfo current;
			if (this.TryGetLineAtOffset(active, out current) == false && this.TryGetCaretLine(active, out current) == false)
				return;

			double x = this.GetPreferredOffsetX(active);
			List<LineInfo> lines = current.Paragraph != null ? this.GetLines(current.Paragraph) : new List<LineInfo>();
			int index = current.Index + (down ? 1 : -1);
			LineInfo target;

			bool found = index >= 0 && index < lines.Count;
			if (found)
				target = lines[index];
			else
				found = this.TryFindLineInOtherParagraph(current, x, down, out target);

			if (found == false)
			{
				int edge = down ? current.End : current.Start;
				this.NavigateTo(edge, extend, false, down == false, down && current.IsWrapped);
				return;
			}

			int? hit = this._layoutManager.GetDocumentOffsetFromLayoutPoint(new Point(x, target.Top + target.Height / 2), false, false);
			int offset = Math.Max(target.Start, Math.Min(target.End, hit ?? target.Start));
			bool atLineStart = offset == target.Start;
			bool atLineEnd = atLineStart == false && offset == target.End && target.IsWrapped;

			this.NavigateTo(offset, extend, false, atLineStart, atLineEnd);
		}

		#endregion //MoveToAdjacentLine

		#region MoveToLineEdge

		private void MoveToLineEdge(bool toStart, bool extend)
		{
			if (this._document == null)
				return;

			int active = this.ActiveOffset;
			int target;
			LineInfo line;

			if (this.TryGetLineAtOffset(active, out line))
				target = toStart ? line.Start : line.End;
			else
			{
				// No layout yet: use the paragraph's content.
				ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(active);
				if (paragraph == null)
					return;

				target = toStart
					? paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount
					: paragraph.GetDocumentOffset() + paragraph.AggregateOffsetCount - 1;
			}

			this.NavigateTo(target, extend, true, toStart, toStart == false);
		}

		#endregion //MoveToLineEdge

		#region NavigateTo

		// Collapses the selection at (or extends it to) the offset, telling the owner before and after.
		private void NavigateTo(int offset, bool extend, bool offsetXUpdated, bool navigatedToStartOfLine, bool navigatedToEndOfLine)
		{
			this.EnsureCurrent();

			if (this._owner != null)
				this._owner.OnSelectionNavigating(this.ActiveOffset);

			if (extend)
				this.ExtendTo(offset);
			else
				this.CollapseTo(offset);

			this.RaiseChanges();

			if (this._owner != null)
				this._owner.OnSelectionNavigated(this.ActiveOffset, offsetXUpdated, navigatedToStartOfLine, navigatedToEndOfLine);
		}

		#endregion //NavigateTo

		#region SnapToCaretOffset

		// The offset itself when the caret can be there, else the nearest such offset after it, else before it.
		private int SnapToCaretOffset(int offset)
		{
			int length = this.DocumentLength;
			if (length < 1)
				return 0;

			offset = Math.Max(0, Math.Min(offset, length - 1));
			if (this.IsCaretOffset(offset))
				return offset;

			for (int i = offset + 1; i < length; i++)
			{
				if (this.IsCaretOffset(i))
					return i;
			}

			for (int i = offset - 1; i >= 0; i--)
			{
				if (this.IsCaretOffset(i))
					return i;
			}

			return offset;
		}

		#endregion //SnapToCaretOffset

		#region TryFindLineInOtherParagraph

		// Looks below (or above) the current line, at the preferred horizontal position, for the nearest line of another
		// paragraph (which may be in another table row, or outside the table).
		private bool TryFindLineInOtherParagraph(LineInfo current, double x, bool down, out LineInfo target)
		{
			target = default(LineInfo);
			const double step = 3;
			double limit = this._layoutManager.LayoutHeight;
			double bottom = current.Top + current.Height;
			NodeBase currentNode = current.Paragraph != null ? current.Paragraph.DocumentNode : null;

			for (double y = down ? bottom + 1 : current.Top - 1; down ? y <= limit : y >= 0; y += down ? step : -step)
			{
				int? hit = this._layoutManager.GetDocumentOffsetFromLayoutPoint(new Point(x, y), false, false);
				if (hit == null)
					continue;

				ParagraphLayoutNode paragraph = this._layoutManager.GetParagraphAtDocumentOffset(hit.Value);
				if (paragraph == null || paragraph.DocumentNode == currentNode)
					continue;

				List<LineInfo> lines = this.GetLines(paragraph);
				if (lines.Count == 0)
					continue;

				LineInfo nearest = lines.OrderBy(l => GetDistance(l, y)).First();
				if (down ? nearest.Top < bottom - 0.5 : nearest.Top + nearest.Height > current.Top + 0.5)
					continue;

				target = nearest;
				return true;
			}

			return false;
		}

		#endregion //TryFindLineInOtherParagraph

		#region TryGetCaretLine

		// A stand-in line for an offset outside paragraphs (a row-end mark): where the caret is shown there.
		private bool TryGetCaretLine(int offset, out LineInfo lineInfo)
		{
			lineInfo = default(LineInfo);
			CaretLayoutInfo? caret = this._layoutManager.GetCaretLayoutFromDocumentOffset(offset, null, LayoutManagerBase.CaretContext.Default);
			if (caret == null)
				return false;

			lineInfo.Index = -1;
			lineInfo.Start = lineInfo.End = offset;
			lineInfo.Top = caret.Value.OverallTopLeftCaretPoint.Y;
			lineInfo.Height = caret.Value.CaretHeight;
			return true;
		}

		#endregion //TryGetCaretLine

		#region TryGetLineAtOffset

		// Finds the line holding the offset. At a wrap the offset ends one line and starts the next: the line nearer the
		// caret as the owner displays it is taken (the later line when that is unknown).
		private bool TryGetLineAtOffset(int offset, out LineInfo lineInfo)
		{
			lineInfo = default(LineInfo);
			ParagraphLayoutNode paragraph = this._layoutManager != null ? this._layoutManager.GetParagraphAtDocumentOffset(offset) : null;
			if (paragraph == null)
				return false;

			List<LineInfo> lines = this.GetLines(paragraph);
			if (lines.Count == 0)
				return false;

			List<LineInfo> candidates = lines.Where(l => l.Start <= offset && offset <= l.End).ToList();
			if (candidates.Count == 0)
			{
				lineInfo = offset < lines[0].Start ? lines[0] : lines[lines.Count - 1];
				return true;
			}

			lineInfo = candidates[candidates.Count - 1];
			double caretY = this._owner != null ? this._owner.CaretOverallOffsetY : double.NaN;
			if (candidates.Count > 1 && double.IsNaN(caretY) == false && double.IsInfinity(caretY) == false &&
				GetDistance(candidates[0], caretY) < GetDistance(lineInfo, caretY))
			{
				lineInfo = candidates[0];
			}

			return true;
		}

		#endregion //TryGetLineAtOffset

		#endregion //Private Methods
	}
}
