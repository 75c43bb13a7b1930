using System;
using System.Windows;

namespace Infragistics.Controls.Editors
{
    using System.Windows.Controls;
    using System.Windows.Media;
    using Infragistics.Controls.Editors.Primitives;
    using Infragistics.Controls.Menus;
    using Infragistics.Documents.RichText;
    using InputManager = System.Windows.Input;
    using Data = System.Windows.Data;
    using System.Diagnostics;
    using System.Windows.Threading;
    using Infragistics.Windows.Internal;
	using Infragistics.Undo;

    /// <summary>
    /// Class containing utilities for use by RichTextEditor and related classes.
    /// </summary>
    internal static class RichTextEditorUtilities
    {
        #region Methods

        #region Internal Methods

        #region AdjustDocumentOffsetForNewLine

        /// <summary>
        /// Moves the user's position in the document to the left if there is a new-line character directly in front of the given position and there is text 
        /// directly preceding the new-line character.
        /// </summary>
        /// <param name="documentOffset">A zero-based offset from the beginning of the document.</param>
        /// <param name="documentView">The current document view.</param>
        /// <returns>The adjusted document offset, which might be the original document offset.</returns>
        /// <example>
        /// If there is a line in the document containing a single new-line character and the returned document offset is placed just before the new-line 
        /// character, the line will appear to the user to be on the second line instead of the first line before the new-line character.  The returned 
        /// document offset will be moved before the new-line character so that the line will appear to the user to be on the first line.
        /// </example>
        internal static int AdjustDocumentOffsetForNewLine(int documentOffset, RichDocumentView documentView)
        {
            ILayoutBlock cursorToProbeLineLayoutBlock;
            IRichTextLine cursorToProbeLine;
            bool gotCursorToProbeLine = documentView.LayoutBlockLineFromDocumentOffset(documentOffset, out cursorToProbeLineLayoutBlock, out cursorToProbeLine);

            // If the cursor is not empty ...
            if (gotCursorToProbeLine)
            {
                ILayoutBlock probeBeforeLayoutBlock;
                IRichTextLine probeBeforeLine;
                // The flag is reused and from here on means that the line before the offset was
                // found.
                gotCursorToProbeLine = documentView.LayoutBlockLineFromDocumentOffset(documentOffset - 1, out probeBeforeLayoutBlock, out probeBeforeLine);

                // The as-cast yields null when the block before the offset does not carry lines,
                // which skips the adjustment.
                ILayoutNodeWithLines layoutNodeWithLines = probeBeforeLayoutBlock as ILayoutNodeWithLines;

                // If the paragraph previous to the cursor position is not empty ...
                if (gotCursorToProbeLine &&
                    layoutNodeWithLines != null)
                {
                    int documentOffsetOfRichTextLine =
                        GetDocumentOffsetOfRichTextLine(probeBeforeLine, probeBeforeLayoutBlock as ParagraphLayoutNode);

                    int documentOffsetAfterLine = documentOffsetOfRichTextLine +
                        layoutNodeWithLines.GetDocumentOffsetCountOfLine(probeBeforeLine, false, false);

                    // Both tests are needed. The offset must sit exactly at the end of the line
                    // holding the previous offset, and that line must differ from the caret's own
                    // line; only then does the caret show at the start of the next line. For
                    // example, a line starting at 10 that counts 5 gives 15, and an offset of 15
                    // on the following line becomes 14.
                    if (cursorToProbeLine != probeBeforeLine &&
                        documentOffset == documentOffsetAfterLine)
                    {
                        return documentOffset - 1;
                    }
                }
            }

            return documentOffset;
        }

        #endregion //AdjustDocumentOffsetForNewLine

        #region AdjustDocumentOffsetForParagraphMark

