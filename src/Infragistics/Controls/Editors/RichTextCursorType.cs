namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies the mouse cursor a <see cref="RichDocumentView"/> shows over the different areas of its text area.
	/// </summary>
	internal enum RichTextCursorType
	{
		/// <summary>
		/// The text cursor.
		/// </summary>
		IBeam,

		/// <summary>
		/// The cursor over a hyperlink that can be executed.
		/// </summary>
		Hyperlink,

		/// <summary>
		/// The cursor over a table column edge that can be dragged to resize the column.
		/// </summary>
		ColumnResize,

		/// <summary>
		/// The cursor over a table row edge that can be dragged to resize the row.
		/// </summary>
		RowResize,

		/// <summary>
		/// The cursor over the area of a table cell that selects the cell.
		/// </summary>
		SelectCell,

		/// <summary>
		/// The cursor over the area above a table column that selects the column.
		/// </summary>
		SelectColumn,

		/// <summary>
		/// The cursor over the area left of a table row that selects the row.
		/// </summary>
		SelectRow,

		/// <summary>
		/// The cursor over the handle that resizes a whole table diagonally.
		/// </summary>
		SizeNWSE
	}
}
