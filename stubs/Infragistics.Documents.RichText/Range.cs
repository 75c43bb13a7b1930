// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A span of a document selected by a <see cref="Selection"/>, with both ends tied to the document version they were taken at.
	/// </summary>
	public class Range
	{
		#region Member Variables

		private readonly VersionedDocumentOffset _start;
		private readonly VersionedDocumentOffset _end;

		#endregion //Member Variables

		#region Constructor

		internal Range(VersionedDocumentOffset start, VersionedDocumentOffset end)
		{
			this._start = start;
			this._end = end;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the offset of the first selected position.
		/// </summary>
		public int Start
		{
			get { return this._start.Offset; }
		}

		/// <summary>
		/// Returns the offset just after the last selected position.
		/// </summary>
		public int End
		{
			get { return this._end.Offset; }
		}

		/// <summary>
		/// Returns the number of selected offsets.
		/// </summary>
		public int Length
		{
			get { return this.End - this.Start; }
		}

		/// <summary>
		/// Returns the start with the document version it belongs to.
		/// </summary>
		public VersionedDocumentOffset StartVersioned
		{
			get { return this._start; }
		}

		/// <summary>
		/// Returns the end with the document version it belongs to.
		/// </summary>
		public VersionedDocumentOffset EndVersioned
		{
			get { return this._end; }
		}

		internal DocumentSpan Span
		{
			get { return new DocumentSpan(this.Start, this.Length); }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns a copy of this range.
		/// </summary>
		public Range Clone()
		{
			return new Range(this._start, this._end);
		}

		/// <summary>
		/// Returns true when the span from <paramref name="start"/> to <paramref name="end"/> lies inside this range.
		/// </summary>
		/// <param name="start">The first offset of the span.</param>
		/// <param name="end">The offset just after the span.</param>
		public bool Contains(int start, int end)
		{
			return start >= this.Start && end <= this.End;
		}

		#endregion //Methods
	}
}
