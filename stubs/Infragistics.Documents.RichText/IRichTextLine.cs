// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// One laid-out line of a block, made of <see cref="RichTextLineContent"/> items (enumerated left to right).
	/// </summary>
	public interface IRichTextLine : IEnumerable<RichTextLineContent>
	{
		/// <summary>
		/// Returns the top of the line relative to the content top of its block (<see cref="ILayoutBlock.ContentOverallOffsetY"/>).
		/// </summary>
		Extent RelativeOffsetY { get; }

		/// <summary>
		/// Returns the height the line takes in its block.
		/// </summary>
		Extent OverallHeight { get; }

		/// <summary>
		/// Returns the height of the line's content (tallest ascent plus deepest descent).
		/// </summary>
		Extent ContentHeight { get; }

		/// <summary>
		/// Returns the width of the line from the content left of its block (<see cref="ILayoutBlock.ContentOverallOffsetX"/>) to the
		/// right edge of its last content item.
		/// </summary>
		Extent Width { get; }

		/// <summary>
		/// Returns true when the line holds document content other than a list number and the paragraph mark.
		/// </summary>
		bool HasContent { get; }

		/// <summary>
		/// Returns the content item at the given index (in left to right order).
		/// </summary>
		RichTextLineContent this[int index] { get; }
	}
}
