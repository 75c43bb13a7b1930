// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.ComponentModel;
using System.Windows.Media;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The layout node of an inline image: the image source and the sizes the image is shown at. The layout keeps the same
	/// instance for an image from one layout pass to the next and raises <see cref="PropertyChanged"/> for the values that change.
	/// </summary>
	public class ImageLayoutNode : LayoutNodeBase, INotifyPropertyChanged
	{
		#region Member Variables

		private object _imageSource;
		private double _imageWidth;
		private double _imageHeight;

		#endregion //Member Variables

		#region Constructor

		internal ImageLayoutNode(LayoutManagerBase layoutManager, ImageNode image)
			: base(layoutManager, image)
		{
			this._imageSource = image.ImageSource;
			this._imageWidth = GetValidSize(image.Width);
			this._imageHeight = GetValidSize(image.Height);
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the width the image is drawn at.</summary>
		public double ImageWidth
		{
			get { return this._imageWidth; }
		}

		/// <summary>Returns the height the image is drawn at.</summary>
		public double ImageHeight
		{
			get { return this._imageHeight; }
		}

		/// <summary>Returns the image (a WPF ImageSource).</summary>
		public object ImageSource
		{
			get { return this._imageSource; }
		}

		/// <summary>Returns the transform of the image inside its crop area (none: identity).</summary>
		public Transform RenderTransform
		{
			get { return Transform.Identity; }
		}

		/// <summary>Returns the width of the area the image takes in its line.</summary>
		public double ImageOuterAreaWidth
		{
			get { return this._imageWidth; }
		}

		/// <summary>Returns the height of the area the image takes in its line.</summary>
		public double ImageOuterAreaHeight
		{
			get { return this._imageHeight; }
		}

		/// <summary>Returns the width of the visible (cropped) part of the image: all of it.</summary>
		public double ImageCropAreaWidth
		{
			get { return this._imageWidth; }
		}

		/// <summary>Returns the height of the visible (cropped) part of the image: all of it.</summary>
		public double ImageCropAreaHeight
		{
			get { return this._imageHeight; }
		}

		/// <summary>Returns the transform of the crop area inside the outer area (none: identity).</summary>
		public Transform ImageCropAreaRenderTransform
		{
			get { return Transform.Identity; }
		}

		#endregion //Properties

		#region Events

		/// <summary>
		/// Raised when the image or its size changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion //Events

		#region Methods

		/// <summary>
		/// Takes the current source and size of the image node, raising PropertyChanged for what changed.
		/// </summary>
		internal void Update(ImageNode image)
		{
			double width = GetValidSize(image.Width);
			double height = GetValidSize(image.Height);

			if (ReferenceEquals(this._imageSource, image.ImageSource) == false)
			{
				this._imageSource = image.ImageSource;
				this.RaisePropertyChanged("ImageSource");
			}

			if (this._imageWidth != width)
			{
				this._imageWidth = width;
				this.RaisePropertyChanged("ImageWidth");
				this.RaisePropertyChanged("ImageOuterAreaWidth");
				this.RaisePropertyChanged("ImageCropAreaWidth");
			}

			if (this._imageHeight != height)
			{
				this._imageHeight = height;
				this.RaisePropertyChanged("ImageHeight");
				this.RaisePropertyChanged("ImageOuterAreaHeight");
				this.RaisePropertyChanged("ImageCropAreaHeight");
			}
		}

		private static double GetValidSize(double size)
		{
			return size > 0 && double.IsInfinity(size) == false ? size : 0;
		}

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion //Methods
	}
}
