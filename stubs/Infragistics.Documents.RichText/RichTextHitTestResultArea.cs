// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The area of the layout that a point hits. <see cref="LayoutManagerBase.HitTest"/> reports the fine areas (the ones that
	/// choose a mouse cursor: <see cref="ColumnResizeRightSide"/>, <see cref="RowResizeBottomSide"/>, <see cref="SelectCell"/>,
	/// <see cref="SelectColumn"/>, <see cref="SelectRow"/>, <see cref="ResizeRectangle"/>); <see cref="RichTextHitTestInfo.HitTestArea"/>
	/// maps them to the areas the mouse actions use (<see cref="TableGridline"/>, <see cref="FlowRow"/>, <see cref="TableCell"/>,
	/// <see cref="TableColumn"/>, <see cref="TableRow"/>, <see cref="TableResize"/>).
	/// </summary>
	public enum RichTextHitTestResultArea
	{
		/// <summary>Nothing was hit.</summary>
		None,

		/// <summary>The text of a paragraph (or the empty area of a paragraph's block).</summary>
		BelowTextElements,

		/// <summary>The bullet or number of a list paragraph.</summary>
		BulletArea,

		/// <summary>The text of a hyperlink.</summary>
		Hyperlink,

		/// <summary>The bottom edge of a table row (row resizing).</summary>
		FlowRow,

		/// <summary>The end of a table row, right of its last cell (where the row-end mark sits).</summary>
		NonCellEdge,

		/// <summary>The selection zone at the left inside a table cell.</summary>
		TableCell,

		/// <summary>The selection zone just above a table's column.</summary>
		TableColumn,

		/// <summary>The selection zone left of a table row.</summary>
		TableRow,

		/// <summary>The right edge of a table cell (column resizing).</summary>
		TableGridline,

		/// <summary>The resize handle at the bottom right corner of a table.</summary>
		TableResize,

		/// <summary>Hit test result for <see cref="TableGridline"/>.</summary>
		ColumnResizeRightSide,

		/// <summary>Hit test result for <see cref="FlowRow"/>.</summary>
		RowResizeBottomSide,

		/// <summary>Hit test result for <see cref="TableCell"/>.</summary>
		SelectCell,

		/// <summary>Hit test result for <see cref="TableColumn"/>.</summary>
		SelectColumn,

		/// <summary>Hit test result for <see cref="TableRow"/>.</summary>
		SelectRow,

		/// <summary>Hit test result for <see cref="TableResize"/>.</summary>
		ResizeRectangle
	}
}
