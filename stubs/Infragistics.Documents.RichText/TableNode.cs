// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A table: rows of cells. It has no offsets of its own (its offset is that of its first cell's first paragraph).
	/// </summary>
	public class TableNode : NodeBase
	{
		#region Member Variables

		private readonly List<Extent?> _columnWidths;

		#endregion //Member Variables

		#region Constructor

		internal TableNode(int columnCount, Extent? columnWidth, TableExtentBehavior extentBehavior)
			: base(true)
		{
			this._columnWidths = new List<Extent?>();

			for (int i = 0; i < columnCount; i++)
				this._columnWidths.Add(columnWidth);

			this.ExtentBehavior = extentBehavior;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the number of grid columns.</summary>
		internal int ColumnCount
		{
			get { return this._columnWidths.Count; }
		}

		/// <summary>Returns the width of each grid column (null: the columns share the available width).</summary>
		internal IList<Extent?> ColumnWidths
		{
			get { return this._columnWidths; }
		}

		/// <summary>Returns how content that does not fit its cell behaves.</summary>
		internal TableExtentBehavior ExtentBehavior { get; private set; }

		internal int RowCount
		{
			get { return this.ChildCount; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>Returns the row at the zero-based index, or null.</summary>
		public TableRowNode GetRow(int index)
		{
			return index >= 0 && index < this.ChildCount ? (TableRowNode)this.GetChild(index) : null;
		}

		/// <summary>
		/// Returns the cells of every row that lie in the grid columns [startColumn, startColumn + columnCount), in document order.
		/// </summary>
		/// <param name="startColumn">The first grid column.</param>
		/// <param name="columnCount">The number of grid columns.</param>
		/// <param name="includePartiallyContained">True to include merged cells that only partly lie in the columns.</param>
		public IEnumerable<TableCellNode> GetCellsInColumns(int startColumn, int columnCount, bool includePartiallyContained)
		{
			int endColumn = startColumn + columnCount;

			foreach (NodeBase row in this.ChildNodes)
			{
				int column = 0;

				foreach (TableCellNode cell in row.ChildNodes)
				{
					int cellEnd = column + cell.ColumnSpan;
					bool overlaps = column < endColumn && cellEnd > startColumn;
					bool contained = column >= startColumn && cellEnd <= endColumn;

					if (contained || (overlaps && includePartiallyContained))
						yield return cell;

					column = cellEnd;
				}
			}
		}

		/// <summary>
		/// Returns the cells of the rows [startRow, startRow + rowCount), in document order.
		/// </summary>
		/// <param name="startRow">The first row.</param>
		/// <param name="rowCount">The number of rows.</param>
		/// <param name="includePartiallyContained">Kept for symmetry with <see cref="GetCellsInColumns"/>; cells do not span rows.</param>
		public IEnumerable<TableCellNode> GetCellsInRows(int startRow, int rowCount, bool includePartiallyContained)
		{
			for (int i = System.Math.Max(0, startRow); i < startRow + rowCount && i < this.ChildCount; i++)
			{
				foreach (TableCellNode cell in this.GetChild(i).ChildNodes)
					yield return cell;
			}
		}

		internal override NodeBase CloneNode()
		{
			TableNode clone = new TableNode(0, null, this.ExtentBehavior);
			clone._columnWidths.AddRange(this._columnWidths);
			this.CloneChildrenTo(clone);
			return clone;
		}

		#endregion //Methods
	}
}
