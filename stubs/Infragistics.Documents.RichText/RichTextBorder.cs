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
		/// Returns the style used for the same border on the bottom or right side, where the order of its lines is mirrored
		/// (thin-thick becomes thick-thin).
		/// </summary>
		public RichTextBorderType BottomRightComplement
		{
			get
			{
				switch (this._borderType)
				{
					case RichTextBorderType.ThinThickSmallGap: return RichTextBorderType.ThickThinSmallGap;
					case RichTextBorderType.ThinThickMediumGap: return RichTextBorderType.ThickThinMediumGap;
					case RichTextBorderType.ThinThickLargeGap: return RichTextBorderType.ThickThinLargeGap;
					case RichTextBorderType.ThickThinSmallGap: return RichTextBorderType.ThinThickSmallGap;
					case RichTextBorderType.ThickThinMediumGap: return RichTextBorderType.ThinThickMediumGap;
					case RichTextBorderType.ThickThinLargeGap: return RichTextBorderType.ThinThickLargeGap;
					default: return this._borderType;
				}
			}
		}

		/// <summary>Returns the overall thickness of the border.</summary>
		public Extent BorderThickness
		{
			get { return this._borderType == RichTextBorderType.None ? default(Extent) : this._borderThickness; }
		}

		internal ColorInfo Color
		{
			get { return this._color; }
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

		private void EnsureSegments()
		{
			if (this._lineSegmentExtents != null)
				return;

			double total = this._borderThickness.LogicalPixels;
			double thin = System.Math.Max(0.75, total / 4);
			double[] lines;
			double gap;

			switch (this._borderType)
			{
				case RichTextBorderType.None:
					lines = new double[0];
					gap = 0;
					break;
				case RichTextBorderType.ThinThickSmallGap:
				case RichTextBorderType.ThinThickMediumGap:
				case RichTextBorderType.ThinThickLargeGap:
					lines = new double[] { thin, total };
					gap = GetGap(this._borderType, thin, total);
					break;
				case RichTextBorderType.ThickThinSmallGap:
				case RichTextBorderType.ThickThinMediumGap:
				case RichTextBorderType.ThickThinLargeGap:
					lines = new double[] { total, thin };
					gap = GetGap(this._borderType, thin, total);
					break;
				case RichTextBorderType.ThinThickThinSmallGap:
					lines = new double[] { thin, total, thin };
					gap = thin;
					break;
				case RichTextBorderType.TripleDash:
					lines = new double[] { total, total, total };
					gap = total;
					break;
				default:
					lines = new double[] { total };
					gap = 0;
					break;
			}

			Extent[] extents = new Extent[lines.Length];
			Extent[] spacings = new Extent[lines.Length];

			for (int i = 0; i < lines.Length; i++)
			{
				extents[i] = Extent.FromLogicalPixels(lines[i]);
				spacings[i] = Extent.FromLogicalPixels(i == 0 ? 0 : gap);
			}

			this._lineSegmentSpacings = spacings;
			this._lineSegmentExtents = extents;
		}

		private static double GetGap(RichTextBorderType borderType, double thin, double total)
		{
			switch (borderType)
			{
				case RichTextBorderType.ThinThickSmallGap:
				case RichTextBorderType.ThickThinSmallGap:
					return thin;
				case RichTextBorderType.ThinThickMediumGap:
				case RichTextBorderType.ThickThinMediumGap:
					return total / 2;
				default:
					return total;
			}
		}

		#endregion //Methods
	}
}
