// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The layout of a paragraph: a block of lines. The block spans the width available to the paragraph; its content starts after
	/// the spacing before and ends before the spacing after. Line contents are positioned relative to the block's left edge (indents
	/// included), lines relative to the content top (<see cref="OverallOffsetY"/> and <see cref="BlockLayoutNodeBase.ContentOverallOffsetY"/>
	/// both give it, so the spacing before lies above the first line's offset).
	/// </summary>
	public class ParagraphLayoutNode : BlockLayoutNodeBase, ILayoutNodeWithLines
	{
		#region Member Variables

		private List<RichTextLine> _lines = new List<RichTextLine>();
		private ParagraphSettings _settings = new ParagraphSettings();
		private double _spacingBefore;
		private double _spacingAfter;
		private double _contentHeight;

		#endregion //Member Variables

		#region Constructor

		internal ParagraphLayoutNode(LayoutManagerBase layoutManager, ParagraphNode paragraph)
			: base(layoutManager, paragraph)
		{
		}

		#endregion //Constructor

		#region Properties

		#region Public Properties

		/// <summary>
		/// Returns the left edge of the paragraph relative to the content left of the block that contains it.
		/// </summary>
		public Extent RelativeOffsetX
		{
			get
			{
				ILayoutBlock parent = this.ParentBlock;
				return Extent.FromLogicalPixels(this.Left - (parent != null ? parent.ContentOverallOffsetX.LogicalPixels : 0));
			}
		}

		/// <summary>
		/// Returns the paragraph settings the layout used (every value that has a default is set).
		/// </summary>
		public ParagraphSettings SettingsResolved
		{
			get { return this._settings; }
		}

		/// <summary>
		/// Returns the top of the paragraph's first line (after the spacing before), from which its lines' offsets count.
		/// </summary>
		public override Extent OverallOffsetY
		{
			get { return Extent.FromLogicalPixels(this.ContentTop); }
		}

		/// <summary>
		/// Returns the borders of the paragraph, or null.
		/// </summary>
		public override BlockNodeBorders Borders
		{
			get { return this._settings.Borders; }
		}

		/// <summary>
		/// Returns the shading of the paragraph, or null.
		/// </summary>
		public override Shading? Shading
		{
			get { return this._settings.Shading; }
		}

		/// <summary>
		/// Returns the number of lines.
		/// </summary>
		public override int LineCount
		{
			get { return this._lines.Count; }
		}

		#endregion //Public Properties

		#region Internal Properties

		/// <summary>The document offset of the paragraph (its list prefix) when it was laid out.</summary>
		internal int StartOffset { get; private set; }

		/// <summary>The document offset after the paragraph mark when it was laid out.</summary>
		internal int EndOffset { get; private set; }

		/// <summary>The lines of the last layout pass.</summary>
		internal List<RichTextLine> Lines
		{
			get { return this._lines; }
		}

		/// <summary>The top of the first line in layout coordinates.</summary>
		internal override double ContentTop
		{
			get { return this.Top + this._spacingBefore; }
		}

		/// <summary>The bottom of the last line in layout coordinates.</summary>
		internal double ContentBottom
		{
			get { return this.ContentTop + this._contentHeight; }
		}

		/// <summary>The right edge of the widest line in layout coordinates.</summary>
		internal double LinesRight { get; private set; }

		#endregion //Internal Properties

		#endregion //Properties

		#region Methods

		#region Public Methods

		/// <summary>
		/// Returns the index of the line, or -1 when it is not a line of this paragraph.
		/// </summary>
		public int GetIndexOfLine(IRichTextLine line)
		{
			RichTextLine richTextLine = line as RichTextLine;
			return richTextLine != null ? this._lines.IndexOf(richTextLine) : -1;
		}

		/// <summary>
		/// Returns the line at the index, or null when the index is out of range.
		/// </summary>
		public IRichTextLine GetLineAtIndex(int index)
		{
			return index >= 0 && index < this._lines.Count ? this._lines[index] : null;
		}

		/// <summary>
		/// Returns the number of document offsets in the line.
		/// </summary>
		/// <param name="line">A line of this paragraph.</param>
		/// <param name="includeListNumbers">True to count the list prefix of the first line.</param>
		/// <param name="includeNewLine">True to count the line break or paragraph mark that ends the line.</param>
		public int GetDocumentOffsetCountOfLine(IRichTextLine line, bool includeListNumbers, bool includeNewLine)
		{
			RichTextLine richTextLine = line as RichTextLine;
			return richTextLine != null ? richTextLine.GetOffsetCount(includeListNumbers, includeNewLine) : 0;
		}

		#endregion //Public Methods

		#region Internal Methods

		/// <summary>
		/// Lays the paragraph out in the given width and returns its height.
		/// </summary>
		internal double Layout(ParagraphNode paragraph, double left, double top, double width, LayoutNodeBase parentNode, int startOffset)
		{
			this.ParentNode = parentNode;
			this._settings = paragraph.SettingsResolved;
			this._spacingBefore = GetNonNegative(this._settings.SpacingBefore);
			this._spacingAfter = GetNonNegative(this._settings.SpacingAfter);
			this.StartOffset = startOffset;
			this.EndOffset = startOffset + paragraph.AggregateOffsetCount;

			this.ChildNodesInternal.Clear();
			this._lines = new ParagraphLineBuilder(this.LayoutManager, paragraph, this._settings, this.ChildNodesInternal).Build(width, this);

			this._contentHeight = 0;
			double linesWidth = 0;
			foreach (RichTextLine line in this._lines)
			{
				this._contentHeight += line.Height;
				linesWidth = System.Math.Max(linesWidth, line.Right);
			}

			this.Left = left;
			this.Top = top;
			this.Width = double.IsInfinity(width) ? linesWidth : width;
			this.Height = this._spacingBefore + this._contentHeight + this._spacingAfter;
			this.LinesRight = left + linesWidth;

			return this.Height;
		}

		/// <summary>
		/// Returns the line that shows the offset (relative to the paragraph start). At the boundary of two lines of a wrapped
		/// paragraph the offset belongs to the second line unless <paramref name="preferLineEnd"/> is true.
		/// </summary>
		internal RichTextLine GetLineAtRelativeOffset(int relativeOffset, bool preferLineEnd)
		{
			int count = this._lines.Count;
			if (count == 0)
				return null;

			for (int i = 0; i < count; i++)
			{
				RichTextLine line = this._lines[i];
				if (relativeOffset < line.EndOffset)
				{
					if (preferLineEnd && i > 0 && relativeOffset == line.StartOffset && this._lines[i - 1].EndsWithNewLine == false)
						return this._lines[i - 1];

					return line;
				}
			}

			return this._lines[count - 1];
		}

		/// <summary>
		/// Returns the line at the layout y position, the first or last line when the position is above or below them.
		/// </summary>
		internal RichTextLine GetLineAtY(double y)
		{
			double relativeY = y - this.ContentTop;
			RichTextLine result = null;

			foreach (RichTextLine line in this._lines)
			{
				result = line;
				if (relativeY < line.Bottom)
					break;
			}

			return result;
		}

		/// <summary>
		/// Returns the current document offset of the paragraph start, or null when the paragraph left the document.
		/// </summary>
		internal int? GetCurrentStartOffset()
		{
			NodeBase node = this.DocumentNode;
			if (node == null)
				return null;

			return node.GetDocumentOffset();
		}

		#endregion //Internal Methods

		#region Private Methods

		private static double GetNonNegative(Extent? extent)
		{
			return extent != null ? System.Math.Max(0, extent.Value.LogicalPixels) : 0;
		}

		#endregion //Private Methods

		#endregion //Methods

		#region Block Overrides

		/// <summary>The paragraph's lines less its left indent: the rectangle of its borders and shading.</summary>
		internal override Rect DecorationRect
		{
			get
			{
				double indent = this._settings.LeftIndent != null ? System.Math.Max(0, this._settings.LeftIndent.Value.LogicalPixels) : 0;
				indent = System.Math.Min(indent, System.Math.Max(0, this.Width));
				return new Rect(this.Left + indent, this.ContentTop, System.Math.Max(0, this.Width - indent), this._contentHeight);
			}
		}

		/// <summary>
		/// Returns the line that holds the document offset (the second line at the boundary of two wrapped lines), or null.
		/// </summary>
		public override IRichTextLine GetLineAtDocumentOffset(int documentOffset)
		{
			int? start = this.GetCurrentStartOffset();
			if (start == null)
				return null;

			int relativeOffset = documentOffset - start.Value;
			if (relativeOffset < 0 || relativeOffset >= this.DocumentNode.AggregateOffsetCount)
				return null;

			return this.GetLineAtRelativeOffset(relativeOffset, false);
		}

		/// <summary>
		/// Returns the rectangle of a line of the paragraph in layout coordinates, from its first content after the list number
		/// to its last content (the paragraph mark only when <paramref name="includeParagraphMark"/> is true).
		/// </summary>
		public override Rect? GetLineBounds(IRichTextLine line, bool includeParagraphMark)
		{
			RichTextLine richTextLine = line as RichTextLine;
			if (richTextLine == null || this._lines.Contains(richTextLine) == false)
				return null;

			double left = richTextLine.Left;
			double right = System.Math.Max(left, richTextLine.GetRight(includeParagraphMark));
			return new Rect(this.Left + left, this.ContentTop + richTextLine.Top, right - left, richTextLine.Height);
		}

		/// <summary>
		/// Returns the lines that intersect the view port vertically.
		/// </summary>
		public override IEnumerable<IRichTextLine> GetLines(Rect viewPort)
		{
			double contentTop = this.ContentTop;
			return this._lines.Where(line => viewPort.IsEmpty == false && contentTop + line.Bottom >= viewPort.Top && contentTop + line.Top <= viewPort.Bottom);
		}

		#endregion //Block Overrides

		#region ILayoutNodeWithLines Members

		int? ILayoutNodeWithLines.GetDocumentOffsetOfLine(IRichTextLine line, bool includeListNumbers)
		{
			RichTextLine richTextLine = line as RichTextLine;
			int? start = this.GetCurrentStartOffset();
			if (richTextLine == null || start == null || this._lines.Contains(richTextLine) == false)
				return null;

			return start.Value + richTextLine.StartOffset + (includeListNumbers ? 0 : richTextLine.PrefixOffsetCount);
		}

		Extent ILayoutNodeWithLines.GetExtraSpacingAtTop(IRichTextLine line)
		{
			return Extent.FromLogicalPixels(this._lines.Count > 0 && ReferenceEquals(line, this._lines[0]) ? this._spacingBefore : 0);
		}

		Extent ILayoutNodeWithLines.GetExtraSpacingAtBottom(IRichTextLine line)
		{
			return Extent.FromLogicalPixels(this._lines.Count > 0 && ReferenceEquals(line, this._lines[this._lines.Count - 1]) ? this._spacingAfter : 0);
		}

		#endregion //ILayoutNodeWithLines Members
	}
}
