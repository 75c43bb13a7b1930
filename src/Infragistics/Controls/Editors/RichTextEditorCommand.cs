/*
 * Turns a command type into one call on the editor's active view, through its Selection,
 * SelectionManager or KeyboardHandler. CanExecute checks that there is an editor with a document
 * and an active view, refuses document-changing commands when the editor is read-only, and adds
 * per-command checks. Execute repeats CanExecute, starts undo logging, and for most commands
 * clears the keyboard handler's cached Backspace settings before dispatching. The only state is
 * the command type, fixed at construction. Two static switches classify the types: one for
 * read-only blocking, one for resetting the Backspace settings.
 */
using System.Windows.Controls.Primitives;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A command of the <see cref="XamRichTextEditor"/>, identified by its <see cref="RichTextEditorCommandType"/>; the parameter of
	/// <see cref="Execute"/> and <see cref="CanExecute"/> is the editor, and the command acts on the editor's
	/// <see cref="XamRichTextEditor.ActiveDocumentView"/> the way the view's keyboard handler acts on the corresponding key.
	/// </summary>
	internal class RichTextEditorCommand : CommandBase
	{
		#region Member Variables

		/// <summary>
		/// Readonly, so an instance never changes its action; a different action needs a new
		/// instance.
		/// </summary>
		private readonly RichTextEditorCommandType _commandType;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a command of the specified type.
		/// </summary>
		/// <param name="commandType">The action the command performs.</param>
		public RichTextEditorCommand(RichTextEditorCommandType commandType)
		{
			this._commandType = commandType;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the action the command performs.
		/// </summary>
		internal RichTextEditorCommandType CommandType
		{
			get { return this._commandType; }
		}

		#endregion //Properties

		#region Base Class Overrides

		#region CanExecute

		/// <summary>
		/// Returns whether the command can act on the specified editor now.
		/// </summary>
		/// <param name="parameter">The <see cref="XamRichTextEditor"/>.</param>
		/// <returns>False when the parameter is not an editor with a document and an active view, for a command that changes the
		/// document while the editor is read-only, for Undo/Redo with nothing to undo/redo, for Cut/Copy without a selection, and for
		/// ContextMenu before the active view is shown.</returns>
		public override bool CanExecute(object parameter)
		{
			// The "as" cast turns null or any non-editor parameter into a plain false instead of
			// an exception.
			XamRichTextEditor editor = parameter as XamRichTextEditor;
			if (editor == null || editor.Document == null)
				return false;

			RichDocumentView documentView = editor.ActiveDocumentView;
			// Execute relies on this check to dereference ActiveDocumentView, its Selection and
			// its handlers without null tests of its own.
			if (documentView == null)
				return false;

			// This runs before the per-command switch, so a read-only editor refuses Undo, Redo,
			// Cut and Paste even when there is something to undo or to cut. Copy, ContextMenu,
			// ToggleInsert and the moving and selecting commands pass, because GetIsEditingCommand
			// returns false for them.
			if (editor.IsReadOnlyResolved && GetIsEditingCommand(this._commandType))
				return false;

			switch (this._commandType)
			{
				case RichTextEditorCommandType.Undo:
					return editor.Document.UndoManager.CanUndo;
				case RichTextEditorCommandType.Redo:
					return editor.Document.UndoManager.CanRedo;
				case RichTextEditorCommandType.Cut:
				case RichTextEditorCommandType.Copy:
					// The main range, or further (multi-selection, table cell) ranges, which are kept only when not empty.
					Selection selection = documentView.Selection;
					// A plain caret has Length 0 and one range, so it gives false. A selection
					// whose main range is empty but which holds two sorted ranges gives true.
					return selection.Length > 0 || selection.GetSortedRanges().Count > 1;
				case RichTextEditorCommandType.ContextMenu:
					// Both the view's presenter and the editor's layout panel must exist before
					// the menu is shown.
					return documentView.HasPresenter && editor.RichDocumentViewLayoutPanel != null;
			}

			// All remaining types, Paste included, run whenever the general checks above pass.
			return true;
		}

		#endregion //CanExecute

		#region Execute

		/// <summary>
		/// Performs the command on the active view of the specified editor, if it <see cref="CanExecute"/>.
		/// </summary>
		/// <param name="parameter">The <see cref="XamRichTextEditor"/>.</param>
		public override void Execute(object parameter)
		{
			// Execute checks again itself, so a caller that skips CanExecute still cannot get past
			// the read-only or empty-selection rules.
			if (this.CanExecute(parameter) == false)
				return;

			// The direct cast cannot fail here, since CanExecute returned true only for an editor
			// with an active view.
			XamRichTextEditor editor = (XamRichTextEditor)parameter;
			RichDocumentView documentView = editor.ActiveDocumentView;
			Selection selection = documentView.Selection;
			ViewSelectionManager selectionManager = documentView.SelectionManager;
			ViewKeyboardHandler keyboardHandler = documentView.KeyboardHandler;

			// As on every key the keyboard handler processes.
			RichTextEditorUtilities.StartUndoLogging(editor);

			// The reset comes before the action, so the action already works without the Backspace
			// settings. It happens for Paste, Undo, Redo, Delete, DeleteNextWord and every moving
			// and selecting command, but not for formatting, Cut, Copy, Backspace or
			// DeletePreviousWord.
			if (GetResetsCharacterSettingsFromLastBackspace(this._commandType))
				keyboardHandler.ResetCachedCharacterSettingsFromLastBackspace();

			switch (this._commandType)
			{
				#region Clipboard and undo

				case RichTextEditorCommandType.Cut:
					selection.Cut();
					break;
				case RichTextEditorCommandType.Copy:
					selection.Copy();
					break;
				case RichTextEditorCommandType.Paste:
					selection.Paste();
					break;
				case RichTextEditorCommandType.Undo:
					selectionManager.Undo();
					break;
				case RichTextEditorCommandType.Redo:
					selectionManager.Redo();
					break;

				#endregion //Clipboard and undo

				#region Deleting

				case RichTextEditorCommandType.Delete:
					selection.DeleteCurrentCharacter();
					break;
				case RichTextEditorCommandType.DeleteNextWord:
					selection.DeleteToEndOfCurrentWord();
					break;
				case RichTextEditorCommandType.DeletePreviousWord:
					selection.DeleteToBeginningOfCurrentWord();
					break;
				case RichTextEditorCommandType.Backspace:
					// Backspace goes through the keyboard handler rather than the selection, and
					// this command does not clear that handler's cached Backspace settings first.
					keyboardHandler.SimulateBackspace();
					break;

				#endregion //Deleting

				#region Paragraph formatting

				case RichTextEditorCommandType.AlignParagraphContentCenter:
					selection.AlignParagraphContentCenter();
					break;
				case RichTextEditorCommandType.AlignParagraphContentJustified:
					selection.AlignParagraphContentJustified();
					break;
				case RichTextEditorCommandType.AlignParagraphContentLeft:
					selection.AlignParagraphContentLeft();
					break;
				case RichTextEditorCommandType.AlignParagraphContentRight:
					selection.AlignParagraphContentRight();
					break;
				case RichTextEditorCommandType.DecreaseIndentLevel:
					// False asks ChangeIndentLevel to decrease the level, whether the selection
					// starts in a list or not.
					ChangeIndentLevel(documentView, false);
					break;
				case RichTextEditorCommandType.IncreaseIndentLevel:
					ChangeIndentLevel(documentView, true);
					break;
				case RichTextEditorCommandType.ToggleBullets:
					selection.ToggleBullets();
					break;
				case RichTextEditorCommandType.ToggleNumbering:
					selection.ToggleNumbering();
					break;

				#endregion //Paragraph formatting

				#region Character formatting

				case RichTextEditorCommandType.GrowFont:
					selection.GrowFont();
					break;
				case RichTextEditorCommandType.ShrinkFont:
					selection.ShrinkFont();
					break;
				case RichTextEditorCommandType.ToggleBoldFormatting:
					selection.ToggleBoldFormatting();
					break;
				case RichTextEditorCommandType.ToggleItalicFormatting:
					selection.ToggleItalicFormatting();
					break;
				case RichTextEditorCommandType.ToggleSingleUnderlineFormatting:
					selection.ToggleSingleUnderlineFormatting();
					break;
				case RichTextEditorCommandType.ToggleSubscript:
					selection.ToggleSubscriptFormatting();
					break;
				case RichTextEditorCommandType.ToggleSuperscript:
					selection.ToggleSuperscriptFormatting();
					break;

				#endregion //Character formatting

				#region Moving the caret

				case RichTextEditorCommandType.MoveDown:
					selection.MoveDown();
					break;
				case RichTextEditorCommandType.MoveUp:
					selection.MoveUp();
					break;
				case RichTextEditorCommandType.MoveDownByPage:
					selectionManager.MovePageDown();
					break;
				case RichTextEditorCommandType.MoveUpByPage:
					selectionManager.MovePageUp();
					break;
				case RichTextEditorCommandType.MoveToNextCharacter:
					selection.MoveToNextCharacter();
					break;
				case RichTextEditorCommandType.MoveToPreviousCharacter:
					selection.MoveToPreviousCharacter();
					break;
				case RichTextEditorCommandType.MoveToNextWord:
					selection.MoveToNextWord();
					break;
				case RichTextEditorCommandType.MoveToPreviousWord:
					selection.MoveToPreviousWord();
					break;
				case RichTextEditorCommandType.MoveToStartOfDocument:
					selection.MoveToStartOfDocument();
					break;
				case RichTextEditorCommandType.MoveToEndOfDocument:
					// A non-empty selection is collapsed before the move, so the move starts from
					// a caret. An empty selection skips the collapse.
					if (selection.Length > 0)
						selection.Collapse(SelectionCollapseDirection.BeforeCaretPosition);

					selection.MoveToEndOfDocument();
					// After the caret has moved, the vertical scroll bar is set to its maximum.
					ScrollToEnd(documentView);
					break;
				case RichTextEditorCommandType.MoveToStartOfLine:
					// Start of line collapses AfterCaretPosition, the opposite direction from the
					// end-of-line and end-of-document cases.
					if (selection.Length > 0)
						selection.Collapse(SelectionCollapseDirection.AfterCaretPosition);

					selection.MoveToStartOfLine();
					break;
				case RichTextEditorCommandType.MoveToEndOfLine:
					// Records whether a range was collapsed, because the paragraph-mark step below
					// applies only then.
					bool collapsed = selection.Length > 0;
					if (collapsed)
						selection.Collapse(SelectionCollapseDirection.BeforeCaretPosition);

					// Example: if collapsing leaves Start at offset 10, just after a paragraph
					// mark, the caret is set to 9, before the mark. MoveToEndOfLine then works
					// from that line rather than from the one after the mark.
					if (collapsed && documentView.GetIsDocumentOffsetAfterParagraphMark(selection.Start))
					{
						// Math.Max keeps the offset at 0 when Start is already 0, so SetRange
						// never gets a negative offset.
						int previousOffset = System.Math.Max(0, selection.Start - 1);
						selection.SetRange(previousOffset, previousOffset);
					}
					selection.MoveToEndOfLine();
					break;

				#endregion //Moving the caret

				#region Selecting

				case RichTextEditorCommandType.SelectUp:
					selection.SelectUp();
					break;
				case RichTextEditorCommandType.SelectDown:
					selection.SelectDown();
					break;
				case RichTextEditorCommandType.SelectDownByPage:
					selectionManager.SelectPageDown();
					break;
				case RichTextEditorCommandType.SelectUpByPage:
					selectionManager.SelectPageUp();
					break;
				case RichTextEditorCommandType.SelectNextCharacter:
					selection.SelectNextCharacter();
					break;
				case RichTextEditorCommandType.SelectPreviousCharacter:
					selection.SelectPreviousCharacter();
					break;
				case RichTextEditorCommandType.SelectToStartOfDocument:
					selection.SelectToStartOfDocument();
					break;
				case RichTextEditorCommandType.SelectToEndOfDocument:
					selection.SelectToEndOfDocument();
					// Scrolls to the bottom the same way as MoveToEndOfDocument.
					ScrollToEnd(documentView);
					break;
				case RichTextEditorCommandType.SelectToStartOfLine:
					selection.SelectToStartOfLine();
					break;
				case RichTextEditorCommandType.SelectToEndOfLine:
					selection.SelectToEndOfLine();
					break;

				#endregion //Selecting

				#region Others

				case RichTextEditorCommandType.ToggleInsert:
					// Only two modes are toggled: Insert becomes Overwrite, and any other value
					// becomes Insert.
					editor.TextUpdateMode = editor.TextUpdateMode == RichDocumentViewTextUpdateMode.Insert
						? RichDocumentViewTextUpdateMode.Overwrite
						: RichDocumentViewTextUpdateMode.Insert;
					break;
				case RichTextEditorCommandType.ContextMenu:
					// Reached only after CanExecute has confirmed the presenter and the layout
					// panel.
					documentView.ShowContextMenu();
					break;

				#endregion //Others
			}
		}

		#endregion //Execute

		#endregion //Base Class Overrides

		#region Methods

		#region ChangeIndentLevel

		// In a list the level of the list items changes; elsewhere the paragraphs' indentation, as the keyboard handler does for Tab.
		private static void ChangeIndentLevel(RichDocumentView documentView, bool increase)
		{
			Selection selection = documentView.Selection;

			// The choice depends only on where the selection starts. A selection that starts in a
			// list and runs past it takes the list path.
			if (documentView.SelectionManager.SelectionStartsInList)
			{
				if (increase)
					selection.IncreaseListIndent();
				else
					selection.DecreaseListIndent();

				return;
			}

			// The handler's flag means outdent, hence the negation: increase = true passes false.
			documentView.KeyboardHandler.PerformParagraphIndentOutdent(!increase, selection);
		}

		#endregion //ChangeIndentLevel

		#region GetIsEditingCommand

		/// <summary>
		/// Lists the commands that never change the document: Copy, ContextMenu, ToggleInsert and
		/// every moving and selecting command. Every other value returns true, so read-only mode
		/// blocks it by default.
		/// </summary>
		private static bool GetIsEditingCommand(RichTextEditorCommandType commandType)
		{
			switch (commandType)
			{
				case RichTextEditorCommandType.Copy:
				case RichTextEditorCommandType.ContextMenu:
				case RichTextEditorCommandType.ToggleInsert:
				case RichTextEditorCommandType.MoveDown:
				case RichTextEditorCommandType.MoveUp:
				case RichTextEditorCommandType.MoveDownByPage:
				case RichTextEditorCommandType.MoveUpByPage:
				case RichTextEditorCommandType.MoveToNextCharacter:
				case RichTextEditorCommandType.MoveToPreviousCharacter:
				case RichTextEditorCommandType.MoveToNextWord:
				case RichTextEditorCommandType.MoveToPreviousWord:
				case RichTextEditorCommandType.MoveToStartOfDocument:
				case RichTextEditorCommandType.MoveToEndOfDocument:
				case RichTextEditorCommandType.MoveToStartOfLine:
				case RichTextEditorCommandType.MoveToEndOfLine:
				case RichTextEditorCommandType.SelectUp:
				case RichTextEditorCommandType.SelectDown:
				case RichTextEditorCommandType.SelectDownByPage:
				case RichTextEditorCommandType.SelectUpByPage:
				case RichTextEditorCommandType.SelectNextCharacter:
				case RichTextEditorCommandType.SelectPreviousCharacter:
				case RichTextEditorCommandType.SelectToStartOfDocument:
				case RichTextEditorCommandType.SelectToEndOfDocument:
				case RichTextEditorCommandType.SelectToStartOfLine:
				case RichTextEditorCommandType.SelectToEndOfLine:
					return false;
			}

			return true;
		}

		#endregion //GetIsEditingCommand

		#region GetResetsCharacterSettingsFromLastBackspace

		// The keys after which the keyboard handler forgets the settings it kept from the last Backspace.
		private static bool GetResetsCharacterSettingsFromLastBackspace(RichTextEditorCommandType commandType)
		{
			// Every value not listed returns true and so clears the cache, for example Paste,
			// Undo, Redo, Delete and each moving or selecting command.
			switch (commandType)
			{
				case RichTextEditorCommandType.Copy:
				case RichTextEditorCommandType.Cut:
				case RichTextEditorCommandType.Backspace:
				case RichTextEditorCommandType.DeletePreviousWord:
				case RichTextEditorCommandType.ContextMenu:
				case RichTextEditorCommandType.ToggleInsert:
				case RichTextEditorCommandType.AlignParagraphContentCenter:
				case RichTextEditorCommandType.AlignParagraphContentJustified:
				case RichTextEditorCommandType.AlignParagraphContentLeft:
				case RichTextEditorCommandType.AlignParagraphContentRight:
				case RichTextEditorCommandType.ToggleBoldFormatting:
				case RichTextEditorCommandType.ToggleItalicFormatting:
				case RichTextEditorCommandType.ToggleSingleUnderlineFormatting:
				case RichTextEditorCommandType.ToggleSubscript:
				case RichTextEditorCommandType.ToggleSuperscript:
				case RichTextEditorCommandType.GrowFont:
				case RichTextEditorCommandType.ShrinkFont:
				case RichTextEditorCommandType.ToggleBullets:
				case RichTextEditorCommandType.ToggleNumbering:
				case RichTextEditorCommandType.IncreaseIndentLevel:
				case RichTextEditorCommandType.DecreaseIndentLevel:
					return false;
			}

			return true;
		}

		#endregion //GetResetsCharacterSettingsFromLastBackspace

		#region ScrollToEnd

		// Ctrl+End scrolls the view to the end of the document.
		private static void ScrollToEnd(RichDocumentView documentView)
		{
			// With no vertical scroll bar nothing happens. Otherwise Value is set to Maximum, the
			// bottom of the scroll range.
			ScrollBar verticalScrollBar = documentView.ScrollManager.VerticalScrollBar;
			if (verticalScrollBar != null)
				verticalScrollBar.Value = verticalScrollBar.Maximum;
		}

		#endregion //ScrollToEnd

		#endregion //Methods
	}
}
