using System;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the SelectionChanged events of the <see cref="XamRichTextEditor"/> and the <see cref="RichDocumentView"/>.
	/// </summary>
	public class RichTextSelectionChangedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="RichTextSelectionChangedEventArgs"/> class.
		/// </summary>
		/// <param name="documentView">The view whose selection changed.</param>
		public RichTextSelectionChangedEventArgs(RichDocumentView documentView)
		{
			this.DocumentView = documentView;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the view whose selection changed; its <see cref="RichDocumentView.Selection"/> holds the new selection.
		/// </summary>
		public RichDocumentView DocumentView { get; private set; }

		#endregion //Properties
	}
}
