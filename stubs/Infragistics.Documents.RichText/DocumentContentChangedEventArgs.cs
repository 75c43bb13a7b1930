// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The arguments of <see cref="RichTextDocument.ContentChanged"/>.
	/// </summary>
	public class DocumentContentChangedEventArgs : EventArgs
	{
		#region Member Variables

		private readonly DocumentChangeType _changeType;
		private readonly RichTextDocumentVersion _version;

		#endregion //Member Variables

		#region Constructor

		internal DocumentContentChangedEventArgs(DocumentChangeType changeType, RichTextDocumentVersion version)
		{
			this._changeType = changeType;
			this._version = version;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns whether text/structure changed or only formatting.
		/// </summary>
		public DocumentChangeType ChangeType
		{
			get { return this._changeType; }
		}

		/// <summary>
		/// Returns the document version the change produced.
		/// </summary>
		internal RichTextDocumentVersion Version
		{
			get { return this._version; }
		}

		#endregion //Properties
	}
}
