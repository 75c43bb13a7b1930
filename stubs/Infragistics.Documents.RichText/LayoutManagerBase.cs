// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The base of the layouts of a document. A layout is made lazily: every query first calls <see cref="EnsureStatusIsComplete"/>,
	/// which lays the document out again when it changed (or the layout's parameters changed) since the last layout. A change sets
	/// <see cref="Status"/> to <see cref="LayoutManagerProcessStatus.WaitingForLayout"/> and schedules the new layout on the
	/// dispatcher. All coordinates are layout coordinates: logical pixels from the top left of the layout, y downward.
	/// </summary>
	public abstract class LayoutManagerBase : INotifyPropertyChanged, IDisposable
	{
		#region Member Variables

		private const double GridlineTolerance = 3;
		private const double RowEdgeTolerance = 3;
		private const double CellSelectionZoneWidth = 6;
		private const double ColumnSelectionZoneHeight = 4;
		private const double ResizeHandleSize = 8;

		private readonly MetricsProvider _metricsProvider;
		private readonly RichTextDocument _document;
		private readonly Dispatcher _dispatcher;
		private readonly Dictionary<NodeBase, LayoutNodeBase> _nodeMap = new Dictionary<NodeBase, LayoutNodeBase>();
		private readonly ReadOnlyDictionary<NodeBase, LayoutNodeBase> _nodeMapReadOnly;
		private readonly List<LayoutNodeBase> _blocks = new List<LayoutNodeBase>();
		private readonly List<ParagraphLayoutNode> _paragraphs = new List<ParagraphLayoutNode>();
		private readonly Dictionary<int, TableRowLayoutNode> _rowEnds = new Dictionary<int, TableRowLayoutNode>();
		private Dictionary<NodeBase, LayoutNodeBase> _newNodeMap;
		private LayoutManagerProcessStatus _status = LayoutManagerProcessStatus.NotFormatted;
		private double _layoutHeight;
		private double _layoutWidth;
		private double _contentRight;
		private bool _isLayoutInvalid = true;
		private RichTextDocumentVersion _layoutVersion;
		private int _layoutVersionNumber;
		private bool _isLayingOut;
		private bool _isCompletionPosted;
		private bool _isDisposed;

		#endregion //Member Variables

		#region Constructor

		internal LayoutManagerBase(MetricsProvider metricsProvider, RichTextDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			this._metricsProvider = metricsProvider ?? new MetricsProvider();
			this._document = document;
			this._dispatcher = Dispatcher.CurrentDispatcher;
			this._nodeMapReadOnly = new ReadOnlyDictionary<NodeBase, LayoutNodeBase>(this._nodeMap);
			this._document.ContentChanged += this.OnDocumentContentChanged;
			this.PostCompletion();
		}

		#endregion //Constructor

		#region Nested CaretContext enum

		/// <summary>
		/// Where the caret of an offset goes when the offset is both the end of one line and the start of the next (a wrapped line).
		/// </summary>
		public enum CaretContext
		{
			/// <summary>At the start of the next line.</summary>
			Default,

			/// <summary>At the end of the previous line (the offset ends a selection).</summary>
			SelectionEnd
		}

		#endregion //Nested CaretContext enum

		#region Properties

		#region Public Properties

		/// <summary>
		/// Returns the state of the layout.
		/// </summary>
		public LayoutManagerProcessStatus Status
		{
			get { return this._status; }
		}

		/// <summary>
		/// Returns the height of the layout: the bottom of its last block (the top padding included).
		/// </summary>
		public double LayoutHeight
		{
			get
			{
				this.EnsureStatusIsComplete();
				return this._layoutHeight;
			}
		}

		/// <summary>
		/// Returns the width of the layout: the right edge of its widest content plus the horizontal padding.
		/// </summary>
		public double LayoutWidth
		{
			get
			{
				this.EnsureStatusIsComplete();
				return this._layoutWidth;
			}
		}

		/// <summary>
		/// Returns the layout node of each document node laid out (paragraphs, tables, rows, cells, hyperlinks, images).
		/// </summary>
		public IDictionary<NodeBase, LayoutNodeBase> NodeMap
		{
			get
			{
				this.EnsureStatusIsComplete();
				return this._nodeMapReadOnly;
			}
		}

		#endregion //Public Properties

		#region Internal Properties

		/// <summary>The document laid out.</summary>
		internal RichTextDocument Document
		{
			get { return this._document; }
		}

		/// <summary>The provider of fonts and text measurements.</summary>
		internal MetricsProvider MetricsProvider
		{
			get { return this._metricsProvider; }
		}

		private bool IsLayoutStale
		{
			get
			{
				if (this._isLayoutInvalid || this._layoutVersion == null)
					return true;

				RichTextDocumentVersion version = this._document.CurrentVersion;
				return version == null || version.Version != this._layoutVersionNumber || version.IsCompatibleWith(this._layoutVersion) == false;
			}
		}

		#endregion //Internal Properties

		#endregion //Properties

		#region Events

		/// <summary>
		/// Raised when <see cref="Status"/>, <see cref="LayoutHeight"/> or <see cref="LayoutWidth"/> changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion //Events

		#region Methods

		#region Public Methods

		#region Dispose

		/// <summary>
		/// Stops following the document and discards the layout.
		/// </summary>
		public void Dispose()
		{
			if (this._isDisposed)
				return;

			this._isDisposed = true;
			this._document.ContentChanged -= this.OnDocumentContentChanged;

			foreach (LayoutNodeBase node in this._nodeMap.Values)
				node.Discard();

			this._nodeMap.Clear();
			this._blocks.Clear();
			this._paragraphs.Clear();
			this._rowEnds.Clear();
		}

		#endregion //Dispose

		#region EnsureStatusIsComplete

		/// <summary>
		/// Lays the document out again when the document or the layout's parameters changed since the last layout, then sets
		/// <see cref="Status"/> to <see cref="LayoutManagerProcessStatus.NormalCompleted"/>.
		/// </summary>
		public void EnsureStatusIsComplete()
		{
			if (this._isDisposed || this._isLayingOut)
				return;

			double oldHeight = this._layoutHeight;
			double oldWidth = this._layoutWidth;

			if (this.IsLayoutStale)
			{
				RichTextDocumentVersion version = this._document.CurrentVersion;

				this._isLayingOut = true;
				try
				{
					this.RunLayout();
				}
				finally
				{
					this._isLayingOut = false;
				}

				this._isLayoutInvalid = false;
				this._layoutVersion = version;
				this._layoutVersionNumber = version != null ? version.Version : 0;
			}

			bool statusChanged = this._status != LayoutManagerProcessStatus.NormalCompleted;
			this._status = LayoutManagerProcessStatus.NormalCompleted;

			if (oldHeight != this._layoutHeight)
				this.RaisePropertyChanged("LayoutHeight");

			if (oldWidth != this._layoutWidth)
				this.RaisePropertyChanged("LayoutWidth");

			if (statusChanged)
				this.RaisePropertyChanged("Status");
		}

		#endregion //EnsureStatusIsComplete

		#region GetBlocksInViewPort

		/// <summary>
		/// Returns the top-level blocks (paragraphs and tables) of the plane that intersect the view port vertically.
		/// </summary>
		/// <param name="viewPort">The visible area in layout coordinates.</param>
		/// <param name="layoutPlane">The plane; only <see cref="LayoutPlane.Middle"/> holds blocks.</param>
		public IEnumerable<ILayoutBlock> GetBlocksInViewPort(Rect viewPort, LayoutPlane layoutPlane = LayoutPlane.Middle)
		{
			this.EnsureStatusIsComplete();

			List<ILayoutBlock> blocks = new List<ILayoutBlock>();
			if (layoutPlane != LayoutPlane.Middle)
				return blocks;

			foreach (LayoutNodeBase block in this._blocks)
			{
				if (block.IntersectsVertically(viewPort))
					blocks.Add((ILayoutBlock)block);
			}

			return blocks;
		}

		#endregion //GetBlocksInViewPort

		#region GetCaretLayoutFromDocumentOffset

		/// <summary>
		/// Returns where the caret of the document offset is drawn: the top left point of the caret, its height and the distance from
		/// the top of its line to the caret's bottom. The caret stands before the character at the offset; at the offset of a paragraph
		/// mark it stands after the paragraph's last character, at the offset of a row-end mark just right of the row's last cell.
		/// </summary>
		/// <param name="documentOffset">The document offset (clamped to the document).</param>
		/// <param name="settingsOverride">Settings (font size, vertical alignment) of the text about to be typed: the caret takes
		/// the height of that font, standing on the line's baseline. Null: the caret is as tall as the line.</param>
		/// <param name="caretContext">Where the caret goes at the boundary of two wrapped lines.</param>
		public CaretLayoutInfo? GetCaretLayoutFromDocumentOffset(int documentOffset, CharacterSettings settingsOverride, LayoutManagerBase.CaretContext caretContext)
		{
			this.EnsureStatusIsComplete();

			TableRowLayoutNode row;
			if (this._rowEnds.TryGetValue(documentOffset, out row))
				return this.GetRowEndCaretLayout(row, settingsOverride);

			ParagraphLayoutNode paragraph = this.GetParagraphAtDocumentOffset(documentOffset);
			if (paragraph == null || paragraph.Lines.Count == 0)
				return null;

			int relativeOffset = this.GetRelativeOffset(paragraph, documentOffset);
			RichTextLine line = paragraph.GetLineAtRelativeOffset(relativeOffset, caretContext == CaretContext.SelectionEnd);
			double x = paragraph.Left + line.GetOffsetX(relativeOffset);
			double lineTop = paragraph.ContentTop + line.Top;
			double top = lineTop;
			double caretHeight = line.Height;

			if (settingsOverride != null && (settingsOverride.FontSize != null || settingsOverride.VerticalAlignment != null))
			{
				RichTextLineContent content = line.GetContentAtOffset(relativeOffset > line.StartOffset ? relativeOffset - 1 : relativeOffset);
				FontSpecification font;
				double shift;
				this.GetOverrideFont(content.CharacterSettings, settingsOverride, out font, out shift);

				caretHeight = font.LineHeight;
				top = lineTop + line.Baseline - font.Baseline - shift;
			}

			return new CaretLayoutInfo(new Point(x, top), caretHeight, top + caretHeight - lineTop);
		}

		#endregion //GetCaretLayoutFromDocumentOffset

		#region GetDocumentOffsetFromLayoutPoint

		/// <summary>
		/// Returns the document offset nearest to the layout point: the block, then the line, nearest to the point vertically, then
		/// the position on that line nearest to it horizontally. Right of a table row gives the row-end mark. Past the end of a line
		/// gives the offset before its line break or paragraph mark (after the mark when <paramref name="includeParagraphMarks"/> is
		/// true), or before the last character of a wrapped line. Returns null when there is no layout.
		/// </summary>
		/// <param name="layoutPoint">The point in layout coordinates.</param>
		/// <param name="includeListNumbers">True to allow the offset of a list number (when the point is over it).</param>
		/// <param name="includeParagraphMarks">True to allow the offset after a paragraph mark.</param>
		public int? GetDocumentOffsetFromLayoutPoint(Point layoutPoint, bool includeListNumbers, bool includeParagraphMarks)
		{
			this.EnsureStatusIsComplete();
			return this.GetDocumentOffsetFromPoint(this._blocks, layoutPoint, includeListNumbers, includeParagraphMarks);
		}

		#endregion //GetDocumentOffsetFromLayoutPoint

		#region GetParagraphAtDocumentOffset

		/// <summary>
		/// Returns the layout of the paragraph that holds the document offset (its list prefix, content or mark); the last paragraph
		/// for an offset at or past the end of the document; null for the offset of a row-end mark.
		/// </summary>
		public ParagraphLayoutNode GetParagraphAtDocumentOffset(int documentOffset)
		{
			this.EnsureStatusIsComplete();

			int count = this._paragraphs.Count;
			if (count == 0 || this._rowEnds.ContainsKey(documentOffset))
				return null;

			int low = 0;
			int high = count - 1;
			while (low < high)
			{
				int middle = (low + high + 1) / 2;
				if (this._paragraphs[middle].StartOffset <= documentOffset)
					low = middle;
				else
					high = middle - 1;
			}

			ParagraphLayoutNode paragraph = this._paragraphs[low];
			if (documentOffset < paragraph.EndOffset || low == count - 1)
				return paragraph;

			return null;
		}

		#endregion //GetParagraphAtDocumentOffset

		#region HitTest

		/// <summary>
		/// Returns what the layout point hits, most specific first, or null when it hits nothing (below the last block). A paragraph's
		/// block reports <see cref="RichTextHitTestResultArea.BelowTextElements"/> (or <see cref="RichTextHitTestResultArea.Hyperlink"/>,
		/// <see cref="RichTextHitTestResultArea.BulletArea"/> over a hyperlink's text or a list number); a table reports the zones
		/// of its cells, gridlines, row edges, row ends, the column selection zone above it, the row selection zone left of it and
		/// the resize handle at its bottom right corner.
		/// </summary>
		/// <param name="layoutPoint">The point in layout coordinates.</param>
		/// <param name="includeAllOverlappingHits">True to add the paragraph after a hyperlink or bullet hit.</param>
		public RichTextHitTestResult[] HitTest(Point layoutPoint, bool includeAllOverlappingHits)
		{
			this.EnsureStatusIsComplete();

			List<RichTextHitTestResult> hits = new List<RichTextHitTestResult>(2);
			this.HitTestBlocks(this._blocks, layoutPoint, includeAllOverlappingHits, hits, true);
			return hits.Count > 0 ? hits.ToArray() : null;
		}

		#endregion //HitTest

		#region ValidateStructure

		/// <summary>
		/// Brings the layout's structure up to date with the document (lays it out again if it changed).
		/// </summary>
		public void ValidateStructure()
		{
			this.EnsureStatusIsComplete();
		}

		#endregion //ValidateStructure

		#endregion //Public Methods

		#region Internal Methods

		#region GetLayoutNode

		/// <summary>
		/// During a layout pass, returns the layout node of the document node: the one of the previous pass if there was one,
		/// otherwise a new one.
		/// </summary>
		internal T GetLayoutNode<T>(NodeBase documentNode, Func<T> create) where T : LayoutNodeBase
		{
			LayoutNodeBase node;
			if (this._nodeMap.TryGetValue(documentNode, out node) == false || node is T == false)
				node = create();

			if (this._newNodeMap != null)
				this._newNodeMap[documentNode] = node;

			return (T)node;
		}

		#endregion //GetLayoutNode

		#region GetLayoutNodeAtDocumentOffset

		/// <summary>
		/// Returns the layout node that holds the document offset and its area: the row for a row-end mark
		/// (<see cref="RichTextHitTestResultArea.NonCellEdge"/>), the hyperlink for hyperlink text, otherwise the paragraph
		/// (<see cref="RichTextHitTestResultArea.BulletArea"/> for its list prefix).
		/// </summary>
		internal LayoutNodeBase GetLayoutNodeAtDocumentOffset(int documentOffset, out RichTextHitTestResultArea area)
		{
			area = RichTextHitTestResultArea.None;
			this.EnsureStatusIsComplete();

			TableRowLayoutNode row;
			if (this._rowEnds.TryGetValue(documentOffset, out row))
			{
				area = RichTextHitTestResultArea.NonCellEdge;
				return row;
			}

			ParagraphLayoutNode paragraph = this.GetParagraphAtDocumentOffset(documentOffset);
			if (paragraph == null || paragraph.Lines.Count == 0)
				return null;

			int relativeOffset = this.GetRelativeOffset(paragraph, documentOffset);
			RichTextLineContent content = paragraph.GetLineAtRelativeOffset(relativeOffset, false).GetContentAtOffset(relativeOffset);

			if (content.IsInListNumberGroup)
			{
				area = RichTextHitTestResultArea.BulletArea;
				return paragraph;
			}

			if (content.Hyperlink != null)
			{
				area = RichTextHitTestResultArea.Hyperlink;
				return content.Hyperlink;
			}

			area = RichTextHitTestResultArea.BelowTextElements;
			return paragraph;
		}

		#endregion //GetLayoutNodeAtDocumentOffset

		#region InvalidateLayout

		/// <summary>
		/// Marks the layout as out of date (a layout parameter changed) and schedules a new layout.
		/// </summary>
		internal void InvalidateLayout()
		{
			this._isLayoutInvalid = true;
			this.SetWaitingForLayout();
		}

		#endregion //InvalidateLayout

		#region LayoutBlocks

		/// <summary>
		/// Lays out a sequence of block nodes (paragraphs and tables) one below the other and returns their total height.
		/// </summary>
		/// <param name="children">The document nodes.</param>
		/// <param name="parentNode">The block that contains them and receives them as child nodes (null at the top level).</param>
		/// <param name="left">The left edge of the blocks.</param>
		/// <param name="top">The top edge of the first block.</param>
		/// <param name="width">The available width (positive infinity: no wrapping).</param>
		/// <param name="offset">The document offset of the first node; returned past the last one.</param>
		internal double LayoutBlocks(IList<NodeBase> children, LayoutNodeBase parentNode, double left, double top, double width, ref int offset)
		{
			List<LayoutNodeBase> target = parentNode != null ? parentNode.ChildNodesInternal : this._blocks;
			double y = top;

			foreach (NodeBase child in children)
			{
				int start = offset;

				ParagraphNode paragraphNode = child as ParagraphNode;
				if (paragraphNode != null)
				{
					ParagraphLayoutNode paragraph = this.GetLayoutNode(paragraphNode, () => new ParagraphLayoutNode(this, paragraphNode));
					y += paragraph.Layout(paragraphNode, left, y, width, parentNode, start);
					this._paragraphs.Add(paragraph);
					this._contentRight = Math.Max(this._contentRight, paragraph.LinesRight);
					target.Add(paragraph);
				}
				else
				{
					TableNode tableNode = child as TableNode;
					if (tableNode != null)
					{
						TableLayoutNode table = this.GetLayoutNode(tableNode, () => new TableLayoutNode(this, tableNode));
						y += table.Layout(tableNode, left, y, width, parentNode, ref offset);
						this._contentRight = Math.Max(this._contentRight, table.Right + TableRowLayoutNode.RowEndCaretWidth);
						target.Add(table);
					}
				}

				offset = start + child.AggregateOffsetCount;
			}

			return y - top;
		}

		#endregion //LayoutBlocks

		#region LayoutDocument

		/// <summary>
		/// Lays out the whole document (called by <see cref="EnsureStatusIsComplete"/> when the layout is out of date) and sets
		/// the layout's extent with <see cref="SetLayoutExtent"/>.
		/// </summary>
		internal abstract void LayoutDocument();

		#endregion //LayoutDocument

		#region RegisterRowEnd

		/// <summary>
		/// Records the row-end mark of a row laid out in the current pass.
		/// </summary>
		internal void RegisterRowEnd(TableRowLayoutNode row)
		{
			this._rowEnds[row.RowEndOffset] = row;
		}

		#endregion //RegisterRowEnd

		#region SetLayoutExtent

		/// <summary>
		/// Sets the extent of the layout made by <see cref="LayoutDocument"/>: its height, and its width to the right edge of its
		/// widest visible content (so that content that fits the target width never asks for a horizontal scroll bar).
		/// </summary>
		internal void SetLayoutExtent(double height)
		{
			this._layoutHeight = height;
			this._layoutWidth = this._contentRight;
		}

		#endregion //SetLayoutExtent

		#endregion //Internal Methods

		#region Private Methods

		#region FindBlockAtY

		private static LayoutNodeBase FindBlockAtY(IList<LayoutNodeBase> blocks, double y)
		{
			if (blocks.Count == 0)
				return null;

			foreach (LayoutNodeBase block in blocks)
			{
				if (y < block.Bottom)
					return block;
			}

			return blocks[blocks.Count - 1];
		}

		#endregion //FindBlockAtY

		#region FindCellAtX

		private static TableCellLayoutNode FindCellAtX(TableRowLayoutNode row, double x)
		{
			TableCellLayoutNode result = null;
			foreach (LayoutNodeBase child in row.ChildNodesInternal)
			{
				result = (TableCellLayoutNode)child;
				if (x < result.Right)
					break;
			}

			return result;
		}

		#endregion //FindCellAtX

		#region GetDocumentOffsetFromPoint

		private int? GetDocumentOffsetFromPoint(IList<LayoutNodeBase> blocks, Point point, bool includeListNumbers, bool includeParagraphMarks)
		{
			LayoutNodeBase block = FindBlockAtY(blocks, point.Y);

			ParagraphLayoutNode paragraph = block as ParagraphLayoutNode;
			if (paragraph != null)
			{
				RichTextLine line = paragraph.GetLineAtY(point.Y);
				if (line == null)
					return paragraph.StartOffset;

				return paragraph.StartOffset + line.GetOffsetFromX(point.X - paragraph.Left, includeListNumbers, includeParagraphMarks);
			}

			TableLayoutNode table = block as TableLayoutNode;
			if (table != null)
			{
				TableRowLayoutNode row = FindBlockAtY(table.ChildNodesInternal, point.Y) as TableRowLayoutNode;
				if (row == null)
					return null;

				TableCellLayoutNode cell = FindCellAtX(row, point.X);
				if (cell == null || point.X > row.CellsRight + GridlineTolerance)
					return row.RowEndOffset;

				return this.GetDocumentOffsetFromPoint(cell.ChildNodesInternal, point, includeListNumbers, includeParagraphMarks);
			}

			return null;
		}

		#endregion //GetDocumentOffsetFromPoint

		#region GetOverrideFont

		private void GetOverrideFont(CharacterSettings settings, CharacterSettings settingsOverride, out FontSpecification font, out double shift)
		{
			CharacterSettings merged = CharacterSettings.Resolve(settings);
			merged.MergeFrom(settingsOverride);
			font = this._metricsProvider.GetFont(merged, false);
			shift = MetricsProvider.GetBaselineShift(merged);
		}

		#endregion //GetOverrideFont

		#region GetRelativeOffset

		private int GetRelativeOffset(ParagraphLayoutNode paragraph, int documentOffset)
		{
			int length = paragraph.EndOffset - paragraph.StartOffset;
			return Math.Max(0, Math.Min(length - 1, documentOffset - paragraph.StartOffset));
		}

		#endregion //GetRelativeOffset

		#region GetRowEndCaretLayout

		private CaretLayoutInfo GetRowEndCaretLayout(TableRowLayoutNode row, CharacterSettings settingsOverride)
		{
			FontSpecification font;
			double shift;
			this.GetOverrideFont(null, settingsOverride, out font, out shift);

			double top = row.Top + TableCellLayoutNode.MarginY;
			return new CaretLayoutInfo(new Point(row.CellsRight + 2, top), font.LineHeight, font.LineHeight);
		}

		#endregion //GetRowEndCaretLayout

		#region HitTestBlocks

		private void HitTestBlocks(IList<LayoutNodeBase> blocks, Point point, bool includeAllOverlappingHits, List<RichTextHitTestResult> hits, bool isTopLevel)
		{
			if (blocks.Count == 0)
				return;

			foreach (LayoutNodeBase candidate in blocks)
			{
				TableLayoutNode candidateTable = candidate as TableLayoutNode;
				if (candidateTable != null && HitTestTableZones(candidateTable, point, hits))
					return;
			}

			LayoutNodeBase block = null;
			foreach (LayoutNodeBase candidate in blocks)
			{
				if (point.Y >= candidate.Top && point.Y < candidate.Bottom)
				{
					block = candidate;
					break;
				}
			}

			if (block == null)
			{
				if (point.Y < blocks[0].Top && (isTopLevel == false || point.Y >= 0))
					block = blocks[0];
				else if (isTopLevel == false && point.Y >= blocks[blocks.Count - 1].Bottom)
					block = blocks[blocks.Count - 1];
				else
					return;
			}

			ParagraphLayoutNode paragraph = block as ParagraphLayoutNode;
			if (paragraph != null)
			{
				HitTestParagraph(paragraph, point, includeAllOverlappingHits, hits);
				return;
			}

			TableLayoutNode table = block as TableLayoutNode;
			if (table != null)
				this.HitTestTable(table, point, includeAllOverlappingHits, hits);
		}

		#endregion //HitTestBlocks

		#region HitTestParagraph

		private static void HitTestParagraph(ParagraphLayoutNode paragraph, Point point, bool includeAllOverlappingHits, List<RichTextHitTestResult> hits)
		{
			RichTextHitTestResultArea area = RichTextHitTestResultArea.BelowTextElements;
			LayoutNodeBase node = paragraph;

			if (point.Y >= paragraph.ContentTop && point.Y < paragraph.ContentBottom)
			{
				RichTextLine line = paragraph.GetLineAtY(point.Y);
				RichTextLineContent content = line != null ? line.GetContentAtX(point.X - paragraph.Left) : null;

				if (content != null)
				{
					if (content.IsInListNumberGroup && content.OffsetCount > 0)
					{
						area = RichTextHitTestResultArea.BulletArea;
					}
					else if (content.Hyperlink != null && content.IsParagraphMark == false)
					{
						area = RichTextHitTestResultArea.Hyperlink;
						node = content.Hyperlink;
					}
				}
			}

			hits.Add(new RichTextHitTestResult(area, node));

			if (includeAllOverlappingHits && area != RichTextHitTestResultArea.BelowTextElements)
				hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.BelowTextElements, paragraph));
		}

		#endregion //HitTestParagraph

		#region HitTestTable

		private void HitTestTable(TableLayoutNode table, Point point, bool includeAllOverlappingHits, List<RichTextHitTestResult> hits)
		{
			TableRowLayoutNode row = FindBlockAtY(table.ChildNodesInternal, point.Y) as TableRowLayoutNode;
			if (row == null)
				return;

			if (point.X < table.Left)
			{
				hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.SelectRow, row));
				return;
			}

			foreach (LayoutNodeBase child in row.ChildNodesInternal)
			{
				if (Math.Abs(point.X - child.Right) <= GridlineTolerance)
				{
					hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.ColumnResizeRightSide, child));
					return;
				}
			}

			// The bottom edge of this row, or of the row above when the point is at the top of this one.
			TableRowLayoutNode edgeRow = null;
			if (Math.Abs(point.Y - row.Bottom) <= RowEdgeTolerance)
			{
				edgeRow = row;
			}
			else if (row.Row > 0 && Math.Abs(point.Y - row.Top) <= RowEdgeTolerance)
			{
				edgeRow = table.GetRowAtIndex(row.Row - 1) as TableRowLayoutNode;
			}

			if (edgeRow != null && point.X <= edgeRow.CellsRight)
			{
				TableCellLayoutNode edgeCell = FindCellAtX(edgeRow, point.X);
				if (edgeCell != null)
				{
					hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.RowResizeBottomSide, edgeCell));
					return;
				}
			}

			TableCellLayoutNode cell = FindCellAtX(row, point.X);
			if (cell == null || point.X > row.CellsRight)
			{
				hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.NonCellEdge, row));
				return;
			}

			if (point.X < cell.Left + CellSelectionZoneWidth)
			{
				hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.SelectCell, cell));
				return;
			}

			this.HitTestBlocks(cell.ChildNodesInternal, point, includeAllOverlappingHits, hits, false);
		}

		#endregion //HitTestTable

		#region HitTestTableZones

		/// <summary>
		/// Hit tests the zones just outside a table: the column selection zone above it and the resize handle below its right end.
		/// </summary>
		private static bool HitTestTableZones(TableLayoutNode table, Point point, List<RichTextHitTestResult> hits)
		{
			if (table.ChildNodesInternal.Count == 0)
				return false;

			if (point.X >= table.Left && point.X <= table.Right && point.Y >= table.Top - ColumnSelectionZoneHeight && point.Y < table.Top + 1)
			{
				TableCellLayoutNode cell = FindCellAtX((TableRowLayoutNode)table.ChildNodesInternal[0], point.X);
				if (cell != null)
				{
					hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.SelectColumn, cell));
					return true;
				}
			}

			if (point.X >= table.Right && point.X <= table.Right + ResizeHandleSize && point.Y >= table.Bottom && point.Y <= table.Bottom + ResizeHandleSize)
			{
				// Reported on the last row, so that a selection drag over the handle has a row to extend to (the table follows from it).
				hits.Add(new RichTextHitTestResult(RichTextHitTestResultArea.ResizeRectangle, table.GetRowAtIndex(table.ChildNodesInternal.Count - 1)));
				return true;
			}

			return false;
		}

		#endregion //HitTestTableZones

		#region OnDocumentContentChanged

		private void OnDocumentContentChanged(object sender, DocumentContentChangedEventArgs e)
		{
			// A handler that ran before this one may already have brought the layout up to date.
			if (this.IsLayoutStale)
				this.SetWaitingForLayout();
		}

		#endregion //OnDocumentContentChanged

		#region PostCompletion

		private void PostCompletion()
		{
			if (this._isCompletionPosted || this._isDisposed)
				return;

			this._isCompletionPosted = true;
			this._dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				this._isCompletionPosted = false;
				this.EnsureStatusIsComplete();
			}));
		}

		#endregion //PostCompletion

		#region RaisePropertyChanged

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion //RaisePropertyChanged

		#region RunLayout

		private void RunLayout()
		{
			this._newNodeMap = new Dictionary<NodeBase, LayoutNodeBase>();
			this._blocks.Clear();
			this._paragraphs.Clear();
			this._rowEnds.Clear();
			this._contentRight = 0;

			try
			{
				this.LayoutDocument();
			}
			finally
			{
				foreach (KeyValuePair<NodeBase, LayoutNodeBase> pair in this._nodeMap)
				{
					LayoutNodeBase newNode;
					if (this._newNodeMap.TryGetValue(pair.Key, out newNode) == false || ReferenceEquals(newNode, pair.Value) == false)
						pair.Value.Discard();
				}

				this._nodeMap.Clear();
				foreach (KeyValuePair<NodeBase, LayoutNodeBase> pair in this._newNodeMap)
					this._nodeMap.Add(pair.Key, pair.Value);

				this._newNodeMap = null;
			}
		}

		#endregion //RunLayout

		#region SetWaitingForLayout

		private void SetWaitingForLayout()
		{
			if (this._isDisposed)
				return;

			if (this._status != LayoutManagerProcessStatus.WaitingForLayout)
			{
				this._status = LayoutManagerProcessStatus.WaitingForLayout;
				this.RaisePropertyChanged("Status");
			}

			this.PostCompletion();
		}

		#endregion //SetWaitingForLayout

		#endregion //Private Methods

		#endregion //Methods
	}
}
