using System.Windows;
using System.Windows.Media;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Draws the border, underline and strikethrough segments that a content host's <see cref="LayoutProvider"/> collects
	/// while it creates the content (<see cref="Editors.LayoutProvider.BorderElementProxysHorizontal"/>,
	/// <see cref="Editors.LayoutProvider.BorderElementProxysVertical"/> and <see cref="Editors.LayoutProvider.UnderlineStrikethroughElementProxys"/>).
	/// The host re-renders it after each measure.
	/// </summary>
	internal class BorderRenderingSurface : FrameworkElement
	{
		#region Member Variables

		private readonly IContentElementHost _host;

		#endregion //Member Variables

		#region Constructor

		internal BorderRenderingSurface(IContentElementHost host)
		{
			CoreUtilities.ValidateNotNull(host, "host");

			this._host = host;
			this.IsHitTestVisible = false;
		}

		#endregion //Constructor

		#region Base Class Overrides

		#region MeasureOverride

		/// <summary>
		/// Takes the space offered (the segments are drawn wherever they lie).
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			return new Size(
				double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
				double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
		}

		#endregion //MeasureOverride

		#region OnRender

		/// <summary>
		/// Draws the segments of the host's layout provider.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			LayoutProvider layoutProvider = this._host.LayoutProvider;

			if (layoutProvider == null)
				return;

			// The segments are in text area coordinates; a clipping host sits at its block's position, so shift them into its space.
			// Lines (and so their underlines) already use the clipped block's relative X.
			double offsetX = 0;
			double offsetY = 0;
			ContentElementClippingHost clippingHost = this._host as ContentElementClippingHost;

			if (clippingHost != null)
			{
				offsetX = -clippingHost.LayoutBlock.OverallOffsetX.LogicalPixels;
				offsetY = layoutProvider.DocumentView.VerticalViewOffset - clippingHost.LayoutBlock.OverallOffsetY.LogicalPixels;
			}

			foreach (BorderElementProxy proxy in layoutProvider.BorderElementProxysHorizontal)
				proxy.Draw(drawingContext, offsetX, offsetY, true);

			foreach (BorderElementProxy proxy in layoutProvider.BorderElementProxysVertical)
				proxy.Draw(drawingContext, offsetX, offsetY, true);

			foreach (BorderElementProxy proxy in layoutProvider.UnderlineStrikethroughElementProxys)
				proxy.Draw(drawingContext, 0, offsetY, false);
		}

		#endregion //OnRender

		#endregion //Base Class Overrides
	}
}
