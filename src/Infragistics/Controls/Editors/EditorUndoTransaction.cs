using Infragistics.Documents.RichText;
using Infragistics.Undo;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// An undo transaction of an edit made through a <see cref="RichDocumentView"/>, which also puts the view's caret and selection
	/// back: where they were when the transaction started after an undo, and where they were when it was committed after a redo.
	/// </summary>
	/// <remarks>
	/// The positions are kept as plain offsets of the document state they belong to: the state at the start is the document's
	/// content right after the transaction is undone, and the state at the commit is its content right after it is redone.
	/// </remarks>
	internal class EditorUndoTransaction : UndoTransaction
	{
		#region Member Variables

		private readonly RichTextDocument _document;
		private readonly RichDocumentView _documentView;
		private readonly CaretAndSelectionState _stateAtStart;
		private readonly bool _restoreCaretOnly;
		private CaretAndSelectionState _stateAtCommit;

		#endregion //Member Variables

		#region Constructors

		/// <summary>
		/// Creates a transaction for an edit at the caret; undoing it puts a collapsed selection and the caret at the caret's offset.
		/// </summary>
		/// <param name="document">The document that is edited.</param>
		/// <param name="documentView">The view through which the document is edited.</param>
		/// <param name="caretDocumentOffset">The caret's offset before the edit.</param>
		internal EditorUndoTransaction(RichTextDocument document, RichDocumentView documentView, VersionedDocumentOffset caretDocumentOffset)
			: this(document, documentView, caretDocumentOffset, null, false, true)
		{
		}

		/// <summary>
		/// Creates a transaction for an edit of the selection.
		/// </summary>
		/// <param name="document">The document that is edited.</param>
		/// <param name="documentView">The view through which the document is edited.</param>
		/// <param name="caretDocumentOffset">The caret's offset before the edit.</param>
		/// <param name="selectionRanges">The selection's ranges before the edit (clones).</param>
		/// <param name="isSelectionInverted">Whether the selection's active end was its start before the edit.</param>
		/// <param name="restoreCaretOnly">True to put only the caret back on undo and redo (with the selection collapsed at it);
		/// false to also select the <paramref name="selectionRanges"/> again on undo, and the ranges selected at the commit on redo.</param>
		internal EditorUndoTransaction(RichTextDocument document, RichDocumentView documentView, VersionedDocumentOffset caretDocumentOffset, Range[] selectionRanges, bool isSelectionInverted, bool restoreCaretOnly)
		{
			CoreUtilities.ValidateNotNull(document, "document");
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this._document = document;
			this._documentView = documentView;
			this._restoreCaretOnly = restoreCaretOnly;
			this._stateAtStart = new CaretAndSelectionState(caretDocumentOffset, OffsetTrackingMode.Default, restoreCaretOnly ? null : selectionRanges, isSelectionInverted);
		}

		#endregion //Constructors

		#region Base Class Overrides

		#region Commit

		/// <summary>
		/// Remembers where the caret and the selection are after the edit, then commits the transaction.
		/// </summary>
		public override void Commit()
		{
			if (this.IsClosed == false && this._documentView.Document == this._document)
			{
				Selection selection = this._documentView.Selection;
				Range[] ranges = this._restoreCaretOnly ? null : selection.GetArrayOfClonedRanges();
				this._stateAtCommit = new CaretAndSelectionState(this._documentView.Caret.DocumentOffset, OffsetTrackingMode.Ahead, ranges, selection.IsSelectionInverted);
			}

			base.Commit();
		}

		#endregion //Commit

		#region Redo

		/// <summary>
		/// Redoes the edit, then puts the caret and the selection where they were when the transaction was committed.
		/// </summary>
		protected internal override void Redo()
		{
			base.Redo();

			if (this._stateAtCommit != null)
				this._stateAtCommit.Restore(this._document, this._documentView);
		}

		#endregion //Redo

		#region Undo

		/// <summary>
		/// Undoes the edit, then puts the caret and the selection where they were when the transaction started.
		/// </summary>
		protected internal override void Undo()
		{
			base.Undo();

			this._stateAtStart.Restore(this._document, this._documentView);
		}

		#endregion //Undo

		#endregion //Base Class Overrides

		#region Nested CaretAndSelectionState class

		/// <summary>
		/// The caret offset and the selection ranges (anchor and active end) of one document state.
		/// </summary>
		private sealed class CaretAndSelectionState
		{
			private readonly int _caretOffset;
			private readonly int[] _anchors;
			private readonly int[] _activeEnds;

			internal CaretAndSelectionState(VersionedDocumentOffset caretOffset, OffsetTrackingMode caretTrackingMode, Range[] ranges, bool isSelectionInverted)
			{
				this._caretOffset = caretOffset.TranslateToCurrentVersion(caretTrackingMode).Offset;

				int count = ranges != null ? ranges.Length : 0;
				this._anchors = new int[count];
				this._activeEnds = new int[count];

				for (int i = 0; i < count; i++)
				{
					int start = ranges[i].StartVersioned.TranslateToCurrentVersion(OffsetTrackingMode.Default).Offset;
					int end = ranges[i].EndVersioned.TranslateToCurrentVersion(OffsetTrackingMode.Default).Offset;

					// The inversion belongs to the selection's main range, the first one.
					bool inverted = isSelectionInverted && i == 0;
					this._anchors[i] = inverted ? end : start;
					this._activeEnds[i] = inverted ? start : end;
				}
			}

			internal void Restore(RichTextDocument document, RichDocumentView documentView)
			{
				// Nothing to put back once the view shows another document.
				if (documentView.Document != document)
					return;

				Selection selection = documentView.Selection;
				int caretOffset = RichTextEditorUtilities.EnsureOffsetIsValid(this._caretOffset, document);

				if (this._anchors.Length == 0)
				{
					selection.SetRange(caretOffset, caretOffset);
				}
				else
				{
					// The main range is the first one; it is restored last so that it ends up the main range again.
					int count = this._anchors.Length;
					for (int n = 0; n < count; n++)
					{
						int i = (n + 1) % count;
						int anchor = RichTextEditorUtilities.EnsureOffsetIsValid(this._anchors[i], document);
						int activeEnd = RichTextEditorUtilities.EnsureOffsetIsValid(this._activeEnds[i], document);

						if (n == 0)
						{
							selection.SetRange(anchor, anchor);
							if (activeEnd != anchor)
							{
								selection.SelectionAnchorOffset = anchor;
								selection.SetSelectionEndUsingSelectionAnchor(activeEnd);
							}
						}
						else
						{
							selection.StartMultiSelection(anchor);
							selection.SetSelectionEndUsingSelectionAnchor(activeEnd);
							selection.EndMultiSelection();
						}
					}
				}

				documentView.Caret.SetDocumentOffset(caretOffset, true, true);
			}
		}

		#endregion //Nested CaretAndSelectionState class
	}
}
