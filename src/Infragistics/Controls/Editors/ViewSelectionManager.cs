using System;
using System.Collections.Generic;
using System.Text;
using Infragistics.Controls.Editors;
using Infragistics.Documents.RichText;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using Infragistics.Controls.Primitives;
using System.Linq;
using System.Security;
using Infragistics.Undo;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Collections;

namespace Infragistics.Controls.Editors
{
	// Manages the selection of a document view in response to mouse and keyboard activity.
	// This class also implements INotifyPropertyChanged
	class ViewSelectionManager : INotifyPropertyChanged
	{
		#region PageMoveCaretPositionOption enum

		/// <summary>
		/// This sets where the caret lands on the target line of a page move.
		/// </summary>
		private enum PageMoveCaretPositionOption
		{
			PositionCaretAtPreferredOffsetX,
			PositionCaretAtZeroOffsetX,
			PositionCaretAtMaxOffsetX
        } 

		#endregion // PageMoveCaretPositionOption enum

		#region MouseActivityType enum

		/// <summary>
		/// Although marked as flags, the code assigns and compares single values only.
		/// </summary>
		[Flags]
		internal enum MouseActivityType
		{
			None = 0,
			Select = 1,
			MultiSelect = 2,
			SelectTableColumn = 4,
			SelectTableRow = 8,
			SelectTableCell = 16,
			SelectInsideTableCell = 32,
			SelectBullet = 64,
			ResizeVerticalEdge = 128,
			ResizeHorizontalEdge = 256,
			ResizeRectangle = 512,
			Drag = 1024 // this implies that MouseDown point falls inside the selection range
		}

		#endregion // MouseActivityType enum

		#region Member variables

		// Timer to use when text selection exceeds the visible region of the TextArea and we
		// expect intervals for scrolling the TextArea to continuously scroll while.
		private DispatcherTimer _autoScrollTimer;

		// We need to track whether or not the mouse button is pressed down.
		private bool							_isMouseDown;

		// Keep track of selection range from last time we raised selection related events.
		// We do this because we only want to raise these events when selection has changed.
		// We want to raise this event when the range changed - that's the start to end.
		private Range                        _lastEventSelectionRange;

		private bool						 _receivedFirstMouseMove;

		// Track last MouseMove event args when a change could have occurred in
		// the modifier keys but the document didn't receive a mouse move event. An example
		// would be pressing Ctrl key down while the mouse is within a link.
		private MouseEventArgs				 _lastMouseMoveEventArgs;

		private RichTextHitTestInfo			_lastMouseDownHitTestInfo;
		/// <summary>
		/// This is the current mouse down hit test info.
		/// </summary>
		private RichTextHitTestInfo			_currentMouseDownHitTestInfo;

		/// <summary>
		/// This is the current mouse move hit test info.
		/// </summary>
		private RichTextHitTestInfo			_currentMouseMoveHitTestInfo;

		/// <summary>
		/// This is the current mouse up hit test info.
		/// </summary>
		private RichTextHitTestInfo			_currentMouseUpHitTestInfo;

		/// <summary>
		/// These are the anchors for Shift+click extension of column, row and cell selections. Each
		/// is cleared when a different kind of area is clicked.
		/// </summary>
		private RichTextHitTestInfo			_selectTableColumnAnchorHitTestInfo;
		private RichTextHitTestInfo			_selectTableRowAnchorHitTestInfo;
		private RichTextHitTestInfo			_selectTableCellAnchorHitTestInfo;

		// Rectangle of the table or cell where a mouse down event occurred that is being resized.
		private Rect						 _mouseDownResizeRect;

		private MouseActivityType			_currentMouseActivityType;
		/// <summary>
		/// This is read on mouse down to decide whether Ctrl or Shift continues the previous table
		/// gesture.
		/// </summary>
		private MouseActivityType			_lastMouseActivityType;

		private ResizeConstraint			_currentResizeConstraint;

		// Hyperlink member variables
		private ToolTip						_hyperlinkToolTip;
		private HyperlinkNode				_mouseDownHyperlinkNode;
		private HyperlinkToolTipPresenter	_hyperlinkToolTipPresenter;

		// track when the selection changes so a pending hyperlink click can be dropped while dragging
		private bool						_selectionChangedSinceMouseDown;

		/// <summary>
		/// Set when the mouse is captured on mouse down so that the mouse move raised
		/// by the capture is ignored.
		/// </summary>
		private bool						_mouseMoveTriggeredByMouseCapture;

		/// <summary>
		/// The distance between the point where the user clicked and the edge of the column
		/// being resized, so the resize indicator follows that edge.
		/// </summary>
		private double _verticalResizeEdgeOffset;

		#region PropertyChanged event declaration

		/// <summary>
		/// PropertyChanged event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion // PropertyChanged event declaration

		#endregion // Member variables

		#region Constructors

		internal ViewSelectionManager(RichDocumentView documentView)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(documentView.RichTextEditor, "documentView.RichTextEditor");

			this.DocumentView = documentView;
			this.RichTextEditor = documentView.RichTextEditor;

			Selection selection = this.Selection;

			// This holds the current document version number. The collapse below applies only when
			// both selection ends and the caret are versioned against it.
			int selectionParentesisPair = documentView.Document.CurrentVersion.Version;

			// If the selection range and the caret offset are all of the current document version,
			// collapse the selection range to the caret offset.
			if (selection.Range.StartVersioned.Version != null &&
				selection.Range.StartVersioned.Version.Version == selectionParentesisPair &&
				selection.Range.EndVersioned.Version != null &&
				selection.Range.EndVersioned.Version.Version == selectionParentesisPair &&
				documentView.Caret.DocumentOffset.Version != null &&
				documentView.Caret.DocumentOffset.Version.Version == selectionParentesisPair)
			{
					selection.SetRange((int)documentView.Caret.DocumentOffset, (int)documentView.Caret.DocumentOffset);
			}

			// This is the baseline for RaiseSelectionChangedEvents, so no selection event is
			// raised until the range actually changes.
			this._lastEventSelectionRange = selection.Range.Clone();

			selection.PropertyChanged += this.OnSelectionPropertyChanged;
        }

        #endregion //Constructors

        #region Activity Indicators

        #region CurrentMouseActivityType
		internal MouseActivityType CurrentMouseActivityType
		{
			get { return this._currentMouseActivityType;  }
			private set
			{
				this._currentMouseActivityType = value;
				this.RaisePropertyChanged("CurrentMouseActivityType");
			}
		}
		#endregion // CurrentMouseActivityType

		#region HyperlinkToolTip
		internal ToolTip HyperlinkToolTip
		{
			get
			{
				if (this._hyperlinkToolTip == null)
					this._hyperlinkToolTip = new ToolTip();

				return this._hyperlinkToolTip;
			}
		}
		#endregion // HyperlinkToolTip

		#region IsMouseDown
		/// <summary>
		/// Returns true if the mouse button is currently pressed.
		/// </summary>
		internal bool IsMouseDown { get { return this._isMouseDown; } }
		#endregion // IsMouseDown

		#region IsMouseDownInTable
		internal bool IsMouseDownInTable
		{
			get
			{
				return this._isMouseDown && this.CurrentMouseDownHitTestInfo != null && this.CurrentMouseDownHitTestInfo.TableLayoutNode != null;
			}
		}
		#endregion // IsMouseDownInTable

		#region Selection
		internal Selection Selection
		{
			get 
			{
				return this.DocumentView.Selection;
			}
		}
		#endregion // Selection

