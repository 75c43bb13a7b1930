using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The area of a <see cref="RichDocumentViewPresenter"/> that shows the document: the content layer that renders the visible
	/// lines and, above it, the selection, edit glyph and caret adornment layers. Its coordinates are the view's text area
	/// coordinates: X as in the layout (the view scrolls horizontally by moving this element with its RenderTransform),
	/// Y relative to the top of the view.
	/// </summary>
	/// <remarks>
	/// Content is drawn beyond the element's bounds when the document is wider than the view, so the host of the text area clips it.
	/// </remarks>
	internal class RichDocumentViewTextArea : Panel
	{
		#region Member Variables

		private readonly RichDocumentView _documentView;
		private readonly AdornmentLayersManager _adornmentLayersManager;
		private bool _isLayoutChangePending;
		private bool _isHookedToLayoutUpdated;

		#endregion //Member Variables

		#region Constructor

		internal RichDocumentViewTextArea(RichDocumentView documentView)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this._documentView = documentView;
			this._adornmentLayersManager = new AdornmentLayersManager(this, documentView);

			foreach (UIElement layer in this._adornmentLayersManager.Layers)
				this.Children.Add(layer);

			this.Loaded += new RoutedEventHandler(this.OnLoaded);
			this.Unloaded += new RoutedEventHandler(this.OnUnloaded);

			documentView.MouseHandler.Attach(this);
		}

		#endregion //Constructor

		#region Properties

		#region AdornmentLayersManager

		/// <summary>
		/// Gets the object that owns and invalidates the layers of the text area.
		/// </summary>
		internal AdornmentLayersManager AdornmentLayersManager
		{
			get { return this._adornmentLayersManager; }
		}

		#endregion //AdornmentLayersManager

		#endregion //Properties

		#region Methods

		#region AdjustTextAreaPointForHorizontalViewOffset

		/// <summary>
		/// Converts a point in text area coordinates to the coordinates of the visible view port (that is, removes the horizontal scroll offset).
		/// </summary>
		internal Point AdjustTextAreaPointForHorizontalViewOffset(Point point)
		{
			Transform renderTransform = this.RenderTransform;

			return renderTransform != null ? renderTransform.Transform(point) : point;
		}

		#endregion //AdjustTextAreaPointForHorizontalViewOffset

		#region ContainsPoint

		/// <summary>
		/// Returns whether a point in text area coordinates lies in the visible part of the text area.
		/// </summary>
		internal bool ContainsPoint(Point point)
		{
			return this.ContainsX(point) && this.ContainsY(point);
		}

		#endregion //ContainsPoint

		#region ContainsX

		/// <summary>
		/// Returns whether a point in text area coordinates lies horizontally within the visible part of the text area.
		/// </summary>
		internal bool ContainsX(Point point)
		{
			return this.IsPointLeft(point) == false && this.IsPointRight(point) == false;
		}

		#endregion //ContainsX

		#region ContainsY

		/// <summary>
		/// Returns whether a point in text area coordinates lies vertically within the text area.
		/// </summary>
		internal bool ContainsY(Point point)
		{
			return this.IsPointAbove(point) == false && this.IsPointBelow(point) == false;
		}

		#endregion //ContainsY

		#region IsPointAbove

		/// <summary>
		/// Returns whether a point in text area coordinates lies above the text area.
		/// </summary>
		internal bool IsPointAbove(Point point)
		{
			return point.Y < 0;
		}

		#endregion //IsPointAbove

		#region IsPointBelow

		/// <summary>
		/// Returns whether a point in text area coordinates lies below the text area.
		/// </summary>
		internal bool IsPointBelow(Point point)
		{
			return point.Y > this.ActualHeight;
		}

		#endregion //IsPointBelow

		#region IsPointLeft

		/// <summary>
		/// Returns whether a point in text area coordinates lies left of the visible part of the text area.
		/// </summary>
		internal bool IsPointLeft(Point point)
		{
			return this.AdjustTextAreaPointForHorizontalViewOffset(point).X < 0;
		}

		#endregion //IsPointLeft

		#region IsPointRight

		/// <summary>
		/// Returns whether a point in text area coordinates lies right of the visible part of the text area.
		/// </summary>
		internal bool IsPointRight(Point point)
		{
			return this.AdjustTextAreaPointForHorizontalViewOffset(point).X > this.ActualWidth;
		}

		#endregion //IsPointRight

		#region HookLayoutUpdated

		private void HookLayoutUpdated(bool hook)
		{
			if (this._isHookedToLayoutUpdated == hook)
				return;

			this._isHookedToLayoutUpdated = hook;

			if (hook)
				this.LayoutUpdated += new EventHandler(this.OnLayoutUpdated);
			else
				this.LayoutUpdated -= new EventHandler(this.OnLayoutUpdated);
		}

		#endregion //HookLayoutUpdated

		#endregion //Methods

		#region Base Class Overrides

		#region ArrangeOverride

		/// <summary>
		/// Gives every layer the whole text area; the view's LayoutChanged event is raised once the layout pass is complete.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			Rect layerRect = new Rect(finalSize);

			foreach (UIElement layer in this.InternalChildren)
				layer.Arrange(layerRect);

			this._isLayoutChangePending = true;

			return finalSize;
		}

		#endregion //ArrangeOverride

		#region MeasureOverride

		/// <summary>
		/// Measures the layers with the available size; the text area takes all of it.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			Size desiredSize = new Size();

			foreach (UIElement layer in this.InternalChildren)
			{
				layer.Measure(availableSize);
				desiredSize.Width = Math.Max(desiredSize.Width, layer.DesiredSize.Width);
				desiredSize.Height = Math.Max(desiredSize.Height, layer.DesiredSize.Height);
			}

			return new Size(
				double.IsInfinity(availableSize.Width) ? desiredSize.Width : availableSize.Width,
				double.IsInfinity(availableSize.Height) ? desiredSize.Height : availableSize.Height);
		}

		#endregion //MeasureOverride

		#region OnRender

		/// <summary>
		/// Draws the background (transparent when there is none, so that the area receives the mouse everywhere). The view scrolls
		/// horizontally by moving the text area left, so the background reaches as far right as the visible part does.
		/// </summary>
		protected override void OnRender(DrawingContext dc)
		{
			Rect area = new Rect(this.RenderSize);
			area.Width += Math.Max(0, -this.RenderTransform.Value.OffsetX);

			dc.DrawRectangle(this.Background ?? Brushes.Transparent, null, area);
		}

		#endregion //OnRender

		#endregion //Base Class Overrides

		#region Event Handlers

		#region OnLayoutUpdated

		private void OnLayoutUpdated(object sender, EventArgs e)
		{
			if (this._isLayoutChangePending == false)
				return;

			this._isLayoutChangePending = false;

			RichDocumentView documentView = this._documentView;

			if (documentView.HasPresenter == false || documentView.Presenter.TextArea != this ||
				documentView.RichTextEditor == null || documentView.Document == null)
				return;

			this._adornmentLayersManager.RefreshPendingLayers();

			documentView.RaiseLayoutChanged(new RichDocumentViewLayoutChangedEventArgs());
		}

		#endregion //OnLayoutUpdated

		#region OnLoaded

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.HookLayoutUpdated(true);

			RichDocumentView documentView = this._documentView;

			if (documentView.HasPresenter && documentView.Presenter.TextArea == this)
			{
				// Generators dropped by a template change are created again; all of them connect to this text area's layers.
				documentView.CreateAdornmentGeneratorsIfNecessary();
				documentView.OnTextAreaInitialized();
			}

			this._adornmentLayersManager.InvalidateAllLayers();
		}

		#endregion //OnLoaded

		#region OnUnloaded

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			this.HookLayoutUpdated(false);
		}

		#endregion //OnUnloaded

		#endregion //Event Handlers
	}
}
