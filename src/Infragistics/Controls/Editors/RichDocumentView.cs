/*
 * Presents one rich text document inside its editor. It keeps the vertical and horizontal scroll
 * offsets and converts between text-area points, layout points and document offsets, using the
 * layout manager and a cache of caret layout results keyed by offset and caret context. Its
 * collaborators (presenter, caret, selection, layout manager, scroll manager, handlers) are
 * created lazily. Layout manager property changes and layout-changed events run deferred work,
 * such as keeping the caret in view or restoring the scroll position, which earlier calls request
 * by setting one-shot flags. As the selection owner it wraps cut, copy and selection edits in undo
 * transactions: each is opened in an "-ing" callback and committed or rolled back in the matching
 * "-ed" callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.RichText;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Undo;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using System.Windows.Threading;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using System.ComponentModel;
using Infragistics.Controls.Editors;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// The runtime view of a <see cref="RichTextDocument"/>.
    /// </summary>
    public class RichDocumentView : ISelectionOwner, INotifyPropertyChanged
    {
        // The view location identifies this view in the location tree of views.
        RichDocumentViewLocation _location;
        #region Member Variables

        /// <summary>
        /// Both scroll bar visibilities start collapsed. They change only through the private
        /// setters, which raise PropertyChanged, and are computed in UpdateVisibilityOfScrollBars.
        /// </summary>
        private Visibility _horizontalScrollBarVisibility = Visibility.Collapsed;
        private Visibility _verticalScrollBarVisibility = Visibility.Collapsed;

        /// <summary>
        /// Created on first access by the Presenter getter. ClearPresenter nulls it, HasPresenter
        /// tests it without creating one, and the next Presenter access builds a fresh presenter.
        /// </summary>
        private RichDocumentViewPresenter _presenter;
        private Caret _caret;
        private List<MarginBase> _builtInMargins;
        private ViewMouseHandler _mouseHandler;
        private ViewKeyboardHandler _keyboardHandler;
        /// <summary>
        /// Horizontal scroll position in layout pixels. The HorizontalViewOffset setter clamps it
        /// to the range 0 to MaximumHorizontalScrollPosition and applies it as a render translation
        /// of the text area.
        /// </summary>
        private double _horizontalViewOffset;
        /// <summary>
        /// Vertical scroll position in layout pixels. It is the amount added to a text-area Y to
        /// get a layout Y, and the VerticalViewOffset setter clamps it to the range 0 to
        /// MaximumVerticalScrollPosition.
        /// </summary>
        private double _verticalViewOffset;
        private ScrollManager _scrollManager;
        /// <summary>
        /// Re-entrancy guard for the VerticalViewOffset setter. While it is true, nested
        /// assignments are ignored.
        /// </summary>
        private bool _updatingVerticalOffset;
        /// <summary>
        /// Built lazily for the current LayoutStyle. It is set back to null when the style changes
        /// or the document is replaced, and its PropertyChanged is unhooked every time that
        /// happens, so only the current manager drives LayoutManager_PropertyChanged.
        /// </summary>
        private LayoutManagerBase _layoutManager;
        private RichDocumentViewLayoutStyle _layoutStyle;
        private Selection _selection;
        private ViewSelectionManager _selectionManager;
        private Dictionary<object, RichTextAdornmentGeneratorBase> _adornmentGenerators;

        /// <summary>
        /// One-shot requests set by VerifyLineWithCaretIsFullyInViewAfterNextLayout,
        /// VerifyCaretIsInViewAfterNextLayout and MakeCaretPositionPreferredAfterNextLayout.
        /// ProcessOnLayoutChanged clears each flag as it acts on it.
        /// </summary>
        private bool _verifyLineWithCaretIsFullyInViewAfterNextLayout;
        private bool _verifyCaretIsInViewAfterNextLayout;
        private bool _makeCaretPositionPreferredAfterNextLayout;
        /// <summary>
        /// Its enabled state is what IsResizeOperationInProgress reports. The tick handler stops it
        /// after a single interval.
        /// </summary>
        private DispatcherTimer _resizeTimer;
        /// <summary>
        /// One layout provider per content element host. Providers are disposed when discarded, on
        /// unload, on template change and on document replacement.
        /// </summary>
        private Dictionary<IContentElementHost, LayoutProvider> _layoutProviders;
        /// <summary>
        /// Caret layout results keyed by offset and caret context. Only results computed without a
        /// settings override are stored. The cache is emptied whenever content changes or the
        /// layout width or height changes, because stored points would then be stale.
        /// </summary>
        private Dictionary<CaretLayoutInfoCacheKey, CaretLayoutInfo?> _caretLayoutInfoCache;
        /// <summary>
        /// Document version snapshot taken by InitializeDocumentVersion. OnDocumentContentChanged
        /// compares the current version against it to choose between an incremental update and a
        /// full rebuild.
        /// </summary>
        private RichTextDocumentVersion _lastDocumentVersion;
        private CustomCursorHelper _cursorHelper;
        private bool _horizontalResizeIndicatorIsVisible;
        private double _horizontalResizeIndicatorYOffset;
        private bool _verticalResizeIndicatorIsVisible;
        private double _verticalResizeIndicatorXOffset;
        private bool _rectangleResizeIndicatorIsVisible;
        private Rect _rectangleResizeIndicatorRect;
        /// <summary>
        /// Offset recorded by OnSelectionNavigating and handed to the caret in OnSelectionNavigated
        /// when navigation lands at a line start or end.
        /// </summary>
        private int _preNavigationOffset;
        /// <summary>
        /// Menu built by the latest ShowContextMenu call. The Closed handler sets it back to null.
        /// </summary>
        private XamContextMenu _contextMenu;
        /// <summary>
        /// Undo transactions opened by the selection-owner "-ing" callbacks and finished and
        /// released by the matching "-ed" callbacks.
        /// </summary>
        private EditorUndoTransaction _clipboardOperationTransaction;
        private EditorUndoTransaction _selectionReplacedTransaction;
        private EditorUndoTransaction _selectionModifiedTransaction;
        /// <summary>
        /// Trackers created in the constructor, each with UpdateVisibilityOfScrollBars as its
        /// callback for one of the editor's scroll bar visibility properties.
        /// </summary>
        private PropertyValueTracker _editorHorizontalScrollBarVisibilityTracker;
        private PropertyValueTracker _editorVerticalScrollBarVisibilityTracker;
        /// <summary>
        /// Becomes true when the layout manager reports NormalCompleted. It becomes false on
        /// NotFormatted or WaitingForLayout, and after a document replacement.
        /// </summary>
        private bool _initialLayoutCompleted;
        private ImeEditorHelperState _imeEditorHelperState;
        /// <summary>
        /// Snapshot of the first and last visible offsets and their layout points.
        /// LayoutManager_PropertyChanged uses it to keep the same text at the top after a reflow.
        /// ProcessOnLayoutChanged refreshes it only when _updateCachedPositionInfoAfterNextLayout
        /// is set, which happens on load, on user scrolling and on document replacement.
        /// </summary>
        private int _cachedFirstVisibleDocumentOffset;
        private int _cachedLastVisibleDocumentOffset;
        private Point _cachedFirstVisibleDocumentOffsetLayoutPoint;
        private Point _cachedLastVisibleDocumentOffsetLayoutPoint;
        private bool _updateCachedPositionInfoAfterNextLayout;

        #endregion "Member Variables"

        #region Constructor

        /// <summary>
        /// Throws through ValidateNotNull when no editor is given. The layout style defaults to
        /// WebLayout, which is the only style that reports non-zero scroll extents below.
        /// </summary>
        internal RichDocumentView( XamRichTextEditor richTextEditor, RichDocumentViewLayoutStyle layoutStyle = RichDocumentViewLayoutStyle.WebLayout )
        {
            CoreUtilities.ValidateNotNull( richTextEditor, "richTextEditor" );
            this.RichTextEditor = richTextEditor;
            _layoutStyle = layoutStyle;

            // The trackers call UpdateVisibilityOfScrollBars for the editor's
            // HorizontalScrollBarVisibility and VerticalScrollBarVisibility properties, so the
            // view's own visibility values follow the editor's settings.
            _editorHorizontalScrollBarVisibilityTracker = new PropertyValueTracker( this.RichTextEditor, DependencyPropertyUtilities.GetName( XamRichTextEditor.HorizontalScrollBarVisibilityProperty ), UpdateVisibilityOfScrollBars );
            _editorVerticalScrollBarVisibilityTracker = new PropertyValueTracker( this.RichTextEditor, DependencyPropertyUtilities.GetName( XamRichTextEditor.VerticalScrollBarVisibilityProperty ), UpdateVisibilityOfScrollBars );
        }

        #endregion "Constructor"

        #region Public/Internal Methods

        #region Activate

        /// <summary>
        /// Activates this view for user input.
        /// </summary>
        public void Activate()
        {
            // If this is the currently active view, do nothing.
            if ( this.RichTextEditor.ActiveDocumentView != this )
            {
                // Sets the active view on the editor to this view.
                this.RichTextEditor.ActiveDocumentView = this;
            }
        }

        #endregion "Activate"

        #region BringDocumentOffsetIntoView

        /// <summary>
        /// Scrolls vertically just far enough to show the offset. When the visible offsets cannot
        /// be resolved, the offset counts as neither before nor after the view, so it is treated as
        /// in view and only the full-line check runs. When no caret layout point exists for the
        /// offset, nothing scrolls.
        /// </summary>
        internal void BringDocumentOffsetIntoView( int documentOffset )
        {
            // If the document offset is already in view, just make sure its whole line is in view.
            if ( this.GetIsDocumentOffsetInView( documentOffset ) )
            {
                EnsureLineContainingOffsetIsFullyInView( documentOffset );
                return;
            }

            // Is the document offset before the view; if so, bring the line into view.
            if ( this.GetIsDocumentOffsetBeforeView( documentOffset ) )
            {
                // Putting the caret's top-left Y at the vertical offset places that line at the
                // top edge of the text area.
                Point? pointAtOffsetOfInterest = this.LayoutPointFromDocumentOffset( documentOffset );
                if ( pointAtOffsetOfInterest != null )
                {
                    this.VerticalViewOffset = pointAtOffsetOfInterest.Value.Y;
                    return;
                }
            }
            // Is the document offset after the view; if so, bring the line into view.
            else if ( this.GetIsDocumentOffsetAfterView( documentOffset ) )
            {
                Point? pointAtOffsetOfInterest = this.LayoutPointFromDocumentOffset( documentOffset );
                if ( pointAtOffsetOfInterest != null )
                {
                    // Puts the caret top 16 pixels above the bottom edge. With a caret at layout Y
                    // 900 and a text area 400 high the offset becomes 900 - 400 + 16 = 516, so the
                    // caret appears at text-area Y 384. The setter still clamps the result.
                    double borderPadding = 16;
                    this.VerticalViewOffset = pointAtOffsetOfInterest.Value.Y - this.Presenter.TextArea.ActualHeight + borderPadding;
                }
            }
        }

        #endregion "BringDocumentOffsetIntoView"

        #region CaretLayoutInfoFromTextAreaPoint

        /// <summary>
        /// Hit-tests the point to an offset, then returns the cached or freshly computed caret
        /// layout for it. Returns null when the point maps to no offset or no layout exists yet.
        /// </summary>
        internal CaretLayoutInfo? CaretLayoutInfoFromTextAreaPoint( Point pointInTextAreaCoordinates )
        {
            int? documentOffset = this.DocumentOffsetFromTextAreaPoint( pointInTextAreaCoordinates );
            if ( documentOffset.HasValue == true )
            {
                return this.GetCaretLayoutInfo( documentOffset.Value );
            }
            return null;
        }

        #endregion // CaretLayoutInfoFromTextAreaPoint

        #region ClearCaretLayoutInfoCache

        /// <summary>
        /// Needed whenever layout geometry or content changes, because cached entries hold
        /// positions from the earlier layout.
        /// </summary>
        internal void ClearCaretLayoutInfoCache()
        {
            this.CaretLayoutInfoCache.Clear();
        }

        #endregion //ClearCaretLayoutInfoCache

        #region ClearPresenter

        /// <summary>
        /// Clears the presenter variable; this is only used for animations which would cause leaks.
        /// </summary>
        internal void ClearPresenter()
        {
            // After this runs, any access to Presenter creates a new presenter rather than reusing
            // the old one.
            _presenter = null;
        }

        #endregion //ClearPresenter

        #region CloseContextMenuIfOpen

        /// <summary>
        /// Closes the context menu if it is open.
        /// </summary>
        /// <returns>True if the context menu was open, otherwise returns false.</returns>
        internal bool CloseContextMenuIfOpen()
        {
            // Returning true lets the caller know that closing the menu was the only effect.
            if (_contextMenu != null && _contextMenu.IsOpen)
            {
                _contextMenu.IsOpen = false;
                return true;
            }
            return false;
        }

        #endregion

        #region CreateAdornmentGeneratorsIfNecessary

        /// <summary>
        /// Adds the built-in generators only while the dictionary is empty. Dictionary.Add would
        /// throw on the fixed keys that AddAdornmentGenerators uses if they were already present.
        /// </summary>
        internal void CreateAdornmentGeneratorsIfNecessary()
        {
            if ( this.AdornmentGenerators.Count < 1 )
            {
                this.AddAdornmentGenerators();
            }
        }

        #endregion "CreateAdornmentGeneratorsIfNecessary"

        #region CreateContextMenuItemWithCommand

        /// <summary>
        /// Wires the item to an editor command through the attached command property. The command
        /// source fires on the item's Click event and passes the editor as its parameter. isEnabled
        /// only sets the initial enabled state of the item.
        /// </summary>
        private XamMenuItem CreateContextMenuItemWithCommand( string header, RichTextEditorCommandType commandType, bool isEnabled = true )
        {
            XamMenuItem menuItem = new XamMenuItem();
            menuItem.Header = header;
            menuItem.IsEnabled = isEnabled;
            RichTextEditorCommandSource commandSource = new RichTextEditorCommandSource();
            commandSource.EventName = "Click";
            commandSource.CommandType = commandType;
            commandSource.Parameter = this.RichTextEditor;
            menuItem.SetValue( Infragistics.Controls.Commanding.CommandProperty, commandSource );
            return menuItem;
        }

        #endregion

        #region CreateContextMenuItemWithEvent

        /// <summary>
        /// Stores the rows and columns tuple in Tag so the shared click handler in ShowContextMenu
        /// can read back which size was chosen.
        /// </summary>
        private XamMenuItem CreateContextMenuItemWithEvent( string header, EventHandler clickHandler, Tuple<int, int> rowsCols )
        {
            XamMenuItem menuItem = new XamMenuItem();
            menuItem.Header = header;
            menuItem.Click += clickHandler;
            menuItem.Tag = rowsCols;
            return menuItem;
        }

        #endregion

        #region DiscardLayoutProviderForContentElementHost

        /// <summary>
        /// Disposes the provider before removing it from the map. A host with no provider is
        /// ignored.
        /// </summary>
        internal void DiscardLayoutProviderForContentElementHost( IContentElementHost contentElementHost )
        {
            if ( this.LayoutProviders.ContainsKey( contentElementHost ) )
            {
                LayoutProvider layoutProvider = this.LayoutProviders[contentElementHost];
                layoutProvider.Dispose();
                this.LayoutProviders.Remove( contentElementHost );
            }
        }

        #endregion //DiscardLayoutProviderForContentElementHost

        #region DocumentOffsetFromLayoutPoint

        /// <summary>
        /// The point is first adjusted by AdjustPointForYCusp, and then the layout manager resolves
        /// it. The flags decide whether list-number and paragraph-mark positions may be returned.
        /// Null means the layout manager found no offset at that point.
        /// </summary>
        internal int? DocumentOffsetFromLayoutPoint( Point layoutPoint, bool includeListNumbers = false, bool includeParagraphMarks = false )
        {
            Point pointAdjustedForYCusp = RichTextEditorUtilities.AdjustPointForYCusp( layoutPoint );
            int? documentOffset = this.LayoutManager.GetDocumentOffsetFromLayoutPoint( pointAdjustedForYCusp, includeListNumbers, includeParagraphMarks );
            return documentOffset;
        }

        #endregion //DocumentOffsetFromLayoutPoint

        #region DocumentOffsetFromPointInDocumentText

        /// <summary>
        /// Returns the document offset for the given textAreaPoint.
        /// </summary>
        /// <returns>Returns the document offset for the given textAreaPoint if the point is in the textarea and within the text.  Otherwise, this
        /// method returns null.</returns>
        internal int? DocumentOffsetFromPointInDocumentText( Point pointInTextAreaCoordinates )
        {
            if ( this.Presenter != null )
            {
                RichDocumentViewTextArea textArea = this.Presenter.TextArea;
                if ( textArea == null )
                {
                    return null;
                }

                if ( textArea.ContainsPoint( pointInTextAreaCoordinates ) == false )
                {
                    return null;
                }

                int? documentOffset = this.DocumentOffsetFromTextAreaPoint( pointInTextAreaCoordinates );
                if ( documentOffset == null )
                {
                    return null; // No layout available for this document offset.
                }

                // Only return the offset if the point lies within the bounds of a line.
                foreach ( LineElementProxy lineAtPoint in this.LinesFromTextAreaOffsetY( pointInTextAreaCoordinates.Y ) )
                {
                    if ( lineAtPoint.BoundsInTextAreaCoordinates.Contains( pointInTextAreaCoordinates ) )
                    {
                        return documentOffset;
                    }
                }
            }

            return null;
        }

        #endregion //DocumentOffsetFromPointInDocumentText

        #region DocumentOffsetFromTextAreaPoint

        /// <summary>
        /// Converts to layout coordinates by adding the vertical offset to Y, then resolves the
        /// offset with the same flags described on DocumentOffsetFromLayoutPoint.
        /// </summary>
        internal int? DocumentOffsetFromTextAreaPoint( Point pointInTextAreaCoordinates, bool includeListNumbers = false, bool includeParagraphMarks = false )
        {
            Point layoutPoint = this.LayoutPointFromTextAreaPoint( pointInTextAreaCoordinates );
            int? documentOffset = this.DocumentOffsetFromLayoutPoint( layoutPoint, includeListNumbers, includeParagraphMarks );
            return documentOffset;
        }

        #endregion //DocumentOffsetFromTextAreaPoint

        #region EnsureCaretAtOffsetIsFullyInView

        /// <summary>
        /// Ensures that the caret at the specified offset is fully in view.
        /// </summary>
        /// <param name="documentOffset"></param>
        internal void EnsureCaretAtOffsetIsFullyInView( int documentOffset )
        {
            // Offsets at or past the end are clamped to the last offset. With 10 offsets, offset
            // 12 becomes 9, and an empty document gives 0.
            int docEnd = this.Document.RootNode.AggregateOffsetCount;
            if ( documentOffset >= docEnd )
            {
                documentOffset = Math.Max( 0, docEnd - 1 );
            }
            ILayoutBlock paragraph;
            IRichTextLine line;
            double? lineStartOffsetY = null;

            this.LayoutBlockLineFromDocumentOffset( documentOffset, out paragraph, out line );

            if ( line != null )
            {
                // Despite its name, lineStartOffsetY holds the line's bottom in layout
                // coordinates: paragraph Y, plus the line's Y within the paragraph, plus the line
                // height.
                double top = paragraph.OverallOffsetY.LogicalPixels + line.RelativeOffsetY.LogicalPixels;
                lineStartOffsetY = top + line.OverallHeight.LogicalPixels;
            }

            // Without caret info nothing scrolls. Here 'top' is the caret's bottom edge,
            // bottomOffcut is how far the line bottom (or the caret bottom when no line was found)
            // lies below the view, and actualLineStart is the caret bottom minus the content
            // height.
            CaretLayoutInfo? info = this.GetCaretLayoutInfo( documentOffset );
            if ( info.HasValue == true )
            {
                Point start = info.Value.OverallTopLeftCaretPoint;
                double lastVisible = this.Presenter.TextArea.ActualHeight;
                double top = start.Y + info.Value.CaretHeight; // Want the entire caret in view.
                double lineStartOffsetToUse = lineStartOffsetY.HasValue == true ? lineStartOffsetY.Value : top;
                double bottomOffcut = lineStartOffsetToUse - ( this.VerticalViewOffset + lastVisible );
                double actualLineStart = top - info.Value.ContentHeight;

                // If the caret height is greater than the height of the text area, set the view from the top of the caret.
                if ( info.Value.CaretHeight > lastVisible )
                {
                    this.VerticalViewOffset = top - info.Value.CaretHeight;
                }
                // Otherwise, if the cursor is hidden below - scroll so it is fully in view.
                else if ( bottomOffcut > 0 )
                {
                    // Example: view offset 100, text area 300 high, line bottom at 430. Then
                    // bottomOffcut = 430 - 400 = 30, and the view scrolls to 130.
                    this.VerticalViewOffset += bottomOffcut;
                }
                // Otherwise, if the cursor is hidden above - scroll so it is fully in view.
                else
                {
                    // topOffcut also includes the layout padding, so the content start ends up
                    // that padding below the view top. With view offset 200 and content starting
                    // at 190, the view moves up by 10 plus the padding.
                    double topOffcut = this.VerticalViewOffset - actualLineStart + Extent.LayoutPaddingY.LogicalPixels;
                    if ( topOffcut > 0 )
                        this.VerticalViewOffset -= topOffcut;
                }
            }
        }

        #endregion //EnsureCaretAtOffsetIsFullyInView

        #region EnsureLineContainingOffsetIsFullyInView

        /// <summary>
        /// Returns true when it scrolled through the layout-block path or when
        /// EnsureLineIsFullyInView handled a visible line. Returns false only when neither a
        /// visible line nor a layout line exists for the offset.
        /// </summary>
        internal bool EnsureLineContainingOffsetIsFullyInView( int documentOffset )
        {
            int docEnd = this.Document.RootNode.AggregateOffsetCount;
            if ( documentOffset >= docEnd )
            {
                documentOffset = Math.Max( 0, docEnd - 1 );
            }

            // The visible-line lookup only sees realized lines. When it finds nothing, the
            // paragraph layout is used to compute the line's position directly.
            LineElementProxy lineElementProxy = this.LineFromDocumentOffset( documentOffset );
            if ( lineElementProxy == null )
            {
                ILayoutBlock paragraph;
                IRichTextLine line;
                this.LayoutBlockLineFromDocumentOffset( documentOffset, out paragraph, out line );

                if ( line != null )
                {
                    // Possible this is a line above the offscreen cache extent.
                    Extent o = paragraph.ContentOverallOffsetY;
                    double top = o.LogicalPixels + line.RelativeOffsetY.LogicalPixels;
                    // An offset at or before the first visible offset aligns the line top with the
                    // view top. Otherwise the line bottom is aligned with the view bottom. When
                    // the first visible offset is null the comparison is false, so the
                    // bottom-alignment branch runs.
                    if ( documentOffset <= this.FirstVisibleDocumentOffset )
                    {
                        this.VerticalViewOffset = top;
                    }
                    else
                    {
                        // Offscreen cache extends below visible area
                        double bottom = top - this.Presenter.TextArea.ActualHeight + line.OverallHeight.LogicalPixels; // Need this line fully in view.
                        // Example: line top at 1000, text area 300 high, line height 20. Then 1000
                        // - 300 + 20 = 720, and results below 0 become 0.
                        this.VerticalViewOffset = Math.Max( 0, bottom );
                    }
                    return true;
                }
            }

            // When lineElementProxy is null here, this returns false.
            return EnsureLineIsFullyInView( lineElementProxy );
        }

        #endregion //EnsureLineContainingOffsetIsFullyInView

        #region EnsureLineIsFullyInView

        /// <summary>
        /// Scrolls vertically so a realized line is fully visible. Returns false only for a null
        /// line, and true otherwise even when no scroll was needed.
        /// </summary>
        internal bool EnsureLineIsFullyInView( LineElementProxy lineElementProxy )
        {
            if ( lineElementProxy == null )
            {
                return false;
            }

            // A line whose top is at or above the view top (within tolerance) is scrolled by its
            // own negative offset. A line at text-area Y -15 with view offset 200 moves the view
            // to 185, putting its top at the edge.
            if ( RichTextEditorUtilities.DoublesAreClose( 0, lineElementProxy.TextAreaOffsetY ) || lineElementProxy.TextAreaOffsetY <= 0)
            {
                this.VerticalViewOffset += lineElementProxy.TextAreaOffsetY;
                return true;
            }

            double lastVisible = this.Presenter.TextArea.ActualHeight;

            // If the height of the line is larger than the TextArea, the entire line can't be shown,
            // so just show its top.
            if ( lineElementProxy.OverallHeight > lastVisible )
            {
                // A line taller than the viewport is shown from its top by setting the offset to
                // the line's layout Y.
                this.VerticalViewOffset = lineElementProxy.LayoutOffsetY;
            }
            // Otherwise the height of the line is smaller than the height of the TextArea, so we need to
            // verify that the entire line is in view.
            else
            {
                double bottomOffcut = lineElementProxy.TextAreaOffsetY + lineElementProxy.OverallHeight - this.Presenter.TextArea.ActualHeight;

                // If the line is hidden below - scroll so it is fully in view.
                if ( bottomOffcut > 0 && bottomOffcut < lastVisible )
                {
                    this.VerticalViewOffset += bottomOffcut;
                }
            }

            return true;
        }

        #endregion //EnsureLineIsFullyInView

        #region EnsureXOffsetIsInView

        /// <summary>
        /// xOffset is a layout X, since it is compared with HorizontalViewOffset. The base padding
        /// is 8 when includePadding is set. The viewport-percentage option adds the smaller of the
        /// caret line's remaining width and one third of the viewport, or one third when the
        /// caret's line is not realized. Negative totals become 0.
        /// </summary>
        internal void EnsureXOffsetIsInView( double xOffset, bool includePadding, bool includeViewportWidthPercentageInPadding = false )
        {
            // Cap padding to one third of the viewport width.
            double padding = 0;
            if ( includePadding == true )
            {
                padding = 8;
            }

            double viewportWidth = this.Presenter.TextArea.ActualWidth;
            if ( includeViewportWidthPercentageInPadding == true )
            {
                LineElementProxy lineElementProxy = this.LineFromDocumentOffset( (int)this.Caret.DocumentOffset );
                if ( lineElementProxy != null )
                {
                    padding += Math.Min( lineElementProxy.OverallWidth - this.HorizontalViewOffset, viewportWidth / 3 );
                }
                else
                {
                    padding += viewportWidth / 3;
                }
            }

            padding = Math.Max( 0, padding );

            // Moving left leaves twice the padding of room before xOffset. With xOffset 100 and
            // padding 8 the offset becomes 84, and it never goes below 0.
            if ( xOffset < this.HorizontalViewOffset )
            {
                this.HorizontalViewOffset = Math.Max( 0, xOffset - padding * 2 ); // Want to see lots to left of caret when moving left.
            }
            else if ( xOffset > this.Presenter.TextArea.ActualWidth + this.HorizontalViewOffset && xOffset - this.HorizontalViewOffset >= viewportWidth )
            {
                // Places xOffset padding pixels inside the right edge. With xOffset 700, viewport
                // 500 and padding 8 the offset becomes 208, so the point appears at X 492. The
                // setter still caps the value at MaximumHorizontalScrollPosition.
                this.HorizontalViewOffset = xOffset - viewportWidth + padding;
            }
        }

        #endregion //EnsureXOffsetIsInView

        #region ForceImeCompositionEnd

        internal void ForceImeCompositionEnd()
        {
            if ( this.Presenter != null )
            {
                this.Presenter.ForceImeCompositionEnd();
            }
        }

        #endregion //ForceImeCompositionEnd

        #region ForceLayoutProvidersToRebuildLineContentOnNextLayoutPass

        /// <summary>
        /// Marks every provider so it rebuilds line content during the next layout pass, rather
        /// than rebuilding now.
        /// </summary>
        internal void ForceLayoutProvidersToRebuildLineContentOnNextLayoutPass()
        {
            foreach ( LayoutProvider layoutProvider in this.LayoutProviders.Values )
            {
                layoutProvider.ForceLineContentRebuildOnNextLayoutPass();
            }
        }

        #endregion //ForceLayoutProvidersToRebuildLineContentOnNextLayoutPass

        #region GetAllVisibleLinesInAllLayoutPlanes

        /// <summary>
        /// Concatenates the visible lines of every provider in every layout plane, in the
        /// dictionary's enumeration order. LineFromDocumentOffset and the first/last line checks
        /// depend on that order.
        /// </summary>
        internal List<LineElementProxy> GetAllVisibleLinesInAllLayoutPlanes()
        {
            List<LineElementProxy> lines = new List<LineElementProxy>( 50 );
            foreach ( LayoutProvider layoutProvider in this.LayoutProviders.Values )
            {
                layoutProvider.AddVisibleLinesToList( lines );
            }
            return lines;
        }

        #endregion //GetAllVisibleLinesInAllLayoutPlanes

        #region GetAreDocumentOffsetsInSameParagraph

        /// <summary>
        /// Equal offsets are always in the same paragraph. Otherwise both offsets must resolve to
        /// layout lines. With includeParagraphMark, offset2 also counts when it sits exactly one
        /// past the end of offset1's paragraph. For a paragraph starting at 10 with 5 offsets, that
        /// is offset 15. The test is one-sided: only offset2 is checked against offset1's
        /// paragraph.
        /// </summary>
        internal bool GetAreDocumentOffsetsInSameParagraph( int documentOffset1, int documentOffset2, bool includeParagraphMark )
        {
            if ( documentOffset1 == documentOffset2 )
            {
                return true;
            }

            ILayoutBlock block1;
            IRichTextLine line;
            bool lineFound;

            // Get the paragraph containing the document offset; if it is the same as the other doc offset's paragraph, return true.
            lineFound = this.LayoutBlockLineFromDocumentOffset( documentOffset1, out block1, out line );
            if ( lineFound == true )
            {
                ILayoutBlock block2;
                lineFound = this.LayoutBlockLineFromDocumentOffset( documentOffset2, out block2, out line );
                if ( lineFound == true )
                {
                    if ( block1 == block2 )
                    {
                        return true;
                    }
                    else if ( includeParagraphMark == false )
                    {
                        return false;
                    }
                    // The doc offsets are in different paragraphs - check to see if the other doc offset is on the first paragraph's mark.
                    else if ( block1 is ParagraphLayoutNode )
                    {
                        int cumulativeOffset = ( (ParagraphLayoutNode)block1 ).DocumentNode.GetDocumentOffset();
                        int offsetCount = ( (ParagraphLayoutNode)block1 ).DocumentNode.AggregateOffsetCount;
                        if ( documentOffset2 == cumulativeOffset + offsetCount )
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion //GetAreDocumentOffsetsInSameParagraph

        #region GetAreDocumentOffsetsOnSameLine

        /// <summary>
        /// Equal offsets return true. Otherwise both offsets must resolve to layout lines, and the
        /// line objects are compared by reference.
        /// </summary>
        internal bool GetAreDocumentOffsetsOnSameLine( int documentOffset1, int documentOffset2 )
        {
            if ( documentOffset1 == documentOffset2 )
            {
                return true;
            }

            ILayoutBlock block;
            IRichTextLine line1;
            bool lineFound;

            lineFound = this.LayoutBlockLineFromDocumentOffset( documentOffset1, out block, out line1 );
            if ( lineFound == true )
            {
                IRichTextLine line2;
                lineFound = this.LayoutBlockLineFromDocumentOffset( documentOffset2, out block, out line2 );
                if ( lineFound == true )
                {
                    return line1 == line2;
                }
            }
            return false;
        }

        #endregion //GetAreDocumentOffsetsOnSameLine

        #region GetCaretLayoutInfo

        /// <summary>
        /// Pending character settings on the selection act as the override when none is passed.
        /// Override results are neither read from nor written to the cache, because the cache key
        /// holds only the offset and the caret context. Null is returned while the layout is
        /// unformatted or waiting, or when the document has no offsets.
        /// </summary>
        internal CaretLayoutInfo? GetCaretLayoutInfo( int documentOffset, CharacterSettings settingsOverride = null, LayoutManagerBase.CaretContext caretContext = LayoutManagerBase.CaretContext.Default )
        {
            if ( settingsOverride == null && this.Selection.PendingCharacterSettings != null )
            {
                settingsOverride = this.Selection.PendingCharacterSettings;
            }

            switch ( this.LayoutManager.Status )
            {
                case LayoutManagerProcessStatus.NotFormatted:
                case LayoutManagerProcessStatus.WaitingForLayout:
                    return null;
            }

            if ( this.Document == null || this.Document.AggregateOffsetCount < 1 )
            {
                return null;
            }

            if ( settingsOverride != null )
            {
                return this.LayoutManager.GetCaretLayoutFromDocumentOffset( documentOffset, settingsOverride, caretContext );
            }
            else
            {
                CaretLayoutInfoCacheKey cacheKey = new CaretLayoutInfoCacheKey( documentOffset, caretContext );
                CaretLayoutInfo? info;
                if ( this.CaretLayoutInfoCache.TryGetValue( cacheKey, out info ) == true )
                {
                    return info;
                }
                // Only results that have a value are stored. A missing result is logged and will
                // be computed again on the next call.
                info = this.LayoutManager.GetCaretLayoutFromDocumentOffset( documentOffset, null, caretContext );
                if ( info.HasValue == true )
                {
                    try
                    {
                        this.CaretLayoutInfoCache.Add( new CaretLayoutInfoCacheKey( documentOffset, caretContext ), info );
                    }
                    catch ( Exception ) // Don't feel like doing a ContainsKey check - eating exception handling here rather.
                    {
                    }
                }
                else
                {
                    RichTextEditorUtilities.LogDebuggerError( RichTextEditorDebuggerError.RichTextViewDisplay, "DocumentView", "CaretLayoutInfo not available!" );
                }
                return info;
            }
        }

        #endregion //GetCaretLayoutInfo

        #region GetDoesParagraphAtOffsetHaveContent

        /// <summary>
        /// A paragraph counts as having content when its document node has child nodes. Offsets
        /// with no paragraph layout return false.
        /// </summary>
        internal bool GetDoesParagraphAtOffsetHaveContent( int documentOffset )
        {
            ParagraphLayoutNode paragraph = this.LayoutManager.GetParagraphAtDocumentOffset( documentOffset );
            if ( paragraph != null && ( (ParagraphNode)paragraph.DocumentNode ).HasChildNodes == true )
            {
                return true;
            }
            return false;
        }

        #endregion // GetDoesParagraphAtOffsetHaveContent

        #region GetDoesParagraphAtOffsetHaveCustomTabStops

        /// <summary>
        /// Reads HasTabStops from the paragraph's resolved settings. Offsets with no paragraph
        /// layout return false.
        /// </summary>
        internal bool GetDoesParagraphAtOffsetHaveCustomTabStops( int documentOffset )
        {
            ParagraphLayoutNode paragraph = this.LayoutManager.GetParagraphAtDocumentOffset( documentOffset );
            return paragraph != null && paragraph.SettingsResolved.HasTabStops;
        }

        #endregion // GetDoesParagraphAtOffsetHaveCustomTabStops

        #region GetDoesTextAreaContainMouseClickPoint

        /// <summary>
        /// Converts the mouse position into text-area coordinates before testing containment.
        /// </summary>
        internal bool GetDoesTextAreaContainMouseClickPoint( MouseButtonEventArgs e )
        {
            return this.Presenter != null && this.Presenter.TextArea != null && this.GetDoesTextAreaContainPoint( e.GetPosition( this.Presenter.TextArea ) );
        }

        #endregion //GetDoesTextAreaContainMouseClickPoint

        #region GetDoesTextAreaContainPoint

        /// <summary>
        /// Returns false when there is no text area to test against.
        /// </summary>
        internal bool GetDoesTextAreaContainPoint( Point pointInTextAreaCoordinates )
        {
            if ( this.Presenter != null )
            {
                RichDocumentViewTextArea textArea = this.Presenter.TextArea;
                if ( textArea != null )
                {
                    return textArea.ContainsPoint( pointInTextAreaCoordinates );
                }
            }
            return false;
        }

        #endregion //GetDoesTextAreaContainPoint

        #region GetIsDocumentOffsetAfterParagraphMark

        /// <summary>
        /// True only when the offset equals the paragraph's own starting offset. For a paragraph
        /// starting at 20, offset 20 is true and 21 is false. Offsets without a paragraph layout
        /// line return false.
        /// </summary>
        internal bool GetIsDocumentOffsetAfterParagraphMark( int documentOffset )
        {
            ILayoutBlock paragraph;
            IRichTextLine line;
            bool lineFound = this.LayoutBlockLineFromDocumentOffset( documentOffset, out paragraph, out line );
            if ( lineFound == true && paragraph is ParagraphLayoutNode )
            {
                int cumulativeOffset = ( (ParagraphLayoutNode)paragraph ).DocumentNode.GetDocumentOffset();
                if ( documentOffset == cumulativeOffset )
                {
                    return true;
                }
            }
            return false;
        }

        #endregion // GetIsDocumentOffsetAfterParagraphMark

        #region GetIsDocumentOffsetAfterView

        /// <summary>
        /// When the last visible offset is null the lifted comparison is false, so the offset is
        /// never reported as after the view.
        /// </summary>
        internal bool GetIsDocumentOffsetAfterView( int documentOffset )
        {
            return ( documentOffset > this.LastVisibleDocumentOffset && this.LastVisibleDocumentOffset != null );
        }

        #endregion //GetIsDocumentOffsetAfterView

        #region GetIsDocumentOffsetAtBeginningOrEndOfLine

        /// <summary>
        /// Offsets are clamped first. Offset 0 is always a line beginning, and the document end is
        /// always a line end. Otherwise the offset is compared with a neighbouring offset: if the
        /// neighbour lies on a different line, or has no line, the offset is at the boundary. An
        /// offset without a layout line returns false.
        /// </summary>
        internal bool GetIsDocumentOffsetAtBeginningOrEndOfLine( bool beginning, int documentOffset, bool backupBeforeTabsIfBeginning = true )
        {
            documentOffset = RichTextEditorUtilities.EnsureOffsetIsValid( documentOffset, this.Document );
            if ( beginning == true && documentOffset < 1 )
            {
                return true;
            }
            else if ( beginning == false && documentOffset >= this.Document.RootNode.AggregateOffsetCount )
            {
                return true;
            }

            // When looking for the end of the line, adjust for paragraph marks and new lines.
            int offset;
            // For end-of-line tests, the paragraph-mark adjustment wins. The newline adjustment is
            // tried only when the paragraph mark left the offset unchanged.
            if ( beginning == false )
            {
                offset = RichTextEditorUtilities.AdjustDocumentOffsetForParagraphMark( documentOffset, this.Document );
                if ( documentOffset != offset )
                {
                    documentOffset = offset;
                }
                else
                {
                    offset = RichTextEditorUtilities.AdjustDocumentOffsetForNewLine( documentOffset, this );
                    if ( documentOffset != offset )
                    {
                        documentOffset = offset;
                    }
                }
            }

            // If going to beginning of line, backup until non-tab.
            if ( beginning == true && backupBeforeTabsIfBeginning == true )
            {
                RichTextDocument document = this.Document;
                // Steps back over a run of tab characters. Offset p+2 in a paragraph that begins
                // "\t\tabc" at p moves back to p, so leading tabs do not hide the line start.
                for ( ; documentOffset > 0; documentOffset-- )
                {
                    string text = document.GetTextInSpan( new DocumentSpan( documentOffset - 1, 1 ) );
                    if ( text != "\t" )
                    {
                        break;
                    }
                }
            }

            // Compare the line at the offset with the line at the neighbouring offset.
            ILayoutBlock block;
            IRichTextLine line;
            bool lineFound = this.LayoutBlockLineFromDocumentOffset( documentOffset, out block, out line );
            if ( lineFound == true )
            {
                // The neighbour is one after the offset for the end test. For the beginning test
                // it is one before, minus the block's prefix offsets. In a list paragraph starting
                // at 50 with a one-offset prefix, offset 51 checks 49, which lies on the previous
                // line.
                int offsetAdjustment = beginning == true ? -1 : 1;
                if ( beginning == true && block is LayoutNodeBase )
                {
                    offsetAdjustment -= ( block as LayoutNodeBase ).DocumentNode.PrefixOffsetCount;
                }
                ILayoutBlock newBlock;
                IRichTextLine newLine;
                lineFound = this.LayoutBlockLineFromDocumentOffset( documentOffset + offsetAdjustment, out newBlock, out newLine );
                if ( lineFound == true )
                {
                    return line != newLine;
                }
                return true;
            }
            return false;
        }

        #endregion // GetIsDocumentOffsetAtBeginningOrEndOfLine

        #region GetIsDocumentOffsetAtBeginningOfLineInList

        internal bool GetIsDocumentOffsetAtBeginningOfLineInList( int documentOffset )
        {
            // Requires both a list paragraph and a line beginning, with leading tabs skipped as in
            // the beginning-of-line test.
            return this.GetIsDocumentOffsetInList( documentOffset ) && this.GetIsDocumentOffsetAtBeginningOrEndOfLine( true, documentOffset );
        }

        #endregion // GetIsDocumentOffsetAtBeginningOfLineInList

        #region GetIsDocumentOffsetAtBeginningOfList

        /// <summary>
        /// Gets the paragraphs of the list at the offset and tests only the first one. The offset
        /// counts when it equals that paragraph's start or its start plus the prefix. For a start
        /// of 30 with a prefix of 2, offsets 30 and 32 qualify. Returns false when no list
        /// paragraphs are returned.
        /// </summary>
        internal bool GetIsDocumentOffsetAtBeginningOfList( int documentOffset )
        {
            IEnumerable<ParagraphNode> paragraphs = this.Document.GetParagraphsInListAtOffset( documentOffset );
            if ( paragraphs != null )
            {
                ParagraphNode paragraph = paragraphs.First<ParagraphNode>();
                return ( documentOffset == paragraph.GetDocumentOffset() || documentOffset == paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount );
            }
            return false;
        }

        #endregion // GetIsDocumentOffsetAtBeginningOfList

        #region GetIsDocumentOffsetAtBeginningOfParagraph

        /// <summary>
        /// Offsets below 1 count as a paragraph start even before validation. Without list numbers
        /// the paragraph start is taken after its prefix. For a paragraph at 40 with a one-offset
        /// prefix, 41 is the start. With list numbers it is 40.
        /// </summary>
        internal bool GetIsDocumentOffsetAtBeginningOfParagraph( int documentOffset, bool includeListNumbers = false )
        {
            if ( documentOffset < 1 )
            {
                return true;
            }

            // Get paragraph node.
            documentOffset = RichTextEditorUtilities.EnsureOffsetIsValid( documentOffset, this.Document );
            ParagraphLayoutNode layoutParagraph = this.LayoutManager.GetParagraphAtDocumentOffset( documentOffset );
            if ( layoutParagraph == null )
            {
                return false;
            }

            ParagraphNode paragraph = layoutParagraph.DocumentNode as ParagraphNode;
            if ( paragraph == null )
            {
                return false;
            }

            if ( includeListNumbers == true )
            {
                return paragraph.GetDocumentOffset() == documentOffset;
            }
            return paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount == documentOffset;
        }

        #endregion // GetIsDocumentOffsetAtBeginningOfParagraph

        #region GetIsDocumentOffsetAtListIndicator

        /// <summary>
        /// Returns boolean indicating whether document offset is at list indicator.
        /// </summary>
        /// <param name="documentOffset"></param>
        /// <returns></returns>
        internal bool GetIsDocumentOffsetAtListIndicator( int documentOffset )
        {
            // Because list numbers are included, only the paragraph's very first offset, before
            // the prefix, counts as the list indicator.
            return this.GetIsDocumentOffsetInList( documentOffset ) && this.GetIsDocumentOffsetAtBeginningOfParagraph( documentOffset, true );
        }

        #endregion // GetIsDocumentOffsetAtListIndicator

        #region GetIsDocumentOffsetBeforeView

        /// <summary>
        /// When the first visible offset is null the comparison is false, so the offset is never
        /// reported as before the view.
        /// </summary>
        internal bool GetIsDocumentOffsetBeforeView( int documentOffset )
        {
            return ( documentOffset < this.FirstVisibleDocumentOffset && this.FirstVisibleDocumentOffset != null );
        }

        #endregion //GetIsDocumentOffsetBeforeView

        #region GetIsDocumentOffsetInFirstParagraphOfList

        /// <summary>
        /// Returns boolean indicating whether document offset is in first paragraph of list.
        /// </summary>
        /// <param name="documentOffset"></param>
        /// <returns></returns>
        internal bool GetIsDocumentOffsetInFirstParagraphOfList( int documentOffset )
        {
            // Takes the first paragraph of the list at the offset and tests whether that
            // paragraph's span contains the offset. Offsets not in a list return false.
            IEnumerable<ParagraphNode> paragraphs = this.Document.GetParagraphsInListAtOffset( documentOffset );
            if ( paragraphs != null )
            {
                ParagraphNode firstPargraph = paragraphs.First<ParagraphNode>();
                return firstPargraph.GetDocumentSpan( true, true ).Contains( documentOffset );
            }
            return false;
        }

        #endregion // GetIsDocumentOffsetInFirstParagraphOfList

        #region GetIsDocumentOffsetInList

        /// <summary>
        /// A paragraph is in a list when its prefix offset count is greater than zero. Offsets
        /// without a paragraph layout or paragraph node return false.
        /// </summary>
        internal bool GetIsDocumentOffsetInList( int documentOffset )
        {
            // Get paragraph node and check if prefix count greater than zero.
            documentOffset = RichTextEditorUtilities.EnsureOffsetIsValid( documentOffset, this.Document );
            ParagraphLayoutNode paragraphLayout = this.LayoutManager.GetParagraphAtDocumentOffset( documentOffset );
            if ( paragraphLayout != null )
            {
                ParagraphNode paragraph = paragraphLayout.DocumentNode as ParagraphNode;
                if ( paragraph != null )
                {
                    return paragraph.PrefixOffsetCount > 0;
                }
            }
            return false;
        }

        #endregion // GetIsDocumentOffsetInList

        #region GetIsDocumentOffsetInView

        /// <summary>
        /// The plain check uses only the first and last visible offsets. The full check also needs
        /// a realized line whose bottom lies at or above the viewport bottom. Example: a line at
        /// text-area Y 290, 20 high, in a 300 viewport, gives 310 &gt; 300, so the result is false.
        /// Lines taller than the viewport pass on their top alone.
        /// </summary>
        internal bool GetIsDocumentOffsetInView( int documentOffset, bool fullyInView = false )
        {
            bool inView = !this.GetIsDocumentOffsetBeforeView( documentOffset ) && !this.GetIsDocumentOffsetAfterView( documentOffset );
            if ( fullyInView == false )
            {
                return inView;
            }
            if ( inView == false )
            {
                return false;
            }

            // Quick check if offset fits in viewport height.
            LineElementProxy lineElementProxy = this.LineFromDocumentOffset( documentOffset );
            if ( lineElementProxy == null )
            {
                return false;
            }
            double viewportHeight = this.Presenter.TextArea.ActualHeight;
            if ( lineElementProxy.OverallHeight > viewportHeight )
            {
                // This will never be 'fully' in view because the glyphs are bigger than the viewport (Only check top of line).
                return true;
            }
            if ( lineElementProxy.TextAreaOffsetY + lineElementProxy.OverallHeight <= viewportHeight )
            {
                // Bottom of line is in view.
                return true;
            }
            return false;
        }

        #endregion // GetIsDocumentOffsetInView

        #region GetIsFirstVisibleLineTheFirstDocumentLine

        /// <summary>
        /// Looks only at the first line in the combined visible list. The out line is set only when
        /// that line contains offset 0.
        /// </summary>
        internal bool GetIsFirstVisibleLineTheFirstDocumentLine( out LineElementProxy firstVisibleLine )
        {
            firstVisibleLine = null;
            List<LineElementProxy> lines = this.GetAllVisibleLinesInAllLayoutPlanes();
            if ( lines.Count < 1 )
            {
                return false;
            }
            LineElementProxy lineElementProxy = lines[0];
            bool result = lineElementProxy.GetDoesLineContainDocumentOffset( 0 );
            if ( result == true )
            {
                firstVisibleLine = lineElementProxy;
            }
            return result;
        }

        #endregion //GetIsFirstVisibleLineTheFirstDocumentLine

        #region GetIsLastVisibleLineTheLastDocumentLine

        /// <summary>
        /// Looks only at the last line in the combined visible list. The out line is set only when
        /// that line contains the document's last offset.
        /// </summary>
        internal bool GetIsLastVisibleLineTheLastDocumentLine( out LineElementProxy lastVisibleLine )
        {
            lastVisibleLine = null;
            List<LineElementProxy> lines = this.GetAllVisibleLinesInAllLayoutPlanes();
            if ( lines.Count < 1 )
            {
                return false;
            }
            LineElementProxy lineElementProxy = lines[lines.Count - 1];
            bool result = lineElementProxy.GetDoesLineContainDocumentOffset( this.Document.AggregateOffsetCount - 1 );
            if ( result == true )
            {
                lastVisibleLine = lineElementProxy;
            }
            return result;
        }

        #endregion //GetIsLastVisibleLineTheLastDocumentLine

        #region GetIsLineFullyInView

        /// <summary>
        /// Fully in view means the top is not above the text area and the bottom does not pass the
        /// text area's height, with DoublesAreClose absorbing rounding at the bottom.
        /// </summary>
        internal bool GetIsLineFullyInView( LineElementProxy lineElementProxy )
        {
            if ( lineElementProxy == null )
            {
                return false;
            }

            if ( lineElementProxy.TextAreaOffsetY < 0 )
            {
                return false;
            }

            var bottomOffcut = lineElementProxy.TextAreaOffsetY + lineElementProxy.OverallHeight - this.Presenter.TextArea.ActualHeight;
            return RichTextEditorUtilities.DoublesAreClose( 0, bottomOffcut ) || bottomOffcut <= 0;
        }

        #endregion //GetIsLineFullyInView

        #region GetLayoutProviderForContentElementHost

        /// <summary>
        /// Returns the existing provider when the host already has one. In that case the
        /// layoutPlane argument is ignored; it is used only when a new provider is created.
        /// </summary>
        internal LayoutProvider GetLayoutProviderForContentElementHost( IContentElementHost contentElementHost, LayoutPlane layoutPlane )
        {
            if ( this.LayoutProviders.ContainsKey( contentElementHost ) )
            {
                return this.LayoutProviders[contentElementHost];
            }
            LayoutProvider layoutProvider = new LayoutProvider( this, contentElementHost, layoutPlane, null, null );
            this.LayoutProviders.Add( contentElementHost, layoutProvider );
            return layoutProvider;
        }

        #endregion //GetLayoutProviderForContentElementHost

        #region GetOverallLayoutRectOfTextLayerViewport

        /// <summary>
        /// Uses the first middle-plane provider found. The rect starts at layout Y equal to the
        /// vertical offset and takes that provider's last measure size. Rect.Empty means no
        /// middle-plane provider exists.
        /// </summary>
        internal Rect GetOverallLayoutRectOfTextLayerViewport()
        {
            foreach ( LayoutProvider layoutProvider in this.LayoutProviders.Values )
            {
                if ( layoutProvider.ContentElementHost.LayoutPlane == LayoutPlane.Middle )
                {
                    return new Rect( new Point( 0, this.VerticalViewOffset ), layoutProvider.LastMeasureSize );
                }
            }

            return Rect.Empty;
        }

        #endregion //GetOverallLayoutRectOfTextLayerViewport

        #region GetVisibleLinesInTextLayerAsArray

        /// <summary>
        /// Copies the lazily enumerated middle-layer lines, so callers get a snapshot that later
        /// layout passes do not change.
        /// </summary>
        internal LineElementProxy[] GetVisibleLinesInTextLayerAsArray()
        {
            return new List<LineElementProxy>( this.VisibleLinesInMiddleLayer ).ToArray();
        }

        #endregion //GetVisibleLinesInTextLayerAsArray

        #region InitializeFrom

        /// <summary>
        /// Copies only the vertical scroll position. That value is still clamped against this
        /// view's own layout.
        /// </summary>
        internal void InitializeFrom( RichDocumentView view )
        {
            this.VerticalViewOffset = view.VerticalViewOffset;
        }

        #endregion //InitializeFrom

        #region LayoutBlockLineFromDocumentOffset

        /// <summary>
        /// Gets the layout block and line at the document offset.
        /// </summary>
        /// <param name="documentOffset"></param>
        /// <param name="layoutBlock"></param>
        /// <param name="line"></param>
        internal bool LayoutBlockLineFromDocumentOffset( int documentOffset, out ILayoutBlock layoutBlock, out Infragistics.Documents.RichText.IRichTextLine line )
        {
            layoutBlock = this.LayoutManager.GetParagraphAtDocumentOffset( documentOffset );
            if ( layoutBlock != null )
            {
                line = layoutBlock.GetLineAtDocumentOffset( documentOffset );
                if ( line != null )
                {
                    return true;
                }
            }

            line = null;
            return false;
        }

        #endregion //LayoutBlockLineFromDocumentOffset

        #region LayoutPointFromTextAreaPoint

        /// <summary>
        /// Returns a Point in layout coordinates that corresponds to a particular point in text area coordinates.
        /// </summary>
        /// <param name="pointInTextAreaCoordinates">Some Point in text area coordinates.</param>
        /// <returns>Returns a Point in layout coordinates that corresponds to the specified point in text area coordinates.</returns>
        internal Point LayoutPointFromTextAreaPoint( Point pointInTextAreaCoordinates )
        {
            // Only Y changes. Horizontal scrolling moves the text area itself through a render
            // translation, so text-area X already equals layout X. Example: point (40, 10) with
            // vertical offset 250 gives (40, 260).
            return new Point( pointInTextAreaCoordinates.X, pointInTextAreaCoordinates.Y + this.VerticalViewOffset );
        }

        #endregion //LayoutPointFromTextAreaPoint

        #region LayoutPointFromDocumentOffset

        /// <summary>
        /// The selection-end caret context is requested when the offset closes a selection. Returns
        /// the caret's top-left point, or null when no caret layout is available.
        /// </summary>
        internal Point? LayoutPointFromDocumentOffset( int documentOffset, bool isDocumentOffsetAtSelectionEnd = false )
        {
            var context = isDocumentOffsetAtSelectionEnd ? LayoutManagerBase.CaretContext.SelectionEnd : LayoutManagerBase.CaretContext.Default;
            var caretInfo = this.GetCaretLayoutInfo( documentOffset, null, context );
            if ( caretInfo != null )
            {
                return caretInfo.Value.OverallTopLeftCaretPoint;
            }
            return null;
        }

        #endregion //LayoutPointFromDocumentOffset

        #region LineFromDocumentOffset

        /// <summary>
        /// Gets the line that contains the document offset.
        /// </summary>
        /// <param name="documentOffset"></param>
        /// <returns></returns>
        /// <remarks>
        /// Keep in mind that offscreen inline and block layouts are cached, and so
        /// there may be multiple lines with the same document offset - this returns
        /// the first visible line with the document offset.
        /// </remarks>
        internal LineElementProxy LineFromDocumentOffset( int documentOffset )
        {
            List<LineElementProxy> allVisibleLines = this.GetAllVisibleLinesInAllLayoutPlanes();
            foreach ( LineElementProxy line in allVisibleLines )
            {
                if ( line.GetDoesLineContainDocumentOffset( documentOffset ) == true )
                {
                    return line;
                }
            }
            return null;
        }

        #endregion //LineFromDocumentOffset

        #region LineFromTextAreaOffsetY

        /// <summary>
        /// Gets the line that contains the specified text area y offset.
        /// </summary>
        /// <param name="textAreaOffsetY">The y offset from the top of text area; must be greater than zero.</param>
        /// <returns>Returns the line; this method returns null if no line matches the point.</returns>
        internal LineElementProxy LineFromTextAreaOffsetY( double textAreaOffsetY )
        {
            // Returns the first visible middle-layer line whose vertical range contains the Y.
            // Returns null when there are no lines or none match.
            int linesCount = this.VisibleLinesInMiddleLayerCount;
            if ( linesCount < 1 )
            {
                return null;
            }

            foreach ( LineElementProxy line in this.VisibleLinesInMiddleLayer )
            {
                if ( line.GetDoesLineContainTextAreaOffsetY( textAreaOffsetY ) == true )
                {
                    return line;
                }
            }
            return null;
        }

        #endregion //LineFromTextAreaOffsetY

        #region LinesFromTextAreaOffsetY

        /// <summary>
        /// Lazily yields every matching middle-layer line, so lines that share the same Y are all
        /// reported when the caller enumerates.
        /// </summary>
        internal IEnumerable<LineElementProxy> LinesFromTextAreaOffsetY( double textAreaOffsetY )
        {
            int linesCount = this.VisibleLinesInMiddleLayerCount;
            if ( linesCount < 1 )
            {
                yield break;
            }

            foreach ( LineElementProxy line in this.VisibleLinesInMiddleLayer )
            {
                if ( line.GetDoesLineContainTextAreaOffsetY( textAreaOffsetY ) == true )
                {
                    yield return line;
                }
            }
        }

        #endregion //LinesFromTextAreaOffsetY

        #region MakeCaretPositionPreferredAfterNextLayout

        /// <summary>
        /// ProcessOnLayoutChanged later copies the caret's pixel X into PreferredCaretOffsetX,
        /// after layout has placed the caret.
        /// </summary>
        internal void MakeCaretPositionPreferredAfterNextLayout()
        {
            this._makeCaretPositionPreferredAfterNextLayout = true;
        }

        #endregion

        #region OnDocumentContentChanged

        internal void OnDocumentContentChanged( object sender, DocumentContentChangedEventArgs e )
        {
            // Cleared first because every cached caret position may be stale after an edit.
            this.ClearCaretLayoutInfoCache();
            // A version compatible with the snapshot allows an incremental update: selection
            // ranges and the caret are moved forward to the current version, layers are
            // invalidated and selection events are raised. Any other version triggers a full
            // rebuild. The snapshot itself is refreshed only by InitializeDocumentVersion.
            if ( this.Document.CurrentVersion.IsCompatibleWith( this._lastDocumentVersion ) )
            {
                this.Selection.EnsureAllRangesAreCurrent( false );
                this.Selection.OnDocumentContentChanged();
                this.Caret.TranslateDocumentOffsetToCurrentVersion( OffsetTrackingMode.Ahead );
                this.RefreshLayersLayout();
                this.SelectionManager.RaiseSelectionChangedEvents();
            }
            else
            {
                this.ProcessDocumentContentsReplacement();
            }

            // Scroll bar visibility is recomputed through the dispatcher, so it runs after the
            // current work rather than inside the content-change notification.
            this.RichTextEditor.Dispatcher.BeginInvoke( new Action( () =>
            {
                this.UpdateVisibilityOfScrollBars();
            } ) );
        }

        #endregion // OnDocumentContentChanged

        #region OnDocumentReadOnlyStatusChange

        internal void OnDocumentReadOnlyStatusChange()
        {
            if ( this.Presenter != null )
            {
                this.Presenter.OnDocumentReadOnlyStatusChange();
            }
        }

        #endregion //OnDocumentReadOnlyStatusChange

        #region OnImeStateChanged

        internal void OnImeStateChanged()
        {
            if ( this.Presenter != null )
            {
                this.Presenter.OnImeStateChanged();
            }
        }

        #endregion // OnImeStateChanged

        #region OnIsMultiSelectEnabledChanged

        internal void OnIsMultiSelectEnabledChanged( bool newValue )
        {
            // Turning multi-select off reduces the selection to a single range. Turning it on
            // changes nothing.
            if ( newValue == false )
            {
                this.Selection.ClearMultipleSelections();
            }
        }

        #endregion //OnIsMultiSelectEnabledChanged

        #region OnTextAreaInitialized

        /// <summary>
        /// Each adornment generator is told first. Then the text area background is bound one way
        /// to the editor's DocumentBackground, so later changes to that property follow
        /// automatically.
        /// </summary>
        internal void OnTextAreaInitialized()
        {
            foreach ( RichTextAdornmentGeneratorBase adornmentGenerator in this.AdornmentGenerators.Values )
            {
                adornmentGenerator.OnTextAreaInitialized();
            }
            Binding editorViewBackgroundBinding = new Binding();
            editorViewBackgroundBinding.Source = this.RichTextEditor;
            editorViewBackgroundBinding.Path = new PropertyPath( "DocumentBackground" );
            editorViewBackgroundBinding.Mode = BindingMode.OneWay;
            this.Presenter.TextArea.SetBinding( Panel.BackgroundProperty, editorViewBackgroundBinding );
        }

        #endregion //OnTextAreaInitialized

        #region OnVerticalViewOffsetChangedByUser

        internal void OnVerticalViewOffsetChangedByUser()
        {
            // Asks ProcessOnLayoutChanged to re-snapshot the first and last visible offsets, so
            // later reflows preserve the position the user scrolled to.
            this._updateCachedPositionInfoAfterNextLayout = true;
        }

        #endregion //OnVerticalViewOffsetChangedByUser

        #region PerformHitTestOnDocumentOffset

        /// <summary>
        /// Hit-tests at the caret's top-left layout point for the offset. Returns null when that
        /// point is unavailable.
        /// </summary>
        internal RichTextHitTestResult[] PerformHitTestOnDocumentOffset( int documentOffset, bool includeAllOverlappingHits = false )
        {
            Point? pointFromOffset = this.LayoutPointFromDocumentOffset( documentOffset );
            if ( pointFromOffset != null )
            {
                return this.LayoutManager.HitTest( pointFromOffset.Value, includeAllOverlappingHits );
            }
            return null;
        }

        #endregion //PerformHitTestOnDocumentOffset

        #region PerformHitTestOnLayoutPoint

        internal RichTextHitTestResult[] PerformHitTestOnLayoutPoint( Point layoutPoint, bool includeAllOverlappingHits = false )
        {
            return this.LayoutManager.HitTest( layoutPoint, includeAllOverlappingHits );
        }

        #endregion //PerformHitTestOnLayoutPoint

        #region PerformHitTestOnTextAreaPoint

        internal RichTextHitTestResult[] PerformHitTestOnTextAreaPoint( Point textAreaPoint, bool includeAllOverlappingHits = false )
        {
            // Converts to layout coordinates first, because the layout manager hit-tests in layout
            // space.
            return this.LayoutManager.HitTest( this.LayoutPointFromTextAreaPoint( textAreaPoint ), includeAllOverlappingHits );
        }

        #endregion //PerformHitTestOnTextAreaPoint

        #region ProcessTemplateChange

        /// <summary>
        /// Drops state tied to the old template: generators, layout providers, and the cursor
        /// helper that was built on the old text area. CursorHelper creates a new helper on the
        /// next access.
        /// </summary>
        internal void ProcessTemplateChange()
        {
            this.UnloadAdornmentGenerators();
            this.DisposeLayoutProviders();
            this._cursorHelper = null;
        }

        #endregion // ProcessTemplateChange

        #region RecreateAdornmentGenerators

        /// <summary>
        /// Unloads existing generators before adding them again, because AddAdornmentGenerators
        /// would otherwise add duplicate keys. Then all layers are invalidated so the new
        /// adornments render.
        /// </summary>
        internal void RecreateAdornmentGenerators()
        {
            if ( this.AdornmentGenerators.Count > 0 )
            {
                this.UnloadAdornmentGenerators();
            }
            this.AddAdornmentGenerators();

            this.RefreshLayersLayout();
        }

        #endregion //RecreateAdornmentGenerators

        #region ShowContextMenu

        internal void ShowContextMenu()
        {
            // Opens at the caret. The caret's pixel location is translated from text-area
            // coordinates into the layout panel's coordinates, which the menu placement uses.
            this.ShowContextMenu( this.Presenter.TextArea.TranslatePoint( this.Caret.PixelLocation, this.RichTextEditor.RichDocumentViewLayoutPanel ) );
        }

        internal void ShowContextMenu( MouseButtonEventArgs e )
        {
            this.ShowContextMenu( e.GetPosition( this.RichTextEditor.RichDocumentViewLayoutPanel ) );
        }

        /// <summary>
        /// Builds a new menu on every call, positioned at the point relative to the layout panel.
        /// Cut and Paste are disabled when read-only, while Copy stays enabled. The Insert Table
        /// submenu offers square sizes from 1 to 5. If the editor's opening event is cancelled the
        /// method returns without opening the menu, and _contextMenu keeps the unopened menu.
        /// </summary>
        internal void ShowContextMenu( Point point )
        {
            XamRichTextEditor editor = this.RichTextEditor;
            UIElement placementElement = editor.RichDocumentViewLayoutPanel;

            _contextMenu = new XamContextMenu();
            _contextMenu.Placement = Infragistics.Controls.Menus.PlacementMode.MousePoint;
            _contextMenu.PlacementTarget = placementElement;
            _contextMenu.VerticalOffset = point.Y;
            _contextMenu.HorizontalOffset = point.X;
            _contextMenu.FontFamily = this.RichTextEditor.FontFamily;

            // Reuses the panel's existing manager or creates one, then sets manual open mode so
            // the menu opens only when IsOpen is set below.
            ContextMenuManager contextMenuManager = Infragistics.Controls.Menus.ContextMenuService.GetManager( placementElement );
            if ( contextMenuManager == null )
            {
                contextMenuManager = new ContextMenuManager();
            }
            contextMenuManager.OpenMode = OpenMode.Manual;
            Infragistics.Controls.Menus.ContextMenuService.SetManager( placementElement, contextMenuManager );
            contextMenuManager.ContextMenu = _contextMenu;

            _contextMenu.Items.Add( this.CreateContextMenuItemWithCommand( RichTextEditorUtilities.GetString( "MI_Cut" ), RichTextEditorCommandType.Cut, !editor.IsReadOnlyResolved ) );
            _contextMenu.Items.Add( this.CreateContextMenuItemWithCommand( RichTextEditorUtilities.GetString( "MI_Copy" ), RichTextEditorCommandType.Copy, true ) );
            _contextMenu.Items.Add( this.CreateContextMenuItemWithCommand( RichTextEditorUtilities.GetString( "MI_Paste" ), RichTextEditorCommandType.Paste, !editor.IsReadOnlyResolved ) );

            XamMenuSeparator separator = new XamMenuSeparator();
            _contextMenu.Items.Add( separator );

            XamMenuItem insertTableMenuItem = new XamMenuItem();
            insertTableMenuItem.Header = RichTextEditorUtilities.GetString( "MI_InsertTable" );
            insertTableMenuItem.IsEnabled = !editor.IsReadOnlyResolved;
            _contextMenu.Items.Add( insertTableMenuItem );

            EventHandler insertTableSubMenuItemClicked = null;
            // Shared by all five size items. It reads the size from the clicked item's Tag, starts
            // undo logging, and inserts the table at the selection start. It then moves the caret
            // into the table and detaches itself from every submenu item.
            insertTableSubMenuItemClicked = ( sender, args ) =>
            {
                Tuple<int, int> rowsCols = ( sender as XamMenuItem ).Tag as Tuple<int, int>;
                TableExtentBehavior tableBehavior = TableExtentBehavior.ClipElements;
                Extent? columnWidth = null;

                RichTextEditorUtilities.StartUndoLogging( editor );
                string retMarkdown;
                TableNode table = editor.Document.InsertTable(
                    editor.Selection.Start, rowsCols.Item2, rowsCols.Item1,
                    out retMarkdown,
                    tableBehavior,
                    null,
                    columnWidth
                    );

                int offset = table.GetDocumentOffset();

                // If a paragraph sits at the table's offset, the caret skips that paragraph's
                // prefix. With the table at 120 and a one-offset prefix, the caret goes to 121.
                ParagraphNode paragraphAfterTableNode = table.Document.GetNodeAtDocumentOffset<ParagraphNode>( offset );
                if ( paragraphAfterTableNode != null )
                {
                    offset = offset + paragraphAfterTableNode.PrefixOffsetCount;
                }

                this.Caret.SetDocumentOffset( offset, true, true );

                foreach ( XamMenuItem menuItem in insertTableMenuItem.Items )
                    menuItem.Click -= insertTableSubMenuItemClicked;
            };

            insertTableMenuItem.Items.Add( this.CreateContextMenuItemWithEvent( RichTextEditorUtilities.GetString( "MI_InsertTable_1x1" ), insertTableSubMenuItemClicked, new Tuple<int, int>( 1, 1 ) ) );
            insertTableMenuItem.Items.Add( this.CreateContextMenuItemWithEvent( RichTextEditorUtilities.GetString( "MI_InsertTable_2x2" ), insertTableSubMenuItemClicked, new Tuple<int, int>( 2, 2 ) ) );
            insertTableMenuItem.Items.Add( this.CreateContextMenuItemWithEvent( RichTextEditorUtilities.GetString( "MI_InsertTable_3x3" ), insertTableSubMenuItemClicked, new Tuple<int, int>( 3, 3 ) ) );
            insertTableMenuItem.Items.Add( this.CreateContextMenuItemWithEvent( RichTextEditorUtilities.GetString( "MI_InsertTable_4x4" ), insertTableSubMenuItemClicked, new Tuple<int, int>( 4, 4 ) ) );
            insertTableMenuItem.Items.Add( this.CreateContextMenuItemWithEvent( RichTextEditorUtilities.GetString( "MI_InsertTable_5x5" ), insertTableSubMenuItemClicked, new Tuple<int, int>( 5, 5 ) ) );

            // Let developers handle the context menu opening event and make adjustments.  Must fire before opened, or we could mess up.
            ContextMenuOpeningEventArgs openingArgs = new ContextMenuOpeningEventArgs(this._contextMenu);
            editor.RaiseContextMenuOpening(openingArgs);
            if (openingArgs.Cancel)
            {
                return;
            }

            //command availability may have changed due to opening event
            EventHandler<OpeningEventArgs> contextMenuOpening = null;
            // Runs once: it refreshes command CanExecute state, which the opening event may have
            // affected, and then unhooks itself.
            contextMenuOpening = ( sender, args ) =>
            {
                CommandSourceManager.NotifyCanExecuteChanged( typeof( RichTextEditorCommand ) );
                this._contextMenu.Opening -= contextMenuOpening;
            };

            //add closing event
            EventHandler<CancellableEventArgs> contextMenuClosing = null;
            // Raises the editor's closing event with this menu each time the menu closes.
            contextMenuClosing = (sender, args) =>
            {
                ContextMenuClosingEventArgs closingArgs = new ContextMenuClosingEventArgs(this._contextMenu);
                editor.RaiseContextMenuClosing(closingArgs);
            };

            EventHandler<EventArgs> contextMenuClosed = null;
            // Cleanup on close: clears the popup parent, unhooks the closing and closed handlers,
            // returns focus to the active view's presenter and releases the menu reference.
            contextMenuClosed = ( sender, args ) =>
            {
                this._contextMenu.PopupParent = null;
                this._contextMenu.Closed -= contextMenuClosed;
                this._contextMenu.Closing -= contextMenuClosing;
                editor.SetFocusToActiveViewPresenter();
                this._contextMenu = null;
            };

            this._contextMenu.Opening += contextMenuOpening;
            this._contextMenu.Closing += contextMenuClosing;
            this._contextMenu.Closed += contextMenuClosed;
            this._contextMenu.PopupParent = placementElement as Panel;
            // IsOpen is set last, after every handler is attached, so the Opening handler is
            // already in place when the menu opens.
            this._contextMenu.IsOpen = true;
        }

        #endregion // ShowContextMenu

        #region TextAreaPointFromDocumentOffset

        /// <summary>
        /// Composes LayoutPointFromDocumentOffset with TextAreaPointFromLayoutPoint. A null layout
        /// point gives null.
        /// </summary>
        internal Point? TextAreaPointFromDocumentOffset( int documentOffset, bool isDocumentOffsetAtSelectionEnd = false )
        {
            Point? layoutPoint = this.LayoutPointFromDocumentOffset( documentOffset, isDocumentOffsetAtSelectionEnd );
            if ( layoutPoint == null )
            {
                return null;
            }
            return this.TextAreaPointFromLayoutPoint( layoutPoint.Value );
        }

        #endregion //TextAreaPointFromDocumentOffset

        #region TextAreaPointFromLayoutPoint

        internal Point TextAreaPointFromLayoutPoint( Point layoutPoint )
        {
            // Inverse of LayoutPointFromTextAreaPoint. Layout (40, 260) with vertical offset 250
            // gives (40, 10).
            return new Point( layoutPoint.X, layoutPoint.Y - this.VerticalViewOffset );
        }

        #endregion //TextAreaPointFromLayoutPoint

        #region SetCursor

        /// <summary>
        /// Defaults to the I-beam. The hyperlink cursor needs both a hyperlink hit and the Control
        /// check from IsModifierPressed; a hyperlink hit without it falls through to the I-beam.
        /// Column and row resize cursors appear only when the editor is editable.
        /// </summary>
        internal void SetCursor( RichTextHitTestResultArea hitTestResultArea, MouseEventArgs e )
        {
            RichTextCursorType cursorType = RichTextCursorType.IBeam;

            if ( hitTestResultArea == RichTextHitTestResultArea.Hyperlink &&
                    PresentationUtilities.IsModifierPressed( ModifierKeys.Control, ModifierKeys.None ) )
            {
                cursorType = RichTextCursorType.Hyperlink;
            }
            else
            {
                switch ( hitTestResultArea )
                {
                    case RichTextHitTestResultArea.ColumnResizeRightSide:
                        cursorType = this.RichTextEditor.IsReadOnlyResolved ? RichTextCursorType.IBeam : RichTextCursorType.ColumnResize;
                        break;
                    case RichTextHitTestResultArea.RowResizeBottomSide:
                        cursorType = this.RichTextEditor.IsReadOnlyResolved ? RichTextCursorType.IBeam : RichTextCursorType.RowResize;
                        break;
                    case RichTextHitTestResultArea.SelectCell:
                        cursorType = RichTextCursorType.SelectCell;
                        break;
                    case RichTextHitTestResultArea.SelectColumn:
                        cursorType = RichTextCursorType.SelectColumn;
                        break;
                    case RichTextHitTestResultArea.SelectRow:
                        cursorType = RichTextCursorType.SelectRow;
                        break;
                    case RichTextHitTestResultArea.ResizeRectangle:
                        cursorType = RichTextCursorType.SizeNWSE;
                        break;
                    default:
                        cursorType = RichTextCursorType.IBeam;
                        break;
                }
            }

            this.UpdateCursorHelperWithCursorType( cursorType, e );
        }

        #endregion

        #region UpdateCursorHelperWithCursorType

        /// <summary>
        /// When InitializeCursorHelper reports true, the helper's template is shown before the
        /// mouse move is processed. Either way the presenter is then told the text area's current
        /// cursor.
        /// </summary>
        internal void UpdateCursorHelperWithCursorType( RichTextCursorType cursorType, MouseEventArgs e )
        {
            CustomCursorHelper cursorHelper = this.CursorHelper;
            if ( RichTextCursorManager.InitializeCursorHelper( cursorType, cursorHelper ) == true )
            {
                cursorHelper.ShowTemplate();
                cursorHelper.ProcessMouseMove( e );
            }
            else
            {
                cursorHelper.ProcessMouseMove( e );
            }
            this.Presenter.OnCursorChanged( this.Presenter.TextArea.Cursor );
        }

        #endregion // UpdateCursorHelperWithCursorType

        #region UpdateVisibilityOfScrollBars

        /// <summary>
        /// Computes both visibilities, then writes them. The vertical bar is always hidden inside
        /// an infinite-height container. Auto asks the scroll manager whether a bar is needed,
        /// Disabled and Hidden collapse, and Visible shows. The horizontal value is written only
        /// when no resize is in progress, while the vertical value is always written.
        /// </summary>
        internal void UpdateVisibilityOfScrollBars()
        {
            ScrollManager scrollManager = this.ScrollManager;
            Visibility currentVertVis = this.VerticalScrollBarVisibility;
            Visibility currentHorVis = this.HorizontalScrollBarVisibility;
            Visibility newVertVis = Visibility.Visible;

            // Vertical scroll bar doesn't show if the editor has infinite height.
            if ( this.RichTextEditor.IsInInfiniteHeightContainer )
            {
                newVertVis = Visibility.Collapsed;
            }
            else
            {
                switch ( this.RichTextEditor.VerticalScrollBarVisibility )
                {
                    case ScrollBarVisibility.Auto:
                        newVertVis = scrollManager.GetIsVerticalScrollBarNeeded( false ) == true ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case ScrollBarVisibility.Disabled:
                    case ScrollBarVisibility.Hidden:
                        newVertVis = Visibility.Collapsed;
                        break;
                    case ScrollBarVisibility.Visible:
                        newVertVis = Visibility.Visible;
                        break;
                }
            }

            Visibility newHorVis = Visibility.Visible;
            switch ( this.RichTextEditor.HorizontalScrollBarVisibility )
            {
                case ScrollBarVisibility.Auto:
                    newHorVis = scrollManager.GetIsHorizontalScrollBarNeeded( false ) == true ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case ScrollBarVisibility.Disabled:
                case ScrollBarVisibility.Hidden:
                    newHorVis = Visibility.Collapsed;
                    break;
                case ScrollBarVisibility.Visible:
                    newHorVis = Visibility.Visible;
                    break;
            }

            // If horizontal shows (when vertical doesn't), vertical might be needed in some cases (when editor is not width-limited) - force the re-calculation of vertical when horizontal is needed.
            if ( this.RichTextEditor.IsInInfiniteHeightContainer == false && newVertVis == Visibility.Collapsed && this.RichTextEditor.VerticalScrollBarVisibility == ScrollBarVisibility.Auto && newHorVis == Visibility.Visible && currentVertVis == Visibility.Collapsed )
            {
                newVertVis = scrollManager.GetIsVerticalScrollBarNeeded( newHorVis == Visibility.Visible ) == true ? Visibility.Visible : Visibility.Collapsed;
            }

            // If vertical shows (when horizontal doesn't), horizontal might be needed too in some cases (when editor is not height-limited) - force the re-calculation of horizontal when vertical is needed.
            if ( newHorVis == Visibility.Collapsed && this.RichTextEditor.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto && newVertVis == Visibility.Visible && currentHorVis == Visibility.Collapsed )
            {
                newHorVis = scrollManager.GetIsHorizontalScrollBarNeeded( newVertVis == Visibility.Visible ) == true ? Visibility.Visible : Visibility.Collapsed;
            }

            this.VerticalScrollBarVisibility = newVertVis;
            if (this.IsResizeOperationInProgress == false)
            {
                this.HorizontalScrollBarVisibility = newHorVis;
            }
        }

        #endregion //UpdateVisibilityOfScrollBars

        #region VerifyCaretIsInViewAfterNextLayout

        /// <summary>
        /// Consumed by ProcessOnLayoutChanged, which then brings the caret's X into the horizontal
        /// viewport with padding.
        /// </summary>
        internal void VerifyCaretIsInViewAfterNextLayout()
        {
            this._verifyCaretIsInViewAfterNextLayout = true;
        }

        #endregion //VerifyCaretIsInViewAfterNextLayout

        #region VerifyLineWithCaretIsFullyInViewAfterNextLayout

        /// <summary>
        /// Consumed by ProcessOnLayoutChanged and takes precedence there over the caret-in-view
        /// request.
        /// </summary>
        internal void VerifyLineWithCaretIsFullyInViewAfterNextLayout()
        {
            this._verifyLineWithCaretIsFullyInViewAfterNextLayout = true;
        }

        #endregion //VerifyLineWithCaretIsFullyInViewAfterNextLayout

        #endregion // Internal Methods

        #region Events

        #region Activated

        /// <summary>
        /// Points the editor's caret and selection at this view's objects before raising Activated,
        /// so handlers already see this view's state through the editor.
        /// </summary>
        protected internal virtual void OnActivated()
        {
            this.RichTextEditor.Caret = this.Caret;
            this.RichTextEditor.Selection = this.Selection;
            EventHandler<EventArgs> eh = this.Activated;
            if ( eh != null )
            {
                eh( this, EventArgs.Empty );
            }
        }

        public event EventHandler<EventArgs> Activated;

        #endregion // Activated

        #region Deactivated

        protected internal virtual void OnDeactivated()
        {
            EventHandler<EventArgs> eh = this.Deactivated;
            if ( eh != null )
            {
                eh( this, EventArgs.Empty );
            }
        }

        public event EventHandler<EventArgs> Deactivated;

        #endregion // Deactivated

        #region OnDocumentChanged

        protected internal virtual void OnDocumentChanged( RichTextDocument oldDocument, RichTextDocument newDocument )
        {
            // Any document swap runs the full teardown and rebuild in
            // ProcessDocumentContentsReplacement.
            this.ProcessDocumentContentsReplacement();
        }

        #endregion //OnDocumentChanged

        #region LayoutChanged

        /// <summary>
        /// Subscribers run before ProcessOnLayoutChanged handles the deferred caret and
        /// position-cache requests.
        /// </summary>
        protected virtual void OnLayoutChanged(RichDocumentViewLayoutChangedEventArgs args)
        {
            EventHandler<RichDocumentViewLayoutChangedEventArgs> eh = this.LayoutChanged;
            if (eh != null)
            {
                eh(this, args);
            }
            this.ProcessOnLayoutChanged();
        }

        internal void RaiseLayoutChanged(RichDocumentViewLayoutChangedEventArgs args)
        {
            this.OnLayoutChanged(args);
        }

        public event EventHandler<RichDocumentViewLayoutChangedEventArgs> LayoutChanged;

        #endregion // LayoutChanged

        #region OnMouseLeftControl

        protected internal virtual void OnMouseLeftControl()
        {
            // Hides the hyperlink tooltip once the mouse leaves the control.
            this.SelectionManager.HyperlinkToolTip.IsOpen = false;
        }

        #endregion //OnMouseLeftControl

        #region OnLoaded

        protected internal virtual void OnLoaded()
        {
            // The position snapshot is refreshed after the next layout pass.
            this._updateCachedPositionInfoAfterNextLayout = true;
            if ( this._layoutManager != null )
            {
                // Unloading unhooked the layout manager; hook it again (once).
                this._layoutManager.PropertyChanged -= LayoutManager_PropertyChanged;
                this._layoutManager.PropertyChanged += LayoutManager_PropertyChanged;
            }
            if ( this.RichTextEditor != null )
            {
                // Queued on the dispatcher, so the version snapshot and generator creation happen
                // after loading finishes rather than during it.
                this.RichTextEditor.Dispatcher.BeginInvoke( new Action( () =>
                {
                    this.InitializeDocumentVersion();
                    this.CreateAdornmentGenerators();
                } ) );
            }
        }

        #endregion // OnLoaded

        #region OnUnloaded

        /// <summary>
        /// Mirror of OnLoaded: generators are unloaded, the layout manager is unhooked and
        /// providers are disposed. The layout manager object itself is kept for a later reload.
        /// </summary>
        protected internal virtual void OnUnloaded()
        {
            this.UnloadAdornmentGenerators();
            if ( this._layoutManager != null )
            {
                this._layoutManager.PropertyChanged -= LayoutManager_PropertyChanged;
            }
            this.DisposeLayoutProviders();
        }

        #endregion // OnUnloaded

        #region SelectionChanged

        protected virtual void OnSelectionChanged( RichTextSelectionChangedEventArgs args )
        {
            EventHandler<RichTextSelectionChangedEventArgs> eh = this.SelectionChanged;
            if ( eh != null )
            {
                eh( this, args );
            }
        }

        internal void RaiseSelectionChanged( RichTextSelectionChangedEventArgs args )
        {
            this.OnSelectionChanged( args );
        }

        public event EventHandler<RichTextSelectionChangedEventArgs> SelectionChanged;

        #endregion // SelectionChanged

        #region RefreshLayerLayout

        /// <summary>
        /// Used by built-in or external adorner factories to create new, or update, adorner layers.
        /// </summary>
        /// <param name="layerInfo"></param>
        protected internal void RefreshLayerLayout( AdornmentLayerInfo layerInfo )
        {
            // Throws through ValidateNotNull for a null layer. It only invalidates the layer when
            // a text area exists.
            CoreUtilities.ValidateNotNull(layerInfo, "layerInfo");
            if ( this.Presenter != null && this.Presenter.TextArea != null )
            {
                this.Presenter.TextArea.AdornmentLayersManager.InvalidateLayer( layerInfo );
            }
        }

        #endregion // RefreshLayerLayout

        #region RefreshLayersLayout

        protected internal void RefreshLayersLayout()
        {
            // Invalidates every adornment layer. The scroll setters and content updates call this
            // so adornments follow the new offsets.
            if ( this.Presenter != null && this.Presenter.TextArea != null )
            {
                this.Presenter.TextArea.AdornmentLayersManager.InvalidateAllLayers();
            }
        }

        #endregion //RefreshLayersLayout

        #region OnFocusReceived

        protected internal virtual void OnFocusReceived()
        {
            EventHandler<EventArgs> eh = this.FocusReceived;
            if ( eh != null )
            {
                eh( this, EventArgs.Empty );
            }
        }

        internal event EventHandler<EventArgs> FocusReceived;

        #endregion // OnFocusReceived

        #region OnFocusLost

        protected internal virtual void OnFocusLost()
        {
            EventHandler<EventArgs> eh = this.FocusLost;
            if ( eh != null )
            {
                eh( this, EventArgs.Empty );
            }
        }

        internal event EventHandler<EventArgs> FocusLost;

        #endregion //OnFocusLost

        #endregion //Events

        #region Private Methods

        #region AddAdornmentGenerators

        /// <summary>
        /// Adds the caret, selection and edit-glyph generators under fixed keys, but only when the
        /// editor has a document. Dictionary.Add throws on existing keys, so callers unload first
        /// or check that the dictionary is empty.
        /// </summary>
        private void AddAdornmentGenerators()
        {
            if ( this.RichTextEditor != null && this.RichTextEditor.Document != null )
            {
                var caretProvider = new CaretAdornmentGeneratorProvider();
                this.AdornmentGenerators.Add( "Caret", caretProvider.CreateAdornmentGenerator( this ) );
                var selectionProvider = new SelectionAdornmentGeneratorProvider();
                this.AdornmentGenerators.Add( "Selection", selectionProvider.CreateAdornmentGenerator( this ) );
                var editGlyphsProvider = new EditGlyphsAdornmentGeneratorProvider();
                this.AdornmentGenerators.Add( "EditGlyphs", editGlyphsProvider.CreateAdornmentGenerator( this ) );
            }
        }

        #endregion //AddAdornmentGenerators

        #region CreateAdornmentGenerators

        /// <summary>
        /// Unload and then add, used on load and after document replacement so generators bind to
        /// the current state.
        /// </summary>
        private void CreateAdornmentGenerators()
        {
            this.UnloadAdornmentGenerators();
            this.AddAdornmentGenerators();
        }

        #endregion //CreateAdornmentGenerators

        #region DisposeLayoutProviders

        /// <summary>
        /// Each provider is disposed before the map is cleared, so later lookups create fresh ones.
        /// </summary>
        private void DisposeLayoutProviders()
        {
            foreach ( LayoutProvider layoutProvider in this.LayoutProviders.Values )
            {
                layoutProvider.Dispose();
            }
            this.LayoutProviders.Clear();
        }

        #endregion //DisposeLayoutProviders

        #region InitializeDocumentVersion

        /// <summary>
        /// The snapshot is null when there is no document.
        /// </summary>
        private void InitializeDocumentVersion()
        {
            this._lastDocumentVersion = null;
            if ( this.Document != null )
            {
                this._lastDocumentVersion = this.Document.CurrentVersion;
            }
        }

        #endregion // InitializeDocumentVersion

        #region LayoutManager_PropertyChanged

        /// <summary>
        /// Reacts to layout size and status changes. On a width or height change it clears the
        /// caret cache, updates scroll bar ranges and tries to keep the snapshot's first visible
        /// offset at the top. On a status change it tracks initial layout completion.
        /// </summary>
        private void LayoutManager_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            switch ( e.PropertyName )
            {
                case "LayoutHeight":
                case "LayoutWidth":
                    this.ClearCaretLayoutInfoCache();
                    this.ScrollManager.UpdateScrollBarRanges();

                    // If the snapshot's first offset moved vertically after reflow, the view
                    // follows it. Example: offset 200 cached at Y 1500 and now at Y 1800, so the
                    // offset becomes 1800. A missing point counts as (0, 0).
                    Point layoutPoint = this.LayoutPointFromDocumentOffset( this._cachedFirstVisibleDocumentOffset ) ?? new Point( 0, 0 );
                    if ( layoutPoint.Y != this._cachedFirstVisibleDocumentOffsetLayoutPoint.Y )
                    {
                        int firstValidDocumentOffset = 0;
                        if ( this.Document != null )
                        {
                            ParagraphNode firstParagraphNode = this.Document.GetNodeAtDocumentOffset( 0 ) as ParagraphNode;
                            if ( firstParagraphNode != null )
                            {
                                firstValidDocumentOffset = firstParagraphNode.PrefixOffsetCount;
                            }
                        }

                        // A cached first offset of 0, 1, or the first paragraph's prefix count
                        // counts as the document start, so the view resets to the top instead of
                        // following it.
                        if ( this._cachedFirstVisibleDocumentOffset == 0 || this._cachedFirstVisibleDocumentOffset == 1 || this._cachedFirstVisibleDocumentOffset == firstValidDocumentOffset )
                        {
                            this.VerticalViewOffset = 0;
                        }
                        else
                        {
                            this.VerticalViewOffset = layoutPoint.Y;
                        }
                    }
                    else
                    {
                        // With the Y unchanged, the view refreshes layers when either cached point
                        // moved in X, or when the vertical gap between the first and last points
                        // changed. The snapshot itself is not updated here.
                        Point layoutPointForLastVisible = this.LayoutPointFromDocumentOffset( this._cachedLastVisibleDocumentOffset ) ?? new Point( 0, 0 );
                        if ( layoutPoint.X != this._cachedFirstVisibleDocumentOffsetLayoutPoint.X || layoutPointForLastVisible.X != this._cachedLastVisibleDocumentOffsetLayoutPoint.X )
                        {
                            // Not sure - just refresh layers to be safe.
                            this.RefreshLayersLayout();
                        }
                        else
                        {
                            // Only y offsets moved - verify that the two are distance properly apart.
                            double viewableVertOffsetDiff = ( this._cachedLastVisibleDocumentOffsetLayoutPoint.Y - this._cachedFirstVisibleDocumentOffsetLayoutPoint.Y );
                            double curVertOffsetDiff = ( layoutPointForLastVisible.Y - layoutPoint.Y );
                            if ( RichTextEditorUtilities.DoublesAreClose( viewableVertOffsetDiff, curVertOffsetDiff ) == false )
                            {
                                this.RefreshLayersLayout(); // Need to bring the rest of the lines into view.
                            }
                        }
                    }

                    // Only the LayoutHeight change before the first completed layout queues an
                    // extra scroll bar update.
                    if ( e.PropertyName == "LayoutHeight" && this._initialLayoutCompleted == false )
                    {
                        // The layout has changed - we need to fix the scroll bar visibility just in case.  (Doing this to work around initialization timing issues.)
                        this.RichTextEditor.Dispatcher.BeginInvoke( new Action( () =>
                        {
                            this.UpdateVisibilityOfScrollBars();
                        } ) );
                    }
                    break;
                case "Status":
                    switch ( this.LayoutManager.Status )
                    {
                        // Other statuses are ignored. NormalCompleted marks the initial layout
                        // done, refreshes layers, seeds the snapshot points if both are still (0,
                        // 0), and queues a scroll bar update.
                        case LayoutManagerProcessStatus.NotFormatted:
                        case LayoutManagerProcessStatus.WaitingForLayout:
                            this._initialLayoutCompleted = false;
                            break;
                        case LayoutManagerProcessStatus.NormalCompleted:
                            this._initialLayoutCompleted = true;
                            this.RefreshLayersLayout();
                            if ( this._cachedFirstVisibleDocumentOffsetLayoutPoint == new Point( 0, 0 ) && this._cachedLastVisibleDocumentOffsetLayoutPoint == new Point( 0, 0 ) )
                            {
                                this._cachedFirstVisibleDocumentOffsetLayoutPoint = this.LayoutPointFromDocumentOffset( this._cachedFirstVisibleDocumentOffset ) ?? new Point( 0, 0 );
                                this._cachedLastVisibleDocumentOffsetLayoutPoint = this.LayoutPointFromDocumentOffset( this._cachedLastVisibleDocumentOffset ) ?? new Point( 0, 0 );
                            }

                            this.RichTextEditor.Dispatcher.BeginInvoke( new Action( () =>
                            {
                                this.UpdateVisibilityOfScrollBars();
                            } ) );
                            break;
                    }
                    break;
            }
        }

        #endregion // LayoutManager_PropertyChanged

        #region OnResizeTimerTick

        /// <summary>
        /// Acts once per start, because it stops the timer itself. That ends
        /// IsResizeOperationInProgress, after which layers are refreshed and the text area layout
        /// is forced.
        /// </summary>
        private void OnResizeTimerTick(object sender, EventArgs e)
        {
            this.ResizeTimer.Stop();
            this.RefreshLayersLayout();
            this.Presenter.TextArea.UpdateLayout();
        }

        #endregion //OnResizeTimerTick

        #region ProcessDocumentContentsReplacement

        /// <summary>
        /// The order matters. Providers and the layout manager go first, so the next LayoutManager
        /// access builds a manager for the new document. The selection and selection manager are
        /// then dropped and recreated on demand, and through the Selection getter they pick up that
        /// new layout manager. The view then scrolls to the top and the version is snapshotted.
        /// </summary>
        private void ProcessDocumentContentsReplacement()
        {
            // Note: LayoutManager still holds onto old document until we run through the tree in the next line.
            this.DisposeLayoutProviders();
            if ( this._layoutManager != null ) this._layoutManager.PropertyChanged -= LayoutManager_PropertyChanged;
            this._layoutManager = null;

            this.ClearCaretLayoutInfoCache();
            this.Caret.InitializeLocation();
            this._selection = null;
            if ( this._selectionManager != null )
            {
                this._selectionManager.OnDispose();
                this._selectionManager = null;
            }
            // Accessing SelectionManager here creates a new manager, which syncs the selection
            // with the caret location that was just reset.
            this.SelectionManager.UpdateSelectionWithCaretLocation();
            this.Caret.UpdateVisibility();

            this.CreateAdornmentGenerators();
            this.VerticalViewOffset = 0;

            this.InitializeDocumentVersion();

            this._initialLayoutCompleted = false;
            this._updateCachedPositionInfoAfterNextLayout = true;
        }

        #endregion // ProcessDocumentContentsReplacement

        #region ProcessOnLayoutChanged

        /// <summary>
        /// Handles the deferred requests in order. The preferred caret X is captured first. The
        /// line-fully-in-view request is considered before, and instead of, the caret-X request.
        /// Finally the position snapshot is refreshed.
        /// </summary>
        private void ProcessOnLayoutChanged()
        {
            if ( this._makeCaretPositionPreferredAfterNextLayout == true )
            {
                this._makeCaretPositionPreferredAfterNextLayout = false;
                this.Caret.PreferredCaretOffsetX = this.Caret.PixelLocation.X;
            }

            VersionedDocumentOffset documentOffset = this.Caret.DocumentOffset;
            if ( this._verifyLineWithCaretIsFullyInViewAfterNextLayout == true )
            {
                this._verifyLineWithCaretIsFullyInViewAfterNextLayout = false;
                // If the caret's line is not fully shown, the line is scrolled into view, a
                // caret-X check is queued and all views are refreshed so a new layout pass
                // rechecks the result.
                if ( this.GetIsDocumentOffsetInView( (int)documentOffset, true ) == false )
                {
                    this.EnsureLineContainingOffsetIsFullyInView( (int)documentOffset );
                    this.VerifyCaretIsInViewAfterNextLayout();
                    this.RichTextEditor.RefreshAllViews(); // The view has not settled down - just schedule another round in case not and start this code over again.
                }
                else
                {
                    Point? point = this.TextAreaPointFromDocumentOffset( (int)documentOffset );
                    // The text-area X equals the layout X, so it is compared directly with the
                    // horizontal viewport from HorizontalViewOffset to HorizontalViewOffset plus
                    // the width.
                    if ( point != null && ( point.Value.X < this.HorizontalViewOffset || point.Value.X > this.Presenter.TextArea.ActualWidth + this.HorizontalViewOffset ) )
                    {
                        this.VerifyCaretIsInViewAfterNextLayout();
                        this.RichTextEditor.RefreshAllViews(); // The view has not settled down - just schedule another round in case not and start this code over again.
                    }
                }
            }
            else if ( this._verifyCaretIsInViewAfterNextLayout == true )
            {
                this._verifyCaretIsInViewAfterNextLayout = false;
                this.EnsureXOffsetIsInView( this.Caret.PixelLocation.X, true );
            }

            if ( this._updateCachedPositionInfoAfterNextLayout )
            {
                LayoutManagerProcessStatus layoutStatus = this.LayoutManager.Status;
                // The flag stays set while layout is unformatted or waiting, so the snapshot is
                // taken on the first pass that has real positions. Missing offsets and points
                // become 0 and (0, 0).
                switch ( layoutStatus )
                {
                    case Infragistics.Documents.RichText.LayoutManagerProcessStatus.NotFormatted:
                    case Infragistics.Documents.RichText.LayoutManagerProcessStatus.WaitingForLayout:
                        break;
                    default:
                        this._updateCachedPositionInfoAfterNextLayout = false;
                        this._cachedFirstVisibleDocumentOffset = this.FirstVisibleDocumentOffset ?? 0;
                        this._cachedLastVisibleDocumentOffset = this.LastVisibleDocumentOffset ?? 0;
                        this._cachedFirstVisibleDocumentOffsetLayoutPoint = this.LayoutPointFromDocumentOffset( this._cachedFirstVisibleDocumentOffset ) ?? new Point( 0, 0 );
                        this._cachedLastVisibleDocumentOffsetLayoutPoint = this.LayoutPointFromDocumentOffset( this._cachedLastVisibleDocumentOffset ) ?? new Point( 0, 0 );
                        break;
                }
            }
        }

        #endregion //ProcessOnLayoutChanged

        #region RaisePropertyChanged

        private void RaisePropertyChanged( string propertyName )
        {
            if ( this.PropertyChanged != null )
            {
                this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        #endregion // RaisePropertyChanged

        #region RefreshAdornmentGenerators

        /// <summary>
        /// Asks each current generator to rebuild its adornments.
        /// </summary>
        private void RefreshAdornmentGenerators()
        {
            foreach ( RichTextAdornmentGeneratorBase adornmentGenerator in this.AdornmentGenerators.Values )
            {
                adornmentGenerator.OnRefreshAdornments();
            }
        }

        #endregion // RefreshAdornmentGenerators

        #region UnloadAdornmentGenerators

        /// <summary>
        /// Each generator gets OnUnloaded before the dictionary is cleared, which frees the fixed
        /// keys for AddAdornmentGenerators.
        /// </summary>
        private void UnloadAdornmentGenerators()
        {
            foreach ( RichTextAdornmentGeneratorBase adornmentGenerator in this.AdornmentGenerators.Values )
            {
                adornmentGenerator.OnUnloaded();
            }
            this.AdornmentGenerators.Clear();
        }

        #endregion // UnloadAdornmentGenerators

        #endregion  // Private Methods

        #region Nested CaretLayoutInfoCacheKey class

        /// <summary>
        /// Value key for the caret layout cache. Two keys are equal only when both the offset and
        /// the caret context match, so offset 5 in the default and selection-end contexts are
        /// cached separately.
        /// </summary>
        private struct CaretLayoutInfoCacheKey : IEquatable<CaretLayoutInfoCacheKey>
        {
            private int _documentOffset;
            private LayoutManagerBase.CaretContext _caretContext;

            internal CaretLayoutInfoCacheKey( int documentOffset, LayoutManagerBase.CaretContext caretContext )
            {
                this._documentOffset = documentOffset;
                this._caretContext = caretContext;
            }

            public override int GetHashCode()
            {
                // Combines the two hashes with XOR, which is consistent with the equality defined
                // below.
                return this._documentOffset.GetHashCode() ^ this._caretContext.GetHashCode();
            }

            public override bool Equals( object obj )
            {
                return ( obj is CaretLayoutInfoCacheKey ) && this == (CaretLayoutInfoCacheKey)obj;
            }

            public static bool operator ==( CaretLayoutInfoCacheKey item1, CaretLayoutInfoCacheKey item2 )
            {
                return item1._documentOffset == item2._documentOffset && item1._caretContext == item2._caretContext;
            }

            public static bool operator !=( CaretLayoutInfoCacheKey item1, CaretLayoutInfoCacheKey item2 )
            {
                return !( item1 == item2 );
            }

            public bool Equals( CaretLayoutInfoCacheKey other )
            {
                return this == other;
            }
        }

        #endregion // Nested CaretLayoutInfoCacheKey class

        #region Private/Internal Properties

        #region AdornmentGenerators

        /// <summary>
        /// Created on first use, keyed by the names given in AddAdornmentGenerators.
        /// </summary>
        private Dictionary<object, RichTextAdornmentGeneratorBase> AdornmentGenerators
        {
            get
            {
                if ( this._adornmentGenerators == null )
                {
                    this._adornmentGenerators = new Dictionary<object, RichTextAdornmentGeneratorBase>( 5 );
                }
                return this._adornmentGenerators;
            }
        }

        #endregion // AdornmentGenerators

        #region BoundsInLayoutCoordinates

        /// <summary>
        /// The visible slice of the layout. The top is at the vertical offset, and the height is
        /// the smaller of the layout remaining below that offset and the text area height. Example:
        /// layout 1000 high, offset 900, text area 300 gives a height of 100.
        /// </summary>
        internal Rect BoundsInLayoutCoordinates
        {
            get
            {
                RichDocumentViewTextArea textArea = this.Presenter.TextArea;
                var layoutManager = this.LayoutManager;
                var verticalViewOffset = this.VerticalViewOffset;
                var height = Math.Min( layoutManager.LayoutHeight - verticalViewOffset, textArea.ActualHeight );
                var width = layoutManager.LayoutWidth;
                return new Rect( 0, verticalViewOffset, width, height );
            }
        }

        internal Rect BoundsInTextAreaCoordinates
        {
            get
            {
                // Same viewport in the text area's own coordinates, so its origin is always (0,
                // 0).
                RichDocumentViewTextArea textArea = this.Presenter.TextArea;
                return new Rect( 0, 0, textArea.ActualWidth, textArea.ActualHeight );
            }
        }

        #endregion // BoundsInLayoutCoordinates

        #region BuiltInMargins

        internal List<MarginBase> BuiltInMargins
        {
            get
            {
                // Created empty on first access; nothing here adds to it.
                if ( this._builtInMargins == null )
                {
                    this._builtInMargins = new List<MarginBase>( 3 );
                }
                return this._builtInMargins;
            }
        }

        #endregion //BuiltInMargins

        #region CaretLayoutInfoCache

        private Dictionary<CaretLayoutInfoCacheKey, CaretLayoutInfo?> CaretLayoutInfoCache
        {
            get
            {
                if ( this._caretLayoutInfoCache == null )
                {
                    this._caretLayoutInfoCache = new Dictionary<CaretLayoutInfoCacheKey, CaretLayoutInfo?>();
                }
                return this._caretLayoutInfoCache;
            }
        }

        #endregion //CaretLayoutInfoCache

        #region CursorHelper

        /// <summary>
        /// Built on the text area that exists at creation. ProcessTemplateChange drops it so a new
        /// template gets a new helper.
        /// </summary>
        internal CustomCursorHelper CursorHelper
        {
            get
            {
                if ( this._cursorHelper == null )
                {
                    this._cursorHelper = new CustomCursorHelper( this.Presenter.TextArea, true );
                }
                return this._cursorHelper;
            }
        }

        #endregion // CursorHelper

        #region Caret

        /// <summary>
        /// Created on first access and kept for the view's lifetime; document replacement
        /// reinitializes it rather than replacing it.
        /// </summary>
        internal Caret Caret
        {
            get
            {
                if ( this._caret == null )
                {
                    this._caret = new Caret( this );
                }
                return this._caret;
            }
        }

        #endregion

        #region FirstVisibleDocumentOffset

        /// <summary>
        /// The first document offset in view; can return null if no first visible line exists (which would be in rare circumstances).
        /// </summary>
        internal int? FirstVisibleDocumentOffset // First document offset in main layout plane.
        {
            get
            {
                // Resolves the point inset by the layout padding from the text area's top-left.
                // Null when no offset lies there.
                return this.DocumentOffsetFromTextAreaPoint( new Point( Extent.LayoutPaddingX.LogicalPixels, Extent.LayoutPaddingY.LogicalPixels ) );
            }
        }

        #endregion //FirstVisibleDocumentOffset

        #region HasPresenter

        internal bool HasPresenter
        {
            get
            {
                // Tests the field so callers can check for a presenter without creating one.
                return this._presenter != null;
            }
        }

        #endregion //HasPresenter

        #region HorizontalResizeIndicatorIsVisible

        /// <summary>
        /// Gets or sets whether the horizontal resize indicator is visible.
        /// </summary>
        internal bool HorizontalResizeIndicatorIsVisible
        {
            get
            {
                return this._horizontalResizeIndicatorIsVisible;
            }
            // Raises PropertyChanged on every set, even when the value is unchanged. The other
            // indicator properties below behave the same way.
            set
            {
                this._horizontalResizeIndicatorIsVisible = value;
                this.RaisePropertyChanged( "HorizontalResizeIndicatorIsVisible" );
            }
        }

        #endregion //HorizontalResizeIndicatorIsVisible

        #region HorizontalResizeIndicatorYOffset

        internal double HorizontalResizeIndicatorYOffset
        {
            get
            {
                return this._horizontalResizeIndicatorYOffset;
            }
            set
            {
                this._horizontalResizeIndicatorYOffset = value;
                this.RaisePropertyChanged( "HorizontalResizeIndicatorYOffset" );
            }
        }

        #endregion //HorizontalResizeIndicatorYOffset

        #region ImeEditorHelperState

        internal ImeEditorHelperState ImeEditorHelperState
        {
            get
            {
                if ( this._imeEditorHelperState == null )
                {
                    // Created on first access. Cut and copy consult it to end an active IME
                    // composition.
                    this._imeEditorHelperState = new ImeEditorHelperState();
                }
                return this._imeEditorHelperState;
            }
        }

        #endregion //ImeEditorHelperState

        #region IsFirstDocumentLineInView

        internal bool IsFirstDocumentLineInView
        {
            // True only with at least one visible middle-layer line and an offset of exactly 0.
            // The setter clamps negative values to 0, so a view scrolled to the top reports
            // exactly 0.
            get
            {
                // Return false if there are no lines or the view is scrolled away from the top.
                if ( this.VisibleLinesInMiddleLayerCount < 1 )
                {
                    return false;
                }
                return this.VerticalViewOffset == 0;
            }
        }

        #endregion // IsFirstDocumentLineInView

        #region IsLastDocumentLineInView

        internal bool IsLastDocumentLineInView
        {
            get
            {
                // Uses the plain in-view check, which is not the fully-in-view variant, on the
                // document's last offset.
                return this.GetIsDocumentOffsetInView( this.Document.RootNode.AggregateOffsetCount - 1 );
            }
        }

        #endregion // IsLastDocumentLineInView

        #region IsResizeOperationInProgress

        /// <summary>
        /// Doing check in this way to boost perf - have to go through some code paths when no resize is actual occurring.
        /// </summary>
        internal bool IsResizeOperationInProgress
        {
            get
            {
                // Reading this creates the timer if needed. The result is true between the timer
                // being started and its tick.
                return ResizeTimer.IsEnabled;
            }
        }

        #endregion //IsResizeOperationInProgress

        #region KeyboardHandler

        internal ViewKeyboardHandler KeyboardHandler
        {
            get
            {
                if ( this._keyboardHandler == null )
                {
                    this._keyboardHandler = new ViewKeyboardHandler( this );
                }
                return this._keyboardHandler;
            }
        }

        #endregion //KeyboardHandler

        #region LastVisibleDocumentOffset

        /// <summary>
        /// The last document offset in the middle, visible layout plane.
        /// </summary>
        internal int? LastVisibleDocumentOffset
        {
            get
            {
                // Resolves the text area's bottom-right corner. Null when no offset lies there.
                return this.DocumentOffsetFromTextAreaPoint( this.LastVisibleTextAreaPoint );
            }
        }

        #endregion //LastVisibleDocumentOffset

        #region LastVisibleTextAreaPoint

        internal Point LastVisibleTextAreaPoint
        {
            get
            {
                RichDocumentViewTextArea textArea = this.Presenter.TextArea;
                if ( textArea != null )
                {
                    // Falls back to (0, 0) when no text area exists.
                    return new Point( textArea.ActualWidth, textArea.ActualHeight );
                }
                return new Point( 0, 0 );
            }
        }

        #endregion //LastVisibleTextAreaPoint

        #region LayoutManager

        internal LayoutManagerBase LayoutManager
        {
            get
            {
                if ( this._layoutManager == null )
                {
                    // Built for the current layout style and hooked immediately. Every path that
                    // discards it also unhooks it.
                    this._layoutManager = XamRichTextEditor.GetCompatibleLayoutManager( this.LayoutStyle, this );
                    this._layoutManager.PropertyChanged += new PropertyChangedEventHandler( LayoutManager_PropertyChanged );
                }
                return this._layoutManager;
            }
        }

        #endregion //LayoutManager

        #region LayoutProviders

        private Dictionary<IContentElementHost, LayoutProvider> LayoutProviders
        {
            get
            {
                if ( this._layoutProviders == null )
                {
                    this._layoutProviders = new Dictionary<IContentElementHost, LayoutProvider>();
                }
                return this._layoutProviders;
            }
        }

        #endregion //LayoutProviders

        #region LayoutStyle

        public RichDocumentViewLayoutStyle LayoutStyle
        {
            get
            {
                return this._layoutStyle;
            }
            // A new style discards the current layout manager, which is unhooked first. The next
            // LayoutManager access builds one for the new style. Nothing else is refreshed here.
            set
            {
                if ( this._layoutStyle != value )
                {
                    if ( this._layoutManager != null )
                    {
                        this._layoutManager.PropertyChanged -= LayoutManager_PropertyChanged;
                    }
                    this._layoutManager = null;
                    this._layoutStyle = value;
                }
            }
        }

        #endregion // LayoutStyle

        #region MaximumHorizontalScrollExtent

        /// <summary>
        /// Only WebLayout has a horizontal extent, equal to the layout width. Every other style
        /// reports 0.
        /// </summary>
        internal double MaximumHorizontalScrollExtent
        {
            get
            {
                RichDocumentViewLayoutStyle layoutStyle = this.LayoutStyle;

                switch ( layoutStyle )
                {
                    case RichDocumentViewLayoutStyle.WebLayout:
                        {
                            WebLayoutManager webRichTextLayoutManager = this.LayoutManager as WebLayoutManager;
                            return webRichTextLayoutManager.LayoutWidth;
                        }
                }
                return 0;
            }
        }

        #endregion //MaximumHorizontalScrollExtent

        #region MaximumHorizontalScrollPosition

        internal double MaximumHorizontalScrollPosition
        {
            get
            {
                RichDocumentViewLayoutStyle layoutStyle = this.LayoutStyle;

                switch ( layoutStyle )
                {
                    case RichDocumentViewLayoutStyle.WebLayout:
                        return this.MaximumHorizontalScrollExtent;
                }
                return 0;
            }
        }

        #endregion //MaximumHorizontalScrollPosition

        #region MaximumVerticalScrollExtent

        /// <summary>
        /// For WebLayout the extent is the layout height plus the vertical layout padding. Every
        /// other style reports 0.
        /// </summary>
        internal double MaximumVerticalScrollExtent
        {
            get
            {
                RichDocumentViewLayoutStyle layoutStyle = this.LayoutStyle;

                switch ( layoutStyle )
                {
                    case RichDocumentViewLayoutStyle.WebLayout:
                        {
                            WebLayoutManager webRichTextLayoutManager = this.LayoutManager as WebLayoutManager;
                            return webRichTextLayoutManager.LayoutHeight + Extent.LayoutPaddingY.LogicalPixels;
                        }
                }
                return 0;
            }
        }

        #endregion //MaximumVerticalScrollExtent

        #region MaximumVerticalScrollPosition

        internal double MaximumVerticalScrollPosition
        {
            get
            {
                RichDocumentViewLayoutStyle layoutStyle = this.LayoutStyle;

                switch ( layoutStyle )
                {
                    case RichDocumentViewLayoutStyle.WebLayout:
                        // Scrolling stops when the last part of the extent reaches the bottom. An
                        // extent of 1200 with a text area 400 high gives 800. Content shorter than
                        // the viewport gives 0.
                        return Math.Max( 0, this.MaximumVerticalScrollExtent - this.Presenter.TextArea.ActualHeight );
                }
                return 0;
            }
        }

        #endregion //MaximumVerticalScrollPosition

        #region MouseHandler

        internal ViewMouseHandler MouseHandler
        {
            get
            {
                if ( this._mouseHandler == null )
                {
                    this._mouseHandler = new ViewMouseHandler( this );
                }
                return this._mouseHandler;
            }
        }

        #endregion // MouseHandler

        #region Presenter

        /// <summary>
        /// Created on first access, including after ClearPresenter has nulled it.
        /// </summary>
        internal RichDocumentViewPresenter Presenter
        {
            get
            {
                if ( this._presenter == null )
                {
                    this._presenter = new RichDocumentViewPresenter( this );
                }
                return this._presenter;
            }
        }

        #endregion // Presenter

        #region PresenterSizeAtStartOfResizeOperation

        internal Size PresenterSizeAtStartOfResizeOperation
        {
            get;
            private set;
        }

        #endregion // PresenterSizeAtStartOfResizeOperation

        #region RectangleResizeIndicatorIsVisible

        /// <summary>
        /// Gets or sets whether the rectangle resize indicator is visible.
        /// </summary>
        internal bool RectangleResizeIndicatorIsVisible
        {
            get
            {
                return this._rectangleResizeIndicatorIsVisible;
            }
            set
            {
                this._rectangleResizeIndicatorIsVisible = value;
                this.RaisePropertyChanged( "RectangleResizeIndicatorIsVisible" );
            }
        }

        #endregion //RectangleResizeIndicatorIsVisible

        #region RectangleResizeIndicatorRect

        internal Rect RectangleResizeIndicatorRect
        {
            get
            {
                return this._rectangleResizeIndicatorRect;
            }
            set
            {
                this._rectangleResizeIndicatorRect = value;
                this.RaisePropertyChanged( "RectangleResizeIndicatorRect" );
            }
        }

        #endregion //RectangleResizeIndicatorRect

        #region ResizeTimer

        internal DispatcherTimer ResizeTimer
        {
            get
            {
                if ( this._resizeTimer == null )
                {
                    this._resizeTimer = new DispatcherTimer();
                    // Each start gives a 300 millisecond window during which
                    // IsResizeOperationInProgress is true.
                    this._resizeTimer.Interval = TimeSpan.FromMilliseconds( 300 ); // 3 tenths of a second
                    this._resizeTimer.Tick += new EventHandler(OnResizeTimerTick);
                }
                return this._resizeTimer;
            }
        }

        #endregion //ResizeTimer

        #region ScrollManager

        internal ScrollManager ScrollManager
        {
            get
            {
                // Created on first access. The offset setters notify it through OnOffsetChanged.
                if ( this._scrollManager == null )
                {
                    this._scrollManager = new ScrollManager( this );
                }
                return this._scrollManager;
            }
        }

        #endregion //ScrollManager

        #region SelectionManager

        internal ViewSelectionManager SelectionManager
        {
            get
            {
                if ( this._selectionManager == null )
                {
                    // Created on first access. Document replacement disposes it, and the next
                    // access here creates a fresh one.
                    this._selectionManager = new ViewSelectionManager( this );
                }
                return this._selectionManager;
            }
        }

        #endregion //SelectionManager

        #region VerticalResizeIndicatorIsVisible

        /// <summary>
        /// Gets or sets whether the vertical resize indicator is visible.
        /// </summary>
        internal bool VerticalResizeIndicatorIsVisible
        {
            get
            {
                return this._verticalResizeIndicatorIsVisible;
            }
            set
            {
                this._verticalResizeIndicatorIsVisible = value;
                this.RaisePropertyChanged( "VerticalResizeIndicatorIsVisible" );
            }
        }

        #endregion //VerticalResizeIndicatorIsVisible

        #region VerticalResizeIndicatorXOffset

        internal double VerticalResizeIndicatorXOffset
        {
            get
            {
                return this._verticalResizeIndicatorXOffset;
            }
            set
            {
                this._verticalResizeIndicatorXOffset = value;
                this.RaisePropertyChanged( "VerticalResizeIndicatorXOffset" );
            }
        }

        #endregion //VerticalResizeIndicatorXOffset

        #region VerticalViewOffset

        public double VerticalViewOffset
        {
            get
            {
                return this._verticalViewOffset;
            }
            set
            {
                // If we keep updating the offset while we are inside this set - we will overflow the call stack - which makes in-place page navigation tough to manage.  So we are going to restrict the code from getting in an update loop.
                if ( this._updatingVerticalOffset == false )
                {
                    this._updatingVerticalOffset = true;
                    try
                    {
                        double offset = value;
                        double maxOffset = this.MaximumVerticalScrollPosition;
                        // Clamped to the maximum position and to 0. With a maximum of 800, setting
                        // 950 gives 800, and setting -20 gives 0. When the maximum is 0, every
                        // value ends up 0.
                        if ( offset >= maxOffset )
                        {
                            offset = maxOffset; // Don't show empty space.
                        }
                        else if ( offset < 0 )
                        {
                            offset = 0;
                        }
                        this._verticalViewOffset = offset;
                        // The scroll manager is told first and layers are refreshed after, so
                        // adornments are positioned with the new offset.
                        this.ScrollManager.OnOffsetChanged();
                        this.RefreshLayersLayout();
                    }
                    finally
                    {
                        this._updatingVerticalOffset = false;
                    }
                }
            }
        }

        #endregion //VerticalViewOffset

        #region VisibleLinesInMiddleLayer

        /// <summary>
        /// Lazy iterator over the visible lines of middle-plane providers only. It reflects the
        /// provider state at the time of enumeration.
        /// </summary>
        internal IEnumerable<LineElementProxy> VisibleLinesInMiddleLayer
        {
            get
            {
                foreach ( LayoutProvider layoutProvider in this.LayoutProviders.Values )
                {
                    if ( layoutProvider.ContentElementHost.LayoutPlane == LayoutPlane.Middle )
                    {
                        foreach ( LineElementProxy line in layoutProvider.VisibleLines )
                        {
                            yield return line;
                        }
                    }
                }
            }
        }

        #endregion //VisibleLinesInMiddleLayer

        #region VisibleLinesInMiddleLayerCount

        internal int VisibleLinesInMiddleLayerCount
        {
            get
            {
                // Adds up the line counts of middle-plane providers without enumerating the lines.
                int count = 0;
                foreach ( LayoutProvider layoutProvider in this.LayoutProviders.Values )
                {
                    if ( layoutProvider.ContentElementHost.LayoutPlane == LayoutPlane.Middle )
                    {
                        count += layoutProvider.VisibleLines.Count;
                    }
                }
                return count;
            }
        }

        #endregion //VisibleLinesInMiddleLayerCount

        #region ViewLocation

        /// <summary>
        /// The view location identifies this view in the location tree of views.
        /// </summary>
        public RichDocumentViewLocation ViewLocation
        {
            get
            {
                return _location;
            }
            internal set
            {
                _location = value;
            }
        }

        #endregion // ViewLocation

        #endregion //Private/Internal Properties

        #region Protected Internal Properties

        #region Document

        /// <summary>
        /// The runtime version of the Document.
        /// </summary>
        public RichTextDocument Document
        {
            // Not cached: always the editor's current document, so a document swap on the editor
            // shows here at once.
            get
            {
                return this.RichTextEditor.Document;
            }
        }

        #endregion // Document

        #region HorizontalViewOffset

        public double HorizontalViewOffset
        {
            get
            {
                return this._horizontalViewOffset;
            }
            // Clamps the value to 0 and then to MaximumHorizontalScrollPosition, notifies the
            // scroll manager and moves the text area left by the offset through a translate
            // transform. Any render transform that is not a TranslateTransform is replaced.
            set
            {
                this._horizontalViewOffset = value < 0 ? 0 : value;
                this._horizontalViewOffset = Math.Min( this.MaximumHorizontalScrollPosition, this._horizontalViewOffset );
                this.ScrollManager.OnOffsetChanged();

                TranslateTransform translateTransform;
                RichDocumentViewTextArea textArea = this.Presenter.TextArea;
                if ( ( textArea.RenderTransform is TranslateTransform ) == false )
                {
                    translateTransform = new TranslateTransform();
                    textArea.RenderTransform = translateTransform;
                }
                else
                {
                    translateTransform = (TranslateTransform)textArea.RenderTransform;
                }

                // Adjust the view offset to take into account any dpi adjustments we made to coordinates.
                double offsetAmount = this._horizontalViewOffset;
                // The DPI adjustment from Extent is added, so an offset of 120 translates the text
                // area by -(120 + adjustment).
                offsetAmount += Extent.CalculateDpiOffsetAdjustment( offsetAmount, true );

                translateTransform.X = -offsetAmount; // Need to offset the text area in the opposite direction of the offset (to create illusion of scrolling by re-positioning text area).
                translateTransform.Y = 0;

                this.RefreshLayersLayout();
            }
        }

        #endregion //HorizontalViewOffset

        #region HorizontalScrollBarVisibility

        /// <summary>
        /// Gets the horizontal scroll bar visibility.
        /// </summary>
        public Visibility HorizontalScrollBarVisibility
        {
            get
            {
                return _horizontalScrollBarVisibility;
            }
            private set
            {
                // PropertyChanged is raised only when the value actually changes, unlike the
                // indicator properties.
                if ( value != _horizontalScrollBarVisibility )
                {
                    _horizontalScrollBarVisibility = value;
                    this.RaisePropertyChanged( "HorizontalScrollBarVisibility" );
                }
            }
        }

        #endregion //HorizontalScrollBarVisibility

        #region IsActive

        public bool IsActive
        {
            get
            {
                // Reference comparison with the editor's active view.
                return this.RichTextEditor.ActiveDocumentView == this;
            }
        }

        #endregion //IsActive

        #region RichTextEditor

        /// <summary>
        /// The editor that contains this view.
        /// </summary>
        public XamRichTextEditor RichTextEditor
        {
            get;
            private set;
        }

        #endregion // RichTextEditor

        #region Selection

        /// <summary>
        /// Current selection for this view.
        /// </summary>
        public Selection Selection
        {
            get
            {
                if ( this._selection == null )
                {
                    // Built on first access with the current document and layout manager. If this
                    // view is active, the new selection is pushed to the editor, so after document
                    // replacement the editor does not keep the discarded one.
                    this._selection = new Selection( this.Document, this.LayoutManager, this );
                    if ( this.IsActive == true )
                    {
                        this.RichTextEditor.Selection = this._selection;
                    }
                }
                return this._selection;
            }
        }

        #endregion //Selection

        #region VerticalScrollBarVisibility

        /// <summary>
        /// Gets the vertical scroll bar visibility.
        /// </summary>
        public Visibility VerticalScrollBarVisibility
        {
            get
            {
                return _verticalScrollBarVisibility;
            }
            private set
            {
                if ( value != _verticalScrollBarVisibility )
                {
                    _verticalScrollBarVisibility = value;
                    this.RaisePropertyChanged( "VerticalScrollBarVisibility" );
                }
            }
        }

        #endregion //VerticalScrollBarVisibility

        #endregion // Protected Internal Properties

        #region ISelectionOwner Members

        string ISelectionOwner.ClipboardFormats
        {
            // These selection-owner members forward the editor's clipboard, read-only and undo
            // settings.
            get { return this.RichTextEditor.ClipboardFormats; }
        }

        List<SerializationProviderBase> ISelectionOwner.ClipboardSerializationProviders
        {
            get { return this.RichTextEditor.ClipboardSerializationProviders; }
        }

        bool ISelectionOwner.IsReadOnlyResolved
        {
            get
            {
                return this.RichTextEditor.IsReadOnlyResolved;
            }
        }

        bool ISelectionOwner.IsUndoEnabled
        {
            get { return this.RichTextEditor.IsUndoEnabled; }
        }

        double ISelectionOwner.PreferredCaretOffsetX
        {
            get
            {
                return this.Caret.PreferredCaretOffsetX;
            }
        }

        double ISelectionOwner.CaretOverallOffsetY
        {
            get
            {
                // The caret's text-area Y plus the vertical offset gives its layout Y.
                return this.Caret.PixelLocation.Y + this.VerticalViewOffset;
            }
        }

        double ISelectionOwner.VerticalViewOffset
        {
            get
            {
                return this.VerticalViewOffset;
            }
        }

        /// <summary>
        /// The editor's executed event is raised first. An open transaction is committed only for
        /// cut or copy, which are the only operations that open one. The reference is then dropped
        /// either way and command state is refreshed.
        /// </summary>
        void ISelectionOwner.OnClipboardOperationExecuted( RichTextClipboardOperationEventArgs args )
        {
            if ( this.RichTextEditor != null )
            {
                this.RichTextEditor.RaiseClipboardOperationExecuted( args );
            }

            if ( _clipboardOperationTransaction != null )
            {
                if ( _clipboardOperationTransaction.IsClosed == false )
                {
                    switch ( args.ClipboardOperation )
                    {
                        case ClipboardOperation.Cut:
                        case ClipboardOperation.Copy:
                            _clipboardOperationTransaction.Commit();
                            break;
                    }
                }
                _clipboardOperationTransaction = null;
            }

            CommandSourceManager.NotifyCanExecuteChanged( typeof( RichTextEditorCommand ) );
        }

        /// <summary>
        /// The editor's executing event may cancel the operation. For cut and copy, an active IME
        /// composition is ended first and the selection range captured before that is restored. A
        /// transaction is then opened with a snapshot of the caret, cloned ranges and inversion,
        /// for the undo system.
        /// </summary>
        void ISelectionOwner.OnClipboardOperationExecuting( RichTextClipboardOperationCancelEventArgs args )
        {
            if ( this.RichTextEditor != null )
            {
                this.RichTextEditor.RaiseClipboardOperationExecuting( args );
            }

            if ( args.Cancel == false )
            {
                switch ( args.ClipboardOperation )
                {
                    case ClipboardOperation.Cut:
                    case ClipboardOperation.Copy:
                        if ( this.ImeEditorHelperState.IsInComposition == true )
                        {
                            int startDocumentOffset = this.Selection.Start;
                            int endDocumentOffset = this.Selection.End;
                            this.ForceImeCompositionEnd();
                            this.Selection.SetRange( startDocumentOffset, endDocumentOffset );
                        }

                        this.Caret.TranslateDocumentOffsetToCurrentVersion( OffsetTrackingMode.Ahead );
                        VersionedDocumentOffset caretDocumentOffset = this.Caret.DocumentOffset;
                        var document = this.Document;
                        var selection = this.Selection;
                        var selectionRangesBeforeDelete = selection.GetArrayOfClonedRanges();
                        var selectionInvertedBeforeDelete = selection.IsSelectionInverted;
                        this._clipboardOperationTransaction = new EditorUndoTransaction( document, this, caretDocumentOffset, selectionRangesBeforeDelete, selectionInvertedBeforeDelete, false );
                        document.UndoManager.StartTransaction( this._clipboardOperationTransaction );
                        break;
                }
            }
        }

        /// <summary>
        /// Before the selection's text is replaced, the caret line-in-view and preferred-X updates
        /// are queued for after layout. A transaction is opened with the caret, ranges and
        /// inversion as they were before the change.
        /// </summary>
        void ISelectionOwner.OnSelectionReplacingText( DocumentSpan documentSpanAffected )
        {
            this.Caret.TranslateDocumentOffsetToCurrentVersion( OffsetTrackingMode.Ahead );
            this.VerifyLineWithCaretIsFullyInViewAfterNextLayout();
            this.MakeCaretPositionPreferredAfterNextLayout();
            var document = this.Document;
            var selection = this.Selection;
            var selectionRangesBeforeDelete = selection.GetArrayOfClonedRanges();
            var selectionInvertedBeforeDelete = selection.IsSelectionInverted;
            this._selectionReplacedTransaction = new EditorUndoTransaction( document, this, this.Caret.DocumentOffset, selectionRangesBeforeDelete, selectionInvertedBeforeDelete, false );
            document.UndoManager.StartTransaction( this._selectionReplacedTransaction );
        }

        /// <summary>
        /// A null or empty error commits the open transaction, and any other text rolls it back.
        /// The reference is cleared either way, so a later replacement starts a fresh transaction.
        /// </summary>
        void ISelectionOwner.OnSelectionReplacedText( string error )
        {
            if ( this._selectionReplacedTransaction != null )
            {
                if ( this._selectionReplacedTransaction.IsClosed == false )
                {
                    if ( string.IsNullOrEmpty( error ) )
                    {
                        this._selectionReplacedTransaction.Commit();
                    }
                    else
                    {
                        this._selectionReplacedTransaction.Rollback();
                    }
                }
                this._selectionReplacedTransaction = null;
            }
            CommandSourceManager.NotifyCanExecuteChanged( typeof( RichTextEditorCommand ) );
        }

        /// <summary>
        /// Opens a transaction with a snapshot of the selection before the selected content is
        /// modified, and queues the line-in-view check for after layout.
        /// </summary>
        void ISelectionOwner.OnSelectionModifyingSelectedContent()
        {
            this.VerifyLineWithCaretIsFullyInViewAfterNextLayout();
            var document = this.Document;
            var selection = this.Selection;
            var selectionRangesBeforeDelete = selection.GetArrayOfClonedRanges();
            var selectionInvertedBeforeDelete = selection.IsSelectionInverted;
            this._selectionModifiedTransaction = new EditorUndoTransaction( document, this, this.Caret.DocumentOffset, selectionRangesBeforeDelete, selectionInvertedBeforeDelete, false );
            document.UndoManager.StartTransaction( this._selectionModifiedTransaction );
        }

        /// <summary>
        /// Commits on a null or empty error and rolls back otherwise. preserveSelection only
        /// matters on the commit path.
        /// </summary>
        void ISelectionOwner.OnSelectionModifiedSelectedContent( string error, bool preserveSelection )
        {
            if ( this._selectionModifiedTransaction != null )
            {
                if ( this._selectionModifiedTransaction.IsClosed == false )
                {
                    if ( string.IsNullOrEmpty( error ) )
                    {
                        this._selectionModifiedTransaction.Commit();

                        // Collapse the selection to the end point since the old range was deleted.
                        if ( preserveSelection == false )
                            this.Selection.Collapse( true );
                    }
                    else
                    {
                        this._selectionModifiedTransaction.Rollback();
                    }
                }
                this._selectionModifiedTransaction = null;
            }

            CommandSourceManager.NotifyCanExecuteChanged( typeof( RichTextEditorCommand ) );
        }

        /// <summary>
        /// Any pixel-location override from earlier navigation is reset, and the starting offset is
        /// kept for OnSelectionNavigated.
        /// </summary>
        void ISelectionOwner.OnSelectionNavigating( int oldDocumentOffset )
        {
            this.Caret.PixelLocationOverrideMode = CaretPixelLocationOverrideMode.None;
            this._preNavigationOffset = oldDocumentOffset;
        }

        void ISelectionOwner.OnSelectionNavigated( int newDocumentOffset, bool offsetXUpdated, bool navigatedToStartOfLine, bool navigatedToEndOfLine )
        {
            // Landing at a line start or end sets the caret's override mode and pre-navigation
            // offset, then re-verifies its pixel location directly.
            if ( navigatedToStartOfLine || navigatedToEndOfLine )
            {
                this.Caret.PixelLocationOverrideMode = navigatedToStartOfLine ? CaretPixelLocationOverrideMode.StartOfLine : CaretPixelLocationOverrideMode.EndOfLine;
                this.Caret.PixelLocationOverridePreNavigationOffset = this._preNavigationOffset;
                this.Caret.VerifyPixelLocation( null ); // The presenter may not be forcing a property change notification that runs all the event code (primarily used to move checkboxes on headers and cells).
            }

            // Ensure the caret is (mostly) in the viewport.
            this.EnsureCaretAtOffsetIsFullyInView( newDocumentOffset );
            this.EnsureXOffsetIsInView( this.Caret.PixelLocation.X, true, offsetXUpdated );

            // Store the new caret location for this offset.
            if ( offsetXUpdated )
            {
                newDocumentOffset = RichTextEditorUtilities.EnsureOffsetIsValid( newDocumentOffset, this.Document );
                if ( this.GetIsDocumentOffsetAtListIndicator( newDocumentOffset ) == false )
                {
                    Point? point = this.TextAreaPointFromDocumentOffset( newDocumentOffset, this.Selection.Length > 0 );
                    if ( point != null)
                    {
                        this.Caret.PreferredCaretOffsetX = point.Value.X;
                    }
                }
            }
        }

        void ISelectionOwner.RefreshCommandsCanExecute()
        {
            // Forces every editor command source to re-query CanExecute.
            CommandSourceManager.NotifyCanExecuteChanged( typeof( RichTextEditorCommand ) );
        }

        #endregion //ISelectionOwner Members

        #region INotifyPropertyChanged Members

        #region PropertyChanged

        /// <summary>
        /// Occurs when the value of a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // PropertyChanged

        #endregion // INotifyPropertyChanged Members
    }
}
