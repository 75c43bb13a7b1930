// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The area of the layout that a point hits. Each table area has two names that are the same value: the one the mouse actions
	/// switch on (<see cref="TableGridline"/>, <see cref="FlowRow"/>, <see cref="TableCell"/>, <see cref="TableColumn"/>,
	/// <see cref="TableRow"/>, <see cref="TableResize"/>) and the one the mouse cursor is chosen by (<see cref="ColumnResizeRightSide"/>,
	/// <see cref="RowResizeBottomSide"/>, <see cref="SelectCell"/>, <see cref="SelectColumn"/>, <see cref="SelectRow"/>,
	/// <see cref="ResizeRectangle"/>), so that both readers see their name for the same hit.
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

		/// <summary>The same area as <see cref="TableGridline"/>.</summary>
		ColumnResizeRightSide = TableGridline,

		/// <summary>The same area as <see cref="FlowRow"/>.</summary>
		RowResizeBottomSide = FlowRow,

		/// <summary>The same area as <see cref="TableCell"/>.</summary>
		SelectCell = TableCell,

		/// <summary>The same area as <see cref="TableColumn"/>.</summary>
		SelectColumn = TableColumn,

		/// <summary>The same area as <see cref="TableRow"/>.</summary>
		SelectRow = TableRow,

		/// <summary>The same area as <see cref="TableResize"/>.</summary>
		ResizeRectangle = TableResize
	}
}
