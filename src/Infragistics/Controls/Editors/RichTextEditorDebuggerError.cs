namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Levels of the messages the editor logs to an attached debugger (see RichTextEditorUtilities.LogDebuggerError).
	/// </summary>
	internal static class RichTextEditorDebuggerError
	{
		/// <summary>
		/// A problem while displaying a <see cref="RichDocumentView"/> (for example caret layout information that is not available).
		/// </summary>
		public const int RichTextViewDisplay = 0;
	}
}
