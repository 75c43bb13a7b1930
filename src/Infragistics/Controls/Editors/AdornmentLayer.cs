using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A layer of the text area that shows the adornments of one <see cref="AdornmentLayerInfo"/>, each at its <see cref="AdornmentInfo.PixelLocation"/>.
	/// </summary>
	internal class AdornmentLayer : Panel
	{
		#region Member Variables

		private readonly Dictionary<UIElement, AdornmentInfo> _adornments = new Dictionary<UIElement, AdornmentInfo>();

		#endregion //Member Variables

		#region Constructor

		internal AdornmentLayer(AdornmentLayerInfo layerInfo)
		{
			CoreUtilities.ValidateNotNull(layerInfo, "layerInfo");

			this.LayerInfo = layerInfo;

			// Adornments only show state; the mouse goes to the text area beneath them.
			this.IsHitTestVisible = false;
		}

		#endregion //Constructor

		#region Properties

		#region Generator

		/// <summary>
		/// Gets or sets the generator that fills this layer; it is asked to refresh its adornments when the layer is invalidated.
		/// </summary>
		internal RichTextAdornmentGeneratorBase Generator { get; set; }

		#endregion //Generator

		#region IsRefreshPending

		/// <summary>
		/// Gets or sets whether the generator is to refresh its adornments after the next layout pass of the text area.
		/// </summary>
		internal bool IsRefreshPending { get; set; }

		#endregion //IsRefreshPending

		#region LayerInfo

		/// <summary>
		/// Gets the identity of the layer.
		/// </summary>
		internal AdornmentLayerInfo LayerInfo { get; private set; }

		#endregion //LayerInfo

		#endregion //Properties

		#region Methods

		#region AddAdornment

		/// <summary>
		/// Shows an element on this layer.
		/// </summary>
		/// <param name="element">The element to show.</param>
		/// <param name="pixelLocation">The position of the element's top left corner, in text area coordinates.</param>
		/// <param name="reserved">Not used; callers pass null.</param>
		/// <returns>The object through which the element is moved and removed.</returns>
		internal AdornmentInfo AddAdornment(UIElement element, Point pixelLocation, object reserved)
		{
			CoreUtilities.ValidateNotNull(element, "element");

			AdornmentInfo adornmentInfo = new AdornmentInfo(this, element, pixelLocation);
			this._adornments[element] = adornmentInfo;

			if (this.Children.Contains(element) == false)
				this.Children.Add(element);

			return adornmentInfo;
		}

		#endregion //AddAdornment

		#region RemoveAdornment

		/// <summary>
		/// Removes an element added with <see cref="AddAdornment"/> from the layer that shows it.
		/// </summary>
		/// <param name="adornmentInfo">The object returned by <see cref="AddAdornment"/>.</param>
		internal void RemoveAdornment(AdornmentInfo adornmentInfo)
		{
			if (adornmentInfo == null)
				return;

			AdornmentLayer layer = adornmentInfo.Layer;
			AdornmentInfo currentInfo;

			if (layer._adornments.TryGetValue(adornmentInfo.Element, out currentInfo) && currentInfo == adornmentInfo)
			{
				layer._adornments.Remove(adornmentInfo.Element);
				layer.Children.Remove(adornmentInfo.Element);
			}
		}

		#endregion //RemoveAdornment

		#endregion //Methods

		#region Base Class Overrides

		#region ArrangeOverride

		/// <summary>
		/// Places each adornment at its pixel location with its desired size.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (UIElement child in this.InternalChildren)
			{
				AdornmentInfo adornmentInfo;
				Point location = this._adornments.TryGetValue(child, out adornmentInfo) ? adornmentInfo.PixelLocation : new Point();

				child.Arrange(new Rect(location, child.DesiredSize));
			}

			return finalSize;
		}

		#endregion //ArrangeOverride

		#region MeasureOverride

		/// <summary>
		/// Measures the adornments at their natural size; the layer itself asks for no space.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			Size infinity = new Size(double.PositiveInfinity, double.PositiveInfinity);

			foreach (UIElement child in this.InternalChildren)
				child.Measure(infinity);

			return new Size();
		}

		#endregion //MeasureOverride

		#endregion //Base Class Overrides
	}
}
