// Stand-in for Selection of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Automation.Peers;
using Infragistics.AutomationPeers;
using Infragistics.Collections;
using Infragistics.Controls;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Shared;
using Infragistics.Undo;
using Infragistics.Windows;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Themes;

namespace Infragistics.Documents.RichText
{
	public class Selection : INotifyPropertyChanged
	{
		public Selection(RichTextDocument document, LayoutManagerBase layoutManager, ISelectionOwner owner) { throw new NotImplementedException(); }
		public event PropertyChangedEventHandler PropertyChanged;
		public int Start { get; set; }
		public int End { get; set; }
		public int Length { get; }
		public Range Range { get; }
		public VersionedDocumentOffset StartVersioned { get; }
		public bool IsSelectionInverted { get; }
		public bool IsListIndicatorSelected { get; }
		public List<Range> SelectedListIndicators { get; }
		public CharacterSettings PendingCharacterSettings { get; }
		public int SelectionStartReferenceOffset { get; set; }
		public int? SelectionAnchorOffset { get; set; }
		public void SetRange(int start, int end) { throw new NotImplementedException(); }
		public void SetSelectedText(string text, bool arg2) { throw new NotImplementedException(); }
		public void SetSelectionEndUsingSelectionAnchor(int documentOffset) { throw new NotImplementedException(); }
		public void ExtendSelectionToIncludeEntireLineIfNecessary(bool arg1) { throw new NotImplementedException(); }
		public void MoveRange(int delta) { throw new NotImplementedException(); }
		public void Collapse(bool arg1) { throw new NotImplementedException(); }
		public void Collapse(SelectionCollapseDirection direction) { throw new NotImplementedException(); }
		public bool ContainsOffset(int documentOffset) { throw new NotImplementedException(); }
		public Range[] GetArrayOfClonedRanges() { throw new NotImplementedException(); }
		public List<Range> GetSortedRanges() { throw new NotImplementedException(); }
		public void EnsureAllRangesAreCurrent(bool arg1) { throw new NotImplementedException(); }
		public void OnDocumentContentChanged() { throw new NotImplementedException(); }
		public void StartMultiSelection(int documentOffset) { throw new NotImplementedException(); }
		public void EndMultiSelection() { throw new NotImplementedException(); }
		public void ClearMultipleSelections() { throw new NotImplementedException(); }
		public void ClearSelectedCellsAndRows() { throw new NotImplementedException(); }
		public void SelectCurrentWord() { throw new NotImplementedException(); }
		public void SelectAll() { throw new NotImplementedException(); }
		public void SelectListIndicatorAtPoint(Point layoutPoint) { throw new NotImplementedException(); }
		public int? ProcessIntraTableSelection(SelectionActivityType activityType, RichTextHitTestInfo startHitTestInfo, RichTextHitTestInfo currentHitTestInfo) { throw new NotImplementedException(); }
		public IEnumerable<TableCellNode> AddColumnCellsToSelectionHelper(TableCellLayoutNode cell, TableNode table, bool arg3, bool arg4) { throw new NotImplementedException(); }
		public void AddRowCellsToSelectionHelper(TableRowLayoutNode row, TableNode table, bool arg3, bool arg4) { throw new NotImplementedException(); }
		public void AddCellsToSelectionHelper(IEnumerable<TableCellNode> cells, bool reverseOrder, bool arg3) { throw new NotImplementedException(); }
		public void AddCellsToSelectionFromRectangularArea(int startRow, int rowCount, int startColumn, int columnCount, TableNode table, bool reverseOrder, bool arg7, bool arg8) { throw new NotImplementedException(); }
		public void MoveUp() { throw new NotImplementedException(); }
		public void MoveDown() { throw new NotImplementedException(); }
		public void MoveToNextCharacter() { throw new NotImplementedException(); }
		public void MoveToPreviousCharacter() { throw new NotImplementedException(); }
		public void MoveToNextWord() { throw new NotImplementedException(); }
		public void MoveToPreviousWord() { throw new NotImplementedException(); }
		public void MoveToStartOfLine() { throw new NotImplementedException(); }
		public void MoveToEndOfLine() { throw new NotImplementedException(); }
		public void MoveToStartOfDocument() { throw new NotImplementedException(); }
		public void MoveToEndOfDocument() { throw new NotImplementedException(); }
		public void SelectUp() { throw new NotImplementedException(); }
		public void SelectDown() { throw new NotImplementedException(); }
		public void SelectNextCharacter() { throw new NotImplementedException(); }
		public void SelectPreviousCharacter() { throw new NotImplementedException(); }
		public void SelectNextWord() { throw new NotImplementedException(); }
		public void SelectPreviousWord() { throw new NotImplementedException(); }
		public void SelectToStartOfLine() { throw new NotImplementedException(); }
		public void SelectToEndOfLine() { throw new NotImplementedException(); }
		public void SelectToStartOfDocument() { throw new NotImplementedException(); }
		public void SelectToEndOfDocument() { throw new NotImplementedException(); }
		public void DeleteCurrentCharacter() { throw new NotImplementedException(); }
		public void DeletePreviousCharacter() { throw new NotImplementedException(); }
		public void DeleteToEndOfCurrentWord() { throw new NotImplementedException(); }
		public void DeleteToBeginningOfCurrentWord() { throw new NotImplementedException(); }
		public void InsertTab() { throw new NotImplementedException(); }
		public void Cut() { throw new NotImplementedException(); }
		public void Copy() { throw new NotImplementedException(); }
		public void Paste() { throw new NotImplementedException(); }
		public void ToggleBoldFormatting() { throw new NotImplementedException(); }
		public void ToggleItalicFormatting() { throw new NotImplementedException(); }
		public void ToggleSingleUnderlineFormatting() { throw new NotImplementedException(); }
		public void ToggleSubscriptFormatting() { throw new NotImplementedException(); }
		public void ToggleSuperscriptFormatting() { throw new NotImplementedException(); }
		public void ToggleAllCapsFormatting() { throw new NotImplementedException(); }
		public void ToggleSmallCapsFormatting() { throw new NotImplementedException(); }
		public void AlignParagraphContentLeft() { throw new NotImplementedException(); }
		public void AlignParagraphContentCenter() { throw new NotImplementedException(); }
		public void AlignParagraphContentRight() { throw new NotImplementedException(); }
		public void AlignParagraphContentJustified() { throw new NotImplementedException(); }
		public void IncreaseIndent() { throw new NotImplementedException(); }
		public void DecreaseIndent() { throw new NotImplementedException(); }
		public void IncreaseListIndent() { throw new NotImplementedException(); }
		public void DecreaseListIndent() { throw new NotImplementedException(); }
		public void ClearParagraphListStyle() { throw new NotImplementedException(); }
	}
}
