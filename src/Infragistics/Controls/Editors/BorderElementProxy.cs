using System.Windows;
using System.Windows.Media;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Describes one straight line segment of a block border, an underline or a strikethrough. The segment runs from
	/// (X1, Y1) to (X2, Y2) relative to the text area offsets; the <see cref="Primitives.BorderRenderingSurface"/> of the
	/// content host draws it.
	/// </summary>
	internal class BorderElementProxy
	{
		#region Constructor

		internal BorderElementProxy(double x1, double x2, double y1, double y2, double strokeThickness, ColorInfo color, Brush brush, DoubleCollection dashArray, double textAreaOffsetX, double textAreaOffsetY, bool isVertical)
		{
			this.X1 = x1;
			this.X2 = x2;
			this.Y1 = y1;
			this.Y2 = y2;
			this.StrokeThickness = strokeThickness;
			this.Color = color;
			this.Brush = brush;
			this.DashArray = dashArray;
			this.TextAreaOffsetX = textAreaOffsetX;
			this.TextAreaOffsetY = textAreaOffsetY;
			this.IsVertical = isVertical;
			this.EndOffsetInTextAreaCoords = isVertical ? textAreaOffsetY + y2 : textAreaOffsetX + x2;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets the brush of the line.
		/// </summary>
		internal Brush Brush { get; private set; }

		/// <summary>
		/// Gets the colour the brush was made from (proxies combine only when it matches).
		/// </summary>
		internal ColorInfo Color { get; private set; }

		/// <summary>
		/// Gets the dash pattern (in multiples of the thickness), or null for a solid line.
		/// </summary>
		internal DoubleCollection DashArray { get; private set; }

		/// <summary>
		/// Gets or sets where the segment ends along its direction, in text area coordinates.
		/// </summary>
		internal double EndOffsetInTextAreaCoords { get; set; }

		/// <summary>
		/// Gets whether the segment runs vertically.
		/// </summary>
		internal bool IsVertical { get; private set; }

		/// <summary>
		/// Gets the length of the segment.
		/// </summary>
		internal double Length
		{
			get { return this.EndOffsetInTextAreaCoords - this.StartOffsetInTextAreaCoords; }
		}

		/// <summary>
		/// Gets the position of the segment across its direction, in text area coordinates.
		/// </summary>
		internal double OtherDimensionOffsetInTextAreaCoords
		{
			get { return this.IsVertical ? this.TextAreaOffsetX + this.X1 : this.TextAreaOffsetY + this.Y1; }
		}

		/// <summary>
		/// Gets where the segment starts along its direction, in text area coordinates.
		/// </summary>
		internal double StartOffsetInTextAreaCoords
		{
			get { return this.IsVertical ? this.TextAreaOffsetY + this.Y1 : this.TextAreaOffsetX + this.X1; }
		}

		/// <summary>
		/// Gets the thickness of the line.
		/// </summary>
		internal double StrokeThickness { get; private set; }

		/// <summary>
		/// Gets the horizontal offset, in text area coordinates, that X1 and X2 are relative to.
		/// </summary>
		internal double TextAreaOffsetX { get; private set; }

		/// <summary>
		/// Gets the vertical offset, in text area coordinates, that Y1 and Y2 are relative to.
		/// </summary>
		internal double TextAreaOffsetY { get; private set; }

		/// <summary>
		/// Gets the start of the segment along X, relative to <see cref="TextAreaOffsetX"/>.
		/// </summary>
		internal double X1 { get; private set; }

		/// <summary>
		/// Gets or sets the end of the segment along X, relative to <see cref="TextAreaOffsetX"/>.
		/// </summary>
		internal double X2 { get; set; }

		/// <summary>
		/// Gets the start of the segment along Y, relative to <see cref="TextAreaOffsetY"/>.
		/// </summary>
		internal double Y1 { get; private set; }

		/// <summary>
		/// Gets or sets the end of the segment along Y, relative to <see cref="TextAreaOffsetY"/>.
		/// </summary>
		internal double Y2 { get; set; }

		#endregion //Properties

		#region Methods

		#region Draw

		/// <summary>
		/// Draws the segment shifted by the given amounts.
		/// </summary>
		/// <param name="drawingContext">The context to draw into.</param>
		/// <param name="offsetX">Added to every X coordinate.</param>
		/// <param name="offsetY">Added to every Y coordinate.</param>
		/// <param name="isStrokeBesideOffset">True when the stroke lies between the offset and the offset plus the thickness (block borders);
		/// false when it is centred on the offset (underlines and strikethroughs).</param>
		internal void Draw(DrawingContext drawingContext, double offsetX, double offsetY, bool isStrokeBesideOffset)
		{
			if (this.Brush == null || this.StrokeThickness <= 0)
				return;

			Pen pen = new Pen(this.Brush, this.StrokeThickness);

			if (this.DashArray != null && this.DashArray.Count > 0)
				pen.DashStyle = new DashStyle(this.DashArray, 0);

			if (pen.CanFreeze)
				pen.Freeze();

			double shift = isStrokeBesideOffset ? this.StrokeThickness / 2 : 0;
			double shiftX = this.IsVertical ? shift : 0;
			double shiftY = this.IsVertical ? 0 : shift;
			double baseX = this.TextAreaOffsetX + offsetX + shiftX;
			double baseY = this.TextAreaOffsetY + offsetY + shiftY;

			drawingContext.DrawLine(pen, new Point(baseX + this.X1, baseY + this.Y1), new Point(baseX + this.X2, baseY + this.Y2));
		}

		#endregion //Draw

		#endregion //Methods
	}
}
