// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A length, kept in logical pixels (1/96 inch) and readable in other units.
	/// </summary>
	public struct Extent
	{
		#region Member Variables

		private const double PointsPerInch = 72d;
		private const double PixelsPerInch = 96d;
		private static readonly Extent s_layoutPadding = new Extent(4, ExtentUnitType.LogicalPixels);
		private static double s_logicalToDevicePixelFactor = 1d;

		private readonly double _logicalPixels;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates an extent of the given value in the given unit.
		/// </summary>
		public Extent(double value, ExtentUnitType unitType)
		{
			switch (unitType)
			{
				case ExtentUnitType.Inch:
					this._logicalPixels = value * PixelsPerInch;
					break;
				case ExtentUnitType.Points:
					this._logicalPixels = value * PixelsPerInch / PointsPerInch;
					break;
				default:
					this._logicalPixels = value;
					break;
			}
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the extent in logical pixels (1/96 inch).
		/// </summary>
		public double LogicalPixels
		{
			get { return this._logicalPixels; }
		}

		/// <summary>
		/// Returns the extent in points (1/72 inch).
		/// </summary>
		public double Points
		{
			get { return this._logicalPixels * PointsPerInch / PixelsPerInch; }
		}

		/// <summary>
		/// Returns the horizontal padding of a layout: its content starts this far from its left edge.
		/// </summary>
		public static Extent LayoutPaddingX
		{
			get { return s_layoutPadding; }
		}

		/// <summary>
		/// Returns the vertical padding of a layout: its content starts this far from its top edge.
		/// </summary>
		public static Extent LayoutPaddingY
		{
			get { return s_layoutPadding; }
		}

		/// <summary>
		/// Gets/sets the size of a device pixel in logical pixels (1 at 96 dpi).
		/// </summary>
		public static double LogicalToDevicePixelFactor
		{
			get { return s_logicalToDevicePixelFactor; }
			set { s_logicalToDevicePixelFactor = value > 0 && double.IsInfinity(value) == false ? value : 1d; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Rounds a logical pixel value to the nearest whole device pixel.
		/// </summary>
		public static double RoundToIntegralDevicePixel(double value)
		{
			double factor = s_logicalToDevicePixelFactor;
			return Math.Round(value / factor) * factor;
		}

		/// <summary>
		/// Returns the amount to add to a logical pixel offset so that it falls on a whole device pixel.
		/// </summary>
		/// <param name="offset">The offset in logical pixels.</param>
		/// <param name="isHorizontal">True for a horizontal offset; the factor is the same in both directions.</param>
		public static double CalculateDpiOffsetAdjustment(double offset, bool isHorizontal)
		{
			return RoundToIntegralDevicePixel(offset) - offset;
		}

		internal static Extent FromLogicalPixels(double value)
		{
			return new Extent(value, ExtentUnitType.LogicalPixels);
		}

		internal static Extent FromPoints(double value)
		{
			return new Extent(value, ExtentUnitType.Points);
		}

		#endregion //Methods

		#region Operators

		/// <summary>Returns true when a is longer than b.</summary>
		public static bool operator >(Extent a, Extent b)
		{
			return a._logicalPixels > b._logicalPixels;
		}

		/// <summary>Returns true when a is shorter than b.</summary>
		public static bool operator <(Extent a, Extent b)
		{
			return a._logicalPixels < b._logicalPixels;
		}

		/// <summary>Returns true when both have the same length.</summary>
		public static bool operator ==(Extent a, Extent b)
		{
			return a._logicalPixels == b._logicalPixels;
		}

		/// <summary>Returns true when the lengths differ.</summary>
		public static bool operator !=(Extent a, Extent b)
		{
			return a._logicalPixels != b._logicalPixels;
		}

		#endregion //Operators
	}
}
