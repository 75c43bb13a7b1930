// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Undo;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A rich text document: paragraphs of formatted runs, hyperlinks and images, tables of rows of cells of paragraphs, and lists.
	/// Every edit changes the content, advances <see cref="CurrentVersion"/>, raises <see cref="ContentChanged"/> and records an undo
	/// unit in <see cref="UndoManager"/> (unless undo logging is stopped).
	/// </summary>
	/// <remarks>
	/// Offsets: every character of a run is 1, an image is 1, a list paragraph has a prefix of 1, every paragraph ends with 1 mark
	/// (the cell mark for the last paragraph of a cell) and every table row ends with 1 row-end mark.
	/// </remarks>
	public class RichTextDocument : INotifyPropertyChanged
	{
		#region Member Variables

		private const string ReadOnlyMessage = "The document is read-only.";
		private const string OutOfRangeMessage = "The offset is outside the document.";
		private const uint HyperlinkColor = 0xFF0563C1;
		private static readonly Extent IndentStep = new Extent(0.5, ExtentUnitType.Inch);

		private readonly DocumentRootNode _rootNode;
		private readonly UndoManager _undoManager = new UndoManager();
		private RichTextDocumentVersion _currentVersion;
		private int _versionNumber;
		private bool _isReadOnly;
		private bool _isUndoLoggingEnabled = true;
		private ColorInfo _background;

		// The edit in progress: the top-level blocks it touches and their copies from before it.
		private int _editDepth;
		private int _editFirstBlock;
		private int _editLastBlock;
		private int _editBlockCount;
		private NodeBase[] _editBefore;
		private List<DocumentChange> _editChanges;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates an empty document (one empty paragraph).
		/// </summary>
		public RichTextDocument()
		{
			this._rootNode = new DocumentRootNode(this);
			this._rootNode.AddChild(new ParagraphNode());
			this._currentVersion = RichTextDocumentVersion.CreateInitial(this, this._versionNumber);
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the undo manager that holds the document's undo history.</summary>
		public UndoManager UndoManager
		{
			get { return this._undoManager; }
		}

		/// <summary>Returns the root node; its children are the body's paragraphs and tables.</summary>
		public NodeBase RootNode
		{
			get { return this._rootNode; }
		}

		/// <summary>Returns the number of offsets of the whole document.</summary>
		public int AggregateOffsetCount
		{
			get { return this._rootNode.AggregateOffsetCount; }
		}

		/// <summary>Returns the version of the current content.</summary>
		public RichTextDocumentVersion CurrentVersion
		{
			get { return this._currentVersion; }
		}

		/// <summary>Returns whether edits are refused.</summary>
		public bool IsReadOnly
		{
			get { return this._isReadOnly; }
			set
			{
				if (this._isReadOnly == value)
					return;

				this._isReadOnly = value;
				this.OnPropertyChanged("IsReadOnly");
			}
		}

		/// <summary>Gets/sets the background colour of the document (null: automatic, white).</summary>
		internal ColorInfo Background
		{
			get { return this._background; }
			set
			{
				if (this._background == value)
					return;

				this._background = value;
				this.OnPropertyChanged("Background");
				this.AdvanceVersion(new DocumentChange[0], DocumentChangeType.Format);
			}
		}

		/// <summary>Returns the background colour of the document (automatic when none is set).</summary>
		public ColorInfo BackgroundResolved
		{
			get { return this._background ?? ColorInfo.Automatic; }
		}

		/// <summary>
		/// Returns new settings with the resolved defaults: Calibri 11pt, not bold, italic, struck, capitalised, baseline, no
		/// underline, automatic colours (highlight and shading not set).
		/// </summary>
		internal static CharacterSettings DefaultCharacterSettings
		{
			get
			{
				return new CharacterSettings
				{
					FontName = MetricsProvider.DefaultFontName,
					FontSize = Extent.FromPoints(11),
					Bold = false,
					Italics = false,
					UnderlineType = RichText.UnderlineType.None,
					UnderlineColor = ColorInfo.Automatic,
					StrikeThrough = false,
					DoubleStrikeThrough = false,
					Color = ColorInfo.Automatic,
					VerticalAlignment = RunVerticalAlignment.Baseline,
					AllCaps = false,
					SmallCaps = false
				};
			}
		}

		private bool IsRecordingUndo
		{
			get { return this._isUndoLoggingEnabled && this._undoManager.IsUndoingOrRedoing == false; }
		}

		#endregion //Properties

		#region Events

		/// <summary>Raised after every change of the content or its formatting.</summary>
		public event EventHandler<DocumentContentChangedEventArgs> ContentChanged;

		/// <summary>Raised when a property such as <see cref="IsReadOnly"/> changes.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion //Events

		#region Methods

		#region Undo logging

		/// <summary>Resumes recording undo units for edits.</summary>
		public void StartUndoLogging()
		{
			this._isUndoLoggingEnabled = true;
		}

		/// <summary>Stops recording undo units for edits; the first edit made while stopped clears the undo history.</summary>
		public void StopUndoLogging()
		{
			this._isUndoLoggingEnabled = false;
		}

		/// <summary>
		/// Called by the editor when it loses the focus. The stand-in keeps no state that depends on the focus.
		/// </summary>
		public void OnEditorLostFocus()
		{
		}

		#endregion //Undo logging

		#region Reading

		/// <summary>
		/// Returns one character per offset of the span: run text as it is, '\r' for a paragraph mark, '\a' for a cell or row-end
		/// mark, '\uFFFC' for an image or a list prefix. The span is clipped to the document.
		/// </summary>
		public string GetTextInSpan(DocumentSpan span)
		{
			int start = Math.Max(0, span.Start);
			int end = Math.Min(this.AggregateOffsetCount, span.End);

			if (start >= end)
				return string.Empty;

			StringBuilder sb = new StringBuilder(end - start);
			this._rootNode.AppendText(sb, 0, start, end);
			return sb.ToString();
		}

		/// <summary>
		/// Returns the deepest node holding the offset: a run or image for content, a paragraph for its prefix or mark, a row for its
		/// row-end mark; null outside the document.
		/// </summary>
		public NodeBase GetNodeAtDocumentOffset(int documentOffset)
		{
			if (documentOffset < 0 || documentOffset >= this.AggregateOffsetCount)
				return null;

			NodeBase node = this._rootNode;
			int start = 0;

			while (true)
			{
				int position = start + node.PrefixOffsetCount;

				if (documentOffset < position)
					return node;

				NodeBase next = null;

				foreach (NodeBase child in node.ChildNodes)
				{
					int count = child.AggregateOffsetCount;

					if (documentOffset < position + count)
					{
						next = child;
						break;
					}

					position += count;
				}

				if (next == null)
					return node;

				node = next;
				start = position;
			}
		}

		/// <summary>
		/// Returns the nearest node of the given type that holds the offset (the deepest node or one of its ancestors), or null.
		/// </summary>
		public T GetNodeAtDocumentOffset<T>(int documentOffset) where T : NodeBase
		{
			NodeBase node = this.GetNodeAtDocumentOffset(documentOffset);
			return node != null ? node.GetAncestorOrSelf<T>() : null;
		}

		/// <summary>
		/// Returns every paragraph touching the span, in document order (inside tables too); for an empty span, the paragraph holding its start.
		/// </summary>
		public IEnumerable<ParagraphNode> GetParagraphs(DocumentSpan span)
		{
			List<ParagraphNode> paragraphs = new List<ParagraphNode>();
			CollectParagraphs(this._rootNode, 0, span.Start, span.End, paragraphs);
			return paragraphs;
		}

		/// <summary>
		/// Returns the paragraphs of the list holding the offset (the list paragraphs next to each other in the same body or cell), or
		/// null when the offset is not in a list paragraph.
		/// </summary>
		public IEnumerable<ParagraphNode> GetParagraphsInListAtOffset(int documentOffset)
		{
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(documentOffset);

			if (paragraph == null || paragraph.ListStyle == ParagraphListStyle.None)
				return null;

			NodeBase container = paragraph.Parent;
			int index = container.IndexOfChild(paragraph);
			int first = index;
			int last = index;

			while (first > 0 && IsListParagraph(container.GetChild(first - 1)))
				first--;

			while (last < container.ChildCount - 1 && IsListParagraph(container.GetChild(last + 1)))
				last++;

			List<ParagraphNode> list = new List<ParagraphNode>();

			for (int i = first; i <= last; i++)
				list.Add((ParagraphNode)container.GetChild(i));

			return list;
		}

		/// <summary>Returns true when the offset is the list prefix (number or bullet) of a paragraph.</summary>
		public bool GetIsDocumentOffsetListNumber(int documentOffset)
		{
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset(documentOffset) as ParagraphNode;
			return paragraph != null && paragraph.PrefixOffsetCount > 0 && paragraph.GetDocumentOffset() == documentOffset;
		}

		/// <summary>
		/// Returns the runs (inside hyperlinks too) that overlap the span, in document order.
		/// </summary>
		/// <param name="span">The span; an empty span returns the run holding the characters on both sides of it.</param>
		/// <param name="includeAdjacent">True to include the runs that only touch the span's start or end.</param>
		public IEnumerable<RunNode> GetRuns(DocumentSpan span, bool includeAdjacent)
		{
			List<RunNode> runs = new List<RunNode>();

			foreach (ParagraphNode paragraph in this.GetParagraphs(span))
			{
				int contentStart = paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount;

				foreach (KeyValuePair<RunNode, int> pair in InlineEditing.GetRuns(paragraph, contentStart))
				{
					int runStart = pair.Value;
					int runEnd = runStart + pair.Key.Text.Length;
					bool overlaps = runStart < span.End && runEnd > span.Start;
					bool touches = runStart <= span.End && runEnd >= span.Start;

					if (overlaps || (includeAdjacent && touches))
						runs.Add(pair.Key);
				}
			}

			return runs;
		}

		/// <summary>
		/// Returns the character settings common to the runs in the span (values that differ are null). For a span without runs
		/// (empty, or only marks), the settings of text typed at its start.
		/// </summary>
		/// <param name="span">The span.</param>
		/// <param name="resolveValues">True to compare resolved settings (defaults included), false for the local ones.</param>
		public CharacterSettings GetCommonCharacterSettings(DocumentSpan span, bool resolveValues)
		{
			CharacterSettings common = null;

			if (span.Length > 0)
			{
				foreach (RunNode run in this.GetRuns(span, false))
				{
					CharacterSettings settings = resolveValues ? run.SettingsResolved : run.Settings;

					if (common == null)
						common = settings.Clone();
					else
						common.IntersectWith(settings);
				}
			}

			if (common == null)
			{
				string styleId;
				common = this.GetLocalCharacterSettingsForInput(span.Start, out styleId).Clone();

				if (resolveValues)
					common = CharacterSettings.Resolve(common);
			}

			return common;
		}

		/// <summary>
		/// Returns the resolved character settings in effect for text typed at the offset.
		/// </summary>
		internal CharacterSettings GetCharacterSettingsAtOffset(int offset)
		{
			string styleId;
			return CharacterSettings.Resolve(this.GetLocalCharacterSettingsForInput(offset, out styleId));
		}

		/// <summary>
		/// Returns new paragraph settings holding the values common to the paragraphs touching the span.
		/// </summary>
		public ParagraphSettings GetCommonParagraphSettings(DocumentSpan span)
		{
			ParagraphSettings common = null;

			foreach (ParagraphNode paragraph in this.GetParagraphs(span))
			{
				if (common == null)
					common = paragraph.Settings.Clone();
				else
					common.IntersectWith(paragraph.Settings);
			}

			return common ?? new ParagraphSettings();
		}

		/// <summary>
		/// Returns the offset where text typed at the given offset goes: within the document, after a list prefix, and into the last
		/// cell for a row-end mark.
		/// </summary>
		public int AdjustDocumentOffsetForInput(int documentOffset)
		{
			int offset = Math.Max(0, Math.Min(documentOffset, this.AggregateOffsetCount - 1));
			NodeBase node = this.GetNodeAtDocumentOffset(offset);

			if (node is TableRowNode)
				return offset - 1;

			ParagraphNode paragraph = node as ParagraphNode;

			if (paragraph != null && paragraph.PrefixOffsetCount > 0 && offset == paragraph.GetDocumentOffset())
				return offset + paragraph.PrefixOffsetCount;

			return offset;
		}

		/// <summary>
		/// Returns the content of the span as a new document (its last paragraph mark is the new document's final mark unless the
		/// span ended with a paragraph mark). Used by the clipboard providers.
		/// </summary>
		internal RichTextDocument CopyFragment(DocumentSpan span)
		{
			int start = Math.Max(0, span.Start);
			int end = Math.Min(this.AggregateOffsetCount, span.End);
			List<NodeBase> blocks = new List<NodeBase>();
			bool endsWithMark = CopyBlocks(this._rootNode, 0, start, end, blocks);

			if (blocks.Count == 0 || endsWithMark || (blocks[blocks.Count - 1] is ParagraphNode) == false)
				blocks.Add(new ParagraphNode());

			RichTextDocument fragment = new RichTextDocument();
			fragment._rootNode.RemoveChildAt(0);

			foreach (NodeBase block in blocks)
				fragment._rootNode.AddChild(block);

			return fragment;
		}

		#endregion //Reading

		#region Editing

		/// <summary>
		/// Inserts text at the offset. '\n' is a line break and '\t' a tab; "\r\n" or '\r' starts a new paragraph.
		/// </summary>
		/// <param name="documentOffset">Where to insert (moved off a list prefix or row-end mark).</param>
		/// <param name="text">The text.</param>
		/// <param name="cancelMessage">Why nothing was inserted, or null.</param>
		/// <param name="characterSettings">Settings applied to the new text (over the inherited ones), or null.</param>
		/// <param name="runStyleId">The run style of the new text; null or empty to inherit it.</param>
		/// <param name="inheritSettings">True to start from the settings of the text at the offset; false to use only characterSettings.</param>
		public void InsertText(int documentOffset, string text, out string cancelMessage, CharacterSettings characterSettings, string runStyleId, bool inheritSettings)
		{
			if (string.IsNullOrEmpty(text))
			{
				cancelMessage = null;
				return;
			}

			this.InsertAt(documentOffset, out cancelMessage, offset => this.InsertTextCore(offset, text, characterSettings, runStyleId, inheritSettings));
		}

		/// <summary>
		/// Appends text at the end of the document (before its final mark).
		/// </summary>
		public void AppendText(string text, out string cancelMessage)
		{
			this.InsertText(this.AggregateOffsetCount - 1, text, out cancelMessage, null, null, true);
		}

		/// <summary>
		/// Splits the paragraph at the offset into two; the new one keeps the paragraph settings and list.
		/// </summary>
		public void InsertParagraph(int documentOffset, out string cancelMessage)
		{
			this.InsertAt(documentOffset, out cancelMessage, offset => this.SplitParagraph(offset));
		}

		/// <summary>
		/// Deletes the span. Deleting a paragraph mark joins two paragraphs; cell, row and table structure is removed only as whole
		/// rows or tables inside the span, else its marks are kept and only the content inside the cells is deleted.
		/// </summary>
		internal void DeleteContents(DocumentSpan span, out string cancelMessage)
		{
			int start = Math.Max(0, span.Start);
			int end = Math.Min(this.AggregateOffsetCount, span.End);

			if (start >= end)
			{
				cancelMessage = start > this.AggregateOffsetCount ? OutOfRangeMessage : null;
				return;
			}

			if (this.BeginEdit(start, end, out cancelMessage) == false)
				return;

			int before = this.AggregateOffsetCount;

			try
			{
				this.DeleteInContainer(this._rootNode, start, end);
			}
			finally
			{
				int removed = before - this.AggregateOffsetCount;

				// Nothing is removed only when the span held nothing but marks that stay (every removal shortens the document).
				if (removed == 0)
					this.AbandonEdit();
				else
				{
					this.LogChange(start, end - start, end - start - removed);
					this.EndEdit(DocumentChangeType.DocumentContentsChanged);
				}
			}
		}

		/// <summary>
		/// Replaces the span with text that takes the settings of the first replaced character.
		/// </summary>
		/// <param name="span">The span to replace.</param>
		/// <param name="text">The new text ('\r' starts a new paragraph).</param>
		/// <param name="cancelMessage">Why nothing was replaced, or null.</param>
		/// <param name="inheritSettings">True for the new text to take the settings of the text before the span instead.</param>
		/// <param name="reserved">Not used by the stand-in.</param>
		public void ReplaceContents(DocumentSpan span, string text, out string cancelMessage, bool inheritSettings, bool reserved)
		{
			int start = Math.Max(0, span.Start);
			int end = Math.Min(this.AggregateOffsetCount, span.End);

			if (start > end || start >= this.AggregateOffsetCount)
			{
				cancelMessage = OutOfRangeMessage;
				return;
			}

			if (this.BeginEdit(start, end, out cancelMessage) == false)
				return;

			int before = this.AggregateOffsetCount;

			try
			{
				CharacterSettings settings = null;
				string styleId = null;

				if (end > start && inheritSettings == false)
				{
					RunNode replaced = this.GetNodeAtDocumentOffset(start) as RunNode;

					if (replaced != null)
					{
						settings = replaced.Settings.Clone();
						styleId = replaced.StyleId;
					}
				}

				if (end > start)
					this.DeleteInContainer(this._rootNode, start, end);

				if (string.IsNullOrEmpty(text) == false)
					this.InsertTextCore(this.AdjustDocumentOffsetForInput(start), text, settings, styleId, settings == null);
			}
			finally
			{
				this.LogChange(start, end - start, end - start + this.AggregateOffsetCount - before);
				this.EndEdit(DocumentChangeType.DocumentContentsChanged);
			}
		}

		/// <summary>
		/// Copies the values set on the settings onto the runs in the span (splitting runs at its edges) and onto the marks of the
		/// paragraphs whose mark it holds.
		/// </summary>
		internal void ApplyCharacterSettings(DocumentSpan span, CharacterSettings settings, out string cancelMessage)
		{
			int start = Math.Max(0, span.Start);
			int end = Math.Min(this.AggregateOffsetCount, span.End);

			if (settings == null || start >= end)
			{
				cancelMessage = null;
				return;
			}

			if (this.BeginEdit(start, end, out cancelMessage) == false)
				return;

			try
			{
				foreach (ParagraphNode paragraph in this.GetParagraphs(span).ToList())
				{
					int contentStart = paragraph.GetDocumentOffset() + paragraph.PrefixOffsetCount;
					int contentLength = paragraph.AggregateOffsetCount - paragraph.PrefixOffsetCount - 1;
					int from = Math.Max(0, span.Start - contentStart);
					int to = Math.Min(contentLength, span.End - contentStart);

					if (from < to)
					{
						InlineEditing.SplitAt(paragraph, to, false);
						InlineEditing.SplitAt(paragraph, from, false);

						foreach (KeyValuePair<RunNode, int> pair in InlineEditing.GetRuns(paragraph, 0).ToList())
						{
							if (pair.Value >= from && pair.Value + pair.Key.Text.Length <= to)
								pair.Key.Settings = Merge(pair.Key.Settings, settings);
						}

						InlineEditing.Normalize(paragraph);
					}

					if (span.End > contentStart + contentLength)
						paragraph.MarkSettings = Merge(paragraph.MarkSettings, settings);
				}
			}
			finally
			{
				this.EndEdit(DocumentChangeType.Format);
			}
		}

		/// <summary>
		/// Copies the values set on the settings onto the paragraphs touching the span.
		/// </summary>
		public void ApplyParagraphSettings(DocumentSpan span, ParagraphSettings settings, out string cancelMessage)
		{
			if (settings == null)
			{
				cancelMessage = null;
				return;
			}

			this.ChangeParagraphs(span, out cancelMessage, DocumentChangeType.Format, paragraph =>
			{
				ParagraphSettings merged = paragraph.Settings.Clone();
				merged.MergeFrom(settings);
				paragraph.Settings = merged;
				return true;
			});
		}

		/// <summary>
		/// Decreases the left indent of the paragraphs touching the span by half an inch (not below 0); returns true when one changed.
		/// </summary>
		public bool OutdentParagraphs(DocumentSpan span)
		{
			return this.ChangeIndent(span, -1);
		}

		/// <summary>
		/// Increases the left indent of the paragraphs touching the span by half an inch; returns true when one changed.
		/// </summary>
		internal bool IndentParagraphs(DocumentSpan span)
		{
			return this.ChangeIndent(span, 1);
		}

		/// <summary>
		/// Puts the paragraphs touching the span in a list of the style (None takes them out of their list).
		/// </summary>
		internal void SetParagraphListStyle(DocumentSpan span, ParagraphListStyle style, out string cancelMessage)
		{
			List<ParagraphNode> paragraphs = this.GetParagraphs(span).Where(p => p.ListStyle != style).ToList();

			if (paragraphs.Count == 0)
			{
				cancelMessage = null;
				return;
			}

			if (this.BeginEdit(paragraphs[0].GetDocumentOffset(), paragraphs[paragraphs.Count - 1].GetDocumentOffset(), out cancelMessage) == false)
				return;

			try
			{
				foreach (ParagraphNode paragraph in paragraphs)
				{
					int offset = paragraph.GetDocumentOffset();
					int oldPrefix = paragraph.PrefixOffsetCount;

					paragraph.ListStyle = style;

					if (style == ParagraphListStyle.None)
						paragraph.ListLevel = 0;

					this.LogChange(offset, oldPrefix, paragraph.PrefixOffsetCount);
				}
			}
			finally
			{
				this.EndEdit(DocumentChangeType.DocumentContentsChanged);
			}
		}

		/// <summary>
		/// Changes the list level of the list paragraphs touching the span by delta (kept within 0 to 8).
		/// </summary>
		internal void ChangeListLevel(DocumentSpan span, int delta, out string cancelMessage)
		{
			this.ChangeParagraphs(span, out cancelMessage, DocumentChangeType.Format, paragraph =>
			{
				int level = paragraph.ListLevel;

				if (paragraph.ListStyle == ParagraphListStyle.None)
					return false;

				paragraph.ListLevel = level + delta;
				return paragraph.ListLevel != level;
			});
		}

		/// <summary>
		/// Inserts an image at the offset.
		/// </summary>
		/// <param name="documentOffset">Where to insert.</param>
		/// <param name="imageSource">The image (a WPF ImageSource).</param>
		/// <param name="width">The width in logical pixels.</param>
		/// <param name="height">The height in logical pixels.</param>
		/// <param name="cancelMessage">Why nothing was inserted, or null.</param>
		internal ImageNode InsertImage(int documentOffset, object imageSource, double width, double height, out string cancelMessage)
		{
			ImageNode image = new ImageNode(imageSource, width, height);
			return this.InsertAt(documentOffset, out cancelMessage, offset => this.InsertInline(offset, image)) ? image : null;
		}

		/// <summary>
		/// Inserts a hyperlink showing the text and going to the address at the offset.
		/// </summary>
		public HyperlinkNode InsertHyperlink(int offset, string text, string uri, out string cancelMessage)
		{
			text = CleanText(text ?? string.Empty).Replace("\r", " ").Replace("\n", " ");

			if (text.Length == 0)
				text = uri ?? string.Empty;

			if (text.Length == 0)
			{
				cancelMessage = "The hyperlink has no text.";
				return null;
			}

			HyperlinkNode hyperlink = new HyperlinkNode(uri, null);

			bool inserted = this.InsertAt(offset, out cancelMessage, insertOffset =>
			{
				string styleId;
				CharacterSettings settings = this.GetLocalCharacterSettingsForInput(insertOffset, out styleId).Clone();
				settings.Color = new ColorInfo(HyperlinkColor);
				settings.UnderlineType = RichText.UnderlineType.Single;
				hyperlink.AddChild(new RunNode(text, settings, "Hyperlink"));
				this.InsertInline(insertOffset, hyperlink);
			});

			return inserted ? hyperlink : null;
		}

		/// <summary>
		/// Inserts a table of empty cells at the offset (the paragraph there is split around it); in a table, the new table goes
		/// after the table holding the offset.
		/// </summary>
		/// <param name="documentOffset">Where to insert.</param>
		/// <param name="columnCount">The number of columns (at least 1).</param>
		/// <param name="rowCount">The number of rows (at least 1).</param>
		/// <param name="cancelMessage">Why nothing was inserted, or null.</param>
		/// <param name="tableExtentBehavior">How content that does not fit its cell behaves.</param>
		/// <param name="reserved">Not used by the stand-in.</param>
		/// <param name="columnWidth">The width of every column, or null for columns sharing the available width.</param>
		public TableNode InsertTable(int documentOffset, int columnCount, int rowCount, out string cancelMessage, TableExtentBehavior tableExtentBehavior, object reserved, Extent? columnWidth)
		{
			if (this.BeginEdit(documentOffset, documentOffset, out cancelMessage) == false)
				return null;

			int offset = this.AdjustDocumentOffsetForInput(documentOffset);
			int before = this.AggregateOffsetCount;
			TableNode table = new TableNode(Math.Max(1, columnCount), columnWidth, tableExtentBehavior);

			try
			{
				for (int row = 0; row < Math.Max(1, rowCount); row++)
					table.AddChild(CreateRow(table.ColumnCount, null));

				ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(offset);
				NodeBase topBlock = GetTopLevelBlock(paragraph);

				if (topBlock is TableNode)
				{
					// Tables do not nest: the new one goes after the table, with an empty paragraph between them.
					int index = this._rootNode.IndexOfChild(topBlock);
					ParagraphNode between = new ParagraphNode();
					this._rootNode.InsertChild(index + 1, between);
					this._rootNode.InsertChild(index + 2, table);
					offset = between.GetDocumentOffset();
				}
				else
				{
					int position = offset - paragraph.GetDocumentOffset() - paragraph.PrefixOffsetCount;
					ParagraphNode after = position > 0 ? this.SplitParagraph(offset) : paragraph;
					this._rootNode.InsertChild(this._rootNode.IndexOfChild(after), table);
					offset = Math.Min(offset, table.GetDocumentOffset());
				}
			}
			finally
			{
				this.LogChange(offset, 0, this.AggregateOffsetCount - before);
				this.EndEdit(DocumentChangeType.DocumentContentsChanged);
			}

			return table;
		}

		/// <summary>
		/// Inserts a row of empty cells (shaped like the row at the offset) above or below the row at the offset.
		/// </summary>
		/// <param name="documentOffset">An offset in the row.</param>
		/// <param name="insertAfter">True to insert below the row, false above it.</param>
		/// <param name="cancelMessage">Why nothing was inserted, or null.</param>
		public TableRowNode InsertTableRow(int documentOffset, bool insertAfter, out string cancelMessage)
		{
			TableRowNode row = this.GetNodeAtDocumentOffset<TableRowNode>(documentOffset);

			if (row == null)
			{
				cancelMessage = "The offset is not in a table row.";
				return null;
			}

			if (this.BeginEdit(documentOffset, documentOffset, out cancelMessage) == false)
				return null;

			TableRowNode newRow = CreateRow(0, row);

			try
			{
				NodeBase table = row.Parent;
				table.InsertChild(table.IndexOfChild(row) + (insertAfter ? 1 : 0), newRow);
			}
			finally
			{
				this.LogChange(newRow.GetDocumentOffset(), 0, newRow.AggregateOffsetCount);
				this.EndEdit(DocumentChangeType.DocumentContentsChanged);
			}

			return newRow;
		}

		/// <summary>
		/// Sets the column widths and/or row heights of a table of the document (a null list leaves them unchanged), as a format edit.
		/// </summary>
		internal void SetTableExtents(TableNode table, IList<Extent?> columnWidths, IList<Extent?> rowHeights, out string cancelMessage)
		{
			if (table == null || table.Document != this)
			{
				cancelMessage = "The table is not in the document.";
				return;
			}

			int offset = table.GetDocumentOffset();

			if (this.BeginEdit(offset, offset, out cancelMessage) == false)
				return;

			try
			{
				for (int i = 0; columnWidths != null && i < columnWidths.Count && i < table.ColumnCount; i++)
					table.ColumnWidths[i] = columnWidths[i];

				for (int i = 0; rowHeights != null && i < rowHeights.Count && i < table.RowCount; i++)
					table.GetRow(i).Height = rowHeights[i];
			}
			finally
			{
				this.EndEdit(DocumentChangeType.Format);
			}
		}

		/// <summary>
		/// Inserts the content of a fragment (see <see cref="CopyFragment"/>) at the offset. Runs of the fragment without settings take
		/// the settings at the offset; in a table cell, the fragment's tables are inserted as their paragraphs.
		/// </summary>
		internal void InsertFragment(int offset, RichTextDocument fragment, out string cancelMessage)
		{
			if (fragment == null)
			{
				cancelMessage = null;
				return;
			}

			this.InsertAt(offset, out cancelMessage, insertOffset => this.InsertFragmentCore(insertOffset, fragment));
		}

		#endregion //Editing

		#region Serialization

		/// <summary>
		/// Writes the document to the stream in the provider's format.
		/// </summary>
		public void Save(SerializationProviderBase provider, Stream stream)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");

			provider.Save(this, stream);
		}

		#endregion //Serialization

		#region Undo support

		/// <summary>
		/// Replaces removeCount top-level blocks from index on with copies of the given blocks (for undo and redo).
		/// </summary>
		internal void ReplaceBlocks(int index, int removeCount, NodeBase[] blocks, DocumentChangeType changeType)
		{
			int start = index < this._rootNode.ChildCount ? this._rootNode.GetChild(index).GetDocumentOffset() : this.AggregateOffsetCount;
			StringBuilder oldText = new StringBuilder();

			for (int i = 0; i < removeCount; i++)
			{
				this._rootNode.GetChild(index).AppendText(oldText, 0, 0, int.MaxValue);
				this._rootNode.RemoveChildAt(index);
			}

			StringBuilder newText = new StringBuilder();

			for (int i = 0; i < blocks.Length; i++)
			{
				NodeBase block = blocks[i].CloneNode();
				block.AppendText(newText, 0, 0, int.MaxValue);
				this._rootNode.InsertChild(index + i, block);
			}

			// Report only the part that differs, so that offsets before and after it keep their place.
			int prefix = 0;
			int maxCommon = Math.Min(oldText.Length, newText.Length);

			while (prefix < maxCommon && oldText[prefix] == newText[prefix])
				prefix++;

			int suffix = 0;

			while (suffix < maxCommon - prefix && oldText[oldText.Length - 1 - suffix] == newText[newText.Length - 1 - suffix])
				suffix++;

			DocumentChange change = new DocumentChange(start + prefix, oldText.Length - prefix - suffix, newText.Length - prefix - suffix);
			this.AdvanceVersion(change.Removed == 0 && change.Inserted == 0 ? new DocumentChange[0] : new[] { change }, changeType);
		}

		#endregion //Undo support

		#region Private Methods

		/// <summary>
		/// Makes an insertion at the offset where input at documentOffset goes (see <see cref="AdjustDocumentOffsetForInput"/>) as one
		/// edit; returns false when the edit was refused.
		/// </summary>
		private bool InsertAt(int documentOffset, out string cancelMessage, Action<int> insert)
		{
			if (this.BeginEdit(documentOffset, documentOffset, out cancelMessage) == false)
				return false;

			int offset = this.AdjustDocumentOffsetForInput(documentOffset);
			int before = this.AggregateOffsetCount;

			try
			{
				insert(offset);
			}
			finally
			{
				this.LogChange(offset, 0, this.AggregateOffsetCount - before);
				this.EndEdit(DocumentChangeType.DocumentContentsChanged);
			}

			return true;
		}

		private bool BeginEdit(int start, int end, out string cancelMessage)
		{
			if (this._isReadOnly)
			{
				cancelMessage = ReadOnlyMessage;
				return false;
			}

			int count = this.AggregateOffsetCount;

			if (start < 0 || start >= count || end < start)
			{
				cancelMessage = OutOfRangeMessage;
				return false;
			}

			cancelMessage = null;

			if (this._editDepth++ > 0)
				return true;

			this._editFirstBlock = this.GetTopLevelBlockIndex(start);
			this._editLastBlock = this.GetTopLevelBlockIndex(Math.Min(end, count - 1));
			this._editBlockCount = this._rootNode.ChildCount;
			this._editBefore = this.IsRecordingUndo ? this.CloneBlocks(this._editFirstBlock, this._editLastBlock - this._editFirstBlock + 1) : null;
			this._editChanges = new List<DocumentChange>();
			return true;
		}

		private void EndEdit(DocumentChangeType changeType)
		{
			if (--this._editDepth > 0)
				return;

			if (this._editBefore != null && this.IsRecordingUndo)
			{
				int count = this._editLastBlock - this._editFirstBlock + 1 + this._rootNode.ChildCount - this._editBlockCount;
				NodeBase[] after = this.CloneBlocks(this._editFirstBlock, count);
				this._undoManager.AddUnit(new DocumentEditUndoUnit(this, this._editFirstBlock, this._editBefore, after, changeType));
			}
			else if (this._isUndoLoggingEnabled == false)
			{
				// The history no longer matches the content.
				this._undoManager.Clear();
			}

			DocumentChange[] changes = this._editChanges.ToArray();
			this._editBefore = null;
			this._editChanges = null;
			this.AdvanceVersion(changes, changeType);
		}

		/// <summary>
		/// Ends an edit that changed nothing: no undo unit, no new version, no event.
		/// </summary>
		private void AbandonEdit()
		{
			if (--this._editDepth > 0)
				return;

			this._editBefore = null;
			this._editChanges = null;
		}

		private void LogChange(int offset, int removed, int inserted)
		{
			if (removed != 0 || inserted != 0)
				this._editChanges.Add(new DocumentChange(offset, Math.Max(0, removed), Math.Max(0, inserted)));
		}

		private void AdvanceVersion(DocumentChange[] changes, DocumentChangeType changeType)
		{
			this._versionNumber++;
			this._currentVersion = this._currentVersion.CreateNext(changes, this._versionNumber);
			this.RaiseContentChanged(changeType);
		}

		private void RaiseContentChanged(DocumentChangeType changeType)
		{
			EventHandler<DocumentContentChangedEventArgs> handler = this.ContentChanged;

			if (handler != null)
				handler(this, new DocumentContentChangedEventArgs(changeType));
		}

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private NodeBase[] CloneBlocks(int index, int count)
		{
			NodeBase[] blocks = new NodeBase[Math.Max(0, count)];

			for (int i = 0; i < blocks.Length; i++)
				blocks[i] = this._rootNode.GetChild(index + i).CloneNode();

			return blocks;
		}

		private int GetTopLevelBlockIndex(int offset)
		{
			int position = 0;

			for (int i = 0; i < this._rootNode.ChildCount; i++)
			{
				position += this._rootNode.GetChild(i).AggregateOffsetCount;

				if (offset < position)
					return i;
			}

			return this._rootNode.ChildCount - 1;
		}

		private NodeBase GetTopLevelBlock(NodeBase node)
		{
			while (node != null && node.Parent != this._rootNode)
				node = node.Parent;

			return node;
		}

		private bool ChangeIndent(DocumentSpan span, int direction)
		{
			string cancelMessage;

			return this.ChangeParagraphs(span, out cancelMessage, DocumentChangeType.Format, paragraph =>
			{
				double indent = paragraph.Settings.LeftIndent != null ? paragraph.Settings.LeftIndent.Value.LogicalPixels : 0;
				double newIndent = Math.Max(0, indent + direction * IndentStep.LogicalPixels);

				if (newIndent == indent)
					return false;

				ParagraphSettings settings = paragraph.Settings.Clone();
				settings.LeftIndent = Extent.FromLogicalPixels(newIndent);
				paragraph.Settings = settings;
				return true;
			});
		}

		/// <summary>
		/// Applies a change to each paragraph touching the span, as one edit when at least one changes; returns true when one changed.
		/// </summary>
		private bool ChangeParagraphs(DocumentSpan span, out string cancelMessage, DocumentChangeType changeType, Func<ParagraphNode, bool> change)
		{
			List<ParagraphNode> paragraphs = this.GetParagraphs(span).ToList();

			if (paragraphs.Count == 0)
			{
				cancelMessage = null;
				return false;
			}

			int start = paragraphs[0].GetDocumentOffset();
			int end = paragraphs[paragraphs.Count - 1].GetDocumentOffset();

			if (this.BeginEdit(start, end, out cancelMessage) == false)
				return false;

			bool changed = false;

			try
			{
				foreach (ParagraphNode paragraph in paragraphs)
					changed |= change(paragraph);
			}
			finally
			{
				if (changed)
					this.EndEdit(changeType);
				else
					this.AbandonEdit();
			}

			return changed;
		}

		private CharacterSettings GetLocalCharacterSettingsForInput(int offset, out string styleId)
		{
			RunNode run = this.GetRunForInput(this.AdjustDocumentOffsetForInput(offset));

			if (run != null)
			{
				styleId = run.StyleId;
				return run.Settings;
			}

			styleId = null;
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(this.AdjustDocumentOffsetForInput(offset));
			return (paragraph != null ? paragraph.MarkSettings : null) ?? new CharacterSettings();
		}

		/// <summary>
		/// Returns the run whose settings text typed at the offset takes: the run before it in its paragraph, else the one after it;
		/// next to a hyperlink (not inside it), never a run of the hyperlink.
		/// </summary>
		private RunNode GetRunForInput(int offset)
		{
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(offset);

			if (paragraph == null)
				return null;

			int position = offset - paragraph.GetDocumentOffset() - paragraph.PrefixOffsetCount;
			RunNode before = null;
			RunNode after = null;

			foreach (KeyValuePair<RunNode, int> pair in InlineEditing.GetRuns(paragraph, 0))
			{
				if (pair.Value < position)
					before = pair.Key;
				else if (after == null && pair.Key.Text.Length > 0)
					after = pair.Key;
			}

			if (before != null)
			{
				HyperlinkNode hyperlink = before.Parent as HyperlinkNode;

				if (hyperlink == null || position < hyperlink.GetDocumentOffset() - paragraph.GetDocumentOffset() - paragraph.PrefixOffsetCount + hyperlink.AggregateOffsetCount)
					return before;
			}

			// Text next to a hyperlink (not inside it) does not take the hyperlink's look.
			return after != null && (after.Parent is HyperlinkNode) == false ? after : null;
		}

		private void InsertTextCore(int offset, string text, CharacterSettings characterSettings, string runStyleId, bool inheritSettings)
		{
			text = CleanText(text);

			if (text.Length == 0)
				return;

			string inheritedStyleId;
			CharacterSettings inherited = this.GetLocalCharacterSettingsForInput(offset, out inheritedStyleId);
			CharacterSettings settings = inheritSettings ? inherited.Clone() : new CharacterSettings();
			settings.MergeFrom(characterSettings);

			string styleId = string.IsNullOrEmpty(runStyleId) ? (inheritSettings ? inheritedStyleId : null) : runStyleId;
			string[] segments = text.Split('\r');

			if (segments[0].Length > 0)
			{
				this.InsertInline(offset, new RunNode(segments[0], settings.Clone(), styleId));
				offset += segments[0].Length;
			}

			if (segments.Length == 1)
				return;

			// One split for the text after the offset; the paragraphs between are made whole.
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			ParagraphNode tail = this.SplitParagraph(offset);
			NodeBase container = tail.Parent;
			int index = container.IndexOfChild(tail);

			for (int i = 1; i < segments.Length - 1; i++)
			{
				ParagraphNode middle = paragraph.CloneEmpty();
				middle.MarkSettings = settings.Clone();

				if (segments[i].Length > 0)
					middle.AddChild(new RunNode(segments[i], settings.Clone(), styleId));

				container.InsertChild(index++, middle);
			}

			tail.MarkSettings = settings.Clone();

			if (segments[segments.Length - 1].Length > 0)
			{
				tail.InsertChild(0, new RunNode(segments[segments.Length - 1], settings.Clone(), styleId));
				InlineEditing.Normalize(tail);
			}
		}

		/// <summary>
		/// Inserts a run, image or hyperlink at the offset (inside a hyperlink when the offset is strictly inside it).
		/// </summary>
		private void InsertInline(int offset, NodeBase inline)
		{
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			NodeBase container = paragraph;
			int position = offset - paragraph.GetDocumentOffset() - paragraph.PrefixOffsetCount;

			if (inline is RunNode)
			{
				int start = 0;

				foreach (NodeBase child in paragraph.ChildNodes)
				{
					int count = child.AggregateOffsetCount;

					if (child is HyperlinkNode && position > start && position < start + count)
					{
						container = child;
						position -= start;
						break;
					}

					start += count;
				}
			}

			int index = InlineEditing.SplitAt(container, position, true);
			container.InsertChild(index, inline);
			InlineEditing.Normalize(container);
		}

		/// <summary>
		/// Splits the paragraph at the offset and returns the new paragraph holding the content after the offset.
		/// </summary>
		private ParagraphNode SplitParagraph(int offset)
		{
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			int position = Math.Max(0, offset - paragraph.GetDocumentOffset() - paragraph.PrefixOffsetCount);
			string styleId;
			CharacterSettings settings = this.GetLocalCharacterSettingsForInput(offset, out styleId);

			ParagraphNode next = paragraph.CloneEmpty();
			next.MarkSettings = settings.IsEmpty ? null : settings.Clone();

			int index = InlineEditing.SplitAt(paragraph, position, true);
			InlineEditing.MoveChildren(paragraph, index, next, 0);
			paragraph.Parent.InsertChild(paragraph.IndexInParent + 1, next);

			InlineEditing.Normalize(paragraph);
			InlineEditing.Normalize(next);
			return next;
		}

		private void DeleteInContainer(NodeBase container, int start, int end)
		{
			int count = container.ChildCount;
			int[] starts = new int[count];
			int position = container.GetDocumentOffset() + container.PrefixOffsetCount;

			for (int i = 0; i < count; i++)
			{
				starts[i] = position;
				position += container.GetChild(i).AggregateOffsetCount;
			}

			// Last block first, so that the offsets of the blocks before stay valid.
			for (int i = count - 1; i >= 0; i--)
			{
				NodeBase block = container.GetChild(i);
				int blockStart = starts[i];
				int blockEnd = blockStart + block.AggregateOffsetCount;

				if (blockStart >= end || blockEnd <= start)
					continue;

				TableNode table = block as TableNode;

				if (table != null)
					this.DeleteInTable(table, blockStart, start, end);
				else
					this.DeleteInParagraph(container, i, (ParagraphNode)block, blockStart, start, end);
			}
		}

		private void DeleteInTable(TableNode table, int tableStart, int start, int end)
		{
			int[] starts = new int[table.ChildCount];
			int position = tableStart;

			for (int i = 0; i < starts.Length; i++)
			{
				starts[i] = position;
				position += table.GetChild(i).AggregateOffsetCount;
			}

			for (int i = starts.Length - 1; i >= 0; i--)
			{
				NodeBase row = table.GetChild(i);
				int rowStart = starts[i];
				int rowEnd = rowStart + row.AggregateOffsetCount;

				if (rowStart >= end || rowEnd <= start)
					continue;

				if (start <= rowStart && rowEnd <= end)
				{
					table.RemoveChildAt(i);
					continue;
				}

				for (int c = row.ChildCount - 1; c >= 0; c--)
					this.DeleteInContainer(row.GetChild(c), start, end);
			}

			if (table.ChildCount == 0)
				table.Parent.RemoveChild(table);
		}

		private void DeleteInParagraph(NodeBase container, int index, ParagraphNode paragraph, int paragraphStart, int start, int end)
		{
			int paragraphEnd = paragraphStart + paragraph.AggregateOffsetCount;
			int contentStart = paragraphStart + paragraph.PrefixOffsetCount;
			int markOffset = paragraphEnd - 1;
			bool isLast = index == container.ChildCount - 1;
			NodeBase previous = index > 0 ? container.GetChild(index - 1) : null;
			ParagraphNode next = isLast ? null : container.GetChild(index + 1) as ParagraphNode;

			// A paragraph wholly in the span goes, unless it is the last of its body or cell or a table needs it to follow it.
			if (start <= paragraphStart && paragraphEnd <= end && isLast == false && ((previous is TableNode) == false || next != null))
			{
				container.RemoveChildAt(index);
				return;
			}

			int from = Math.Max(start, contentStart) - contentStart;
			int to = Math.Min(end, markOffset) - contentStart;

			if (from < to)
			{
				if (from == 0 && to == markOffset - contentStart && paragraph.HasChildNodes)
				{
					RunNode first = InlineEditing.GetRuns(paragraph, 0).Select(p => p.Key).FirstOrDefault();

					if (first != null)
						paragraph.MarkSettings = first.Settings.Clone();
				}

				InlineEditing.Delete(paragraph, from, to);
			}

			if (next != null && start <= markOffset && markOffset < end)
			{
				InlineEditing.MoveChildren(next, 0, paragraph, paragraph.ChildCount);
				container.RemoveChild(next);
			}

			if (paragraph.PrefixOffsetCount > 0 && start <= paragraphStart && paragraphStart < end)
			{
				paragraph.ListStyle = ParagraphListStyle.None;
				paragraph.ListLevel = 0;
			}

			InlineEditing.Normalize(paragraph);
		}

		private void InsertFragmentCore(int offset, RichTextDocument fragment)
		{
			ParagraphNode paragraph = this.GetNodeAtDocumentOffset<ParagraphNode>(offset);
			bool inCell = paragraph.Parent is TableCellNode;
			string styleId;
			CharacterSettings targetSettings = this.GetLocalCharacterSettingsForInput(offset, out styleId);
			List<NodeBase> blocks = new List<NodeBase>();

			foreach (NodeBase block in fragment._rootNode.ChildNodes)
			{
				if (inCell && block is TableNode)
				{
					foreach (NodeBase row in block.ChildNodes)
						foreach (NodeBase cell in row.ChildNodes)
							foreach (NodeBase cellParagraph in cell.ChildNodes)
								blocks.Add(cellParagraph.CloneNode());
				}
				else
					blocks.Add(block.CloneNode());
			}

			foreach (NodeBase block in blocks)
				ApplySettingsToUnformattedRuns(block, targetSettings);

			int position = offset - paragraph.GetDocumentOffset() - paragraph.PrefixOffsetCount;

			if (blocks.Count == 1)
			{
				int index = InlineEditing.SplitAt(paragraph, position, true);
				InlineEditing.MoveChildren(blocks[0], 0, paragraph, index);
				InlineEditing.Normalize(paragraph);
				return;
			}

			ParagraphNode tail = this.SplitParagraph(offset);
			NodeBase container = paragraph.Parent;
			ParagraphNode first = blocks[0] as ParagraphNode;
			ParagraphNode last = (ParagraphNode)blocks[blocks.Count - 1];
			bool headIsEmpty = paragraph.HasChildNodes == false;

			if (first != null)
			{
				if (headIsEmpty)
				{
					paragraph.Settings = first.Settings.Clone();
					paragraph.ListStyle = first.ListStyle;
					paragraph.ListLevel = first.ListLevel;
				}

				InlineEditing.MoveChildren(first, 0, paragraph, paragraph.ChildCount);
				InlineEditing.Normalize(paragraph);
			}

			int insertIndex = container.IndexOfChild(tail);

			for (int i = first != null ? 1 : 0; i < blocks.Count - 1; i++)
				container.InsertChild(insertIndex++, blocks[i]);

			InlineEditing.MoveChildren(last, 0, tail, 0);
			InlineEditing.Normalize(tail);

			// An empty paragraph left before a pasted table goes, unless a table before it needs it.
			if (first == null && headIsEmpty && paragraph.PrefixOffsetCount == 0 && (paragraph.PreviousSibling is TableNode) == false)
				container.RemoveChild(paragraph);
		}

		private static void ApplySettingsToUnformattedRuns(NodeBase node, CharacterSettings settings)
		{
			RunNode run = node as RunNode;

			if (run != null)
			{
				if (run.Settings.IsEmpty && run.StyleId == null)
					run.Settings = settings.Clone();

				return;
			}

			foreach (NodeBase child in node.ChildNodes)
				ApplySettingsToUnformattedRuns(child, settings);
		}

		private static TableRowNode CreateRow(int columnCount, TableRowNode shape)
		{
			TableRowNode row = new TableRowNode();
			int count = shape != null ? shape.ChildCount : columnCount;

			for (int i = 0; i < count; i++)
			{
				TableCellNode cell = new TableCellNode();

				if (shape != null)
				{
					TableCellNode shapeCell = shape.GetCell(i);
					cell.ColumnSpan = shapeCell.ColumnSpan;
					cell.Borders = shapeCell.Borders;
				}

				cell.AddChild(new ParagraphNode());
				row.AddChild(cell);
			}

			return row;
		}

		/// <summary>
		/// Copies the content of [start, end) of a body or cell to blocks; returns true when the copy ends with a paragraph mark or
		/// a table (so that the fragment needs a final empty paragraph).
		/// </summary>
		private static bool CopyBlocks(NodeBase container, int containerStart, int start, int end, List<NodeBase> blocks)
		{
			bool endsWithMark = false;
			int position = containerStart;

			foreach (NodeBase block in container.ChildNodes)
			{
				int blockStart = position;
				int blockEnd = blockStart + block.AggregateOffsetCount;
				position = blockEnd;

				if (blockEnd <= start || blockStart >= end)
					continue;

				ParagraphNode paragraph = block as ParagraphNode;

				if (paragraph != null)
				{
					ParagraphNode copy = (ParagraphNode)paragraph.CloneNode();
					int contentStart = blockStart + paragraph.PrefixOffsetCount;
					int contentLength = blockEnd - 1 - contentStart;

					InlineEditing.Delete(copy, Math.Max(0, end - contentStart), contentLength);
					InlineEditing.Delete(copy, 0, Math.Min(contentLength, Math.Max(0, start - contentStart)));
					InlineEditing.Normalize(copy);

					if (start > blockStart)
					{
						copy.ListStyle = ParagraphListStyle.None;
						copy.ListLevel = 0;
					}

					blocks.Add(copy);
					endsWithMark = end >= blockEnd;
					continue;
				}

				// A span inside one cell copies the cell's content; otherwise the rows it touches are copied whole.
				NodeBase cellHoldingSpan = null;
				int cellStart = 0;
				int rowPosition = blockStart;

				foreach (NodeBase row in block.ChildNodes)
				{
					int cellPosition = rowPosition;

					foreach (NodeBase cell in row.ChildNodes)
					{
						int cellEnd = cellPosition + cell.AggregateOffsetCount;

						if (start >= cellPosition && end <= cellEnd)
						{
							cellHoldingSpan = cell;
							cellStart = cellPosition;
						}

						cellPosition = cellEnd;
					}

					rowPosition += row.AggregateOffsetCount;
				}

				if (cellHoldingSpan != null)
					return CopyBlocks(cellHoldingSpan, cellStart, start, end, blocks);

				TableNode table = (TableNode)block;
				TableNode tableCopy = new TableNode(0, null, table.ExtentBehavior);

				foreach (Extent? width in table.ColumnWidths)
					tableCopy.ColumnWidths.Add(width);

				int rowStart = blockStart;

				foreach (NodeBase row in block.ChildNodes)
				{
					int rowEnd = rowStart + row.AggregateOffsetCount;

					if (rowEnd > start && rowStart < end)
						tableCopy.AddChild(row.CloneNode());

					rowStart = rowEnd;
				}

				blocks.Add(tableCopy);
				endsWithMark = true;
			}

			return endsWithMark;
		}

		private static void CollectParagraphs(NodeBase node, int nodeStart, int start, int end, List<ParagraphNode> paragraphs)
		{
			int position = nodeStart;

			foreach (NodeBase child in node.ChildNodes)
			{
				int childEnd = position + child.AggregateOffsetCount;
				bool touches = start == end ? (start >= position && start < childEnd) : (position < end && childEnd > start);

				if (touches)
				{
					ParagraphNode paragraph = child as ParagraphNode;

					if (paragraph != null)
						paragraphs.Add(paragraph);
					else
						CollectParagraphs(child, position, start, end, paragraphs);
				}
				else if (position >= end && start != end)
					return;

				position = childEnd;
			}
		}

		private static bool IsListParagraph(NodeBase node)
		{
			ParagraphNode paragraph = node as ParagraphNode;
			return paragraph != null && paragraph.ListStyle != ParagraphListStyle.None;
		}

		private static CharacterSettings Merge(CharacterSettings target, CharacterSettings values)
		{
			CharacterSettings merged = target != null ? target.Clone() : new CharacterSettings();
			merged.MergeFrom(values);
			return merged;
		}

		/// <summary>
		/// Returns the text with "\r\n" as '\r', '\v' as '\n', and the characters that are not text (marks, objects, other control
		/// characters) removed; '\t', '\n' and '\r' stay.
		/// </summary>
		private static string CleanText(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);

			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];

				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					i++;

				if (c == '\v')
					c = '\n';

				if (c == '\t' || c == '\n' || c == '\r' || (char.IsControl(c) == false && c != NodeBase.ObjectCharacter))
					sb.Append(c);
			}

			return sb.ToString();
		}

		#endregion //Private Methods

		#endregion //Methods
	}
}
