// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A version of the content of a document. Versions of one content lineage know the changes between them, so offsets can be
	/// translated from one to a later one.
	/// </summary>
	public class RichTextDocumentVersion
	{
		#region Member Variables

		private readonly RichTextDocument _document;
		private readonly List<DocumentChange[]> _lineage;
		private readonly int _index;
		private readonly int _version;

		#endregion //Member Variables

		#region Constructor

		private RichTextDocumentVersion(RichTextDocument document, List<DocumentChange[]> lineage, int index, int version)
		{
			this._document = document;
			this._lineage = lineage;
			this._index = index;
			this._version = version;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the number of the version; it increases with every change of the document.
		/// </summary>
		public int Version
		{
			get { return this._version; }
		}

		internal RichTextDocument Document
		{
			get { return this._document; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns true when the other version belongs to the same content lineage (offsets translate between them); false for
		/// another document or after the whole content was replaced.
		/// </summary>
		public bool IsCompatibleWith(RichTextDocumentVersion other)
		{
			return other != null && other._lineage == this._lineage;
		}

		internal static RichTextDocumentVersion CreateInitial(RichTextDocument document, int version)
		{
			return new RichTextDocumentVersion(document, new List<DocumentChange[]>(), 0, version);
		}

		internal RichTextDocumentVersion CreateNext(DocumentChange[] changes, int version)
		{
			// Only the latest version of a lineage gets a successor.
			this._lineage.Add(changes);
			return new RichTextDocumentVersion(this._document, this._lineage, this._index + 1, version);
		}

		/// <summary>
		/// Returns where an offset of this version is in the target version (the offset unchanged when the versions are not
		/// compatible or the target is older).
		/// </summary>
		internal int TranslateOffset(int offset, RichTextDocumentVersion target, OffsetTrackingMode mode)
		{
			if (this.IsCompatibleWith(target) == false)
				return offset;

			for (int i = this._index; i < target._index; i++)
			{
				foreach (DocumentChange change in this._lineage[i])
					offset = change.Translate(offset, mode);
			}

			return offset;
		}

		#endregion //Methods
	}
}
