// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The block that draws a table cell's borders and shading over the cell's whole rectangle. It sits between the row and the
	/// cell's <see cref="TableCellLayoutNode"/> (its <see cref="TableCellLayoutNode.BorderBlock"/>), so that walking up from a cell
	/// reaches the block whose parent is the row.
	/// </summary>
	internal sealed class TableCellBorderBlock : ILayoutBlock
	{
		#region Member Variables

		private readonly TableCellLayoutNode _cell;
		private BlockNodeBorders _sourceBorders;
		private BlockNodeBorders _borders;
		private bool _hasLeft;
		private bool _hasTop;

		#endregion //Member Variables

		#region Constructor

		internal TableCellBorderBlock(TableCellLayoutNode cell)
		{
			this._cell = cell;
		}

		#endregion //Constructor

		#region ILayoutBlock Members

		public ILayoutBlock ParentBlock
		{
			get { return this._cell.ParentNode as ILayoutBlock; }
		}

		public Extent OverallOffsetX
		{
			get { return Extent.FromLogicalPixels(this._cell.Left); }
		}

		public Extent OverallOffsetY
		{
			get { return Extent.FromLogicalPixels(this._cell.Top); }
		}

		public Extent ContentOverallOffsetX
		{
			get { return Extent.FromLogicalPixels(this._cell.Left); }
		}

		public Extent ContentOverallOffsetY
		{
			get { return Extent.FromLogicalPixels(this._cell.Top); }
		}

		public Rect? OverallRect
		{
			get { return this._cell.OverallRect; }
		}

		public Rect? BorderRect
		{
			get { return this._cell.OverallRect; }
		}

		public Rect? ShadingRect
		{
			get { return this._cell.OverallRect; }
		}

		/// <summary>
		/// Returns the cell's borders; a cell after the first column draws no left border and a cell below the first row no top
		/// border, so that the line between two cells is drawn once (by the cell before it).
		/// </summary>
		public BlockNodeBorders Borders
		{
			get
			{
				TableCellNode cellNode = this._cell.DocumentNode as TableCellNode;
				BlockNodeBorders borders = cellNode != null ? cellNode.Borders : null;
				if (borders == null || (this._cell.Column == 0 && this._cell.Row == 0))
					return borders;

				bool hasLeft = this._cell.Column == 0;
				bool hasTop = this._cell.Row == 0;

				if (ReferenceEquals(borders, this._sourceBorders) == false || hasLeft != this._hasLeft || hasTop != this._hasTop)
				{
					this._sourceBorders = borders;
					this._hasLeft = hasLeft;
					this._hasTop = hasTop;
					this._borders = new BlockNodeBorders(hasLeft ? borders.Left : null, hasTop ? borders.Top : null, borders.Right, borders.Bottom);
				}

				return this._borders;
			}
		}

		public Shading? Shading
		{
			get { return null; }
		}

		public bool IsContentClipped
		{
			get { return false; }
		}

		public bool IsDropCap
		{
			get { return false; }
		}

		public bool HasChildBlocks
		{
			get { return true; }
		}

		public int LineCount
		{
			get { return 0; }
		}

		public IRichTextLine GetLineAtDocumentOffset(int documentOffset)
		{
			return null;
		}

		public Rect? GetLineBounds(IRichTextLine line, bool includeParagraphMark)
		{
			return null;
		}

		public IEnumerable<IRichTextLine> GetLines(Rect viewPort)
		{
			yield break;
		}

		public IEnumerable<ILayoutBlock> GetChildBlocksInViewPort(Rect viewPort)
		{
			if (this._cell.IntersectsVertically(viewPort))
				yield return this._cell;
		}

		#endregion //ILayoutBlock Members
	}
}
