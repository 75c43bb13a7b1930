// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// One side of the borders of a block: its line style, overall thickness and colour.
	/// </summary>
	public class RichTextBorder
	{
		#region Member Variables

		private readonly RichTextBorderType _borderType;
		private readonly Extent _borderThickness;
		private readonly ColorInfo _color;
		private Extent[] _lineSegmentExtents;
		private Extent[] _lineSegmentSpacings;

		#endregion //Member Variables

		#region Constructor

		internal RichTextBorder(RichTextBorderType borderType, Extent borderThickness, ColorInfo color)
		{
			this._borderType = borderType;
			this._borderThickness = borderThickness;
			this._color = color ?? ColorInfo.Automatic;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the line style.</summary>
		public RichTextBorderType BorderType
		{
			get { return this._borderType; }
		}

		/// <summary>
		/// Returns the style used for the same border on the bottom or right side, where the order of its lines is mirrored;
		/// only single borders are made, so it is the same style.
		/// </summary>
		public RichTextBorderType BottomRightComplement
		{
			get { return this._borderType; }
		}

		/// <summary>Returns the overall thickness of the border.</summary>
		public Extent BorderThickness
		{
			get { return this._borderType == RichTextBorderType.None ? default(Extent) : this._borderThickness; }
		}

		/// <summary>Returns the thickness of each line of the border, outermost first.</summary>
		public Extent[] LineSegmentExtents
		{
			get
			{
				this.EnsureSegments();
				return (Extent[])this._lineSegmentExtents.Clone();
			}
		}

		/// <summary>Returns the space before each line of the border (same count as <see cref="LineSegmentExtents"/>).</summary>
		public Extent[] LineSegmentSpacings
		{
			get
			{
				this.EnsureSegments();
				return (Extent[])this._lineSegmentSpacings.Clone();
			}
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns the colour of each line of the border, automatic colours resolved against the document background.
		/// </summary>
		public ColorInfo[] GetLineSegmentColors(NodeBase rootNode)
		{
			this.EnsureSegments();

			ColorInfo color = this._color;

			if (color.IsAutomatic)
				color = new ColorInfo(color.GetResolvedArgb(rootNode != null ? rootNode.Document : null, AutomaticColorUsageType.Foreground, null));

			ColorInfo[] colors = new ColorInfo[this._lineSegmentExtents.Length];

			for (int i = 0; i < colors.Length; i++)
				colors[i] = color;

			return colors;
		}

		// Only single borders are made: one line of the whole thickness, or none.
		private void EnsureSegments()
		{
			if (this._lineSegmentExtents != null)
				return;

			int count = this._borderType == RichTextBorderType.None ? 0 : 1;
			this._lineSegmentSpacings = new Extent[count];
			this._lineSegmentExtents = count == 0 ? new Extent[0] : new Extent[] { this._borderThickness };
		}

		#endregion //Methods
	}
}
