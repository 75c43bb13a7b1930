using System;
using System.ComponentModel;
using System.Windows;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// The insertion point of a <see cref="RichDocumentView"/>: the document offset at which typed text goes in, and where (and
	/// whether) the view shows it.
	/// </summary>
	/// <remarks>
	/// <para>The caret keeps its offset versioned, so that it can follow edits of the document
	/// (<see cref="TranslateDocumentOffsetToCurrentVersion"/>). Its <see cref="PixelLocation"/> is the top-left corner of the caret in
	/// text area coordinates (layout X, layout Y less the view's vertical offset), where the caret adornment places the
	/// <see cref="Presenter"/>; it is taken from the view's caret layout information.</para>
	/// <para>Raises <see cref="PropertyChanged"/> for "PixelLocation" and "DocumentOffset".</para>
	/// </remarks>
	public class Caret : INotifyPropertyChanged
	{
		#region Member Variables

		private readonly RichDocumentView _documentView;
		private VersionedDocumentOffset _documentOffset;
		private Point _pixelLocation;
		private bool _hasPixelLocation;
		private bool _isPixelLocationCurrent;
		private double _height;
		private RichTextCaretPresenter _presenter;
		private CaretPixelLocationOverrideMode _pixelLocationOverrideMode;
		private int _pixelLocationOverridePreNavigationOffset;
		private bool _overrideAwaitsNavigationMove;
		private bool _isSynchronizingSelection;
		private CharacterSettings _verifiedCharacterSettings;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates the caret of the specified view.
		/// </summary>
		/// <param name="documentView">The view that owns the caret.</param>
		internal Caret(RichDocumentView documentView)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			this._documentView = documentView;

			// The caret shows only in the active view while that view has the focus.
			EventHandler<EventArgs> stateChanged = (sender, e) => this.UpdateVisibility();
			documentView.Activated += stateChanged;
			documentView.Deactivated += stateChanged;
			documentView.FocusReceived += stateChanged;
			documentView.FocusLost += stateChanged;
		}

		#endregion //Constructor

		#region Properties

		#region DocumentOffset

		/// <summary>
		/// Returns the document offset of the caret, with the document version it belongs to.
		/// </summary>
		public VersionedDocumentOffset DocumentOffset
		{
			get { return this._documentOffset; }
		}

		#endregion //DocumentOffset

		#region PixelLocation

		/// <summary>
		/// Returns the top-left corner of the caret in text area coordinates.
		/// </summary>
		public Point PixelLocation
		{
			get { return this._pixelLocation; }
		}

		#endregion //PixelLocation

		#region Width

		/// <summary>
		/// Returns the width of the caret in logical pixels (the width of its <see cref="Presenter"/> once that is laid out).
		/// </summary>
		public double Width
		{
			get
			{
				if (this._presenter != null && this._presenter.ActualWidth > 0)
					return this._presenter.ActualWidth;

				return Math.Max(1, SystemParameters.CaretWidth);
			}
		}

		#endregion //Width

		#region Presenter

		/// <summary>
		/// Returns the element that draws the caret; the caret adornment generator places it at <see cref="PixelLocation"/>.
		/// </summary>
		internal RichTextCaretPresenter Presenter
		{
			get
			{
				if (this._presenter == null)
				{
					this._presenter = new RichTextCaretPresenter();
					if (this._height > 0)
						this._presenter.Height = this._height;
					this._presenter.Visibility = this.ShouldBeVisible ? Visibility.Visible : Visibility.Hidden;
				}
				return this._presenter;
			}
		}

		#endregion //Presenter

		#region PreferredCaretOffsetX

		/// <summary>
		/// Gets or sets the x offset (text area coordinates) the caret tries to keep when it moves up or down a line or a page.
		/// </summary>
		internal double PreferredCaretOffsetX { get; set; }

		#endregion //PreferredCaretOffsetX

		#region PixelLocationOverrideMode

		/// <summary>
		/// Gets or sets where the caret is shown when its offset is at a line wrap; set by the view after a navigation to the start or the
		/// end of a line. It applies from the next <see cref="VerifyPixelLocation"/> on and lapses when the caret moves to another offset.
		/// </summary>
		internal CaretPixelLocationOverrideMode PixelLocationOverrideMode
		{
			get { return this._pixelLocationOverrideMode; }
			set
			{
				// The location is not recomputed here: a navigation resets the mode before it reads the caret location to find its target.
				this._pixelLocationOverrideMode = value;
				if (value == CaretPixelLocationOverrideMode.None)
					this._overrideAwaitsNavigationMove = false;
			}
		}

		#endregion //PixelLocationOverrideMode

		#region PixelLocationOverridePreNavigationOffset

		/// <summary>
		/// Gets or sets the offset the caret had before the navigation that set the <see cref="PixelLocationOverrideMode"/>. While the
		/// caret still is at that offset, its next move is the navigation itself and keeps the override.
		/// </summary>
		internal int PixelLocationOverridePreNavigationOffset
		{
			get { return this._pixelLocationOverridePreNavigationOffset; }
			set
			{
				this._pixelLocationOverridePreNavigationOffset = value;
				this._overrideAwaitsNavigationMove = this._pixelLocationOverrideMode != CaretPixelLocationOverrideMode.None &&
					this._documentOffset.Offset == value;
			}
		}

		#endregion //PixelLocationOverridePreNavigationOffset

		#region ShouldBeVisible

		private bool ShouldBeVisible
		{
			get
			{
				RichDocumentView documentView = this._documentView;

				return this._hasPixelLocation &&
					documentView.Document != null &&
					documentView.IsActive &&
					documentView.HasPresenter &&
					documentView.Presenter.HasFocusResolved &&
					documentView.Selection.Length == 0;
			}
		}

		#endregion //ShouldBeVisible

		#endregion //Properties

		#region Methods

		#region InitializeLocation

		/// <summary>
		/// Puts the caret at the first position of the document (after the list number of a first paragraph in a list).
		/// </summary>
		internal void InitializeLocation()
		{
			this._pixelLocationOverrideMode = CaretPixelLocationOverrideMode.None;
			this._overrideAwaitsNavigationMove = false;
			this._verifiedCharacterSettings = null;

			RichTextDocument document = this._documentView.Document;
			if (document == null)
			{
				this._documentOffset = default(VersionedDocumentOffset);
				this._hasPixelLocation = false;
				this._isPixelLocationCurrent = false;
				this.UpdateVisibility();
				this.RaisePropertyChanged("DocumentOffset");
				return;
			}

			int offset = 0;
			ParagraphNode firstParagraph = document.GetNodeAtDocumentOffset<ParagraphNode>(0);
			if (firstParagraph != null)
				offset = firstParagraph.PrefixOffsetCount;

			this._documentOffset = new VersionedDocumentOffset(document, RichTextEditorUtilities.EnsureOffsetIsValid(offset, document));

			this.UpdatePixelLocation();
			if (this._isPixelLocationCurrent)
				this.PreferredCaretOffsetX = this._pixelLocation.X;
			else
				this._documentView.MakeCaretPositionPreferredAfterNextLayout();

			this.RaisePropertyChanged("DocumentOffset");
		}

		#endregion //InitializeLocation

		#region SetDocumentOffset

		/// <summary>
		/// Moves the caret to the specified document offset.
		/// </summary>
		/// <param name="documentOffset">The new offset; it is clamped to the document.</param>
		/// <param name="makeLocationPreferred">True to make the new x position the <see cref="PreferredCaretOffsetX"/> (moves by typing,
		/// clicking, inserting); false keeps the preferred x (moves up and down lines and pages).</param>
		/// <param name="bringIntoView">True to scroll the view so that the caret is fully visible.</param>
		/// <remarks>
		/// The selection follows a caret moved away from its active end, collapsed, so that moves of the caret alone (page moves, the
		/// caret placed after an insertion) leave the selection where the caret is.
		/// </remarks>
		internal void SetDocumentOffset(int documentOffset, bool makeLocationPreferred = false, bool bringIntoView = false)
		{
			RichDocumentView documentView = this._documentView;
			RichTextDocument document = documentView.Document;
			if (document == null)
				return;

			int offset = RichTextEditorUtilities.EnsureOffsetIsValid(documentOffset, document);
			VersionedDocumentOffset oldOffset = this._documentOffset;
			bool changed = oldOffset.Offset != offset || IsSameVersion(oldOffset.Version, document.CurrentVersion) == false;

			// Following an edit (the selection moved with the edited text) is not a move the user needs to be shown.
			bool isEditFollowingMove = IsSameVersion(oldOffset.Version, document.CurrentVersion) == false &&
				offset == GetOffsetInCurrentVersion(oldOffset, document);

			if (oldOffset.Offset != offset)
				this.OnMovingToOtherOffset(oldOffset.Offset);

			this._documentOffset = new VersionedDocumentOffset(document, offset);

			this.SynchronizeSelection(offset);

			this.UpdatePixelLocation();

			// A click (the selection set while the mouse is down) makes the location preferred too.
			if (makeLocationPreferred || documentView.SelectionManager.IsMouseDown)
			{
				if (this._isPixelLocationCurrent)
					this.PreferredCaretOffsetX = this._pixelLocation.X;
				else
					documentView.MakeCaretPositionPreferredAfterNextLayout();
			}

			if (bringIntoView && isEditFollowingMove == false)
				this.BringIntoView();

			if (changed)
				this.RaisePropertyChanged("DocumentOffset");
		}

		#endregion //SetDocumentOffset

		#region TranslateDocumentOffsetToCurrentVersion

		/// <summary>
		/// Moves the caret's offset through the edits made since its version, so that it refers to the current document version.
		/// </summary>
		/// <param name="trackingMode">Whether an offset at which text was inserted stays before it (Default) or moves after it (Ahead).</param>
		internal void TranslateDocumentOffsetToCurrentVersion(OffsetTrackingMode trackingMode)
		{
			RichTextDocument document = this._documentView.Document;
			if (document == null)
				return;

			VersionedDocumentOffset oldOffset = this._documentOffset;
			if (IsSameVersion(oldOffset.Version, document.CurrentVersion))
				return;

			int offset;
			if (oldOffset.Version != null && document.CurrentVersion.IsCompatibleWith(oldOffset.Version))
				offset = oldOffset.TranslateToCurrentVersion(trackingMode).Offset;
			else
				offset = oldOffset.Offset; // Not of this document's lineage (e.g. after its contents were replaced): keep the position.

			offset = RichTextEditorUtilities.EnsureOffsetIsValid(offset, document);

			if (offset != oldOffset.Offset)
				this.OnMovingToOtherOffset(oldOffset.Offset);

			this._documentOffset = new VersionedDocumentOffset(document, offset);

			this.UpdatePixelLocation();
			this.RaisePropertyChanged("DocumentOffset");
		}

		#endregion //TranslateDocumentOffsetToCurrentVersion

		#region UpdateVisibility

		/// <summary>
		/// Shows the caret when its view is the active one, has the focus and its selection is collapsed; hides it otherwise.
		/// </summary>
		internal void UpdateVisibility()
		{
			if (this._presenter == null)
				return;

			Visibility visibility = this.ShouldBeVisible ? Visibility.Visible : Visibility.Hidden;
			if (this._presenter.Visibility != visibility)
				this._presenter.Visibility = visibility;
		}

		#endregion //UpdateVisibility

		#region VerifyPixelLocation

		/// <summary>
		/// Recomputes the <see cref="PixelLocation"/> and the height of the caret from the current layout.
		/// </summary>
		/// <param name="characterSettings">Settings for the text that would be typed at the caret (italic, font size, vertical
		/// alignment), which decide the caret's height and position; they are kept until the caret moves to another offset. Null
		/// uses the settings last given for this position, or else those in effect at the caret.</param>
		/// <remarks>
		/// Keeping the settings makes every recomputation at one position agree, so that the caret adornment, which verifies the
		/// location without and then with settings after each layout pass, does not change the caret's size back and forth (and so
		/// cause layout passes without end).
		/// </remarks>
		internal void VerifyPixelLocation(CharacterSettings characterSettings)
		{
			if (characterSettings != null)
				this._verifiedCharacterSettings = characterSettings;

			this.UpdatePixelLocation();
		}

		#endregion //VerifyPixelLocation

		#region BringIntoView

		private void BringIntoView()
		{
			RichDocumentView documentView = this._documentView;

			bool canScrollNow = this._isPixelLocationCurrent &&
				documentView.HasPresenter &&
				documentView.Presenter.TextArea != null &&
				documentView.Presenter.TextArea.ActualHeight > 0;

			if (canScrollNow == false)
			{
				// No current layout (e.g. an edit is pending): check once the view has laid out again.
				documentView.VerifyLineWithCaretIsFullyInViewAfterNextLayout();
				return;
			}

			double oldVerticalOffset = documentView.VerticalViewOffset;
			documentView.EnsureCaretAtOffsetIsFullyInView(this._documentOffset.Offset);
			documentView.EnsureXOffsetIsInView(this._pixelLocation.X, true);

			if (documentView.VerticalViewOffset != oldVerticalOffset)
				this.UpdatePixelLocation();
		}

		#endregion //BringIntoView

		#region GetCaretContext

		private LayoutManagerBase.CaretContext GetCaretContext(int offset)
		{
			switch (this._pixelLocationOverrideMode)
			{
				case CaretPixelLocationOverrideMode.EndOfLine:
					return LayoutManagerBase.CaretContext.SelectionEnd;
				case CaretPixelLocationOverrideMode.StartOfLine:
					return LayoutManagerBase.CaretContext.Default;
			}

			// At the end of a (not inverted) selection the caret belongs to the line the selection ends in.
			Selection selection = this._documentView.Selection;
			if (selection.Length > 0 && selection.IsSelectionInverted == false && selection.End == offset)
				return LayoutManagerBase.CaretContext.SelectionEnd;

			return LayoutManagerBase.CaretContext.Default;
		}

		#endregion //GetCaretContext

		#region GetOffsetInCurrentVersion

		// Where an offset of an older version is in the document's current version (tracking like the caret does after edits), or -1 when unknown.
		private static int GetOffsetInCurrentVersion(VersionedDocumentOffset offset, RichTextDocument document)
		{
			if (offset.Version == null)
				return -1;

			if (document.CurrentVersion.IsCompatibleWith(offset.Version) == false)
				return -1;

			return RichTextEditorUtilities.EnsureOffsetIsValid(offset.TranslateToCurrentVersion(OffsetTrackingMode.Ahead).Offset, document);
		}

		#endregion //GetOffsetInCurrentVersion

		#region IsSameVersion

		private static bool IsSameVersion(RichTextDocumentVersion version, RichTextDocumentVersion currentVersion)
		{
			if (version == currentVersion)
				return true;

			return version != null && currentVersion != null && version.Version == currentVersion.Version && currentVersion.IsCompatibleWith(version);
		}

		#endregion //IsSameVersion

		#region OnMovingToOtherOffset

		// The settings given for the location, and an override of it, belong to the offset a navigation put the caret at; any
		// other move ends them.
		private void OnMovingToOtherOffset(int oldOffset)
		{
			this._verifiedCharacterSettings = null;

			if (this._pixelLocationOverrideMode != CaretPixelLocationOverrideMode.None)
			{
				bool isNavigationMove = this._overrideAwaitsNavigationMove && oldOffset == this._pixelLocationOverridePreNavigationOffset;
				if (isNavigationMove == false)
					this._pixelLocationOverrideMode = CaretPixelLocationOverrideMode.None;
			}

			this._overrideAwaitsNavigationMove = false;
		}

		#endregion //OnMovingToOtherOffset

		#region RaisePropertyChanged

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion //RaisePropertyChanged

		#region SynchronizeSelection

		// The caret stands at the selection's active end; a caret moved elsewhere (e.g. by a page move) takes the selection along, collapsed.
		private void SynchronizeSelection(int offset)
		{
			if (this._isSynchronizingSelection)
				return;

			Selection selection = this._documentView.Selection;
			if (offset == (selection.IsSelectionInverted ? selection.Start : selection.End))
				return;

			this._isSynchronizingSelection = true;
			try
			{
				selection.SetRange(offset, offset);
			}
			finally
			{
				this._isSynchronizingSelection = false;
			}
		}

		#endregion //SynchronizeSelection

		#region UpdatePixelLocation

		private void UpdatePixelLocation()
		{
			RichDocumentView documentView = this._documentView;
			RichTextDocument document = documentView.Document;
			if (document == null)
			{
				this._isPixelLocationCurrent = false;
				return;
			}

			// A caret that was never placed adopts the document's current version.
			if (this._documentOffset.Version == null)
				this._documentOffset = new VersionedDocumentOffset(document, RichTextEditorUtilities.EnsureOffsetIsValid(this._documentOffset.Offset, document));

			int offset = this._documentOffset.Offset;
			CaretLayoutInfo? info = documentView.GetCaretLayoutInfo(offset, this._verifiedCharacterSettings, this.GetCaretContext(offset));
			if (info.HasValue == false)
			{
				this._isPixelLocationCurrent = false;
				return;
			}

			bool hadPixelLocation = this._hasPixelLocation;
			this._hasPixelLocation = true;
			this._isPixelLocationCurrent = true;

			double height = Math.Max(1, info.Value.CaretHeight);
			if (height != this._height)
			{
				this._height = height;
				if (this._presenter != null)
					this._presenter.Height = height;
			}

			Point location = documentView.TextAreaPointFromLayoutPoint(info.Value.OverallTopLeftCaretPoint);
			if (location != this._pixelLocation)
			{
				this._pixelLocation = location;
				this.RaisePropertyChanged("PixelLocation");
			}

			if (hadPixelLocation == false)
				this.UpdateVisibility();
		}

		#endregion //UpdatePixelLocation

		#endregion //Methods

		#region Events

		/// <summary>
		/// Occurs when <see cref="PixelLocation"/> or <see cref="DocumentOffset"/> changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion //Events
	}
}
