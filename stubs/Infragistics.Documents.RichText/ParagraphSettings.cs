// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Linq;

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
		/// Gets/sets the custom tab stop positions, measured from the left indent (null: none; default stops every half inch).
		/// </summary>
		internal IList<Extent> TabStops { get; set; }

		/// <summary>
		/// Returns true when the paragraph has custom tab stops.
		/// </summary>
		public bool HasTabStops
		{
			get { return this.TabStops != null && this.TabStops.Count > 0; }
		}

		#endregion //Properties

		#region Methods

		internal ParagraphSettings Clone()
		{
			ParagraphSettings clone = (ParagraphSettings)this.MemberwiseClone();

			if (this.TabStops != null)
				clone.TabStops = new List<Extent>(this.TabStops);

			return clone;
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
			if (other.TabStops != null) this.TabStops = new List<Extent>(other.TabStops);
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

			if (this.TabStops != null && (other.TabStops == null || this.TabStops.SequenceEqual(other.TabStops) == false))
				this.TabStops = null;
		}

		#endregion //Methods
	}
}