        /// <summary>
        /// Moves the user's position in the document to the left if there is a paragraph directly in front of the given position and there is text or a table 
        /// directly preceding the paragraph.
        /// </summary>
        /// <param name="documentOffset">A zero-based offset from the beginning of the document.</param>
        /// <param name="document">The current document.</param>
        /// <returns>The adjusted document offset, which might be the original document offset.</returns>
        /// <example>
        /// If there is a text line in the document and the returned document offset is after any text but before the paragraph mark, the user's displayed 
        /// position will appear to be on the next line.  The returned document offset will be moved before the paragraph mark so that the line will appear 
        /// to the user to be on the first line.
        /// </example>
        internal static int AdjustDocumentOffsetForParagraphMark(int documentOffset, RichTextDocument document)
        {
            int adjustmentFromParagraphMark = 0;

            // The probe starts one offset back so it reaches the paragraph that ends at
            // documentOffset. Math.Max keeps the start at 0 when the offset is 0.
            DocumentSpan docSpan = new DocumentSpan(Math.Max(0, documentOffset - 1), 0);
            foreach (ParagraphNode paragraphNode in document.GetParagraphs(docSpan))
            {
                // This is the offset just past the paragraph, mark included. A paragraph at 20
                // with an aggregate count of 6 gives 26, and an offset of 26 is moved to 25.
                int documentOffsetAfterParagraphMark = paragraphNode.GetDocumentOffset() + paragraphNode.AggregateOffsetCount;

                if (documentOffset == documentOffsetAfterParagraphMark)
                {
                    adjustmentFromParagraphMark = 1;
                    // The adjustment is never more than 1, even if the probe returns several
                    // paragraphs.
                    break;
                }
            }

            return documentOffset - adjustmentFromParagraphMark;
        }

        #endregion //AdjustDocumentOffsetForParagraphMark

		#region AdjustPointForYCusp

        /// <summary>
        /// Used to adjust the caret position to account for the fact that the text has been laid out recently and the caret Y position may need a nudge
        /// </summary>
        /// <param name="point">set the cursor position where it should be based on the current document</param>
        /// <returns>cursor position to be used to update the caret</returns>
		internal static Point AdjustPointForYCusp(Point point)
		{
			// Only Y moves, by one unit. (40, 100) becomes (40, 101).
			return new Point(point.X, point.Y + 1);
		}

		#endregion //AdjustPointForYCusp

		#region CreateAndSetBindingOnElement

        /// <summary>
        /// Creates a Binding object and sets it on the specified target element's target dependency property.
        /// </summary>
        /// <param name="sourceObject">
        /// An object that host the propertyPath.
        /// </param>
        /// <param name="targetElement">
        /// An element that hosts the dependency property targetProperty.
        /// </param>
        /// <param name="sourceProperty">
        /// The source property of the sourceObject.
        /// </param>
        /// <param name="targetProperty">
        /// The target dependency property of the targetElement.
        /// </param>
        /// <param name="bindingMode">
        /// The binding mode that all three params are hooked according to.
        /// </param>
        internal static void CreateAndSetBindingOnElement(
            object sourceObject,
            FrameworkElement targetElement,
            string sourceProperty,
            DependencyProperty targetProperty,
            Data.BindingMode bindingMode)
        {
            Data.Binding source2TargetBinding = new Data.Binding(sourceProperty);
            source2TargetBinding.Source = sourceObject;
            source2TargetBinding.Mode = bindingMode;

            // SetBinding replaces any binding or local value already on targetProperty.
            targetElement.SetBinding(targetProperty, source2TargetBinding);
        }

        #endregion //CreateAndSetBindingOnElement

        #region DisplayErrorMessage

        /// <summary>
        /// Displays an error message.
        /// </summary>
        /// <param name="title">The title for the message box.</param>
        /// <param name="message">The message.</param>
        internal static void DisplayErrorMessage(string title, string message)
        {
            // MessageBox.Show blocks until the user dismisses the box.
            System.Windows.MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion //DisplayErrorMessage

        #region DisplayStopwatchResult

        /// <summary>
        /// Formats a <see cref="TimeSpan"/> object as a string with the format "Hours:Minutes:Seconds.Hundredths". The formatted string is not used.
        /// </summary>
        /// <param name="ts">A <see cref="TimeSpan"/> object to convert to a string.</param>
        /// <param name="resultMessage">An optional message prefix.</param>
        internal static void DisplayStopwatchResult(TimeSpan ts, string resultMessage)
        {
            string.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                        ts.Hours,
                        ts.Minutes,
                        ts.Seconds,
                        ts.Milliseconds / 10);
        }

        #endregion //DisplayStopwatchResult

        #region DoublesAreClose

