using System;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="RichDocumentView.LayoutChanged"/> event, raised each time the layout of a view's text area was updated (after the view scrolled, was resized or its lines changed).
	/// </summary>
	public class RichDocumentViewLayoutChangedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="RichDocumentViewLayoutChangedEventArgs"/> class.
		/// </summary>
		public RichDocumentViewLayoutChangedEventArgs()
		{
		}

		#endregion //Constructor
	}
}
