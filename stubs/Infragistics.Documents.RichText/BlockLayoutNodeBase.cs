// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The base of the layout nodes that are blocks: paragraphs, tables, table rows and table cells. The block's rectangle is the
	/// node's rectangle in layout coordinates. Unless a block says otherwise, its content starts at its top left corner, it has no
	/// lines, borders or shading, and its child blocks are its child nodes that are blocks (a row's cells through their
	/// <see cref="TableCellLayoutNode.BorderBlock"/>).
	/// </summary>
	public abstract class BlockLayoutNodeBase : LayoutNodeBase, ILayoutBlock
	{
		#region Constructor

		internal BlockLayoutNodeBase(LayoutManagerBase layoutManager, NodeBase documentNode)
			: base(layoutManager, documentNode)
		{
		}

		#endregion //Constructor

		#region Properties

		#region Public Properties

		/// <summary>Returns the block that contains this one, or null for a top-level block.</summary>
		public virtual ILayoutBlock ParentBlock
		{
			get { return this.ParentNode as ILayoutBlock; }
		}

		/// <summary>Returns the left edge of the block.</summary>
		public Extent OverallOffsetX
		{
			get { return Extent.FromLogicalPixels(this.Left); }
		}

		/// <summary>Returns the top edge of the block.</summary>
		public virtual Extent OverallOffsetY
		{
			get { return Extent.FromLogicalPixels(this.Top); }
		}

		/// <summary>Returns the left edge of the block's content.</summary>
		public Extent ContentOverallOffsetX
		{
			get { return Extent.FromLogicalPixels(this.ContentLeft); }
		}

		/// <summary>Returns the top edge of the block's content; line offsets are relative to it.</summary>
		public Extent ContentOverallOffsetY
		{
			get { return Extent.FromLogicalPixels(this.ContentTop); }
		}

		/// <summary>Returns the rectangle of the whole block.</summary>
		public Rect? OverallRect
		{
			get { return new Rect(this.Left, this.Top, System.Math.Max(0, this.Width), System.Math.Max(0, this.Height)); }
		}

		/// <summary>Returns the rectangle along which the block's borders are drawn.</summary>
		public Rect? BorderRect
		{
			get { return this.DecorationRect; }
		}

		/// <summary>Returns the rectangle filled with the block's shading.</summary>
		public Rect? ShadingRect
		{
			get { return this.DecorationRect; }
		}

		/// <summary>Returns the borders of the block, or null.</summary>
		public virtual BlockNodeBorders Borders
		{
			get { return null; }
		}

		/// <summary>Returns the shading of the block, or null.</summary>
		public virtual Shading? Shading
		{
			get { return null; }
		}

		/// <summary>Returns false: no block's content is clipped by a separate host.</summary>
		public bool IsContentClipped
		{
			get { return false; }
		}

		/// <summary>Returns false: the layout makes no drop caps.</summary>
		public bool IsDropCap
		{
			get { return false; }
		}

		/// <summary>Returns true when the block contains other blocks.</summary>
		public bool HasChildBlocks
		{
			get { return this.ChildNodesInternal.Any(child => child is ILayoutBlock); }
		}

		/// <summary>Returns the number of lines of the block itself.</summary>
		public virtual int LineCount
		{
			get { return 0; }
		}

		#endregion //Public Properties

		#region Internal Properties

		/// <summary>The left edge of the block's content in layout coordinates.</summary>
		internal virtual double ContentLeft
		{
			get { return this.Left; }
		}

		/// <summary>The top edge of the block's content in layout coordinates.</summary>
		internal virtual double ContentTop
		{
			get { return this.Top; }
		}

		/// <summary>The rectangle of the block's borders and shading.</summary>
		internal virtual Rect DecorationRect
		{
			get { return this.OverallRect.Value; }
		}

		#endregion //Internal Properties

		#endregion //Properties

		#region Methods

		/// <summary>Returns the line of this block that holds the document offset, or null.</summary>
		public virtual IRichTextLine GetLineAtDocumentOffset(int documentOffset)
		{
			return null;
		}

		/// <summary>Returns the rectangle of a line of this block in layout coordinates, or null.</summary>
		public virtual Rect? GetLineBounds(IRichTextLine line, bool includeParagraphMark)
		{
			return null;
		}

		/// <summary>Returns the lines of this block that intersect the view port vertically.</summary>
		public virtual IEnumerable<IRichTextLine> GetLines(Rect viewPort)
		{
			return Enumerable.Empty<IRichTextLine>();
		}

		/// <summary>Returns the child blocks that intersect the view port vertically.</summary>
		public IEnumerable<ILayoutBlock> GetChildBlocksInViewPort(Rect viewPort)
		{
			foreach (LayoutNodeBase child in this.ChildNodesInternal)
			{
				TableCellLayoutNode cell = child as TableCellLayoutNode;
				ILayoutBlock block = cell != null ? cell.BorderBlock : child as ILayoutBlock;

				if (block != null && child.IntersectsVertically(viewPort))
					yield return block;
			}
		}

		#endregion //Methods
	}
}
