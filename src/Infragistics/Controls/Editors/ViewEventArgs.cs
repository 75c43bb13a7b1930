using System;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="XamRichTextEditor.ViewLoaded"/> and <see cref="XamRichTextEditor.ViewUnloaded"/> events.
	/// </summary>
	public class ViewEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="ViewEventArgs"/> class.
		/// </summary>
		/// <param name="view">The view that was loaded or unloaded.</param>
		public ViewEventArgs(RichDocumentView view)
		{
			this.View = view;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the view that was loaded or unloaded.
		/// </summary>
		public RichDocumentView View { get; private set; }

		#endregion //Properties
	}
}