        /// <summary>
        /// Compares 2 floating point values for nearly equality.
        /// </summary>
        /// <param name="value1">The first value to compare.</param>
        /// <param name="value2">The second value to compare.</param>
        /// <returns><b>true</b> if the values are nearly equal; otherwise, <b>false</b>.</returns>
        internal static bool DoublesAreClose(double value1, double value2)
        {
            // if they're exactly the same, return true.
            if (value1 == value2)
            {
                // The exact test has to come first. For two equal infinities the subtraction below
                // yields NaN, which fails both comparisons. NaN inputs still return false, since
                // NaN never equals itself.
                return true;
            }

            // The tolerance scales with the magnitudes, using the double machine epsilon. The
            // added 10 sets a floor of about 2.2E-15 so values near zero can still match. For
            // example, 1000 and 1000.0000000000002 give an eps of about 4.5E-13, while delta is
            // about 2.3E-13, so they count as close.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.2204460492503131E-016;
            double delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }

        #endregion //DoublesAreClose

        #region EnsureOffsetIsValid

        /// <summary>
        /// Returns the offset that is the same as or is calculated from the given document offset such that the returned offset is between 0 (inclusive) and 
        /// one less than the aggregate offset count of the document (inclusive).
        /// </summary>
        /// <param name="documentOffset">A zero-based offset from the beginning of the document.</param>
        /// <param name="document">The current document.</param>
        /// <returns>The zero-based offset from the beginning of the document.</returns>
        internal static int EnsureOffsetIsValid(int documentOffset, RichTextDocument document)
        {
            var updatedDocumentOffset = documentOffset;

            int contentMaxOffset = document.RootNode.AggregateOffsetCount;
            if (updatedDocumentOffset >= contentMaxOffset)
            {
                // The last valid offset is one less than the root's aggregate count; a count of 50
                // allows 0 through 49.
                updatedDocumentOffset = contentMaxOffset - 1;
            }
            // This runs after the upper clamp so that an empty document (count 0, giving -1 above)
            // still yields 0. It also lifts negative input to 0.
            updatedDocumentOffset = Math.Max(0, updatedDocumentOffset);

            return updatedDocumentOffset;
        }

        #endregion //EnsureOffsetIsValid

        #region FontWeightFromIsBold

        /// <summary>
        /// Returns the <see cref="FontWeight"/> derived from the specified boolean value.
        /// </summary>
        /// <param name="isBold">An input value that determines which <see cref="FontWeight"/> to return.</param>
        /// <returns>A <see cref="FontWeight"/> value.</returns>
        /// <seealso cref="FontStyleFromIsItalic"/>
        /// <seealso cref="IRichTextBox.IsBold"/>
        internal static FontWeight FontWeightFromIsBold(bool isBold)
        {
            return isBold ? FontWeights.Bold : FontWeights.Normal;
        }

        #endregion //FontWeightFromIsBold

        #region FontStyleFromIsItalic

        /// <summary>
        /// Returns the <see cref="FontStyle"/> derived from the specified boolean value.
        /// </summary>
        /// <param name="isItalic">An input value that determines which <see cref="FontStyle"/> to return.</param>
        /// <returns>A <see cref="FontStyle"/> value.</returns>
        /// <seealso cref="FontWeightFromIsBold"/>
        /// <seealso cref="IRichTextBox.IsItalic"/>
        internal static FontStyle FontStyleFromIsItalic(bool isItalic)
        {
            return isItalic ? FontStyles.Italic : FontStyles.Normal;
        }

        #endregion //FontStyleFromIsItalic

        #region GetDocumentOffsetOfRichTextLine

        /// <summary>
        /// Returns the zero based offset for the given rich text line.  The offset is the number of document offset counts that
        /// separate the first node of the document from the given line.
        /// </summary>
        /// <param name="line">The line for which the offset is needed.</param>
        /// <param name="paragraph">The layout object that contains the given line.</param>
        /// <returns>The offset of the given rich text line.</returns>
        internal static int GetDocumentOffsetOfRichTextLine(IRichTextLine line, ParagraphLayoutNode paragraph)
        {
            int index = paragraph.GetIndexOfLine(line);
            // Counting starts after the paragraph's prefix, then adds each preceding line. For
            // example, a paragraph at 100 with prefix 1 and lines counting 30 and 25 puts line
            // index 2 at 156.
            int documentOffsetOfLine =
                paragraph.DocumentNode.GetDocumentOffset() + paragraph.DocumentNode.PrefixOffsetCount;
            for (int i = 0; i < index; i++)
            {
                IRichTextLine lineToProbe = paragraph.GetLineAtIndex(i);
                documentOffsetOfLine += paragraph.GetDocumentOffsetCountOfLine(lineToProbe, false, true);
            }
            return documentOffsetOfLine;
        }

