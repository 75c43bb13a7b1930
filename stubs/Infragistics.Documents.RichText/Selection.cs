// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The selection of a document view: a main range (with an anchor and an active end where the caret is), extra ranges for
	/// multi-selection and for selected table cells and rows, and the selected list indicators. The ranges follow the edits of
	/// the document. Navigation, editing, formatting and the clipboard work on the selection and report to the <see cref="ISelectionOwner"/>.
	/// </summary>
	/// <remarks>
	/// PropertyChanged is raised with "Start", "End", "Length", "Range", "ListIndicatorSelections" and "CharacterSettings"
	/// (the last when <see cref="PendingCharacterSettings"/> changes). "Length" and "Range" are raised whenever any range changed.
	/// </remarks>
	public partial class Selection : INotifyPropertyChanged
	{
		#region Member Variables

		private readonly RichTextDocument _document;
		private readonly LayoutManagerBase _layoutManager;
		private readonly ISelectionOwner _owner;

		private Range _range;
		private bool _isSelectionInverted;
		private List<Range> _extraRanges = new List<Range>();
		private List<Range> _selectedListIndicators = new List<Range>();
		private VersionedDocumentOffset? _selectionAnchorOffset;
		private CharacterSettings _pendingCharacterSettings;

		// True when the ranges were made by selecting table cells, rows or columns.
		private bool _isCellSelection;
		private bool _isMultiSelecting;

		private int _rangesVersion;
		private bool _listIndicatorsChanged;
		private int _notifiedStart;
		private int _notifiedEnd;
		private bool _notifiedInverted;
		private int _notifiedRangesVersion;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a collapsed selection at the start of the document.
		/// </summary>
		/// <param name="document">The document selected in.</param>
		/// <param name="layoutManager">The layout of the document in the owner's view, used for line navigation.</param>
		/// <param name="owner">The view that owns the selection.</param>
		public Selection(RichTextDocument document, LayoutManagerBase layoutManager, ISelectionOwner owner)
		{
			this._document = document;
			this._layoutManager = layoutManager;
			this._owner = owner;

			this._range = document != null
				? this.CreateRange(0, 0)
				: new Range(default(VersionedDocumentOffset), default(VersionedDocumentOffset));
		}

		#endregion //Constructor

		#region Events

		/// <summary>
		/// Occurs when a property of the selection changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion //Events

		#region Properties

		#region Start

		/// <summary>
		/// Gets/sets the start of the main range. Setting a start after the end collapses the range there.
		/// </summary>
		public int Start
		{
			get
			{
				this.EnsureCurrent();
				return this._range.Start;
			}
			set
			{
				if (this._document == null)
					return;

				this.EnsureCurrent();
				int start = this.ClampOffset(value);
				this.ClearListIndicators();
				this.SetMainRange(start, Math.Max(start, this._range.End), this._isSelectionInverted);
				this.RaiseChanges();
			}
		}

		#endregion //Start

		#region End

		/// <summary>
		/// Gets/sets the end of the main range (the offset after its last selected position). Setting an end before the start collapses the range there.
		/// </summary>
		public int End
		{
			get
			{
				this.EnsureCurrent();
				return this._range.End;
			}
			set
			{
				if (this._document == null)
					return;

				this.EnsureCurrent();
				int end = this.ClampOffset(value);
				this.ClearListIndicators();
				this.SetMainRange(Math.Min(end, this._range.Start), end, this._isSelectionInverted);
				this.RaiseChanges();
			}
		}

		#endregion //End

		#region Length

		/// <summary>
		/// Returns the number of offsets in the main range.
		/// </summary>
		public int Length
		{
			get
			{
				this.EnsureCurrent();
				return this._range.Length;
			}
		}

		#endregion //Length

		#region Range

		/// <summary>
		/// Returns the main range.
		/// </summary>
		public Range Range
		{
			get
			{
				this.EnsureCurrent();
				return this._range;
			}
		}

		#endregion //Range

		#region StartVersioned

		/// <summary>
		/// Returns the start of the main range with its document version.
		/// </summary>
		public VersionedDocumentOffset StartVersioned
		{
			get
			{
				this.EnsureCurrent();
				return this._range.StartVersioned;
			}
		}

		#endregion //StartVersioned

		#region IsSelectionInverted

		/// <summary>
		/// Returns true when the active end of the main range (where the caret is) is its start, i.e. the selection was made backwards.
		/// </summary>
		public bool IsSelectionInverted
		{
			get
			{
				this.EnsureCurrent();
				return this._isSelectionInverted;
			}
		}

		#endregion //IsSelectionInverted

		#region IsListIndicatorSelected

		/// <summary>
		/// Returns true when list indicators (bullets or numbers) are selected.
		/// </summary>
		public bool IsListIndicatorSelected
		{
			get { return this._selectedListIndicators.Count > 0; }
		}

		#endregion //IsListIndicatorSelected

		#region SelectedListIndicators

		/// <summary>
		/// Returns the ranges of the selected list indicators.
		/// </summary>
		public List<Range> SelectedListIndicators
		{
			get { return this._selectedListIndicators; }
		}

		#endregion //SelectedListIndicators

		#region PendingCharacterSettings

		/// <summary>
		/// Returns the character settings chosen while the selection was collapsed; they apply to the next text typed at the caret
		/// and are dropped when the caret moves or the document changes.
		/// </summary>
		public CharacterSettings PendingCharacterSettings
		{
			get { return this._pendingCharacterSettings; }
			private set
			{
				if (this._pendingCharacterSettings == value)
					return;

				this._pendingCharacterSettings = value;
				this.RaisePropertyChanged("CharacterSettings");
			}
		}

		#endregion //PendingCharacterSettings

		#region SelectionStartReferenceOffset

		/// <summary>
		/// Gets/sets the offset where the current mouse selection started; dragging extends the selection from there.
		/// </summary>
		public int SelectionStartReferenceOffset { get; set; }

		#endregion //SelectionStartReferenceOffset

		#region SelectionAnchorOffset

		/// <summary>
		/// Gets/sets the fixed end used by <see cref="SetSelectionEndUsingSelectionAnchor"/>; when null the anchor is the end opposite the caret.
		/// </summary>
		public int? SelectionAnchorOffset
		{
			get
			{
				if (this._selectionAnchorOffset == null || this._document == null)
					return null;

				return this.Translate(this._selectionAnchorOffset.Value, OffsetTrackingMode.Default).Offset;
			}
			set
			{
				if (value == null || this._document == null)
					this._selectionAnchorOffset = null;
				else
					this._selectionAnchorOffset = new VersionedDocumentOffset(this._document, this.ClampOffset(value.Value));
			}
		}

		#endregion //SelectionAnchorOffset

		#region Private Properties

		// The end of the main range where the caret is.
		private int ActiveOffset
		{
			get { return this.IsSelectionInverted ? this.Start : this.End; }
		}

		private int DocumentLength
		{
			get { return this._document != null ? this._document.AggregateOffsetCount : 0; }
		}

		private bool HasSelectedContent
		{
			get { return this.Length > 0 || this._extraRanges.Count > 0; }
		}

		private bool IsReadOnly
		{
			get { return this._document == null || (this._owner != null && this._owner.IsReadOnlyResolved); }
		}

		#endregion //Private Properties

		#endregion //Properties

		#region Methods

		#region Public Methods

		#region ClearMultipleSelections

		/// <summary>
		/// Drops every range but the main one.
		/// </summary>
		public void ClearMultipleSelections()
		{
			this.EnsureCurrent();
			this._isMultiSelecting = false;
			this.ClearExtraRanges();
			this.RaiseChanges();
		}

		#endregion //ClearMultipleSelections

		#region ClearSelectedCellsAndRows

		/// <summary>
		/// Drops the selected list indicators and a table cell, row or column selection (collapsing it to its start).
		/// </summary>
		public void ClearSelectedCellsAndRows()
		{
			this.EnsureCurrent();
			this.ClearListIndicators();

			if (this._isCellSelection)
			{
				this.ClearExtraRanges();
				int start = this.SnapToCaretOffset(this._range.Start);
				this.SetMainRange(start, start, false);
			}

			this.RaiseChanges();
		}

		#endregion //ClearSelectedCellsAndRows

		#region Collapse

		/// <summary>
		/// Collapses the selection to the end (or start) of its main range, dropping the other ranges.
		/// </summary>
		/// <param name="collapseToEnd">True to collapse to the end of the main range, false to collapse to its start.</param>
		public void Collapse(bool collapseToEnd)
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			this.CollapseTo(collapseToEnd ? this._range.End : this._range.Start);
			this.RaiseChanges();
		}

		/// <summary>
		/// Collapses the selection onto the caret (the active end of the main range), dropping the other ranges.
		/// </summary>
		/// <param name="direction">Which way the caret moves next; the selection collapses onto the caret either way.</param>
		public void Collapse(SelectionCollapseDirection direction)
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			this.CollapseTo(this.ActiveOffset);
			this.RaiseChanges();
		}

		#endregion //Collapse

		#region ContainsOffset

		/// <summary>
		/// Returns true when the offset is selected by one of the ranges.
		/// </summary>
		public bool ContainsOffset(int documentOffset)
		{
			this.EnsureCurrent();
			return this.GetAllRanges().Any(r => r.Length > 0 && documentOffset >= r.Start && documentOffset < r.End);
		}

		#endregion //ContainsOffset

		#region EndMultiSelection

		/// <summary>
		/// Ends the range started by <see cref="StartMultiSelection"/>: overlapping ranges are merged, and an empty new range is dropped.
		/// </summary>
		public void EndMultiSelection()
		{
			this.EnsureCurrent();
			this._isMultiSelecting = false;

			List<Range> ranges = this.GetAllRanges().Where(r => r.Length > 0).ToList();
			if (ranges.Count > 0)
			{
				Range main = this._range.Length > 0 ? this._range : this._extraRanges[this._extraRanges.Count - 1];
				bool inverted = main == this._range && this._isSelectionInverted;
				this.SetRanges(this.MergeRanges(ranges), main.Start, main.End, inverted);
			}

			this.RaiseChanges();
		}

		#endregion //EndMultiSelection

		#region EnsureAllRangesAreCurrent

		/// <summary>
		/// Translates every range to the current version of the document.
		/// </summary>
		/// <param name="raisePropertyChanged">True to raise PropertyChanged for what moved; false to leave that to <see cref="OnDocumentContentChanged"/>.</param>
		public void EnsureAllRangesAreCurrent(bool raisePropertyChanged)
		{
			this.EnsureCurrent();

			if (raisePropertyChanged)
				this.RaiseChanges();
		}

		#endregion //EnsureAllRangesAreCurrent

		#region GetArrayOfClonedRanges

		/// <summary>
		/// Returns copies of all ranges, the main range first.
		/// </summary>
		public Range[] GetArrayOfClonedRanges()
		{
			this.EnsureCurrent();
			return this.GetAllRanges().Select(r => r.Clone()).ToArray();
		}

		#endregion //GetArrayOfClonedRanges

		#region GetSortedRanges

		/// <summary>
		/// Returns all ranges in document order.
		/// </summary>
		public List<Range> GetSortedRanges()
		{
			this.EnsureCurrent();
			return this.GetAllRanges().OrderBy(r => r.Start).ToList();
		}

		#endregion //GetSortedRanges

		#region MoveRange

		/// <summary>
		/// Moves the main range by the given number of offsets.
		/// </summary>
		public void MoveRange(int delta)
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			this.ClearListIndicators();
			this._selectionAnchorOffset = null;
			this.SetMainRange(this.ClampOffset(this._range.Start + delta), this.ClampOffset(this._range.End + delta), this._isSelectionInverted);
			this.RaiseChanges();
		}

		#endregion //MoveRange

		#region OnDocumentContentChanged

		/// <summary>
		/// Brings the selection up to date after an edit of the document: ranges are translated, the selected list indicators,
		/// the anchor and the pending character settings are dropped, and PropertyChanged is raised for what changed.
		/// </summary>
		public void OnDocumentContentChanged()
		{
			this.EnsureCurrent();
			this._selectionAnchorOffset = null;
			this.ClearListIndicators();
			this.RaiseChanges();
			this.PendingCharacterSettings = null;
		}

		#endregion //OnDocumentContentChanged

		#region SelectAll

		/// <summary>
		/// Selects the whole content of the document (all but its final paragraph mark).
		/// </summary>
		public void SelectAll()
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			this.ResetSelectionState();
			this.SetMainRange(0, Math.Max(0, this.DocumentLength - 1), false);
			this.RaiseChanges();
		}

		#endregion //SelectAll

		#region SetRange

		/// <summary>
		/// Sets the main range from <paramref name="start"/> to <paramref name="end"/> (the caret at the end), dropping the other ranges.
		/// A collapsed range is placed at the nearest position where the caret can be; an end before the start collapses the range at the start.
		/// </summary>
		public void SetRange(int start, int end)
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			start = this.ClampOffset(start);
			end = Math.Max(start, this.ClampOffset(end));

			if (start == end)
				start = end = this.SnapToCaretOffset(start);

			this.ResetSelectionState();
			this.SetMainRange(start, end, false);
			this.RaiseChanges();
		}

		#endregion //SetRange

		#region SetSelectionEndUsingSelectionAnchor

		/// <summary>
		/// Extends the selection from its anchor (<see cref="SelectionAnchorOffset"/>, or else the end opposite the caret) to the given offset,
		/// which becomes the active end.
		/// </summary>
		public void SetSelectionEndUsingSelectionAnchor(int documentOffset)
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			this.ExtendTo(documentOffset);
			this.RaiseChanges();
		}

		#endregion //SetSelectionEndUsingSelectionAnchor

		#region StartMultiSelection

		/// <summary>
		/// Starts a new main range at the offset, keeping the current ranges as additional ones.
		/// </summary>
		public void StartMultiSelection(int documentOffset)
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();
			List<Range> kept = this.GetAllRanges().Where(r => r.Length > 0).ToList();
			int offset = this.ClampOffset(documentOffset);

			this.ClearListIndicators();
			this._isCellSelection = false;
			this._selectionAnchorOffset = null;
			this._isMultiSelecting = true;
			this._extraRanges = kept;
			this.SetMainRange(offset, offset, false);
			this.RaiseChanges();
		}

		#endregion //StartMultiSelection

		#endregion //Public Methods

		#region Private Methods

		#region ClampOffset

		private int ClampOffset(int offset)
		{
			return Math.Max(0, Math.Min(offset, this.DocumentLength));
		}

		#endregion //ClampOffset

		#region ClearExtraRanges

		private void ClearExtraRanges()
		{
			if (this._extraRanges.Count > 0)
			{
				this._extraRanges = new List<Range>();
				this._rangesVersion++;
			}

			this._isCellSelection = false;
		}

		#endregion //ClearExtraRanges

		#region ClearListIndicators

		private void ClearListIndicators()
		{
			if (this._selectedListIndicators.Count > 0)
			{
				this._selectedListIndicators = new List<Range>();
				this._listIndicatorsChanged = true;
			}
		}

		#endregion //ClearListIndicators

		#region CollapseTo

		private void CollapseTo(int offset)
		{
			offset = this.SnapToCaretOffset(offset);
			this.ResetSelectionState();
			this.SetMainRange(offset, offset, false);
		}

		#endregion //CollapseTo

		#region CreateRange

		private Range CreateRange(int start, int end)
		{
			return new Range(new VersionedDocumentOffset(this._document, start), new VersionedDocumentOffset(this._document, end));
		}

		#endregion //CreateRange

		#region EnsureCurrent

		// Translates the ranges to the current document version without raising PropertyChanged.
		private void EnsureCurrent()
		{
			if (this._document == null || this.IsCurrent(this._range.StartVersioned))
				return;

			this._range = this.TranslateRange(this._range);
			if (this._range.Length == 0)
				this._isSelectionInverted = false;

			List<Range> extras = new List<Range>();
			bool changed = false;
			foreach (Range range in this._extraRanges)
			{
				Range translated = this.TranslateRange(range);
				changed |= translated.Start != range.Start || translated.End != range.End;
				if (translated.Length > 0)
					extras.Add(translated);
				else
					changed = true;
			}

			this._extraRanges = extras;
			if (changed)
				this._rangesVersion++;

			this._selectedListIndicators = this._selectedListIndicators.Select(this.TranslateRange).ToList();
		}

		#endregion //EnsureCurrent

		#region ExtendTo

		private void ExtendTo(int documentOffset)
		{
			int anchor = this.SelectionAnchorOffset ?? (this._isSelectionInverted ? this._range.End : this._range.Start);
			// The active end stays where the caret can stand: not after the final paragraph mark.
			int offset = Math.Min(this.ClampOffset(documentOffset), Math.Max(0, this.DocumentLength - 1));

			this.ClearListIndicators();
			if (this._isCellSelection && this._isMultiSelecting == false)
				this.ClearExtraRanges();

			this.SetMainRange(Math.Min(anchor, offset), Math.Max(anchor, offset), offset < anchor);
		}

		#endregion //ExtendTo

		#region GetAllRanges

		// The main range first, then the others.
		private List<Range> GetAllRanges()
		{
			List<Range> ranges = new List<Range>(this._extraRanges.Count + 1);
			ranges.Add(this._range);
			ranges.AddRange(this._extraRanges);
			return ranges;
		}

		#endregion //GetAllRanges

		#region IsCurrent

		private bool IsCurrent(VersionedDocumentOffset offset)
		{
			RichTextDocumentVersion version = offset.Version;
			RichTextDocumentVersion current = this._document.CurrentVersion;
			return version != null && current != null && (version == current || (version.Version == current.Version && current.IsCompatibleWith(version)));
		}

		#endregion //IsCurrent

		#region MergeRanges

		// Sorts the ranges and merges those that overlap or touch.
		private List<Range> MergeRanges(IEnumerable<Range> ranges)
		{
			List<Range> merged = new List<Range>();
			int start = -1;
			int end = -1;

			foreach (Range range in ranges.OrderBy(r => r.Start))
			{
				if (start >= 0 && range.Start <= end)
				{
					end = Math.Max(end, range.End);
					continue;
				}

				if (start >= 0)
					merged.Add(this.CreateRange(start, end));

				start = range.Start;
				end = range.End;
			}

			if (start >= 0)
				merged.Add(this.CreateRange(start, end));

			return merged;
		}

		#endregion //MergeRanges

		#region RaiseChanges

		// Raises PropertyChanged for what changed since the last call; a change of the main range drops the pending character settings.
		private void RaiseChanges()
		{
			if (this._document == null)
				return;

			this.EnsureCurrent();

			int start = this._range.Start;
			int end = this._range.End;
			bool inverted = this._isSelectionInverted;
			bool invertedChanged = inverted != this._notifiedInverted;
			bool startChanged = start != this._notifiedStart || invertedChanged;
			bool endChanged = end != this._notifiedEnd || invertedChanged;
			bool rangesChanged = startChanged || endChanged || this._rangesVersion != this._notifiedRangesVersion;
			bool listIndicatorsChanged = this._listIndicatorsChanged;

			this._notifiedStart = start;
			this._notifiedEnd = end;
			this._notifiedInverted = inverted;
			this._notifiedRangesVersion = this._rangesVersion;
			this._listIndicatorsChanged = false;

			if (startChanged)
				this.RaisePropertyChanged("Start");

			if (endChanged)
				this.RaisePropertyChanged("End");

			if (rangesChanged)
				this.RaisePropertyChanged("Length");

			if (listIndicatorsChanged)
				this.RaisePropertyChanged("ListIndicatorSelections");

			if (rangesChanged)
				this.RaisePropertyChanged("Range");

			if (startChanged || endChanged)
				this.PendingCharacterSettings = null;
		}

		#endregion //RaiseChanges

		#region RaisePropertyChanged

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion //RaisePropertyChanged

		#region ResetSelectionState

		// Drops everything but the main range: extra ranges, cell and list indicator selections, the anchor and multi-selection.
		private void ResetSelectionState()
		{
			this.ClearExtraRanges();
			this.ClearListIndicators();
			this._selectionAnchorOffset = null;
			this._isMultiSelecting = false;
		}

		#endregion //ResetSelectionState

		#region SetMainRange

		private void SetMainRange(int start, int end, bool isInverted)
		{
			if (start != this._range.Start || end != this._range.End || this.IsCurrent(this._range.StartVersioned) == false)
				this._range = this.CreateRange(start, end);

			this._isSelectionInverted = isInverted && end > start;
		}

		#endregion //SetMainRange

		#region SetRanges

		// Makes the given (sorted, merged) ranges the selection; the main range is the one holding the span from mainStart to mainEnd.
		private void SetRanges(List<Range> ranges, int mainStart, int mainEnd, bool isInverted)
		{
			Range main = ranges.FirstOrDefault(r => r.Start <= mainStart && mainEnd <= r.End) ?? ranges[ranges.Count - 1];
			ranges.Remove(main);

			this._extraRanges = ranges;
			this._rangesVersion++;
			this.SetMainRange(main.Start, main.End, isInverted);
		}

		#endregion //SetRanges

		#region Translate

		private VersionedDocumentOffset Translate(VersionedDocumentOffset offset, OffsetTrackingMode mode)
		{
			if (this.IsCurrent(offset))
				return offset;

			int translated = offset.Offset;
			if (offset.Version != null && offset.Version.IsCompatibleWith(this._document.CurrentVersion))
				translated = offset.TranslateToCurrentVersion(mode).Offset;

			return new VersionedDocumentOffset(this._document, this.ClampOffset(translated));
		}

		#endregion //Translate

		#region TranslateRange

		// The start of a range moves after text inserted at it and its end stays before such text, so that a range
		// does not grow by insertions at its edges; a collapsed range moves after the inserted text (it is the caret).
		private Range TranslateRange(Range range)
		{
			bool isCollapsed = range.Length == 0;
			VersionedDocumentOffset start = this.Translate(range.StartVersioned, OffsetTrackingMode.Ahead);
			VersionedDocumentOffset end = this.Translate(range.EndVersioned, isCollapsed ? OffsetTrackingMode.Ahead : OffsetTrackingMode.Default);

			if (end.Offset < start.Offset)
				end = start;

			return new Range(start, end);
		}

		#endregion //TranslateRange

		#endregion //Private Methods

		#endregion //Methods
	}
}
