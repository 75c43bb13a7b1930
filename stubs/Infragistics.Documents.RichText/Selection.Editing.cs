// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Documents.RichText
{
	public partial class Selection
	{
		#region Member Variables

		// Font sizes (points) that GrowFont and ShrinkFont step through; above the last one they step by 10 points.
		private static readonly double[] s_fontSizeSteps = { 8, 9, 10, 10.5, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

		#endregion //Member Variables

		#region Public Methods

		#region SetSelectedText

		/// <summary>
		/// Replaces the selected content (all ranges) with the text, or inserts the text at the caret when nothing is selected
		/// (with the <see cref="PendingCharacterSettings"/>). The caret ends up after the text.
		/// </summary>
		/// <param name="text">The text; an empty string deletes the selected content.</param>
		/// <param name="selectInsertedText">True to select the inserted text afterwards.</param>
		public void SetSelectedText(string text, bool selectInsertedText)
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			text = text ?? string.Empty;
			Range main = this._range;
			if (main.Length == 0 && text.Length == 0 && this._extraRanges.Count == 0)
				return;

			if (this._owner != null)
				this._owner.OnSelectionReplacingText(main.Span);

			string error = null;
			bool completed = false;
			try
			{
				error = this.ReplaceSelectedContent(text, selectInsertedText);
				completed = true;
			}
			finally
			{
				if (this._owner != null)
					this._owner.OnSelectionReplacedText(completed ? error : (error ?? "The text could not be replaced."));
			}
		}

		#endregion //SetSelectedText

		#region Delete...

		/// <summary>
		/// Deletes the selected content, or else the character after the caret (joining paragraphs at a paragraph mark,
		/// but never removing cell or row marks or the final paragraph mark).
		/// </summary>
		public void DeleteCurrentCharacter()
		{
			this.DeleteSelectionOrSpan(this.GetSpanOfNextCharacter);
		}

		/// <summary>
		/// Deletes the selected content, or else the character before the caret. At the start of a list paragraph the
		/// list style is removed instead; at the start of other paragraphs the paragraph joins the previous one.
		/// </summary>
		public void DeletePreviousCharacter()
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			if (this.HasSelectedContent == false)
			{
				ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(this._range.Start);
				if (paragraph != null && paragraph.PrefixOffsetCount > 0 &&
					this._range.Start == paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount)
				{
					this.ClearParagraphListStyle();
					return;
				}
			}

			this.DeleteSelectionOrSpan(this.GetSpanOfPreviousCharacter);
		}

		/// <summary>
		/// Deletes the selected content, or else from the caret to the start of the next word.
		/// </summary>
		public void DeleteToEndOfCurrentWord()
		{
			this.DeleteSelectionOrSpan(offset =>
			{
				int end = this.GetNextWordOffset(offset);
				ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset);
				if (paragraph != null && end > offset && end <= paragraph.GetDocumentOffset() + paragraph.AggregateOffsetCount - 1)
					return new DocumentSpan(offset, end - offset);

				return this.GetSpanOfNextCharacter(offset);
			});
		}

		/// <summary>
		/// Deletes the selected content, or else from the start of the current word to the caret.
		/// </summary>
		public void DeleteToBeginningOfCurrentWord()
		{
			this.DeleteSelectionOrSpan(offset =>
			{
				int start = this.GetPreviousWordOffset(offset);
				ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset);
				if (paragraph != null && start < offset && start >= paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount)
					return new DocumentSpan(start, offset - start);

				return this.GetSpanOfPreviousCharacter(offset);
			});
		}

		#endregion //Delete...

		#region InsertTab

		/// <summary>
		/// Replaces the selected content with a tab character (or inserts one at the caret).
		/// </summary>
		public void InsertTab()
		{
			this.SetSelectedText("\t", false);
		}

		#endregion //InsertTab

		#region Toggle...Formatting

		/// <summary>
		/// Makes the selected text bold, or not bold when it all is; at a collapsed selection, for the next typed text.
		/// </summary>
		public void ToggleBoldFormatting()
		{
			this.ToggleCharacterSettings(current => new CharacterSettings { Bold = current.Bold != true });
		}

		/// <summary>
		/// Makes the selected text italic, or not italic when it all is; at a collapsed selection, for the next typed text.
		/// </summary>
		public void ToggleItalicFormatting()
		{
			this.ToggleCharacterSettings(current => new CharacterSettings { Italics = current.Italics != true });
		}

		/// <summary>
		/// Underlines the selected text with a single line, or removes the underline when it all has one.
		/// </summary>
		public void ToggleSingleUnderlineFormatting()
		{
			this.ToggleCharacterSettings(current => new CharacterSettings
			{
				UnderlineType = current.UnderlineType == UnderlineType.Single ? UnderlineType.None : UnderlineType.Single
			});
		}

		/// <summary>
		/// Makes the selected text subscript, or baseline when it all is subscript.
		/// </summary>
		public void ToggleSubscriptFormatting()
		{
			this.ToggleCharacterSettings(current => new CharacterSettings
			{
				VerticalAlignment = current.VerticalAlignment == RunVerticalAlignment.Subscript ? RunVerticalAlignment.Baseline : RunVerticalAlignment.Subscript
			});
		}

		/// <summary>
		/// Makes the selected text superscript, or baseline when it all is superscript.
		/// </summary>
		public void ToggleSuperscriptFormatting()
		{
			this.ToggleCharacterSettings(current => new CharacterSettings
			{
				VerticalAlignment = current.VerticalAlignment == RunVerticalAlignment.Superscript ? RunVerticalAlignment.Baseline : RunVerticalAlignment.Superscript
			});
		}

		/// <summary>
		/// Shows the selected text in capitals, or not when it all is.
		/// </summary>
		public void ToggleAllCapsFormatting()
		{
			this.ToggleCharacterSettings(current => new CharacterSettings { AllCaps = current.AllCaps != true });
		}

		/// <summary>
		/// Shows the selected text in small capitals, or not when it all is.
		/// </summary>
		public void ToggleSmallCapsFormatting()
		{
			this.ToggleCharacterSettings(current => new CharacterSettings { SmallCaps = current.SmallCaps != true });
		}

		#endregion //Toggle...Formatting

		#region AlignParagraphContent...

		/// <summary>
		/// Aligns the selected paragraphs to the left.
		/// </summary>
		public void AlignParagraphContentLeft()
		{
			this.AlignParagraphContent(ParagraphAlignment.Left);
		}

		/// <summary>
		/// Centers the selected paragraphs.
		/// </summary>
		public void AlignParagraphContentCenter()
		{
			this.AlignParagraphContent(ParagraphAlignment.Center);
		}

		/// <summary>
		/// Aligns the selected paragraphs to the right.
		/// </summary>
		public void AlignParagraphContentRight()
		{
			this.AlignParagraphContent(ParagraphAlignment.Right);
		}

		/// <summary>
		/// Justifies the selected paragraphs.
		/// </summary>
		public void AlignParagraphContentJustified()
		{
			this.AlignParagraphContent(ParagraphAlignment.Justify);
		}

		#endregion //AlignParagraphContent...

		#region Indent

		/// <summary>
		/// Indents the selected paragraphs by one step.
		/// </summary>
		public void IncreaseIndent()
		{
			this.ModifyParagraphs(span =>
			{
				this._document.IndentParagraphs(span);
				return null;
			});
		}

		/// <summary>
		/// Outdents the selected paragraphs by one step; list paragraphs that have no indent of their own go one list level up instead.
		/// </summary>
		public void DecreaseIndent()
		{
			this.ModifyParagraphs(span =>
			{
				if (this._document.OutdentParagraphs(span))
					return null;

				string cancelMessage = null;
				if (this._document.GetParagraphs(span).Any(p => p.ListStyle != ParagraphListStyle.None && p.ListLevel > 0))
					this._document.ChangeListLevel(span, -1, out cancelMessage);

				return cancelMessage;
			});
		}

		/// <summary>
		/// Moves the selected list paragraphs one list level deeper.
		/// </summary>
		public void IncreaseListIndent()
		{
			this.ChangeListLevel(1);
		}

		/// <summary>
		/// Moves the selected list paragraphs one list level up.
		/// </summary>
		public void DecreaseListIndent()
		{
			this.ChangeListLevel(-1);
		}

		/// <summary>
		/// Removes the selected paragraphs from their lists.
		/// </summary>
		public void ClearParagraphListStyle()
		{
			this.SetParagraphListStyle(ParagraphListStyle.None);
		}

		#endregion //Indent

		#endregion //Public Methods

		#region Internal Methods

		#region GrowFont / ShrinkFont

		/// <summary>
		/// Makes the font of the selected text one step larger (each run from its own size); at a collapsed selection, for the next typed text.
		/// </summary>
		internal void GrowFont()
		{
			this.ChangeFontSize(true);
		}

		/// <summary>
		/// Makes the font of the selected text one step smaller (each run from its own size); at a collapsed selection, for the next typed text.
		/// </summary>
		internal void ShrinkFont()
		{
			this.ChangeFontSize(false);
		}

		#endregion //GrowFont / ShrinkFont

		#region ToggleBullets / ToggleNumbering

		/// <summary>
		/// Makes the selected paragraphs a bulleted list, or removes them from it when they all are bulleted.
		/// </summary>
		internal void ToggleBullets()
		{
			this.ToggleListStyle(ParagraphListStyle.Bullet);
		}

		/// <summary>
		/// Makes the selected paragraphs a numbered list, or removes them from it when they all are numbered.
		/// </summary>
		internal void ToggleNumbering()
		{
			this.ToggleListStyle(ParagraphListStyle.Number);
		}

		#endregion //ToggleBullets / ToggleNumbering

		#endregion //Internal Methods

		#region Private Methods

		#region AlignParagraphContent

		private void AlignParagraphContent(ParagraphAlignment alignment)
		{
			this.ModifyParagraphs(span =>
			{
				string cancelMessage;
				ParagraphSettings settings = new ParagraphSettings();
				settings.ParagraphAlignment = alignment;
				this._document.ApplyParagraphSettings(span, settings, out cancelMessage);
				return cancelMessage;
			});
		}

		#endregion //AlignParagraphContent

		#region ChangeFontSize

		private void ChangeFontSize(bool grow)
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			List<DocumentSpan> spans = this.GetSelectedSpans();
			if (spans.Count == 0)
			{
				Extent? size = this.GetCollapsedCharacterSettings().FontSize;
				double points = size != null ? size.Value.Points : 11;
				this.SetPendingCharacterSettings(new CharacterSettings { FontSize = new Extent(GetNextFontSize(points, grow), ExtentUnitType.Points) });
				return;
			}

			// Each run steps from its own size; the runs' spans are taken before any change (formatting keeps offsets).
			List<Tuple<DocumentSpan, double>> changes = new List<Tuple<DocumentSpan, double>>();
			foreach (DocumentSpan span in spans)
			{
				foreach (RunNode run in this._document.GetRuns(span, false))
				{
					DocumentSpan runSpan = run.GetDocumentSpan();
					int start = Math.Max(span.Start, runSpan.Start);
					int end = Math.Min(span.End, runSpan.End);
					if (end <= start)
						continue;

					CharacterSettings resolved = run.SettingsResolved;
					double points = resolved != null && resolved.FontSize != null ? resolved.FontSize.Value.Points : 11;
					changes.Add(Tuple.Create(new DocumentSpan(start, end - start), GetNextFontSize(points, grow)));
				}
			}

			this.ModifySelectedContent(changes, change =>
			{
				string cancelMessage;
				this._document.ApplyCharacterSettings(change.Item1, new CharacterSettings { FontSize = new Extent(change.Item2, ExtentUnitType.Points) }, out cancelMessage);
				return cancelMessage;
			});
		}

		#endregion //ChangeFontSize

		#region ChangeListLevel

		private void ChangeListLevel(int delta)
		{
			this.ModifyParagraphs(span =>
			{
				string cancelMessage;
				this._document.ChangeListLevel(span, delta, out cancelMessage);
				return cancelMessage;
			});
		}

		#endregion //ChangeListLevel

		#region DeleteSelectionOrSpan

		// Deletes all selected ranges, or, when nothing is selected, the span the function gives for the caret offset.
		private void DeleteSelectionOrSpan(Func<int, DocumentSpan?> getSpanAtCaret)
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			List<DocumentSpan> spans = this.GetSelectedSpans();
			if (spans.Count == 0)
			{
				DocumentSpan? span = getSpanAtCaret(this._range.Start);
				if (span == null || span.Value.Length < 1)
					return;

				spans.Add(span.Value);
			}

			int caretOffset = spans.Min(s => s.Start);
			this.ModifySelectedContent(spans.OrderByDescending(s => s.Start), span =>
			{
				string cancelMessage;
				this._document.DeleteContents(span, out cancelMessage);
				return cancelMessage;
			}, false, () => this.CollapseTo(caretOffset));
		}

		#endregion //DeleteSelectionOrSpan

		#region GetCollapsedCharacterSettings

		// The settings text typed at the caret gets: those in effect at the caret, overridden by the pending settings.
		private CharacterSettings GetCollapsedCharacterSettings()
		{
			CharacterSettings settings = this._document.GetCharacterSettingsAtOffset(this._range.Start);
			settings = settings != null ? settings.Clone() : new CharacterSettings();

			if (this._pendingCharacterSettings != null)
				settings.MergeFrom(this._pendingCharacterSettings);

			return settings;
		}

		#endregion //GetCollapsedCharacterSettings

		#region GetNextFontSize

		private static double GetNextFontSize(double points, bool grow)
		{
			double last = s_fontSizeSteps[s_fontSizeSteps.Length - 1];
			const double tolerance = 0.01;

			if (grow)
			{
				if (points < last - tolerance)
					return s_fontSizeSteps.First(s => s > points + tolerance);

				return Math.Min(1638, Math.Floor((points + tolerance) / 10) * 10 + 10);
			}

			if (points > last + 10 + tolerance)
				return Math.Ceiling((points - tolerance) / 10) * 10 - 10;

			if (points > last + tolerance)
				return last;

			double smaller = s_fontSizeSteps.LastOrDefault(s => s < points - tolerance);
			return smaller > 0 ? smaller : Math.Max(1, points - 1);
		}

		#endregion //GetNextFontSize

		#region GetParagraphSpans

		// The spans of the selected ranges for paragraph changes: a range that ends at the start of a paragraph does not take in that paragraph.
		private List<DocumentSpan> GetParagraphSpans()
		{
			List<DocumentSpan> spans = new List<DocumentSpan>();
			foreach (Range range in this.GetAllRanges())
			{
				if (range.Length == 0 && range != this._range)
					continue;

				int start = range.Start;
				int end = range.End;
				if (end > start && end < this.DocumentLength)
				{
					ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(end);
					int paragraphStart = paragraph != null ? paragraph.GetDocumentOffset() : -1;
					if (paragraph != null && end <= paragraphStart + paragraph.PrefixOffsetCount)
						end = Math.Max(start, paragraphStart);
				}

				spans.Add(new DocumentSpan(start, end - start));
			}

			return spans;
		}

		#endregion //GetParagraphSpans

		#region GetSelectedSpans

		// The spans of the non-empty ranges.
		private List<DocumentSpan> GetSelectedSpans()
		{
			return this.GetAllRanges().Where(r => r.Length > 0).Select(r => r.Span).ToList();
		}

		#endregion //GetSelectedSpans

		#region GetSpanOfNextCharacter / GetSpanOfPreviousCharacter

		// The character after the offset, when deleting it is allowed: a paragraph mark only when the next paragraph is in
		// the same container (body or cell), never a cell or row mark or the final paragraph mark.
		private DocumentSpan? GetSpanOfNextCharacter(int offset)
		{
			if (offset < 0 || offset >= this.DocumentLength - 1)
				return null;

			string text = this._document.GetTextInSpan(new DocumentSpan(offset, 1));
			if (text == "\a")
				return null;

			if (text == "\r" && this.AreParagraphsInSameContainer(offset, offset + 1) == false)
				return null;

			return new DocumentSpan(offset, 1);
		}

		// The character before the offset, when deleting it is allowed (see GetSpanOfNextCharacter); never a list prefix.
		private DocumentSpan? GetSpanOfPreviousCharacter(int offset)
		{
			if (offset < 1 || offset > this.DocumentLength - 1)
				return null;

			ParagraphNode paragraph = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			if (paragraph != null && offset == paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount && paragraph.PrefixOffsetCount > 0)
				return null;

			string text = this._document.GetTextInSpan(new DocumentSpan(offset - 1, 1));
			if (text == "\a")
				return null;

			if (text == "\r" && this.AreParagraphsInSameContainer(offset - 1, offset) == false)
				return null;

			return new DocumentSpan(offset - 1, 1);
		}

		private bool AreParagraphsInSameContainer(int offset1, int offset2)
		{
			ParagraphNode paragraph1 = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset1);
			ParagraphNode paragraph2 = this._document.GetNodeAtDocumentOffset<ParagraphNode>(offset2);
			return paragraph1 != null && paragraph2 != null && paragraph1 != paragraph2 && paragraph1.Parent == paragraph2.Parent;
		}

		#endregion //GetSpanOfNextCharacter / GetSpanOfPreviousCharacter

		#region ModifyParagraphs

		private void ModifyParagraphs(Func<DocumentSpan, string> change)
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			this.ModifySelectedContent(this.GetParagraphSpans(), change);
		}

		#endregion //ModifyParagraphs

		#region ModifySelectedContent

		// Applies the change to each item between the owner's OnSelectionModifyingSelectedContent and OnSelectionModifiedSelectedContent
		// (which wrap it in an undo transaction); the first cancel message is the error. onSuccess runs before the owner is told.
		private void ModifySelectedContent<T>(IEnumerable<T> items, Func<T, string> change, bool preserveSelection = true, Action onSuccess = null)
		{
			List<T> list = items.ToList();
			if (list.Count == 0)
				return;

			if (this._owner != null)
				this._owner.OnSelectionModifyingSelectedContent();

			string error = null;
			bool completed = false;
			try
			{
				foreach (T item in list)
				{
					string cancelMessage = change(item);
					if (string.IsNullOrEmpty(cancelMessage) == false)
					{
						error = cancelMessage;
						break;
					}
				}

				if (error == null && onSuccess != null)
				{
					this.EnsureCurrent();
					onSuccess();
					this.RaiseChanges();
				}

				completed = true;
			}
			finally
			{
				if (this._owner != null)
					this._owner.OnSelectionModifiedSelectedContent(completed ? error : (error ?? "The content could not be changed."), preserveSelection);
			}
		}

		#endregion //ModifySelectedContent

		#region ReplaceSelectedContent

		// Deletes the extra ranges (last first), then the main range, and inserts the text where the main range was; the new text
		// takes the settings of the first replaced character (or, at a collapsed selection, those at the caret with the pending
		// settings over them). Returns the first cancel message.
		private string ReplaceSelectedContent(string text, bool selectInsertedText)
		{
			RichTextDocument document = this._document;
			VersionedDocumentOffset mainStart = this._range.StartVersioned;
			VersionedDocumentOffset mainEnd = this._range.EndVersioned;
			string cancelMessage;

			foreach (Range range in this._extraRanges.Where(r => r.Length > 0).OrderByDescending(r => r.Start).ToList())
			{
				document.DeleteContents(range.Span, out cancelMessage);
				if (string.IsNullOrEmpty(cancelMessage) == false)
					return cancelMessage;
			}

			int start = this.Translate(mainStart, OffsetTrackingMode.Default).Offset;
			int end = Math.Max(start, this.Translate(mainEnd, OffsetTrackingMode.Default).Offset);
			CharacterSettings settings = this._pendingCharacterSettings;
			string styleId = null;
			bool inheritSettings = true;

			if (end > start)
			{
				RunNode replaced = document.GetNodeAtDocumentOffset(start) as RunNode;
				if (replaced != null && replaced.Settings != null)
				{
					settings = replaced.Settings.Clone();
					styleId = replaced.StyleId;
					inheritSettings = false;
				}

				document.DeleteContents(new DocumentSpan(start, end - start), out cancelMessage);
				if (string.IsNullOrEmpty(cancelMessage) == false)
					return cancelMessage;
			}

			int insertedStart = start;
			int caret = start;

			if (text.Length > 0)
			{
				insertedStart = document.AdjustDocumentOffsetForInput(start);
				int lengthBefore = document.AggregateOffsetCount;

				document.InsertText(start, text, out cancelMessage, settings, styleId, inheritSettings);
				if (string.IsNullOrEmpty(cancelMessage) == false)
					return cancelMessage;

				caret = insertedStart + document.AggregateOffsetCount - lengthBefore;
			}

			this.EnsureCurrent();
			this.ResetSelectionState();
			if (selectInsertedText && caret > insertedStart)
				this.SetMainRange(insertedStart, caret, false);
			else
			{
				caret = this.SnapToCaretOffset(caret);
				this.SetMainRange(caret, caret, false);
			}

			this.RaiseChanges();
			return null;
		}

		#endregion //ReplaceSelectedContent

		#region SetParagraphListStyle

		private void SetParagraphListStyle(ParagraphListStyle style)
		{
			this.ModifyParagraphs(span =>
			{
				string cancelMessage;
				this._document.SetParagraphListStyle(span, style, out cancelMessage);
				return cancelMessage;
			});
		}

		#endregion //SetParagraphListStyle

		#region SetPendingCharacterSettings

		// Adds the values to the settings for the next typed text.
		private void SetPendingCharacterSettings(CharacterSettings values)
		{
			CharacterSettings pending = this._pendingCharacterSettings != null ? this._pendingCharacterSettings.Clone() : new CharacterSettings();
			pending.MergeFrom(values);
			this.PendingCharacterSettings = pending;

			if (this._owner != null)
				this._owner.RefreshCommandsCanExecute();
		}

		#endregion //SetPendingCharacterSettings

		#region ToggleCharacterSettings

		// Applies the settings the function makes from the current ones (those common to the main range, or those for the
		// next typed text) to the selected ranges, or to the pending settings when nothing is selected.
		private void ToggleCharacterSettings(Func<CharacterSettings, CharacterSettings> getChange)
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			List<DocumentSpan> spans = this.GetSelectedSpans();
			if (spans.Count == 0)
			{
				this.SetPendingCharacterSettings(getChange(this.GetCollapsedCharacterSettings()));
				return;
			}

			DocumentSpan mainSpan = this._range.Length > 0 ? this._range.Span : spans[0];
			CharacterSettings current = this._document.GetCommonCharacterSettings(mainSpan, true) ?? new CharacterSettings();
			CharacterSettings change = getChange(current);

			this.ModifySelectedContent(spans, span =>
			{
				string cancelMessage;
				this._document.ApplyCharacterSettings(span, change, out cancelMessage);
				return cancelMessage;
			});
		}

		#endregion //ToggleCharacterSettings

		#region ToggleListStyle

		private void ToggleListStyle(ParagraphListStyle style)
		{
			if (this.IsReadOnly)
				return;

			this.EnsureCurrent();
			List<DocumentSpan> spans = this.GetParagraphSpans();
			bool allHaveStyle = spans.SelectMany(s => this._document.GetParagraphs(s)).All(p => p.ListStyle == style);
			this.SetParagraphListStyle(allHaveStyle ? ParagraphListStyle.None : style);
		}

		#endregion //ToggleListStyle

		#endregion //Private Methods
	}
}
