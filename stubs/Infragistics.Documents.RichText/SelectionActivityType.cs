// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The kind of mouse selection in progress, passed to <see cref="Selection.ProcessIntraTableSelection"/>.
	/// </summary>
	public enum SelectionActivityType
	{
		/// <summary>No selection is in progress.</summary>
		None,
		/// <summary>Text is being selected by dragging.</summary>
		Select,
		/// <summary>An additional range is being selected by dragging with Ctrl.</summary>
		MultiSelect,
		/// <summary>Text is being selected by dragging from inside a table cell.</summary>
		SelectInsideTableCell,
		/// <summary>Table cells are being selected.</summary>
		SelectTableCell,
		/// <summary>Table columns are being selected.</summary>
		SelectTableColumn,
		/// <summary>Table rows are being selected.</summary>
		SelectTableRow,
		/// <summary>A list indicator (bullet or number) was clicked.</summary>
		SelectBullet
	}
}
