using System.Windows;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Describes an element shown on an <see cref="AdornmentLayer"/> and where it is placed.
	/// </summary>
	internal class AdornmentInfo
	{
		#region Member Variables

		private Point _pixelLocation;

		#endregion //Member Variables

		#region Constructor

		internal AdornmentInfo(AdornmentLayer layer, UIElement element, Point pixelLocation)
		{
			this.Layer = layer;
			this.Element = element;
			this._pixelLocation = pixelLocation;
		}

		#endregion //Constructor

		#region Properties

		#region Element

		/// <summary>
		/// Gets the element shown as the adornment.
		/// </summary>
		internal UIElement Element { get; private set; }

		#endregion //Element

		#region Layer

		/// <summary>
		/// Gets the layer that shows the element.
		/// </summary>
		internal AdornmentLayer Layer { get; private set; }

		#endregion //Layer

		#region PixelLocation

		/// <summary>
		/// Gets or sets the position of the element's top left corner, in text area coordinates.
		/// </summary>
		public Point PixelLocation
		{
			get { return this._pixelLocation; }
			set
			{
				if (this._pixelLocation == value)
					return;

				this._pixelLocation = value;
				this.Layer.InvalidateArrange();
			}
		}

		#endregion //PixelLocation

		#endregion //Properties
	}
}
