// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A document offset together with the document version it belongs to, so that it can follow later changes.
	/// </summary>
	public struct VersionedDocumentOffset
	{
		#region Member Variables

		private readonly int _offset;
		private readonly RichTextDocumentVersion _version;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates an offset of the current version of the document.
		/// </summary>
		public VersionedDocumentOffset(RichTextDocument document, int offset)
		{
			this._offset = offset;
			this._version = document != null ? document.CurrentVersion : null;
		}

		internal VersionedDocumentOffset(int offset, RichTextDocumentVersion version)
		{
			this._offset = offset;
			this._version = version;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the offset in its version.</summary>
		public int Offset
		{
			get { return this._offset; }
		}

		/// <summary>Returns the version the offset belongs to (null for an offset made without a document).</summary>
		public RichTextDocumentVersion Version
		{
			get { return this._version; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns the offset translated to the target version, following the changes made since.
		/// </summary>
		internal int GetOffset(RichTextDocumentVersion target, OffsetTrackingMode mode)
		{
			if (this._version == null || target == null)
				return this._offset;

			return this._version.TranslateOffset(this._offset, target, mode);
		}

		/// <summary>
		/// Returns this offset translated to the current version of its document (kept within the document).
		/// </summary>
		internal VersionedDocumentOffset TranslateToCurrentVersion(OffsetTrackingMode mode)
		{
			RichTextDocument document = this._version != null ? this._version.Document : null;

			if (document == null)
				return this;

			RichTextDocumentVersion current = document.CurrentVersion;

			if (current == this._version)
				return this;

			int offset = this.GetOffset(current, mode);
			offset = System.Math.Max(0, System.Math.Min(offset, document.AggregateOffsetCount));
			return new VersionedDocumentOffset(offset, current);
		}

		#endregion //Methods

		#region Operators

		/// <summary>
		/// Returns the offset (in its own version).
		/// </summary>
		public static implicit operator int(VersionedDocumentOffset offset)
		{
			return offset._offset;
		}

		#endregion //Operators
	}
}
