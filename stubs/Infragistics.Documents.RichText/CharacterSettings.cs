// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The formatting of text. Every value is nullable: null means "not set" (inherited or default).
	/// </summary>
	public class CharacterSettings
	{
		#region Constructor

		/// <summary>
		/// Creates settings with no value set.
		/// </summary>
		public CharacterSettings()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Gets/sets the font family name.</summary>
		public string FontName { get; set; }

		/// <summary>Gets/sets the font size.</summary>
		public Extent? FontSize { get; set; }

		/// <summary>Gets/sets whether the text is bold.</summary>
		public bool? Bold { get; set; }

		/// <summary>Gets/sets whether the text is italic.</summary>
		public bool? Italics { get; set; }

		/// <summary>Gets/sets the underline style.</summary>
		public UnderlineType? UnderlineType { get; set; }

		/// <summary>Gets/sets the underline colour (automatic: the text colour).</summary>
		public ColorInfo UnderlineColor { get; set; }

		/// <summary>Gets/sets whether the text is struck through with one line.</summary>
		public bool? StrikeThrough { get; set; }

		/// <summary>Gets/sets whether the text is struck through with two lines.</summary>
		public bool? DoubleStrikeThrough { get; set; }

		/// <summary>Gets/sets the text colour.</summary>
		public ColorInfo Color { get; set; }

		/// <summary>Gets/sets the highlight (marker) colour.</summary>
		public HighlightColor? HighlightColor { get; set; }

		/// <summary>Gets/sets the shading behind the text.</summary>
		public Shading? Shading { get; set; }

		/// <summary>Gets/sets the vertical alignment (subscript, superscript).</summary>
		public RunVerticalAlignment? VerticalAlignment { get; set; }

		/// <summary>Gets/sets whether the text shows in capitals.</summary>
		public bool? AllCaps { get; set; }

		/// <summary>Gets/sets whether lower case letters show as small capitals.</summary>
		public bool? SmallCaps { get; set; }

		internal bool IsEmpty
		{
			get
			{
				return this.FontName == null && this.FontSize == null && this.Bold == null && this.Italics == null &&
					this.UnderlineType == null && this.UnderlineColor == null && this.StrikeThrough == null &&
					this.DoubleStrikeThrough == null && this.Color == null && this.HighlightColor == null &&
					this.Shading == null && this.VerticalAlignment == null && this.AllCaps == null && this.SmallCaps == null;
			}
		}

		#endregion //Properties

		#region Methods

		internal CharacterSettings Clone()
		{
			return (CharacterSettings)this.MemberwiseClone();
		}

		/// <summary>
		/// Copies the values that are set on the other settings onto these.
		/// </summary>
		internal void MergeFrom(CharacterSettings other)
		{
			if (other == null)
				return;

			if (other.FontName != null) this.FontName = other.FontName;
			if (other.FontSize != null) this.FontSize = other.FontSize;
			if (other.Bold != null) this.Bold = other.Bold;
			if (other.Italics != null) this.Italics = other.Italics;
			if (other.UnderlineType != null) this.UnderlineType = other.UnderlineType;
			if (other.UnderlineColor != null) this.UnderlineColor = other.UnderlineColor;
			if (other.StrikeThrough != null) this.StrikeThrough = other.StrikeThrough;
			if (other.DoubleStrikeThrough != null) this.DoubleStrikeThrough = other.DoubleStrikeThrough;
			if (other.Color != null) this.Color = other.Color;
			if (other.HighlightColor != null) this.HighlightColor = other.HighlightColor;
			if (other.Shading != null) this.Shading = other.Shading;
			if (other.VerticalAlignment != null) this.VerticalAlignment = other.VerticalAlignment;
			if (other.AllCaps != null) this.AllCaps = other.AllCaps;
			if (other.SmallCaps != null) this.SmallCaps = other.SmallCaps;
		}

		/// <summary>
		/// Clears every value that differs from the other settings' value (what is left is common to both).
		/// </summary>
		internal void IntersectWith(CharacterSettings other)
		{
			if (this.FontName != other.FontName) this.FontName = null;
			if (this.FontSize != other.FontSize) this.FontSize = null;
			if (this.Bold != other.Bold) this.Bold = null;
			if (this.Italics != other.Italics) this.Italics = null;
			if (this.UnderlineType != other.UnderlineType) this.UnderlineType = null;
			if (this.UnderlineColor != other.UnderlineColor) this.UnderlineColor = null;
			if (this.StrikeThrough != other.StrikeThrough) this.StrikeThrough = null;
			if (this.DoubleStrikeThrough != other.DoubleStrikeThrough) this.DoubleStrikeThrough = null;
			if (this.Color != other.Color) this.Color = null;
			if (this.HighlightColor != other.HighlightColor) this.HighlightColor = null;
			if (this.Shading != other.Shading) this.Shading = null;
			if (this.VerticalAlignment != other.VerticalAlignment) this.VerticalAlignment = null;
			if (this.AllCaps != other.AllCaps) this.AllCaps = null;
			if (this.SmallCaps != other.SmallCaps) this.SmallCaps = null;
		}

		internal bool HasSameValues(CharacterSettings other)
		{
			if (other == null)
				return this.IsEmpty;

			return this.FontName == other.FontName && this.FontSize == other.FontSize && this.Bold == other.Bold &&
				this.Italics == other.Italics && this.UnderlineType == other.UnderlineType && this.UnderlineColor == other.UnderlineColor &&
				this.StrikeThrough == other.StrikeThrough && this.DoubleStrikeThrough == other.DoubleStrikeThrough &&
				this.Color == other.Color && this.HighlightColor == other.HighlightColor && this.Shading == other.Shading &&
				this.VerticalAlignment == other.VerticalAlignment && this.AllCaps == other.AllCaps && this.SmallCaps == other.SmallCaps;
		}

		/// <summary>
		/// Returns new settings holding the defaults overridden by the given local settings: every value but the highlight and shading is set.
		/// </summary>
		internal static CharacterSettings Resolve(CharacterSettings local)
		{
			CharacterSettings resolved = RichTextDocument.DefaultCharacterSettings.Clone();
			resolved.MergeFrom(local);
			return resolved;
		}

		#endregion //Methods
	}
}
