// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Infragistics.Documents.RichText
{
	public partial class Selection
	{
		#region Public Methods

		#region AddCellsToSelectionFromRectangularArea

		/// <summary>
		/// Selects the cells of a rectangular area of a table.
		/// </summary>
		/// <param name="startRow">The first row of the area.</param>
		/// <param name="rowCount">The number of rows.</param>
		/// <param name="startColumn">The first column of the area.</param>
		/// <param name="columnCount">The number of columns.</param>
		/// <param name="table">The table.</param>
		/// <param name="reverseOrder">True when the area was selected backwards (from its last cell), which puts the caret in its first cell.</param>
		/// <param name="clearExistingSelection">True to replace the selection, false to add the cells to it.</param>
		/// <param name="includePartiallyCoveredCells">True to also take merged cells that reach into the area from outside it.</param>
		public void AddCellsToSelectionFromRectangularArea(int startRow, int rowCount, int startColumn, int columnCount, TableNode table,
			bool reverseOrder, bool clearExistingSelection, bool includePartiallyCoveredCells)
		{
			if (table == null)
				return;

			List<TableCellNode> cells = new List<TableCellNode>();
			int endRow = Math.Min(startRow + rowCount, table.ChildNodes.Count);
			int endColumn = startColumn + columnCount;

			for (int rowIndex = Math.Max(0, startRow); rowIndex < endRow; rowIndex++)
			{
				TableRowNode row = table.GetRow(rowIndex);
				if (row == null)
					continue;

				int column = 0;
				foreach (TableCellNode cell in row.ChildNodes.OfType<TableCellNode>())
				{
					int span = Math.Max(1, cell.ColumnSpan);
					bool isInArea = includePartiallyCoveredCells
						? column < endColumn && column + span > startColumn
						: column >= startColumn && column + span <= endColumn;

					if (isInArea)
						cells.Add(cell);

					column += span;
				}
			}

			this.AddCellsToSelectionHelper(cells, reverseOrder, clearExistingSelection);
		}

		#endregion //AddCellsToSelectionFromRectangularArea

		#region AddCellsToSelectionHelper

		/// <summary>
		/// Selects the given table cells (each from its start through its cell mark).
		/// </summary>
		/// <param name="cells">The cells.</param>
		/// <param name="reverseOrder">True when the cells were selected backwards, which puts the caret in the first of them.</param>
		/// <param name="clearExistingSelection">True to replace the selection, false to add the cells to it.</param>
		public void AddCellsToSelectionHelper(IEnumerable<TableCellNode> cells, bool reverseOrder, bool clearExistingSelection)
		{
			if (cells == null)
				return;

			List<DocumentSpan> spans = cells
				.Where(c => c != null)
				.Select(c => new DocumentSpan(c.GetDocumentOffset(), c.AggregateOffsetCount))
				.ToList();

			this.AddSpansToSelection(spans, reverseOrder, clearExistingSelection);
		}

		#endregion //AddCellsToSelectionHelper

		#region AddColumnCellsToSelectionHelper

		/// <summary>
		/// Selects the cells of the column(s) the cell lies in and returns them.
		/// </summary>
		/// <param name="cell">A cell of the column.</param>
		/// <param name="table">The table.</param>
		/// <param name="reverseOrder">True when the column was selected backwards.</param>
		/// <param name="clearExistingSelection">True to replace the selection, false to add the cells to it.</param>
		public IEnumerable<TableCellNode> AddColumnCellsToSelectionHelper(TableCellLayoutNode cell, TableNode table, bool reverseOrder, bool clearExistingSelection)
		{
			if (cell == null || table == null)
				return new TableCellNode[0];

			TableCellNode[] cells = table.GetCellsInColumns(cell.Column, Math.Max(1, cell.ColumnSpan), true).ToArray();
			this.AddCellsToSelectionHelper(cells, reverseOrder, clearExistingSelection);
			return cells;
		}

		#endregion //AddColumnCellsToSelectionHelper

		#region AddRowCellsToSelectionHelper

		/// <summary>
		/// Selects a whole table row (its cells and its row mark).
		/// </summary>
		/// <param name="row">The row.</param>
		/// <param name="table">The table.</param>
		/// <param name="reverseOrder">True when the row was selected backwards.</param>
		/// <param name="clearExistingSelection">True to replace the selection, false to add the row to it.</param>
		public void AddRowCellsToSelectionHelper(TableRowLayoutNode row, TableNode table, bool reverseOrder, bool clearExistingSelection)
		{
			NodeBase rowNode = row != null ? row.DocumentNode : null;
			if (rowNode == null)
				return;

			this.AddSpansToSelection(new List<DocumentSpan> { GetRowSpan(rowNode) }, reverseOrder, clearExistingSelection);
		}

		#endregion //AddRowCellsToSelectionHelper

		#region ProcessIntraTableSelection

		/// <summary>
		/// Processes a mouse move of a selection drag. Table cell, row and column drags (and drags from one cell into another)
		/// select the cells between the start and the current position and return null; other drags return the anchor
		/// offset from which the caller extends the selection to the mouse.
		/// </summary>
		/// <param name="activityType">The kind of drag in progress.</param>
		/// <param name="startHitTestInfo">The hit test of the mouse down.</param>
		/// <param name="currentHitTestInfo">The hit test of the current mouse position.</param>
		public int? ProcessIntraTableSelection(SelectionActivityType activityType, RichTextHitTestInfo startHitTestInfo, RichTextHitTestInfo currentHitTestInfo)
		{
			if (this._document == null || startHitTestInfo == null || currentHitTestInfo == null)
				return null;

			this.EnsureCurrent();
			TableNode table = startHitTestInfo.TableNode;
			bool isSameTable = table != null && currentHitTestInfo.TableNode == table;
			TableCellLayoutNode startCell = startHitTestInfo.TableCellLayoutNode;
			TableCellLayoutNode currentCell = currentHitTestInfo.TableCellLayoutNode;

			switch (activityType)
			{
				case SelectionActivityType.None:
				case SelectionActivityType.SelectBullet:
					return null;

				case SelectionActivityType.SelectTableCell:
					if (isSameTable && startCell != null && currentCell != null)
						this.SelectCellRectangle(table, startCell, currentCell, startHitTestInfo, currentHitTestInfo);

					return null;

				case SelectionActivityType.SelectTableRow:
					{
						TableRowLayoutNode startRow = startHitTestInfo.TableRowLayoutNode;
						TableRowLayoutNode currentRow = currentHitTestInfo.TableRowLayoutNode;
						if (isSameTable && startRow != null && currentRow != null)
						{
							NormalizedStartEnd rows = new NormalizedStartEnd(startRow.Row, currentRow.Row);
							List<DocumentSpan> spans = new List<DocumentSpan>();
							for (int i = rows.Start; i < rows.Start + rows.Count; i++)
							{
								TableRowNode rowNode = table.GetRow(i);
								if (rowNode != null)
									spans.Add(GetRowSpan(rowNode));
							}

							this.AddSpansToSelection(spans, currentRow.Row < startRow.Row, true);
						}

						return null;
					}

				case SelectionActivityType.SelectTableColumn:
					if (isSameTable && startCell != null && currentCell != null)
					{
						int first = Math.Min(startCell.Column, currentCell.Column);
						int last = Math.Max(startCell.Column + Math.Max(1, startCell.ColumnSpan), currentCell.Column + Math.Max(1, currentCell.ColumnSpan)) - 1;
						this.AddCellsToSelectionHelper(table.GetCellsInColumns(first, last - first + 1, true), currentCell.Column < startCell.Column, true);
					}

					return null;

				case SelectionActivityType.SelectInsideTableCell:
					if (isSameTable && startCell != null && currentCell != null && startCell.DocumentNode != currentCell.DocumentNode)
					{
						this.SelectCellRectangle(table, startCell, currentCell, startHitTestInfo, currentHitTestInfo);
						return null;
					}

					break;
			}

			// A text drag: leave a cell selection (the caller restarts the range from the anchor) and give the anchor.
			if (this._isCellSelection && this._isMultiSelecting == false)
			{
				this.ClearExtraRanges();
				int anchor = this.SnapToCaretOffset(this.SelectionStartReferenceOffset);
				this.SetMainRange(anchor, anchor, false);
				this.RaiseChanges();
			}

			return this.ClampOffset(this.SelectionStartReferenceOffset);
		}

		#endregion //ProcessIntraTableSelection

		#region SelectListIndicatorAtPoint

		/// <summary>
		/// Selects the list indicators (bullets or numbers) of the list level of the paragraph at the point, and puts the caret
		/// at the start of that paragraph's text.
		/// </summary>
		/// <param name="layoutPoint">A point in layout coordinates.</param>
		public void SelectListIndicatorAtPoint(Point layoutPoint)
		{
			if (this._document == null || this._layoutManager == null)
				return;

			this.EnsureCurrent();
			int? offset = this._layoutManager.GetDocumentOffsetFromLayoutPoint(layoutPoint, true, false);
			ParagraphNode paragraph = offset != null ? this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset.Value) : null;

			this.ResetSelectionState();
			if (paragraph == null || paragraph.PrefixOffsetCount < 1)
			{
				this.RaiseChanges();
				return;
			}

			int paragraphOffset = paragraph.GetDocumentOffset();
			List<ParagraphNode> paragraphs = (this._document.GetParagraphsInListAtOffset(paragraphOffset) ?? Enumerable.Empty<ParagraphNode>())
				.Where(p => p.ListLevel == paragraph.ListLevel && p.PrefixOffsetCount > 0)
				.ToList();

			if (paragraphs.Contains(paragraph) == false)
				paragraphs.Add(paragraph);

			this._selectedListIndicators = paragraphs
				.Select(p => this.CreateRange(p.GetDocumentOffset(), p.GetDocumentOffset() + p.PrefixOffsetCount))
				.OrderBy(r => r.Start)
				.ToList();
			this._listIndicatorsChanged = true;

			int caret = paragraphOffset + paragraph.PrefixOffsetCount;
			this.SetMainRange(caret, caret, false);
			this.RaiseChanges();
		}

		#endregion //SelectListIndicatorAtPoint

		#endregion //Public Methods

		#region Private Methods

		#region AddSpansToSelection

		// Selects the spans (of cells or rows), merging spans that touch. The main range is the one with the last span
		// (the first when reverseOrder); the caret goes to its start, which is a place the caret can be.
		private void AddSpansToSelection(List<DocumentSpan> spans, bool reverseOrder, bool clearExistingSelection)
		{
			if (this._document == null || spans.Count == 0)
				return;

			this.EnsureCurrent();
			List<Range> ranges = clearExistingSelection
				? new List<Range>()
				: this.GetAllRanges().Where(r => r.Length > 0).ToList();

			ranges.AddRange(spans.Select(s => this.CreateRange(this.ClampOffset(s.Start), this.ClampOffset(s.End))));

			List<DocumentSpan> ordered = spans.OrderBy(s => s.Start).ToList();
			DocumentSpan mainSpan = reverseOrder ? ordered[0] : ordered[ordered.Count - 1];

			this.ClearListIndicators();
			this._selectionAnchorOffset = null;
			this._isMultiSelecting = false;
			this.SetRanges(this.MergeRanges(ranges), mainSpan.Start, mainSpan.End, true);
			this._isCellSelection = true;
			this.RaiseChanges();
		}

		#endregion //AddSpansToSelection

		#region GetRowSpan

		private static DocumentSpan GetRowSpan(NodeBase row)
		{
			return new DocumentSpan(row.GetDocumentOffset(), row.AggregateOffsetCount);
		}

		#endregion //GetRowSpan

		#region SelectCellRectangle

		private void SelectCellRectangle(TableNode table, TableCellLayoutNode startCell, TableCellLayoutNode currentCell,
			RichTextHitTestInfo startHitTestInfo, RichTextHitTestInfo currentHitTestInfo)
		{
			NormalizedStartEnd rows = new NormalizedStartEnd(startCell.Row, currentCell.Row);
			int firstColumn = Math.Min(startCell.Column, currentCell.Column);
			int lastColumn = Math.Max(startCell.Column + Math.Max(1, startCell.ColumnSpan), currentCell.Column + Math.Max(1, currentCell.ColumnSpan)) - 1;
			bool reverseOrder = currentHitTestInfo.GetDocumentOffset() < startHitTestInfo.GetDocumentOffset();

			this.AddCellsToSelectionFromRectangularArea(rows.Start, rows.Count, firstColumn, lastColumn - firstColumn + 1, table, reverseOrder, true, true);
		}

		#endregion //SelectCellRectangle

		#endregion //Private Methods
	}
}
