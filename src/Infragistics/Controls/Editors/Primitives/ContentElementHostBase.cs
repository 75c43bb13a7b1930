using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Base of the elements that host a <see cref="LayoutProvider"/>'s content. Line visuals (DrawingVisuals) and elements
	/// (images, shading and border rectangles, clipping hosts) are all visual children of the host; a
	/// <see cref="BorderRenderingSurface"/>, always topmost, draws the provider's border, underline and strikethrough segments.
	/// Measure and arrange are done by the layout provider.
	/// </summary>
	internal abstract class ContentElementHostBase : FrameworkElement, IContentElementHost
	{
		#region Member Variables

		private readonly List<Visual> _children = new List<Visual>();
		private readonly BorderRenderingSurface _borderRenderingSurface;

		#endregion //Member Variables

		#region Constructor

		protected ContentElementHostBase()
		{
			this._borderRenderingSurface = new BorderRenderingSurface(this);
			this._children.Add(this._borderRenderingSurface);
			this.AddVisualChild(this._borderRenderingSurface);
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets the layout plane whose content the host shows.
		/// </summary>
		public abstract LayoutPlane LayoutPlane { get; }

		/// <summary>
		/// Gets the layout provider that creates the host's content, or null while it has none.
		/// </summary>
		public abstract LayoutProvider LayoutProvider { get; }

		/// <summary>
		/// Gets the number of visual children.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get { return this._children.Count; }
		}

		#endregion //Properties

		#region Methods

		#region AddChild

		/// <summary>
		/// Adds a visual above the existing content (below the border surface).
		/// </summary>
		public void AddChild(Visual child)
		{
			this.InsertChild(this._children.Count - 1, child);
		}

		#endregion //AddChild

		#region ClearChildren

		/// <summary>
		/// Removes all content; the lines' images are released with their lines.
		/// </summary>
		public virtual void ClearChildren()
		{
			foreach (Visual child in this._children.ToArray())
			{
				DocumentViewLineVisual lineVisual = child as DocumentViewLineVisual;

				if (lineVisual != null)
					lineVisual.LineElementProxy.Dispose(this);
			}

			foreach (Visual child in this._children.ToArray())
				this.RemoveChild(child);

			this._borderRenderingSurface.InvalidateVisual();
		}

		#endregion //ClearChildren

		#region GetLayoutProviderForMeasure

		/// <summary>
		/// Returns the layout provider to measure the content with, or null when there is nothing to show.
		/// </summary>
		protected abstract LayoutProvider GetLayoutProviderForMeasure();

		#endregion //GetLayoutProviderForMeasure

		#region GetLineVisuals

		/// <summary>
		/// Returns a snapshot of the visual children, bottom to top.
		/// </summary>
		public IEnumerable<Visual> GetLineVisuals()
		{
			return this._children.ToArray();
		}

		#endregion //GetLineVisuals

		#region InsertChild

		/// <summary>
		/// Inserts a visual at the given position (0 is the bottom); the border surface stays topmost.
		/// </summary>
		public void InsertChild(int index, Visual child)
		{
			CoreUtilities.ValidateNotNull(child, "child");

			if (this._children.Contains(child))
				return;

			index = Math.Max(0, Math.Min(index, this._children.Count - 1));
			this._children.Insert(index, child);
			this.AddVisualChild(child);
		}

		#endregion //InsertChild

		#region RemoveChild

		/// <summary>
		/// Removes a visual child; does nothing for null, the border surface or objects that are not children.
		/// </summary>
		public void RemoveChild(DependencyObject child)
		{
			Visual visual = child as Visual;

			if (visual == null || visual == this._borderRenderingSurface)
				return;

			if (this._children.Remove(visual))
				this.RemoveVisualChild(visual);
		}

		#endregion //RemoveChild

		#endregion //Methods

		#region Base Class Overrides

		#region ArrangeOverride

		/// <summary>
		/// Positions the content through the layout provider.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			LayoutProvider layoutProvider = this.LayoutProvider;

			if (layoutProvider != null)
				layoutProvider.ArrangeContentElements(finalSize);
			else
				this._borderRenderingSurface.Arrange(new Rect(finalSize));

			return finalSize;
		}

		#endregion //ArrangeOverride

		#region GetVisualChild

		/// <summary>
		/// Returns the visual child at the given index.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			return this._children[index];
		}

		#endregion //GetVisualChild

		#region MeasureOverride

		/// <summary>
		/// Creates and measures the visible content through the layout provider.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			LayoutProvider layoutProvider = this.GetLayoutProviderForMeasure();

			this._borderRenderingSurface.Measure(availableSize);
			this._borderRenderingSurface.InvalidateVisual();

			if (layoutProvider == null)
				return new Size();

			RichDocumentView documentView = layoutProvider.DocumentView;
			Size size;

			// Completing a pending layout while the content is created may scroll the view (the view keeps its first visible
			// line in place); invalidations made during this measure are dropped by WPF, so create the content again right away.
			for (int pass = 0; ; pass++)
			{
				double verticalViewOffset = documentView.VerticalViewOffset;

				size = layoutProvider.CreateAndMeasureContentElements(availableSize);

				if (pass == 2 || verticalViewOffset == documentView.VerticalViewOffset)
					break;
			}

			LayoutManagerBase layoutManager = documentView.LayoutManager;

			// Never ask for an infinite size: fall back to the extent of the laid out document.
			double width = double.IsInfinity(size.Width) || double.IsNaN(size.Width) ? layoutManager.LayoutWidth : size.Width;
			double height = double.IsInfinity(size.Height) || double.IsNaN(size.Height) ? layoutManager.LayoutHeight : size.Height;

			return new Size(width, height);
		}

		#endregion //MeasureOverride

		#endregion //Base Class Overrides
	}
}
