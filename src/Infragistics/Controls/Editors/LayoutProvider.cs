/*
 * Turns the layout blocks and lines produced by the document view's layout manager into WPF
 * elements inside an IContentElementHost, then measures and arranges them.
 * CreateAndMeasureContentElements walks the blocks in the viewport through ProcessBlock.
 * ProcessBlock gathers lines for a LineElementGenerator, builds shading rectangles and border
 * proxies, and gives each content-clipped block its own child LayoutProvider hosted in a
 * ContentElementClippingHost. Child providers are kept in a dictionary keyed by block, flagged as
 * in use on each pass and disposed when a pass no longer reaches them. ArrangeContentElements
 * later positions each child visual by its kind, using offsets stored on line proxies and desired
 * sizes set during the measure pass, so measure has to come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Documents.RichText;
using Infragistics.Controls.Editors.Primitives;
using System.Diagnostics;
using Infragistics.Shared;
using System.Windows.Shapes;
using System.Collections;
using System.IO;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Editors
{
	internal class LayoutProvider : DependencyObject, IDisposable
	{
		#region Member Variables
		/// <summary>
		/// Weak, per-thread cache of the shared MetricsProvider; each thread gets its own instance,
		/// and the getter builds a new one once the previous one has been collected.
		/// </summary>
		[ThreadStatic()]
		private static WeakReference s_metricsProvider;
		/// <summary>
		/// Read-only wrapper handed out by VisibleLines; it wraps _visibleLines, so it reflects
		/// each rebuild without itself being replaced.
		/// </summary>
		private VisibleLineCollection _visibleLinesReadOnly; 
		/// <summary>
		/// Lines produced by the last measure pass, sorted by their Y offset at generation time;
		/// cleared and refilled on every pass and cleared on Dispose.
		/// </summary>
		private Collections.ObservableCollectionExtended<LineElementProxy> _visibleLines;	
		/// <summary>
		/// Set by ForceLineContentRebuildOnNextLayoutPass, passed to the next LineElementGenerator
		/// run and reset right after that run.
		/// </summary>
		private bool _forceLineContentRebuildOnNextLayoutPass;
		/// <summary>
		/// Shading rectangles built during ProcessBlock; they are removed from the host at the
		/// start of each pass and inserted at the front of the host's children once the lines are
		/// generated.
		/// </summary>
		private List<Rectangle> _layoutBlockHighlightElements;
		/// <summary>
		/// Border elements owned by this provider and present in the host; Rectangle borders are
		/// discarded on each measure pass, while any other element stays and is re-appended.
		/// </summary>
		private List<FrameworkElement> _borderElements;
		private List<FrameworkElement> _borderElementsReusePool;
		/// <summary>
		/// Vertical and horizontal border line segments recorded by ProcessBorderSide, then sorted
		/// and merged by CombineBorderElementProxysIfPossible; both lists are cleared at the start
		/// of every measure pass.
		/// </summary>
		private List<BorderElementProxy> _borderElementProxysVertical;
		private List<BorderElementProxy> _borderElementProxysHorizontal;
		/// <summary>
		/// One child provider per content-clipped layout block, reused across passes for as long as
		/// the same block key keeps appearing.
		/// </summary>
		private Dictionary<ILayoutBlock, LayoutProvider> _childLayoutProviders;
		/// <summary>
		/// Cached result of walking the ParentLayoutProvider links to the top; it is this provider
		/// itself when it has no parent.
		/// </summary>
		private LayoutProvider _ultimateParentLayoutProvider;
		private ContentAdornmentLayerBase _containingAdornmentLayer;
		/// <summary>
		/// Cached transform from the top-most host's adornment layer into this provider's host,
		/// filled on first use.
		/// </summary>
		private GeneralTransform _containingAdornmentLayerTransform;
		/// <summary>
		/// Per-thread cache of Brushes.Transparent, used as the fill of rectangle borders so only
		/// their stroke shows.
		/// </summary>
		[ThreadStatic()]
		private static Brush s_transparentBrush;
		/// <summary>
		/// Lazily created list exposed as UnderlineStrikethroughElementProxys; each measure pass
		/// begins by clearing it.
		/// </summary>
		private List<BorderElementProxy> _underlineStrikethroughElementProxys;
		#endregion // Member Variables

		#region Constructor

		/// <summary>
		/// documentView and contentElementHost must not be null. Omitting associatedLayoutBlock
		/// makes this a root provider, whereas ProcessBlock passes the clipped block and itself as
		/// parent when it creates a child. The last viewport and measure size start at zero, which
		/// CreateAndMeasureContentElements treats as never measured, so it skips starting the
		/// resize timer on the first pass.
		/// </summary>
		internal LayoutProvider(RichDocumentView documentView, IContentElementHost contentElementHost, LayoutPlane layoutPlane, ILayoutBlock associatedLayoutBlock = null, LayoutProvider parentLayoutProvider = null)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(contentElementHost, "contentElementHost");

			this.DocumentView = documentView;
			this.RichTextEditor = documentView.RichTextEditor;
			this.ContentElementHost = contentElementHost;
			this.LayoutPlane = layoutPlane;
			this.AssociatedLayoutBlock = associatedLayoutBlock;
			this.ParentLayoutProvider = parentLayoutProvider;
			this.LastLayoutViewportRect = new Rect(0, 0, 0, 0);
			this.LastMeasureSize = new Size(0, 0);
			this._visibleLines = new Collections.ObservableCollectionExtended<LineElementProxy>();
			this._visibleLinesReadOnly = new VisibleLineCollection(this._visibleLines);		
		}
		#endregion // Constructor

		#region Properties

		#region Public Properties

		#region BorderElementProxysHorizontal

		/// <summary>
		/// Gets the border element proxys horizontal.
		/// </summary>
		/// <value>The border element proxys horizontal.</value>
		internal List<BorderElementProxy> BorderElementProxysHorizontal
		{
			// Lazily created with room for 50 entries. CombineBorderElementProxysIfPossible
			// reassigns the field with a sorted copy, so a reference taken earlier still points at
			// the old list after a measure pass.
			get
			{
				if (this._borderElementProxysHorizontal == null)
					this._borderElementProxysHorizontal = new List<BorderElementProxy>(50);

				return this._borderElementProxysHorizontal;
			}
		}
		#endregion // BorderElementProxysHorizontal

		#region BorderElementProxysVertical

		/// <summary>
		/// Gets the border element proxys vertical.
		/// </summary>
		/// <value>The border element proxys vertical.</value>
		internal List<BorderElementProxy> BorderElementProxysVertical
		{
			// Same lazy pattern as the horizontal list; this field is also replaced by a sorted
			// copy during each measure pass.
			get
			{
				if (this._borderElementProxysVertical == null)
					this._borderElementProxysVertical = new List<BorderElementProxy>(50);

				return this._borderElementProxysVertical;
			}
		}
		#endregion // BorderElementProxysVertical

		#region ContentElementHost

		internal IContentElementHost ContentElementHost { get; private set; }
		#endregion // ContentElementHost	
	
		#region DocumentView

		internal RichDocumentView DocumentView { get; private set; }
		#endregion // DocumentView

		#region IsBorderElementNewlyRealized

		/// <summary>
		/// Attached flag that marks a border element as created but not yet added to the host.
		/// CreateBordersUsingRectangles sets it, and CreateAndMeasureContentElements clears it
		/// right after AddChild.
		/// </summary>
		internal static Boolean GetIsBorderElementNewlyRealized(DependencyObject d)
		{
			return (Boolean)d.GetValue(IsBorderElementNewlyRealizedProperty);
		}

		internal static void SetIsBorderElementNewlyRealized(DependencyObject target, Boolean value)
		{
			target.SetValue(IsBorderElementNewlyRealizedPropertyKey, value);
		}

		/// <summary>
		/// Registered as read-only with a default of false, so only code holding the key, such as
		/// this class, can set it.
		/// </summary>
		internal static readonly DependencyPropertyKey IsBorderElementNewlyRealizedPropertyKey = DependencyPropertyUtilities.RegisterAttachedReadOnly(
			"IsBorderElementNewlyRealized",
			typeof(Boolean),
			typeof(LayoutProvider),
			false, null);

		internal static readonly DependencyProperty IsBorderElementNewlyRealizedProperty = 
			IsBorderElementNewlyRealizedPropertyKey.DependencyProperty;
		#endregion //IsBorderElementNewlyRealized
		
		#region IsRootLayoutProvider

		/// <summary>
		/// Gets a value that indicates whether this is a "root" layout provider (directly contained within a XamRichTextEditor control).  Root layout providers will have a null AssociatedLayoutBlock.
		/// </summary>
		internal Boolean IsRootLayoutProvider
		{
			get { return null == this.AssociatedLayoutBlock; }
		}
		#endregion // IsRootLayoutProvider

		#region LastMeasureSize

		internal Size LastMeasureSize { get; private set; }
		#endregion // LastMeasureSize

		#region LayoutPlane

		internal LayoutPlane LayoutPlane { get; set; }
		#endregion // LayoutPlane

		#region MetricsProvider

		/// <summary>
		/// Returns this thread's cached MetricsProvider. A new one is created when none exists yet
		/// or when the weak reference's target has been collected, so callers on one thread share
		/// an instance only while something keeps it alive.
		/// </summary>
		internal static MetricsProvider MetricsProvider
		{
			get
			{
				MetricsProvider metricsProvider = CoreUtilities.GetWeakReferenceTargetSafe(s_metricsProvider) as MetricsProvider;
				if (metricsProvider == null)
				{
					s_metricsProvider = new WeakReference(metricsProvider = new MetricsProvider());
				}						

				return metricsProvider;
			}
		}
		#endregion // MetricsProvider

		#region RichTextEditor

		internal XamRichTextEditor RichTextEditor { get; private set; }
		#endregion // RichTextEditor

		#region SpecialElementType

		/// <summary>
		/// Tags special children so ArrangeContentElements can choose how to place them; untagged
		/// elements read as None.
		/// </summary>
		internal enum SpecialElementType
		{
			None,
			LayoutBlockHighlight,
			Border,
			TextHighlight,
			UnderlineStrikethrough,
			SearchHighlight,
			ImageOuterContainer,
		}

		internal static SpecialElementType GetSpecialElementType(DependencyObject d)
		{
			return (SpecialElementType)d.GetValue(SpecialElementTypeProperty);
		}

		internal static void SetSpecialElementType(DependencyObject target, SpecialElementType value)
		{
			target.SetValue(SpecialElementTypePropertyKey, value);
		}

		/// <summary>
		/// Read-only attached property defaulting to None; ProcessBlock tags shading rectangles
		/// with LayoutBlockHighlight through the setter.
		/// </summary>
		internal static readonly DependencyPropertyKey SpecialElementTypePropertyKey =
			DependencyPropertyUtilities.RegisterAttachedReadOnly("SpecialElementType",
			typeof(SpecialElementType), typeof(LayoutProvider),							   
			SpecialElementType.None, null);

		internal static readonly DependencyProperty SpecialElementTypeProperty =
			SpecialElementTypePropertyKey.DependencyProperty;
		#endregion //SpecialElementType

		#region UnderlineStrikethroughElementProxys

		/// <summary>
		/// Gets the underline strikethrough element proxys.
		/// </summary>
		/// <value>The underline strikethrough element proxys.</value>
		internal List<BorderElementProxy> UnderlineStrikethroughElementProxys
		{
			get
			{
				if (this._underlineStrikethroughElementProxys == null)
					this._underlineStrikethroughElementProxys = new List<BorderElementProxy>(50);

				return this._underlineStrikethroughElementProxys;
			}
		}
		#endregion // UnderlineStrikethroughElementProxys

		#region VisibleLines 

		internal VisibleLineCollection VisibleLines
		{
			get { return this._visibleLinesReadOnly; }
		}		
		#endregion // VisibleLines

		#endregion // Public Properties

		#region Private Properies

		#region AssociatedLayoutBlock

		/// <summary>
		/// In most cases, this will be null.
		/// If this LayoutProvider has its own dedicated IContentElementHost that represents a layout block, this property will reference the corresponding layout block
		/// </summary>
		private ILayoutBlock AssociatedLayoutBlock { get; set; }
		#endregion // AssociatedLayoutBlock

		#region BorderElements

		private List<FrameworkElement> BorderElements
		{
			get
			{
				if (this._borderElements == null)
					this._borderElements = new List<FrameworkElement>(10);

				return this._borderElements;
			}
		}
		#endregion // BorderElements

		#region BorderElementsReusePool

		private List<FrameworkElement> BorderElementsReusePool
		{
			get
			{
				if (this._borderElementsReusePool == null)
					this._borderElementsReusePool = new List<FrameworkElement>(this.BorderElements.Count);

				return this._borderElementsReusePool;
			}
		}
		#endregion // BorderElementsReusePool

		#region ChildLayoutProviders

		/// <summary>
		/// Lazily created; lookups use the ILayoutBlock instances as keys, so a block must be the
		/// same key on each pass for its child provider to be reused.
		/// </summary>
		private Dictionary<ILayoutBlock, LayoutProvider> ChildLayoutProviders
		{
			get
			{
				if (this._childLayoutProviders == null)
					this._childLayoutProviders = new Dictionary<ILayoutBlock, LayoutProvider>(5);

				return this._childLayoutProviders;
			}
		}
		#endregion // ChildLayoutProviders

		#region ContainingAdornmentLayer

		/// <summary>
		/// Retrieves the ultimate parent layout provider's AdornmentLayer and caches it in a local variable.
		/// (that is, the layer used by the top-most LayoutProvider)
		/// </summary>
		private ContentAdornmentLayerBase ContainingAdornmentLayer
		{
			// For a root provider this is its own host cast to ContentAdornmentLayerBase; for a
			// child it is the top-most provider's host. The value is cached, and it is null when
			// that host is not a ContentAdornmentLayerBase.
			get
			{
				if (this._containingAdornmentLayer == null)
				{
					this._containingAdornmentLayer = this.UltimateParentLayoutProvider.ContentElementHost as ContentAdornmentLayerBase;
				}

				return this._containingAdornmentLayer;
			}
		}
		#endregion // ContainingAdornmentLayer

		#region ContainingAdornmentLayerTransform

		private GeneralTransform ContainingAdornmentLayerTransform
		{
			// Built once, from ContainingAdornmentLayer to this provider's host; for a root
			// provider both ends are the same element. All of the Transform…ToLocalCoordinates
			// helpers go through it.
			get
			{
				if (this._containingAdornmentLayerTransform == null)
				{
					this._containingAdornmentLayerTransform = this.ContainingAdornmentLayer.TransformToVisual(this.ContentElementHost as UIElement);
				}

				return this._containingAdornmentLayerTransform;
			}
		}
		#endregion // ContainingAdornmentLayerTransform

		#region IsInUse

		/// <summary>
		/// Cleared on every child at the start of the parent's measure pass and set again by
		/// ProcessBlock when the child's block is still reached; children still false afterwards
		/// get disposed.
		/// </summary>
		private Boolean IsInUse { get; set; }
		#endregion // IsInUse

		#region IsPrimaryLayoutProvider

		/// <summary>
		/// Only the root provider on the middle layout plane updates scroll bar ranges at the end
		/// of a measure pass.
		/// </summary>
		private Boolean IsPrimaryLayoutProvider
		{
			get { return this.IsRootLayoutProvider && this.LayoutPlane == LayoutPlane.Middle; }
		}
		#endregion // IsPrimaryLayoutProvider

		#region LastLayoutViewportRect

		/// <summary>
		/// Viewport used by the previous measure pass; it is reused while a resize is in progress
		/// so layout does not follow every intermediate size.
		/// </summary>
		private Rect LastLayoutViewportRect { get; set; }
		#endregion // LastLayoutViewportRect

		#region LayoutBlockHighlightElements

		private List<Rectangle> LayoutBlockHighlightElements
		{
			get
			{
				if (this._layoutBlockHighlightElements == null)
					this._layoutBlockHighlightElements = new List<Rectangle>(10);

				return this._layoutBlockHighlightElements;
			}
		}
		#endregion // LayoutBlockHighlightElements

		#region ParentLayoutProvider

		private LayoutProvider ParentLayoutProvider { get; set; }
		#endregion // ParentLayoutProvider

		#region TransparentBrush

		private static Brush TransparentBrush
		{
			get
			{
				if (s_transparentBrush == null)
					s_transparentBrush = Brushes.Transparent;

				return s_transparentBrush;
			}
		}
		#endregion // TransparentBrush

		#region UltimateParentLayoutProvider

		/// <summary>
		/// Gets the the topmost (possibly grandparent) LayoutProvider.
		/// </summary>
		private LayoutProvider UltimateParentLayoutProvider
		{
			// Example: a provider nested two levels deep calls its parent's
			// GetUltimateParentLayoutProvider, which recurses until a provider with no parent
			// returns itself; the result is then cached.
			get
			{
				if (this._ultimateParentLayoutProvider == null)
				{
					if (this.ParentLayoutProvider == null)
						this._ultimateParentLayoutProvider = this;
					else
						this._ultimateParentLayoutProvider = this.ParentLayoutProvider.GetUltimateParentLayoutProvider();
				}

				return this._ultimateParentLayoutProvider;
			}
		}
		#endregion // UltimateParentLayoutProvider

		#endregion // Private Properies

		#endregion // Properties

		#region Methods

		#region Public Methods

		#region AddVisibleLinesToList

		/// <summary>
		/// Adds the visible lines of this instance (and its child layout providers) to a list.
		/// </summary>
		/// <param name="list">The list to which to add visible lines.</param>
		internal void AddVisibleLinesToList(List<LineElementProxy> list)
		{
			// Depth-first: this provider's lines come first, in Y order, followed by each child's
			// lines in dictionary enumeration order, so the combined list is not sorted by Y as a
			// whole.
			list.AddRange(this.VisibleLines);

			foreach (var childLayoutProvider in this.ChildLayoutProviders.Values)
			{
				childLayoutProvider.AddVisibleLinesToList(list);
			}
		}
		#endregion // AddVisibleLinesToList

		#endregion //Public Methods

		#region Internal Methods

		#region ArrangeContentElements
		/// <summary>
		/// Arrange pass for the host. Each visual from GetLineVisuals is placed according to its
		/// kind, mostly by arranging it at the origin at its desired size and then moving it
		/// through its TranslateTransform rather than through the arrange rectangle. The casts to
		/// TranslateTransform depend on those transforms having been created as TranslateTransform,
		/// as ProcessBlock does for clipping hosts. The final size is returned unchanged.
		/// </summary>
		internal Size ArrangeContentElements(Size finalSize)
		{
			var documentView = this.DocumentView;
			// For a child host this converts text-area offsets into offsets from the clipped
			// block's visible top; for a root host it is zero.
			var offsetYContainerAdjustment = this.GetContentElementHostOffsetYAdjustment();

			foreach (Visual child in this.ContentElementHost.GetLineVisuals())
			{
				if (child is DocumentViewLineVisual)
				{
					var childAsLineVisual = child as DocumentViewLineVisual;

					// Only position the line if the transform isn't frozen, in which case it won't be moving anyway.
					if (((TranslateTransform)childAsLineVisual.Transform).IsFrozen == false)
					{
						// Lines keep text-area offsets. Subtracting the host adjustment moves them
						// into this host's local space: a line at Y 340 inside a block whose
						// adjustment is 300 lands at 40.
						var lineElementProxy = childAsLineVisual.LineElementProxy;
						((TranslateTransform)childAsLineVisual.Transform).X = lineElementProxy.TextAreaOffsetX;
						((TranslateTransform)childAsLineVisual.Transform).Y = lineElementProxy.TextAreaOffsetY - offsetYContainerAdjustment;
					}
				}
				else if (child is ContentElementClippingHost)
				{
					// Clipping hosts are arranged at the origin at their measured size and
					// positioned through their render transform, with the block's overall offset
					// converted into this host's coordinates by the adornment layer transform.
					var childAsHost = child as ContentElementClippingHost;
					childAsHost.Arrange(new Rect(0, 0, childAsHost.DesiredSize.Width, childAsHost.DesiredSize.Height));
					((TranslateTransform)childAsHost.RenderTransform).X = this.TransformOverallOffsetXToLocalCoordinates(childAsHost.LayoutBlock.OverallOffsetX.LogicalPixels);
					((TranslateTransform)childAsHost.RenderTransform).Y = this.TransformOverallOffsetYToLocalCoordinates(childAsHost.LayoutBlock.OverallOffsetY.LogicalPixels);
				}
				else if (LayoutProvider.GetSpecialElementType(child) == SpecialElementType.ImageOuterContainer)
				{
					this.ArrangeImageOuterContainer(child as UIElement, offsetYContainerAdjustment);
				}
				else if (LayoutProvider.GetSpecialElementType(child) == SpecialElementType.UnderlineStrikethrough)
				{
					Shape underlineStrikethroughChild = child as Shape;
					// The Tag links the shape to its line and to the run inside that line. X is
					// the line's offset plus the run's offset, Y is the line's top, and a shape
					// without such a tag keeps its current transform.
					underlineStrikethroughChild.Arrange(new Rect(0, 0, underlineStrikethroughChild.DesiredSize.Width, underlineStrikethroughChild.DesiredSize.Height));

					var tag = underlineStrikethroughChild.Tag as Tuple<LineElementProxy, LineElementProxy.LineContentProxy>;
					if (tag != null)
					{
						((TranslateTransform)underlineStrikethroughChild.RenderTransform).X = tag.Item1.TextAreaOffsetX + tag.Item2.OffsetX;
						((TranslateTransform)underlineStrikethroughChild.RenderTransform).Y = tag.Item1.TextAreaOffsetY - offsetYContainerAdjustment;
					}
				}
				else if (child is BorderRenderingSurface)
				{
					UIElement borderRenderingSurface = child as UIElement;
					// Border surfaces and all remaining elements are arranged at the origin at
					// their desired size; any position comes from their own render transforms.
					borderRenderingSurface.Arrange(new Rect(0, 0, borderRenderingSurface.DesiredSize.Width, borderRenderingSurface.DesiredSize.Height));
				}
				else
				{
					UIElement childAsUIElement = child as UIElement;
					childAsUIElement.Arrange(new Rect(0, 0, childAsUIElement.DesiredSize.Width, childAsUIElement.DesiredSize.Height));
				}
			}

			return finalSize;
		}
		#endregion // ArrangeContentElements

		#region CreateAndMeasureContentElements

		/// <summary>
		/// Measure pass. Old highlights, rectangle borders and proxies are dropped and children are
		/// marked as not in use before any block is processed. Lines are generated only after every
		/// block has filled the line list, and border proxies are merged only after every side has
		/// been recorded. Children are disposed only after the walk has marked the ones still in
		/// use. The available size is returned, except that an infinite or NaN height is replaced
		/// by the layout manager's total layout height.
		/// </summary>
		internal Size CreateAndMeasureContentElements(Size availableSize)
		{
			// Manage lines
			var documentView = this.DocumentView;
			var layoutManager = documentView.LayoutManager;

			
			// Recreate layout-block element list & layout providers
			this.ClearLayoutBlockHighlightElements();
			// Only Rectangle borders are removed here; any other border element stays in
			// BorderElements and is re-appended to the host further down.
			this.RemoveRectangleBorderElements();
			this.BorderElementProxysVertical.Clear();
			this.BorderElementProxysHorizontal.Clear();
			this.UnderlineStrikethroughElementProxys.Clear();
			
			// Every child starts the pass as not in use; ProcessBlock sets the flag again for each
			// clipped block it still reaches.
			foreach (var childLayoutProvider in this.ChildLayoutProviders.Values)
				childLayoutProvider.IsInUse = false;

			// Each entry pairs a line with its block and the background shading behind it;
			// ProcessBlock appends entries in walk order.
			var lines = new List<System.Tuple<ILayoutBlock, IRichTextLine, Shading>>(30);

			if (this.IsRootLayoutProvider)
			{
				// If size has not been set yet, then layout would be performed with sizes of 0.  Don't start the timer in this case
				if (this.LastMeasureSize.Width != 0 && this.LastMeasureSize.Height != 0 && this.LastMeasureSize != availableSize)
				{
					// For example, going from 800x600 to 820x600 starts the timer, while the first
					// measure (0x0 stored) and a repeat of the same size do not.
					documentView.ResizeTimer.Start();					
				}
				// In web layout the target width is the narrowest text area width across all views
				// of this editor; it is left unchanged while a resize is in progress.
				if (!documentView.IsResizeOperationInProgress && documentView.LayoutStyle == RichDocumentViewLayoutStyle.WebLayout)
				{
					var webLayoutManager = (WebLayoutManager)layoutManager;
					webLayoutManager.LayoutTargetWidth = this.RichTextEditor.GetSmallestTextAreaWidthInAllViews(documentView, availableSize.Width);
				}

				// The structure is validated before GetBlocksInViewPort is queried, so blocks come
				// from the current structure.
				layoutManager.ValidateStructure();
			}

			Rect viewPortRect;

			if (this.IsRootLayoutProvider)
			{
				// During a resize the previous viewport is reused, so the blocks and lines already
				// generated stay where they are.
				if (documentView.IsResizeOperationInProgress)
					viewPortRect = this.LastLayoutViewportRect;
				else
				{					
					// For the root-level content-element-host, we pass in coordinates that will tell layout manager (the last three crucial params) what is visible.  This allows layout manager to "skip" layout of blocks that are not visible.
					// In contrast, for child content-element-hosts (say, for text boxes or tables) we want all of the content to be layed out; else we might run into horizontal-we issues with text boxes that grow/shrink based on their content height.
					viewPortRect = new Rect(0, documentView.VerticalViewOffset, availableSize.Width, availableSize.Height);
				}

				var blocksInViewPort = layoutManager.GetBlocksInViewPort(viewPortRect, layoutPlane: this.LayoutPlane);
				foreach (var layoutBlock in blocksInViewPort)
					this.ProcessBlock(layoutBlock, viewPortRect, lines);
			}
			else
			{
				// Child providers use the whole block rectangle as their viewport, so every child
				// block of the clipped block is processed, not only the visible ones.
				viewPortRect = this.AssociatedLayoutBlock.OverallRect.Value;
				var childBlocks = this.AssociatedLayoutBlock.GetChildBlocksInViewPort(viewPortRect);
				foreach (var childLayoutBlock in childBlocks)
					this.ProcessBlock(childLayoutBlock, viewPortRect, lines);
			}

			var visibleLines = new List<LineElementProxy>(this._visibleLines.Count);

			// The generator creates or reuses line visuals in the host for the collected lines and
			// fills visibleLines; it is disposed as soon as generation is done.
			using (var lineElementGenerator = new LineElementGenerator(documentView, lines, visibleLines, this.ContentElementHost))
				lineElementGenerator.GenerateElements(viewPortRect, this._forceLineContentRebuildOnNextLayoutPass);
			
			this._forceLineContentRebuildOnNextLayoutPass = false;

			// The collection is cleared and refilled between BeginUpdate and EndUpdate, after
			// sorting by the Y offset each line had when it was generated.
			this._visibleLines.BeginUpdate();
			this._visibleLines.Clear();

			visibleLines.Sort(new LineOffsetYComparer());
			this._visibleLines.AddRange(visibleLines);
			
			this._visibleLines.EndUpdate();

			List<Rectangle> layoutBlockHighlightElements = this.LayoutBlockHighlightElements;
			// Inserting at index 0 from last to first keeps the list order at the front of the
			// host: for [A, B, C], C goes in, then B before it, then A, giving A, B, C ahead of
			// all other children, so shading precedes lines and borders in child order.
			for (int i = layoutBlockHighlightElements.Count - 1; i >= 0; i--)
			{
				Rectangle highlightElement = layoutBlockHighlightElements[i];
				this.ContentElementHost.InsertChild(0, highlightElement);
				highlightElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
			}

			this.CombineBorderElementProxysIfPossible();

			// We dont need to recreate the border elements each time.  Instead, add/remove from the element tree as necessary.
			foreach (var borderElement in this.BorderElements)
			{
				if (GetIsBorderElementNewlyRealized(borderElement))
				{
					// A new element is appended and its flag is cleared, so later passes treat it
					// as already realized.
					this.ContentElementHost.AddChild(borderElement);
					SetIsBorderElementNewlyRealized(borderElement, false);
				}
				else
				{
					// Re-add this border element so it will render after the background border element.
					this.ContentElementHost.RemoveChild(borderElement);
					this.ContentElementHost.AddChild(borderElement);
				}
				// Measured with unlimited space, because these elements take their size from the
				// Width and Height set when they were created.
				borderElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
			}

			// Collected into a separate list first, because RemoveUnusedChildLayoutProviders
			// removes entries from ChildLayoutProviders, which cannot change while its values are
			// being enumerated.
			List<LayoutProvider> unusedLayoutProviders = new List<LayoutProvider>(this.ChildLayoutProviders.Count);
			foreach (LayoutProvider childLayoutProvider in this.ChildLayoutProviders.Values)
			{
				if (childLayoutProvider.IsInUse == false)
					unusedLayoutProviders.Add(childLayoutProvider);
			}

			this.RemoveUnusedChildLayoutProviders(unusedLayoutProviders);

			if (this.IsPrimaryLayoutProvider)
				documentView.ScrollManager.UpdateScrollBarRanges();

			// Saved for the next pass: the viewport is reused during resizes, and the size drives
			// the resize-timer check.
			this.LastLayoutViewportRect = viewPortRect;
			this.LastMeasureSize = availableSize;

			// Don't return an infinite height; use the layout height instead.
			if (Double.IsNaN(availableSize.Height) || Double.IsPositiveInfinity(availableSize.Height))
			{
				// Example: a host measured with infinite height when the layout height is 1200
				// reports (width, 1200).
				availableSize = new Size(availableSize.Width, layoutManager.LayoutHeight);
			}

			return availableSize;
		}
		#endregion //CreateAndMeasureContentElements

		#region ForceLineContentRebuildOnNextLayoutPass

		/// <summary>
		/// Forces line content to be rebuilt on next layout pass.  This still will not cause the line to be regenerated from the DataModel.  It just allows the style to be refreshed if needed.
		/// </summary>
		internal void ForceLineContentRebuildOnNextLayoutPass()
		{
			this._forceLineContentRebuildOnNextLayoutPass = true;
		}
		#endregion // ForceLineContentRebuildOnNextLayoutPass

		#endregion //Internal Methods

		#region Private Methods

		#region ArrangeImageOuterContainer

		/// <summary>
		/// Places an image container. It is arranged at the origin, then moved through its render
		/// transform to the line's text-area position plus the run's offset, minus the host's Y
		/// adjustment. If the Tag is not the (line, run) tuple, the container is not moved.
		/// </summary>
		private void ArrangeImageOuterContainer(UIElement element, double offsetYContainerAdjustment)
		{
			FrameworkElement child = element as FrameworkElement;
			child.Arrange(new Rect(0, 0, child.DesiredSize.Width, child.DesiredSize.Height));

			var tag = child.Tag as Tuple<LineElementProxy, LineElementProxy.LineContentProxy>;
			if (tag != null)
			{
				double oldTransformX = tag.Item1.TextAreaOffsetX + tag.Item2.OffsetX;
				double oldTransformY = tag.Item1.TextAreaOffsetY + tag.Item2.OffsetY - offsetYContainerAdjustment;

				// We need to alter the transform matrix within the content element's RenderTransform.  The simplest and most straightforward approach is to create a new RenderTransform and link up the old one as a child transform, but this will lead to indefinite expansion of the RenderTransform tree with every layout pass.
				// So, instead, we will preserve the RenderTransform tree, while still altering the TranslationX and TranslationY values.

				TranslateTransform translateTransformMatch = null;

				// First, try to find or create a translate transform directly.
				var renderTransform = child.RenderTransform;

				// A missing transform is replaced by a new TranslateTransform, and a
				// TransformGroup without one gets one appended, so later passes find and update
				// that transform instead of adding another.
				if (renderTransform == null)
				{
					translateTransformMatch = new TranslateTransform { X = 0, Y = 0 };
					child.RenderTransform = translateTransformMatch;
				}
				else
				{
					if (renderTransform is TranslateTransform)
					{
						translateTransformMatch = renderTransform as TranslateTransform;
					}
					else if (renderTransform is TransformGroup)
					{
						var transformGroup = renderTransform as TransformGroup;

						// A transform group can only have one TranslateTransform, so we can bail-out early as soon as we find it.
						if (transformGroup != null)
						{
							foreach (var futureMatch in transformGroup.Children)
							{
								if (futureMatch is TranslateTransform)
								{
									translateTransformMatch = futureMatch as TranslateTransform;
									break;
								}
							}

							if (translateTransformMatch == null)
							{
								translateTransformMatch = new TranslateTransform { X = 0, Y = 0 };
								transformGroup.Children.Add(translateTransformMatch);
							}
						}
					}
				}

				// Adjust the translate transform offsets we found, or created.
				if (translateTransformMatch != null)
				{
					translateTransformMatch.X = oldTransformX;
					translateTransformMatch.Y = oldTransformY;

					return;
				}

				// If we got to here, we also want to handle MatrixTransforms to be good citizens.
				if (renderTransform is MatrixTransform)
				{
					// Keeps the scale, rotation and skew part (M11 to M22) and replaces only the
					// translation. Any other transform type reaches this point and is left
					// untouched.
					var oldMatrix = ((MatrixTransform)renderTransform).Matrix;
					var newMatrix = new Matrix(oldMatrix.M11, oldMatrix.M12, oldMatrix.M21, oldMatrix.M22, oldTransformX, oldTransformY);
					var newMatrixTransform = new MatrixTransform();
					newMatrixTransform.Matrix = newMatrix;
					child.RenderTransform = newMatrixTransform;
				}
			}
		}
		#endregion // ArrangeImageOuterContainer

		#region CanCreateBordersUsingRectangles

		/// <summary>
		/// Determines whether we can draw borders using rectangles, in which case we will create appropriately sized rectangles for each of the four sides.
		/// This approach is desirable when all borders are the same type and when there are multiple lines-per-border, because Infragistics k-core generates a unique WPF Path/StreamGeometry
		/// for each of the four border-sides.  If we can make four Rectangle elements instead, this results in less abstraction and faster drawing.
		/// If the assumptions we make below break, then please revert back to the WPF Path/StreamGeometry approach.
		/// </summary>
		/// <param name="borders">The complete collection of borders for a given block node.</param>
		/// <returns></returns>
		private Boolean CanCreateBordersUsingRectangles(BlockNodeBorders borders)
		{
			// Rectangles need all four sides to be present.
			if (borders.Left == null || borders.Top == null || borders.Right == null || borders.Bottom == null)
				return false;

			// Requires Left and Top to share one type and Right and Bottom another, each near
			// side's BottomRightComplement to match the opposite side's type, and that complement
			// to differ from the near side's own type. When any of these fails, CreateBorders
			// falls back to per-side proxies.
			if (
				borders.Left.BorderType == borders.Top.BorderType && borders.Right.BorderType == borders.Bottom.BorderType &&
				borders.Left.BottomRightComplement == borders.Right.BorderType && borders.Top.BottomRightComplement == borders.Bottom.BorderType &&
				borders.Left.BottomRightComplement != borders.Left.BorderType && borders.Top.BottomRightComplement != borders.Top.BorderType
				)
				return true;

			return false;
		}
		#endregion // CanCreateBordersUsingRectangles
		
		#region ClearBorderElements

		/// <summary>
		/// Removes every border element from the host and empties the list; Dispose calls it,
		/// whereas measure passes drop only the Rectangle borders.
		/// </summary>
		private void ClearBorderElements()
		{
			foreach (FrameworkElement createdBorder in this.BorderElements)
			{
				this.ContentElementHost.RemoveChild(createdBorder);
			}
			this.BorderElements.Clear();
		}
		#endregion // ClearBorderElements

		#region ClearLayoutBlockHighlightElements

		private void ClearLayoutBlockHighlightElements()
		{
			foreach (Rectangle createdHighlight in this.LayoutBlockHighlightElements)
			{
				this.ContentElementHost.RemoveChild(createdHighlight);
			}
			this.LayoutBlockHighlightElements.Clear();
		}
		#endregion // ClearLayoutBlockHighlightElements

		#region CombineBorderElementProxys

		/// <summary>
		/// Merges neighbours in a list already sorted by cross-axis offset and then start offset.
		/// Two neighbours merge when their color, thickness and cross-axis offset match and the
		/// next one starts between 0 and 2 units before the current one ends; the current proxy is
		/// stretched to the next one's end, and the next one is removed. The index does not advance
		/// after a merge, so one proxy can absorb a whole run of segments.
		/// </summary>
		private void CombineBorderElementProxys(List<BorderElementProxy> borderElementProxys, Boolean isVertical)
		{
			List<FrameworkElement> borderElements = this.BorderElements;
			IContentElementHost contentElementHost = this.ContentElementHost;

			int count = borderElementProxys.Count;

			int i = 0;
			while (true)
			{
				// If we are at the end of the list, then there is no possible element to combine with, so break out of the loop altogether.
				if (i >= count - 1)
					break;

				BorderElementProxy oldBorderElementProxy = borderElementProxys[i];
				BorderElementProxy newBorderElementProxy = borderElementProxys[i + 1];

				// If this does not match, we cannot combine, so we can just skip to the next loop iteration.
				if (oldBorderElementProxy.Color != newBorderElementProxy.Color || oldBorderElementProxy.StrokeThickness != newBorderElementProxy.StrokeThickness ||
					oldBorderElementProxy.OtherDimensionOffsetInTextAreaCoords != newBorderElementProxy.OtherDimensionOffsetInTextAreaCoords)
				{
					i++;
					continue;
				}

				// Example: current end 100, next start 99 and length 20 give a separation of 1, so
				// 19 is added and the merged end becomes 119, exactly where the next proxy ended.
				// A next start of 102 gives -2, and nothing is merged.
				double separation = oldBorderElementProxy.EndOffsetInTextAreaCoords - newBorderElementProxy.StartOffsetInTextAreaCoords;

				if (separation < 0.0 || separation > 2.0)
				{
					i++;
					continue;
				}

				double lengthToAdd = newBorderElementProxy.Length - separation;

				if (isVertical)
				{
					oldBorderElementProxy.Y2 += lengthToAdd;
					oldBorderElementProxy.EndOffsetInTextAreaCoords += lengthToAdd;
				}
				else
				{
					oldBorderElementProxy.X2 += lengthToAdd;
					oldBorderElementProxy.EndOffsetInTextAreaCoords += lengthToAdd;
				}

				borderElementProxys.RemoveAt(i + 1);
				// count is kept in step with the list so the end-of-list check stays correct after
				// the removal.
				count--;
			}
		}
		#endregion // CombineBorderElementProxys

		#region CombineBorderElementProxysIfPossible

		/// <summary>
		/// Sorting by cross-axis offset and then by start offset puts segments on the same line
		/// next to each other, which CombineBorderElementProxys depends on; both fields are
		/// replaced by the sorted copies.
		/// </summary>
		private void CombineBorderElementProxysIfPossible()
		{
			// Sort and combine the border proxys
			this._borderElementProxysVertical =
				this.BorderElementProxysVertical
					.OrderBy(p => p.OtherDimensionOffsetInTextAreaCoords)
					.ThenBy(p => p.StartOffsetInTextAreaCoords).ToList();

			this.CombineBorderElementProxys(this._borderElementProxysVertical, true);

			this._borderElementProxysHorizontal =
				this.BorderElementProxysHorizontal
					.OrderBy(p => p.OtherDimensionOffsetInTextAreaCoords)
					.ThenBy(p => p.StartOffsetInTextAreaCoords).ToList();

			this.CombineBorderElementProxys(this._borderElementProxysHorizontal, false);
		}
		#endregion // CombineBorderElementProxysIfPossible

		#region CreateBorders

		/// <summary>
		/// Converts the border rectangle from overall document coordinates into text-area
		/// coordinates by subtracting the vertical scroll offset. It then either builds nested
		/// rectangles or works out which corners need bevels and records line proxies for each of
		/// the four sides.
		/// </summary>
		private void CreateBorders(BlockNodeBorders borders, Rect borderRect)
		{
			var thisOffsets = new Rect(borderRect.Left, borderRect.Top - this.DocumentView.VerticalViewOffset, borderRect.Width, borderRect.Height);
			RichTextDocument document = this.DocumentView.Document;

			// If all of the borders are the same type and all of them is a one line border, then attempt to use rectangles instead of a Path/StreamGeometry to rended the borders.
			if (this.CanCreateBordersUsingRectangles(borders) && borders.Left.BorderType != RichTextBorderType.None)
				this.CreateBordersUsingRectangles(borders, thisOffsets, document);
			else
			{
				// A corner is beveled only when both sides meeting there exist and
				// ShouldBorderTypesBeBeveled accepts their pair of types.
				var bevelInfo = new BorderCornerBevelInfo(
					borders.Left != null && borders.Top != null && this.ShouldBorderTypesBeBeveled(borders.Left.BorderType, borders.Top.BorderType),
					borders.Right != null && borders.Top != null && this.ShouldBorderTypesBeBeveled(borders.Right.BorderType, borders.Top.BorderType),
					borders.Left != null && borders.Bottom != null && this.ShouldBorderTypesBeBeveled(borders.Left.BorderType, borders.Bottom.BorderType),
					borders.Right != null && borders.Bottom != null && this.ShouldBorderTypesBeBeveled(borders.Right.BorderType, borders.Bottom.BorderType));

				this.ProcessBorderSide(borders.Left, BorderSide.Left, thisOffsets, bevelInfo, borders, document);
				this.ProcessBorderSide(borders.Top, BorderSide.Top, thisOffsets, bevelInfo, borders, document);
				this.ProcessBorderSide(borders.Right, BorderSide.Right, thisOffsets, bevelInfo, borders, document);
				this.ProcessBorderSide(borders.Bottom, BorderSide.Bottom, thisOffsets, bevelInfo, borders, document);
			}
		}
		#endregion // CreateBorders

		#region CreateBordersUsingRectangles

		/// <summary>
		/// Draws one Rectangle per line of the compound border, moving inward each time. Thickness,
		/// spacing, dash pattern and colors all come from borders.Left. Each rectangle is marked as
		/// newly realized, so the measure pass adds it to the host.
		/// </summary>
		private void CreateBordersUsingRectangles(BlockNodeBorders borders, Rect borderRectInTextAreaCoordinates, RichTextDocument document)
		{
			DoubleCollection dashArray = null;
			double[] lineThickness = new double[0];
			double[] spaceBeforeLine = new double[0];
			ColorInfo[] lineColor = null;

			GetBorderLineMetricsAndColors(borders.Left, out lineThickness, out spaceBeforeLine, out dashArray, out lineColor);

			for (int i = 0; i < lineThickness.Length; i++)
			{
				// Fix the space-before-line value for this point/line.
				var spaceBeforeLineThicknessValue = spaceBeforeLine[i];

				// Example: rect (0, 0, 100, 50) with spacing 2 and thickness 1 produces a first
				// rectangle at (2, 2, 96, 46); the next line then starts from (3, 3, 94, 44)
				// before its own spacing is applied.
				OffsetRect(ref borderRectInTextAreaCoordinates, spaceBeforeLineThicknessValue, spaceBeforeLineThicknessValue);
				InflateRect(ref borderRectInTextAreaCoordinates, -spaceBeforeLineThicknessValue, -spaceBeforeLineThicknessValue);

				// Generate a rectangle for this line
				Rectangle newRectangle = new Rectangle();
				newRectangle.Width = borderRectInTextAreaCoordinates.Width;
				newRectangle.Height = borderRectInTextAreaCoordinates.Height;
				newRectangle.Fill = TransparentBrush;
				newRectangle.StrokeThickness = lineThickness[i];
				newRectangle.Stroke = XamRichTextEditor.GetBrushFromColorInfo(lineColor[i], document, AutomaticColorUsageType.Foreground, null, null);
				// Position comes only from this transform, because ArrangeContentElements arranges
				// such elements at the origin.
				newRectangle.RenderTransform = new TranslateTransform() { X = borderRectInTextAreaCoordinates.Left, Y = borderRectInTextAreaCoordinates.Top };
				newRectangle.UseLayoutRounding = true;

				if (dashArray != null)
					newRectangle.StrokeDashArray = dashArray;

				SetIsBorderElementNewlyRealized(newRectangle, true);
				this.BorderElements.Add(newRectangle);

				// Offset the rectangle for the start of the next line.
				double thickness = lineThickness[i];
				OffsetRect(ref borderRectInTextAreaCoordinates, thickness, thickness);
				InflateRect(ref borderRectInTextAreaCoordinates, -thickness, -thickness);
			}
		}
		#endregion // CreateBordersUsingRectangles

		#region CreateBorderElementProxy

		/// <summary>
		/// Builds a proxy whose endpoints are relative to the line's text-area offset. A vertical
		/// proxy runs along Y from the top indent to the height minus the bottom indent, with X
		/// taken from the indents; a horizontal proxy runs along X in the same way, with Y
		/// collapsed. Example: a top line on a 100-wide rectangle with indents of 3 at both ends
		/// runs from X 3 to 97.
		/// </summary>
		private BorderElementProxy CreateBorderElementProxy(double thickness, ColorInfo color, double textAreaOffsetX, double textAreaOffsetY, LineIndents lineIndents, Rect borderRectInTextAreaCoordinates, BorderSide borderSide, DoubleCollection dashArray, Boolean isVertical, Boolean isHorizontal, RichTextDocument document)
		{
			double x1DimLength = lineIndents.X1Indent;
			double x2DimLength = isVertical ? 0 : borderRectInTextAreaCoordinates.Width - lineIndents.X2Indent;
			double y1DimLength = lineIndents.Y1Indent;
			double y2DimLength = isHorizontal ? 0 : borderRectInTextAreaCoordinates.Height - lineIndents.Y2Indent;

			Brush brush = XamRichTextEditor.GetBrushFromColorInfo(color, document, AutomaticColorUsageType.Foreground, null, null);
			return new BorderElementProxy(x1DimLength, x2DimLength, y1DimLength, y2DimLength, thickness, color, brush, dashArray, textAreaOffsetX, textAreaOffsetY, isVertical);
		}
		#endregion // CreateBorderElementProxy

		#region GetBorderLineMetricsAndColors

		/// <summary>
		/// Converts the border's line extents and spacings to logical pixels, fetches per-line
		/// colors from the document root, and picks a dash pattern by border type; types not listed
		/// leave the dash array null and draw solid. Callers index the thickness, spacing and color
		/// arrays with one shared index, so each array needs at least as many entries as
		/// lineThickness.
		/// </summary>
		private void GetBorderLineMetricsAndColors(RichTextBorder border, out double[] lineThickness, out double[] spaceBeforeLine, out DoubleCollection dashArray, out ColorInfo[] lineColor)
		{
			dashArray = null;

			Extent[] lineSegmentExtents = border.LineSegmentExtents;
			int count = lineSegmentExtents.Length;
			lineThickness = new double[count];
			for (int i = 0; i < count; i++)
			{
				lineThickness[i] = lineSegmentExtents[i].LogicalPixels;
			}

			Extent[] lineSegmentSpacings = border.LineSegmentSpacings;
			count = lineSegmentSpacings.Length;
			spaceBeforeLine = new double[count];
			for (int i = 0; i < count; i++)
			{
				spaceBeforeLine[i] = lineSegmentSpacings[i].LogicalPixels;
			}
			
			lineColor = border.GetLineSegmentColors(this.DocumentView.Document.RootNode);

			// Dash values are multiples of the stroke thickness, as in all WPF dash arrays; a new
			// collection is created on each call.
			switch (border.BorderType)
			{
				case RichTextBorderType.Dotted:

					dashArray = new DoubleCollection();
					dashArray.Add(1);
					dashArray.Add(3);
					break;

				case RichTextBorderType.DashDotSegments:

					dashArray = new DoubleCollection();
					dashArray.Add(1);
					dashArray.Add(3);
					dashArray.Add(4);
					dashArray.Add(4);
					break;

				case RichTextBorderType.DashDotDotSegments:

					dashArray = new DoubleCollection();
					dashArray.Add(1);
					dashArray.Add(3);
					dashArray.Add(1);
					dashArray.Add(3);
					dashArray.Add(4);
					dashArray.Add(4);
					break;

				case RichTextBorderType.Dashed:

					dashArray = new DoubleCollection();
					dashArray.Add(4);
					dashArray.Add(6);
					break;

				case RichTextBorderType.DashDotLargeSegments:

					dashArray = new DoubleCollection();
					dashArray.Add(4);
					dashArray.Add(4);
					break;

				case RichTextBorderType.DashDotDotLargeSegments:

					dashArray = new DoubleCollection();
					dashArray.Add(4);
					dashArray.Add(2);
					dashArray.Add(1);
					dashArray.Add(2);
					break;
			}
		}
		#endregion // GetBorderLineMetricsAndColors

		#region GetBorderLineIndents

		/// <summary>
		/// Indents trim a side's line so it does not overlap neighbouring sides. Left and right
		/// lines are shortened vertically: by indentAmount at beveled corners, and otherwise by the
		/// full thickness of the top or bottom border. Top and bottom lines are shortened
		/// horizontally only at beveled corners and otherwise span the whole width.
		/// </summary>
		private LineIndents GetBorderLineIndents(BorderSide borderSide, BorderCornerBevelInfo bevelInfo, double indentAmount, BlockNodeBorders borders)
		{
			switch (borderSide)
			{
				case BorderSide.Left:
					return new LineIndents(
						0,
						0,
						bevelInfo.TopLeftCornerNeedsBevel ? indentAmount : (borders.Top != null ? borders.Top.BorderThickness.LogicalPixels : 0),
						bevelInfo.BottomLeftCornerNeedsBevel ? indentAmount : (borders.Bottom != null ? borders.Bottom.BorderThickness.LogicalPixels : 0)
						);
				case BorderSide.Top:
					return new LineIndents(
						bevelInfo.TopLeftCornerNeedsBevel ? indentAmount : 0,
						bevelInfo.TopRightCornerNeedsBevel ? indentAmount : 0,
						0,
						0
						);
				case BorderSide.Right:
					return new LineIndents(
						0,
						0,
						bevelInfo.TopRightCornerNeedsBevel ? indentAmount : (borders.Top != null ? borders.Top.BorderThickness.LogicalPixels : 0),
						bevelInfo.BottomRightCornerNeedsBevel ? indentAmount : (borders.Bottom != null ? borders.Bottom.BorderThickness.LogicalPixels : 0)
						);
				
				case BorderSide.Bottom:
					return new LineIndents(
						bevelInfo.BottomLeftCornerNeedsBevel ? indentAmount : 0,
						bevelInfo.BottomRightCornerNeedsBevel ? indentAmount : 0,
						0,
						0);

			}

			// Fallback with no indents for a value outside the four sides.
			return new LineIndents(0, 0, 0, 0);
		}
		#endregion // GetBorderLineIndents

		#region GetContentElementHostOffsetXAdjustment

		/// <summary>
		/// For a child host, this is the clipped block's overall X offset, used to move shading
		/// from document coordinates into host coordinates; it is zero for a root host.
		/// </summary>
		private double GetContentElementHostOffsetXAdjustment()
		{
			var host = this.ContentElementHost as ContentElementClippingHost;

			if (host != null)
			{
				return host.LayoutBlock.OverallOffsetX.LogicalPixels;
			}

			return 0;
		}
		#endregion // GetContentElementHostOffsetXAdjustment

		#region GetContentElementHostOffsetYAdjustment

		/// <summary>
		/// Example: a clipped block whose OverallOffsetY is 500, with the view scrolled to 200,
		/// gives 300; a line at text-area Y 340 then sits at 40 inside that host.
		/// </summary>
		private double GetContentElementHostOffsetYAdjustment()
		{
			var host = this.ContentElementHost as ContentElementClippingHost;

			if (host != null)
			{
				return host.LayoutBlock.OverallOffsetY.LogicalPixels - this.DocumentView.VerticalViewOffset;
			}
			
			return 0;
		}
		#endregion // GetContentElementHostOffsetYAdjustment

		#region GetUltimateParentLayoutProvider

		/// <summary>
		/// Recursive walk up the parent chain; the cached UltimateParentLayoutProvider getter calls
		/// it once.
		/// </summary>
		private LayoutProvider GetUltimateParentLayoutProvider()
		{
			if (this.ParentLayoutProvider == null)
				return this;

			return this.ParentLayoutProvider.GetUltimateParentLayoutProvider();
		}
		#endregion // GetUltimateParentLayoutProvider

		#region InflateRect

		/// <summary>
		/// Grows each dimension by twice the amount while keeping X and Y. Paired with OffsetRect
		/// by the same value, it shrinks or grows the rectangle around its center; negative amounts
		/// shrink it.
		/// </summary>
		private void InflateRect(ref Rect rect, double width, double height)
		{
			rect = new Rect(rect.X, rect.Y, rect.Width + 2 * width, rect.Height + 2 * height);
		}
		#endregion // InflateRect

		#region OffsetRect

		private void OffsetRect(ref Rect rect, double x, double y)
		{
			rect = new Rect(rect.X + x, rect.Y + y, rect.Width, rect.Height);
		}
		#endregion // OffsetRect

		#region ProcessBorderSide

		/// <summary>
		/// Records one proxy per line of a compound border on one side. Left and top lines start at
		/// the rectangle's left or top edge and move inward with growing offsets. Right and bottom
		/// lines start at the right or bottom edge and move inward with shrinking offsets, after
		/// their thickness and color arrays are reversed. normalizedThicknessUsedSoFar feeds the
		/// bevel indent, so inner lines are shortened further at beveled corners.
		/// </summary>
		private void ProcessBorderSide(
			RichTextBorder border,
			BorderSide borderSide,
			Rect borderRectInTextAreaCoordinates,
			BorderCornerBevelInfo bevelInfo,
			BlockNodeBorders borders,
			RichTextDocument document)
		{
			// A missing side or a None border produces no proxies.
			if (border == null || border.BorderType == RichTextBorderType.None)
				return;

			Boolean isVertical = (borderSide == BorderSide.Left || borderSide == BorderSide.Right);
			Boolean isHorizontal = (borderSide == BorderSide.Top || borderSide == BorderSide.Bottom);

			double textAreaOffsetX = borderSide == BorderSide.Right ? borderRectInTextAreaCoordinates.Right : borderRectInTextAreaCoordinates.Left;
			double textAreaOffsetY = borderSide == BorderSide.Bottom ? borderRectInTextAreaCoordinates.Bottom : borderRectInTextAreaCoordinates.Top;

			DoubleCollection dashArray = null;
			double[] lineThickness = new double[0];
			double[] spaceBeforeLine = new double[0];
			ColorInfo[] lineColor = null;
			
			GetBorderLineMetricsAndColors(border, out lineThickness, out spaceBeforeLine, out dashArray, out lineColor);

			// For the bottom and right side, we actually have to draw in reverse order to ensure that space-before is measured correctly.
			if (borderSide == BorderSide.Right || borderSide == BorderSide.Bottom)
			{
				Array.Reverse(lineThickness);
				Array.Reverse(lineColor);
			}

			double normalizedThicknessUsedSoFar = 0;
			for (int i = 0; i < lineThickness.Length; i++)
			{
				// Fix the space-before-line value for this point/line.
				var spaceBeforeLineThicknessValue = spaceBeforeLine[i];

				// Track the amount of thickness that has actually been rendered, so the spaceBeforeLine values can be muliplied by it.
				normalizedThicknessUsedSoFar += spaceBeforeLineThicknessValue;

				// Example: a left side at X 10 with spacings [0, 2] and thicknesses [1, 1] gives a
				// first proxy at 10 with indent 0 and a second at 13 with indent 3. A right side
				// at X 100 with the same values gives proxies at 99 and 96.
				double normalizedthickness = (borderSide == BorderSide.Bottom || borderSide == BorderSide.Right) ? spaceBeforeLineThicknessValue * -1 : spaceBeforeLineThicknessValue;

				// Adjust text-area offsets by the space-before-line value.
				if (isVertical)
					textAreaOffsetX += normalizedthickness;
				else
					textAreaOffsetY += normalizedthickness;

				// Fix the thickness value
				var thickness = (borderSide == BorderSide.Bottom || borderSide == BorderSide.Right) ? lineThickness[i] * -1 : lineThickness[i];

				// For right and bottom, the thickness is subtracted before the proxy is made, so
				// the offset lands on the line's smaller-coordinate edge; for left and top it is
				// added afterwards, which gives the same edge.
				if (borderSide == BorderSide.Bottom || borderSide == BorderSide.Right)
				{
					if (isVertical)
						textAreaOffsetX += thickness;
					else
						textAreaOffsetY += thickness;
				}

				// Create a border element proxy
				BorderElementProxy borderElementProxy = CreateBorderElementProxy(
					lineThickness[i], lineColor[i], textAreaOffsetX, textAreaOffsetY,
					this.GetBorderLineIndents(borderSide, bevelInfo, normalizedThicknessUsedSoFar, borders), borderRectInTextAreaCoordinates,
					borderSide, dashArray, isVertical, isHorizontal, document);

				if (isVertical)
					this.BorderElementProxysVertical.Add(borderElementProxy);
				else
					this.BorderElementProxysHorizontal.Add(borderElementProxy);

				if (borderSide == BorderSide.Left || borderSide == BorderSide.Top)
				{
					if (isVertical)
						textAreaOffsetX += thickness;
					else
						textAreaOffsetY += thickness;
				}

				// Add the line thickness after creating the border proxy for this line.
				normalizedThicknessUsedSoFar += lineThickness[i];
			}
		}
		#endregion // ProcessBorderSide		

		#region ProcessBlock

		/// <summary>
		/// Handles one block and recurses into its children. A content-clipped block gets a child
		/// LayoutProvider and clipping host, created the first time the block is seen and reused by
		/// block key afterwards; the host is sized and clipped to the block and measured right
		/// away. Any other block contributes borders, a shading rectangle and its lines to the
		/// caller's list, then recurses into its child blocks in view.
		/// </summary>
		private void ProcessBlock(
			ILayoutBlock layoutBlock,
			Rect viewPortRect, 
			List<System.Tuple<ILayoutBlock, IRichTextLine, Shading>> lines)
		{
			Rect borderRect = layoutBlock.OverallRect.Value;

			if (layoutBlock.IsContentClipped)
			{
				Dictionary<ILayoutBlock, LayoutProvider> childLayoutProviders = this.ChildLayoutProviders;

				LayoutProvider childLayoutProvider = null;

				// TryGetValue leaves childLayoutProvider null for a block seen for the first time.
				childLayoutProviders.TryGetValue(layoutBlock, out childLayoutProvider);

				if (childLayoutProvider == null)
				{
					// Clipper
					var newHost = new ContentElementClippingHost(layoutBlock);
					// ArrangeContentElements casts this host's RenderTransform to
					// TranslateTransform in order to position it, so the transform has to be of
					// that type.
					newHost.RenderTransform = new TranslateTransform() { X = 0, Y = 0 };

					// Layout Provider
					childLayoutProvider = new LayoutProvider(this.DocumentView, newHost, this.LayoutPlane, layoutBlock, this);
					// The host is created first because the provider's constructor needs it;
					// Initialize then receives the finished provider.
					newHost.Initialize(childLayoutProvider);

					childLayoutProviders.Add(layoutBlock, childLayoutProvider);					

					this.ContentElementHost.AddChild(newHost);
				}

				// Create elements
				childLayoutProvider.IsInUse = true;

				var childElementHost = childLayoutProvider.ContentElementHost as FrameworkElement;

				// Width and height follow the block on every pass, so a block that grows or
				// shrinks resizes its host.
				childElementHost.Width = borderRect.Width;
				childElementHost.Height = borderRect.Height;

				var viewPortClip = new RectangleGeometry();
				viewPortClip.Rect = new Rect(0, 0, borderRect.Width, borderRect.Height);
				childElementHost.Clip = viewPortClip;

				// InvalidateMeasure forces a new measure even when the size is unchanged, since
				// WPF skips Measure on an element whose measure is still valid for the same
				// constraint.
				childElementHost.InvalidateMeasure();
				childElementHost.Measure(new Size(borderRect.Width, borderRect.Height));				
			}
			else
			{
				// Uses the block's horizontal extent and the viewport's vertical extent, so lines
				// and child blocks are chosen by what is visible vertically.
				Rect childBlockBorderRect = new Rect(borderRect.Left, viewPortRect.Top, borderRect.Width, viewPortRect.Height);

				// Create the element(s) for the decorator (aka borders).
				if (layoutBlock.Borders != null)
				{
					// Borders are built only when the block also reports a border rectangle.
					if (layoutBlock.BorderRect != null)
						this.CreateBorders(layoutBlock.Borders, layoutBlock.BorderRect.Value);
				}

				// Create element(s) for shading
				if (layoutBlock.Shading != null)
				{
					Rect? shadingRect = layoutBlock.ShadingRect;
					if (shadingRect != null)
					{
						
						var newShadingRectangle = new Rectangle();

						newShadingRectangle.Fill = XamRichTextEditor.GetBrushFromColorInfo(layoutBlock.Shading.Value.Background, this.DocumentView.Document, AutomaticColorUsageType.Background, null, null);

						newShadingRectangle.Width = shadingRect.Value.Width;
						newShadingRectangle.Height = shadingRect.Value.Height;
						// Shading starts in overall document coordinates. Subtracting the scroll
						// offset gives text-area coordinates, and subtracting the host adjustments
						// moves the rectangle into a child host's space: Y 520 with a scroll of
						// 200, inside a block with an adjustment of 300, lands at 20.
						newShadingRectangle.RenderTransform = new TranslateTransform() { X = shadingRect.Value.X - GetContentElementHostOffsetXAdjustment(), Y = shadingRect.Value.Y - this.DocumentView.VerticalViewOffset - GetContentElementHostOffsetYAdjustment()};
						SetSpecialElementType(newShadingRectangle, LayoutProvider.SpecialElementType.LayoutBlockHighlight);

						this.LayoutBlockHighlightElements.Add(newShadingRectangle);
					}
				}

				// Prepare the lineElementGenerator
				if (layoutBlock.LineCount > 0)
				{
					// Add the lines to the element host
					Shading backgroundShading = AutomaticForegroundColorUtilities.GetBackgroundShading(this.DocumentView.Document.RootNode, layoutBlock);

					foreach (var richTextLine in layoutBlock.GetLines(childBlockBorderRect))
					{
						lines.Add(new Tuple<ILayoutBlock, IRichTextLine, Shading>(layoutBlock, richTextLine, backgroundShading));
					}
				}

				// Process the children.
				if (layoutBlock.HasChildBlocks)
				{
					// Child blocks are filtered by the same vertically limited rectangle and
					// receive it as their viewport.
					var childBlocks = layoutBlock.GetChildBlocksInViewPort(childBlockBorderRect);
					foreach (var childLayoutBlock in childBlocks)
						this.ProcessBlock(childLayoutBlock, childBlockBorderRect, lines);
				}
			}
		}
		#endregion // ProcessBlock

		#region RemoveRectangleBorderElements

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries still to be visited; border elements
		/// that are not Rectangles stay.
		/// </summary>
		private void RemoveRectangleBorderElements()
		{
			for (int i = this.BorderElements.Count - 1; i >= 0; i--)
			{
				var borderElement = this.BorderElements[i];

				if (borderElement is Rectangle)
				{
					this.BorderElements.RemoveAt(i);
					this.ContentElementHost.RemoveChild(borderElement);
				}
			}
		}
		#endregion // RemoveRectangleBorderElements

		#region RemoveUnusedChildLayoutProviders

		/// <summary>
		/// Removes each provider from the dictionary by its block, detaches its host from this host
		/// and disposes it; disposing a provider runs the same removal on its own children, so the
		/// whole subtree is torn down.
		/// </summary>
		private void RemoveUnusedChildLayoutProviders(List<LayoutProvider> unusedLayoutProviders)
		{
			foreach (LayoutProvider layoutProvider in unusedLayoutProviders)
			{
				this.ChildLayoutProviders.Remove(layoutProvider.AssociatedLayoutBlock);
				this.ContentElementHost.RemoveChild(layoutProvider.ContentElementHost as DependencyObject);
				layoutProvider.Dispose();
			}
		}
		#endregion // RemoveUnusedChildLayoutProviders

		#region ShouldBorderTypesBeBeveled

		/// <summary>
		/// Decides whether two sides meeting at a corner are beveled. Each thin-thick or thick-thin
		/// type pairs with itself or its mirror with the same gap size, TripleDash pairs with
		/// ThinThickThinSmallGap, and every other type pairs only with itself. For example, Dotted
		/// meeting Dotted is beveled, while Dotted meeting Dashed is not.
		/// </summary>
		private Boolean ShouldBorderTypesBeBeveled(RichTextBorderType borderType1, RichTextBorderType borderType2)
		{
			switch (borderType1)
			{
				case RichTextBorderType.ThinThickSmallGap:

					return borderType2 == RichTextBorderType.ThinThickSmallGap || borderType2 == RichTextBorderType.ThickThinSmallGap;

				case RichTextBorderType.ThinThickMediumGap:

					return borderType2 == RichTextBorderType.ThinThickMediumGap || borderType2 == RichTextBorderType.ThickThinMediumGap;

				case RichTextBorderType.ThinThickLargeGap:

					return borderType2 == RichTextBorderType.ThinThickLargeGap || borderType2 == RichTextBorderType.ThickThinLargeGap;

				case RichTextBorderType.ThickThinSmallGap:

					return borderType2 == RichTextBorderType.ThickThinSmallGap || borderType2 == RichTextBorderType.ThinThickSmallGap;

				case RichTextBorderType.ThickThinMediumGap:

					return borderType2 == RichTextBorderType.ThickThinMediumGap || borderType2 == RichTextBorderType.ThinThickMediumGap;

				case RichTextBorderType.ThickThinLargeGap:

					return borderType2 == RichTextBorderType.ThickThinLargeGap || borderType2 == RichTextBorderType.ThinThickLargeGap;

				case RichTextBorderType.TripleDash:

					return borderType2 == RichTextBorderType.TripleDash || borderType2 == RichTextBorderType.ThinThickThinSmallGap;

				case RichTextBorderType.ThinThickThinSmallGap:

					return borderType2 == RichTextBorderType.ThinThickThinSmallGap || borderType2 == RichTextBorderType.TripleDash;

				default:

					return borderType1 == borderType2;
			}
		}
		#endregion // ShouldBorderTypesBeBeveled

		#region TransformOverallPointToLocalCoordinates

		private Point TransformOverallPointToLocalCoordinates(Point pointInOverallCoordinates)
		{
			return this.TransformTextAreaPointToLocalCoordinates(new Point(pointInOverallCoordinates.X, pointInOverallCoordinates.Y - this.DocumentView.VerticalViewOffset));
		}
		#endregion // TransformOverallPointToLocalCoordinates

		#region TransformTextAreaOffsetXToLocalCoordinates

		private double TransformTextAreaOffsetXToLocalCoordinates(double textAreaOffsetX)
		{
			return this.ContainingAdornmentLayerTransform.Transform(new Point(textAreaOffsetX, 0)).X;
		}
		#endregion // TransformTextAreaOffsetXToLocalCoordinates

		#region TransformTextAreaOffsetYToLocalCoordinates

		private double TransformTextAreaOffsetYToLocalCoordinates(double textAreaOffsetY)
		{
			return this.ContainingAdornmentLayerTransform.Transform(new Point(0, textAreaOffsetY)).Y;
		}
		#endregion // TransformTextAreaOffsetYToLocalCoordinates

		#region TransformOverallOffsetXToLocalCoordinates

		private double TransformOverallOffsetXToLocalCoordinates(double overallOffsetX)
		{
			return this.ContainingAdornmentLayerTransform.Transform(new Point(overallOffsetX, 0)).X;
		}
		#endregion // TransformOverallOffsetXToLocalCoordinates

		#region TransformOverallOffsetYToLocalCoordinates

		private double TransformOverallOffsetYToLocalCoordinates(double overallOffsetY)
		{
			// Overall Y is first turned into text-area Y by removing the scroll offset and then
			// mapped into this host; the X variant applies no scroll correction.
			return this.ContainingAdornmentLayerTransform.Transform(new Point(0, overallOffsetY - this.DocumentView.VerticalViewOffset)).Y;
		}
		#endregion // TransformOverallOffsetYToLocalCoordinates

		#region TransformTextAreaPointToLocalCoordinates

		private Point TransformTextAreaPointToLocalCoordinates(Point pointInTextAreaCoordinates)
		{		
			return this.ContainingAdornmentLayerTransform.Transform(pointInTextAreaCoordinates);
		}
		#endregion // TransformTextAreaPointToLocalCoordinates

		#endregion //Private Methods

		#endregion // Methods

		#region IDisposable Implementation

		/// <summary>
		/// Tears down everything this provider added: highlight and border elements, the visible
		/// line list and the host's children, then disposes every child provider, which recursively
		/// does the same for its own children.
		/// </summary>
		public void Dispose()
		{
			this.ClearLayoutBlockHighlightElements();
			this.ClearBorderElements();
			this._visibleLines.Clear();
			this.ContentElementHost.ClearChildren();
			this.RemoveUnusedChildLayoutProviders(this.ChildLayoutProviders.Values.ToList());
		}
		#endregion // IDisposable Implementation

		#region LineOffsetYComparer

		/// <summary>
		/// Compares the OffsetY of the line element proxies as they were produced by Layout Provider.
		/// </summary>
		private class LineOffsetYComparer : IComparer<LineElementProxy>
		{
			internal LineOffsetYComparer()
			{
			}

			#region IComparer<LineElementProxy> Members

			/// <summary>
			/// Lines whose Y values are close according to DoublesAreClose compare as equal;
			/// List.Sort is not stable, so such lines may end up in either order.
			/// </summary>
			int IComparer<LineElementProxy>.Compare(LineElementProxy x, LineElementProxy y)
			{
				var xValue = x.TextAreaOffsetYAtGenerationTime;
				var yValue = y.TextAreaOffsetYAtGenerationTime;

				if (RichTextEditorUtilities.DoublesAreClose(xValue, yValue))
				{
					return 0;
				}

				if (xValue > yValue)
				{
					return 1;
				}

				return -1;
			}

			#endregion
		}
		#endregion  // LineOffsetYComparer

		#region Nested BorderCornerBevelInfo struct

		/// <summary>
		/// Records which of the four corners need a bevel; CreateBorders fills it and
		/// GetBorderLineIndents reads it to choose indents.
		/// </summary>
		private struct BorderCornerBevelInfo
		{
			internal Boolean TopLeftCornerNeedsBevel;
			internal Boolean TopRightCornerNeedsBevel;
			internal Boolean BottomLeftCornerNeedsBevel;
			internal Boolean BottomRightCornerNeedsBevel;

			internal BorderCornerBevelInfo(Boolean topLeftCornerNeedsBevel, Boolean topRightCornerNeedsBevel, Boolean bottomLeftCornerNeedsBevel, Boolean bottomRightCornerNeedsBevel)
			{
				TopLeftCornerNeedsBevel = topLeftCornerNeedsBevel;
				TopRightCornerNeedsBevel = topRightCornerNeedsBevel;
				BottomLeftCornerNeedsBevel = bottomLeftCornerNeedsBevel;
				BottomRightCornerNeedsBevel = bottomRightCornerNeedsBevel;
			}
		}
		#endregion // Nested BorderCornerBevelInfo struct

		#region Nested BorderSide enum

		/// <summary>
		/// Enumerates the four sides of a layout block that can draw borders.
		/// </summary>
		private enum BorderSide
		{
			Left,
			Top,
			Right,
			Bottom
		}
		#endregion // Nested BorderSide enum

		#region Nested LineIndents struct

		/// <summary>
		/// Encapsulates the line indents used for borders.
		/// </summary>
		private struct LineIndents
		{			
			/// <summary>
			/// The indent of the X aspect as X1, moving towards the positive x direction.
			/// </summary>
			internal double X1Indent;
			/// <summary>
			/// The indent of the X aspect as X2, moving towards the negative x direction.
			/// </summary>
			internal double X2Indent;
			/// <summary>
			/// The indent of the Y aspect as Y1, moving towards the positive y direction.
			/// </summary>
			internal double Y1Indent;
			/// <summary>
			/// The indent of the Y aspect as Y2 moving in the negative y direction.
			/// </summary>
			internal double Y2Indent;

			/// <summary>
			/// Initializes a new <see cref="LineIndents"/>
			/// </summary>
			/// <param name="x1Indent"></param>
			/// <param name="x2Indent"></param>
			/// <param name="y1Indent"></param>
			/// <param name="y2Indent"></param>
			internal LineIndents(double x1Indent, double x2Indent, double y1Indent, double y2Indent)
			{
				this.X1Indent = x1Indent;
				this.X2Indent = x2Indent;
				this.Y1Indent = y1Indent;
				this.Y2Indent = y2Indent;
			}
		}
		#endregion // Nested LineIndents struct
	}
}
