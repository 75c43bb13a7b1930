// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// One elementary change of document offsets: at Offset, Removed offsets were replaced by Inserted offsets.
	/// </summary>
	internal struct DocumentChange
	{
		#region Member Variables

		internal readonly int Offset;
		internal readonly int Removed;
		internal readonly int Inserted;

		#endregion //Member Variables

		#region Constructor

		internal DocumentChange(int offset, int removed, int inserted)
		{
			this.Offset = offset;
			this.Removed = removed;
			this.Inserted = inserted;
		}

		#endregion //Constructor

		#region Methods

		/// <summary>
		/// Returns where an offset of the content before the change is in the content after it.
		/// </summary>
		internal int Translate(int offset, OffsetTrackingMode mode)
		{
			if (offset < this.Offset)
				return offset;

			if (offset > this.Offset + this.Removed || (offset == this.Offset + this.Removed && this.Removed > 0))
				return offset - this.Removed + this.Inserted;

			// At the change or inside the removed range.
			return mode == OffsetTrackingMode.Ahead ? this.Offset + this.Inserted : this.Offset;
		}

		#endregion //Methods
	}
}
