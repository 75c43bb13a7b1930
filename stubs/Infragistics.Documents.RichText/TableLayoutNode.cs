// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The layout of a table: its rows one below the other. Column widths come from the table's column widths; columns without a
	/// width share the rest of the available width evenly. The sizing methods change the table's column widths and row heights
	/// through a document edit (with undo).
	/// </summary>
	public class TableLayoutNode : BlockLayoutNodeBase
	{
		#region Member Variables

		/// <summary>The width of a column without a width when lines do not wrap.</summary>
		internal const double DefaultColumnWidth = 144;
		/// <summary>The smallest width of a column.</summary>
		internal const double MinColumnWidth = 2 * TableCellLayoutNode.MarginX + 8;

		private double[] _columnWidths = new double[0];

		#endregion //Member Variables

		#region Constructor

		internal TableLayoutNode(LayoutManagerBase layoutManager, TableNode table)
			: base(layoutManager, table)
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the number of columns.
		/// </summary>
		public int ColumnCount
		{
			get { return this._columnWidths.Length; }
		}

		#endregion //Properties

		#region Methods

		#region Public Methods

		/// <summary>
		/// Returns the layout of the row at the index (a <see cref="TableRowLayoutNode"/>), or null.
		/// </summary>
		public LayoutNodeBase GetRowAtIndex(int index)
		{
			return index >= 0 && index < this.ChildNodesInternal.Count ? this.ChildNodesInternal[index] : null;
		}

		/// <summary>
		/// Returns the smallest width the table can be resized to.
		/// </summary>
		public Extent GetTableMinWidth()
		{
			this.LayoutManager.EnsureStatusIsComplete();

			return Extent.FromLogicalPixels(this._columnWidths.Length * MinColumnWidth);
		}

		/// <summary>
		/// Returns the smallest height the table can be resized to (every row as tall as its content).
		/// </summary>
		public Extent GetTableMinHeight()
		{
			this.LayoutManager.EnsureStatusIsComplete();

			double height = 0;
			foreach (LayoutNodeBase row in this.ChildNodesInternal)
				height += ((TableRowLayoutNode)row).MinHeight;

			return Extent.FromLogicalPixels(height);
		}

		/// <summary>
		/// Returns the smallest width of the given columns.
		/// </summary>
		public Extent? GetColumnMinWidth(int column, int columnSpan)
		{
			this.LayoutManager.EnsureStatusIsComplete();

			return Extent.FromLogicalPixels(System.Math.Max(1, columnSpan) * MinColumnWidth);
		}

		/// <summary>
		/// Returns the largest width of the given columns when the column after them gives up its width, or null (no limit) when
		/// they end the table.
		/// </summary>
		public Extent? GetColumnMaxWidth(int column, int columnSpan)
		{
			this.LayoutManager.EnsureStatusIsComplete();

			int next = column + System.Math.Max(1, columnSpan);
			if (column < 0 || next >= this._columnWidths.Length)
				return null;

			return Extent.FromLogicalPixels(this.GetWidth(column, columnSpan) + this._columnWidths[next] - MinColumnWidth);
		}

		/// <summary>
		/// Returns the smallest height of the row: the height its tallest cell's content needs.
		/// </summary>
		public Extent? GetRowMinHeight(int row)
		{
			this.LayoutManager.EnsureStatusIsComplete();

			TableRowLayoutNode rowNode = this.GetRowAtIndex(row) as TableRowLayoutNode;
			if (rowNode == null)
				return null;

			return Extent.FromLogicalPixels(rowNode.MinHeight);
		}

		/// <summary>
		/// Moves the right edge of the given columns by the delta.
		/// </summary>
		/// <param name="column">The first column of the cell whose right edge moves.</param>
		/// <param name="columnSpan">The number of columns the cell spans.</param>
		/// <param name="delta">How far the edge moves (positive: right).</param>
		/// <param name="adjustNextColumn">True to keep the table width (the next column gives or takes the width), false to change
		/// the table width.</param>
		public void ResizeColumn(int column, int columnSpan, Extent delta, bool adjustNextColumn)
		{
			this.LayoutManager.EnsureStatusIsComplete();

			int last = System.Math.Min(this._columnWidths.Length - 1, column + System.Math.Max(1, columnSpan) - 1);
			if (last < 0 || column < 0)
				return;

			double[] widths = (double[])this._columnWidths.Clone();
			double change = System.Math.Max(MinColumnWidth, widths[last] + delta.LogicalPixels) - widths[last];

			if (adjustNextColumn && last + 1 < widths.Length)
			{
				change = System.Math.Min(change, widths[last + 1] - MinColumnWidth);
				widths[last + 1] -= change;
			}

			widths[last] += change;
			this.ApplyExtents(widths, null);
		}

		/// <summary>
		/// Changes the height of the row by the delta (not below the height its content needs).
		/// </summary>
		public void ResizeRow(int row, Extent delta)
		{
			this.LayoutManager.EnsureStatusIsComplete();

			TableRowLayoutNode rowNode = this.GetRowAtIndex(row) as TableRowLayoutNode;
			if (rowNode == null)
				return;

			TableNode table = this.DocumentNode as TableNode;
			if (table == null)
				return;

			// Only this row gets a (new) height; the others keep theirs.
			List<Extent?> heights = new List<Extent?>(this.ChildNodesInternal.Count);
			foreach (LayoutNodeBase child in this.ChildNodesInternal)
			{
				TableRowNode rowDocumentNode = child.DocumentNode as TableRowNode;
				heights.Add(rowDocumentNode != null ? rowDocumentNode.Height : null);
			}

			heights[row] = Extent.FromLogicalPixels(System.Math.Max(rowNode.MinHeight, rowNode.Height + delta.LogicalPixels));

			string cancelMessage;
			this.LayoutManager.Document.SetTableExtents(table, null, heights, out cancelMessage);
		}

		/// <summary>
		/// Changes the width and height of the table, scaling its columns and rows.
		/// </summary>
		public void ResizeTable(Extent widthDelta, Extent heightDelta)
		{
			this.LayoutManager.EnsureStatusIsComplete();

			double[] widths = (double[])this._columnWidths.Clone();
			double totalWidth = this.GetWidth(0, widths.Length);
			if (totalWidth > 0 && widthDelta.LogicalPixels != 0)
			{
				double scale = System.Math.Max(this.GetTableMinWidth().LogicalPixels, totalWidth + widthDelta.LogicalPixels) / totalWidth;
				for (int i = 0; i < widths.Length; i++)
					widths[i] = System.Math.Max(MinColumnWidth, widths[i] * scale);
			}
			else
			{
				widths = null;
			}

			double[] heights = this.GetRowHeights();
			double totalHeight = this.Height;
			if (totalHeight > 0 && heightDelta.LogicalPixels != 0)
			{
				double scale = System.Math.Max(this.GetTableMinHeight().LogicalPixels, totalHeight + heightDelta.LogicalPixels) / totalHeight;
				for (int i = 0; i < heights.Length; i++)
					heights[i] = System.Math.Max(((TableRowLayoutNode)this.ChildNodesInternal[i]).MinHeight, heights[i] * scale);
			}
			else
			{
				heights = null;
			}

			if (widths != null || heights != null)
				this.ApplyExtents(widths, heights);
		}

		#endregion //Public Methods

		#region Internal Methods

		/// <summary>
		/// Lays out the table in the available width and returns its height.
		/// </summary>
		internal double Layout(TableNode table, double left, double top, double availableWidth, LayoutNodeBase parentNode, ref int offset)
		{
			int tableStart = offset;
			this.ParentNode = parentNode;
			this.Left = left;
			this.Top = top;
			this._columnWidths = GetColumnWidths(table, availableWidth);
			this.ChildNodesInternal.Clear();

			double y = top;
			int rowIndex = 0;
			foreach (NodeBase child in table.ChildNodes)
			{
				TableRowNode rowNode = child as TableRowNode;
				if (rowNode == null)
				{
					offset += child.AggregateOffsetCount;
					continue;
				}

				TableRowLayoutNode row = this.LayoutManager.GetLayoutNode(rowNode, () => new TableRowLayoutNode(this.LayoutManager, rowNode));
				y += row.Layout(rowNode, this, rowIndex, this._columnWidths, left, y, ref offset);
				this.ChildNodesInternal.Add(row);
				rowIndex++;
			}

			offset = tableStart + table.AggregateOffsetCount;
			this.Width = this.GetWidth(0, this._columnWidths.Length);
			this.Height = y - top;
			return this.Height;
		}

		#endregion //Internal Methods

		#region Private Methods

		private static double[] GetColumnWidths(TableNode table, double availableWidth)
		{
			IList<Extent?> setWidths = table.ColumnWidths;
			int count = System.Math.Max(1, table.ColumnCount);
			double[] widths = new double[count];
			double setTotal = 0;
			int unsetCount = 0;

			for (int i = 0; i < count; i++)
			{
				Extent? width = setWidths != null && i < setWidths.Count ? setWidths[i] : null;
				if (width != null)
				{
					widths[i] = System.Math.Max(MinColumnWidth, width.Value.LogicalPixels);
					setTotal += widths[i];
				}
				else
				{
					widths[i] = double.NaN;
					unsetCount++;
				}
			}

			if (unsetCount > 0)
			{
				double share = double.IsInfinity(availableWidth) ? DefaultColumnWidth : (availableWidth - setTotal) / unsetCount;
				share = System.Math.Max(MinColumnWidth, share);

				for (int i = 0; i < count; i++)
				{
					if (double.IsNaN(widths[i]))
						widths[i] = share;
				}
			}

			return widths;
		}

		private double GetWidth(int column, int columnSpan)
		{
			double width = 0;
			for (int i = System.Math.Max(0, column); i < column + columnSpan && i < this._columnWidths.Length; i++)
				width += this._columnWidths[i];

			return width;
		}

		private double[] GetRowHeights()
		{
			double[] heights = new double[this.ChildNodesInternal.Count];
			for (int i = 0; i < heights.Length; i++)
				heights[i] = this.ChildNodesInternal[i].Height;

			return heights;
		}

		/// <summary>
		/// Sets the table's column widths and/or row heights (null: unchanged) through a document edit.
		/// </summary>
		private void ApplyExtents(double[] columnWidths, double[] rowHeights)
		{
			TableNode table = this.DocumentNode as TableNode;
			if (table == null)
				return;

			List<Extent?> widths = null;
			if (columnWidths != null)
			{
				widths = new List<Extent?>(columnWidths.Length);
				foreach (double width in columnWidths)
					widths.Add(Extent.FromLogicalPixels(width));
			}

			List<Extent?> heights = null;
			if (rowHeights != null)
			{
				heights = new List<Extent?>(rowHeights.Length);
				foreach (double height in rowHeights)
					heights.Add(Extent.FromLogicalPixels(height));
			}

			string cancelMessage;
			this.LayoutManager.Document.SetTableExtents(table, widths, heights, out cancelMessage);
		}

		#endregion //Private Methods

		#endregion //Methods
	}
}
