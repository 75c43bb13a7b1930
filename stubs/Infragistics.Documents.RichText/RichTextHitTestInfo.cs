// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The result of hit testing a point or a document offset against a layout: the hits, the area the mouse actions use, the
	/// layout nodes and document nodes at the point (paragraph, table, row, cell), the point in layout and text area coordinates
	/// and the nearest document offset.
	/// </summary>
	public class RichTextHitTestInfo
	{
		#region Member Variables

		private readonly LayoutManagerBase _layoutManager;
		private RichTextHitTestResultArea _hitTestArea;
		private RichTextHitTestResult[] _hits;
		private Point _textAreaPoint;
		private int _documentOffset;
		private ParagraphLayoutNode _paragraphLayoutNode;
		private TableLayoutNode _tableLayoutNode;
		private TableRowLayoutNode _tableRowLayoutNode;
		private TableCellLayoutNode _tableCellLayoutNode;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates hit test information for the given layout.
		/// </summary>
		public RichTextHitTestInfo(LayoutManagerBase layoutManager)
		{
			this._layoutManager = layoutManager;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the area of the first hit (<see cref="RichTextHitTestResultArea.None"/> when nothing was hit).
		/// </summary>
		public RichTextHitTestResultArea HitTestArea
		{
			get { return this._hitTestArea; }
		}

		/// <summary>
		/// Returns the hits (most specific first), or null when nothing was hit.
		/// </summary>
		public RichTextHitTestResult[] Hits
		{
			get { return this._hits; }
		}

		/// <summary>
		/// Returns true when something was hit.
		/// </summary>
		public bool HasHits
		{
			get { return this._hits != null && this._hits.Length > 0; }
		}

		/// <summary>
		/// Returns true when the point or offset is in a table.
		/// </summary>
		public bool IsInTable
		{
			get { return this._tableLayoutNode != null; }
		}

		/// <summary>
		/// Returns the point in text area coordinates.
		/// </summary>
		public Point TextAreaPoint
		{
			get { return this._textAreaPoint; }
		}

		/// <summary>
		/// Returns the paragraph at the point or offset, or null.
		/// </summary>
		public ParagraphLayoutNode ParagraphLayoutNode
		{
			get { return this._paragraphLayoutNode; }
		}

		/// <summary>
		/// Returns the (innermost) table at the point or offset, or null.
		/// </summary>
		public TableLayoutNode TableLayoutNode
		{
			get { return this._tableLayoutNode; }
		}

		/// <summary>
		/// Returns the table row at the point or offset, or null.
		/// </summary>
		public TableRowLayoutNode TableRowLayoutNode
		{
			get { return this._tableRowLayoutNode; }
		}

		/// <summary>
		/// Returns the table cell at the point or offset, or null (also null at the end of a row).
		/// </summary>
		public TableCellLayoutNode TableCellLayoutNode
		{
			get { return this._tableCellLayoutNode; }
		}

		/// <summary>
		/// Returns the document node of <see cref="TableLayoutNode"/>.
		/// </summary>
		public TableNode TableNode
		{
			get { return this._tableLayoutNode != null ? this._tableLayoutNode.DocumentNode as TableNode : null; }
		}

		/// <summary>
		/// Returns the document node of <see cref="TableRowLayoutNode"/>.
		/// </summary>
		public TableRowNode TableRowNode
		{
			get { return this._tableRowLayoutNode != null ? this._tableRowLayoutNode.DocumentNode as TableRowNode : null; }
		}

		/// <summary>
		/// Returns the document node of <see cref="TableCellLayoutNode"/>.
		/// </summary>
		public TableCellNode TableCellNode
		{
			get { return this._tableCellLayoutNode != null ? this._tableCellLayoutNode.DocumentNode as TableCellNode : null; }
		}

		#endregion //Properties

		#region Methods

		#region Public Methods

		/// <summary>
		/// Hit tests a point given in layout coordinates; the text area point is the layout point moved up by the vertical view offset.
		/// </summary>
		/// <param name="layoutPoint">The point in layout coordinates.</param>
		/// <param name="verticalViewOffset">The vertical scroll offset of the view.</param>
		/// <param name="includeAllOverlappingHits">True to report the containing paragraph after a hyperlink or bullet hit.</param>
		public void Update(Point layoutPoint, double verticalViewOffset, bool includeAllOverlappingHits)
		{
			this.Update(layoutPoint, new Point(layoutPoint.X, layoutPoint.Y - verticalViewOffset), includeAllOverlappingHits);
		}

		/// <summary>
		/// Hit tests a point given in layout coordinates and in text area coordinates.
		/// </summary>
		/// <param name="layoutPoint">The point in layout coordinates.</param>
		/// <param name="textAreaPoint">The same point in text area coordinates.</param>
		/// <param name="includeAllOverlappingHits">True to report the containing paragraph after a hyperlink or bullet hit.</param>
		public void Update(Point layoutPoint, Point textAreaPoint, bool includeAllOverlappingHits)
		{
			this.Reset();
			this._textAreaPoint = textAreaPoint;

			if (this._layoutManager == null)
				return;

			this._documentOffset = this._layoutManager.GetDocumentOffsetFromLayoutPoint(layoutPoint, false, false) ?? 0;
			this._hits = this._layoutManager.HitTest(layoutPoint, includeAllOverlappingHits);

			if (this._hits != null)
			{
				this._hitTestArea = this._hits[0].Area;
				this.SetNodes(this._hits[0].LayoutNode);
			}
			else
			{
				this.SetNodes(this._layoutManager.GetParagraphAtDocumentOffset(this._documentOffset));
			}
		}

		/// <summary>
		/// Fills the information for a document offset: the nodes that hold it, the area (text, bullet, hyperlink, or
		/// <see cref="RichTextHitTestResultArea.NonCellEdge"/> for a row-end mark) and the caret point of the offset.
		/// </summary>
		/// <param name="documentOffset">The document offset.</param>
		/// <param name="verticalViewOffset">The vertical scroll offset of the view.</param>
		/// <param name="includeAllOverlappingHits">True to report the containing paragraph after a hyperlink or bullet hit.</param>
		public void Update(int documentOffset, double verticalViewOffset, bool includeAllOverlappingHits)
		{
			this.Reset();
			this._documentOffset = documentOffset;

			if (this._layoutManager == null)
				return;

			RichTextHitTestResultArea area;
			LayoutNodeBase node = this._layoutManager.GetLayoutNodeAtDocumentOffset(documentOffset, out area);
			if (node == null)
				return;

			this._hitTestArea = area;
			this._hits = includeAllOverlappingHits && node is HyperlinkLayoutNode
				? new RichTextHitTestResult[] { new RichTextHitTestResult(area, node), new RichTextHitTestResult(RichTextHitTestResultArea.BelowTextElements, node.ParentNode) }
				: new RichTextHitTestResult[] { new RichTextHitTestResult(area, node) };
			this.SetNodes(node);

			CaretLayoutInfo? caret = this._layoutManager.GetCaretLayoutFromDocumentOffset(documentOffset, null, LayoutManagerBase.CaretContext.Default);
			if (caret != null)
			{
				Point layoutPoint = caret.Value.OverallTopLeftCaretPoint;
				this._textAreaPoint = new Point(layoutPoint.X, layoutPoint.Y - verticalViewOffset);
			}
		}

		/// <summary>
		/// Returns a copy of the information.
		/// </summary>
		public RichTextHitTestInfo Clone()
		{
			return (RichTextHitTestInfo)this.MemberwiseClone();
		}

		/// <summary>
		/// Returns the document offset nearest to the point (or the offset given).
		/// </summary>
		public int GetDocumentOffset()
		{
			return this._documentOffset;
		}

		#endregion //Public Methods

		#region Private Methods

		private void Reset()
		{
			this._hitTestArea = RichTextHitTestResultArea.None;
			this._hits = null;
			this._documentOffset = 0;
			this._textAreaPoint = default(Point);
			this._paragraphLayoutNode = null;
			this._tableLayoutNode = null;
			this._tableRowLayoutNode = null;
			this._tableCellLayoutNode = null;
		}

		private void SetNodes(LayoutNodeBase node)
		{
			for (; node != null; node = node.ParentNode)
			{
				if (this._paragraphLayoutNode == null && this._tableCellLayoutNode == null && node is ParagraphLayoutNode)
					this._paragraphLayoutNode = (ParagraphLayoutNode)node;
				else if (this._tableCellLayoutNode == null && node is TableCellLayoutNode)
					this._tableCellLayoutNode = (TableCellLayoutNode)node;
				else if (this._tableRowLayoutNode == null && node is TableRowLayoutNode)
					this._tableRowLayoutNode = (TableRowLayoutNode)node;
				else if (this._tableLayoutNode == null && node is TableLayoutNode)
				{
					this._tableLayoutNode = (TableLayoutNode)node;
					return;
				}
			}
		}

		#endregion //Private Methods

		#endregion //Methods
	}
}
