/*
 * Draws one laid-out line of the rich text editor's document view and answers geometry and
 * document-offset questions about that line. A caller creates or reuses a proxy for a layout block
 * and line, then passes in the line's runs in order through AddLineContent, which merges each run
 * into the previous one when the two look the same. FinalizeContent then draws backgrounds, search
 * matches and text into the line's visual, adds underline and strikethrough strokes as proxies on
 * the host's layout provider, and adds image elements to the content element host. Offsets convert
 * between layout coordinates, text-area coordinates (layout minus the view's vertical scroll
 * offset) and document offsets. Cached values must be cleared on reuse, which SetupForReuse does
 * before the runs are added again.
 */
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.RichText;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Each instance owns the visual created in Init and keeps it when reused. It also owns the
	/// image containers it added to a host and their binders, and it releases them through Dispose
	/// or SetupForReuse.
	/// </summary>
	internal class LineElementProxy
	{
		#region Private Members

		#region _element

		/// <summary>
		/// Created once in Init and never replaced. Element and LineVisual both return it.
		/// </summary>
		private DocumentViewLineVisual _element;

		#endregion //_element

		#region TextDecorationsCache

		/// <summary>
		/// Each thread gets its own cache because of ThreadStatic. The cache is held only weakly,
		/// so the garbage collector may drop it between uses, and the TextDecorationsCache property
		/// rebuilds it on demand.
		/// </summary>
		[ThreadStatic]
		private static WeakReference s_textDecorationsCache;

		#endregion //TextDecorationsCache

		#region _lineContents

		/// <summary>
		/// Merged runs in left-to-right order. GetLineLength depends on this order because it looks
		/// at the runs after a given index. The list is cleared on reuse and refilled through
		/// AddLineContent.
		/// </summary>
		private List<LineContentProxy> _lineContents;

		#endregion //_lineContents

		#region _underlineAndStrikethroughElements


		internal List<System.Windows.Shapes.Line> _underlineAndStrikethroughElements;
		#endregion //_underlineAndStrikethroughElements


		#region _imageElementMap

		/// <summary>
		/// Maps each image layout node to the outer container that was added to the host, so
		/// CleanupImageElements can remove it later. Dictionary.Add throws if the same node is
		/// added twice before a cleanup.
		/// </summary>
		private Dictionary<ImageLayoutNode, ImageContainer> _imageElementMap;

		#endregion //_imageElementMap

		#region _imageLayoutNodeBinders


		/// <summary>
		/// Holds one binder for each image created in ProcessImageContent. CleanupImageElements
		/// disposes and clears them.
		/// </summary>
		private List<ImageLayoutNodeBinder> _imageLayoutNodeBinders;

		#endregion //_imageLayoutNodeBinders

		#region _smallestContentItemOffsetY

		/// <summary>
		/// Null means the value has not been computed yet. SetupForReuse clears it, but
		/// ResetCachedValues does not.
		/// </summary>
		private double? _smallestContentItemOffsetY;

		#endregion //_smallestContentItemOffsetY

		#region _textAreaOffsetYAtGenerationTime

		/// <summary>
		/// Holds TextAreaOffsetY as it was on the first read, so later scrolling does not change
		/// the value returned. Only ResetCachedValues clears it.
		/// </summary>
		private double? _textAreaOffsetYAtGenerationTime;

		#endregion //_textAreaOffsetYAtGenerationTime

		#endregion //Private Members

		#region Constructor

		/// <summary>
		/// Only the first four arguments are checked with ValidateNotNull; contentElementHost is
		/// stored as given. Init runs last because the line visual it creates takes this proxy.
		/// </summary>
		internal LineElementProxy(ILayoutBlock layoutBlock, IRichTextLine richTextLine, Shading layoutBlockResolvedShading, RichDocumentView documentView, IContentElementHost contentElementHost)
		{
			CoreUtilities.ValidateNotNull(layoutBlock, "layoutBlock");
			CoreUtilities.ValidateNotNull(richTextLine, "richTextLine");
			CoreUtilities.ValidateNotNull(layoutBlockResolvedShading, "layoutBlockResolvedShading");
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this.LayoutBlock = layoutBlock;
			this.RichTextLine = richTextLine;
			this.LayoutBlockResolvedShading = layoutBlockResolvedShading;

			this.DocumentView = documentView;

			// Read from the document view only here; SetupForReuse does not update it.
			this.RichTextEditor = documentView.RichTextEditor;

			this.ContentElementHost = contentElementHost;

			this.Init();
		}

		#endregion //Constructor

		#region Properties

		#region BoundsInLayoutCoordinates

		/// <summary>
		/// Uses OverallWidth, which already includes LayoutOffsetX. For example, an X offset of 10
		/// and a line width of 200 give Rect(10, y, 210, height).
		/// </summary>
		internal Rect BoundsInLayoutCoordinates
		{
			get
			{
				return new Rect(this.LayoutOffsetX, this.LayoutOffsetY, this.OverallWidth, this.OverallHeight);
			}
		}

		#endregion // BoundsInLayoutCoordinates

		#region BoundsInTextAreaCoordinates

		/// <summary>
		/// The Y value is shifted by the view's scroll offset, and the width is the line's own
		/// width with no X offset added. For example, a layout Y of 500 with a vertical view offset
		/// of 300 gives a top of 200.
		/// </summary>
		internal Rect BoundsInTextAreaCoordinates
		{
			get
			{
				return new Rect(this.TextAreaOffsetX, this.TextAreaOffsetY, this.RichTextLine.Width.LogicalPixels, this.RichTextLine.OverallHeight.LogicalPixels);
			}
		}

		#endregion // BoundsInTextAreaCoordinates

		#region CachedOffsetForSelectionAdornmentGenerator

		/// <summary>
		/// This class only stores the value; other code sets it and reads it.
		/// </summary>
		internal int CachedOffsetForSelectionAdornmentGenerator
		{
			get;
			set;
		}

		#endregion //CachedOffsetForSelectionAdornmentGenerator

		#region ContentElementHost

		internal IContentElementHost ContentElementHost
		{
			get;
			private set;
		}

		#endregion //ContentElementHost

		#region ContentHeight

		/// <summary>
		/// Used as the height of each background rectangle in FinalizeContent, unlike
		/// OverallHeight, which gives the line's full bounds.
		/// </summary>
		internal double ContentHeight
		{
			get
			{
				return this.RichTextLine.ContentHeight.LogicalPixels;
			}
		}

		#endregion //ContentHeight

		#region DocumentView

		internal RichDocumentView DocumentView
		{
			get;
			private set;
		}

		#endregion //DocumentView

		#region Element

		/// <summary>
		/// Exposed as a DependencyObject so that hosts can add the visual as a child and remove it
		/// again, as Dispose does.
		/// </summary>
		internal DependencyObject Element
		{
			get { return _element; }
		}

		#endregion //Element

		#region FirstContentItemOffsetY

		/// <summary>
		/// Returns 0 when the line has no runs. Reading LineContents creates the list if it does
		/// not exist yet.
		/// </summary>
		internal double FirstContentItemOffsetY
		{
			get
			{
				List<LineContentProxy> lineContents = this.LineContents;

				if (lineContents.Count > 0)
					return lineContents[0].OffsetY;

				return 0;
			}
		}

		#endregion //FirstContentItemOffsetY

		#region FirstLineContentOffsetX

		/// <summary>
		/// Used as the X position of the fallback hit test in GetLineStartDocumentOffset. Returns 0
		/// for an empty line.
		/// </summary>
		internal double FirstLineContentOffsetX
		{
			get
			{
				if (this.LineContents.Count < 1)
					return 0;

				return this.LineContents[0].OffsetX;
			}
		}

		#endregion //FirstLineContentOffsetX

		#region HasContent

		internal bool HasContent
		{
			get { return this.RichTextLine.HasContent; }
		}

		#endregion //HasContent

		#region IsLayoutBlockZombied

		/// <summary>
		/// Returns true only for a block that is a LayoutNodeBase whose DocumentNode is null. Any
		/// other ILayoutBlock implementation always gives false.
		/// </summary>
		internal bool IsLayoutBlockZombied
		{
			get
			{
				LayoutNodeBase layoutBlock = (this.LayoutBlock as LayoutNodeBase);
				return layoutBlock != null && layoutBlock.DocumentNode == null;
			}
		}

		#endregion //IsLayoutBlockZombied

		#region LayoutBlock

		internal ILayoutBlock LayoutBlock
		{
			get;
			private set;
		}

		#endregion //LayoutBlock

		#region LayoutBlockResolvedShading

		internal Shading LayoutBlockResolvedShading
		{
			get;
			private set;
		}

		#endregion //LayoutBlockResolvedShading

		#region LayoutOffsetX

		/// <summary>
		/// In the clipped case the block is cast to ParagraphLayoutNode, so this throws
		/// InvalidCastException if a block of any other type has a clipped parent.
		/// </summary>
		internal double LayoutOffsetX
		{
			get
			{
				// Clipped paragraphs need to offset the first line by the relative offset so it aligns with the other lines.
				if (this.LayoutBlock.ParentBlock != null && this.LayoutBlock.ParentBlock.IsContentClipped)
				{
					Extent offsetX = ((ParagraphLayoutNode)this.LayoutBlock).RelativeOffsetX;
					return offsetX.LogicalPixels;
				}

				return this.LayoutBlock.ContentOverallOffsetX.LogicalPixels;
			}
		}

		#endregion //LayoutOffsetX

		#region LayoutOffsetY

		internal double LayoutOffsetY
		{
			get
			{
				Extent offsetY = this.LayoutBlock.ContentOverallOffsetY;
				return offsetY.LogicalPixels + this.RichTextLine.RelativeOffsetY.LogicalPixels;
			}
		}

		#endregion //LayoutOffsetY

		#region OverallHeight

		internal double OverallHeight
		{
			get { return this.RichTextLine.OverallHeight.LogicalPixels; }
		}

		#endregion //OverallHeight

		#region OverallWidth

		internal double OverallWidth
		{
			get { return this.RichTextLine.Width.LogicalPixels + this.TextAreaOffsetX; }
		}

		#endregion //OverallWidth

		#region RichTextEditor

		internal XamRichTextEditor RichTextEditor
		{
			get;
			private set;
		}

		#endregion //RichTextEditor

		#region RichTextLine

		internal IRichTextLine RichTextLine
		{
			get;
			private set;
		}

		#endregion //RichTextLine

		#region SmallestContentItemOffsetY

		/// <summary>
		/// Computed once and then cached until SetupForReuse, so runs added after the first read do
		/// not change it. Image runs are skipped. For example, text runs at 4 and 3 with an image
		/// at 2 give 3. If the line has no text runs, the double.MaxValue sentinel is never
		/// replaced and the result is 0.
		/// </summary>
		internal double SmallestContentItemOffsetY
		{
			get
			{
				if (this._smallestContentItemOffsetY == null)
				{
					double smallestOffset = double.MaxValue;
					List<LineElementProxy.LineContentProxy> lineContents = this.LineContents;

					foreach (LineContentProxy lineContent in lineContents)
					{
						// Image heights are ignored since TextBlock measure on a zero length string with the Height property 
						// being greater than zero will throw an exception
						if (!lineContent.IsImage)
						{
							smallestOffset = Math.Min(smallestOffset, lineContent.OffsetY);
						}
					}

					if (smallestOffset != double.MaxValue)
						this._smallestContentItemOffsetY = smallestOffset;
					else
						this._smallestContentItemOffsetY = 0;
				}

				return (double)this._smallestContentItemOffsetY;
			}
		}

		#endregion //SmallestContentItemOffsetY

		#region TextAreaOffsetX

		/// <summary>
		/// No horizontal scroll is applied, so this is the same as LayoutOffsetX, unlike the Y
		/// offset.
		/// </summary>
		internal double TextAreaOffsetX
		{
			get { return this.LayoutOffsetX; }
		}

		#endregion //TextAreaOffsetX

		#region TextAreaOffsetY

		/// <summary>
		/// Moves from layout space into the visible text area by subtracting the view's current
		/// vertical scroll offset.
		/// </summary>
		internal double TextAreaOffsetY
		{
			get
			{
				return this.LayoutOffsetY - this.DocumentView.VerticalViewOffset;
			}
		}

		#endregion //TextAreaOffsetY

		#region TextAreaOffsetYAtGenerationTime

		/// <summary>
		/// Reading this before scrolling fixes the value. Callers that need the current position
		/// must call ResetCachedValues first or read TextAreaOffsetY.
		/// </summary>
		internal double TextAreaOffsetYAtGenerationTime
		{
			get
			{
				if (this._textAreaOffsetYAtGenerationTime == null)
					this._textAreaOffsetYAtGenerationTime = this.TextAreaOffsetY;

				return this._textAreaOffsetYAtGenerationTime.Value;
			}
		}

		#endregion //TextAreaOffsetYAtGenerationTime

		#region Private Properties

		#region ImageElementMap

		/// <summary>
		/// Created on first use with room for two entries, since most lines have few images.
		/// </summary>
		private Dictionary<ImageLayoutNode, ImageContainer> ImageElementMap
		{
			get
			{
				if (this._imageElementMap == null)
					this._imageElementMap = new Dictionary<ImageLayoutNode, ImageContainer>(2);

				return this._imageElementMap;
			}
		}

		#endregion //ImageElementMap

		#region ImageLayoutNodeBinders

		private List<ImageLayoutNodeBinder> ImageLayoutNodeBinders
		{
			get
			{
				if (this._imageLayoutNodeBinders == null)
					this._imageLayoutNodeBinders = new List<ImageLayoutNodeBinder>(2);

				return this._imageLayoutNodeBinders;
			}
		}

		#endregion //ImageLayoutNodeBinders

		#region LineContents

		/// <summary>
		/// Created on first use with room for 30 runs, so that long lines rarely need to grow the
		/// list.
		/// </summary>
		private List<LineContentProxy> LineContents
		{
			get
			{
				if (_lineContents == null)
					_lineContents = new List<LineContentProxy>(30);

				return _lineContents;
			}
		}

		#endregion //LineContents

		#region LineVisual

		private DocumentViewLineVisual LineVisual
		{
			get { return _element; }
		}

		#endregion //LineVisual

		#region TextDecorationsCache

		/// <summary>
		/// The local variable keeps the dictionary alive only while a caller holds the result.
		/// After that the weak reference may lose it, and the next access then starts with an empty
		/// dictionary.
		/// </summary>
		private static Dictionary<string, TextDecorationCollection> TextDecorationsCache
		{
			get
			{
				Dictionary<string, TextDecorationCollection> textDecorationsCache = CoreUtilities.GetWeakReferenceTargetSafe(s_textDecorationsCache) as Dictionary<string, TextDecorationCollection>;
				if (textDecorationsCache == null)
					s_textDecorationsCache = new WeakReference(textDecorationsCache = new Dictionary<string, TextDecorationCollection>(5));

				return textDecorationsCache;
			}
		}

		#endregion //TextDecorationsCache

		#endregion //Private Properties

		#endregion //Properties

		#region Methods

		#region Public Methods

		#region AddLineContent

		/// <summary>
		/// Each run is compared only with the last proxy, so merging happens only between
		/// neighbours. Runs must arrive in left-to-right order because IsCompatibleWith requires
		/// the new run to start where the previous proxy ends. IsCompatibleWith also widens the
		/// proxy when it returns true. All runs must be added before FinalizeContent.
		/// </summary>
		internal void AddLineContent(RichTextLineContent lineContent)
		{
			int linesCount = this.LineContents.Count;
			if (linesCount == 0)
			{
				this.LineContents.Add(new LineContentProxy(lineContent));
				return;
			}

			LineContentProxy lastLineContent = this.LineContents[linesCount - 1];
			if (lastLineContent.IsCompatibleWith(lineContent))
				return;

			this.LineContents.Add(new LineContentProxy(lineContent));
		}

		#endregion //AddLineContent

		#region Dispose

		/// <summary>
		/// The host passed in is used for both removals. It is not the stored ContentElementHost
		/// unless the caller passes that host.
		/// </summary>
		internal void Dispose(IContentElementHost contentElementHost)
		{
			this.CleanupImageElements(contentElementHost);
			contentElementHost.RemoveChild(this.Element);
		}

		#endregion //Dispose

		#region FinalizeContent

		/// <summary>
		/// RenderOpen replaces whatever the visual drew before. Drawing happens in layers, in this
		/// order: background fills, search highlights, then text, so glyphs sit on top of both.
		/// Underline and strikethrough strokes are not drawn into this context; they are added to
		/// the layout provider as proxies. Images are built after Close because they are separate
		/// elements. Calling this twice without SetupForReuse throws when an image node is added to
		/// ImageElementMap a second time.
		/// </summary>
		internal void FinalizeContent()
		{
			List<LineContentProxy> lineContents = this.LineContents;
			List<LineContentProxy> lineImageContents = new List<LineContentProxy>(2);

			IContentElementHost contentElementHost = this.ContentElementHost;
			DrawingContext drawingContext = this.LineVisual.RenderOpen();

			// Draw the highlighting
			int lineContentsCount = lineContents.Count;
			for (int i = 0; i < lineContentsCount; i++)
			{
				LineContentProxy currentLineContent = lineContents[i];

				Brush backgroundBrush = null;

				// Line breaks and paragraph marks never get a highlight color, but they can still
				// get a shading fill.
				if (false == currentLineContent.IsNewLineOrParagraphMark)
					backgroundBrush = XamRichTextEditor.GetBrushFromHighlightColor(currentLineContent.HighlightColor);

				// We should always prefer the text highlight over shading.
				if (backgroundBrush == null)
					backgroundBrush = XamRichTextEditor.GetBrushFromShading(currentLineContent.Shading, this.DocumentView.Document, AutomaticColorUsageType.BackgroundAll);

				// Coordinates are local to the line, so the fill starts at Y 0 and covers the
				// run's ContentWidth by the line's ContentHeight.
				if (backgroundBrush != null)
				{
					drawingContext.DrawRectangle(
						backgroundBrush,
						null,
						new Rect(
							currentLineContent.OffsetX,
							0,
							currentLineContent.ContentWidth,
							this.ContentHeight));
				}
			}

			// Drawn after the background pass and before the text pass, so a match covers any
			// shading but not the glyphs.
			this.ProcessSearchHighlights(contentElementHost, drawingContext);

			// Draw the text
			for (int i = 0; i < lineContentsCount; i++)
			{
				LineContentProxy currentLineContent = lineContents[i];

				// Image runs are collected here and turned into elements later; they draw no text.
				if (currentLineContent.IsImage)
					lineImageContents.Add(currentLineContent);

				if (!currentLineContent.IsImage)
				{
					FormattedText formattedText = this.GetFormattedTextHelper(lineContents, i, currentLineContent);
					// The run's relative offsets place the text inside the line's own coordinate
					// space.
					drawingContext.DrawText(formattedText, new Point(currentLineContent.OffsetX, currentLineContent.OffsetY));
				}

				// Runs every time, including for image runs, so an image run can still get an
				// underline. Runs already covered by an earlier run's span get a length of 0 and
				// add nothing.
				this.AddUnderlineAndStrikeThroughElements(lineContents, i, contentElementHost, currentLineContent);
			}

			drawingContext.Close();

			// Called after the drawing context is closed because images are child elements of the
			// host rather than drawing content.
			this.ProcessImageContent(contentElementHost, lineImageContents);
		}

		#endregion //FinalizeContent

		#region GetDoesLineContainDocumentOffset

		/// <summary>
		/// Both ends are inclusive, and the start includes list numbers. For example, a line
		/// covering offsets 40 to 52 matches 52, which may also be the first offset of the next
		/// line.
		/// </summary>
		internal bool GetDoesLineContainDocumentOffset(int documentOffset)
		{
			// The end offset here will include the paragraph mark if the line contains it. This matches the behavior of the selection logic.
			return documentOffset >= this.GetLineStartDocumentOffset(true) &&
				documentOffset <= this.GetLineEndDocumentOffset();
		}

		#endregion //GetDoesLineContainDocumentOffset

		#region GetDoesLineContainTextAreaOffsetY

		/// <summary>
		/// The range is half-open, from the top inclusive to the bottom exclusive. A Y value that
		/// is only nearly equal to either edge is snapped to that edge first. For example, for a
		/// line at 100 with height 20, a value just above 100 counts as inside, while one just
		/// below 120 is treated as 120 and is excluded.
		/// </summary>
		internal bool GetDoesLineContainTextAreaOffsetY(double textAreaOffsetY)
		{
			double lineStartTextAreaOffsetY = this.TextAreaOffsetY;
			lineStartTextAreaOffsetY = RichTextEditorUtilities.DoublesAreClose(textAreaOffsetY, lineStartTextAreaOffsetY)
				? textAreaOffsetY
				: lineStartTextAreaOffsetY;

			double lineEndTextAreaOffsetY = this.TextAreaOffsetY + this.RichTextLine.OverallHeight.LogicalPixels;
			lineEndTextAreaOffsetY = RichTextEditorUtilities.DoublesAreClose(textAreaOffsetY, lineEndTextAreaOffsetY)
				? textAreaOffsetY
				: lineEndTextAreaOffsetY;

			return textAreaOffsetY >= lineStartTextAreaOffsetY && textAreaOffsetY < lineEndTextAreaOffsetY;
		}

		#endregion //GetDoesLineContainTextAreaOffsetY

		#region GetElementSize

		/// <summary>
		/// Uses the line's own width without LayoutOffsetX, unlike OverallWidth.
		/// </summary>
		internal Size GetElementSize()
		{
			Extent containerWidth = this.RichTextLine.Width;

			return new Size(
				containerWidth.LogicalPixels,
				this.RichTextLine.OverallHeight.LogicalPixels
				);
		}

		#endregion //GetElementSize

		#region GetLineEndDocumentOffset

		/// <summary>
		/// The start is always taken without list numbers, but the character count uses the
		/// includeListNumbers passed in. For example, a start of 40 and a count of 12 give 52. A
		/// block without lines gives a zero-length range that ends at the start.
		/// </summary>
		internal int GetLineEndDocumentOffset(bool includeListNumbers = false, bool includeNewLine = false)
		{
			// When the owner block has lines, the end offset is the document offset of the line start plus the 
			// amount of content in the line.
			ILayoutNodeWithLines layoutBlockWithLines = this.LayoutBlock as ILayoutNodeWithLines;
			if (null != layoutBlockWithLines)
			{
				int lineStartOffset = this.GetLineStartDocumentOffset();
				int charCountOfLine = layoutBlockWithLines.GetDocumentOffsetCountOfLine(this.RichTextLine, includeListNumbers, includeNewLine);
				return lineStartOffset + charCountOfLine;
			}

			return this.GetLineStartDocumentOffset();
		}

		#endregion //GetLineEndDocumentOffset

		#region GetLineStartDocumentOffset

		/// <summary>
		/// Asks the block first. If the block has no lines or returns null, it hit tests one pixel
		/// below the line's top at the first run's X, so the point falls inside this line rather
		/// than on the edge it shares with the line above. includeParagraphMarks is used only by
		/// that hit test. Returns 0 if both lookups fail.
		/// </summary>
		internal int GetLineStartDocumentOffset(bool includeListNumbers = false, bool includeParagraphMarks = false)
		{
			int? startOffset = null;

			ILayoutNodeWithLines layoutBlockWithLines = this.LayoutBlock as ILayoutNodeWithLines;
			if (null != layoutBlockWithLines)
			{
				startOffset = layoutBlockWithLines.GetDocumentOffsetOfLine(this.RichTextLine, includeListNumbers);

				if (startOffset != null)
					return (int)startOffset;
			}

			// Otherwise hit test just inside the top of the line at its first content item.
			startOffset = this.DocumentView.DocumentOffsetFromTextAreaPoint(new Point(this.TextAreaOffsetX + this.FirstLineContentOffsetX, this.TextAreaOffsetY + 1), includeListNumbers, includeParagraphMarks);

			if (startOffset != null)
				return (int)startOffset;

			return 0;
		}

		#endregion //GetLineStartDocumentOffset

		#region ProcessImageContent

		/// <summary>
		/// Each image run gets three nested elements: an Image with no stretch, an inner container
		/// and an outer container. The outer container is the one added to the host and stored in
		/// the map. Its Tag holds this line and the run, so code that only has the element can find
		/// both. The binder receives all three elements. Measure is called with unbounded space so
		/// that a desired size exists straight after creation.
		/// </summary>
		private void ProcessImageContent(IContentElementHost contentElementHost, List<LineContentProxy> lineImageContents)
		{
			foreach (LineContentProxy lineImageContentProxy in lineImageContents)
			{
				// Can be cast without a null check because IsImage was set by the same type test
				// on Content.
				ImageLayoutNode imageNode = lineImageContentProxy.Content as ImageLayoutNode;

				// Create image
				Image imageElement = new Image();
				imageElement.Stretch = Stretch.None;
				imageElement.HorizontalAlignment = HorizontalAlignment.Left;
				imageElement.VerticalAlignment = VerticalAlignment.Top;

				// Create image container (to hold image element) which will be bound to the image layout node
				ImageContainer imageContainer = new ImageContainer(true);
				imageContainer.HorizontalAlignment = HorizontalAlignment.Left;
				imageContainer.VerticalAlignment = VerticalAlignment.Top;
				imageContainer.Children.Add(imageElement);

				// Create an image "outer" container which will have a child the image container.  The reason this is necessary is because the "outer" 
				// container will receive focus instead of the image container preventing us from having to create a "fake" child to receive focus, 
				// we want the "outer" container to receive focus so it can then provide tab / shift-tab support which will just move from one child 
				// to the next.
				ImageContainer imageOuterContainer = new ImageContainer(false);
				imageOuterContainer.Tag = new Tuple<LineElementProxy, LineContentProxy>(this, lineImageContentProxy);
				imageOuterContainer.RenderTransform = new TranslateTransform() { X = 0, Y = 0 };
				imageOuterContainer.HorizontalAlignment = HorizontalAlignment.Left;
				imageOuterContainer.VerticalAlignment = VerticalAlignment.Top;
				imageOuterContainer.Children.Add(imageContainer);
				LayoutProvider.SetSpecialElementType(imageOuterContainer, LayoutProvider.SpecialElementType.ImageOuterContainer);

				contentElementHost.AddChild(imageOuterContainer);
				// Throws ArgumentException if the node is already mapped, which happens if
				// FinalizeContent runs twice without a cleanup.
				this.ImageElementMap.Add(imageNode, imageOuterContainer);

				this.ImageLayoutNodeBinders.Add(new ImageLayoutNodeBinder(this.DocumentView, imageNode, imageContainer, imageOuterContainer, imageElement));

				imageOuterContainer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			}
		}

		#endregion //ProcessImageContent

		#region ProcessSearchHighlights

		/// <summary>
		/// Created lazily the first time it is needed. It is per thread because an unfrozen WPF
		/// brush can only be used on the thread that created it.
		/// </summary>
		[ThreadStatic]
		private static SolidColorBrush s_searchHighlightsBrush;

		/// <summary>
		/// Uses the same layer order as FinalizeContent. Matches are assumed to be sorted by start,
		/// because the loop stops at the first match that begins at or after the line's end. Each
		/// match is clamped to the line. A match that reaches the line's end, called a partial
		/// match here, is extended to the right edge of the line's bounds. The rectangle is
		/// converted to line-local X and starts at Y 0.
		/// </summary>
		internal void ProcessSearchHighlights(IContentElementHost contentElementHost, DrawingContext drawingContext)
		{
			List<FindMatch> highlightMatches = this.RichTextEditor.FindReplaceManager.HighlightMatches;

			if (highlightMatches.Count > 0)
			{
				// The start includes list numbers and the end does not, so a match over a list
				// number can still be highlighted on this line.
				int lineStartOffset = this.GetLineStartDocumentOffset(true);
				int lineEndOffset = this.GetLineEndDocumentOffset();

				foreach (FindMatch highlightMatch in highlightMatches)
				{
					// Check to see if find match overlaps with line
					if ((int)highlightMatch.Span.End < lineStartOffset)
						continue;
					// This break depends on the sort order. An unsorted list would skip later
					// matches that fall on this line.
					if ((int)highlightMatch.Span.Start >= lineEndOffset)
						break;

					int matchStart = 0;
					if ((int)highlightMatch.Span.Start < lineStartOffset)
						matchStart = lineStartOffset;
					else
						matchStart = (int)highlightMatch.Span.Start;

					int matchEnd = 0;
					bool isPartialMatch = false;
					if ((int)highlightMatch.Span.End >= lineEndOffset)
					{
						matchEnd = lineEndOffset;
						isPartialMatch = true;
					}
					else
						matchEnd = (int)highlightMatch.Span.End;

					RichDocumentView documentView = this.DocumentView;

					// Turn the document offset into a point
					Point? matchTopLeft = documentView.TextAreaPointFromDocumentOffset(matchStart, false);

					Point? matchBottomRight = null;

					// If this entire line (including the paragraph mark) is highlighted and the paragraph mark is not in this line, we want to size the highlight back to the
					// end of the line rather than to the next line.
					if (isPartialMatch)
					{
						Rect? containerBounds = this.LayoutBlock.GetLineBounds(this.RichTextLine, false);

						if (containerBounds != null)
							matchBottomRight = new Point(containerBounds.Value.Right, containerBounds.Value.Top);
					}

					if (matchBottomRight == null)
						matchBottomRight = documentView.TextAreaPointFromDocumentOffset(matchEnd, false);

					if (matchTopLeft != null && matchBottomRight != null)
					{
						Point textDocumentMatchTopLeft = matchTopLeft.Value;
						// The bottom is always two pixels above the line's bottom, whatever the Y
						// of the end point. For example, a line at text-area Y 200 with height 20
						// gives a bottom of 218, and a match whose top is at 200 gives a rectangle
						// 18 high.
						Point textDocumentMatchBottomRight = new Point(matchBottomRight.Value.X, this.TextAreaOffsetY + this.RichTextLine.OverallHeight.LogicalPixels - 2);

						drawingContext.DrawRectangle(
							s_searchHighlightsBrush ?? (s_searchHighlightsBrush = new SolidColorBrush(Color.FromArgb(255, 255, 220, 0))),
							null,
							new Rect(
								textDocumentMatchTopLeft.X - this.TextAreaOffsetX,
								0,
								textDocumentMatchBottomRight.X - textDocumentMatchTopLeft.X,
								textDocumentMatchBottomRight.Y - textDocumentMatchTopLeft.Y));
					}
				}
			}
		}

		#endregion //ProcessSearchHighlights

		#region RefreshLayoutBlockResolvedShading

		/// <summary>
		/// Changes only the stored value. Text and stroke brushes pick it up the next time
		/// FinalizeContent or RefreshUnderlineAndStrikeThroughElements runs.
		/// </summary>
		internal void RefreshLayoutBlockResolvedShading(Shading layoutBlockResolvedShading)
		{
			this.LayoutBlockResolvedShading = layoutBlockResolvedShading;
		}

		#endregion //RefreshLayoutBlockResolvedShading

		#region RefreshUnderlineAndStrikeThroughElements

		/// <summary>
		/// Clears the processed flags first so that GetLineLength measures each span again from its
		/// first run. The method only adds new stroke proxies to the layout provider; it does not
		/// remove any that were added earlier.
		/// </summary>
		internal void RefreshUnderlineAndStrikeThroughElements()
		{
			List<LineContentProxy> contents = this.LineContents;
			int contentCount = contents.Count;

			IContentElementHost contentElementHost = this.ContentElementHost;
			for (int i = 0; i < contentCount; i++)
			{
				LineContentProxy lineContentProxy = contents[i];
				lineContentProxy.ProcessedForStrikethroughLength = false;
				lineContentProxy.ProcessedForUnderlineLength = false;

				// Call renderer again
				this.AddUnderlineAndStrikeThroughElements(contents, i, contentElementHost, lineContentProxy);
			}
		}


		#endregion //RefreshUnderlineAndStrikeThroughElements

		#region ResetCachedValues

		/// <summary>
		/// Clears only the generation-time offset. The smallest content offset is reset only by
		/// SetupForReuse.
		/// </summary>
		internal void ResetCachedValues()
		{
			this._textAreaOffsetYAtGenerationTime = null;
		}

		#endregion //ResetCachedValues

		#region SetupForReuse

		/// <summary>
		/// Keeps the existing visual and RichTextEditor, replaces the line's inputs, and clears the
		/// runs and both cached offsets. Images are removed from the host passed to this method.
		/// The caller must then add runs again and call FinalizeContent to redraw.
		/// </summary>
		internal void SetupForReuse(ILayoutBlock layoutBlock, IRichTextLine richTextLine, Shading layoutBlockResolvedShading, RichDocumentView documentView, IContentElementHost contentElementHost)
		{
			CoreUtilities.ValidateNotNull(layoutBlock, "layoutBlock");
			CoreUtilities.ValidateNotNull(richTextLine, "richTextLine");
			CoreUtilities.ValidateNotNull(layoutBlockResolvedShading, "layoutBlockResolvedShading");
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this.LayoutBlock = layoutBlock;
			this.RichTextLine = richTextLine;
			this.LayoutBlockResolvedShading = layoutBlockResolvedShading;

			this.DocumentView = documentView;

			this.ContentElementHost = contentElementHost;

			this._smallestContentItemOffsetY = null;

			this.LineContents.Clear();

			this.ResetCachedValues();

			// Clean up private members
			this.CleanupImageElements(contentElementHost);
		}

		#endregion //SetupForReuse

		#endregion //Public Methods

		#region Private Methods

		#region CleanupImageElements

		/// <summary>
		/// Removes every outer container from the given host, then disposes every binder. Both
		/// collections are left empty, and reading them here creates them if they were never used.
		/// </summary>
		private void CleanupImageElements(IContentElementHost contentElementHost)
		{
			foreach (ImageContainer imageContainer in this.ImageElementMap.Values)
			{
				contentElementHost.RemoveChild(imageContainer);
			}

			this.ImageElementMap.Clear();

			foreach (var binder in this.ImageLayoutNodeBinders)
			{
				binder.Dispose();
			}

			this.ImageLayoutNodeBinders.Clear();
		}

		#endregion //CleanupImageElements

		#region GetFormattedTextHelper

		/// <summary>
		/// Shows a tab when the editor displays all hidden symbols: it draws TabText in a fixed
		/// family at size 12 in normal style. Otherwise it draws the run's text in its font. Bold
		/// and italic are set both in the typeface and, for non-tab text, on the whole
		/// FormattedText. The text brush comes from the run's color together with the block's and
		/// the run's shading.
		/// </summary>
		private FormattedText GetFormattedTextHelper(List<LineContentProxy> lineContents, int currentLineContentsIndex, LineContentProxy currentLineContent)
		{
			FontSpecification fontSpecification = currentLineContent.FontSpecification;
			bool displayingTab = this.DocumentView.RichTextEditor.HiddenSymbolDisplayMode == HiddenSymbolDisplayMode.DisplayAllHiddenSymbols && currentLineContent.IsTab;
			FormattedText formattedText = new FormattedText(
				displayingTab ? TabText : currentLineContent.Text,
				CultureInfo.CurrentUICulture,
				FlowDirection.LeftToRight,
				this.GetTypefaceFromFontSpecification(fontSpecification, displayingTab),
				displayingTab ? 12 : fontSpecification.FontSize.LogicalPixels,
				XamRichTextEditor.GetBrushFromColorInfo(currentLineContent.Color, this.DocumentView.Document, AutomaticColorUsageType.ForegroundText, this.LayoutBlockResolvedShading, currentLineContent.Shading));

			if (displayingTab == false)
			{
				formattedText.SetFontStyle(RichTextEditorUtilities.FontStyleFromIsItalic(fontSpecification.Italic));
				formattedText.SetFontWeight(RichTextEditorUtilities.FontWeightFromIsBold(fontSpecification.Bold));
			}

			return formattedText;
		}

		#endregion //GetFormattedTextHelper

		#region GetIsContentJustified

		/// <summary>
		/// A run counts as justified if it or the run after it is justified. For the last run, only
		/// the run itself is checked. For example, with five runs, index 4 returns false unless run
		/// 4 is justified, while index 3 also checks run 4.
		/// </summary>
		private bool GetIsContentJustified(List<LineContentProxy> lineContents, int currentLineContentsIndex, LineContentProxy currentLineContent)
		{
			if (currentLineContent.IsJustified)
				return true;

			if (currentLineContentsIndex > lineContents.Count - 2)
				return false;

			return lineContents[currentLineContentsIndex + 1].IsJustified;
		}

		#endregion //GetIsContentJustified

		#region GetTypefaceFromFontSpecification

		/// <summary>
		/// A displayed tab always uses normal style and weight, whatever the run's font says.
		/// </summary>
		private Typeface GetTypefaceFromFontSpecification(FontSpecification fontSpecification, bool displayingTab)
		{
			// Create font
			return new Typeface(new FontFamily(displayingTab ? "Calibri" : fontSpecification.FontName),
				RichTextEditorUtilities.FontStyleFromIsItalic(!displayingTab && fontSpecification.Italic),
				RichTextEditorUtilities.FontWeightFromIsBold(!displayingTab && fontSpecification.Bold),
				FontStretches.Normal);
		}

		#endregion //GetTypefaceFromFontSpecification

		#region SetTextDecorations

		/// <summary>
		/// Builds the decorations for a run and applies them to the FormattedText. Single
		/// strikethrough uses the built-in WPF collection. Double strikethrough uses two one-pixel
		/// strokes, one pixel above and one pixel below the strikethrough position. Each built
		/// collection is cached under a key made of the type code and the brush's string form. For
		/// example, a solid black brush gives "1#FF000000" for double strikethrough. Brushes whose
		/// strings match share an entry.
		/// </summary>
		private void SetTextDecorations(FormattedText formattedText, LineContentProxy lineContentProxy)
		{
			if (lineContentProxy.IsNewLineOrParagraphMark)
				return;

			TextDecorationCollection strikeThroughTextDecorations = null;
			TextDecorationCollection underlineTextDecorations = null;

			if (lineContentProxy.StrikeThrough == true || lineContentProxy.DoubleStrikeThrough == true)
			{
				if (lineContentProxy.StrikeThrough == true)
				{
					strikeThroughTextDecorations = TextDecorations.Strikethrough;
				}
				else if (lineContentProxy.DoubleStrikeThrough == true)
				{
					Brush strikethroughBrush = XamRichTextEditor.GetBrushFromColorInfo(lineContentProxy.Color, this.DocumentView.Document, AutomaticColorUsageType.ForegroundText, this.LayoutBlockResolvedShading, lineContentProxy.Shading);

					string hashKey = "1" + strikethroughBrush;

					if (TextDecorationsCache.ContainsKey(hashKey))
					{
						strikeThroughTextDecorations = TextDecorationsCache[hashKey];
					}
					else
					{
						strikeThroughTextDecorations = new TextDecorationCollection();
						Pen underlinePen = new Pen(strikethroughBrush, 1);

						TextDecoration underline = new TextDecoration(TextDecorationLocation.Strikethrough, underlinePen, -1, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
						strikeThroughTextDecorations.Add(underline);
						underline = new TextDecoration(TextDecorationLocation.Strikethrough, underlinePen, 1, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
						strikeThroughTextDecorations.Add(underline);

						TextDecorationsCache.Add(hashKey, strikeThroughTextDecorations);
					}
				}
			}

			// GetUnderlineTypeNumber only returns codes "2" to "14", so every underline reaches
			// one of the switch cases below.
			if (lineContentProxy.UnderlineType != null && lineContentProxy.UnderlineType != UnderlineType.None)
			{
				string underlineType = GetUnderlineTypeNumber(lineContentProxy.UnderlineType.Value);
				ColorInfo underlineColor = lineContentProxy.UnderlineColor != null && lineContentProxy.UnderlineColor.Color != null
					? lineContentProxy.UnderlineColor
					: lineContentProxy.Color;

				Brush underlineBrush = XamRichTextEditor.GetBrushFromColorInfo(underlineColor, this.DocumentView.Document, AutomaticColorUsageType.ForegroundText, this.LayoutBlockResolvedShading, lineContentProxy.Shading);

				string hashKey = underlineType + underlineBrush;

				if (TextDecorationsCache.ContainsKey(hashKey))
				{
					underlineTextDecorations = TextDecorationsCache[hashKey];
				}
				else
				{
					underlineTextDecorations = new TextDecorationCollection();
					Pen underlinePen = new Pen(underlineBrush, 1);

					TextDecoration underline;

					// In each pair of codes the even-numbered one, except "2", gets a two-pixel
					// pen. The Double case instead places two one-pixel strokes one pixel above
					// and one pixel below the underline position.
					switch (underlineType)
					{
						// Single
						case "2":
						case "4":
							if (underlineType == "4")
								underlinePen.Thickness = 2;

							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							break;

						// Double
						case "3":
							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, -1, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, 1, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							break;

						// Dotted
						case "6":
						case "5":
							if (underlineType == "6")
								underlinePen.Thickness = 2;

							underlinePen.DashStyle = DashStyles.Dot;
							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							break;

						// Dashed
						case "8":
						case "7":
							if (underlineType == "8")
								underlinePen.Thickness = 2;

							underlinePen.DashStyle = DashStyles.Dash;
							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							break;

						// DashLong
						case "10":
						case "9":
							if (underlineType == "10")
								underlinePen.Thickness = 2;

							// WPF dash lengths are multiples of the pen thickness, so this gives
							// dashes of 3 and gaps of 2 thicknesses.
							DashStyle dashLongStyle = new DashStyle(new double[] { 3, 2 }, 0);
							underlinePen.DashStyle = dashLongStyle;
							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							break;

						// DotDash
						case "12":
						case "11":
							if (underlineType == "12")
								underlinePen.Thickness = 2;

							underlinePen.DashStyle = DashStyles.DashDot;
							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							break;

						// DotDotDash
						case "14":
						case "13":
							if (underlineType == "14")
								underlinePen.Thickness = 2;

							underlinePen.DashStyle = DashStyles.DashDotDot;
							underline = new TextDecoration(TextDecorationLocation.Underline, underlinePen, 0, TextDecorationUnit.Pixel, TextDecorationUnit.Pixel);
							underlineTextDecorations.Add(underline);
							break;
					}

					TextDecorationsCache.Add(hashKey, underlineTextDecorations);
				}
			}

			// Combine
			if ((strikeThroughTextDecorations != null && strikeThroughTextDecorations.Count > 0) ||
				(underlineTextDecorations != null && underlineTextDecorations.Count > 0))
			{
				// The two collections are copied into a new one so that the cached collections
				// never hold each other's decorations.
				TextDecorationCollection combinedCollection = new TextDecorationCollection();

				if (strikeThroughTextDecorations != null)
					combinedCollection.Add(strikeThroughTextDecorations);

				if (underlineTextDecorations != null)
					combinedCollection.Add(underlineTextDecorations);

				formattedText.SetTextDecorations(combinedCollection);
			}
		}

		#endregion //SetTextDecorations

		#region AddUnderlineAndStrikeThroughElements

		/// <summary>
		/// Works out stroke geometry for a run and adds stroke proxies for its strikethrough and
		/// underline. Thickness depends on font size: up to 6 gives 1 and 1.5, above 28 gives 2 and
		/// 3, above 18 gives 1.5 and 2.5, and anything else gives 1 and 2. For example, size 20
		/// gives 1.5 and 2.5. A span is measured from its first run, and GetLineLength returns 0
		/// for the runs it has already covered.
		/// </summary>
		private void AddUnderlineAndStrikeThroughElements(List<LineContentProxy> lineContents, int currentLineContentsIndex, IContentElementHost contentElementHost, LineContentProxy currentLineContent)
		{
			if (currentLineContent.IsNewLineOrParagraphMark)
				return;

			double thickness = 1;
			double doubleThickness = 2;

			double fontSize = currentLineContent.FontSpecification.FontSize.LogicalPixels;

			if (fontSize <= 6)
			{
				doubleThickness = 1.5d;
			}
			else if (fontSize > 28)
			{
				thickness = 2;
				doubleThickness = 3;
			}
			else if (fontSize > 18)
			{
				thickness = 1.5d;
				doubleThickness = 2.5d;
			}

			// Strikethrough
			if (currentLineContent.StrikeThrough != null || currentLineContent.DoubleStrikeThrough != null)
			{
				// Get the length that the Strikethrough or DoubleStrikeThrough should span.
				double lineLength = this.GetLineLength(lineContents, currentLineContentsIndex, false, currentLineContent);

				if (lineLength > 0)
				{
					// Determine the offset of the strike elements
					double currentLineContentStrikeThroughOffset = currentLineContent.OffsetY + currentLineContent.Height * .55d;

					double usedThickness = thickness;
					double offsetBetweenStrokes = usedThickness + .25;

					if (currentLineContent.FontSpecification.Bold)
					{
						usedThickness = doubleThickness;
						offsetBetweenStrokes = usedThickness + .25;
					}

					if (currentLineContent.StrikeThrough == true)
					{
						// Create a line element of proxy to draw a single strikethrough line
						this.CreateAndAddLineElementOrProxy(false, currentLineContent, currentLineContentStrikeThroughOffset, lineLength, usedThickness, contentElementHost, null);
					}
					else if (currentLineContent.DoubleStrikeThrough == true)
					{
						// Create a two line elements or proxies to draw a double strikethrough line
						this.CreateAndAddLineElementOrProxy(false, currentLineContent, currentLineContentStrikeThroughOffset - offsetBetweenStrokes, lineLength, usedThickness, contentElementHost, null);
						this.CreateAndAddLineElementOrProxy(false, currentLineContent, currentLineContentStrikeThroughOffset + offsetBetweenStrokes, lineLength, usedThickness, contentElementHost, null);
					}
				}
			}

			if (currentLineContent.UnderlineType != null && currentLineContent.UnderlineType != UnderlineType.None)
			{
				string underlineType = GetUnderlineTypeNumber(currentLineContent.UnderlineType.Value);

				// Get the length that the underline should span, which is possibly greater than any individual line's length.
				double lineLength = this.GetLineLength(lineContents, currentLineContentsIndex, true, currentLineContent);

				if (lineLength > 0)
				{
					// Determine the offset of the underline
					double underlineOffsetY = currentLineContent.OffsetY;

					if (currentLineContent.IsImage)
						underlineOffsetY += currentLineContent.Height - (.13 * currentLineContent.FontSpecification.Height.LogicalPixels);
					else
						underlineOffsetY += currentLineContent.Height * .87;

					double currentLineContentUnderlineOffsetY = underlineOffsetY;

					// Determine the values of the DoubleCollection that will be the dash array for the underline line elements
					DoubleCollection dashArray = new DoubleCollection();

					// Prepare the thickness value for the beginning of the underlining switch statement
					double usedThickness = thickness;

					// The two strokes of a double underline are 2 apart when logical and device
					// pixels match, and 1.5 apart otherwise.
					double doubleStrokeOffset = Extent.LogicalToDevicePixelFactor == 1 ? 2 : 1.5d;

					switch (underlineType)
					{
						// The cases come in pairs that share a pattern. The heavy member of each
						// pair switches to the thicker stroke width. The dash values go to the
						// stroke proxy unchanged.
						case UnderlSinglePatternNumber:
						case UnderlThickPatternNumber:

							if (underlineType == UnderlThickPatternNumber)
								usedThickness = doubleThickness;

							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY, lineLength, usedThickness, contentElementHost, null);
							break;

						// Both strokes use the base thickness; a double underline never uses the
						// heavy width.
						case UnderlDoublePatternNumber:
							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY, lineLength, usedThickness, contentElementHost, null);
							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY + doubleStrokeOffset, lineLength, usedThickness, contentElementHost, null);
							break;

						case UnderldotPatternNumber:
						case UnderlDottedHeavyPatternNumber:

							if (underlineType == UnderlDottedHeavyPatternNumber)
								usedThickness = doubleThickness;

							dashArray.Add(1);
							dashArray.Add(3);
							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY, lineLength, usedThickness, contentElementHost, dashArray);
							break;

						case UnderlDashPatternNumber:
						case UnderlDashedHeavyPatternNumber:

							if (underlineType == UnderlDashedHeavyPatternNumber)
								usedThickness = doubleThickness;

							dashArray.Add(4);
							dashArray.Add(4);
							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY, lineLength, usedThickness, contentElementHost, dashArray);
							break;

						case UnderlDashLongPatternNumber:
						case UnderlDashLongHeavyPatternNumber:

							if (underlineType == UnderlDashLongHeavyPatternNumber)
								usedThickness = doubleThickness;

							dashArray.Add(6);
							dashArray.Add(4);
							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY, lineLength, usedThickness, contentElementHost, dashArray);
							break;

						case UnderlDotDashPatternNumber:
						case UnderlDotDashHeavyPatternNumber:

							if (underlineType == UnderlDotDashHeavyPatternNumber)
								usedThickness = doubleThickness;

							dashArray.Add(1);
							dashArray.Add(3);
							dashArray.Add(4);
							dashArray.Add(4);
							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY, lineLength, usedThickness, contentElementHost, dashArray);
							break;

						case UnderlDotDotDashPatternNumber:
						case UnderlDotDotDashHeavyPatternNumber:

							if (underlineType == UnderlDotDotDashHeavyPatternNumber)
								usedThickness = doubleThickness;

							dashArray.Add(1);
							dashArray.Add(3);
							dashArray.Add(1);
							dashArray.Add(3);
							dashArray.Add(4);
							dashArray.Add(4);
							this.CreateAndAddLineElementOrProxy(true, currentLineContent, currentLineContentUnderlineOffsetY, lineLength, usedThickness, contentElementHost, dashArray);
							break;
					}
				}
			}
		}

		#endregion //AddUnderlineAndStrikeThroughElements

		#region CreateAndAddLineElementOrProxy

		/// <summary>
		/// Adds one horizontal stroke from the run's X to that X plus the span length at the given
		/// Y. Every coordinate and the thickness are rounded to whole device pixels. The line's
		/// text-area offsets travel with the proxy because the stroke coordinates are local to the
		/// line. Underlines use the run's underline color when it has one, otherwise the text
		/// color; strikethroughs always use the text color.
		/// </summary>
		private void CreateAndAddLineElementOrProxy(bool isUnderline, LineContentProxy lineContentProxy, double yOffset, double lineLength, double strokeThickness, IContentElementHost contentElementHost, DoubleCollection dashArray)
		{
			ColorInfo color = null;

			if (isUnderline)
			{
				color = lineContentProxy.UnderlineColor != null && lineContentProxy.UnderlineColor.Color != null
					? lineContentProxy.UnderlineColor
					: lineContentProxy.Color;
			}

			double x1 = lineContentProxy.OffsetX;

			double x2 = x1 + lineLength;
			double y1 = yOffset;
			double y2 = y1;

			ColorInfo usedColor = isUnderline ? color : lineContentProxy.Color;
			Brush usedBrush = XamRichTextEditor.GetBrushFromColorInfo(
				usedColor,
				this.DocumentView.Document, AutomaticColorUsageType.ForegroundText,
				this.LayoutBlockResolvedShading, lineContentProxy.Shading);

			// The stroke is only added to the layout provider's list here; it is drawn elsewhere.
			this.ContentElementHost.LayoutProvider.UnderlineStrikethroughElementProxys.Add(
				new BorderElementProxy(
					Extent.RoundToIntegralDevicePixel(x1),
					Extent.RoundToIntegralDevicePixel(x2),
					Extent.RoundToIntegralDevicePixel(y1),
					Extent.RoundToIntegralDevicePixel(y2),
					Extent.RoundToIntegralDevicePixel(strokeThickness),
					usedColor,
					usedBrush,
					dashArray,
					Extent.RoundToIntegralDevicePixel(this.TextAreaOffsetX),
					Extent.RoundToIntegralDevicePixel(this.TextAreaOffsetY), 
					false));
		}

		#endregion //CreateAndAddLineElementOrProxy

		#region GetLineLength

		/// <summary>
		/// Returns 0 when the run was already covered by an earlier span. Otherwise it measures the
		/// span and marks the run as covered. A lone run or the last run spans its own
		/// ContentWidth. In a list-number group only the group's first run draws, and it spans its
		/// own width. Any other run walks forward, adding the distance between run starts while the
		/// next run matches. For example, runs starting at 0, 40 and 90, with the last 30 wide and
		/// all matching, give 40 + 50 + 30 = 120.
		/// </summary>
		private double GetLineLength(List<LineContentProxy> lineContents, int currentLineContentsIndex, bool isForUnderline, LineContentProxy currentLineContent)
		{
			// Set relevant strikethrough bools
			bool strikethrough = false;
			bool doubleStrikethrough = false;

			// Set relevant underline type
			string underlineType = null;

			if (isForUnderline)
			{
				if (currentLineContent.ProcessedForUnderlineLength == true)
					return 0;

				// Underline callers only pass runs that have an underline type, so Value is safe
				// here.
				underlineType = GetUnderlineTypeNumber(currentLineContent.UnderlineType.Value);
			}
			else
			{
				if (currentLineContent.ProcessedForStrikethroughLength == true)
					return 0;

				strikethrough = currentLineContent.StrikeThrough == true;
				doubleStrikethrough = currentLineContent.DoubleStrikeThrough == true;

				if (!strikethrough && !doubleStrikethrough)
					return 0;
			}

			double lineLength = 0;

			int lineContentsCount = lineContents.Count;
			LineContentProxy priorLineContent = currentLineContent;

			// The easiest and most likely scenario
			if (lineContentsCount == 1)
			{
				lineLength = lineContents[0].ContentWidth;
			}
			// List case - Deals with making the condition "Apply all TextDecorations up to the List Number" work
			else if (currentLineContent.IsInListNumberGroup)
			{
				// Other runs of a list-number group return before being marked processed, so they
				// always measure 0.
				if (currentLineContent != lineContents[0])
					return 0;

				lineLength = lineContents[0].ContentWidth;
			}
			// Last chunk of text in a paragraph
			else if (currentLineContentsIndex == lineContentsCount - 1)
			{
				lineLength = lineContents[lineContentsCount - 1].ContentWidth;
			}
			// Intermediate cases
			else
			{
				for (int i = currentLineContentsIndex + 1; i < lineContentsCount; i++)
				{
					LineContentProxy nextContentProxy = lineContents[i];
					bool sameCondition = false;

					if (isForUnderline)
					{
						// Underlines match on the pattern code rather than on the exact enum
						// value, so Single and Word join up, as do Double and WavyDouble.
						sameCondition = nextContentProxy.UnderlineType != null
							&& nextContentProxy.UnderlineType != UnderlineType.None
							&& underlineType == GetUnderlineTypeNumber(nextContentProxy.UnderlineType.Value);
					}
					else
					{
						// FontWeight differences end the strikethrough; otherwise Strikethroughs or DoubleStrikethroughs are compared with this item.
						sameCondition =
							nextContentProxy.FontSpecification.Bold == currentLineContent.FontSpecification.Bold &&
							(strikethrough && nextContentProxy.StrikeThrough != null && nextContentProxy.StrikeThrough == true ||
								doubleStrikethrough && nextContentProxy.DoubleStrikeThrough != null && nextContentProxy.DoubleStrikeThrough == true);
					}

					if (sameCondition)
					{
						lineLength = lineLength + (nextContentProxy.OffsetX - priorLineContent.OffsetX);

						// The last run adds its OverallWidth, which includes trailing spaces,
						// unlike the ContentWidth used in the single-run and last-run cases.
						if (i == lineContentsCount - 1)
						{
							// Add the right-most LineContent width if it is the right-most LineContent.
							lineLength += nextContentProxy.OverallWidth;
						}

						if (isForUnderline)
							nextContentProxy.ProcessedForUnderlineLength = true;
						else
							nextContentProxy.ProcessedForStrikethroughLength = true;
					}
					else
					{
						// The span stops where the first non-matching run starts. So if run 0
						// matches and run 1, starting at 40, does not, the length is 40, which
						// covers run 0's trailing spaces.
						lineLength = lineLength + nextContentProxy.OffsetX - priorLineContent.OffsetX;
						break;
					}
					// Each step measures from the previous run's start, so no gap is counted
					// twice.
					priorLineContent = nextContentProxy;
				}
			}

			if (isForUnderline)
				currentLineContent.ProcessedForUnderlineLength = true;
			else
				currentLineContent.ProcessedForStrikethroughLength = true;

			return lineLength;
		}

		#endregion //GetLineLength

		#region GetUnderlineTypeNumber

		/// <summary>
		/// The returned code selects the pattern in both drawing methods and prefixes the
		/// decoration cache keys. Wavy styles reuse the double and thick patterns. None and any
		/// value without its own case fall back to the single pattern.
		/// </summary>
		private string GetUnderlineTypeNumber(UnderlineType underlineType)
		{
			switch (underlineType)
			{
				case UnderlineType.Single:
				case UnderlineType.None: // Shouldn't happen
				case UnderlineType.Word:
					return UnderlSinglePatternNumber;		// "2"

				case UnderlineType.Double:
				case UnderlineType.WavyDouble:
					return UnderlDoublePatternNumber;		// "3"

				case UnderlineType.Thick:
				case UnderlineType.WavyHeavy:
					return UnderlThickPatternNumber;		// "4"

				case UnderlineType.Dotted:
					return UnderldotPatternNumber;			// "5"

				case UnderlineType.DottedHeavy:
					return UnderlDottedHeavyPatternNumber;	// "6"

				case UnderlineType.Dash:
					return UnderlDashPatternNumber;			// "7"

				case UnderlineType.DashedHeavy:
					return UnderlDashedHeavyPatternNumber;	// "8"

				case UnderlineType.DashLong:
					return UnderlDashLongPatternNumber;		// "9"

				case UnderlineType.DashLongHeavy:
					return UnderlDashLongHeavyPatternNumber;     // "10"

				case UnderlineType.DotDash:
					return UnderlDotDashPatternNumber;           // "11"

				case UnderlineType.DotDashHeavy:
					return UnderlDotDashHeavyPatternNumber;       // "12"

				case UnderlineType.DotDotDash:
					return UnderlDotDotDashPatternNumber;         // "13"

				case UnderlineType.DotDotDashHeavy:
					return UnderlDotDotDashHeavyPatternNumber;     // "14"

				default:
					return UnderlSinglePatternNumber;
			}
		}

		#endregion //GetUnderlineTypeNumber

		#region Init

		/// <summary>
		/// The visual starts with a zero translation; its position in the text area is not set
		/// here.
		/// </summary>
		private void Init()
		{
			this._element = new DocumentViewLineVisual(this);
			this._element.Transform = new TranslateTransform(0, 0);
		}

		#endregion //Init

		#endregion //Private Methods

		#endregion //Methods

		#region LineContentProxy class
		/// <summary>
		/// Holds a snapshot of one run, or of several merged neighbouring runs, with its text,
		/// formatting and geometry in logical pixels. The stored text is the run's text followed by
		/// one space for each trailing space; for example, "abc" with two trailing spaces becomes
		/// "abc  ". Word breaks add no text of their own, only their trailing spaces.
		/// </summary>
		internal class LineContentProxy
		{
			#region Constructor

			internal LineContentProxy(RichTextLineContent lineContent)
			{
				this.TextBuilder = new StringBuilder();
				this.TextBuilder.Append(lineContent.ContentType == RichTextLineContentType.WordBreak ? "" : lineContent.Text);
				// The int cast drops any fractional part of the trailing-space count.
				this.TextBuilder.Append("".PadRight((int)lineContent.TrailingSpaces));

				CharacterSettings characterSettings = lineContent.CharacterSettings;

				this.Color = characterSettings.Color;
				this.HighlightColor = characterSettings.HighlightColor;
				this.Shading = characterSettings.Shading;
				this.FontSpecification = lineContent.Font;
				this.OffsetX = lineContent.RelativeOffsetX.LogicalPixels;
				this.OffsetY = lineContent.RelativeOffsetY.LogicalPixels;
				this.OverallWidth = lineContent.OverallWidth.LogicalPixels;
				this.ContentWidth = lineContent.ContentWidth.LogicalPixels;
				this.TrailingSpacesWidth = lineContent.TrailingSpaceWidth.LogicalPixels;
				this.Height = lineContent.Height.LogicalPixels;

				this.IsJustified = lineContent.IsJustified;
				this.IsNewLine = lineContent.IsNewLine;
				this.IsParagraphMark = lineContent.IsParagraphMark;
				this.IsNewLineOrParagraphMark = lineContent.IsNewLineOrParagraphMark;
				this.IsTab = lineContent.IsTab;
				this.IsInListNumberGroup = lineContent.IsInListNumberGroup;
				// ProcessImageContent and the drawing passes rely on this type test to recognise
				// image runs.
				this.IsImage = lineContent.Content is ImageLayoutNode;

				this.UnderlineType = characterSettings.UnderlineType;
				this.UnderlineColor = characterSettings.UnderlineColor;
				this.StrikeThrough = characterSettings.StrikeThrough;
				this.DoubleStrikeThrough = characterSettings.DoubleStrikeThrough;

				this.Content = lineContent.Content;
			}

			#endregion //Constructor

			#region Properties

			#region Public Properties

			internal string Text
			{
				get { return TextBuilder.ToString(); }
			}

			internal ColorInfo Color
			{
				get;
				private set;
			} 

			internal double ContentWidth
			{
				get;
				private set;
			}

			internal HighlightColor? HighlightColor
			{
				get;
				private set;
			} 

			internal Shading? Shading
			{
				get;
				private set;
			}

			internal FontSpecification FontSpecification
			{
				get;
				private set;
			}

			internal bool IsJustified
			{
				get;
				private set;
			} 

			internal bool IsNewLine
			{
				get;
				private set;
			} 

			internal bool IsParagraphMark
			{
				get;
				private set;
			}

			internal bool IsNewLineOrParagraphMark
			{
				get;
				private set;
			} 
			
			internal bool IsImage
			{
				get;
				private set;
			}

			internal bool IsTab
			{
				get;
				private set;
			}

			internal bool IsInListNumberGroup
			{
				get;
				private set;
			} 

			internal double OffsetX { get; private set; }
			internal double OffsetY { get; private set; }
			/// <summary>
			/// Grows when IsCompatibleWith merges a later run into this proxy.
			/// </summary>
			internal double OverallWidth { get; set; }

			internal double TrailingSpacesWidth { get; set; }

			internal double Height
			{
				get;
				private set;
			}

			internal UnderlineType? UnderlineType
			{
				get;
				private set;
			}				

			internal ColorInfo UnderlineColor
			{
				get;
				private set;
			}

			internal bool? StrikeThrough
			{
				get;
				private set;
			}

			internal bool? DoubleStrikeThrough
			{
				get;
				private set;
			}

			internal object Content
			{
				get;
				private set;
			}

			#endregion //Public Properties

			#region Private/Internal Properties

			/// <summary>
			/// Set by GetLineLength once a run is covered by a span.
			/// RefreshUnderlineAndStrikeThroughElements clears them so the spans can be measured
			/// again.
			/// </summary>
			internal bool ProcessedForUnderlineLength { get; set; }
			internal bool ProcessedForStrikethroughLength { get; set; }

			private StringBuilder TextBuilder { get; set; }

			#endregion //Private/Internal Properties

			#endregion //Properties

			#region Methods

			#region Public Methods

			/// <summary>
			/// Merges only when the new run starts where this proxy ends, within tolerance, and
			/// every formatting value matches. The font must be the same object, so equal fonts
			/// held in different objects never merge. Tabs, list-number runs and images never
			/// merge, and neither does a new run that is justified. On a merge, widths add up and
			/// ContentWidth drops only the new run's trailing part. For example, a proxy at 10 that
			/// is 50 wide plus a run 30 wide with 24 of content gives OverallWidth 80 and
			/// ContentWidth 74.
			/// </summary>
			internal bool IsCompatibleWith(RichTextLineContent lineContent)
			{
				// Checks all aspects of visual compatibility: position, font, colors, highlight, shading, underline
				// and the kinds of content involved.
				if (RichTextEditorUtilities.DoublesAreClose(this.OffsetX + this.OverallWidth, lineContent.RelativeOffsetX.LogicalPixels) &&
					this.Color == lineContent.CharacterSettings.Color &&
					this.HighlightColor == lineContent.CharacterSettings.HighlightColor &&
					this.Shading == lineContent.CharacterSettings.Shading &&
					ReferenceEquals(this.FontSpecification, lineContent.Font) &&
					this.UnderlineType == lineContent.CharacterSettings.UnderlineType &&
					this.UnderlineColor == lineContent.CharacterSettings.UnderlineColor &&
					this.StrikeThrough == lineContent.CharacterSettings.StrikeThrough &&
					this.DoubleStrikeThrough == lineContent.CharacterSettings.DoubleStrikeThrough &&
					this.IsParagraphMark == lineContent.IsParagraphMark &&
					this.IsNewLine == lineContent.IsNewLine &&
					lineContent.IsTab == false &&
					this.IsTab == false &&
					lineContent.IsJustified == false &&
					lineContent.IsInListNumberGroup == false &&
					this.IsInListNumberGroup == false &&
					((lineContent.Content is ImageLayoutNode) == false) &&
					this.IsImage == false)
				{
					string fullLengthText = lineContent.ContentType == RichTextLineContentType.WordBreak ? "" : lineContent.Text;

					// Add length
					if (!string.IsNullOrEmpty(fullLengthText))
						this.TextBuilder.Append(fullLengthText);

					this.TextBuilder.Append("".PadRight((int)lineContent.TrailingSpaces));

					Extent overallWidth = lineContent.OverallWidth;
					double compatibleWholeWidth = overallWidth.LogicalPixels;

					this.OverallWidth += compatibleWholeWidth;

					this.ContentWidth = this.OverallWidth - (compatibleWholeWidth - lineContent.ContentWidth.LogicalPixels);
					this.TrailingSpacesWidth = this.TrailingSpacesWidth + lineContent.TrailingSpaceWidth.LogicalPixels;

					return true;
				}

				// Report not compatible.
				return false;
			}

			#endregion //Public Methods

			#endregion //Methods
		} 
		#endregion //LineContentProxy class


		/// <summary>
		/// Drawn instead of a tab character when the editor shows all hidden symbols.
		/// </summary>
		private const string TabText = "➞";

		/// <summary>
		/// These codes select patterns in the drawing switches and prefix the decoration cache
		/// keys. "1" is used only as the double-strikethrough cache prefix, so these never clash
		/// with it.
		/// </summary>
		private const string UnderlSinglePatternNumber = "2";
		private const string UnderlDoublePatternNumber = "3";
		private const string UnderlThickPatternNumber = "4";
		private const string UnderldotPatternNumber = "5";
		private const string UnderlDottedHeavyPatternNumber = "6";
		private const string UnderlDashPatternNumber = "7";
		private const string UnderlDashedHeavyPatternNumber = "8";
		private const string UnderlDashLongPatternNumber = "9";
		private const string UnderlDashLongHeavyPatternNumber = "10";
		private const string UnderlDotDashPatternNumber = "11";
		private const string UnderlDotDashHeavyPatternNumber = "12";
		private const string UnderlDotDotDashPatternNumber = "13";
		private const string UnderlDotDotDashHeavyPatternNumber = "14";
	}
}
