// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A range of document offsets: a start and a length.
	/// </summary>
	public struct DocumentSpan
	{
		#region Member Variables

		private readonly int _start;
		private readonly int _length;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a span of the given length starting at the given offset.
		/// </summary>
		public DocumentSpan(int start, int length)
		{
			this._start = start;
			this._length = length;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the first offset of the span.</summary>
		public int Start
		{
			get { return this._start; }
		}

		/// <summary>Returns the offset just after the span.</summary>
		public int End
		{
			get { return this._start + this._length; }
		}

		/// <summary>Returns the number of offsets in the span.</summary>
		public int Length
		{
			get { return this._length; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns true when the offset lies in the span (Start inclusive, End exclusive).
		/// </summary>
		public bool Contains(int documentOffset)
		{
			return documentOffset >= this._start && documentOffset < this.End;
		}

		#endregion //Methods
	}
}
