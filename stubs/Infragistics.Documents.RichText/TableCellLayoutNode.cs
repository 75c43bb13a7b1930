// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The layout of a table cell: its paragraphs laid out in the cell's column width less the cell margins. The cell's rectangle
	/// spans the row's height; its borders are drawn by its <see cref="BorderBlock"/>, the block between the row and the cell.
	/// </summary>
	public class TableCellLayoutNode : BlockLayoutNodeBase
	{
		#region Member Variables

		/// <summary>The margin between the cell's left and right edges and its content.</summary>
		internal const double MarginX = 7.2;
		/// <summary>The margin between the cell's top and bottom edges and its content.</summary>
		internal const double MarginY = 1;

		private readonly TableCellBorderBlock _borderBlock;

		#endregion //Member Variables

		#region Constructor

		internal TableCellLayoutNode(LayoutManagerBase layoutManager, TableCellNode cell)
			: base(layoutManager, cell)
		{
			this._borderBlock = new TableCellBorderBlock(this);
		}

		#endregion //Constructor

		#region Properties

		#region Public Properties

		/// <summary>
		/// Returns the block that contains the cell: its <see cref="BorderBlock"/> (whose parent is the row).
		/// </summary>
		public override ILayoutBlock ParentBlock
		{
			get { return this._borderBlock; }
		}

		/// <summary>
		/// Returns the index of the cell's row in the table.
		/// </summary>
		public int Row { get; private set; }

		/// <summary>
		/// Returns the index of the cell's first column.
		/// </summary>
		public int Column { get; private set; }

		/// <summary>
		/// Returns the number of columns the cell spans.
		/// </summary>
		public int ColumnSpan { get; private set; }

		/// <summary>
		/// Returns the layout of the table the cell belongs to.
		/// </summary>
		public TableLayoutNode ParentTable
		{
			get { return this.ParentNode != null ? this.ParentNode.ParentNode as TableLayoutNode : null; }
		}

		/// <summary>
		/// Returns the block that draws the cell's borders over the cell's whole rectangle.
		/// </summary>
		public ILayoutBlock BorderBlock
		{
			get { return this._borderBlock; }
		}

		#endregion //Public Properties

		#region Internal Properties

		/// <summary>The height of the cell's content plus its top and bottom margins.</summary>
		internal double MinHeight { get; private set; }

		/// <summary>The left edge of the cell's content.</summary>
		internal override double ContentLeft
		{
			get { return this.Left + MarginX; }
		}

		/// <summary>The top edge of the cell's content.</summary>
		internal override double ContentTop
		{
			get { return this.Top + MarginY; }
		}

		#endregion //Internal Properties

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Lays out the cell's content in the given width and returns the height it needs (margins included).
		/// </summary>
		internal double Layout(TableCellNode cell, TableRowLayoutNode row, int rowIndex, int column, int columnSpan, double left, double top, double width, ref int offset)
		{
			this.ParentNode = row;
			this.Row = rowIndex;
			this.Column = column;
			this.ColumnSpan = columnSpan;
			this.Left = left;
			this.Top = top;
			this.Width = width;

			this.ChildNodesInternal.Clear();
			double contentWidth = System.Math.Max(1, width - 2 * MarginX);
			double contentHeight = this.LayoutManager.LayoutBlocks(cell.ChildNodes, this, this.ContentLeft, this.ContentTop, contentWidth, ref offset);

			this.MinHeight = contentHeight + 2 * MarginY;
			this.Height = this.MinHeight;
			return this.MinHeight;
		}

		#endregion //Methods
	}
}
