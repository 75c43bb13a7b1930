using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Documents.RichText;
using Infragistics.Windows.Ime;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Turns key and text input into edits and selection moves on a RichDocumentView. It keeps
	/// formatting caches that carry from one keystroke to the next.
	/// </summary>
	internal class ViewKeyboardHandler
	{
		#region Constants

		private readonly char TABCHAR = '\t';
		private readonly char ESCAPECHAR = (char)27;

		#endregion
		//  Constants

		#region Constructor

		internal ViewKeyboardHandler(RichDocumentView documentView)
		{
			// Both the view and its editor are required. The editor is cached once here.
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(documentView.RichTextEditor, "documentView.RichTextEditor");

			this.DocumentView = documentView;
			this.RichTextEditor = documentView.RichTextEditor;
		}
		//		internal ViewKeyboardHandler(RichDocumentView documentView)

		#endregion
		//  Constructor

		#region Member Variables

		private CharacterSettings _characterSettingsInEffectBeforeLastBackspace;
		/// <summary>
		/// Captured by PerformInsertParagraph and used by the next typed insert, then reset by
		/// every later ProcessText call except ones that insert a paragraph.
		/// </summary>
		private CharacterSettings _characterSettingsInEffectBeforeLastParagraphInsert;
		private string _runStyleIdInEffectBeforeLastParagraphInsert;

		#endregion
		//	Member Variables


		#region Properties

		#region CharacterSettingsInEffectBeforeLastBackspace
		internal CharacterSettings CharacterSettingsInEffectBeforeLastBackspace
		{
			get
			{
				return this._characterSettingsInEffectBeforeLastBackspace;
			}
		}
		#endregion	//CharacterSettingsInEffectBeforeLastBackspace

		#region CharacterSettingsInEffectBeforeLastParagraphInsert
		internal CharacterSettings CharacterSettingsInEffectBeforeLastParagraphInsert
		{
			get
			{
				return this._characterSettingsInEffectBeforeLastParagraphInsert;
			}
		}
		#endregion	//CharacterSettingsInEffectBeforeLastParagraphInsert

		#region DocumentView
		private RichDocumentView DocumentView
		{
			get;
			set;
		}
		#endregion	//DocumentView

		#region RichTextEditor
		private XamRichTextEditor RichTextEditor
		{
			get;
			set;
		}
		#endregion	//RichTextEditor

		#endregion	//Properties


		#region Methods

		#region OnKeyDown

		internal void OnKeyDown(ref KeyEventArgs e)
		{
			// Keys are ignored in the designer.
			if (DesignerProperties.GetIsInDesignMode(this.RichTextEditor))
				return;

			RichDocumentView documentView = this.DocumentView;
			Caret caret = documentView.Caret;
			ViewSelectionManager selectionManager = documentView.SelectionManager;
			Selection selection = documentView.Selection;
			XamRichTextEditor editor = this.RichTextEditor;
			RichTextDocument document = editor.Document;
			bool isReadOnly = editor.IsReadOnlyResolved;

			RichTextEditorUtilities.StartUndoLogging(editor);
			ImeDebugHelpers.WriteImeDebugMessage("@@@@   In ViewKeyboardHandler.OnKeyDown. Key = '" + e.Key + "'",
				((IImeEditor)documentView.Presenter).DebugId);

			// if we're in Ime composition, handle everything in the composition callback
			var imeHelperState = documentView.ImeEditorHelperState;
			// During IME composition the composition callback handles keys, so modifier changes
			// are not reported here either. Undo logging has already started at this point.
			if (imeHelperState.IsInComposition)
				return;

            this.NotifySelectionManagerOfModifierKeyStateChangeIfNecessary(e);
            
			switch (e.Key)
			{
				case Key.Back:
				case Key.Escape:
				case Key.Return:
					// Closing an open context menu uses up Escape, even when the editor is
					// read-only.
					if (e.Key == Key.Escape)
					{
						bool closedContextMenu = documentView.CloseContextMenuIfOpen();
						if (closedContextMenu)
						{
							e.Handled = true;
							break;
						}
					}
					// A missing document or a read-only editor leaves these keys unhandled.
					if (document == null || isReadOnly)
						break;
					string text = "";
					if (e.Key == Key.Return)
						text = Environment.NewLine;
					else if (e.Key == Key.Escape)
						text = new string(ESCAPECHAR, 1);
					else if (e.Key == Key.Back)
						text = new string('\b', 1);

					ProcessText(text);						
					e.Handled = true;
					break;
				case Key.Up:
				case Key.Down:
					// Navigation keys drop the formatting cached by Backspace, so the next
					// character takes the formatting at its new position.
					this._characterSettingsInEffectBeforeLastBackspace = null;
					if (e.Key == Key.Up)
					{
						if (PresentationUtilities.IsModifierPressed(ModifierKeys.Shift))
							selection.SelectUp();
						else if (PresentationUtilities.IsModifierPressed(ModifierKeys.None))
							selection.MoveUp();
					}
					else
					{
						if (PresentationUtilities.IsModifierPressed(ModifierKeys.Shift))
							selection.SelectDown();
						else if (PresentationUtilities.IsModifierPressed(ModifierKeys.None))
							selection.MoveDown();
					}
					e.Handled = true;
			

					break;
				case Key.Left:
				case Key.Right:
					{
						this._characterSettingsInEffectBeforeLastBackspace = null;

						bool control = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);
						bool shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);
						bool control_shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);

						if (e.Key == Key.Left)
						{
							if (control)
								selection.MoveToPreviousWord();
							else if (shift)
								selection.SelectPreviousCharacter();
							else if (control_shift)
								selection.SelectPreviousWord();
							else
								selection.MoveToPreviousCharacter();
						}
						else if (control)
							selection.MoveToNextWord();
						else if (shift)
							selection.SelectNextCharacter();
						else if (control_shift)
							selection.SelectNextWord();
						else
							selection.MoveToNextCharacter();

						e.Handled = true;
					}
					break;
				case Key.PageUp:
				case Key.PageDown:
					{
						this._characterSettingsInEffectBeforeLastBackspace = null;

						bool control = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);
						bool shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);
						bool control_shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);

						if (e.Key == Key.PageUp)
						{
							if (shift)
								selectionManager.SelectPageUp();
							else if (control)
								selectionManager.MoveToTopOfPage();
							else if (control_shift)
								selectionManager.SelectToTopOfPage();
							else
								selectionManager.MovePageUp();
						}
						else if (shift)
							selectionManager.SelectPageDown();
						else if (control)
							selectionManager.MoveToBottomOfPage();
						else if (control_shift)
							selectionManager.SelectToBottomOfPage();
						else
							selectionManager.MovePageDown();

						e.Handled = true;
					}
					break;
				case Key.Delete:
					this._characterSettingsInEffectBeforeLastBackspace = null;
					if (document == null || isReadOnly)
						break;

					// Other modifier combinations delete nothing but still mark the key handled.
					if (PresentationUtilities.IsModifierPressed(ModifierKeys.None))
						selection.DeleteCurrentCharacter();
					else if (PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
						selection.DeleteToEndOfCurrentWord();

					e.Handled = true;
					break;
				case Key.Home:
					this._characterSettingsInEffectBeforeLastBackspace = null;
					{
						bool control = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);
						bool shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);
						bool control_shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);

						if (control)
							selection.MoveToStartOfDocument();
						else if (shift)
							selection.SelectToStartOfLine();
						else if (control_shift)
							selection.SelectToStartOfDocument();
                        else
                        {
                            // Plain Home first collapses a selection toward the position after the
                            // caret and then moves to the line start.
                            if ( selection.Length > 0 )
                                selection.Collapse( SelectionCollapseDirection.AfterCaretPosition );

							selection.MoveToStartOfLine();
                        }
						e.Handled = true;
					}
					break;
				case Key.End:
					this._characterSettingsInEffectBeforeLastBackspace = null;
					{
						bool control = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);
						bool shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);
						bool control_shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);

						if (control && !shift)
                        {
                            if ( selectionManager.Selection.Length > 0 )
                                selectionManager.Selection.Collapse( SelectionCollapseDirection.BeforeCaretPosition );

							selection.MoveToEndOfDocument();
                            // Scrolling to the maximum keeps the document end in view after moving
                            // there.
                            this.DocumentView.ScrollManager.VerticalScrollBar.Value = this.DocumentView.ScrollManager.VerticalScrollBar.Maximum;
                        }
                        else if (!control && shift)
							selection.SelectToEndOfLine();
						else if (control_shift)
                        {
							selection.SelectToEndOfDocument();
                            this.DocumentView.ScrollManager.VerticalScrollBar.Value = this.DocumentView.ScrollManager.VerticalScrollBar.Maximum;
                        }
                        else
                        {
                            // collapsed here means there was a selection to collapse.
                            bool collapsed = selection.Length > 0;
                            if (collapsed)
                                selection.Collapse(SelectionCollapseDirection.BeforeCaretPosition);
                            
                            // When the collapse leaves the caret just after a paragraph mark, it
                            // steps back one offset (clamped at 0) so End goes to the end of the
                            // preceding line. From 57 it moves to 56.
                            if (collapsed && this.DocumentView.GetIsDocumentOffsetAfterParagraphMark(selection.Start))
                            {
                                int prevLine = Math.Max(0, selection.Start - 1);
                                selection.SetRange(prevLine, prevLine);
                            }
                            selection.MoveToEndOfLine();
                        }

						e.Handled = true;
					}
					break;
				case Key.Tab:
					if (document == null || isReadOnly)
						break;

					// Handled follows ProcessText's result, which is true for a tab.
					e.Handled = this.ProcessText((new string(TABCHAR, 1)));
					break;
				case Key.Insert:
					if ( document == null )
						break;

					if (!isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Shift))
					{
						selection.Paste();
						e.Handled = true;
					}
					else if (PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.Copy();
						e.Handled = true;
					}
					else
					{
						// Plain Insert switches between Insert and Overwrite for typed text.
						if (editor.TextUpdateMode == RichDocumentViewTextUpdateMode.Insert)
							editor.TextUpdateMode = RichDocumentViewTextUpdateMode.Overwrite;
						else
							editor.TextUpdateMode = RichDocumentViewTextUpdateMode.Insert;

						e.Handled = true;
					}

					break;
				case Key.OemPlus:
					this.ProcessPlusKey(e);
					break;

				case Key.D8:
                    // Keyboard shortcut to toggle on/off the visibility of Hidden elements (Ctrl + shift + 8)
                    bool isDebugKeyPressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);
                    if (isDebugKeyPressed && document != null)
                    {
                        if (editor.HiddenSymbolDisplayMode == HiddenSymbolDisplayMode.DisplayAllHiddenSymbols)
                        {
                            editor.HiddenSymbolDisplayMode = HiddenSymbolDisplayMode.DoNotDisplay;
                        }
                        else
                        {
                            editor.HiddenSymbolDisplayMode = HiddenSymbolDisplayMode.DisplayAllHiddenSymbols;
                        }
                        
                        e.Handled = true;
                    }
                    break;
                
                // check to see if the user pressed CTRL+A or Ctrl-Shift-A
                case Key.A:
					this._characterSettingsInEffectBeforeLastBackspace = null;

					bool all_caps_pressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);
					bool select_all_pressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);

					// check for Ctrl-Shift-A first
					if (all_caps_pressed && document != null && !isReadOnly)
					{
						selection.ToggleAllCapsFormatting();
						e.Handled = true;
						break;
					}

					if (select_all_pressed && document != null)
					{
						selection.SelectAll();
						e.Handled = true;
						break;
					}

					break;

				case Key.Z:
					this._characterSettingsInEffectBeforeLastBackspace = null;

					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selectionManager.Undo();
						e.Handled = true;
					}

					break;

				case Key.Y:
					this._characterSettingsInEffectBeforeLastBackspace = null;

					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selectionManager.Redo();
						e.Handled = true;
					}

					break;

				case Key.C:
					if (PresentationUtilities.IsModifierPressed(ModifierKeys.Control) && document != null)
					{
						selection.Copy();
						e.Handled = true;
					}

					break;

				case Key.V:
					this._characterSettingsInEffectBeforeLastBackspace = null;

					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.Paste();
						e.Handled = true;
					}

					break;

				case Key.X:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.Cut();
						e.Handled = true;
					}

					break;

				case Key.B:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.ToggleBoldFormatting();
						e.Handled = true;
					}

					break;

				case Key.I:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.ToggleItalicFormatting();
						e.Handled = true;
					}

					break;

				case Key.U:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.ToggleSingleUnderlineFormatting();
						e.Handled = true;
					}

					break;

				case Key.L:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.AlignParagraphContentLeft();
						e.Handled = true;
					}

					break;

				case Key.E:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.AlignParagraphContentCenter();
						e.Handled = true;
					}

					break;

				case Key.R:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.AlignParagraphContentRight();
						e.Handled = true;
					}

					break;

				case Key.J:
					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.AlignParagraphContentJustified();
						e.Handled = true;
					}

					break;

				case Key.K:
					this._characterSettingsInEffectBeforeLastBackspace = null;

					if (document != null && !isReadOnly && PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift))
					{
						selection.ToggleSmallCapsFormatting();
						e.Handled = true;
					}

					break;
			}
		}
		#endregion	//OnKeyDown

		#region OnKeyUp

		internal void OnKeyUp(ref KeyEventArgs e)
		{
            this.NotifySelectionManagerOfModifierKeyStateChangeIfNecessary(e);
		}
		#endregion	//OnKeyUp

		#region OnTextInput

		internal void OnTextInput(ref TextCompositionEventArgs e)
		{ 
			e.Handled = this.OnTextInput( e.Text );
		}

		// Overload that can be used to apply a CharacterSettings object to a typed insert
		// (e.g. when inserting a reference number).
		internal bool OnTextInput(string text, CharacterSettings characterSettings = null)
		{
			XamRichTextEditor editor = this.RichTextEditor;

			if ((DesignerProperties.GetIsInDesignMode(editor)))
				return false;

			RichTextDocument document = editor.Document;
			if (string.IsNullOrEmpty(text) || document == null || editor.IsReadOnlyResolved)
				return false;

			return this.ProcessText(text, characterSettings);
		}
		//		internal bool OnTextInput(string text, CharacterSettings characterSettings = null)

		#endregion	//OnTextInput
		
		internal void ResetCachedCharacterSettingsFromLastBackspace()
		{
			this._characterSettingsInEffectBeforeLastBackspace = null;
		}

		// Processes a Backspace keypress so that it can be triggered from other code.
		internal void SimulateBackspace()
		{
			var text = new string('\b', 1);
			this.ProcessText(text);
		}

		private bool GetIsNextOrCurrentCharacterTab(int offset, RichTextDocument document)
		{
			// When the adjusted previous offset equals offset, only the character at offset is
			// checked.
			int prevCharacterOffset = RichTextEditorUtilities.EnsureOffsetIsValid(offset - 1, document);
			var layoutManager = this.DocumentView.LayoutManager;
			var paragraphAtOffset = layoutManager.GetParagraphAtDocumentOffset(offset);

			if (prevCharacterOffset != offset)
			{
				// get the layout for the previous character
				var prevParagraph = layoutManager.GetParagraphAtDocumentOffset(prevCharacterOffset);
				// if the previous character is in the same paragraph and the character after the current offset
				// is a tab then the current character is symantically at the end of the line so we want to 
				// treat the line as being at beginning
				if (prevParagraph == paragraphAtOffset &&
					document.GetTextInSpan(new DocumentSpan(prevCharacterOffset, 1)) == "\t")
				{
					return true;
				}
			}

			if (document.GetTextInSpan(new DocumentSpan(offset, 1)) == "\t")
			{
				return true;
			}

			return false;
		}

		private void NotifySelectionManagerOfModifierKeyStateChangeIfNecessary(KeyEventArgs e)
		{
            // Modifier presses and releases are both reported. Other keys are not.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.LeftShift || e.Key == Key.RightShift ||
                e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                 this.DocumentView.SelectionManager.ModifierKeyStateChanged();
            }
		}
        
		/// <summary>
		/// Returns the cancel message. Null or empty means the insert succeeded.
		/// </summary>
		private string PerformInsertParagraph(RichDocumentView documentView, RichTextDocument document, VersionedDocumentOffset documentOffset)
		{
			string cancelMessage = string.Empty;
			var selection = documentView.Selection;

			RichTextHitTestInfo hitTestInfo = new RichTextHitTestInfo(documentView.LayoutManager);

			hitTestInfo.Update(selection.Start, documentView.VerticalViewOffset, false);

			// A hit on the non-cell edge of a table row inserts a new row above that row instead
			// of a paragraph. That insert uses its own undo transaction.
			bool isTableRowSelection = hitTestInfo.TableRowLayoutNode != null && hitTestInfo.HitTestArea == RichTextHitTestResultArea.NonCellEdge;

			if (isTableRowSelection)
			{
				EditorUndoTransaction transaction = new EditorUndoTransaction(
					document,
					documentView,
					documentView.Caret.DocumentOffset,
					selection.GetArrayOfClonedRanges(),
					selection.IsSelectionInverted,
					false);

				document.UndoManager.StartTransaction(transaction);

				cancelMessage = null;

				// Isert a table row just above the one associated with the table row layout node.
				TableRowNode newRow = documentView.Document.InsertTableRow(hitTestInfo.TableRowNode.GetDocumentOffset(), false, out cancelMessage);

				if (string.IsNullOrEmpty(cancelMessage) && null != newRow)
				{
					// Move the selection start to the beginning of the table row.
					int newSelectionStart = newRow.GetDocumentOffset();

					// The anchor is set before Start so that the end computed from the anchor
					// collapses the selection at the new row's first offset.
					selection.SelectionAnchorOffset = newSelectionStart;
					selection.Start = newSelectionStart;
					selection.SetSelectionEndUsingSelectionAnchor(newSelectionStart);

					transaction.Commit();
				}
				else
					transaction.Rollback();

				return cancelMessage;
			}

			// When inserting a paragraph in between parts of a hyperlink we should not apply the
			// text decoration to the custom hyperlink style of the paragraph that appears before
			// the caret.  Therefore we need to see if the current style id is a custom hyperlink style.
			DocumentSpan searchSpan = new DocumentSpan(Math.Max(0, ((int)documentOffset) - 1), 1);
			var runsToSearch = document.GetRuns(searchSpan, false);

			if (runsToSearch != null)
			{
				RunNode spanningRun = runsToSearch.FirstOrDefault();

				if (spanningRun != null)
				{
					// For the custom "Hyperlink" style only the run's own Settings are kept, not
					// SettingsResolved. This keeps the style's decoration out of the new
					// paragraph.
					bool isRunStyleCustomHyperlinkStyle = spanningRun.StyleId == "Hyperlink";

					this._characterSettingsInEffectBeforeLastParagraphInsert = (isRunStyleCustomHyperlinkStyle) ?
						spanningRun.Settings :
						spanningRun.SettingsResolved;
				}

				// Cleared to string.Empty, never null, because the insert helpers receive this
				// value directly.
				this._runStyleIdInEffectBeforeLastParagraphInsert =
					runsToSearch.Count() > 0 ?
						runsToSearch.FirstOrDefault().StyleId :
						string.Empty;
			}
			else
			{
				// Strings cant be null - always init to string.empty by default.
				this._runStyleIdInEffectBeforeLastParagraphInsert = string.Empty;
			}

			cancelMessage = RichTextEditorUtilities.InsertParagraphHelper(documentView, document, documentOffset);
			return cancelMessage;
		}
		//		private string PerformInsertParagraph(RichDocumentView documentView, RichTextDocument document, VersionedDocumentOffset documentOffset)

		private void PerformListIndentOutdent(bool isShiftPressed, Selection selection)
		{
			// Shift outdents the list level, and otherwise it is indented.
			if (isShiftPressed)
				selection.DecreaseListIndent();
			else
				selection.IncreaseListIndent();
		}
		//		private void PerformListIndentOutdent(bool isShiftPressed, Selection selection)

		
		internal void PerformParagraphIndentOutdent(bool isShiftPressed, Selection selection)
		{
			RichDocumentView documentView = this.DocumentView;
			ViewSelectionManager selectionManager = documentView.SelectionManager;

			bool selectionStartsAtLineStart = selectionManager.SelectionStartsAtBeginningOfLineContent;
			RichTextDocument document = documentView.Document;

			ILayoutBlock paragraph;
			IRichTextLine line;
			int lineIndex = -1;

			bool foundLine = documentView.LayoutBlockLineFromDocumentOffset(selection.Start, out paragraph, out line);

			if (foundLine)
			{
				// Find the index of the line for the selection start.  We will recovery for the selection using this later.
				lineIndex = ((ParagraphLayoutNode)paragraph).GetIndexOfLine(line);
			}

			// Use the EditorUndoTransaction so that any TabStopData attached to paragraphs
			// does not get lost on an undo.
			EditorUndoTransaction transaction = new EditorUndoTransaction(
				document,
				documentView,
				documentView.Caret.DocumentOffset,
				selection.GetArrayOfClonedRanges(),
				selection.IsSelectionInverted,
				false);

			document.UndoManager.StartTransaction(transaction);

			// Shift decreases the indent.
			if (isShiftPressed)
				selection.DecreaseIndent();
			else
				selection.IncreaseIndent();

			// Make sure the line info is updated for the paragraph which contained the selection start (see comment below).
			documentView.LayoutManager.EnsureStatusIsComplete();

			if (foundLine)
			{
				// We need to make sure that the lineIndex we are going to use to scroll the selection start back
				// into the view is still valid.  It should always be, but we use min here just as a safety precaution
				// in case something unexpected happened.
				lineIndex = Math.Min(lineIndex, ((ParagraphLayoutNode)paragraph).LineCount - 1);
				line = ((ParagraphLayoutNode)paragraph).GetLineAtIndex(lineIndex);
				int lineStartDocFilePosition = RichTextEditorUtilities.GetDocumentOffsetOfRichTextLine(line, (ParagraphLayoutNode)paragraph);

				// If indenting would scroll the selection start off the screen we need to move the selection start to keep it in the same
				// position that it was previously (vertically).

				if (lineStartDocFilePosition != selection.Start && !selectionManager.SelectionStartsInList)
				{
					int docPos = selection.Start;
					int numTabsToSkip = 0;
					// Start scanning backwards at the selection start for tab characters.  We are going to shift the selection start back to
					// the beginning of the line.  That means the selection start might have moved to the line start beforeb the tabs that
					// were inserted.
					for (; docPos > lineStartDocFilePosition; docPos--)
					{
						string text = document.GetTextInSpan(new DocumentSpan(docPos - 1, 1));

						if (text == "\t")
							++numTabsToSkip;
						else
							break;
					}

					if (lineStartDocFilePosition != (selection.Start - numTabsToSkip))
						selection.MoveRange(lineStartDocFilePosition - selection.Start);
				}
			}

			transaction.Commit();
		}
		//		private void PerformParagraphIndentOutdent(bool isShiftPressed, Selection selection)
		private void ProcessPlusKey(KeyEventArgs e)
		{
			XamRichTextEditor editor = this.RichTextEditor;
			RichTextDocument document = editor.Document;

			if (document != null && !editor.IsReadOnlyResolved)
			{
				bool control_pressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);

				bool control_shift_pressed = PresentationUtilities.IsModifierPressed(ModifierKeys.Control | ModifierKeys.Shift);

				// Ctrl alone toggles subscript, and Ctrl+Shift toggles superscript.
				if (control_pressed)
				{
					editor.Selection.ToggleSubscriptFormatting();
					e.Handled = true;
					return;
				}

				if (control_shift_pressed)
				{
					editor.Selection.ToggleSuperscriptFormatting();
					e.Handled = true;
				} 
			} 
		}
		//		private void ProcessPlusKey( KeyEventArgs e )

		private void ProcessTab(bool isShiftPressed, Selection selection, RichDocumentView documentView)
		{
			if (isShiftPressed)
				ProcessShiftTab(selection.Start, documentView);
			else
				selection.InsertTab();
		}

		private void ProcessTabInTableCell(bool isShiftPressed, Selection selection, RichDocumentView documentView, RichTextHitTestInfo hitTestInfo)
		{
			TableCellLayoutNode cellNode = null;
			if (hitTestInfo.TableCellLayoutNode == null)
			{
				// A hit on a row but not on a cell is treated as the row's last cell.
				if (hitTestInfo.TableRowLayoutNode != null)
					cellNode = hitTestInfo.TableRowLayoutNode.GetLastCell();
				else
					return;
			}
			else
				cellNode = hitTestInfo.TableCellLayoutNode;

			TableLayoutNode tableNode = hitTestInfo.TableLayoutNode;
			int colCount = tableNode.ColumnCount;
			int rowCount = tableNode.ChildNodes.Count;
			int row = cellNode.Row;
			int col = cellNode.Column;

			bool isLastRow = row == rowCount - 1;
			bool isLastColumn = col == colCount - 1;
			bool isLastCell = isLastRow && isLastColumn;

			if (isLastCell && !isShiftPressed)
			{
				RichTextDocument document = documentView.Document;

				// Begin a transaction - inserting a row is kind of a big deal.
				EditorUndoTransaction transaction = new EditorUndoTransaction(
					document,
					documentView,
					documentView.Caret.DocumentOffset,
					selection.GetArrayOfClonedRanges(),
					selection.IsSelectionInverted,
					false);

				document.UndoManager.StartTransaction(transaction);

				TableNode table = (hitTestInfo.TableLayoutNode as TableLayoutNode).DocumentNode as TableNode;

				string cancelMessage = null;
				// Tab in the last cell appends a row. It passes true, the counterpart of the
				// above-insert in PerformInsertParagraph, at the last row's offset.
				TableRowNode newRow = documentView.Document.InsertTableRow(table.GetRow(rowCount - 1).GetDocumentOffset(), true, out cancelMessage);

				if (string.IsNullOrEmpty(cancelMessage) && null != newRow)
				{
					// Move the selection start to the beginning of the table row.
					int newSelectionStart = newRow.GetDocumentOffset();

					selection.SelectionAnchorOffset = newSelectionStart;
					selection.Start = newSelectionStart;
					selection.SetSelectionEndUsingSelectionAnchor(newSelectionStart);

					transaction.Commit();
				}
				else
					transaction.Rollback();
			}
			else
			{
				// Target cell examples: in a 3x4 table, Tab at (1,3) goes to (2,0), and Shift+Tab
				// at (1,0) goes to (0,3). Shift+Tab at (0,0) targets the same cell.
				int targetRow = row;
				int targetColumn = col;
				if (isShiftPressed)
				{
					if (col == 0)
					{
						if (row != 0) 
						{
							targetRow = row - 1;
							targetColumn = colCount - 1;
						}
					}
					else
						targetColumn = col - 1;
				}
				else
				{
					if (col >= colCount - 1)
					{
						if (row < rowCount - 1)
						{
							targetRow = row + 1;
							targetColumn = 0;
						}
					}
					else
						targetColumn = col + 1;
				}

				// Select the content of the next cell based on the tab direction.
				TableCellLayoutNode targetCell = (tableNode.GetRowAtIndex(targetRow) as TableRowLayoutNode).ChildNodes[targetColumn] as TableCellLayoutNode;

				if (targetCell != null)
				{
					// The old range is collapsed before the start and anchor are reassigned to the
					// target cell.
					selection.Collapse(true);

					DocumentSpan targetCellSpan = (targetCell as LayoutNodeBase).DocumentNode.GetDocumentSpan();
					selection.Start = targetCellSpan.Start;
					selection.SelectionAnchorOffset = targetCellSpan.Start;
					// Cells with a span shorter than 2 get a collapsed selection. Otherwise the
					// last offset is left out, so a span from 40 with End 46 selects 40 to 45.
					if (targetCellSpan.Length < 2)
						selection.SetSelectionEndUsingSelectionAnchor(targetCellSpan.Start);
					else
						selection.SetSelectionEndUsingSelectionAnchor(Math.Max(targetCellSpan.Start, targetCellSpan.End) - 1);
				}
			}
		}

		private void ProcessShiftTab(int documentOffset, RichDocumentView documentView)
		{
			Point? docLocation = documentView.LayoutPointFromDocumentOffset(documentOffset, false);

			if (docLocation != null)
			{
				var hitTestInfo = new RichTextHitTestInfo(documentView.LayoutManager);

				hitTestInfo.Update(docLocation.Value, documentView.VerticalViewOffset, true);

				// Shift + Tab does nothing in a table.
				if (hitTestInfo.IsInTable)
					return;

				var paragraph = hitTestInfo.ParagraphLayoutNode;

				// Make sure the paragraph is valid, and that the documentOffset is not at the beginning of 
				// the paragraph or at the first character - meaning after the list or paragraph indentation.
				// Both would result in a shift tab having no effect.
				if (paragraph != null)
				{
					// Offsets are compared with the paragraph's first document offset.
					int start = paragraph.DocumentNode.GetDocumentOffset();

					// Selection before the paragraph or after the list.
					if (start == documentOffset || 
						documentOffset == (start + paragraph.DocumentNode.PrefixOffsetCount))
					{
						return;
					}

						// Determine where the tab character should be in the document.
						var tabOffset = documentOffset - 1;

						var offsetToDelete = new VersionedDocumentOffset(documentView.Document, tabOffset);
						var tabSpan = new DocumentSpan(tabOffset, 1);
						var text = documentView.Document.GetTextInSpan(tabSpan);

						// Only a tab immediately before the offset is removed. Any other character
						// leaves the text as it is.
						if (text == "\t")
							RichTextEditorUtilities.ReplaceTextHelper(documentView, documentView.Document, offsetToDelete, "", tabSpan);
				}
			}
		}
		//		private void ProcessShiftTab(int documentOffset, RichDocumentView documentView)
		
		private bool ProcessText(string text, CharacterSettings characterSettings = null)
		{
			RichDocumentView documentView = this.DocumentView;
			Caret caret = documentView.Caret;
			XamRichTextEditor editor = this.RichTextEditor;
			RichTextDocument document = editor.Document;
			Selection selection = documentView.Selection;
			ViewSelectionManager selectionManager = documentView.SelectionManager;

			// The caret is moved to the current document version before its offset is copied, so
			// offsetCopy matches the text as it is now.
			caret.TranslateDocumentOffsetToCurrentVersion(Infragistics.Documents.RichText.OffsetTrackingMode.Default);

			VersionedDocumentOffset offsetCopy = caret.DocumentOffset;

			bool isNewline = false;

			// Handle the conversion of newline strings here because the KeyDown EventArgs's PlatformKeyCode
			// can be zero for the Enter key (in some East-Asian keyboard layouts).
			if (text == "\r" || text == "\n" || text == "\r\n" || text == "\n\r")
			{
				text = "\n";
				isNewline = true;
			}

			// text must be non-empty because its first character is read without a check.
			// OnTextInput rejects empty text, and OnKeyDown and SimulateBackspace always pass one
			// character.
			char textChar = text[0];

			bool shift = PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);

			bool control = PresentationUtilities.IsModifierPressed(ModifierKeys.Control);

			// Shift+Enter never inserts a paragraph. Its "\n" falls through to the plain text
			// insert below.
			bool canInsertParagraph = isNewline && !shift;
			
			// Only printable categories, newline and tab reach this branch. '\b' goes to the next
			// one, and Escape (char 27) matches neither, so it only resets the paragraph-insert
			// caches and returns false.
			if (Char.IsLetterOrDigit(textChar) ||
				Char.IsPunctuation(textChar) ||
				Char.IsSeparator(textChar) ||
				Char.IsSymbol(textChar) ||
				isNewline ||
				textChar == TABCHAR)
			{
				if (selection.Length > 0)
				{
					if (textChar == TABCHAR)
					{
                        RichTextHitTestInfo hitTestInfo = new RichTextHitTestInfo(documentView.LayoutManager);

                        hitTestInfo.Update(selection.Start,
                            documentView.VerticalViewOffset,
                            false);

						if (hitTestInfo.TableCellLayoutNode != null ||
							hitTestInfo.TableRowLayoutNode != null)
						{
							if (control)
								selection.InsertTab();
							else
								this.ProcessTabInTableCell(shift, selection, documentView, hitTestInfo);
						}
                        
						// If the selection starts in a list indicator, any tabs should performs a
						// list indent or outdent, not increase or decrease the paragrpah indentation,
						// since there's no text in the list indicator.
						else if (selectionManager.SelectionStartsAtListIndicator)
						{
							// If the selection also starts at the first character of a paragraph,
							// we need to perform the list indent or outdent.  Otherwise we're
							// indenting or outdenting a selection that spans paragraphs or 
							// ends after a paragraph marker.  For both of these cases we 
							// need to indent or outdent the paragraphs.
							if (selectionManager.SelectionStartsAtBeginningOfList)
							{
								this.PerformListIndentOutdent(shift, selection);
							}
							else
							{
								this.PerformParagraphIndentOutdent(shift, selection);
							}
						}
                        
						// If the selection starts at the beginning of a list, the tabs 
						// either indent/outdent the paragraph indentation or the list 
						// indentation, depending on what the selection encompasses.
						else if (selectionManager.SelectionStartsAtBeginningOfList)
						{
							if (selectionManager.SelectionIncludesEntireLine || 
								selectionManager.SelectionSpansLines)
							{
								this.PerformListIndentOutdent(shift, selection);
							}
							else
							{
								// If the selection doesn't encompass the entire line,
								// clear out any content that is in the selection and
								// then change the list indentation.
								selection.SetSelectedText(string.Empty, false);
								this.PerformListIndentOutdent(shift, selection);
							}
						}

						// If the selection starts in a list paragraph, but not at the
						// first character, we should always change the paragraph
						// indentation when these keys are pressed.  If the selection
						// starts at the beginning of the line, we might be
						// replacing some of the selection after we change the indentation.
						else if (selectionManager.SelectionStartsInList)
						{
							if (selectionManager.SelectionStartsAtBeginningOfLineContent)
							{
								if (selectionManager.SelectionIncludesEntireLine ||
									selectionManager.SelectionSpansLines)
								{
									this.PerformParagraphIndentOutdent(shift, selection);
								}
								else
								{
									selection.SetSelectedText(string.Empty, false);
									this.PerformParagraphIndentOutdent(shift, selection);
								}
							}
							else
							{
                                // Only clear out the selection when it spans paragraphs; otherwise the
                                // selection is kept (minus a trailing paragraph mark) and the tab processed.
                                if (selectionManager.SelectionSpansParagraphs)
                                {
                                    selection.SetSelectedText(string.Empty, false);
									// A selection spanning paragraphs is cleared before the tab is
									// processed.
									this.ProcessTab(shift, selection, documentView);
								}
                                else
                                {
                                    if (selectionManager.SelectionEndsAfterParagraphMark)
                                        selection.End--;

                                    this.ProcessTab(shift, selection, documentView);
                                }
							}
						}

						// This is a non-list paragraph and the user wants to indent or outdent the paragraphs.
						else if (selectionManager.SelectionIncludesEntireLine)
						{
							this.PerformParagraphIndentOutdent(shift, selection);
						}
						else if (selectionManager.SelectionStartsAtBeginningOfLineContent)
						{
							// The selection starts in the line content, but does not cover the entire line.
							// In this case the letters in the selection should be removed and the tab added.
							selection.SetSelectedText(string.Empty, false);
							this.PerformParagraphIndentOutdent(shift, selection);
						}
						else
						{
							// We have a selection with full content, so replace it with a tab
							this.ProcessTab(shift, selection, documentView);
						}

					}
					else
					{
						// Check to see if we should insert a paragraph after the selection is deleted.
						if ( canInsertParagraph )
						{
							// The versioned start is captured before the selected text is deleted
							// so that the offset follows that edit. Deleting and inserting the
							// paragraph share one transaction, which is committed only when no
							// cancel message comes back.
							VersionedDocumentOffset documentOffset = selection.StartVersioned;

							// Wrap in an undo transaction.
							document.UndoManager.StartTransaction(null, null);

							selection.SetSelectedText(string.Empty, false);
							string cancelMessage = this.PerformInsertParagraph(documentView, document, documentOffset);

							if (string.IsNullOrEmpty(cancelMessage))
								document.UndoManager.CurrentTransaction.Commit();
							else
								document.UndoManager.CurrentTransaction.Rollback();

							// As above, this early return keeps the settings captured by
							// PerformInsertParagraph for the next typed character.
							return true;
						}
						else
							selection.SetSelectedText(text, false);
					}
				}
				else if (textChar == TABCHAR)
				{
                    RichTextHitTestInfo hitTestInfo = new RichTextHitTestInfo(documentView.LayoutManager);

                    hitTestInfo.Update(selection.Start,
                        documentView.VerticalViewOffset,
                        false);

					if (hitTestInfo.TableCellLayoutNode != null ||
						hitTestInfo.TableRowLayoutNode != null)
					{
						if (control)
							selection.InsertTab();
						else
							this.ProcessTabInTableCell(shift, selection, documentView, hitTestInfo);
					}


					// If the selection is placed at the start of a list, any tabs should performs a
					// list indent or outdent, not increase or decrease the paragrpah indentation,
					// since there's no text in the list indicator.
					else if (selectionManager.SelectionStartsAtBeginningOfList)
					{
						this.PerformListIndentOutdent(shift, selection);
					}

					// If this is a list paragraph and the user wants to indent or outdent the paragraphs.
					else if (selectionManager.SelectionStartsInList)
					{
						if (selectionManager.SelectionStartsAtBeginningOfLineInList)
							this.PerformParagraphIndentOutdent(shift, selection);
						else
							this.ProcessTab(shift, selection, documentView);
					}
					
					// This is a non-list paragraph and the user wants to indent or outdent the paragraphs.
					else if (selectionManager.SelectionStartsAtBeginningOfLine &&
						!documentView.GetDoesParagraphAtOffsetHaveCustomTabStops(selection.Start) &&
						documentView.GetDoesParagraphAtOffsetHaveContent(selection.Start))
					{
						// At a line start next to a tab, a literal tab is inserted or removed
						// instead of indenting the paragraph.
						if (this.GetIsNextOrCurrentCharacterTab(selection.Start, document))
						{
							this.ProcessTab(shift, selection, documentView);
						}
						else
						{
							this.PerformParagraphIndentOutdent(shift, selection);
						}
					}
					else
					{
						this.ProcessTab(shift, selection, documentView);
					}
				}
				else if ( canInsertParagraph )
				{
					// Enter at the start of a list line inserts a paragraph when the line has
					// content. On an empty item it lowers the list level by one, or removes list
					// formatting at level 0.
					if ( selectionManager.SelectionStartsAtBeginningOfLineInList )
					{
						LineElementProxy contentLine = documentView.LineFromDocumentOffset((int)caret.DocumentOffset);
						if (contentLine != null && contentLine.HasContent)
						{
							this.PerformInsertParagraph(documentView, document, offsetCopy);
							return true;
						}

						// If the paragraph has content and hitting paragraph should insert a paragraph
						// instead of properly indenting the list.  To avoid this, we need to check that
						// the list has no content.  Then, if the list is at level 0, we need to clear out
						// the list formatting.  Otherwise we need to lower the level of the list
						// by one.
						ParagraphLayoutNode paragraphAtOffset = documentView.LayoutManager.GetParagraphAtDocumentOffset((int)caret.DocumentOffset);
						if (paragraphAtOffset != null && ((ParagraphNode)paragraphAtOffset.DocumentNode).ListLevel > 0)
						{
							selection.DecreaseIndent();
						}
						else
						{
							selection.ClearParagraphListStyle();
						}
					}
					else
					{
						this.PerformInsertParagraph(documentView, document, offsetCopy);
						return true;
					}
				}
				else
				{
					//  Ensure the view is still focused on the row which contains the caret - this perosn allows
					// an Undo to work when the caret is off screen (not in the viewport).
					documentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();

					RichDocumentViewTextUpdateMode updateMode = editor.TextUpdateMode;

					// If the updateMode is resolving to Overwrite, and the selection start is at the
					// end of line or beginning of line then use the Insert update mode.

					if (updateMode == RichDocumentViewTextUpdateMode.Overwrite &&
						documentView.GetIsDocumentOffsetAtBeginningOrEndOfLine(false, (int)offsetCopy, true))
					{
						updateMode = RichDocumentViewTextUpdateMode.Insert;
					}

					// Use the character settings (if set by a BACK_KEY press) in place.
					// This will be set to null by non-keydown handlers.
					// (i.e. they do not impact the cached character settings).

					// Merge the argument we were passed in with the settings caused by backspace so that
					// the settings due to the characterSettings param take priority.
					var characterSettingsToApply = this._characterSettingsInEffectBeforeLastBackspace;

					if (characterSettings != null)
						characterSettingsToApply = Infragistics.Documents.RichText.Utilities.MergeThreeLazy(null, characterSettingsToApply, characterSettings);

					if (updateMode == RichDocumentViewTextUpdateMode.Insert)
					{
						// Settings from the last paragraph insert are used only when there are no
						// backspace or caller settings.
						RichTextEditorUtilities.InsertTextHelper(documentView, document, offsetCopy, text, 
							characterSettingsToApply ?? this._characterSettingsInEffectBeforeLastParagraphInsert, this._runStyleIdInEffectBeforeLastParagraphInsert);
					}
					else
					{
						// Overwrite replaces text.Length offsets from the caret. Typing "x" at
						// offset 10 replaces span (10,1).
						RichTextEditorUtilities.ReplaceTextHelper(documentView, document, offsetCopy,
							text, new DocumentSpan((int)offsetCopy, text.Length),
							characterSettingsToApply ?? this._characterSettingsInEffectBeforeLastParagraphInsert, this._runStyleIdInEffectBeforeLastParagraphInsert);
					}

					// Backspace formatting applies to one typed insert only.
					if (this._characterSettingsInEffectBeforeLastBackspace != null)
						this._characterSettingsInEffectBeforeLastBackspace = null;
				}

				// After a newline the view scrolls back to the left edge.
				if(isNewline)
					documentView.HorizontalViewOffset = 0;
                
				// Reset the character settings that are tracked from the last paragraph insert since this is not directly
				// in response to an insert paragraph operation (and, in other parts of the code, we are in the middle of
				// processing such an operation).
				this._characterSettingsInEffectBeforeLastParagraphInsert = null;
				this._runStyleIdInEffectBeforeLastParagraphInsert = string.Empty;

				return true;
			}
			else if ( textChar == '\b' )
			{
				// A zero-length span at the valid caret offset. GetCommonCharacterSettings then
				// returns the settings in effect there.
				var docOffset = new DocumentSpan(RichTextEditorUtilities.EnsureOffsetIsValid(selection.Start, document), 0);

				// Track the last styles before the Backspace key press happened only if we are not at the beginning of
				// a line in a list.
				if (!documentView.GetIsDocumentOffsetAtBeginningOfLineInList( selection.Start ))
				{
					this._characterSettingsInEffectBeforeLastBackspace = document.GetCommonCharacterSettings(docOffset, false);
				}

				bool endOfFileException = false;

				RichTextHitTestInfo hitTestInfo = new RichTextHitTestInfo(documentView.LayoutManager);

				hitTestInfo.Update(selection.Start, documentView.VerticalViewOffset, true /*isBackKeyPress*/);

				var tableCellNode = hitTestInfo.TableCellLayoutNode;

				bool shouldExecuteDeleteKey = true;

				// With an empty selection at the very first offset of a table cell, Backspace
				// deletes nothing. The method still returns true, so the key is consumed.
				if (tableCellNode != null &&
					selection.Length == 0 &&
					selection.Start == (tableCellNode as LayoutNodeBase).DocumentNode.GetDocumentOffset())
				{
					shouldExecuteDeleteKey = false;
				}

				if(shouldExecuteDeleteKey)
				{
				// If the selection length is greater than zero we should not deal with tab stops.
				if (hitTestInfo.ParagraphLayoutNode != null && selection.Length < 1)
				{
					var paragraphAtHit = hitTestInfo.ParagraphLayoutNode.DocumentNode;

					int paraOffset = paragraphAtHit.GetDocumentOffset();

					// The shortcuts below run only when the caret is at the paragraph start, or
					// one past it while also at the document's AggregateOffsetCount. Each step
					// uses up the whole Backspace. For a right-aligned paragraph, the first press
					// makes it Center, the second makes it Left, and the third outdents or
					// deletes.
					if (selection.Start == paraOffset ||
						(selection.Start == paraOffset + 1 && 
							selection.Start == document.RootNode.AggregateOffsetCount))
					{
						// The changed alignment is written back onto the settings object that was
						// read here.
						var settingsInEffectAtStartOfParagraph = document.GetCommonParagraphSettings(docOffset);

						var paragraphAlign = settingsInEffectAtStartOfParagraph.ParagraphAlignment;

						if (paragraphAlign != null)
						{
							string cancelMessage;
							
							
							if (paragraphAlign == ParagraphAlignment.Right)
							{
								settingsInEffectAtStartOfParagraph.ParagraphAlignment = ParagraphAlignment.Center;
								
								document.ApplyParagraphSettings(docOffset, settingsInEffectAtStartOfParagraph, out cancelMessage);
								
								endOfFileException = true;
							}
							else if (paragraphAlign == ParagraphAlignment.Center)
							{
								settingsInEffectAtStartOfParagraph.ParagraphAlignment = ParagraphAlignment.Left;
								
								document.ApplyParagraphSettings(docOffset, settingsInEffectAtStartOfParagraph, out cancelMessage);
								
								endOfFileException = true;
							}
						}

						// Otherwise try to outdent the paragraph.
						if (endOfFileException == false && document.OutdentParagraphs(docOffset))
							endOfFileException = true;
					}
				}




				if (!endOfFileException)
				{
					// Branch depending on if a Backspace or Ctrl+Backspace was pressed.
					if (PresentationUtilities.IsModifierPressed(ModifierKeys.None))
					{
						selection.DeletePreviousCharacter();
					}
					else if (PresentationUtilities.IsModifierPressed(ModifierKeys.Control))
					{
						selection.DeleteToBeginningOfCurrentWord();
					}
				}
			}

				// Reset the character settings that are tracked from the last paragraph insert since this is not directly
				// in response to an insert paragraph operation (and, in other parts of the code, we are in the middle of
				// processing such an operation).
				this._characterSettingsInEffectBeforeLastParagraphInsert = null;
				this._runStyleIdInEffectBeforeLastParagraphInsert = string.Empty;

				return true;
			}

			// Reset the character settings that are tracked from the last paragraph insert since this is not directly
			// in response to an insert paragraph operation (and, in other parts of the code, we are in the middle of
			// processing such an operation).
			this._characterSettingsInEffectBeforeLastParagraphInsert = null;
			this._runStyleIdInEffectBeforeLastParagraphInsert = string.Empty;

			// DO NOT change this method to always return true or events like TextComposed will become suppressed,
			// making it impossible to localize user input.
			return false;
		}
		//        private bool ProcessText(string text, CharacterSettings characterSettings = null)

		#endregion	//Methods
	}
}