        #endregion //GetDocumentOffsetOfRichTextLine

        #region GetDocumentViewForElement

        /// <summary>
        /// Returns the <see cref="RichDocumentView"/> object owned by the nearest <see cref="RichDocumentViewPresenter"/> ancestor of the given element.
        /// </summary>
        /// <param name="element">A <see cref="FrameworkElement"/> object within a <b>RichDocumentViewPresenter</b> object.</param>
        /// <returns>A <see cref="RichDocumentView"/> object.</returns>
        /// <exception cref="InvalidOperationException">The <b>RichDocumentViewPresenter</b> ancestor could not be found.</exception>
        internal static RichDocumentView GetDocumentViewForElement(FrameworkElement element)
        {
            // A missing presenter ancestor is an error here rather than a null result.
            RichDocumentViewPresenter presenter = PresentationUtilities.GetVisualAncestor<RichDocumentViewPresenter>(element, null, null);

            if (presenter == null)
            {
                throw new InvalidOperationException(RichTextEditorUtilities.GetString("LE_RichDocumentViewPresenterNotFound", element.GetType().Name));
            }

            return presenter.DocumentView;
        }

        #endregion //GetDocumentViewForElement

        #region GetIsTableCellEmpty

		/// <summary>
		/// Returns whether or not the specified cell in the heirarchy is empty.  This is evaluated on the document length
		/// of the cell as some cells may still have lines and fragments but are empty given that there is only a single
		/// '\a' character in the document.
		/// </summary>
		/// <param name="tableCellLayoutNode">The cell to evaluate for emptiness</param>
		/// <returns>True if the given cell is actually empty, else returns false.</returns>
		internal static bool GetIsTableCellEmpty(TableCellLayoutNode tableCellLayoutNode)
		{
			// A cell holding only its '\a' character has a count of 1, so anything below 2,
			// including 0, is empty even if it still has lines or fragments.
			return tableCellLayoutNode.DocumentNode.AggregateOffsetCount < 2;
		}

		#endregion //GetIsTableCellEmpty

        #region GetNonNanSize

        /// <summary>
        /// Returns the non-NaN size based on a preferred size and a default size.
        /// </summary>
        /// <param name="preferredSize">A preferred size.</param>
        /// <param name="defaultSize">A default size.</param>
        /// <returns>A non-NaN size.</returns>
        internal static Size GetNonNanSize(Size preferredSize, Size defaultSize)
        {
            // The default must be finite in both dimensions, because it is returned as-is whenever
            // the preferred value is not.
            CoreUtilities.ValidateIsNotInfinity(defaultSize.Width);
            CoreUtilities.ValidateIsNotNan(defaultSize.Width);

            CoreUtilities.ValidateIsNotInfinity(defaultSize.Height);
            CoreUtilities.ValidateIsNotNan(defaultSize.Height);

            double width = 0.0;
            double height = 0.0;

            // Each dimension falls back on its own. Preferred (NaN, 200) with default (300, 100)
            // yields (300, 200).
            if (Double.IsNaN(preferredSize.Width) ||
                Double.IsInfinity(preferredSize.Width))
            {
                width = defaultSize.Width;
            }
            else
            {
                width = preferredSize.Width;
            }

            if (Double.IsNaN(preferredSize.Height) ||
                Double.IsInfinity(preferredSize.Height))
            {
                height = defaultSize.Height;
            }
            else
            {
                height = preferredSize.Height;
            }

            return new Size(width, height);
        }

        #endregion //GetNonNanSize

        #region GetString

        /// <summary>
        /// Returns the string with the specified name.
        /// </summary>
        /// <param name="name">The string name.</param>
        /// <returns>The string defined at the specified name.</returns>
        internal static string GetString(string name)
        {
            return SR.GetString(name);
        }

        /// <summary>
        /// Returns the string with the specified name formatted with the specified arguments passed in.
        /// </summary>
        /// <param name="name">The string name.</param>
        /// <param name="args">The arguments to format the string with.</param>
        /// <returns>The string defined at the specified name.</returns>
        internal static string GetString(string name, params object[] args)
        {
            return SR.GetString(name, args);
        }

