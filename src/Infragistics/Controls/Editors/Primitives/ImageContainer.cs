using System.Windows.Controls;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// A panel that shows an image of the document. An image is shown by two containers: the outer one takes the image's outer
	/// area in the line, the inner one (the clipping host) is sized and moved to the image's crop area and clips the image to it.
	/// <see cref="ImageLayoutNodeBinder"/> keeps their sizes and transforms in step with the image's layout node.
	/// </summary>
	internal class ImageContainer : Grid
	{
		#region Constructor

		/// <summary>
		/// Creates an image container.
		/// </summary>
		/// <param name="isClippingHost">True for the inner container, which clips the image to the crop area.</param>
		internal ImageContainer(bool isClippingHost)
		{
			this.ClipToBounds = isClippingHost;
		}

		#endregion //Constructor
	}
}
