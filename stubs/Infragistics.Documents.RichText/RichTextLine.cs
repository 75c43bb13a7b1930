// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A line of a paragraph: its content items in left to right order, its vertical metrics and the range of document offsets it
	/// covers (relative to the start of the paragraph). Enumerating it gives its content items.
	/// </summary>
	internal sealed class RichTextLine : IRichTextLine
	{
		#region Member Variables

		private readonly List<RichTextLineContent> _contents;

		#endregion //Member Variables

		#region Constructor

		internal RichTextLine(List<RichTextLineContent> contents, int prefixOffsetCount)
		{
			this._contents = contents;
			this.PrefixOffsetCount = prefixOffsetCount;

			RichTextLineContent first = contents[0];
			RichTextLineContent last = contents[contents.Count - 1];
			this.StartOffset = first.StartOffset;
			this.EndOffset = last.EndOffset;
			this.EndsWithNewLine = last.IsNewLine;
			this.EndsWithParagraphMark = last.IsParagraphMark;

			double ascent = 0;
			double descent = 0;
			foreach (RichTextLineContent content in contents)
			{
				if (content.Ascent > ascent)
					ascent = content.Ascent;

				if (content.Descent > descent)
					descent = content.Descent;

				if (content.Right > this.Right)
					this.Right = content.Right;

				if (content.IsInListNumberGroup == false && content.IsParagraphMark == false)
					this.HasContent = true;
			}

			foreach (RichTextLineContent content in contents)
				content.Y = ascent - content.Ascent;

			this.Baseline = ascent;
			this.Height = ascent + descent;
		}

		#endregion //Constructor

		#region Properties

		#region IRichTextLine Members

		public Extent RelativeOffsetY
		{
			get { return Extent.FromLogicalPixels(this.Top); }
		}

		public Extent OverallHeight
		{
			get { return Extent.FromLogicalPixels(this.Height); }
		}

		public Extent ContentHeight
		{
			get { return Extent.FromLogicalPixels(this.Height); }
		}

		public Extent Width
		{
			get { return Extent.FromLogicalPixels(this.Right); }
		}

		public bool HasContent { get; private set; }

		public RichTextLineContent this[int index]
		{
			get { return this._contents[index]; }
		}

		#endregion //IRichTextLine Members

		/// <summary>The top of the line relative to the content top of its paragraph.</summary>
		internal double Top { get; set; }

		/// <summary>The height of the line (tallest ascent plus deepest descent).</summary>
		internal double Height { get; private set; }

		/// <summary>The bottom of the line relative to the content top of its paragraph.</summary>
		internal double Bottom
		{
			get { return this.Top + this.Height; }
		}

		/// <summary>The distance from the top of the line to its baseline.</summary>
		internal double Baseline { get; private set; }

		/// <summary>The right edge of the last content item, relative to the content left of the paragraph.</summary>
		internal double Right { get; private set; }

		/// <summary>The offset of the line's first position relative to the paragraph start (the list prefix included).</summary>
		internal int StartOffset { get; private set; }

		/// <summary>The offset after the line's last position relative to the paragraph start (its break or mark included).</summary>
		internal int EndOffset { get; private set; }

		/// <summary>The number of list prefix offsets at the start of the line (only on a list paragraph's first line).</summary>
		internal int PrefixOffsetCount { get; private set; }

		/// <summary>True when the line ends with a line break.</summary>
		internal bool EndsWithNewLine { get; private set; }

		/// <summary>True when the line ends with the paragraph mark.</summary>
		internal bool EndsWithParagraphMark { get; private set; }

		/// <summary>The left edge of the line's first content after the list number group.</summary>
		internal double Left
		{
			get
			{
				foreach (RichTextLineContent content in this._contents)
				{
					if (content.IsInListNumberGroup == false)
						return content.X;
				}

				return this._contents[0].X;
			}
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns the number of document offsets in the line.
		/// </summary>
		internal int GetOffsetCount(bool includeListNumbers, bool includeNewLine)
		{
			int count = this.EndOffset - this.StartOffset;

			if (includeListNumbers == false)
				count -= this.PrefixOffsetCount;

			if (includeNewLine == false && (this.EndsWithNewLine || this.EndsWithParagraphMark))
				count--;

			return count;
		}

		/// <summary>
		/// Returns the right edge of the visible content of a line's items: without the break or mark at the end and the spaces before it.
		/// </summary>
		internal static double GetTextRight(IList<RichTextLineContent> contents)
		{
			int lastVisible = contents.Count - 1;
			if (contents[lastVisible].IsNewLineOrParagraphMark)
				lastVisible--;

			// A line with only a break or the mark ends where that starts.
			RichTextLineContent last = lastVisible >= 0 ? contents[lastVisible] : null;
			return last == null ? contents[0].X : last.ContentType == RichTextLineContentType.Text ? last.X + last.ContentWidthValue : last.Right;
		}

		/// <summary>
		/// Returns the right edge of the line's content, with or without the paragraph mark at its end.
		/// </summary>
		internal double GetRight(bool includeParagraphMark)
		{
			if (includeParagraphMark || this.EndsWithParagraphMark == false)
				return this.Right;

			return this._contents[this._contents.Count - 1].X;
		}

		/// <summary>
		/// Returns the x position (relative to the paragraph's content left) of the position before the offset (relative to the
		/// paragraph start); an offset at the end of the line gives the line's right edge.
		/// </summary>
		internal double GetOffsetX(int relativeOffset)
		{
			foreach (RichTextLineContent content in this._contents)
			{
				if (content.OffsetCount > 0 && relativeOffset < content.EndOffset)
					return content.X + content.GetOffsetX(relativeOffset - content.StartOffset);
			}

			return this.Right;
		}

		/// <summary>
		/// Returns the content that holds the offset (relative to the paragraph start), or the last content.
		/// </summary>
		internal RichTextLineContent GetContentAtOffset(int relativeOffset)
		{
			foreach (RichTextLineContent content in this._contents)
			{
				if (content.OffsetCount > 0 && relativeOffset < content.EndOffset)
					return content;
			}

			return this._contents[this._contents.Count - 1];
		}

		/// <summary>
		/// Returns the content under the x position (relative to the paragraph's content left), or null.
		/// </summary>
		internal RichTextLineContent GetContentAtX(double x)
		{
			foreach (RichTextLineContent content in this._contents)
			{
				if (x >= content.X && x < content.Right)
					return content;
			}

			return null;
		}

		/// <summary>
		/// Returns the offset (relative to the paragraph start) nearest to the x position (relative to the paragraph's content left).
		/// </summary>
		/// <param name="x">The x position.</param>
		/// <param name="includeListNumbers">True to allow the list prefix offset.</param>
		/// <param name="includeParagraphMarks">True to allow the offset after the paragraph mark.</param>
		internal int GetOffsetFromX(double x, bool includeListNumbers, bool includeParagraphMarks)
		{
			int minOffset = this.StartOffset + (includeListNumbers ? 0 : this.PrefixOffsetCount);
			int maxOffset;

			if (this.EndsWithParagraphMark)
				maxOffset = this.EndOffset - (includeParagraphMarks ? 0 : 1);
			else
				maxOffset = this.EndOffset - 1;

			maxOffset = System.Math.Max(minOffset, maxOffset);

			int result = maxOffset;
			double bestDistance = double.MaxValue;

			foreach (RichTextLineContent content in this._contents)
			{
				if (content.OffsetCount == 0)
					continue;

				int index = content.GetIndexFromOffsetX(x - content.X);
				int offset = System.Math.Max(minOffset, System.Math.Min(maxOffset, content.StartOffset + index));
				double distance = System.Math.Abs(this.GetOffsetX(offset) - x);

				if (distance < bestDistance)
				{
					bestDistance = distance;
					result = offset;
				}

				if (x < content.Right)
					break;
			}

			return result;
		}

		#endregion //Methods

		#region IEnumerable Members

		public IEnumerator<RichTextLineContent> GetEnumerator()
		{
			return this._contents.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this._contents.GetEnumerator();
		}

		#endregion //IEnumerable Members
	}
}
