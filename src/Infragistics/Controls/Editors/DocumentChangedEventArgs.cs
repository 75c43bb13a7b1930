using System;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="XamRichTextEditor.DocumentChanged"/> event, raised when the editor's
	/// <see cref="XamRichTextEditor.Document"/> is replaced by another document.
	/// </summary>
	public class DocumentChangedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="DocumentChangedEventArgs"/> class.
		/// </summary>
		/// <param name="oldDocument">The document the editor showed before, or null.</param>
		/// <param name="newDocument">The document the editor shows now, or null.</param>
		public DocumentChangedEventArgs(RichTextDocument oldDocument, RichTextDocument newDocument)
		{
			this.OldDocument = oldDocument;
			this.NewDocument = newDocument;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the document the editor showed before the change, or null.
		/// </summary>
		public RichTextDocument OldDocument { get; private set; }

		/// <summary>
		/// Returns the document the editor shows now, or null.
		/// </summary>
		public RichTextDocument NewDocument { get; private set; }

		#endregion //Properties
	}
}
