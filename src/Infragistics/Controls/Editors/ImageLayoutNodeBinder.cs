/*
 * Keeps one image element and its two containers in step with an ImageLayoutNode. The constructor
 * stores the node, the view and the three elements, subscribes to the node's PropertyChanged and
 * copies every value across once. After that, each notification copies only the value it names, or
 * all of them when no name is given, and then asks the document view to refresh its layers layout.
 * Dispose detaches the handler and drops every reference.
 */
using System.ComponentModel;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
    internal class ImageLayoutNodeBinder
    {
        #region Member Variables

		/// <summary>
		/// Source of every value; after construction, its PropertyChanged event drives all updates.
		/// </summary>
		private ImageLayoutNode _imageLayoutNode;
		/// <summary>
		/// Receives the crop area width, height and render transform.
		/// </summary>
		private ImageContainer _imageClippingHost;
		/// <summary>
		/// Receives the outer area width and height.
		/// </summary>
		private ImageContainer _imageOuterContainer;
		private System.Windows.Controls.Image _image;
		private RichDocumentView _documentView;

		#endregion //Member Variables

		#region Constructor

		internal ImageLayoutNodeBinder(
			RichDocumentView documentView,
			ImageLayoutNode imageLayoutNode, 
			ImageContainer imageClippingHost,
			ImageContainer imageOuterContainer,
			System.Windows.Controls.Image image)
		{
			this._imageLayoutNode = imageLayoutNode;
			this._imageLayoutNode.PropertyChanged += new PropertyChangedEventHandler(imageLayoutNode_PropertyChanged);
			this._imageClippingHost = imageClippingHost;
			this._imageOuterContainer = imageOuterContainer;
			this._image = image;
			this._documentView = documentView;

			// Runs last because it reads the node and writes to all three elements, so every field
			// must already be stored.
			this.InitializeElementProperties();
		}

		#endregion //Constructor

		#region Methods

		#region Internal Methods

		internal void Dispose()
		{
			// Removing with a new delegate works because delegates compare equal by target and
			// method, so the node stops calling into this binder and its nulled fields.
			this._imageLayoutNode.PropertyChanged -= new PropertyChangedEventHandler(imageLayoutNode_PropertyChanged);
			this._imageLayoutNode = null;
			this._imageClippingHost = null;
			this._imageOuterContainer = null;
			this._image = null;
			this._documentView = null;
		} 

		#endregion //Internal Methods

		#region Private Methods

		#region InitializeElementProperties

		private void InitializeElementProperties()
		{
			// Copies all nine values from the node; the cast throws if the node returns an object
			// that is not a media ImageSource.
			this._image.Width = this._imageLayoutNode.ImageWidth;
			this._image.Height = this._imageLayoutNode.ImageHeight;
			this._image.Source = (System.Windows.Media.ImageSource) this._imageLayoutNode.ImageSource;
			this._image.RenderTransform = this._imageLayoutNode.RenderTransform;

			this._imageOuterContainer.Width = this._imageLayoutNode.ImageOuterAreaWidth;
			this._imageOuterContainer.Height = this._imageLayoutNode.ImageOuterAreaHeight;

			this._imageClippingHost.Width = this._imageLayoutNode.ImageCropAreaWidth;
			this._imageClippingHost.Height = this._imageLayoutNode.ImageCropAreaHeight;

			this._imageClippingHost.RenderTransform = this._imageLayoutNode.ImageCropAreaRenderTransform;
		}

		#endregion //InitializeElementProperties

		#endregion //Private Methods

		#endregion //Methods

		#region Event Handlers

		#region imageLayoutNode_PropertyChanged

		private void imageLayoutNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A null or empty property name signals that every property may have changed, so all
			// values are copied again.
			if (string.IsNullOrEmpty(e.PropertyName))
			{
				this.InitializeElementProperties();
			}
			else switch (e.PropertyName)
			{
				// Each case copies just the one value that changed; names not listed here copy
				// nothing but still reach the layout refresh below.
				case "ImageWidth":
					this._image.Width = this._imageLayoutNode.ImageWidth;
					break;
				case "ImageHeight":
					this._image.Height = this._imageLayoutNode.ImageHeight;
					break;
				case "ImageSource":
					this._image.Source = (System.Windows.Media.ImageSource)this._imageLayoutNode.ImageSource;
					break;
				case "RenderTransform":
					this._image.RenderTransform = this._imageLayoutNode.RenderTransform;
					break;
				case "ImageOuterAreaWidth":
					this._imageOuterContainer.Width = this._imageLayoutNode.ImageOuterAreaWidth;
					break;
				case "ImageOuterAreaHeight":
					this._imageOuterContainer.Height = this._imageLayoutNode.ImageOuterAreaHeight;
					break;
				case "ImageCropAreaWidth":
					this._imageClippingHost.Width = this._imageLayoutNode.ImageCropAreaWidth;
					break;
				case "ImageCropAreaHeight":
					this._imageClippingHost.Height = this._imageLayoutNode.ImageCropAreaHeight;
					break;
				case "ImageCropAreaRenderTransform":
					this._imageClippingHost.RenderTransform = this._imageLayoutNode.ImageCropAreaRenderTransform;
					break;
			}

			// the ImageOuterContainer size change would cause the text lines to be offset
			// so force the line offsets to update.
			this._documentView.RefreshLayersLayout();
		}

		#endregion //imageLayoutNode_PropertyChanged 

		#endregion //Event Handlers
    }
}
