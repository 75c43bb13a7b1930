// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.ComponentModel;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Event arguments for a clipboard operation about to be executed; setting Cancel stops it.
	/// </summary>
	public class RichTextClipboardOperationCancelEventArgs : CancelEventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates the arguments for the given operation.
		/// </summary>
		/// <param name="clipboardOperation">The operation about to be executed.</param>
		public RichTextClipboardOperationCancelEventArgs(ClipboardOperation clipboardOperation)
		{
			this.ClipboardOperation = clipboardOperation;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the operation about to be executed.
		/// </summary>
		public ClipboardOperation ClipboardOperation { get; private set; }

		#endregion //Properties
	}
}
