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

		#endregion //Member Variables

		#region Constructor

		internal DocumentContentChangedEventArgs(DocumentChangeType changeType)
		{
			this._changeType = changeType;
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

		#endregion //Properties
	}
}
