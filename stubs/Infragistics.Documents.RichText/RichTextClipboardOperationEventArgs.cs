// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Event arguments for a clipboard operation that has been executed.
	/// </summary>
	public class RichTextClipboardOperationEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates the arguments for the given operation.
		/// </summary>
		/// <param name="clipboardOperation">The operation that was executed.</param>
		public RichTextClipboardOperationEventArgs(ClipboardOperation clipboardOperation)
		{
			this.ClipboardOperation = clipboardOperation;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the operation that was executed.
		/// </summary>
		public ClipboardOperation ClipboardOperation { get; private set; }

		#endregion //Properties
	}
}
