// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A rectangular block of a layout: a paragraph, a table, a table row, a table cell or a cell's border block.
	/// All offsets and rectangles are in layout coordinates (logical pixels from the top left of the layout).
	/// </summary>
	public interface ILayoutBlock
	{
		/// <summary>Returns the block that contains this one, or null for a top-level block.</summary>
		ILayoutBlock ParentBlock { get; }

		/// <summary>Returns the left edge of the block.</summary>
		Extent OverallOffsetX { get; }

		/// <summary>Returns the top edge of the block.</summary>
		Extent OverallOffsetY { get; }

		/// <summary>Returns the left edge of the block's content; line content offsets are relative to it.</summary>
		Extent ContentOverallOffsetX { get; }

		/// <summary>Returns the top edge of the block's content; line offsets are relative to it.</summary>
		Extent ContentOverallOffsetY { get; }

		/// <summary>Returns the rectangle of the whole block.</summary>
		Rect? OverallRect { get; }

		/// <summary>Returns the rectangle along which the block's borders are drawn.</summary>
		Rect? BorderRect { get; }

		/// <summary>Returns the rectangle filled with the block's shading.</summary>
		Rect? ShadingRect { get; }

		/// <summary>Returns the borders of the block, or null.</summary>
		BlockNodeBorders Borders { get; }

		/// <summary>Returns the shading of the block, or null.</summary>
		Shading? Shading { get; }

		/// <summary>Returns true when the block's content is clipped to its rectangle by a separate host.</summary>
		bool IsContentClipped { get; }

		/// <summary>Returns true for a drop cap block.</summary>
		bool IsDropCap { get; }

		/// <summary>Returns true when the block contains other blocks.</summary>
		bool HasChildBlocks { get; }

		/// <summary>Returns the number of lines of the block itself.</summary>
		int LineCount { get; }

		/// <summary>Returns the line of this block that holds the document offset, or null.</summary>
		IRichTextLine GetLineAtDocumentOffset(int documentOffset);

		/// <summary>
		/// Returns the rectangle of a line of this block in layout coordinates, from its first to its last content item.
		/// </summary>
		/// <param name="line">A line of this block.</param>
		/// <param name="includeParagraphMark">True to include the paragraph mark at the end of a paragraph's last line.</param>
		Rect? GetLineBounds(IRichTextLine line, bool includeParagraphMark);

		/// <summary>Returns the lines of this block that intersect the view port vertically.</summary>
		IEnumerable<IRichTextLine> GetLines(Rect viewPort);

		/// <summary>Returns the child blocks that intersect the view port vertically.</summary>
		IEnumerable<ILayoutBlock> GetChildBlocksInViewPort(Rect viewPort);
	}
}
