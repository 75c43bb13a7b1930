using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The panel of the <see cref="XamRichTextEditor"/> template that lays out the presenters of the editor's views: one view, or an
	/// upper and a lower view separated by a horizontal splitter. A mini splitter above the vertical scroll bar splits the view when dragged down.
	/// </summary>
	public class RichDocumentViewLayoutPanel : Panel
	{
		#region Constants

		private const double SplitterHeight = 6.0;
		private const double MiniSplitterHeight = 8.0;
		private const double MinimumViewHeight = 20.0;

		#endregion //Constants

		#region Member Variables

		[ThreadStatic]
		private static ControlTemplate s_splitterTemplate;

		private readonly List<RichDocumentViewPresenter> _presenters = new List<RichDocumentViewPresenter>(2);
		private XamRichTextEditor _richTextEditor;
		private Thumb _splitter;
		private Thumb _miniSplitter;
		private double _horizontalSplitterPosition = 0.5;
		private double _dragGrabOffset;
		private double _positionAtDragStart;
		private bool _wasSplitAtDragStart;

		#endregion //Member Variables

		#region Base Class Overrides

		#region ArrangeOverride

		/// <summary>
		/// Arranges the upper view, the splitter and the lower view from top to bottom, and the mini splitter at the top right.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			List<RichDocumentViewPresenter> presenters = this.GetOrderedPresenters();
			double width = finalSize.Width;
			double upperHeight, lowerHeight;

			this.GetViewHeights(finalSize.Height, out upperHeight, out lowerHeight);

			if (presenters.Count == 1)
			{
				presenters[0].Arrange(new Rect(finalSize));
			}
			else if (presenters.Count > 1)
			{
				presenters[0].Arrange(new Rect(0, 0, width, upperHeight));
				presenters[1].Arrange(new Rect(0, upperHeight + SplitterHeight, width, lowerHeight));
			}

			if (_splitter != null)
				_splitter.Arrange(new Rect(0, upperHeight, width, SplitterHeight));

			if (_miniSplitter != null)
			{
				double miniSplitterWidth = Math.Min(width, SystemParameters.VerticalScrollBarWidth);
				_miniSplitter.Arrange(new Rect(width - miniSplitterWidth, 0, miniSplitterWidth, Math.Min(finalSize.Height, MiniSplitterHeight)));
			}

			return finalSize;
		}

		#endregion //ArrangeOverride

		#region MeasureOverride

		/// <summary>
		/// Measures one presenter with the whole size, or two presenters with the heights given by the splitter position.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			List<RichDocumentViewPresenter> presenters = this.GetOrderedPresenters();
			bool isMiniSplitterVisible = _miniSplitter != null && _miniSplitter.Visibility == Visibility.Visible;

			// The top view leaves room above its vertical scroll bar for the mini splitter.
			for (int i = 0; i < presenters.Count; i++)
				presenters[i].VerticalScrollBarTopInset = i == 0 && isMiniSplitterVisible ? MiniSplitterHeight : 0;

			if (_splitter != null)
				_splitter.Measure(new Size(availableSize.Width, SplitterHeight));

			if (_miniSplitter != null)
				_miniSplitter.Measure(new Size(SystemParameters.VerticalScrollBarWidth, MiniSplitterHeight));

			if (presenters.Count == 0)
				return new Size();

			if (presenters.Count == 1)
			{
				presenters[0].Measure(availableSize);
				return presenters[0].DesiredSize;
			}

			double upperHeight, lowerHeight;

			if (double.IsInfinity(availableSize.Height))
			{
				upperHeight = lowerHeight = double.PositiveInfinity;
			}
			else
			{
				this.GetViewHeights(availableSize.Height, out upperHeight, out lowerHeight);
			}

			presenters[0].Measure(new Size(availableSize.Width, upperHeight));
			presenters[1].Measure(new Size(availableSize.Width, lowerHeight));

			Size upperSize = presenters[0].DesiredSize;
			Size lowerSize = presenters[1].DesiredSize;

			return new Size(Math.Max(upperSize.Width, lowerSize.Width), upperSize.Height + SplitterHeight + lowerSize.Height);
		}

		#endregion //MeasureOverride

		#endregion //Base Class Overrides

		#region Properties

		#region HorizontalSplitterPosition

		/// <summary>
		/// Gets/sets the height of the upper view as a fraction (0 to 1) of the height available to both views when the view is split.
		/// </summary>
		internal double HorizontalSplitterPosition
		{
			get { return _horizontalSplitterPosition; }
			set
			{
				if (double.IsNaN(value))
					value = 0.5;

				value = Math.Max(0.0, Math.Min(1.0, value));

				if (value == _horizontalSplitterPosition)
					return;

				_horizontalSplitterPosition = value;
				this.InvalidateMeasure();
			}
		}

		#endregion //HorizontalSplitterPosition

		#region SplitterTemplate

		private static ControlTemplate SplitterTemplate
		{
			get
			{
				if (s_splitterTemplate == null)
				{
					FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
					border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
					border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
					border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));

					ControlTemplate template = new ControlTemplate(typeof(Thumb));
					template.VisualTree = border;
					template.Seal();

					s_splitterTemplate = template;
				}

				return s_splitterTemplate;
			}
		}

		#endregion //SplitterTemplate

		#endregion //Properties

		#region Methods

		#region Internal

		#region AddViewPresenter

		/// <summary>
		/// Adds the presenter of a view to the panel (taking it out of another layout panel that still holds it).
		/// </summary>
		internal void AddViewPresenter(RichDocumentViewPresenter presenter)
		{
			if (presenter == null || _presenters.Contains(presenter))
				return;

			RichDocumentViewLayoutPanel oldPanel = VisualTreeHelper.GetParent(presenter) as RichDocumentViewLayoutPanel;
			if (oldPanel != null)
				oldPanel.RemoveViewPresenter(presenter);

			_presenters.Add(presenter);
			this.Children.Add(presenter);
			this.InvalidateMeasure();
		}

		#endregion //AddViewPresenter

		#region Initialize

		/// <summary>
		/// Connects the panel to its editor: creates the splitters and makes their visibility follow the editor's splitter visibility.
		/// </summary>
		internal void Initialize(XamRichTextEditor richTextEditor)
		{
			_richTextEditor = richTextEditor;

			if (_splitter == null)
			{
				_splitter = this.CreateSplitter(new Thickness(0, 1, 0, 1));
				_miniSplitter = this.CreateSplitter(new Thickness(1));
			}

			BindVisibility(_splitter, richTextEditor, XamRichTextEditor.HorizontalSplitterVisibilityProperty);
			BindVisibility(_miniSplitter, richTextEditor, XamRichTextEditor.HorizontalMiniSplitterVisibilityProperty);

			this.InvalidateMeasure();
		}

		#endregion //Initialize

		#region RemoveViewPresenter

		/// <summary>
		/// Removes the presenter of a view from the panel (or from the layout panel that holds it, e.g. the panel of a previous template).
		/// </summary>
		internal void RemoveViewPresenter(RichDocumentViewPresenter presenter)
		{
			if (presenter == null)
				return;

			RichDocumentViewLayoutPanel owner = _presenters.Contains(presenter)
				? this
				: VisualTreeHelper.GetParent(presenter) as RichDocumentViewLayoutPanel;

			if (owner == null || !owner._presenters.Remove(presenter))
				return;

			owner.Children.Remove(presenter);
			presenter.VerticalScrollBarTopInset = 0;
			owner.InvalidateMeasure();
		}

		#endregion //RemoveViewPresenter

		#endregion //Internal

		#region Private

		#region BindVisibility

		private static void BindVisibility(Thumb splitter, XamRichTextEditor richTextEditor, DependencyProperty visibilityProperty)
		{
			splitter.SetBinding(UIElement.VisibilityProperty, new Binding
			{
				Source = richTextEditor,
				Path = new PropertyPath(visibilityProperty),
				Mode = BindingMode.OneWay,
			});
		}

		#endregion //BindVisibility

		#region CreateSplitter

		private Thumb CreateSplitter(Thickness borderThickness)
		{
			Thumb splitter = new Thumb();
			splitter.Template = SplitterTemplate;
			splitter.SetResourceReference(Control.BackgroundProperty, SystemColors.ControlBrushKey);
			splitter.SetResourceReference(Control.BorderBrushProperty, SystemColors.ControlDarkBrushKey);
			splitter.BorderThickness = borderThickness;
			splitter.Cursor = Cursors.SizeNS;
			splitter.Focusable = false;
			splitter.Visibility = Visibility.Collapsed;
			Panel.SetZIndex(splitter, 1);

			splitter.DragStarted += this.OnSplitterDragStarted;
			splitter.DragDelta += this.OnSplitterDragDelta;
			splitter.DragCompleted += this.OnSplitterDragCompleted;

			this.Children.Add(splitter);
			return splitter;
		}

		#endregion //CreateSplitter

		#region GetOrderedPresenters

		// The editor keeps its views in top to bottom order (the upper view first); a presenter is in the panel only while its
		// view is one of the editor's views.
		private List<RichDocumentViewPresenter> GetOrderedPresenters()
		{
			if (_presenters.Count < 2 || _richTextEditor == null)
				return new List<RichDocumentViewPresenter>(_presenters);

			return _presenters.OrderBy(presenter => _richTextEditor.Views.IndexOf(presenter.DocumentView)).ToList();
		}

		#endregion //GetOrderedPresenters

		#region GetViewHeights

		private void GetViewHeights(double height, out double upperHeight, out double lowerHeight)
		{
			double available = Math.Max(0.0, height - SplitterHeight);

			upperHeight = Math.Round(available * _horizontalSplitterPosition);
			lowerHeight = Math.Max(0.0, available - upperHeight);
		}

		#endregion //GetViewHeights

		#region OnSplitterDragCompleted

		private void OnSplitterDragCompleted(object sender, DragCompletedEventArgs e)
		{
			XamRichTextEditor editor = _richTextEditor;
			if (editor == null)
				return;

			if (e.Canceled)
			{
				this.HorizontalSplitterPosition = _positionAtDragStart;
				editor.IsDocumentViewSplitInternal = _wasSplitAtDragStart;
			}
			else if (editor.IsDocumentViewSplit)
			{
				// A splitter dragged (nearly) to the top or the bottom edge removes the split.
				double upperHeight, lowerHeight;
				this.GetViewHeights(this.ActualHeight, out upperHeight, out lowerHeight);

				if (upperHeight < MinimumViewHeight || lowerHeight < MinimumViewHeight)
					editor.IsDocumentViewSplitInternal = false;
			}

			editor.OnSplitOperationEnded();
		}

		#endregion //OnSplitterDragCompleted

		#region OnSplitterDragDelta

		private void OnSplitterDragDelta(object sender, DragDeltaEventArgs e)
		{
			XamRichTextEditor editor = _richTextEditor;
			if (editor == null)
				return;

			double available = this.ActualHeight - SplitterHeight;
			if (available <= 0)
				return;

			double upperHeight = Mouse.GetPosition(this).Y - _dragGrabOffset;
			this.HorizontalSplitterPosition = upperHeight / available;

			// Dragging the mini splitter down far enough splits the view; the splitter then follows the mouse.
			if (sender == _miniSplitter && !editor.IsDocumentViewSplit && upperHeight >= MinimumViewHeight)
				editor.IsDocumentViewSplitInternal = true;
		}

		#endregion //OnSplitterDragDelta

		#region OnSplitterDragStarted

		private void OnSplitterDragStarted(object sender, DragStartedEventArgs e)
		{
			XamRichTextEditor editor = _richTextEditor;
			if (editor == null)
				return;

			_dragGrabOffset = e.VerticalOffset;
			_positionAtDragStart = _horizontalSplitterPosition;
			_wasSplitAtDragStart = editor.IsDocumentViewSplit;

			editor.OnSplitOperationStarted(sender == _miniSplitter);
		}

		#endregion //OnSplitterDragStarted

		#endregion //Private

		#endregion //Methods
	}
}
