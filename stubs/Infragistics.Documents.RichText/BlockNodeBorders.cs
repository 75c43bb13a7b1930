// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The four borders of a block (paragraph or table cell); a side may be null when it has no border.
	/// </summary>
	public class BlockNodeBorders
	{
		#region Member Variables

		private readonly RichTextBorder _left;
		private readonly RichTextBorder _top;
		private readonly RichTextBorder _right;
		private readonly RichTextBorder _bottom;

		#endregion //Member Variables

		#region Constructor

		internal BlockNodeBorders(RichTextBorder left, RichTextBorder top, RichTextBorder right, RichTextBorder bottom)
		{
			this._left = left;
			this._top = top;
			this._right = right;
			this._bottom = bottom;
		}

		internal BlockNodeBorders(RichTextBorder all)
			: this(all, all, all, all)
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the left border.</summary>
		public RichTextBorder Left
		{
			get { return this._left; }
		}

		/// <summary>Returns the top border.</summary>
		public RichTextBorder Top
		{
			get { return this._top; }
		}

		/// <summary>Returns the right border.</summary>
		public RichTextBorder Right
		{
			get { return this._right; }
		}

		/// <summary>Returns the bottom border.</summary>
		public RichTextBorder Bottom
		{
			get { return this._bottom; }
		}

		#endregion //Properties
	}
}