        #endregion //GetString

        #region InsertParagraphHelper

        /// <summary>
        /// Inserts a paragraph into the document and commits an undo transaction, if one can be committed.
        /// </summary>
        /// <param name="documentView">The editor's current document view.</param>
        /// <param name="document">The editor's current document.</param>
        /// <param name="caretDocumentOffset">The document offset where the caret is positioned.</param>
        /// <returns>An explanation of why a paragraph could not be inserted, or an empty string if a paragraph was inserted.</returns>
        internal static string InsertParagraphHelper(RichDocumentView documentView, RichTextDocument document, VersionedDocumentOffset caretDocumentOffset)
        {
            //// Code added for undo/redo           
            // Indicates in the watcher class that you want to start actively listening to undo and redo events.
            // Note 1: Multiple calls to this function will not replace the initial call.
            RichTextEditorUtilities.StartUndoLogging(documentView.RichTextEditor);

            //// Begin undo/redo implementation
            // Must assign this so undo/redo returns the caret to the correct position
            documentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();

            // Must assign before Caret movement call above
            documentView.MakeCaretPositionPreferredAfterNextLayout();

            // Instantiate new EditorUndoTransaction class with the current editor info
            EditorUndoTransaction transaction = new EditorUndoTransaction(document, documentView, caretDocumentOffset);
            // begin the global undo transaction
            document.UndoManager.StartTransaction(transaction);
            //// End undo

            int documentOffset = document.AdjustDocumentOffsetForInput(caretDocumentOffset);
            // The caret is moved to the adjusted offset before inserting. The transaction above
            // captured the unadjusted caret offset.
            documentView.Caret.SetDocumentOffset(documentOffset, true, true);

            // An empty message after the insert means success and decides commit versus rollback.
            // Each started transaction is ended exactly once.
            string exceptionMessage = string.Empty;

            // Insert a paragraph at the caret position
            //
            document.InsertParagraph(documentOffset, out exceptionMessage);

            //// Another call having to do with undo/redo caret logic
            if (string.IsNullOrEmpty(exceptionMessage))
            {
                // Commit only on success; any message rolls the insert back.
                transaction.Commit();
            }
			else
			{
                transaction.Rollback();
			}
			// End undo/redo implementation

            CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));

