// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The formatting of a paragraph. Nullable values are null when not set.
	/// </summary>
	public class ParagraphSettings
	{
		#region Properties

		/// <summary>Gets/sets the horizontal alignment of the lines.</summary>
		public ParagraphAlignment? ParagraphAlignment { get; set; }

		/// <summary>Gets/sets the indent of the lines from the left edge.</summary>
		public Extent? LeftIndent { get; set; }

		/// <summary>Gets/sets the space above the paragraph.</summary>
		public Extent? SpacingBefore { get; set; }

		/// <summary>Gets/sets the space below the paragraph.</summary>
		public Extent? SpacingAfter { get; set; }

		/// <summary>Gets/sets the shading behind the paragraph.</summary>
		public Shading? Shading { get; set; }

		/// <summary>Gets/sets the borders of the paragraph (null: none).</summary>
		public BlockNodeBorders Borders { get; set; }

		/// <summary>
		/// Returns true when the paragraph has custom tab stops; no paragraph is given any (tabs stop every half inch).
		/// </summary>
		public bool HasTabStops
		{
			get { return false; }
		}

		#endregion //Properties

		#region Methods

		internal ParagraphSettings Clone()
		{
			return (ParagraphSettings)this.MemberwiseClone();
		}

		/// <summary>
		/// Copies the values that are set on the other settings onto these.
		/// </summary>
		internal void MergeFrom(ParagraphSettings other)
		{
			if (other == null)
				return;

			if (other.ParagraphAlignment != null) this.ParagraphAlignment = other.ParagraphAlignment;
			if (other.LeftIndent != null) this.LeftIndent = other.LeftIndent;
			if (other.SpacingBefore != null) this.SpacingBefore = other.SpacingBefore;
			if (other.SpacingAfter != null) this.SpacingAfter = other.SpacingAfter;
			if (other.Shading != null) this.Shading = other.Shading;
			if (other.Borders != null) this.Borders = other.Borders;
		}

		/// <summary>
		/// Clears every value that differs from the other settings' value.
		/// </summary>
		internal void IntersectWith(ParagraphSettings other)
		{
			if (this.ParagraphAlignment != other.ParagraphAlignment) this.ParagraphAlignment = null;
			if (this.LeftIndent != other.LeftIndent) this.LeftIndent = null;
			if (this.SpacingBefore != other.SpacingBefore) this.SpacingBefore = null;
			if (this.SpacingAfter != other.SpacingAfter) this.SpacingAfter = null;
			if (this.Shading != other.Shading) this.Shading = null;
			if (this.Borders != other.Borders) this.Borders = null;
		}

		#endregion //Methods
	}
}
