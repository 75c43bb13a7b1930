using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Windows.Ime;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Presents one <see cref="RichDocumentView"/>: hosts the view's text area, margins and scroll bars, and passes the keyboard,
	/// text, IME and mouse wheel input it receives on to the view.
	/// </summary>
	[TemplatePart(Name = RichDocumentViewPresenter.TextAreaHostGridPartName, Type = typeof(Grid))]
	[TemplatePart(Name = RichDocumentViewPresenter.HorizontalScrollBarPartName, Type = typeof(ScrollBar))]
	[TemplatePart(Name = RichDocumentViewPresenter.VerticalScrollBarPartName, Type = typeof(ScrollBar))]
	[TemplatePart(Name = RichDocumentViewPresenter.MarginsPanelPartName, Type = typeof(DockPanel))]
	public class RichDocumentViewPresenter : Control, IImeEditor
	{
		#region Constants

		private const string TextAreaHostGridPartName = "TextAreaHostGrid"; // do not localize...
		private const string HorizontalScrollBarPartName = "HorizontalScrollBar"; // do not localize...
		private const string VerticalScrollBarPartName = "VerticalScrollBar"; // do not localize...
		private const string MarginsPanelPartName = "MarginsPanel"; // do not localize...
		private const double DefaultWheelLineHeight = 16.0;

		#endregion //Constants

		#region Member Variables

		private static int s_lastDebugId;

		private readonly int _debugId;
		private readonly ScaleTransform _zoomTransform = new ScaleTransform(1.0, 1.0);
		private RichDocumentViewTextArea _textArea;
		private Grid _textAreaHostGrid;
		private ScrollBar _horizontalScrollBar;
		private ScrollBar _verticalScrollBar;
		private DockPanel _marginsPanel;
		private double _verticalScrollBarTopInset;
		private TextComposition _currentComposition;
		private Cursor _textAreaCursor;
		private bool _isFocusPending;
		private bool _isScrollBarUpdatePending;

		#endregion //Member Variables

		#region Dependency Properties

		// Follows the editor's ZoomLevel so that the scale of the text area host is updated when it changes.
		private static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel",
			typeof(double), typeof(RichDocumentViewPresenter),
			new PropertyMetadata(1.0, OnZoomLevelChanged));

		#endregion //Dependency Properties

		#region Constructor

		static RichDocumentViewPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RichDocumentViewPresenter), new FrameworkPropertyMetadata(typeof(RichDocumentViewPresenter)));
			FocusableProperty.OverrideMetadata(typeof(RichDocumentViewPresenter), new FrameworkPropertyMetadata(true));
			IsTabStopProperty.OverrideMetadata(typeof(RichDocumentViewPresenter), new FrameworkPropertyMetadata(false));
			FocusVisualStyleProperty.OverrideMetadata(typeof(RichDocumentViewPresenter), new FrameworkPropertyMetadata((object)null));
		}

		internal RichDocumentViewPresenter(RichDocumentView documentView)
		{
			if (documentView == null)
				throw new ArgumentNullException("documentView");

			this.DocumentView = documentView;
			_debugId = Interlocked.Increment(ref s_lastDebugId);

			TextCompositionManager.AddPreviewTextInputStartHandler(this, this.OnPreviewTextInputStart);

			this.SetBinding(ZoomLevelProperty, new Binding
			{
				Source = documentView.RichTextEditor,
				Path = new PropertyPath(XamRichTextEditor.ZoomLevelProperty),
				Mode = BindingMode.OneWay,
			});

			this.UpdateInputMethodState();
		}

		#endregion //Constructor

		#region Base Class Overrides

		#region OnApplyTemplate

		/// <summary>
		/// Puts the view's text area into the "TextAreaHostGrid" part, adds the view's margins and hands the scroll bar parts to the view's <see cref="ScrollManager"/>.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			this.RemoveAllMarginPresenters();

			if (_textAreaHostGrid != null)
			{
				_textAreaHostGrid.Children.Remove(this.TextArea);
				_textAreaHostGrid.ClearValue(FrameworkElement.LayoutTransformProperty);
			}

			_textAreaHostGrid = this.GetTemplateChild(TextAreaHostGridPartName) as Grid;
			if (_textAreaHostGrid == null)
				throw new InvalidOperationException(RichTextEditorUtilities.GetString(@"LE_MissingTemplatePart",
					TextAreaHostGridPartName,
					typeof(Grid).Name,
					typeof(RichDocumentViewPresenter).Name));

			_textAreaHostGrid.LayoutTransform = _zoomTransform;
			_textAreaHostGrid.Children.Add(this.TextArea);

			_marginsPanel = this.GetTemplateChild(MarginsPanelPartName) as DockPanel;
			this.EnsureMarginPresenters();

			ScrollManager scrollManager = this.DocumentView.ScrollManager;

			_horizontalScrollBar = this.GetTemplateChild(HorizontalScrollBarPartName) as ScrollBar;
			if (_horizontalScrollBar != null)
			{
				this.BindScrollBarVisibility(_horizontalScrollBar, "HorizontalScrollBarVisibility");
				scrollManager.HorizontalScrollBar = _horizontalScrollBar;
			}

			_verticalScrollBar = this.GetTemplateChild(VerticalScrollBarPartName) as ScrollBar;
			if (_verticalScrollBar != null)
			{
				this.BindScrollBarVisibility(_verticalScrollBar, "VerticalScrollBarVisibility");
				scrollManager.VerticalScrollBar = _verticalScrollBar;
				this.ApplyVerticalScrollBarTopInset();
			}

			this.ApplyZoomLevel();
		}

		#endregion //OnApplyTemplate

		#region OnKeyDown

		/// <summary>
		/// Passes the key to the view's keyboard handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.Handled)
				return;

			// A key that is not part of a composition means that a composition which never completed is over.
			if (e.Key != Key.ImeProcessed && e.Key != Key.DeadCharProcessed && e.Key != Key.System)
				this.EndImeComposition();

			this.DocumentView.KeyboardHandler.OnKeyDown(ref e);
		}

		#endregion //OnKeyDown

		#region OnKeyUp

		/// <summary>
		/// Passes the key to the view's keyboard handler.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			if (e.Handled)
				return;

			this.DocumentView.KeyboardHandler.OnKeyUp(ref e);
		}

		#endregion //OnKeyUp

		#region OnLostKeyboardFocus

		/// <summary>
		/// Ends the IME composition state when the keyboard focus leaves the presenter.
		/// </summary>
		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);

			if (e.OriginalSource == this)
				this.EndImeComposition();
		}

		#endregion //OnLostKeyboardFocus

		#region OnMouseLeftButtonUp

		/// <summary>
		/// While the presenter holds the mouse capture (taken by the view's selection manager on mouse down) the button
		/// release is raised on the presenter instead of the text area; passes it to the selection manager.
		/// </summary>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			if (!e.Handled && this.IsMouseCaptured && e.OriginalSource == this)
			{
				this.DocumentView.SelectionManager.OnMouseLeftButtonUp(e);
				e.Handled = true;
			}
		}

		#endregion //OnMouseLeftButtonUp

		#region OnMouseMove

		/// <summary>
		/// While the presenter holds the mouse capture the moves are raised on the presenter instead of the text area;
		/// passes them to the selection manager (drag selection, auto scroll, resize indicators).
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (!e.Handled && this.IsMouseCaptured && e.OriginalSource == this)
			{
				this.DocumentView.SelectionManager.OnMouseMove(e);
				e.Handled = true;
			}
		}

		#endregion //OnMouseMove

		#region OnMouseWheel

		/// <summary>
		/// Scrolls the view vertically. When the zoom modifier is pressed the event is left to the editor, which zooms.
		/// </summary>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);

			RichDocumentView documentView = this.DocumentView;
			if (e.Handled || e.Delta == 0 || documentView.Document == null || documentView.RichTextEditor.ShouldZoom())
				return;

			ScrollManager scrollManager = documentView.ScrollManager;
			ScrollBar verticalScrollBar = scrollManager.VerticalScrollBar;
			// In an editor of unlimited height (no vertical scroll bar shown) the wheel is left to the host.
			if (verticalScrollBar == null || documentView.RichTextEditor.IsInInfiniteHeightContainer || !scrollManager.GetIsVerticalScrollBarNeeded())
				return;

			documentView.OnVerticalViewOffsetChangedByUser();

			int wheelScrollLines = SystemParameters.WheelScrollLines;
			if (wheelScrollLines < 0)
			{
				// The system setting asks for a page per notch.
				if (e.Delta > 0)
					scrollManager.ScrollPageUp();
				else
					scrollManager.ScrollPageDown();
			}
			else
			{
				double lineHeight = verticalScrollBar.SmallChange >= 1 ? verticalScrollBar.SmallChange : DefaultWheelLineHeight;
				int pixels = (int)Math.Round(Math.Abs(e.Delta) / (double)Mouse.MouseWheelDeltaForOneLine * wheelScrollLines * lineHeight);

				if (e.Delta > 0)
					scrollManager.ScrollUp(pixels);
				else
					scrollManager.ScrollDown(pixels);
			}

			e.Handled = true;
		}

		#endregion //OnMouseWheel

		#region OnPreviewMouseDown

		/// <summary>
		/// A click in the presenter activates its view and gives it the keyboard focus before the text area processes the click.
		/// </summary>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);

			RichDocumentView documentView = this.DocumentView;
			if (!documentView.HasPresenter || documentView.Presenter != this)
				return;

			if (!documentView.IsActive)
				documentView.Activate();

			if (!this.HasFocusResolved)
				this.ForceFocus();
		}

		#endregion //OnPreviewMouseDown

		#region OnQueryCursor

		/// <summary>
		/// While the presenter holds the mouse capture, shows the cursor last chosen for the text area.
		/// </summary>
		protected override void OnQueryCursor(QueryCursorEventArgs e)
		{
			if (this.IsMouseCaptured && _textAreaCursor != null && e.OriginalSource == this)
			{
				e.Cursor = _textAreaCursor;
				e.Handled = true;
				return;
			}

			base.OnQueryCursor(e);
		}

		#endregion //OnQueryCursor

		#region OnRenderSizeChanged

		/// <summary>
		/// A new size (resize, split or splitter drag) changes the viewport: the scroll bar ranges and visibility are updated once layout has settled.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			if (_isScrollBarUpdatePending)
				return;

			_isScrollBarUpdatePending = true;
			this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(this.UpdateScrollBars));
		}

		#endregion //OnRenderSizeChanged

		#region OnTextInput

		/// <summary>
		/// Ends the composition state (the composition is complete) and passes the text to the view's keyboard handler.
		/// </summary>
		protected override void OnTextInput(TextCompositionEventArgs e)
		{
			base.OnTextInput(e);

			this.EndImeComposition();

			if (e.Handled)
				return;

			this.DocumentView.KeyboardHandler.OnTextInput(ref e);
		}

		#endregion //OnTextInput

		#endregion //Base Class Overrides

		#region Properties

		#region DocumentView

		/// <summary>
		/// Returns the view that this presenter presents.
		/// </summary>
		public RichDocumentView DocumentView
		{
			get;
			private set;
		}

		#endregion //DocumentView

		#region HasFocusResolved

		/// <summary>
		/// Returns true when the keyboard focus is on the presenter or an element within it.
		/// </summary>
		internal bool HasFocusResolved
		{
			get { return this.IsKeyboardFocusWithin; }
		}

		#endregion //HasFocusResolved

		#region TextArea

		/// <summary>
		/// Returns the view's text area (created on first use; hosted in the "TextAreaHostGrid" part once the template is applied).
		/// </summary>
		internal RichDocumentViewTextArea TextArea
		{
			get
			{
				if (_textArea == null)
					_textArea = new RichDocumentViewTextArea(this.DocumentView);

				return _textArea;
			}
		}

		#endregion //TextArea

		#region TextAreaHostGrid

		/// <summary>
		/// Returns the "TextAreaHostGrid" template part that holds the text area; null before the template is applied.
		/// Its LayoutTransform scales the text area by the editor's zoom level.
		/// </summary>
		internal Grid TextAreaHostGrid
		{
			get { return _textAreaHostGrid; }
		}

		#endregion //TextAreaHostGrid

		#region VerticalScrollBarTopInset

		/// <summary>
		/// Gets/sets the space left free above the vertical scroll bar (used by the layout panel for its mini splitter).
		/// </summary>
		internal double VerticalScrollBarTopInset
		{
			get { return _verticalScrollBarTopInset; }
			set
			{
				if (value == _verticalScrollBarTopInset)
					return;

				_verticalScrollBarTopInset = value;
				this.ApplyVerticalScrollBarTopInset();
			}
		}

		#endregion //VerticalScrollBarTopInset

		#region IImeEditor.DebugId

		int IImeEditor.DebugId
		{
			get { return _debugId; }
		}

		#endregion //IImeEditor.DebugId

		#endregion //Properties

		#region Methods

		#region Internal

		#region ForceFocus

		/// <summary>
		/// Gives the keyboard focus to the presenter; when it cannot take it yet (not loaded or not visible) it tries once more after layout.
		/// </summary>
		internal void ForceFocus()
		{
			if (this.Focus() || _isFocusPending)
				return;

			_isFocusPending = true;
			this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				_isFocusPending = false;

				RichDocumentView documentView = this.DocumentView;
				if (documentView.IsActive && documentView.HasPresenter && documentView.Presenter == this && !this.HasFocusResolved)
					this.Focus();
			}));
		}

		#endregion //ForceFocus

		#region ForceImeCompositionEnd

		/// <summary>
		/// Completes the current IME composition (its text is delivered as text input) and leaves the composition state.
		/// </summary>
		internal void ForceImeCompositionEnd()
		{
			TextComposition composition = _currentComposition;

			if (composition != null && this.DocumentView.ImeEditorHelperState.IsInComposition)
			{
				try
				{
					TextCompositionManager.CompleteComposition(composition);
				}
				catch (ArgumentException)
				{
					// The composition was already completed or never started.
				}
			}

			this.EndImeComposition();
		}

		#endregion //ForceImeCompositionEnd

		#region OnCursorChanged

		/// <summary>
		/// Shows the cursor chosen for the text area, also while the presenter holds the mouse capture.
		/// </summary>
		internal void OnCursorChanged(Cursor cursor)
		{
			_textAreaCursor = cursor;

			RichDocumentViewTextArea textArea = this.TextArea;
			if (textArea.Cursor != cursor)
				textArea.Cursor = cursor;

			if (this.IsMouseCaptured)
				Mouse.UpdateCursor();
		}

		#endregion //OnCursorChanged

		#region OnDocumentReadOnlyStatusChange

		/// <summary>
		/// A read-only document takes no IME input.
		/// </summary>
		internal void OnDocumentReadOnlyStatusChange()
		{
			this.UpdateInputMethodState();
		}

		#endregion //OnDocumentReadOnlyStatusChange

		#region OnImeStateChanged

		/// <summary>
		/// Takes over the editor's input method settings.
		/// </summary>
		internal void OnImeStateChanged()
		{
			this.UpdateInputMethodState();
		}

		#endregion //OnImeStateChanged

		#region RemoveAllMarginPresenters

		/// <summary>
		/// Removes the view's margins from the presenter's template so that they can be hosted elsewhere.
		/// </summary>
		internal void RemoveAllMarginPresenters()
		{
			if (_marginsPanel == null)
				return;

			foreach (MarginBase margin in this.DocumentView.BuiltInMargins)
				_marginsPanel.Children.Remove(margin);
		}

		#endregion //RemoveAllMarginPresenters

		#endregion //Internal

		#region Private

		#region ApplyVerticalScrollBarTopInset

		private void ApplyVerticalScrollBarTopInset()
		{
			if (_verticalScrollBar != null)
				_verticalScrollBar.Margin = new Thickness(0, _verticalScrollBarTopInset, 0, 0);
		}

		#endregion //ApplyVerticalScrollBarTopInset

		#region ApplyZoomLevel

		private void ApplyZoomLevel()
		{
			double zoomLevel = this.DocumentView.RichTextEditor.ZoomLevelResolved;

			if (_zoomTransform.ScaleX == zoomLevel && _zoomTransform.ScaleY == zoomLevel)
				return;

			_zoomTransform.ScaleX = zoomLevel;
			_zoomTransform.ScaleY = zoomLevel;

			if (_textAreaHostGrid != null)
				_textAreaHostGrid.InvalidateMeasure();
		}

		#endregion //ApplyZoomLevel

		#region BindScrollBarVisibility

		private void BindScrollBarVisibility(ScrollBar scrollBar, string viewPropertyName)
		{
			scrollBar.SetBinding(UIElement.VisibilityProperty, new Binding(viewPropertyName)
			{
				Source = this.DocumentView,
				Mode = BindingMode.OneWay,
			});
		}

		#endregion //BindScrollBarVisibility

		#region EndImeComposition

		private void EndImeComposition()
		{
			_currentComposition = null;

			ImeEditorHelperState imeEditorHelperState = this.DocumentView.ImeEditorHelperState;
			if (imeEditorHelperState.IsInComposition)
				imeEditorHelperState.EndComposition();
		}

		#endregion //EndImeComposition

		#region EnsureMarginPresenters

		private void EnsureMarginPresenters()
		{
			if (_marginsPanel == null)
				return;

			// The margins go before the text area host, the panel's last (filling) child.
			int index = 0;
			foreach (MarginBase margin in this.DocumentView.BuiltInMargins)
			{
				DockPanel.SetDock(margin, margin.Placement);
				_marginsPanel.Children.Insert(index++, margin);
			}
		}

		#endregion //EnsureMarginPresenters

		#region OnPreviewTextInputStart

		private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
		{
			_currentComposition = e.TextComposition;

			ImeEditorHelperState imeEditorHelperState = this.DocumentView.ImeEditorHelperState;
			if (!imeEditorHelperState.IsInComposition)
				imeEditorHelperState.StartComposition();
		}

		#endregion //OnPreviewTextInputStart

		#region OnZoomLevelChanged

		private static void OnZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((RichDocumentViewPresenter)d).ApplyZoomLevel();
		}

		#endregion //OnZoomLevelChanged

		#region UpdateInputMethodState

		private void UpdateInputMethodState()
		{
			XamRichTextEditor editor = this.DocumentView.RichTextEditor;
			bool isEnabled = InputMethod.GetIsInputMethodEnabled(editor) && !editor.IsReadOnlyResolved;

			InputMethod.SetIsInputMethodEnabled(this, isEnabled);
			InputMethod.SetIsInputMethodSuspended(this, InputMethod.GetIsInputMethodSuspended(editor));

			if (!isEnabled)
				this.ForceImeCompositionEnd();
		}

		#endregion //UpdateInputMethodState

		#region UpdateScrollBars

		private void UpdateScrollBars()
		{
			_isScrollBarUpdatePending = false;

			RichDocumentView documentView = this.DocumentView;
			XamRichTextEditor editor = documentView.RichTextEditor;

			if (documentView.Document == null || !documentView.HasPresenter || documentView.Presenter != this || !editor.Views.Contains(documentView))
				return;

			documentView.ScrollManager.UpdateScrollBarRanges();
			documentView.UpdateVisibilityOfScrollBars();
		}

		#endregion //UpdateScrollBars

		#endregion //Private

		#endregion //Methods
	}
}
