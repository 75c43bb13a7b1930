namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// The actions a <see cref="RichTextEditorCommand"/> performs on the active view of a <see cref="XamRichTextEditor"/>.
	/// </summary>
	public enum RichTextEditorCommandType
	{
		/// <summary>
		/// Moves the selected content to the clipboard.
		/// </summary>
		Cut,

		/// <summary>
		/// Copies the selected content to the clipboard.
		/// </summary>
		Copy,

		/// <summary>
		/// Replaces the selection with the content of the clipboard.
		/// </summary>
		Paste,

		/// <summary>
		/// Undoes the last change of the document.
		/// </summary>
		Undo,

		/// <summary>
		/// Redoes the last undone change of the document.
		/// </summary>
		Redo,

		/// <summary>
		/// Deletes the selection, or the character after the caret (Delete key).
		/// </summary>
		Delete,

		/// <summary>
		/// Opens the context menu of the active view at the caret.
		/// </summary>
		ContextMenu,

		/// <summary>
		/// Deletes the selection, or the character before the caret (Backspace key).
		/// </summary>
		Backspace,

		/// <summary>
		/// Centers the selected paragraphs.
		/// </summary>
		AlignParagraphContentCenter,

		/// <summary>
		/// Justifies the selected paragraphs.
		/// </summary>
		AlignParagraphContentJustified,

		/// <summary>
		/// Aligns the selected paragraphs to the left.
		/// </summary>
		AlignParagraphContentLeft,

		/// <summary>
		/// Aligns the selected paragraphs to the right.
		/// </summary>
		AlignParagraphContentRight,

		/// <summary>
		/// Makes the font of the selection one size step smaller.
		/// </summary>
		ShrinkFont,

		/// <summary>
		/// Makes the font of the selection one size step larger.
		/// </summary>
		GrowFont,

		/// <summary>
		/// Decreases the list level of selected list paragraphs, or the indentation of other paragraphs.
		/// </summary>
		DecreaseIndentLevel,

		/// <summary>
		/// Increases the list level of selected list paragraphs, or the indentation of other paragraphs.
		/// </summary>
		IncreaseIndentLevel,

		/// <summary>
		/// Deletes up to the end of the current word (Ctrl+Delete).
		/// </summary>
		DeleteNextWord,

		/// <summary>
		/// Deletes back to the beginning of the current word (Ctrl+Backspace).
		/// </summary>
		DeletePreviousWord,

		/// <summary>
		/// Moves the caret down one line.
		/// </summary>
		MoveDown,

		/// <summary>
		/// Moves the caret up one line.
		/// </summary>
		MoveUp,

		/// <summary>
		/// Moves the caret down one page of the view.
		/// </summary>
		MoveDownByPage,

		/// <summary>
		/// Moves the caret up one page of the view.
		/// </summary>
		MoveUpByPage,

		/// <summary>
		/// Moves the caret to the next character.
		/// </summary>
		MoveToNextCharacter,

		/// <summary>
		/// Moves the caret to the previous character.
		/// </summary>
		MoveToPreviousCharacter,

		/// <summary>
		/// Moves the caret to the start of the next word.
		/// </summary>
		MoveToNextWord,

		/// <summary>
		/// Moves the caret to the start of the previous word.
		/// </summary>
		MoveToPreviousWord,

		/// <summary>
		/// Moves the caret to the start of the document.
		/// </summary>
		MoveToStartOfDocument,

		/// <summary>
		/// Moves the caret to the end of the document.
		/// </summary>
		MoveToEndOfDocument,

		/// <summary>
		/// Moves the caret to the start of its line.
		/// </summary>
		MoveToStartOfLine,

		/// <summary>
		/// Moves the caret to the end of its line.
		/// </summary>
		MoveToEndOfLine,

		/// <summary>
		/// Extends the selection up one line.
		/// </summary>
		SelectUp,

		/// <summary>
		/// Extends the selection down one line.
		/// </summary>
		SelectDown,

		/// <summary>
		/// Extends the selection down one page of the view.
		/// </summary>
		SelectDownByPage,

		/// <summary>
		/// Extends the selection up one page of the view.
		/// </summary>
		SelectUpByPage,

		/// <summary>
		/// Extends the selection by the next character.
		/// </summary>
		SelectNextCharacter,

		/// <summary>
		/// Extends the selection by the previous character.
		/// </summary>
		SelectPreviousCharacter,

		/// <summary>
		/// Extends the selection to the start of the document.
		/// </summary>
		SelectToStartOfDocument,

		/// <summary>
		/// Extends the selection to the end of the document.
		/// </summary>
		SelectToEndOfDocument,

		/// <summary>
		/// Extends the selection to the start of the line.
		/// </summary>
		SelectToStartOfLine,

		/// <summary>
		/// Extends the selection to the end of the line.
		/// </summary>
		SelectToEndOfLine,

		/// <summary>
		/// Toggles bold formatting of the selection.
		/// </summary>
		ToggleBoldFormatting,

		/// <summary>
		/// Toggles italic formatting of the selection.
		/// </summary>
		ToggleItalicFormatting,

		/// <summary>
		/// Toggles single underline formatting of the selection.
		/// </summary>
		ToggleSingleUnderlineFormatting,

		/// <summary>
		/// Switches the editor between inserting and overwriting typed text.
		/// </summary>
		ToggleInsert,

		/// <summary>
		/// Toggles subscript formatting of the selection.
		/// </summary>
		ToggleSubscript,

		/// <summary>
		/// Toggles superscript formatting of the selection.
		/// </summary>
		ToggleSuperscript,

		/// <summary>
		/// Turns the selected paragraphs into a bulleted list, or back into plain paragraphs.
		/// </summary>
		ToggleBullets,

		/// <summary>
		/// Turns the selected paragraphs into a numbered list, or back into plain paragraphs.
		/// </summary>
		ToggleNumbering
	}
}
