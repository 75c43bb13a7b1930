/*
 * Draws the editor's selection highlight as translucent rectangles on the selection adornment
 * layer, and recolors it as the view gains or loses activation and focus. The constructor
 * subscribes to view and selection-manager events and builds one canvas holding two Paths: one for
 * selected list indicators and one for ordinary text selection. OnUnloaded detaches the same
 * handlers and removes the canvas. Layout changes rebuild both geometries and the colors.
 * Selection-manager changes to "Length" and "ListIndicatorSelections" show, hide or rebuild the
 * matching path. Text geometry comes from walking the sorted selection ranges against the visible
 * lines sorted by start offset, giving one rectangle per selected line segment plus one per fully
 * selected table cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// An internal class derived from <see cref="RichTextAdornmentGeneratorBase"/> that will display the main 
    /// selection Path of a <see cref="XamRichTextEditor"/>, and subscribe to events to change its colors appropriately.
    /// </summary>
    internal class SelectionAdornmentGenerator : RichTextAdornmentGeneratorBase
    {
        #region Constants

        private const double MIN_LINE_SELECTION_WIDTH = 6;

        #endregion //Constants

        #region Member Variables

        /// <summary>
        /// Hosts both selection paths so they are added to and removed from the adornment layer as
        /// a single adornment.
        /// </summary>
        private Canvas _selectionPathCanvas;
        /// <summary>
        /// Filled with the active or inactive highlight brush; its Data is replaced by a fresh
        /// GeometryGroup of rectangles on each rebuild.
        /// </summary>
        private Path _selectionPath;
        /// <summary>
        /// Added to the canvas before _selectionPath, so list indicator highlights are drawn
        /// beneath the text highlight.
        /// </summary>
        private Path _selectionPathListIndicators;
        /// <summary>
        /// The handle returned by AddAdornment; OnUnloaded needs it to remove the canvas from the
        /// layer.
        /// </summary>
        private AdornmentInfo _selectionAdornmentInfo;

        private RichDocumentView _documentView;
        private ViewSelectionManager _selectionManager;
        /// <summary>
        /// Set only by InitializeAdornments and cleared by OnUnloaded; every update method and the
        /// selection handler return early while it is false, because the paths don't exist yet.
        /// </summary>
        private bool _adornmentsInitialized;

        /// <summary>
        /// ThreadStatic gives each thread its own lazily created brush, since a WPF SolidColorBrush
        /// that isn't frozen can only be used on the thread that created it.
        /// </summary>
        [ThreadStatic]
        private static SolidColorBrush s_listIndicatorSelectionBrush;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Creates a new instance using the <see cref="RichDocumentView"/>.
        /// </summary>
        /// <param name="documentView">
        /// The <see cref="RichDocumentView"/> that contains the <see cref="AdornmentLayer"/> for this instance.
        /// </param>
        internal SelectionAdornmentGenerator(RichDocumentView documentView)
            : base(documentView, AdornmentLayerInfo.Selection)
        {
            // Both arguments are validated before any event is subscribed, so a failed
            // construction leaves no handlers attached.
            CoreUtilities.ValidateNotNull(documentView, "documentView");
            CoreUtilities.ValidateNotNull(documentView.SelectionManager, "documentView.SelectionManager");

            this._documentView = documentView;
            this._selectionManager = documentView.SelectionManager;

            // Each subscription here has a matching removal in OnUnloaded; a handler added here
            // without one would keep this generator alive and updating after unload.
            documentView.LayoutChanged += new EventHandler<RichDocumentViewLayoutChangedEventArgs>(_documentView_LayoutChanged);
            this._documentView.Activated += new EventHandler<EventArgs>(this._documentView_ActivationChanged);
            this._documentView.Deactivated += new EventHandler<EventArgs>(this._documentView_ActivationChanged);
            this._documentView.FocusLost += new EventHandler<EventArgs>(_documentView_FocusChange);
            this._documentView.FocusReceived += new EventHandler<EventArgs>(_documentView_FocusChange);

            this._selectionManager.PropertyChanged += new PropertyChangedEventHandler(this._selectionManager_PropertyChanged);

            // May do nothing if the AdornmentLayer isn't available yet; OnTextAreaInitialized
            // calls it again later.
            InitializeAdornments();
        }

        #endregion //Constructor

        #region Base Class Overrides

        #region OnRefreshAdornments

        /// <summary>
        /// Forces the <see cref="RichTextAdornmentGeneratorBase"/> to update the adornments.
        /// </summary>
        protected internal override void OnRefreshAdornments()
        {
            // Rebuilds only for a non-empty selection; with Start equal to End the existing
            // geometry is left alone, and the path's visibility is handled by the "Length" case of
            // the property handler.
            if (this._selectionManager.Selection.Start != this._selectionManager.Selection.End)
                this.UpdateSelectionPathGeometry();
        }

        #endregion //OnRefreshAdornments

        #region OnTextAreaInitialized

        /// <summary>
        /// Invoked after the RichTextArea has finished its initialization.
        /// </summary>
        protected internal override void OnTextAreaInitialized()
        {
            base.OnTextAreaInitialized();

            // Has no effect if the constructor already created the adornments, because
            // InitializeAdornments checks _adornmentsInitialized first.
            this.InitializeAdornments();
        }

        #endregion //OnTextAreaInitialized

        #region OnUnloaded

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        protected internal override void OnUnloaded()
        {
            // Removing with a new delegate instance works because delegates compare equal when
            // their target and method match.
            this._documentView.LayoutChanged -= new EventHandler<RichDocumentViewLayoutChangedEventArgs>(this._documentView_LayoutChanged);
            this._documentView.Activated -= new EventHandler<EventArgs>(this._documentView_ActivationChanged);
            this._documentView.Deactivated -= new EventHandler<EventArgs>(this._documentView_ActivationChanged);
            this._documentView.FocusLost -= new EventHandler<EventArgs>(this._documentView_FocusChange);
            this._documentView.FocusReceived -= new EventHandler<EventArgs>(this._documentView_FocusChange);

            this._selectionManager.PropertyChanged -= new PropertyChangedEventHandler(this._selectionManager_PropertyChanged);

            // The canvas is removed only if it was added; before initialization there is nothing
            // on the layer and the layer may be null.
            if (this._adornmentsInitialized)
            {
                this.AdornmentLayer.RemoveAdornment(this._selectionAdornmentInfo);
                this._selectionAdornmentInfo = null;
                this._selectionPathCanvas = null;
                this._selectionPath = null;
                this._selectionPathListIndicators = null;

                // Resetting the flag lets a later OnTextAreaInitialized call build the adornments
                // again.
                this._adornmentsInitialized = false;
            }
        }

        #endregion //OnUnloaded

        #endregion // Base Class Overrides

        #region Properties

        #region ListIndicatorSelectionBrush

        private static System.Windows.Media.Brush ListIndicatorSelectionBrush
        {
            get
            {
                // Created on first use per thread; an alpha of 90 out of 255 gives a gray at about
                // 35% opacity, so the list number beneath stays readable.
                if ( s_listIndicatorSelectionBrush == null )
                    s_listIndicatorSelectionBrush = new SolidColorBrush( Color.FromArgb( 90, 96, 96, 96 ) );
                return s_listIndicatorSelectionBrush;
            }
        }

        #endregion //ListIndicatorSelectionBrush

        #endregion //Properties

        #region Event Handlers

        #region _documentView_ActivationChanged

        /// <summary>
        /// Activation and deactivation share one handler because the brush choice depends only on
        /// the view's current state, not on which event fired.
        /// </summary>
        private void _documentView_ActivationChanged(object sender, EventArgs e)
        {
            this.UpdateSelectionPathColors();
        }

        #endregion // _documentView_ActivationChanged

        #region _documentView_FocusChange

        /// <summary>
        /// Focus gain and loss both re-evaluate the brush, since UpdateSelectionPathColors reads
        /// the focus state itself.
        /// </summary>
        private void _documentView_FocusChange(object sender, EventArgs e)
        {
            this.UpdateSelectionPathColors();

        }

        #endregion //_documentView_FocusChange

        #region _documentView_LayoutChanged

        /// <summary>
        /// A layout change moves lines, so both geometries are rebuilt; the colors are refreshed
        /// first so the new geometry isn't shown with a stale brush.
        /// </summary>
        private void _documentView_LayoutChanged(object sender, RichDocumentViewLayoutChangedEventArgs e)
        {
            UpdateSelectionPathColors();
            UpdateSelectionPathGeometry();
            UpdateListIndicatorSelectionPathGeometry();
        }

        #endregion //_documentView_LayoutChanged

        #region _selectionManager_PropertyChanged

        private void _selectionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection changes can arrive before the text area is initialized, when the paths
            // don't exist yet.
            if (!this._adornmentsInitialized)
                return;

            switch (e.PropertyName)
            {
                case "Length":
                    {
                        // During a mouse multi-select the path is rebuilt even when Start equals
                        // End, because the geometry comes from all sorted selection ranges, not
                        // only from Start and End.
                        if (this._selectionManager.Selection.Start == this._selectionManager.Selection.End &&
                            this._selectionManager.CurrentMouseActivityType != ViewSelectionManager.MouseActivityType.MultiSelect)
                        {
                            // Collapsing keeps the old Data; it is replaced on the next non-empty
                            // change before the path is shown again.
                            this._selectionPath.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            this.UpdateSelectionPathColors();

                            // The geometry is rebuilt before the path becomes visible, so a stale
                            // shape is never shown.
                            this.UpdateSelectionPathGeometry();
                            this._selectionPath.Visibility = Visibility.Visible;
                        }
                        break;
                    }
                case "ListIndicatorSelections":
                    {
                        // Hides the list indicator path when no indicator is selected; otherwise
                        // rebuilds and shows it.
                        if ( !this._selectionManager.Selection.IsListIndicatorSelected )
                            this._selectionPathListIndicators.Visibility = Visibility.Collapsed;
                        else
                        {
                            this.UpdateSelectionPathColors();

                            this.UpdateListIndicatorSelectionPathGeometry();
                            this._selectionPathListIndicators.Visibility = Visibility.Visible;
                        }
                        break;
                    }
            }
        }

        #endregion //_selectionManager_PropertyChanged

        #endregion //Event Handlers

        #region Methods

        #region GetTableCellNodeFromOffset
        /// <summary>
        /// Walks up the parent chain from the node at the offset to the nearest TableCellNode. It
        /// returns the innermost cell for nested tables, and null when the offset isn't inside a
        /// cell or no node is found.
        /// </summary>
        private TableCellNode GetTableCellNodeFromOffset(int documentOffset, RichTextDocument document)
        {
            NodeBase node = document.GetNodeAtDocumentOffset(documentOffset);

            while (node != null && !(node is TableCellNode))
                node = node.Parent;

            return node as TableCellNode;
        }
        #endregion //GetTableCellNodeFromOffset	

        #region InitializeAdornments

        private void InitializeAdornments()
        {
            // Repeated calls do nothing once built; the call also returns while the adornment
            // layer is missing, leaving the flag false so a later call can build.
            if ( this._adornmentsInitialized || this.AdornmentLayer == null )
                return;

            this._selectionPathCanvas = new Canvas();

            // SelectionPath
            this._selectionPath = new Path();

            // SelectionPathBusinessObjects ListIndicators
            this._selectionPathListIndicators = new Path();

            // Children order sets z-order, so the list indicator path is drawn below the text
            // selection path.
            this._selectionPathCanvas.Children.Add( this._selectionPathListIndicators );
            this._selectionPathCanvas.Children.Add( this._selectionPath );

            // Placing the canvas at (0,0) lets rectangle coordinates computed in text-area space
            // be used without translation.
            this._selectionAdornmentInfo = this.AdornmentLayer.AddAdornment(this._selectionPathCanvas, new Point(0, 0), null);

            this._adornmentsInitialized = true;
        }

        #endregion //InitializeAdornments

        #region UpdateListIndicatorSelectionPathGeometry

        /// <summary>
        /// Builds one rectangle per selected list indicator range, spanning the range horizontally
        /// and its line's height vertically.
        /// </summary>
        private void UpdateListIndicatorSelectionPathGeometry()
        {
            if ( !this._adornmentsInitialized )
                return;

            ViewSelectionManager viewSelection = this._selectionManager;
            List<Range> businessObjectSelections = viewSelection.Selection.SelectedListIndicators;
            int boCount = businessObjectSelections.Count;

            // With no indicators selected the geometry is cleared instead of keeping old
            // rectangles.
            if ( boCount < 1 )
            {
                this._selectionPathListIndicators.Data = null;
                return;
            }

            RichDocumentView docView = this.DocumentView;

            int boIndex = 0;
            GeometryGroup selectionPathListIndicatorsGeometryGroup = new GeometryGroup();

            while ( boIndex < boCount )
            {
                Range boRange = businessObjectSelections[boIndex];

                ILayoutBlock layoutNode;
                IRichTextLine richTextLine;
                // Ranges whose start has no laid-out block and line produce no rectangle.
                bool foundLayoutNode = docView.LayoutBlockLineFromDocumentOffset( boRange.Start, out layoutNode, out richTextLine );

                if ( foundLayoutNode )
                {
                    ParagraphLayoutNode paragraphLayoutNode = layoutNode as ParagraphLayoutNode;
                    Point? rangeStartTextAreaPoint = docView.TextAreaPointFromDocumentOffset( boRange.Start, false );
                    Point? rangeEndTextAreaPoint = docView.TextAreaPointFromDocumentOffset( boRange.End, false );

                    if ( rangeStartTextAreaPoint.HasValue && rangeEndTextAreaPoint.HasValue )
                    {
                        double offsetY;

                        // The Y value is the line's offset inside its paragraph plus the
                        // paragraph's overall offset, minus the scroll offset. For example, 20 +
                        // 300 - 250 puts the line top at 70.
                        offsetY = richTextLine.RelativeOffsetY.LogicalPixels + paragraphLayoutNode.OverallOffsetY.LogicalPixels;
                        offsetY -= docView.VerticalViewOffset;

                        Point offsetAdjustedRangeStart = rangeStartTextAreaPoint.Value;
                        // Only X comes from the text point; Y is the line top, so the rectangle
                        // covers the whole line height.
                        Point adjustedRangeStart = new Point( offsetAdjustedRangeStart.X, offsetY );

                        // The 2 pixel reduction here is to make it so that the highlighting doesn't
                        // appear to go into the following line at all.
                        Point adjustedRangeEnd = new Point( rangeEndTextAreaPoint.Value.X, offsetY + richTextLine.OverallHeight.LogicalPixels - 2 );

                        // Create a region that encompasses our range
                        RectangleGeometry rect = new RectangleGeometry();
                        // Rect built from two points takes the smallest box holding both. For
                        // example, X 10 to 30 at top 70 on an 18-pixel line gives a box 20 wide
                        // and 16 tall.
                        rect.Rect = new Rect( adjustedRangeStart, adjustedRangeEnd );

                        selectionPathListIndicatorsGeometryGroup.Children.Add( rect );
                    }
                }

                boIndex++;
            }

            // The whole geometry is replaced on each call, so rectangles for deselected indicators
            // disappear.
            this._selectionPathListIndicators.Data = selectionPathListIndicatorsGeometryGroup;
        }

        #endregion //UpdateListIndicatorSelectionPathGeometry

        #region UpdateSelectionPathGeometry

        /// <summary>
        /// Rebuilds the text selection geometry from all selection ranges against the lines
        /// currently visible in every layout plane.
        /// </summary>
        private void UpdateSelectionPathGeometry()
        {
            if ( !this._adornmentsInitialized )
                return;

            RichDocumentView documentView = this._documentView;
            ViewSelectionManager viewSelection = this._selectionManager;

            Selection selection = viewSelection.Selection;
            bool listIndicatorSelected = selection.IsListIndicatorSelected;

            // With no visible lines the method returns early, leaving the previous Data in place.
            if ( documentView.VisibleLinesInMiddleLayerCount < 1 )
                return;

            // Sorted ranges let the loop stop at the first range that starts past the last visible
            // offset.
            List<Range> selectionRanges = documentView.Selection.GetSortedRanges();
            int rangeIndex = 0;
            // Nonzero fill keeps overlapping rectangles, such as a table cell box and a line box,
            // filled solidly instead of cancelling out as EvenOdd would.
            GeometryGroup selectionPathGeometryGroup = new GeometryGroup() { FillRule = FillRule.Nonzero };

            List<LineElementProxy> allVisibleLines = documentView.GetAllVisibleLinesInAllLayoutPlanes();
            double verticalViewOffset = documentView.VerticalViewOffset;

            // We are using this to keep track of the tablecell layouts that we've already highlighted so that we 
            // don't highlight them multiple times.
            Dictionary<TableCellLayoutNode, Rect> highlightedTableCells = new Dictionary<TableCellLayoutNode, Rect>();

            // Precalculate as much data as possible outside of the loop
            Dictionary<LineElementProxy, LineElementProxyInfo> cachedLineInformation = new Dictionary<LineElementProxy, LineElementProxyInfo>(allVisibleLines.Count());

            // Computes each line's start offset once, into the proxy field that the comparer
            // reads, and its end offset and paragraph-mark flag once, into the dictionary, instead
            // of recomputing them for every range.
            foreach(LineElementProxy lineElementProxy in allVisibleLines)
            {
                // Zombied lines get no cache entry and are skipped again in the inner loop.
                if (lineElementProxy.IsLayoutBlockZombied == true)
                    continue;

                lineElementProxy.CachedOffsetForSelectionAdornmentGenerator = lineElementProxy.GetLineStartDocumentOffset(listIndicatorSelected, false);
                // Drop cap lines are measured without a paragraph mark; all other lines include
                // it.
                bool lineIncludesParagraphMark = !lineElementProxy.LayoutBlock.IsDropCap;
                int lineEndDocumentOffset = lineElementProxy.GetLineEndDocumentOffset(false, lineIncludesParagraphMark);
                LineElementProxyInfo info = new LineElementProxyInfo(lineEndDocumentOffset, lineIncludesParagraphMark);
                cachedLineInformation.Add(lineElementProxy, info);
            }

            // Sorting by cached start offset makes the inner loop visit lines in document order,
            // which the break on a range's last line depends on.
            allVisibleLines.Sort(new LineElementProxyOffsetComparer());

            // Loop over the selection ranges
            while (rangeIndex < selectionRanges.Count)
            {
                Range selectionRange = selectionRanges[rangeIndex];
                // Empty ranges would produce zero-width rectangles, so they are skipped.
                if (selectionRange.Length < 1)
                {
                    ++rangeIndex;
                    continue;
                }

                int rangeStart = selectionRange.Start;
                int rangeEnd = selectionRange.End;

                int? firstVisibleDocumentPosition = documentView.FirstVisibleDocumentOffset;
                int? lastVisibleDocumentPosition = documentView.LastVisibleDocumentOffset;

                // If an offset is null outside the two layout phases, the checks below still run;
                // a comparison with a null int? is false, so that range is neither skipped nor
                // ends the loop.
                if (!firstVisibleDocumentPosition.HasValue || !lastVisibleDocumentPosition.HasValue)
                {
                    // The layout can be in an inconsistent state while we are updating it, so we cannot trust that 
                    // we will be able to get the first/last visible offset at all time.
                    if (documentView.LayoutManager.Status == LayoutManagerProcessStatus.LayoutPhase1
                        || documentView.LayoutManager.Status == LayoutManagerProcessStatus.Unknown)
                    {
                        ++rangeIndex;
                        continue;
                    }
                }

                // The range ends before the viewport; later ranges may still be visible.
                if (rangeEnd < firstVisibleDocumentPosition)
                {                        
                    ++rangeIndex;
                    continue;
                }

                // Ranges are sorted, so every later range also starts past the viewport and the
                // loop can stop.
                if (rangeStart > lastVisibleDocumentPosition)
                {                        
                    break;
                }

                // Loop over the layout boxes in the selection range
                foreach (LineElementProxy lineElementProxy in allVisibleLines)
                {
                    // Table row proxies with zero content height have nothing to highlight.
                    if (lineElementProxy.LayoutBlock is TableRowLayoutNode && lineElementProxy.ContentHeight == 0)
                        continue;

                    if (lineElementProxy.IsLayoutBlockZombied == true)
                        continue;

                    int lineStartDocumentOffset = 0, lineEndDocumentOffset = 0;
                    bool lineIncludeParagraphMark = false;

                    // Uses the precomputed offsets when available, falling back to the same
                    // calculation for lines that have no cache entry.
                    if (cachedLineInformation.TryGetValue(lineElementProxy, out LineElementProxyInfo cachedInfo))
                    {
                        lineStartDocumentOffset = lineElementProxy.CachedOffsetForSelectionAdornmentGenerator;
                        lineEndDocumentOffset = cachedInfo.LineEndDocumentOffset;
                        lineIncludeParagraphMark = cachedInfo.IncludeParagraphMark;
                    }
                    else
                    {
                        lineStartDocumentOffset = lineElementProxy.GetLineStartDocumentOffset(listIndicatorSelected, false);
                        lineIncludeParagraphMark = !lineElementProxy.LayoutBlock.IsDropCap;
                        lineEndDocumentOffset = lineElementProxy.GetLineEndDocumentOffset(false, lineIncludeParagraphMark);    
                    }

                    // The range and the line don't overlap. A range ending exactly at the line
                    // start still counts, while one starting exactly at the line end doesn't.
                    if (rangeEnd < lineStartDocumentOffset
                        || rangeStart >= lineEndDocumentOffset)
                        continue;

                    // Determine the portion of the line that we'll highlight
                    int textStartDocumentOffset = 0;
                    // Clips the range to the line. For a line covering 100 to 140 and a range of
                    // 120 to 200, the highlight runs from 120 to 140 and expandSelection is true.
                    if (rangeStart < lineStartDocumentOffset)
                    {
                        textStartDocumentOffset = lineStartDocumentOffset;
                    }
                    else
                    {
                        textStartDocumentOffset = rangeStart;
                    }

                    int textEndDocumentOffset = 0;
                    bool expandSelection = false; //  Used to expand to the edge of the layoutblock.
                    // When the range reaches or passes the line end, the highlight is stretched to
                    // the line's right bound so the end-of-line area is covered.
                    if (rangeEnd >= lineEndDocumentOffset)
                    {
                        textEndDocumentOffset = lineEndDocumentOffset;
                        expandSelection = true;
                    }
                    else
                    {
                        textEndDocumentOffset = rangeEnd;
                    }

                    // True when this is the range's last line; after drawing it the inner loop
                    // breaks.
                    bool lineEndsWithinRange = rangeEnd <= lineEndDocumentOffset;

                    //  Calculate the area of text to highlight.
                    Point? selectionStartTextAreaPoint = documentView.TextAreaPointFromDocumentOffset(textStartDocumentOffset, false);
                    Point? selectionEndTextAreaPoint = null;

                    if (expandSelection == true)
                    {
                        // The line's right bound is preferred as the end point; when bounds are
                        // unavailable, the offset point computed below is used.
                        Rect? borderRect = lineElementProxy.LayoutBlock.GetLineBounds(lineElementProxy.RichTextLine, lineIncludeParagraphMark);

                        if (borderRect.HasValue)
                            selectionEndTextAreaPoint = new Point(borderRect.Value.Right, borderRect.Value.Top);
                    }

                    if (!selectionEndTextAreaPoint.HasValue)
                        selectionEndTextAreaPoint = documentView.TextAreaPointFromDocumentOffset(textEndDocumentOffset, expandSelection);

                    // Without both points no rectangle can be drawn. The walk continues to later
                    // lines, unless this was the range's last line, in which case it moves to the
                    // next range.
                    if (!selectionStartTextAreaPoint.HasValue || !selectionEndTextAreaPoint.HasValue)
                    {
                        if (lineEndsWithinRange == false)
                            continue;
                        else
                            break;
                    }

                    // One pixel is trimmed from the width and height of whole-cell rectangles, and
                    // from the bottom of line rectangles inside partly selected cells.
                    double minimumSelectionWidth = 1;
                    bool currentNodeNotTableCell = false;
                    bool isListNumber = false;
                    // For a list number, the end X is set from the width of the first element of
                    // the paragraph's first line, so only the number is highlighted.
                    if (documentView.Document.GetIsDocumentOffsetListNumber(textStartDocumentOffset))
                    {
                        ParagraphLayoutNode paragraphLayoutNode = documentView.LayoutManager.GetParagraphAtDocumentOffset(textStartDocumentOffset);

                        if (paragraphLayoutNode != null && paragraphLayoutNode.LineCount > 0)
                        {
                            IRichTextLine firstLine = paragraphLayoutNode.GetLineAtIndex(0);
                            // For example, a start X of 40 and a number content width of 18 give
                            // an end X of 58.
                            selectionEndTextAreaPoint = new Point(selectionStartTextAreaPoint.Value.X + firstLine[0].ContentWidth.LogicalPixels, selectionEndTextAreaPoint.Value.Y);
                            isListNumber = true;
                        }
                    }
                    else
                    {
                        TableCellNode cellBeingSelected = GetTableCellNodeFromOffset(textStartDocumentOffset, documentView.Document);

                        if (cellBeingSelected != null)
                        {
                            TableCellLayoutNode cellLayoutNode = documentView.LayoutManager.NodeMap[cellBeingSelected] as TableCellLayoutNode;

                            if (cellLayoutNode != null)
                            {
                                DocumentSpan cellSpan = cellLayoutNode.DocumentNode.GetDocumentSpan();

                                // A fully selected cell is recorded once as its parent block's
                                // border box, and no per-line rectangle is drawn for it; these
                                // boxes are added after all ranges.
                                if (selectionRange.Contains(cellSpan.Start, cellSpan.End))
                                {
                                    Rect layoutRectFull = cellLayoutNode.ParentBlock.BorderRect.Value;
                                    // Shifts the box into viewport coordinates and shrinks it by
                                    // one pixel. For example, (10,500) with size 80 by 30 and an
                                    // offset of 450 becomes (10,50) with size 79 by 29.
                                    layoutRectFull = new Rect(layoutRectFull.Left, layoutRectFull.Top - verticalViewOffset,
                                        layoutRectFull.Width - minimumSelectionWidth, layoutRectFull.Height - minimumSelectionWidth);

                                    // A cell spans several lines and may meet several ranges; the
                                    // dictionary keeps it to one rectangle.
                                    if (highlightedTableCells.ContainsKey(cellLayoutNode))
                                        continue;

                                    highlightedTableCells.Add(cellLayoutNode, layoutRectFull);
                                    continue;
                                }

                                // A partly selected cell falls through to normal line
                                // highlighting, with the bottom trimmed by one pixel.
                                currentNodeNotTableCell = true;
                            }        
                        }
                    }

                    ILayoutNodeWithLines layoutBlockNodeWithLines = lineElementProxy.LayoutBlock as ILayoutNodeWithLines;
                    IRichTextLine line = lineElementProxy.RichTextLine;

                    // Extra spacing above and below the line is added to the rectangle, so the
                    // highlight covers the space assigned to that line.
                    double spacingAbove = layoutBlockNodeWithLines.GetExtraSpacingAtTop(line).LogicalPixels;
                    double spacingBelow = layoutBlockNodeWithLines.GetExtraSpacingAtBottom(line).LogicalPixels;
                    double lineHeightOffset = line.OverallHeight.LogicalPixels;

                    // TextAreaOffsetY is already in text-area coordinates, so no scroll offset is
                    // subtracted here.
                    double selectionAdornmentStart = lineElementProxy.TextAreaOffsetY - spacingAbove;
                    double selectionAdornmentEnd = lineElementProxy.TextAreaOffsetY + lineHeightOffset -
                        (currentNodeNotTableCell ? minimumSelectionWidth : 0.0) + spacingBelow;                    

                    // List numbers lose 0.5% of the line height at the bottom, so a 20-pixel line
                    // is 0.1 shorter; other lines extend half a pixel further down.
                    if (isListNumber)
                        selectionAdornmentEnd -= (lineHeightOffset * 0.005);
                    else
                        selectionAdornmentEnd += 0.5;

                    Point selectionAdornmentStartPoint = new Point(selectionStartTextAreaPoint.Value.X, selectionAdornmentStart);
                    Point selectionAdornmentEndPoint = new Point(selectionEndTextAreaPoint.Value.X, selectionAdornmentEnd);

                    // Create a region that encompasses our range
                    RectangleGeometry rect = new RectangleGeometry();
                    rect.Rect = new Rect(selectionAdornmentStartPoint, selectionAdornmentEndPoint);
                    selectionPathGeometryGroup.Children.Add(rect);

                    // The range's last line is drawn; later lines begin after the range.
                    if (lineEndsWithinRange)
                        break;
                }

                ++rangeIndex;
            }

            //Add Highlighting for tablecells that are selected
            foreach (Rect tableCellRect in highlightedTableCells.Values)
            {
                // Whole-cell rectangles are added after all line rectangles.
                RectangleGeometry rect = new RectangleGeometry();
                rect.Rect = tableCellRect;
                selectionPathGeometryGroup.Children.Add(rect);
            }

            // Replacing Data with the new group drops every rectangle from the previous selection.
            _selectionPath.Data = selectionPathGeometryGroup;
        }

        #endregion //UpdateSelectionPathGeometry

        #region UpdateSelectionPathColors

        private void UpdateSelectionPathColors()
        {
            if (!this._adornmentsInitialized)
                return;

            RichDocumentView view = this._documentView;

            // The active brush is used while the find/replace dialog is active, or while the view
            // is active and the presenter has focus; in every other case the inactive brush is
            // used.
            if ( view.RichTextEditor.IsFindReplaceDialogActive || ( view.IsActive && view.Presenter.HasFocusResolved ) )
                this._selectionPath.Fill = RichTextEditor.SelectionHighlightActiveBrush;
            else
                this._selectionPath.Fill = RichTextEditor.SelectionHighlightInactiveBrush;

            // List indicators always use the same translucent gray, whatever the focus state.
            this._selectionPathListIndicators.Fill = ListIndicatorSelectionBrush;
        }

        #endregion //UpdateSelectionPathColors

        #endregion //Methods

        #region Nested Classes

        /// <summary>
        /// Holds the per-line values computed once before the range loop: the line's end offset and
        /// whether it includes the paragraph mark.
        /// </summary>
        internal struct LineElementProxyInfo
        {
            internal int LineEndDocumentOffset;
            internal bool IncludeParagraphMark;
       
            // Constructor
            internal LineElementProxyInfo(int lineEndDocumentOffset, bool includeParagraphMark)
            {
                this.LineEndDocumentOffset = lineEndDocumentOffset;
                this.IncludeParagraphMark = includeParagraphMark;
            }
        }

        internal class LineElementProxyOffsetComparer : IComparer<LineElementProxy>
        {            
            internal LineElementProxyOffsetComparer() 
            { 
            }

            #region IComparer<LineElementProxy> Members
            /// <summary>
            /// Orders lines by ascending cached start offset, which must be set before sorting.
            /// </summary>
            int System.Collections.Generic.IComparer<LineElementProxy>.Compare(LineElementProxy x, LineElementProxy y)
            {
                return x.CachedOffsetForSelectionAdornmentGenerator - y.CachedOffsetForSelectionAdornmentGenerator;
            }
            #endregion
        }

        #endregion Nested Classes
    }
}