		#region SelectionEndsAfterParagraphMark
		internal bool SelectionEndsAfterParagraphMark
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAfterParagraphMark(this.Selection.End);
			}
		}
		#endregion // SelectionEndsAfterParagraphMark

		#region SelectionEndsAtEndOfLine
		internal bool SelectionEndsAtEndOfLine
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAtBeginningOrEndOfLine(false, this.Selection.End, true);
			}
		}
		#endregion // SelectionEndsAtEndOfLine

		#region SelectionIncludesEntireLine
		internal bool SelectionIncludesEntireLine
		{
			get
			{
				return this.SelectionStartsAtBeginningOfLineContent && this.SelectionEndsAtEndOfLine;
			}
		}
		#endregion // SelectionIncludesEntireLine

		#region SelectionSpansLines
		internal bool SelectionSpansLines
		{
			get
			{
				return !this.DocumentView.GetAreDocumentOffsetsOnSameLine(this.Selection.Start, this.Selection.End);
			}
		}
		#endregion // SelectionSpansLines

		#region SelectionSpansParagraphs
		internal bool SelectionSpansParagraphs
		{
			get
			{
				// Use the 'ignoreTrailingHidden' flag
				return !this.DocumentView.GetAreDocumentOffsetsInSameParagraph(this.Selection.Start, this.Selection.End, true);
			}
		}
		#endregion // SelectionSpansParagraphs

		#region SelectionStartsAtBeginningOfLine
		internal bool SelectionStartsAtBeginningOfLine
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAtBeginningOrEndOfLine(true, this.Selection.Start, false);
			}
		}
		#endregion // SelectionStartsAtBeginningOfLine

		#region SelectionStartsAtBeginningOfLineContent
		internal bool SelectionStartsAtBeginningOfLineContent
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAtBeginningOrEndOfLine(true, this.Selection.Start, true);
			}
		}
		#endregion // SelectionStartsAtBeginningOfLineContent

		#region SelectionStartsAtBeginningOfLineInList
		internal bool SelectionStartsAtBeginningOfLineInList
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAtBeginningOfLineInList(this.Selection.Start);
			}
		}
		#endregion // SelectionStartsAtBeginningOfLineInList

		#region SelectionStartsAtBeginningOfList
		internal bool SelectionStartsAtBeginningOfList
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAtBeginningOfList(this.Selection.Start);
			}
		}
		#endregion // SelectionStartsAtBeginningOfList

		#region SelectionStartsAtBeginningOfParagraph
		internal bool SelectionStartsAtBeginningOfParagraph
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAtBeginningOfParagraph(this.Selection.Start, false);
			}
		}
		#endregion // SelectionStartsAtBeginningOfParagraph

		#region SelectionStartsAtListIndicator
		internal bool SelectionStartsAtListIndicator
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetAtListIndicator(this.Selection.Start);
			}
		}
		#endregion // SelectionStartsAtListIndicator

		#region SelectionStartsInList
		internal bool SelectionStartsInList
		{
			get
			{
				return this.DocumentView.GetIsDocumentOffsetInList(this.Selection.Start);
			}
		}
		#endregion // SelectionStartsInList

		#region TotalMouseDownMouseMoves
		// This is used to track the number of  mouse move events seen in the current mouse down sequence.
		// It is reset to 0 on mouse down and mouse up
		// and then incremented everytime we receive a mouse move event while the mouse is down
		internal int TotalMouseDownMouseMoves { get; private set; }
		#endregion // TotalMouseDownMouseMoves
        
        #endregion //Activity Indicators

        #region Private Properties

        #region AutoScrollTimer
		/// <summary>
		/// Returns a <see cref="DispatcherTimer"/> used when the mouse is down and the mouse moves outside the area in which
		/// the text editor does layout, in which case we repeatedly want to auto-scroll the TextArea.
		/// </summary>
		private DispatcherTimer AutoScrollTimer
		{
			get
			{
				if (null == this._autoScrollTimer)
				{
					this._autoScrollTimer  = new DispatcherTimer();
					// The timer ticks every 100 ms. Each tick scrolls by
					// GetPixelsToScrollFromDistance, so a pointer 40 pixels below the area scrolls
					// 20 pixels per tick, about 200 per second.
					this._autoScrollTimer.Interval = TimeSpan.FromMilliseconds(100.0);
					this._autoScrollTimer.Tick += this.OnAutoScrollTimerTick;
				}

				return this._autoScrollTimer;
			}
        } 
		#endregion // AutoScrollTimer

		#region DocumentView
		private RichDocumentView DocumentView
		{
			get;
			set;
		}
		#endregion // DocumentView

		#region HyperlinkToolTipPresenter
		private HyperlinkToolTipPresenter HyperlinkToolTipPresenter
		{
			get
			{
				if (this._hyperlinkToolTipPresenter == null)
					this._hyperlinkToolTipPresenter = new HyperlinkToolTipPresenter();

				return this._hyperlinkToolTipPresenter;
			}
		}
		#endregion // HyperlinkToolTipPresenter

		#region IsMultiSelectActive
		private bool IsMultiSelectActive
		{
			get
			{
				bool isControlPressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);

				// Multi-selection is only allowed if the current selection is not collapsed.
				return isControlPressed && this.Selection.Length > 0 && this.RichTextEditor.IsMultiSelectEnabled;
			}
		}
		#endregion // IsMultiSelectActive

		#region CurrentMouseDownHitTestInfo
		private RichTextHitTestInfo CurrentMouseDownHitTestInfo
		{
			get
			{
				if (null == this._currentMouseDownHitTestInfo)
					this._currentMouseDownHitTestInfo = new RichTextHitTestInfo(this.DocumentView.LayoutManager);

				return this._currentMouseDownHitTestInfo;
			}
		}
		#endregion // CurrentMouseDownHitTestInfo

		#region CurrentMouseMoveHitTestInfo
		private RichTextHitTestInfo CurrentMouseMoveHitTestInfo
		{
			get
			{
				if (null == this._currentMouseMoveHitTestInfo)
					this._currentMouseMoveHitTestInfo = new RichTextHitTestInfo(this.DocumentView.LayoutManager);

				return this._currentMouseMoveHitTestInfo;
			}
		}
		#endregion // CurrentMouseMoveHitTestInfo

		#region CurrentMouseUpHitTestInfo
		private RichTextHitTestInfo CurrentMouseUpHitTestInfo
		{
			get
			{
				if (null == this._currentMouseUpHitTestInfo)
					this._currentMouseUpHitTestInfo = new RichTextHitTestInfo(this.DocumentView.LayoutManager);

				return this._currentMouseUpHitTestInfo;
			}
		}
		#endregion // CurrentMouseUpHitTestInfo

		#region RichTextEditor
		private XamRichTextEditor RichTextEditor
		{
			get;
			set;
		}
		#endregion // RichTextEditor

		#endregion // Private Properties

		#region Methods

		#region Public Methods

		#region Command Methods

		#region Undo
		public void Undo()
		{
			XamRichTextEditor richTextEditor = this.RichTextEditor;

			if (richTextEditor.Document == null)
				return;
			
			if (richTextEditor.IsReadOnlyResolved)
				return;

			UndoManager undoManager = richTextEditor.Document.UndoManager; ;

			if (undoManager.CanUndo == true)
			{
				// This undoes one step per command.
				undoManager.Undo(1);

				// Update the state of the Undo and Redo related commands
				CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
			}
		}
		#endregion //Undo

		#region Redo
		public void Redo()
		{
			XamRichTextEditor richTextEditor = this.RichTextEditor;

			if (richTextEditor.Document == null)
				return;

			if (richTextEditor.IsReadOnlyResolved)
				return;

			UndoManager undoManager = richTextEditor.Document.UndoManager;

			if (undoManager.CanRedo == true)
			{
				undoManager.Redo(1);

				// Update the state of the Undo and Redo related commands
				CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
			}
		}
		#endregion //Redo

		#endregion // Command Methods

		#region ModifierKeyStateChanged
		// Update the cursor since it may depend on the state of the modifier keys
		internal void ModifierKeyStateChanged()
		{
			if (this.CurrentMouseMoveHitTestInfo != null &&
				this._lastMouseMoveEventArgs != null)
			{
				this.DocumentView.SetCursor(this.CurrentMouseMoveHitTestInfo.HitTestArea, _lastMouseMoveEventArgs);
			}
		}
		#endregion // ModifierKeyStateChanged

		#region MovePageDown
		internal void MovePageDown()
		{
			// The arguments are up, select and restrictToCurrentView.
			this.MovePageUpDownHelper(false, false, false);
		}
		#endregion // MovePageDown

		#region MovePageUp
		internal void MovePageUp()
		{
			this.MovePageUpDownHelper(true, false, false);
		}
		#endregion // MovePageUp

		#region MoveToBottomOfPage
		internal void MoveToBottomOfPage()
		{
			this.MovePageUpDownHelper(false, false, true);
		}
		#endregion // MoveToBottomOfPage

		#region MoveToTopOfPage
		internal void MoveToTopOfPage()
		{
			this.MovePageUpDownHelper(true, false, true);
		}
		#endregion // MoveToTopOfPage

		#region OnDispose
		internal void OnDispose()
        {
            if (this._autoScrollTimer != null)
            {
                this._autoScrollTimer.Stop(); 
            }
        } 
		#endregion // OnDispose

		#region OnMouseDoubleClick
		internal void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			if (this.RichTextEditor == null || this.RichTextEditor.Document == null)
				return;

			// A double-click whose mouse down hit a list bullet is left to bullet selection.
			if (this.CurrentMouseDownHitTestInfo.HitTestArea == RichTextHitTestResultArea.BulletArea)
				return;

			RichDocumentView documentView = this.DocumentView;
			Selection selection = documentView.Selection;
			RichDocumentViewTextArea viewTextArea = documentView.Presenter.TextArea;
			Point pointInTextAreaCoordinates = e.GetPosition(viewTextArea);

			// Translate the point to a document offset
			int? documentOffset = documentView.DocumentOffsetFromTextAreaPoint(pointInTextAreaCoordinates, false, false);

			if (documentOffset.HasValue)
			{
				// hit test the layout to determine where document offset it at
				RichTextHitTestInfo hitTestInfo = new RichTextHitTestInfo(documentView.LayoutManager);
				hitTestInfo.Update(documentView.LayoutPointFromTextAreaPoint(pointInTextAreaCoordinates), 
					 documentView.VerticalViewOffset, 
					true);

				#region Bullet, table column, table row or row edge
				if (hitTestInfo.HitTestArea == RichTextHitTestResultArea.BulletArea ||
					hitTestInfo.HitTestArea == RichTextHitTestResultArea.TableColumn ||
					hitTestInfo.HitTestArea == RichTextHitTestResultArea.TableRow ||
					hitTestInfo.HitTestArea == RichTextHitTestResultArea.FlowRow)
				{
					return;
				}
				#endregion //Bullet, table column, table row or row edge
				else if (hitTestInfo.HitTestArea == RichTextHitTestResultArea.TableGridline)
				{
					return;
				}
				#region Table Cell Section
				else if (hitTestInfo.HitTestArea == RichTextHitTestResultArea.TableCell &&
					hitTestInfo.TableRowLayoutNode != null)
				{
					// select the whole row
					selection.AddRowCellsToSelectionHelper(hitTestInfo.TableRowLayoutNode, hitTestInfo.TableNode, false,
						!PresentationUtilities.IsModifierPressed(ModifierKeys.Control));
					return;
				} 
				#endregion //Table Cell Section
				else
				{
					// Support for multiple selection regions in the active view.
					if ( this.IsMultiSelectActive &&
						this.CurrentMouseActivityType == MouseActivityType.None)
					{
						this.CurrentMouseActivityType = MouseActivityType.MultiSelect;
						selection.StartMultiSelection(documentOffset.Value);
					}

					// otherwise, select the current word
					selection.SelectCurrentWord();
					// The word's start becomes the reference for later extension.
					selection.SelectionStartReferenceOffset = selection.Start;
				}
			}
		} 
		#endregion // OnMouseDoubleClick

		#region OnMouseLeftButtonDown
		internal void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (this.RichTextEditor == null || this.RichTextEditor.Document == null)
				return;

			this.ProcessMouseDownPoint(e);

			// save a flag that we have a pending move event caused by the mouse capture
			this._mouseMoveTriggeredByMouseCapture = true;

			// Capture the mouse to this element. This is so we have the 
			// MouseMove event raised even outside of this control
			this.DocumentView.Presenter.CaptureMouse();

		}
		#endregion // OnMouseLeftButtonDown

		#region OnMouseLeftButtonUp
		internal void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (this.RichTextEditor == null || this.RichTextEditor.Document == null)
				return;

			// Clear this variable
			this._isMouseDown = false;

			// we are done with this
			this.TotalMouseDownMouseMoves = 0;

			RichDocumentView documentView = this.DocumentView;
			Point pointInTextAreaCoordinates = e.GetPosition(documentView.Presenter.TextArea);
			this.CurrentMouseUpHitTestInfo.Update(
				documentView.LayoutPointFromTextAreaPoint(pointInTextAreaCoordinates),
				pointInTextAreaCoordinates, 
				true);

			RichTextHitTestInfo hitTestInfo = this.CurrentMouseUpHitTestInfo;

			// Stop the auto scroll timer.
			this.AutoScrollTimer.Stop();

			// Release the captured mouse so the document doesn't watch for mouse events anymore.
			documentView.Presenter.ReleaseMouseCapture();

			if (this.CurrentMouseActivityType == MouseActivityType.MultiSelect)
				this.Selection.EndMultiSelection();

			// Handle links
			if (null != _mouseDownHyperlinkNode && _mouseDownHyperlinkNode is HyperlinkNode)
			{
				string uri = this._mouseDownHyperlinkNode.Uri;
				HyperlinkExecutingEventArgs hyperlinkExecutingArgs = new HyperlinkExecutingEventArgs(uri);

				// Give listeners a chance to cancel the execution of the link.
				this.RichTextEditor.RaiseHyperlinkExecuting(hyperlinkExecutingArgs);

				if (false == hyperlinkExecutingArgs.Cancel)
				{
					// Launch the URI
					this.InvokeUri(hyperlinkExecutingArgs);
				}
			}

			this._mouseDownHyperlinkNode = null;

			#region Activity Type Specific Post Processing
			switch (this.CurrentMouseActivityType)
			{
				case MouseActivityType.ResizeVerticalEdge:
					RichTextHitTestInfo currentHitTestInfo = this.CurrentMouseDownHitTestInfo;
					TableCellLayoutNode tableCellLayoutNode = currentHitTestInfo.TableCellLayoutNode;
					TableLayoutNode tableLayoutNode = currentHitTestInfo.TableLayoutNode;
					if (tableCellLayoutNode != null && tableLayoutNode != null)
					{
						// Start a undo block
						RichTextEditorUtilities.StartUndoLogging(this.RichTextEditor);

						Point mouseDownPoint = currentHitTestInfo.TextAreaPoint;
						// This is the signed horizontal drag distance from mouse down to mouse up,
						// not a final width. For example, down at 150 and up at 180 gives +30;
						// dragging left gives a negative value.
						double widthInLogicalPixels = pointInTextAreaCoordinates.X - mouseDownPoint.X;

						// The table layout node does the actual resize
						tableLayoutNode.ResizeColumn(tableCellLayoutNode.Column, tableCellLayoutNode.ColumnSpan,
							new Extent(widthInLogicalPixels, ExtentUnitType.LogicalPixels),
							!PresentationUtilities.IsModifierPressed(ModifierKeys.Control));
					}

					// Hide the resize column indicator.
					documentView.VerticalResizeIndicatorIsVisible = false;

					// The cursor is reset only if it is still the resize cursor set on mouse down.
					if (this.RichTextEditor.Cursor == Cursors.SizeWE)
						this.RichTextEditor.Cursor = null;

					break;

				case MouseActivityType.ResizeHorizontalEdge:
					currentHitTestInfo = this.CurrentMouseDownHitTestInfo;
					TableRowLayoutNode tableRowLayoutNode = currentHitTestInfo.TableRowLayoutNode;
					tableLayoutNode = currentHitTestInfo.TableLayoutNode;

					if (tableRowLayoutNode != null && tableLayoutNode != null)
					{
						// Start a undo block
						RichTextEditorUtilities.StartUndoLogging(this.RichTextEditor);

						Point mouseDownPoint = currentHitTestInfo.TextAreaPoint;
						// This is the signed vertical drag distance from mouse down to mouse up.
						double heightInLogicalPixels = pointInTextAreaCoordinates.Y - mouseDownPoint.Y;

						// The table layout node does the actual resize
						currentHitTestInfo.TableLayoutNode.ResizeRow(tableRowLayoutNode.Row, 
							new Extent(heightInLogicalPixels, ExtentUnitType.LogicalPixels));
					}

					// Hide the resize row indicator.
					documentView.HorizontalResizeIndicatorIsVisible = false;

					if (this.RichTextEditor.Cursor == Cursors.SizeNS)
						this.RichTextEditor.Cursor = null;

					break;

				case MouseActivityType.ResizeRectangle:
					currentHitTestInfo = this.CurrentMouseDownHitTestInfo;
					tableLayoutNode = currentHitTestInfo.TableLayoutNode;

					if (tableLayoutNode != null)
					{
						// Start a undo block
						RichTextEditorUtilities.StartUndoLogging(this.RichTextEditor);

						Point mouseDownPoint = this.CurrentMouseDownHitTestInfo.TextAreaPoint;
						double widthInLogicalPixels = pointInTextAreaCoordinates.X - mouseDownPoint.X;
						double heightInLogicalPixels = pointInTextAreaCoordinates.Y - mouseDownPoint.Y;

						this.CurrentMouseDownHitTestInfo.TableLayoutNode.ResizeTable(
							new Extent(widthInLogicalPixels, ExtentUnitType.LogicalPixels), 
							new Extent(heightInLogicalPixels, ExtentUnitType.LogicalPixels));
					}

					// Hide the resize rectangle indicator.
					this.DocumentView.RectangleResizeIndicatorIsVisible = false;

					if (this.RichTextEditor.Cursor == Cursors.SizeNWSE)
						this.RichTextEditor.Cursor = null;

					break;
			}
			#endregion // Activity Type Specific Post Processing

			// The clone has to be taken before ClearMouseDownHitTestInfo runs below. The activity
			// type is recorded before being reset to None because the next mouse down reads
			// _lastMouseActivityType to decide whether Ctrl or Shift extends a column, row or cell
			// selection.
			this._lastMouseDownHitTestInfo = this.CurrentMouseDownHitTestInfo.Clone(); ;
			this._lastMouseActivityType = this.CurrentMouseActivityType;
			this.CurrentMouseActivityType = MouseActivityType.None;

			// If we are in IME composition mode 
			// and have a selection we need to terminate the composition 
			// otherwise the composition string will be inserted at the selection start
			// and not at the end of the composition string
			if (documentView.ImeEditorHelperState.IsInComposition &&
				this.Selection.Length > 0)
			{
				// The range is captured first so it can be reapplied once the composition has
				// ended.
				int start = this.Selection.Start;
				int end = this.Selection.End;

				documentView.ForceImeCompositionEnd();

				// restore the selection
				this.Selection.SetRange(start, end);
			}

			// The cleared fields are rebuilt lazily by their getters against the current
			// LayoutManager on next use.
			this.ClearMouseDownHitTestInfo();
			this.ClearMouseMoveHitTestInfo();
			this.ClearMouseUpHitTestInfo();

        } 
		#endregion // OnMouseLeftButtonUp

		#region OnMouseMove
		internal void OnMouseMove(MouseEventArgs e)
		{
			// The args are stored before the document check so ModifierKeyStateChanged can reapply
			// the cursor.
			this._lastMouseMoveEventArgs = e;

			if (this.RichTextEditor == null || this.RichTextEditor.Document == null)
				return;

			RichDocumentView documentView = this.DocumentView;
			Point pointInTextAreaCoordinates = e.GetPosition(documentView.Presenter.TextArea);

			// save the old one
			RichTextHitTestInfo lastHitTestInfo = this.CurrentMouseMoveHitTestInfo.Clone();

			// get hit test info based on the specified point
			this.CurrentMouseMoveHitTestInfo.Update(
				documentView.LayoutPointFromTextAreaPoint(pointInTextAreaCoordinates), 
				pointInTextAreaCoordinates,
				true);

			RichTextHitTestInfo hitTestInfo = this.CurrentMouseMoveHitTestInfo;

			Selection selection = this.Selection;

			double verticalViewOffsetInView = documentView.VerticalViewOffset;

			if (hitTestInfo.Hits != null)
				this.ProcessMouseMoveForHyperlink(hitTestInfo.Hits[0], e);

			#region Mouse Up
			if (this._isMouseDown == false)
			{
				// Change the mouse cursor based on the doc layout point returned from the hit test
				if (hitTestInfo.HasHits == true)
				{
					documentView.SetCursor(hitTestInfo.Hits[0].Area, e);
				}
				else
				{
					documentView.SetCursor(RichTextHitTestResultArea.None, e);
				}

				return;
			}
			#endregion // Mouse Up
			#region Mouse Down
			else
			{
                // we only get here if the mouse is down
				this.TotalMouseDownMouseMoves++;

                #region CurrentMouseActivityType
                switch (this.CurrentMouseActivityType)
                {
                    #region ResizeVerticalEdge / ResizeHorizontalEdge
                    case MouseActivityType.ResizeVerticalEdge:
                    case MouseActivityType.ResizeHorizontalEdge:

                        // Update the resize row/column guideline position.
                        if (this.CurrentMouseActivityType == MouseActivityType.ResizeVerticalEdge)
                        {
                            // Force the vertical resize edge to stay within the min/max constraints
                            documentView.VerticalResizeIndicatorXOffset = Math.Max(this._currentResizeConstraint.MinX,
                                Math.Min(this._currentResizeConstraint.MaxX,
                                pointInTextAreaCoordinates.X + this._verticalResizeEdgeOffset));
                        }
                        else
                        {
                            // Force the horizontal resize edge to stay within the min/max constraints
                            documentView.HorizontalResizeIndicatorYOffset = Math.Max(this._currentResizeConstraint.MinY,
                                Math.Min(this._currentResizeConstraint.MaxY, pointInTextAreaCoordinates.Y));
                        }

                        break; 
                    #endregion // ResizeVerticalEdge / ResizeHorizontalEdge

                    #region ResizeRectangle
                    case MouseActivityType.ResizeRectangle:

						// Force the rectangle resize to stay within the min/max constraints
						documentView.RectangleResizeIndicatorRect = new Rect(
							this._mouseDownResizeRect.Left,
							this._mouseDownResizeRect.Top,
							Math.Max(this._currentResizeConstraint.MinX,
								 Math.Min(this._currentResizeConstraint.MaxX, pointInTextAreaCoordinates.X))
							 - this._mouseDownResizeRect.Left,
							 Math.Max(this._currentResizeConstraint.MinY,
								 Math.Min(this._currentResizeConstraint.MaxY, pointInTextAreaCoordinates.Y))
							 - this._mouseDownResizeRect.Top
			 );

						break;
                    #endregion // ResizeRectangle

                    #region SelectTableColumn / SelectTableRow / SelectTableCell / SelectInsideTableCell
                    case MouseActivityType.Select:
                    case MouseActivityType.SelectTableColumn:
                    case MouseActivityType.SelectTableRow:
                    case MouseActivityType.SelectTableCell:
                    case MouseActivityType.SelectInsideTableCell:
                    default:
				    
					    // If we had receieved a mouse capture mouse move just clear the flag
					    if (this._mouseMoveTriggeredByMouseCapture == true)
					    {
						    this._mouseMoveTriggeredByMouseCapture = false;
						    return;
					    }

					    RichTextHitTestInfo startingHitTestInfo = this.CurrentMouseDownHitTestInfo;

					    // use the ProcessIntraTableSelection method on the selection since it 
					    // keeps record of the state of various flags that we need to deal with
					    // raising selection changed events
					    int? processedMouseOffset = selection.ProcessIntraTableSelection(
						    this.SelectionActivityTypeFromMouseActivityType(this.CurrentMouseActivityType),
						    startingHitTestInfo,
						    hitTestInfo
						    );

					    if (processedMouseOffset != null)
					    {
							int anchorDocumentOffset = (int)processedMouseOffset;
							RichDocumentViewTextArea textArea = documentView.Presenter.TextArea;

							// If the mouse is inside text area we should end the selection.
							if (textArea.ContainsPoint(pointInTextAreaCoordinates))
							{
								// Determine if the point is left of the previous mouse move location
								bool isPointLeftOfMouseDown = this.CurrentMouseMoveHitTestInfo.TextAreaPoint.X < lastHitTestInfo.TextAreaPoint.X;

								// Scrolling the text area didn't move the mouse over the text area so stop
								// the auto-scrolling timer.
								if (this.AutoScrollTimer.IsEnabled)
									this.AutoScrollTimer.Stop();

								int? endOffset = null;

								// If we are selecting within a table row we don't
								// require 2 hit tests to do selections becase the point in text area
								// contains the same information
								if (hitTestInfo.TableNode != null &&
									this.CurrentMouseActivityType != MouseActivityType.SelectInsideTableCell &&
									this.CurrentMouseActivityType != MouseActivityType.MultiSelect)
								{
									endOffset =
										hitTestInfo.TableRowNode.GetDocumentOffset() +
										hitTestInfo.TableRowNode.AggregateOffsetCount;
								}
								else
								{
									// Cache the line element at the original mouse down point
									// so that we can compare it with the line elementat the current point
									LineElementProxy startLineElement = documentView.LineFromTextAreaOffsetY(startingHitTestInfo.TextAreaPoint.Y);

									// Now get the line element at the current pount
									LineElementProxy curLineElement = documentView.LineFromTextAreaOffsetY(pointInTextAreaCoordinates.Y);

									// See whether or not the current point is in the same
									// line as the cached mouse down information
									bool isInSameLine = false;

									// See whether or not the mouse down point lies horizontally within that line
									bool isStartPointWithinLine = false;

									if (startLineElement != null)
									{
										isInSameLine = pointInTextAreaCoordinates.Y >= startLineElement.BoundsInTextAreaCoordinates.Top &&
											pointInTextAreaCoordinates.Y <= startLineElement.BoundsInTextAreaCoordinates.Bottom;

										Point startPoint = startingHitTestInfo.TextAreaPoint;
										// The mouse-down point counts as within the line if it is
										// up to 3 pixels beyond either horizontal edge.
										isStartPointWithinLine = startPoint.X >= (startLineElement.BoundsInTextAreaCoordinates.Left - 3.0) &&
												startingHitTestInfo.TextAreaPoint.X <= (startLineElement.BoundsInTextAreaCoordinates.Right + 3.0);
									}

									// compute whether or not the current point is in another 
									// paragraph not counting the trailing whitespace before the
									// para mark
									bool inAnotherPara = true;

									// The flag is cleared in two cases: when the pointer is on the
									// mouse-down line, the down point was outside that line
									// horizontally, and the selection starts at the line's end; or
									// when the selection is on one line and no line is under the
									// pointer. The result is passed as the last argument of
									// DocumentOffsetFromTextAreaPoint.
									if (isInSameLine && !isStartPointWithinLine && 
										selection.Start == startLineElement.GetLineEndDocumentOffset(false, false))
										inAnotherPara = false;
									else if (!this.SelectionSpansLines && curLineElement == null)
										inAnotherPara = false;

									// Update the cached selection anchor offset
									if (startingHitTestInfo.IsInTable)
									{
										// Update the selection start and anchor since we are (re)-starting
										// selection
										selection.Start = anchorDocumentOffset;
										selection.SelectionAnchorOffset = anchorDocumentOffset;
									}

									// Translate the point to a doc offset
									endOffset = documentView.DocumentOffsetFromTextAreaPoint(pointInTextAreaCoordinates, true, 
										inAnotherPara);
								}

								// Make sure the offset is valid before we proceed with ending selection.
								if (endOffset != null)
								{
									// Set the selection end at the docOffset computed from the mouse point.
									selection.SetSelectionEndUsingSelectionAnchor(endOffset.Value);

									// If the point is not left of the previous location then we should also
									// include the entire line if necessary.
									if (false == isPointLeftOfMouseDown)
                                    {
                                        selection.ExtendSelectionToIncludeEntireLineIfNecessary((endOffset.Value >= anchorDocumentOffset));
                                    }
                                }

								// Update caret desired offset so that the caret doesn't jump over as soon
								// as we stop dragging and the mouse up takes us back to where we were.
								if (this._receivedFirstMouseMove == true)
									documentView.Caret.PreferredCaretOffsetX = pointInTextAreaCoordinates.X;
							}

							// Mouse is dragged outside of the text area while mouse was down. We have to start
							// looking for scrolling the text area.
							else if ((
								textArea.ContainsY(pointInTextAreaCoordinates) &&
								!textArea.ContainsX(pointInTextAreaCoordinates))
								||
								textArea.IsPointAbove(pointInTextAreaCoordinates) ||
								textArea.IsPointBelow(pointInTextAreaCoordinates))
							{
								// Start auto scroll timer which is tied to the timer's tick event to continuously
								// scroll the text area and move the endOffset as needed.
								if (!this.AutoScrollTimer.IsEnabled)
									this.AutoScrollTimer.Start();
							}
						}
                        break;
                    #endregion // SelectTableColumn / SelectTableRow / SelectTableCell / SelectInsideTableCell
                } 
                #endregion CurrentMouseActivityType
            } 
			#endregion // Mouse Down

			// The flag becomes true only when a mouse-down move runs to the end. The
			// capture-triggered move and the mouse-up moves return earlier. So neither the capture
			// move nor the first real drag move updates PreferredCaretOffsetX.
			this._receivedFirstMouseMove = true;
		}
		#endregion // OnMouseMove

		#region OnMouseRightButtonDown
		internal void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			// Close the context menu if the user right clicked on the textarea.
			if (this.DocumentView.GetDoesTextAreaContainMouseClickPoint(e))
				this.DocumentView.CloseContextMenuIfOpen();
		} 
		#endregion // OnMouseRightButtonDown

		#region OnMouseRightButtonUp
		internal void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			// Show the context menu if the user right clicked on the textarea.
			RichDocumentView documentView = this.DocumentView;
			if (documentView.GetDoesTextAreaContainMouseClickPoint(e))
			{
				Selection selection = documentView.Selection;
				int? documentOffset = documentView.DocumentOffsetFromTextAreaPoint(e.GetPosition(documentView.Presenter.TextArea), false, false);
				// Right-clicking inside the current selection keeps it. Right-clicking outside
				// collapses the selection to the clicked offset before the menu opens.
				if (documentOffset != null && false == selection.ContainsOffset((int)documentOffset))
				{
					// set the anchor
					selection.SelectionStartReferenceOffset = (int)documentOffset;

					// destroy the selection
					selection.SetRange((int)documentOffset, (int)documentOffset);
				}

				this.DocumentView.ShowContextMenu(e);
				// Marking the event handled keeps it from going further once the menu is shown.
				e.Handled = true;
			}
		} 
		#endregion // OnMouseRightButtonUp

		#region ProcessMouseDownPoint
		internal void ProcessMouseDownPoint(MouseButtonEventArgs e)
		{
			RichDocumentView documentView = this.DocumentView;
			Selection selection = this.Selection;

			bool isControlPressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);
			bool isShiftPressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);

			// SetMouse is pressed down
			this._isMouseDown = true;

			// Set the receive mouse down point to false
			this._receivedFirstMouseMove = false;

			// reset our move counter
			this.TotalMouseDownMouseMoves = 0;

			// Get the location of the mouse down
			Point pointInTextAreaCoordinates = e.GetPosition(documentView.Presenter.TextArea);
			// perform the hit test
			this.CurrentMouseDownHitTestInfo.Update(
				documentView.LayoutPointFromTextAreaPoint(pointInTextAreaCoordinates), 
				pointInTextAreaCoordinates, 
				true);

			RichTextHitTestInfo hitTestInfo = this.CurrentMouseDownHitTestInfo;

			// Clear the table anchor hit test infos here
			ClearTableSelectionAnchorHitTestInfos(hitTestInfo.HitTestArea);

			// Process the mouse down in a hyperlink node
			if (hitTestInfo.Hits != null)
				this.ProcessMouseDownForHyperlink(hitTestInfo.Hits[0], e);

			switch (hitTestInfo.HitTestArea)
			{
				#region TableGridline
				case RichTextHitTestResultArea.FlowRow:
				case RichTextHitTestResultArea.TableGridline:
					// In read-only mode nothing is set up and the activity type is left as it was.
					if (!this.RichTextEditor.IsReadOnlyResolved == true)
					{
						// Setup resize column/row indicator
						if (hitTestInfo.HitTestArea == RichTextHitTestResultArea.TableGridline)
						{
							this.CurrentMouseActivityType = MouseActivityType.ResizeVerticalEdge;
							documentView.VerticalResizeIndicatorIsVisible = true;
							// The offset is the distance from the click to the right border of the
							// cell-level block, less one pixel. For example, a border at 200 and a
							// click at 197 give an offset of 2, and the indicator starts at 199.
							// Mouse moves add the same offset so the line keeps following that
							// edge.
							this._verticalResizeEdgeOffset = this.GetVerticalResizeEdgeOffset(hitTestInfo);
							documentView.VerticalResizeIndicatorXOffset = hitTestInfo.TextAreaPoint.X + this._verticalResizeEdgeOffset;
							this.RichTextEditor.Cursor = Cursors.SizeWE;
						}
						else if (hitTestInfo.HitTestArea == RichTextHitTestResultArea.FlowRow)
						{
							this.CurrentMouseActivityType = MouseActivityType.ResizeHorizontalEdge;
							documentView.HorizontalResizeIndicatorIsVisible = true;
							documentView.HorizontalResizeIndicatorYOffset = hitTestInfo.TextAreaPoint.Y;
							this.RichTextEditor.Cursor = Cursors.SizeNS;
						}

						// Setup min/max constraints for the mouse move event since the user can't resize the
						// row/column beyond a certain threshold.
						TableCellLayoutNode tableCellLayoutNode = hitTestInfo.TableCellLayoutNode;

						if (tableCellLayoutNode != null)
						{
							const double buffer = 5.0;

							double minWidthInlogicalPixels = buffer;
							// Adding an offset to Double.MaxValue still yields Double.MaxValue, so
							// in effect there is no upper X bound unless the table supplies one.
							double maxWidthInLogicalPixels = Double.MaxValue;
							bool isColumnSeparatorHit = hitTestInfo.HitTestArea == RichTextHitTestResultArea.TableGridline;

							// For a row edge these "width" variables hold heights: the row's
							// minimum height, and a fixed maximum of 99999 logical pixels.
							Extent? minWidth = isColumnSeparatorHit ?
								tableCellLayoutNode.ParentTable.GetColumnMinWidth(tableCellLayoutNode.Column, tableCellLayoutNode.ColumnSpan)
								: tableCellLayoutNode.ParentTable.GetRowMinHeight(tableCellLayoutNode.Row);
							
							Extent? maxWidth = isColumnSeparatorHit ?
								tableCellLayoutNode.ParentTable.GetColumnMaxWidth(tableCellLayoutNode.Column, tableCellLayoutNode.ColumnSpan)
								: new Extent(99999.0, ExtentUnitType.LogicalPixels);

							if (minWidth.HasValue)
								minWidthInlogicalPixels = minWidth.Value.LogicalPixels;

							if (maxWidth.HasValue)
								maxWidthInLogicalPixels = maxWidth.Value.LogicalPixels;

							// X bounds are measured from the cell border block's overall X offset.
							// For example, an offset of 100 with a minimum width of 20 gives MinX
							// 120; with no minimum the 5 pixel buffer gives 105. MinY converts the
							// layout Y to text-area coordinates by subtracting VerticalViewOffset.
							// MaxY receives the maximum value as it is.
							this._currentResizeConstraint = new ViewSelectionManager.ResizeConstraint(
								tableCellLayoutNode.BorderBlock.OverallOffsetX.LogicalPixels + minWidthInlogicalPixels,
								tableCellLayoutNode.BorderBlock.OverallOffsetX.LogicalPixels + maxWidthInLogicalPixels,
								tableCellLayoutNode.BorderBlock.OverallOffsetY.LogicalPixels - documentView.VerticalViewOffset + minWidthInlogicalPixels,
								maxWidthInLogicalPixels);
						}
						else
						{
							// With every bound at zero, the clamping in OnMouseMove pins the
							// indicator at 0 on every move, because Math.Max(0, Math.Min(0, x)) is
							// 0.
							this._currentResizeConstraint = new ViewSelectionManager.ResizeConstraint(0.0, 0.0, 0.0, 0.0);
						}
					}

					break;
				#endregion // TableGridline
				#region TableResize
				case RichTextHitTestResultArea.TableResize:
					if (!this.RichTextEditor.IsReadOnlyResolved == true)
					{
						// Setup the mouse activity type
						this.CurrentMouseActivityType = MouseActivityType.ResizeRectangle;

						// Setup resize indicator
						documentView.RectangleResizeIndicatorIsVisible = true;

						TableLayoutNode tableLayoutNode = hitTestInfo.TableLayoutNode;

						if (tableLayoutNode != null)
						{
							Rect? rect = tableLayoutNode.OverallRect;

							if (rect.HasValue)
							{
								Rect tableRect = tableLayoutNode.OverallRect.Value;
								// The table rect is converted to text-area coordinates by
								// subtracting VerticalViewOffset. It is kept in
								// _mouseDownResizeRect so each move can size the indicator from
								// the same origin.
								documentView.RectangleResizeIndicatorRect = this._mouseDownResizeRect = new Rect(
									tableRect.Left, 
									tableRect.Top - documentView.VerticalViewOffset, 
									tableRect.Width, 
									tableRect.Height);

								double minWidthInLogicalPixels = tableLayoutNode.GetTableMinWidth().LogicalPixels;
								double maxWidthInLogicalPixels = Double.MaxValue;

								double minHeightInLogicalPixels = tableLayoutNode.GetTableMinHeight().LogicalPixels;
								double maxHeightInLogicalPixels = Double.MaxValue;

								// Setup the min and max constaints for the resize.
								this._currentResizeConstraint = new ViewSelectionManager.ResizeConstraint(
									tableLayoutNode.OverallOffsetX.LogicalPixels + minWidthInLogicalPixels,
									tableLayoutNode.OverallOffsetX.LogicalPixels + maxWidthInLogicalPixels,
									tableLayoutNode.OverallOffsetY.LogicalPixels - documentView.VerticalViewOffset + minHeightInLogicalPixels,
									maxHeightInLogicalPixels);

								this.RichTextEditor.Cursor = Cursors.SizeNWSE;

								// This break leaves the whole switch, skipping the all-zero
								// constraint that applies when the table has no layout node or no
								// overall rect.
								break;
							}
						}

						this._currentResizeConstraint = new ViewSelectionManager.ResizeConstraint(0.0, 0.0, 0.0, 0.0);
					}
					break;
				#endregion // TableResize

				#region TableColumn
				case RichTextHitTestResultArea.TableColumn:
					{
						// Set the mouse activity type
						this.CurrentMouseActivityType = MouseActivityType.SelectTableColumn;

						// Ctrl or Shift extends only when the previous mouse down was also a
						// column selection. Ctrl adds this column. Shift adds every column from
						// the anchor to this one.
						if (_lastMouseActivityType == MouseActivityType.SelectTableColumn &&
							(isControlPressed || isShiftPressed))
						{
							// add the rest of the cells in this column to the selection hierarchy
							if (isControlPressed)
								selection.AddColumnCellsToSelectionHelper(hitTestInfo.TableCellLayoutNode, hitTestInfo.TableNode, false, false);
							else
							{
								// if another cell was selected, select a whole column as well, but extend the selection from the anchor cell
								if (_selectTableColumnAnchorHitTestInfo.TableNode != hitTestInfo.TableNode)
									break;

								int startColumn = _selectTableColumnAnchorHitTestInfo.TableCellLayoutNode.Column;
								int endColumn = hitTestInfo.TableCellLayoutNode.Column;
								if (startColumn == endColumn)
									break;
								NormalizedStartEnd normalizedStartEnd = new NormalizedStartEnd(startColumn, endColumn);
								// Cells are added in reverse order when the clicked column lies
								// left of the anchor, for example anchor 4 and click 1.
								bool reverseOrder = endColumn < startColumn;

								selection.AddCellsToSelectionHelper(hitTestInfo.TableNode.GetCellsInColumns(normalizedStartEnd.Start, normalizedStartEnd.Count, true), reverseOrder,
									true);
							}
						}
						else
						{
							// A plain column click records itself as the anchor for later
							// Shift+clicks.
							if (_lastMouseActivityType != MouseActivityType.SelectTableColumn || (!isControlPressed && !isShiftPressed))
								_selectTableColumnAnchorHitTestInfo = hitTestInfo.Clone();
						
							TableCellNode[] cells = selection.AddColumnCellsToSelectionHelper(hitTestInfo.TableCellLayoutNode, hitTestInfo.TableNode, false, true).ToArray<TableCellNode>();
							// The first cell of the column becomes the reference offset for later
							// extension.
							selection.SelectionStartReferenceOffset = cells[0].GetDocumentOffset();
						}
						
						break;
					}

				case RichTextHitTestResultArea.TableRow:
					{
						// Set the mouse activity type
						this.CurrentMouseActivityType = MouseActivityType.SelectTableRow;

						if (_lastMouseActivityType == MouseActivityType.SelectTableRow &&
							(isControlPressed || isShiftPressed))
						{
							// add the rest of the cells in this row to the selection hierarchy
							if (isControlPressed)
								selection.AddRowCellsToSelectionHelper(hitTestInfo.TableRowLayoutNode, hitTestInfo.TableNode, false, false);
							else
							{
								// A Shift+click in a different table, or on the anchor row,
								// changes nothing.
								if (_selectTableRowAnchorHitTestInfo.TableNode != hitTestInfo.TableNode)
									break;

								int startRow = _selectTableRowAnchorHitTestInfo.TableRowLayoutNode.Row;
								int endRow = hitTestInfo.TableRowLayoutNode.Row;
								if (startRow == endRow)
									break;
								NormalizedStartEnd normalizedStartEnd = new NormalizedStartEnd(startRow, endRow);
								bool reverseOrder = endRow < startRow;

								selection.AddCellsToSelectionHelper(hitTestInfo.TableNode.GetCellsInRows(normalizedStartEnd.Start, normalizedStartEnd.Count, true), reverseOrder,
									true);
							}
						}
						else
						{
							if (_lastMouseActivityType != MouseActivityType.SelectTableRow || (!isControlPressed && !isShiftPressed))
								this._selectTableRowAnchorHitTestInfo = hitTestInfo.Clone();
						
							// Use AddRowCellsToSelectionHelper so that the new selection is treated as a row selection.
							selection.AddRowCellsToSelectionHelper( hitTestInfo.TableRowLayoutNode, hitTestInfo.TableNode, false, true );
							selection.SelectionStartReferenceOffset = hitTestInfo.TableRowLayoutNode.DocumentNode.GetDocumentOffset();
						}

						break;
					}
				#endregion // TableColumn
				#region TableCell
				case RichTextHitTestResultArea.TableCell:
					{
						// Set the mouse activity type
						this.CurrentMouseActivityType = MouseActivityType.SelectTableCell;

                        if (_lastMouseActivityType == MouseActivityType.SelectTableCell &&
                            (isControlPressed || isShiftPressed))
                        {
							if (isControlPressed)
								// add the cell to the selection hierarchy
								selection.AddCellsToSelectionHelper(new TableCellNode[] { hitTestInfo.TableCellNode }, false, false);
							else
							{
								if (this._selectTableCellAnchorHitTestInfo.TableNode != hitTestInfo.TableNode)
									break;

								NormalizedStartEnd columnNormalizedStartEnd = new NormalizedStartEnd(_selectTableCellAnchorHitTestInfo.TableCellLayoutNode.Column, hitTestInfo.TableCellLayoutNode.Column);
								NormalizedStartEnd rowNormalizedStartEnd = new NormalizedStartEnd(_selectTableCellAnchorHitTestInfo.TableCellLayoutNode.Row, hitTestInfo.TableCellLayoutNode.Row);
								// compare document offsets of the first cell encountered and the last cell encountered to see if we are selecting backwards
								bool selectListedCellsInReverse = hitTestInfo.GetDocumentOffset() < this._selectTableCellAnchorHitTestInfo.GetDocumentOffset();
								selection.AddCellsToSelectionFromRectangularArea(
									rowNormalizedStartEnd.Start, rowNormalizedStartEnd.Count, 
									columnNormalizedStartEnd.Start, columnNormalizedStartEnd.Count,
									_selectTableCellAnchorHitTestInfo.TableNode, selectListedCellsInReverse, true, true);
							}
                        }
                        else
                        {
							if (_lastMouseActivityType != MouseActivityType.SelectTableCell || (!isControlPressed && !isShiftPressed))
								_selectTableCellAnchorHitTestInfo = hitTestInfo.Clone();

							TableCellNode[] cells = new TableCellNode[] { hitTestInfo.TableCellNode };
							selection.AddCellsToSelectionHelper(cells, false, true);
							selection.SelectionStartReferenceOffset = cells[0].GetDocumentOffset();
						}						

						break;
					}
				#endregion // TableCell
				#region ListIndicator
				case RichTextHitTestResultArea.BulletArea:
					this.CurrentMouseActivityType = MouseActivityType.SelectBullet;

					// pass in the flow absolute layout point
					selection.SelectListIndicatorAtPoint(documentView.LayoutPointFromTextAreaPoint(hitTestInfo.TextAreaPoint));
					break;
				#endregion // ListIndicator
				#region Default
				// Any other hit area uses the regular text selection path.
				default:
				{
					// Performing default selection logic
					this.PerformDefaultMouseDownSelectionLogic(hitTestInfo, selection, documentView);
					break;
				} 
				#endregion // Default
			}

			// This must stay after the switch. The selection changes made while handling the click
			// itself set _selectionChangedSinceMouseDown through OnSelectionPropertyChanged.
			// Resetting it here means only changes made later, during a drag, cancel a pending
			// Ctrl+click on a hyperlink.
			this._selectionChangedSinceMouseDown = false;
			documentView.KeyboardHandler.ResetCachedCharacterSettingsFromLastBackspace();

		}
		#endregion // ProcessMouseDownPoint

		#region RaiseSelectionChangedEvents
		internal void RaiseSelectionChangedEvents()
		{
			RichDocumentView documentView = this.DocumentView;
			// Only a change in Start or End raises the events. The snapshot and the caret
			// visibility are refreshed either way.
			if (this._lastEventSelectionRange != null &&
				(this.Selection.Range.Start != this._lastEventSelectionRange.Start ||
				this.Selection.Range.End != this._lastEventSelectionRange.End))
			{
				documentView.RaiseSelectionChanged(new RichTextSelectionChangedEventArgs(documentView));
				this.RichTextEditor.RaiseSelectionChanged(new RichTextSelectionChangedEventArgs(documentView));
			}

			// Ensure caret visibility state
			//
			documentView.Caret.UpdateVisibility();

			// A clone is kept so later changes to the live range do not alter the comparison
			// baseline.
			this._lastEventSelectionRange = this.Selection.Range.Clone();
		}
		#endregion // RaiseSelectionChangedEvents

		#region SelectPageDown
		internal void SelectPageDown()
		{
			this.MovePageUpDownHelper(false, true, false);
		}
		#endregion // SelectPageDown

		#region SelectPageUp
		internal void SelectPageUp()
		{
			this.MovePageUpDownHelper(true, true, false);
		}
		#endregion // SelectPageUp

		#region SelectToBottomOfPage
		internal void SelectToBottomOfPage()
		{
			this.MovePageUpDownHelper(false, true, true);
		}
		#endregion // SelectToBottomOfPage

		#region SelectToTopOfPage
		internal void SelectToTopOfPage()
		{
			this.MovePageUpDownHelper(true, true, true);
		}
		#endregion // SelectToTopOfPage

		#region UpdateSelectionWithCaretLocation
		internal void UpdateSelectionWithCaretLocation()
		{
			int caretOffset = this.DocumentView.Caret.DocumentOffset.Offset;
			this.Selection.SetRange(caretOffset, caretOffset);
		} 
		#endregion // UpdateSelectionWithCaretLocation

		#endregion Public Methods

		#region Private Methods

		#region ClearTableSelectionAnchorHitTestInfos
		private void ClearTableSelectionAnchorHitTestInfos(RichTextHitTestResultArea currentHitTestArea)
		{
			switch (currentHitTestArea)
			{
				case RichTextHitTestResultArea.TableColumn:
					this._selectTableCellAnchorHitTestInfo = null;
					this._selectTableRowAnchorHitTestInfo = null;
					break;
				case RichTextHitTestResultArea.TableRow:
					this._selectTableCellAnchorHitTestInfo = null;
					this._selectTableColumnAnchorHitTestInfo = null;
					break;
				case RichTextHitTestResultArea.TableCell:
					this._selectTableColumnAnchorHitTestInfo = null;
					this._selectTableRowAnchorHitTestInfo = null;
					break;
				default:
					this._selectTableColumnAnchorHitTestInfo = null;
					this._selectTableRowAnchorHitTestInfo = null;
					this._selectTableCellAnchorHitTestInfo = null;
					break;
			}
		}
		#endregion // ClearTableSelectionAnchorHitTestInfos

		#region ClearMouseDownHitTestInfo
		private void ClearMouseDownHitTestInfo()
		{
			this._currentMouseDownHitTestInfo = null;
		}
		#endregion // ClearMouseDownHitTestInfo

		#region ClearMouseMoveHitTestInfo
		private void ClearMouseMoveHitTestInfo()
		{
			this._currentMouseMoveHitTestInfo = null;
		}
		#endregion // ClearMouseMoveHitTestInfo

		#region ClearMouseUpHitTestInfo
		private void ClearMouseUpHitTestInfo()
		{
			this._currentMouseUpHitTestInfo = null;
		}
		#endregion // ClearMouseUpHitTestInfo

		#region GetPixelsToScrollFromDistance
		// Returns increments in number of pixels to scroll the text area by based on the distance
		// from the edge of the TextArea where the text selection got dragged outside.
		private int GetPixelsToScrollFromDistance(double distance)
		{
			// Distance is measured in pixels beyond the text area edge. Under 30 gives 10, under
			// 50 gives 20, under 70 gives 40, under 100 gives 80, and 100 or more gives 160.
			if (distance < 30)
				return 10;
			if (distance < 50)
				return 20;
			if (distance < 70)
				return 40;
			if (distance < 100)
				return 80;
			return 160;
		}
		#endregion // GetPixelsToScrollFromDistance

		#region GetVerticalResizeEdgeOffset
		private double GetVerticalResizeEdgeOffset(RichTextHitTestInfo hitTestInfo)
		{
			// Walk up to the block whose parent is the table row.
			//
			var element = hitTestInfo.TableCellLayoutNode as ILayoutBlock;

			// Walk up from the cell's layout node to the block whose parent is the table row. If
			// no such block exists, or it has no border rect, the offset is 0.
			while (element != null && !(element.ParentBlock is TableRowLayoutNode))
			{
				element = element.ParentBlock;
			}

			if (element != null && element.BorderRect != null)
				return element.BorderRect.Value.Right - hitTestInfo.TextAreaPoint.X - 1;

			return 0;
		} 
		#endregion // GetVerticalResizeEdgeOffset

		#region InvokeUri
		[SecuritySafeCritical]
		private void InvokeUri(HyperlinkExecutingEventArgs args)
		{
			try
			{
				InvokeUriImpl(args);
			}
			catch (Exception ex)
			{
				// A failure to launch the link is reported to the user instead of being thrown.
				RichTextEditorUtilities.DisplayErrorMessage(RichTextEditorUtilities.GetString("MSG_Title_ExceptionWhileExecutingHyperlink"),
						RichTextEditorUtilities.GetString("MSG_Body_ExceptionWhileExecutingHyperlink", ex.Message, args.Uri));
				return;
			}
		}
		#endregion // InvokeUri

		#region InvokeUriImpl

		[SecurityCritical]
		private static void InvokeUriImpl(HyperlinkExecutingEventArgs args)
		{
			// A working directory is passed only when the handler supplied one.
			if (String.IsNullOrEmpty(args.WorkingDirectory))
				System.Diagnostics.Process.Start(args.Uri);
			else
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(args.Uri) { WorkingDirectory = args.WorkingDirectory });
		} 
		#endregion // InvokeUriImpl

		#region MovePageUpDownHelper

		// handle PageUp/Down keys
		private void MovePageUpDownHelper(bool up, bool select, bool restrictToCurrentView)
		{
			#region Setup

			// At least one visible line is required because lines[0] and lines[Length − 1] are
			// indexed below.
			if (this.DocumentView == null || this.DocumentView.Document == null || this.DocumentView.VisibleLinesInMiddleLayerCount < 1)
				return;

			RichDocumentView documentView = this.DocumentView;
			Selection selection = this.Selection;

			Caret caret = documentView.Caret;
			bool moveView = false;
			Rect viewRect = Rect.Empty;
			LineElementProxy firstVisibileLineElement = null;

			LineElementProxy[] lines = documentView.GetVisibleLinesInTextLayerAsArray(); 
			#endregion //Setup

			if (up)
			{
				#region Move Up
				// Option to restrict page moves to the first or last line in the current view
				if (restrictToCurrentView)
				{
					// if we are on the first line in view return
					if ((int)caret.DocumentOffset == documentView.FirstVisibleDocumentOffset)
						return;
				}

				firstVisibileLineElement = lines[0];

				if (firstVisibileLineElement == null)
					return;

				viewRect = firstVisibileLineElement.BoundsInTextAreaCoordinates;
				// The view scrolls only when the document's first (or, going down, last) line is
				// not already in view. Otherwise the caret moves within the current view.
				moveView = !documentView.IsFirstDocumentLineInView;
				#endregion //Move Up
			}
			else
			{
				#region Move Down
				// Option to restrict page moves to the first or last line in the current view
				if (restrictToCurrentView)
				{
					// if we are on the last line in view return
					if ((int)caret.DocumentOffset == documentView.LastVisibleDocumentOffset)
						return;
				}

				firstVisibileLineElement = lines[lines.Length - 1];

				if (firstVisibileLineElement == null)
					return; 

				viewRect = firstVisibileLineElement.BoundsInTextAreaCoordinates;

				moveView = !documentView.IsLastDocumentLineInView;
				#endregion //Move Down
			}

			if (!moveView)
			{
				#region Move Within View

				// Account for the scenario where the caret is already at the left or right of the line.
				PageMoveCaretPositionOption pageMoveCaretPositionOption = PageMoveCaretPositionOption.PositionCaretAtPreferredOffsetX;

				// If the caret is already on the boundary line, a page move inside the view goes
				// to that line's start (up) or end (down) instead of the preferred X.
				if (up && viewRect.Contains(caret.PixelLocation))
					pageMoveCaretPositionOption = PageMoveCaretPositionOption.PositionCaretAtZeroOffsetX;
				else if (!up && viewRect.Contains(caret.PixelLocation))
					pageMoveCaretPositionOption = PageMoveCaretPositionOption.PositionCaretAtMaxOffsetX;

				int charOffset = 0;

				switch (pageMoveCaretPositionOption)
				{
					case PageMoveCaretPositionOption.PositionCaretAtPreferredOffsetX:
						int? charDocOffset = documentView.DocumentOffsetFromTextAreaPoint(new Point(
							caret.PreferredCaretOffsetX, firstVisibileLineElement.TextAreaOffsetY), false, false);
						
						if (charDocOffset.HasValue)
							charOffset = charDocOffset.Value;
						break;

					case PageMoveCaretPositionOption.PositionCaretAtZeroOffsetX:
						charOffset = firstVisibileLineElement.GetLineStartDocumentOffset(false, false);
						break;

					case PageMoveCaretPositionOption.PositionCaretAtMaxOffsetX:
						charOffset = firstVisibileLineElement.GetLineEndDocumentOffset(false, false);
						break;
				}

				if (select)
					selection.SetSelectionEndUsingSelectionAnchor(charOffset);
				else
					caret.SetDocumentOffset(charOffset);

				documentView.EnsureLineContainingOffsetIsFullyInView(charOffset);
				#endregion //Move Within View
			}
			else
			{
				#region Scroll View and Move
				// Cache off where the caret was in the textarea before we scroll so that we can move to
				// the same spot in new view if all the lines are fully visible.
				Point oldCaretTextAreaPoint = new Point(caret.PreferredCaretOffsetX, caret.PixelLocation.Y);

				// move the caret to the new view (after we scroll it)
				if (up)
					documentView.ScrollManager.ScrollPageUp();
				else
					documentView.ScrollManager.ScrollPageDown();

				// The caret's new position depends on layout after the scroll, so it is set in a
				// handler that runs once and then detaches itself.
				EventHandler<RichDocumentViewLayoutChangedEventArgs> layoutChanged = null;
				layoutChanged = (object sender, RichDocumentViewLayoutChangedEventArgs args) =>
				{
					bool isFirstLineVisible = false;
					LineElementProxy visibleLine = null;

					// if on down move, select the first line and see if it's the last line
					if (!up)
						isFirstLineVisible = documentView.GetIsLastVisibleLineTheLastDocumentLine(out visibleLine);
					// otherwise, the first line should be the first document line if this is the top
					else
						isFirstLineVisible = documentView.GetIsFirstVisibleLineTheFirstDocumentLine(out visibleLine);

					int? documentOffset = null;

					// Once the scroll reaches the document's last or first line, the caret goes to
					// that line's end or start. Otherwise it returns to the same text-area point
					// it had before the scroll.
					if (isFirstLineVisible && visibleLine != null)
					{
						if (!up)
							documentOffset = visibleLine.GetLineEndDocumentOffset(false, false);
						else
							documentOffset = visibleLine.GetLineStartDocumentOffset(false, false);
					}
					else
					{
						documentOffset = documentView.DocumentOffsetFromTextAreaPoint(oldCaretTextAreaPoint, false, false);
					}

					if (documentOffset.HasValue)
					{
						if (select)
							selection.SetSelectionEndUsingSelectionAnchor(documentOffset.Value);
						else if (documentOffset.HasValue)
							caret.SetDocumentOffset(documentOffset.Value);

						documentView.EnsureLineContainingOffsetIsFullyInView(documentOffset.Value);
						documentView.VerifyCaretIsInViewAfterNextLayout();
					}

					documentView.LayoutChanged -= layoutChanged;
				};

				documentView.LayoutChanged += layoutChanged; 
				#endregion //Scroll View and Move
			}
		} 
		#endregion // MovePageUpDownHelper

		#region OnSelectionPropertyChanged
		private void OnSelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				#region Start
				case "Start":
					// When the selection is inverted, the caret must be positioned at the start
					// since selection's end is the start of the selection.
					if (this.Selection.IsSelectionInverted)
						this.DocumentView.Caret.SetDocumentOffset(this.Selection.Start, false, true);

					this.RaisePropertyChanged(e.PropertyName);
					break;
				#endregion // Start

				#region End
				case "End":
					// Otherwise update the caret's position to the end.
					if (!this.Selection.IsSelectionInverted)
						this.DocumentView.Caret.SetDocumentOffset(this.Selection.End, false, true);

					this.RaisePropertyChanged(e.PropertyName);
					break;
				#endregion // End
				#region Length
				case "Length":
					this.RaisePropertyChanged(e.PropertyName);
					break;
				#endregion // Length
				#region Range
				case "Range":
					// Determine if we need to raise the selection changed events
					this.RaiseSelectionChangedEvents();
					this.RaisePropertyChanged(e.PropertyName);
					break;
				#endregion // Range
				#region ListIndicatorSelections
				case "ListIndicatorSelections":
					this.RaisePropertyChanged(e.PropertyName);
					break; 
				#endregion //ListIndicatorSelections
				#region CharacterSettings
				case "CharacterSettings":
					this.RaisePropertyChanged(e.PropertyName);
					break; 
				#endregion // CharacterSettings
			} // switch (property)

			this.UpdateCommandsStatus();

			// Set the flag
			this._selectionChangedSinceMouseDown = true;
			
		} 
		#endregion // OnSelectionPropertyChanged

		#region OnAutoScrollTimerTick
		private void OnAutoScrollTimerTick(object sender, EventArgs e)
		{
			int pixelsToScroll = 1;

			RichDocumentView documentView = this.DocumentView;
			RichDocumentViewTextArea textArea = documentView.Presenter.TextArea;
			Selection selection = this.Selection;

			Point currentMouseMovePointInTextAreaCoordinates = this.CurrentMouseMoveHitTestInfo.TextAreaPoint;
			bool mouseAboveTextArea = textArea.IsPointAbove(currentMouseMovePointInTextAreaCoordinates);
			bool mouseBelowTextArea = textArea.IsPointBelow(currentMouseMovePointInTextAreaCoordinates);
			bool mouseLeftOfTextArea = textArea.IsPointLeft(currentMouseMovePointInTextAreaCoordinates);
			bool mouseRightOfTextArea = textArea.IsPointRight(currentMouseMovePointInTextAreaCoordinates);
			double pixelsScrolledLeft = 0.0;
			double pixelsScrolledRight = 0.0;
			

			if (mouseAboveTextArea)
			{
				// Auto-scroll upwards. Scroll up by an increasing number of pixels based on how
				// far outside th TextArea the mouse is.
				pixelsToScroll = this.GetPixelsToScrollFromDistance(Math.Abs(currentMouseMovePointInTextAreaCoordinates.Y));
				documentView.ScrollManager.ScrollUp(pixelsToScroll);
			}
			else if (mouseBelowTextArea)
			{
				// Auto-scroll downwards. Scroll down by an increasing number of pixels based on how
				// far ouside the TextArea the mouse is.
				pixelsToScroll = this.GetPixelsToScrollFromDistance(currentMouseMovePointInTextAreaCoordinates.Y - textArea.ActualHeight);
				documentView.ScrollManager.ScrollDown(pixelsToScroll);
			}
			
			// Determine how far we have to scroll right/left based on where the mouse is  and by which way we expect
			// the selection to be going.
			//
			if (mouseLeftOfTextArea)
			{
				// The horizontal step is three times the distance past the left edge. For example,
				// an adjusted X of −10 scrolls 30 pixels, and the end offset is then looked up 30
				// pixels further left.
				pixelsScrolledLeft = 3.0 * Math.Abs(textArea.AdjustTextAreaPointForHorizontalViewOffset(currentMouseMovePointInTextAreaCoordinates).X);
				documentView.ScrollManager.ScrollLeft(pixelsScrolledLeft);

				int? endOffset = documentView.DocumentOffsetFromTextAreaPoint(new Point(
					currentMouseMovePointInTextAreaCoordinates.X - pixelsScrolledLeft, currentMouseMovePointInTextAreaCoordinates.Y), false, false);

				// Update the selection only if the offset differs from the current end of the selection,
				// which is the start when the selection is inverted.
				//
				if (endOffset.HasValue)
				{
					// The moving end is Start when the selection is inverted, so that is the value
					// to compare against.
					int selectionEnd = selection.IsSelectionInverted ? selection.Start : selection.End;
					if (endOffset.Value != selectionEnd)
					{
						selection.SetSelectionEndUsingSelectionAnchor(endOffset.Value);
                        // The argument is true only when an anchor exists and lies at or after the
                        // new end.
                        selection.ExtendSelectionToIncludeEntireLineIfNecessary(selection.SelectionAnchorOffset.GetValueOrDefault() >= endOffset.Value && selection.SelectionAnchorOffset.HasValue);
                    }
				}
			}
			else if (mouseRightOfTextArea)
			{
				LineElementProxy lineElement = documentView.LineFromTextAreaOffsetY(currentMouseMovePointInTextAreaCoordinates.Y);

				if (lineElement != null)
				{
					// scroll right by increasing number of pixels based on where the mouse is
					// only if there is more to the line to scroll
					double delta = lineElement.OverallWidth - textArea.ActualWidth;
					// Scroll right only while the line is wider than the area and not yet scrolled
					// to its end. For example, a 900 pixel line in a 600 pixel area allows
					// scrolling while HorizontalViewOffset is below 300.
					if (delta > 0 && documentView.HorizontalViewOffset < delta)
					{
						pixelsScrolledRight = 3.0 * (textArea.AdjustTextAreaPointForHorizontalViewOffset(currentMouseMovePointInTextAreaCoordinates).X - textArea.ActualWidth);
						documentView.ScrollManager.ScrollRight(pixelsScrolledRight);

						// Also update the selection's end offset if we are selecting.
						//
						int? endOffset = documentView.DocumentOffsetFromTextAreaPoint(new Point(
							currentMouseMovePointInTextAreaCoordinates.X + pixelsScrolledRight, currentMouseMovePointInTextAreaCoordinates.Y), false, false);

						if (endOffset.HasValue)
							selection.SetSelectionEndUsingSelectionAnchor(endOffset.Value);
					}
				}
			}

			// If we haven't reached the last line in the document we need to also set the end to 
			// end of the last line when it come in view.
			//
			EventHandler<RichDocumentViewLayoutChangedEventArgs> layoutChanged = null;
			// This handler runs once and then removes itself. Each tick that scrolls vertically
			// adds a new one. After layout it moves the end to the top edge, or to the last
			// visible line, but only while the drag and the timer are still active.
			layoutChanged = (object s, RichDocumentViewLayoutChangedEventArgs args) =>
			{
				// Only auto-set end if the selection is still being dragged.
				//
				if (this.AutoScrollTimer.IsEnabled == true &&
					this._isMouseDown == true)
				{
					LineElementProxy[] proxies = this.DocumentView.GetVisibleLinesInTextLayerAsArray();

					if (mouseAboveTextArea)
					{
						int? offset = this.DocumentView.DocumentOffsetFromTextAreaPoint(new Point(
							currentMouseMovePointInTextAreaCoordinates.X, 0), false, false);

						if (offset.HasValue)
							selection.SetSelectionEndUsingSelectionAnchor(offset.Value);
					}
					else if (mouseBelowTextArea)
					{
						int? offset = this.DocumentView.DocumentOffsetFromTextAreaPoint(new Point(
							currentMouseMovePointInTextAreaCoordinates.X, proxies[proxies.Length - 1].TextAreaOffsetY), false, false);

						if (offset.HasValue)
							selection.SetSelectionEndUsingSelectionAnchor(offset.Value);
					}
				}
				this.DocumentView.LayoutChanged -= layoutChanged;
			};
			if (mouseAboveTextArea || mouseBelowTextArea)
			{
				documentView.LayoutChanged += layoutChanged;
			}
		}
		#endregion // OnAutoScrollTimerTick

		#region PerformDefaultMouseDownSelectionLogic
		private void PerformDefaultMouseDownSelectionLogic(RichTextHitTestInfo currentMouseDownHitTestInfo, Selection selection, RichDocumentView documentView)
		{
			// Select inside the table cell when the hit falls within a cell's content,
			// otherwise perform a regular selection.
			// 
			if ((currentMouseDownHitTestInfo.HitTestArea == RichTextHitTestResultArea.BelowTextElements ||
				currentMouseDownHitTestInfo.HitTestArea == RichTextHitTestResultArea.Hyperlink) &&
				currentMouseDownHitTestInfo.TableCellNode != null)
			{
				// A hit below text, or on a hyperlink, inside a cell starts an inside-cell
				// selection. Any other hit starts a regular selection.
				this.CurrentMouseActivityType = MouseActivityType.SelectInsideTableCell;
			}
			else
			{
				this.CurrentMouseActivityType = MouseActivityType.Select;
			}

			// Clear the list number selections since we are about to update the selection.
			selection.ClearSelectedCellsAndRows();

			// Selection start and end. If Shift key is not pressed then we have to move both.
			int? docOffset = documentView.DocumentOffsetFromTextAreaPoint(
				currentMouseDownHitTestInfo.TextAreaPoint, false, false);

			if (docOffset != null)
			{
				// Cache the anchor point for subsequent selection
				selection.SelectionStartReferenceOffset = docOffset.Value;

				if (this.IsMultiSelectActive)
				{
					this.CurrentMouseActivityType = MouseActivityType.MultiSelect;
					selection.StartMultiSelection(docOffset.Value);
				}
				else
					selection.SetRange((int)docOffset, (int)docOffset);
			}
		} 
		#endregion // PerformDefaultMouseDownSelectionLogic

		#region ProcessMouseDownForHyperlink
		private void ProcessMouseDownForHyperlink(RichTextHitTestResult hitTestResult, MouseEventArgs e)
		{
			this.DocumentView.SetCursor(hitTestResult.Area, e);

			bool isControlPressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);

			// Only execute the link if they clicked the left mouse button and the Control modifier key
			if (isControlPressed == true)
				if (hitTestResult.Area == RichTextHitTestResultArea.Hyperlink)
					this._mouseDownHyperlinkNode = hitTestResult.LayoutNode.DocumentNode as HyperlinkNode;

			// Close the tooltip if it is already open
			this.HyperlinkToolTip.IsOpen = false;
		}
		#endregion // ProcessMouseDownForHyperlink

		#region ProcessMouseMoveForHyperlink
		private void ProcessMouseMoveForHyperlink(RichTextHitTestResult hitTestResult, MouseEventArgs e)
		{
			#region MouseMove

			#region Regular Mouse Move
			if (this._isMouseDown == false)
			{
				if (hitTestResult.Area == RichTextHitTestResultArea.Hyperlink)
				{
					HyperlinkLayoutNode hyperlinkLayoutNode = hitTestResult.LayoutNode as HyperlinkLayoutNode;

					if (hyperlinkLayoutNode != null)
					{
						HyperlinkNode hyperlinkNode = hyperlinkLayoutNode.DocumentNode as HyperlinkNode;
						// open a tooltip
						this._hyperlinkToolTipPresenter = null;
						this.HyperlinkToolTipPresenter.ToolTipText = hyperlinkNode.TooltipResolved;
						this.HyperlinkToolTipPresenter.ToolTipPrompt = RichTextEditorUtilities.GetString("TT_HyperlinkPrompt");
						this.HyperlinkToolTip.Content = this.HyperlinkToolTipPresenter;
						this.HyperlinkToolTip.PlacementTarget = this.RichTextEditor;
						this.HyperlinkToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
						this.HyperlinkToolTip.IsOpen = true;
					}
				}
				else
				{
					this.HyperlinkToolTip.IsOpen = false;
				}
			} 
			#endregion // Regular Mouse Move
			#region Mouse Down
			else
			{
				// While we are drawing a selection, close the tooltip and clear the variable
				// saving the last mouse down node.
				this.HyperlinkToolTip.IsOpen = false;
				// A drag that changed the selection cancels the pending hyperlink launch.
				if (this._selectionChangedSinceMouseDown)
					this._mouseDownHyperlinkNode = null;
				
			} 
			#endregion // Mouse Down
			#endregion // MouseMove
		}

		#endregion // ProcessMouseMoveForHyperlink

		#region RaisePropertyChanged
		/// <summary>
		/// Raise the PropertyChanged event for a specific property name
		/// </summary>
		/// <param name="propertyName">The name of the property that changed</param>
		private void RaisePropertyChanged(string propertyName)
		{
			// Raise the PropertyChanged event notification
			if (null != this.PropertyChanged)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion // RaisePropertyChanged

		#region SelectionActivityTypeFromMouseActivityType

		/// <summary>
		/// Types without a selection counterpart map to None: None, the resize types,
		/// ResizeRectangle and Drag.
		/// </summary>
		private SelectionActivityType SelectionActivityTypeFromMouseActivityType(MouseActivityType mouseActivityType)
		{
			switch (mouseActivityType)
			{
				case MouseActivityType.None:
					break;

				case MouseActivityType.Select:
					return SelectionActivityType.Select;

				case MouseActivityType.MultiSelect:
					return SelectionActivityType.MultiSelect;

				case MouseActivityType.SelectInsideTableCell:
					return SelectionActivityType.SelectInsideTableCell;

				case MouseActivityType.SelectTableCell:
					return SelectionActivityType.SelectTableCell;

				case MouseActivityType.SelectTableColumn:
					return SelectionActivityType.SelectTableColumn;

				case MouseActivityType.SelectTableRow:
					return SelectionActivityType.SelectTableRow;

				case MouseActivityType.SelectBullet:
					return SelectionActivityType.SelectBullet;

				case MouseActivityType.ResizeVerticalEdge:
					break;

				case MouseActivityType.ResizeHorizontalEdge:
					break;
				case MouseActivityType.Drag:
					break;
			}

			return SelectionActivityType.None;
		}
		#endregion // SelectionActivityTypeFromMouseActivityType

		#region UpdateCommandsStatus
		// Tells the XamRichTextEditor to update the Can execute and checked state of all commands.
		// This is called whenever a property of the selection changes.
		private void UpdateCommandsStatus()
		{
			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
		} 
		#endregion // UpdateCommandsStatus

		#endregion // Private Methods
		#endregion Methods

		#region ResizeConstraint struct
		/// <summary>
		/// These are the bounds applied to the resize indicators on each mouse move.
		/// </summary>
		private struct ResizeConstraint
		{
			internal double MinX;
			internal double MaxX;
			internal double MinY;
			internal double MaxY;

			internal ResizeConstraint(double minX, double maxX, double minY, double maxY)
			{
				this.MinX = minX;
				this.MaxX = maxX;
				this.MinY = minY;
				this.MaxY = maxY;
			}
		} 
		#endregion // ResizeConstraint struct
	}
}
