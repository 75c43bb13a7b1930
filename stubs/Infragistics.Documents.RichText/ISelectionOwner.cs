// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using Infragistics.Documents.RichText.Serialization;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The view that owns a <see cref="Selection"/>: it supplies the editor's settings and is told before and after each navigation,
	/// edit and clipboard operation (so that it can keep the caret in view and wrap edits in undo transactions).
	/// </summary>
	public interface ISelectionOwner
	{
		/// <summary>
		/// Returns the comma separated clipboard formats the editor accepts when pasting.
		/// </summary>
		string ClipboardFormats { get; }

		/// <summary>
		/// Returns the providers that write the selection to the clipboard and read clipboard data, in order of preference.
		/// </summary>
		List<SerializationProviderBase> ClipboardSerializationProviders { get; }

		/// <summary>
		/// Returns true when the content may not be changed.
		/// </summary>
		bool IsReadOnlyResolved { get; }

		/// <summary>
		/// Returns true when edits are recorded for undo.
		/// </summary>
		bool IsUndoEnabled { get; }

		/// <summary>
		/// Returns the horizontal position (layout coordinates) the caret keeps when moving up and down.
		/// </summary>
		double PreferredCaretOffsetX { get; }

		/// <summary>
		/// Returns the top of the caret as displayed, in layout coordinates.
		/// </summary>
		double CaretOverallOffsetY { get; }

		/// <summary>
		/// Returns the vertical scroll offset of the view.
		/// </summary>
		double VerticalViewOffset { get; }

		/// <summary>
		/// Called after a clipboard operation was executed.
		/// </summary>
		void OnClipboardOperationExecuted(RichTextClipboardOperationEventArgs args);

		/// <summary>
		/// Called before a clipboard operation; setting Cancel on the arguments stops it.
		/// </summary>
		void OnClipboardOperationExecuting(RichTextClipboardOperationCancelEventArgs args);

		/// <summary>
		/// Called before the selected content is replaced with text.
		/// </summary>
		void OnSelectionReplacingText(DocumentSpan documentSpanAffected);

		/// <summary>
		/// Called after the selected content was replaced; <paramref name="error"/> is empty on success.
		/// </summary>
		void OnSelectionReplacedText(string error);

		/// <summary>
		/// Called before the selected content is deleted or formatted.
		/// </summary>
		void OnSelectionModifyingSelectedContent();

		/// <summary>
		/// Called after the selected content was deleted or formatted; <paramref name="error"/> is empty on success.
		/// </summary>
		void OnSelectionModifiedSelectedContent(string error, bool preserveSelection);

		/// <summary>
		/// Called before the selection navigates away from <paramref name="oldDocumentOffset"/>.
		/// </summary>
		void OnSelectionNavigating(int oldDocumentOffset);

		/// <summary>
		/// Called after the selection navigated to <paramref name="newDocumentOffset"/>.
		/// </summary>
		/// <param name="newDocumentOffset">The new caret offset.</param>
		/// <param name="offsetXUpdated">True when the caret's new horizontal position becomes the preferred one (false for up/down moves).</param>
		/// <param name="navigatedToStartOfLine">True when the caret is to be shown at the start of a line.</param>
		/// <param name="navigatedToEndOfLine">True when the caret is to be shown at the end of a line.</param>
		void OnSelectionNavigated(int newDocumentOffset, bool offsetXUpdated, bool navigatedToStartOfLine, bool navigatedToEndOfLine);

		/// <summary>
		/// Asks the editor to refresh the state of its commands.
		/// </summary>
		void RefreshCommandsCanExecute();
	}
}
