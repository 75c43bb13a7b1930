// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A web layout: the whole document as one column of blocks laid out for <see cref="LayoutTargetWidth"/> (no pages), its
	/// content starting at <see cref="Extent.LayoutPaddingX"/>/<see cref="Extent.LayoutPaddingY"/>.
	/// </summary>
	public class WebLayoutManager : LayoutManagerBase
	{
		#region Member Variables

		private const double MinimumContentWidth = 20;

		private double _layoutTargetWidth;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a web layout of the document.
		/// </summary>
		/// <param name="metricsProvider">The provider of fonts and text measurements.</param>
		/// <param name="document">The document to lay out.</param>
		/// <param name="layoutOptions">Reserved; 0.</param>
		/// <param name="richTextEditor">The editor that shows the layout (a web layout lays out the whole document, whatever its view ports).</param>
		public WebLayoutManager(MetricsProvider metricsProvider, RichTextDocument document, int layoutOptions, IRichTextEditor richTextEditor)
			: base(metricsProvider, document)
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets/sets the width (logical pixels) the document is laid out for, paddings included; 0, NaN or infinity: lines do not wrap.
		/// Changing it schedules a new layout.
		/// </summary>
		public double LayoutTargetWidth
		{
			get { return this._layoutTargetWidth; }
			set
			{
				if (this._layoutTargetWidth.Equals(value))
					return;

				this._layoutTargetWidth = value;
				this.InvalidateLayout();
			}
		}

		#endregion //Properties

		#region Methods

		internal override void LayoutDocument()
		{
			double paddingX = Extent.LayoutPaddingX.LogicalPixels;
			double paddingY = Extent.LayoutPaddingY.LogicalPixels;
			double targetWidth = this._layoutTargetWidth;

			double availableWidth = targetWidth > 0 && double.IsInfinity(targetWidth) == false
				? System.Math.Max(MinimumContentWidth, targetWidth - 2 * paddingX)
				: double.PositiveInfinity;

			int offset = 0;
			double height = this.LayoutBlocks(this.Document.RootNode.ChildNodes, null, paddingX, paddingY, availableWidth, ref offset);
			this.SetLayoutExtent(paddingY + height);
		}

		#endregion //Methods
	}
}
