// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The layout of a table row: its cells side by side, as tall as the tallest cell (or the row's set height). The row-end mark
	/// sits just right of the last cell.
	/// </summary>
	public class TableRowLayoutNode : BlockLayoutNodeBase
	{
		#region Member Variables

		/// <summary>The width right of the last cell that the caret at the row end takes (it stands 2 pixels right of the cell).</summary>
		internal const double RowEndCaretWidth = 3;

		private const double MinRowHeight = 4;

		#endregion //Member Variables

		#region Constructor

		internal TableRowLayoutNode(LayoutManagerBase layoutManager, TableRowNode row)
			: base(layoutManager, row)
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the index of the row in its table.
		/// </summary>
		public int Row { get; private set; }

		/// <summary>The document offset of the row-end mark when the row was laid out.</summary>
		internal int RowEndOffset { get; private set; }

		/// <summary>The height the tallest cell's content needs (margins included).</summary>
		internal double MinHeight { get; private set; }

		/// <summary>The right edge of the row's last cell.</summary>
		internal double CellsRight { get; private set; }

		#endregion //Properties

		#region Methods

		#region Public Methods

		/// <summary>
		/// Returns the row's last cell, or null when it has none.
		/// </summary>
		public TableCellLayoutNode GetLastCell()
		{
			int count = this.ChildNodesInternal.Count;
			return count > 0 ? this.ChildNodesInternal[count - 1] as TableCellLayoutNode : null;
		}

		#endregion //Public Methods

		#region Internal Methods

		/// <summary>
		/// Lays out the row's cells in the given column widths and returns the row's height.
		/// </summary>
		internal double Layout(TableRowNode row, TableLayoutNode table, int rowIndex, double[] columnWidths, double left, double top, ref int offset)
		{
			int rowStart = offset;
			this.ParentNode = table;
			this.Row = rowIndex;
			this.Left = left;
			this.Top = top;
			this.ChildNodesInternal.Clear();

			double x = left;
			int column = 0;
			double minHeight = MinRowHeight;

			foreach (NodeBase child in row.ChildNodes)
			{
				TableCellNode cellNode = child as TableCellNode;
				if (cellNode == null)
				{
					offset += child.AggregateOffsetCount;
					continue;
				}

				int span = cellNode.ColumnSpan;
				double width = 0;
				for (int i = column; i < column + span; i++)
					width += i < columnWidths.Length ? columnWidths[i] : TableLayoutNode.DefaultColumnWidth;

				int cellStart = offset;
				TableCellLayoutNode cell = this.LayoutManager.GetLayoutNode(cellNode, () => new TableCellLayoutNode(this.LayoutManager, cellNode));
				minHeight = System.Math.Max(minHeight, cell.Layout(cellNode, this, rowIndex, column, span, x, top, width, ref offset));
				offset = cellStart + cellNode.AggregateOffsetCount;
				this.ChildNodesInternal.Add(cell);

				x += width;
				column += span;
			}

			this.RowEndOffset = rowStart + row.AggregateOffsetCount - 1;
			offset = rowStart + row.AggregateOffsetCount;
			this.LayoutManager.RegisterRowEnd(this);

			this.MinHeight = minHeight;
			double height = minHeight;
			if (row.Height != null)
				height = System.Math.Max(height, row.Height.Value.LogicalPixels);

			foreach (LayoutNodeBase cell in this.ChildNodesInternal)
				cell.Height = height;

			this.CellsRight = x;
			this.Width = x - left;
			this.Height = height;
			return height;
		}

		#endregion //Internal Methods

		#endregion //Methods
	}
}