            // The caller gets an empty string on success, otherwise the reason the paragraph was
            // not inserted.
            return exceptionMessage;
        }
        #endregion //InsertParagraphHelper

        #region InsertTextHelper

        /// <summary>
        /// Inserts a text into the document and commits an undo transaction, if one can be committed.
        /// </summary>
        /// <param name="documentView">The editor's current document view.</param>
        /// <param name="document">The editor's current document.</param>
        /// <param name="caretDocumentOffset">The document offset where the caret is positioned.</param>
        /// <param name="text">The new text to insert into the document.</param>
        /// <param name="characterSettings">The character settings to apply to the new text.</param>
        /// <param name="runStyleId">A string containing the run style id.</param>
        internal static void InsertTextHelper(RichDocumentView documentView, RichTextDocument document, VersionedDocumentOffset caretDocumentOffset, string text, CharacterSettings characterSettings = null, string runStyleId = null)
        {
            //// Code added for undo/redo           
            // Indicates in the watcher class that you want to start actively listening to undo and redo events.
            // Note 1: Multiple calls to this function will not replace the initial call.
            RichTextEditorUtilities.StartUndoLogging(documentView.RichTextEditor);

            //// Begin undo/redo implementation
            // Must assign this so undo/redo returns the caret to the correct position
            documentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();

            // Must assign before Caret movement call above
            documentView.MakeCaretPositionPreferredAfterNextLayout();

            // Instantiate new EditorUndoTransaction class with the current editor info
            EditorUndoTransaction transaction = new EditorUndoTransaction(document, documentView, caretDocumentOffset);
            // begin the global undo transaction
            document.UndoManager.StartTransaction(transaction);
            //// End undo

            int documentOffset = document.AdjustDocumentOffsetForInput(caretDocumentOffset.Offset);
            documentView.Caret.SetDocumentOffset(documentOffset, true, true);

            // The explicit settings are merged with the selection's pending character settings, so
            // formatting chosen before typing still reaches the inserted text.
            var mergedSettings = Utilities.MergeThreeLazy<CharacterSettings>(null, characterSettings, documentView.Selection.PendingCharacterSettings);

            string exceptionMessage = string.Empty;

            // The last argument is true only when the caller passed no character settings.
            document.InsertText(documentOffset, text, out exceptionMessage, mergedSettings, runStyleId, null == characterSettings);

            //// Another call having to do with undo/redo caret logic
            if (string.IsNullOrEmpty(exceptionMessage))
            {
                transaction.Commit();
			}
			else
			{
                transaction.Rollback();
			}
			// End undo/redo implementation

            CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
        }
        #endregion //InsertTextHelper

        #region LogDebuggerError

        /// <summary>
        /// Logs an error message to the debugger.
        /// </summary>
        /// <param name="level">A user-defined error level.</param>
        /// <param name="category">A user-defined error category.</param>
        /// <param name="message">A user-defined error message.</param>
        internal static void LogDebuggerError(int level, string category, string message)
        {
            //Check to see if the debugger is attached
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Debugger.Log is called only when a debugger is attached and logging is enabled,
                // so nothing is written otherwise.
                if (System.Diagnostics.Debugger.IsLogging())
                {
                    // Output the specified information to the Debugger.  Only do this when the Debugger is attached
                    // so as not to flood the Debugger's Output pane when no one is home.
                    System.Diagnostics.Debugger.Log(level, category, message);
                }
            }
        }

        #endregion //LogDebuggerError

        #region PrependHttpToAddressIfAppropriate

        /// <summary>
        /// Inserts "http://" in front of the given string if it's length is at least 7 and the first 7 characters are not "http://".
        /// </summary>
        /// <param name="address">The string to check and modify.</param>
        /// <returns>The given string modified by prepending "http://" if it was determined to be beneficial.</returns>
        internal static string PrependHttpToAddressIfAppropriate(string address)
        {
            if (address.Length > 6 &&
                address.Substring(0, 7).ToLower() != "http://" &&
                (address.Length < 8 || address.Substring(0, 8).ToLower() != "https://")) // URI Hyperlink (should support any string of this pattern: ab://, or a://, as it is the most generic format)
            {
                return "http://" + address;
            }

            return address;
        }

        #endregion //PrependHttpToAddressIfAppropriate

        #region ReplaceTextHelper

        /// <summary>
        /// Replaces the text at the given document span with the given new text and commits an undo transaction, if one can be committed.
        /// </summary>
        /// <param name="documentView">The editor's current document view.</param>
        /// <param name="document">The editor's current document.</param>
        /// <param name="caretDocumentOffset">The document offset where the caret is positioned.</param>
        /// <param name="text">The new text to replace current text in the document with.</param>
        /// <param name="span">The span of text to be replaced.</param>
        /// <param name="characterSettings">Character settings; not applied to the new text.</param>
        /// <param name="runStyleId">A run style id; not applied to the new text.</param>
        internal static void ReplaceTextHelper(RichDocumentView documentView, RichTextDocument document, VersionedDocumentOffset caretDocumentOffset, string text, DocumentSpan span, CharacterSettings characterSettings = null, string runStyleId = null)
        {
            //// Code added for undo/redo           
            // Indicates in the watcher class that you want to start actively listening to undo and redo events.
            // Note 1: Multiple calls to this function will not replace the initial call.
            RichTextEditorUtilities.StartUndoLogging(documentView.RichTextEditor);

            var documentLength = document.RootNode.AggregateOffsetCount;
            int spanLength = span.Length;

            // The span end is clamped to the document length before any undo transaction starts.
            // For example, length 40 with start 35 and length 10 becomes length 5. A start of 45
            // gives -5 and returns without opening a transaction, so none is left uncommitted.
            if (span.End > documentLength)
            {
                spanLength = documentLength - span.Start;
                if (spanLength <= 0)
                {
                    return;
                }
            }

            //// Begin undo/redo implementation
            // Must assign this so undo/redo returns the caret to the correct position
            documentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();

            // Must assign before Caret movement call above
            documentView.MakeCaretPositionPreferredAfterNextLayout();

            // Instantiate new EditorUndoTransaction class with the current editor info
            EditorUndoTransaction transaction = new EditorUndoTransaction(document, documentView, caretDocumentOffset);
            // begin the global undo transaction
            document.UndoManager.StartTransaction(transaction);
            //// End undo

            string exceptionMessage = string.Empty;

            document.ReplaceContents(new DocumentSpan(span.Start, spanLength), text, out exceptionMessage, false, false);

            //// Another call having to do with undo/redo caret logic
            if (string.IsNullOrEmpty(exceptionMessage))
            {
                transaction.Commit();
			}
			else
			{
                transaction.Rollback();
			}
			// End undo/redo implementation

            CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
        }
        #endregion //ReplaceTextHelper

        #region SetRectangleClipIfNecessary

        /// <summary>
        /// Keeps the element clipped to its own size, with a rectangle at (0,0). A new clip is
        /// created only when none exists or the size changed.
        /// </summary>
        internal static void SetRectangleClipIfNecessary(FrameworkElement element, Size elementSize)
        {
            bool needsReset = false;

            // Clip required to be clipped
            if (element.Clip == null)
            {
                needsReset = true;
            }
            else
            {
                // Any existing clip is assumed to be a RectangleGeometry; a clip of another
                // geometry type makes this cast throw.
                Rect oldClip = ((RectangleGeometry)element.Clip).Rect;

                // Check to see if they're the same
                if (oldClip.Width != elementSize.Width ||
                    oldClip.Height != elementSize.Height)
                {
                    needsReset = true;
                }
            }

            // If this is a new clip (they are different, or never set) then change the clip
            if (needsReset == true)
            {
                RectangleGeometry clip = new RectangleGeometry();

                // Setting to always be positive
                clip.Rect = new Rect(new Point(0, 0), elementSize);

                element.Clip = clip;
            }
        }

        #endregion //SetRectangleClipIfNecessary

        #region StartUndoLogging

        /// <summary>
        /// Initiates undo/redo logging.
        /// </summary>
        internal static void StartUndoLogging(this XamRichTextEditor richTextEditor)
        {
            // Without a document there is nothing to log against.
            if (richTextEditor.Document == null) return;
            // Undo logging starts only for an editable editor with undo enabled. Read-only editors
            // record nothing.
            if (richTextEditor.IsReadOnlyResolved == false &&
                richTextEditor.IsUndoEnabled)
            {
                    richTextEditor.Document.StartUndoLogging();
            }
        }

        #endregion //StartUndoLogging

        #region ValidateMaxExtent

        /// <summary>
        /// Returns the Extent given, unless is exceeds XamRichTextEditor.ExtentMax,
        /// in which case then the ExtentMax is returned.
        /// </summary>
        /// <param name="extent">The Extent to compare to the ExtentMax</param>
        /// <returns>The valid extent value.</returns>
        internal static Extent ValidateMaxExtent(Extent extent)
        {
            // Larger extents are capped at ExtentMax; smaller ones, including negative values,
            // pass through.
            if (extent > XamRichTextEditor.ExtentMax)
            {
                return XamRichTextEditor.ExtentMax;
            }

            return extent;
        }

        #endregion //ValidateMaxExtent

        #region ValidateMaxSizeForMeasure

        /// <summary>
        /// Validates the size for measure.
        /// </summary>
        internal static Size ValidateMaxSizeForMeasure(Size size)
        {
            return new Size(ValidateMaxDoubleForMeasure(size.Width), ValidateMaxDoubleForMeasure(size.Height));
        }

        #endregion //ValidateMaxSizeForMeasure

        #region ValidateMaxDoubleForMeasure

        /// <summary>
        /// Validates the double for measure.
        /// </summary>
        internal static double ValidateMaxDoubleForMeasure(double doubleValue)
        {
            // Measure may receive an infinite available size. Both positive and negative infinity
            // map to ExtentMax. NaN fails every comparison here and is returned unchanged.
            if (double.IsInfinity(doubleValue))
            {
                // Positive and negative infinity both return the maximum extent.
                return XamRichTextEditor.ExtentMax.LogicalPixels;
            }
            else if (doubleValue > XamRichTextEditor.ExtentMax.LogicalPixels)
            {
                return XamRichTextEditor.ExtentMax.LogicalPixels;
            }

            return doubleValue;
        }

        #endregion //ValidateMaxDoubleForMeasure
        #endregion //Internal Methods

        #endregion //Methods
    }

}
