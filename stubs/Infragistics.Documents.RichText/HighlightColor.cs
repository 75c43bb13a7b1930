// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The highlight colour of text (the marker pen colour); a transparent value means no highlight.
	/// </summary>
	public struct HighlightColor
	{
		#region Member Variables

		private readonly uint _argb;

		#endregion //Member Variables

		#region Properties

		internal uint Argb
		{
			get { return this._argb; }
		}

		internal bool IsNone
		{
			get { return (this._argb >> 24) == 0; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns true when the object is the same highlight colour.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is HighlightColor && ((HighlightColor)obj)._argb == this._argb;
		}

		/// <summary>
		/// Returns a hash code of the colour.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)this._argb;
		}

		#endregion //Methods

		#region Operators

		/// <summary>Returns true when both are the same colour.</summary>
		public static bool operator ==(HighlightColor a, HighlightColor b)
		{
			return a._argb == b._argb;
		}

		/// <summary>Returns true when the colours differ.</summary>
		public static bool operator !=(HighlightColor a, HighlightColor b)
		{
			return a._argb != b._argb;
		}

		#endregion //Operators
	}
}
