using System;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="XamRichTextEditor.ActiveDocumentViewChanged"/> event.
	/// </summary>
	public class ActiveDocumentViewChangedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="ActiveDocumentViewChangedEventArgs"/> class.
		/// </summary>
		/// <param name="oldView">The view that was active before the change, or null.</param>
		/// <param name="newView">The view that is active now, or null.</param>
		public ActiveDocumentViewChangedEventArgs(RichDocumentView oldView, RichDocumentView newView)
		{
			this.OldView = oldView;
			this.NewView = newView;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the view that was active before the change, or null if there was none.
		/// </summary>
		public RichDocumentView OldView { get; private set; }

		/// <summary>
		/// Returns the view that is active now, or null if there is none.
		/// </summary>
		public RichDocumentView NewView { get; private set; }

		#endregion //Properties
	}
}
