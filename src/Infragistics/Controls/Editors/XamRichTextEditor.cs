/*
 * Hosts a rich text document inside a WPF control and shows it through one document view, or two
 * when the view is split, keeping track of which view is active and which is inactive. A Document
 * assigned before the template is applied is held as a pending change and processed on the
 * dispatcher after the next measure; later assignments are processed at once by building the
 * views, moving event hooks and dropping cached layout managers. Zoom, focus, IME state, read-only
 * state and mouse input are forwarded to every view, and the standard WPF editing commands are
 * mapped onto the editor's own command type. Per-thread caches hand out frozen brushes by color,
 * and a per-editor cache keeps layout managers by layout style and document. After each template
 * application, clipboard serialization providers not yet exercised in the process are saved once
 * against a tiny document, one provider per background dispatcher callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.AutomationPeers;
using Infragistics.Collections;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Documents.RichText;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.Internal;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Themes;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// An editor (RichTextEditor) with advanced capabilities for rich text editing and document production.
	/// </summary>
	[
	LicenseProvider(typeof(UltraLicenseProvider)),
	#region TemplatePart Attributes...
	TemplatePart(Name = RichDocumentViewLayoutPanelName, Type = typeof(RichDocumentViewLayoutPanel)),
	#endregion TemplatePart Attributes...
	UltraLicense("XamRichTextEditor"),
	]
	public class XamRichTextEditor : Control, ICommandTarget, IRichTextEditor
	{
		#region Private

		#region Constants

		/// <summary>
		/// OnApplyTemplate looks up the layout panel by this name and throws
		/// InvalidOperationException if the template does not supply it.
		/// </summary>
		private const string RichDocumentViewLayoutPanelName = "RichDocumentViewLayoutPanel"; // do not localize...
		/// <summary>
		/// These three limits drive GetNormalizedZoomLevelValue, which clamps a zoom factor into
		/// [0.2, 4.0]; each wheel notch in OnMouseWheel moves by 0.2, so 3.9 plus one notch gives
		/// 4.1, which is clamped to 4.0.
		/// </summary>
		private const double MIN_ZOOM_LEVEL = 0.2;
		private const double ZOOM_INCREMENT = 0.2;
		private const double MAX_ZOOM_LEVEL = 4.0;

		#endregion //Constants

		#region Member Variables

		/// <summary>
		/// Holds the result of LicenseManager.Validate; it stays null when the result is not an
		/// UltraLicense or when validation threw FileNotFoundException.
		/// </summary>
		private UltraLicense _license;
		private RichDocumentViewLayoutPanel _richDocumentViewLayoutPanel;
		/// <summary>
		/// Records which splitter a drag is using, set by OnSplitOperationStarted and reset to None
		/// by OnSplitOperationEnded; the visibility checks never collapse the splitter whose drag
		/// is in progress.
		/// </summary>
		private CurrentActiveSplitterType _currentActiveSplitterType;
		/// <summary>
		/// Set by IsDocumentViewSplitInternal just before it changes IsDocumentViewSplit, so
		/// VerifySplitStatus keeps the current splitter position instead of resetting it to 0.5;
		/// VerifySplitStatus clears it on every run.
		/// </summary>
		private bool _splitStatusSetInternally;
		/// <summary>
		/// Created on first use by Views; EnsureCorrectNumberOfViewsForCurrentSplitStatus keeps it
		/// at zero views without a document, one when unsplit and two when split.
		/// </summary>
		private ObservableCollection<RichDocumentView> _views;
		/// <summary>
		/// Becomes true in the first Loaded event and never goes back; OnApplyTemplate only
		/// verifies the split status once this is set.
		/// </summary>
		private bool _isLoaded;
		/// <summary>
		/// A Document change made before the layout panel exists is stored here, and
		/// TriggerAsyncDocumentChangeProcessing processes it and sets it back to null.
		/// </summary>
		private XamRichTextEditor.DocumentChangeInfo _pendingDocumentChangeInfo;
		/// <summary>
		/// Makes sure the infinite-width debug message is logged at most once per editor instance.
		/// </summary>
		private bool _infiniteWidthMessageDisplayed;
		/// <summary>
		/// ThreadStatic fields get no per-thread initializer, so each of these caches is created
		/// lazily by its property getter on every thread that uses it; this one maps resolved
		/// Colors to frozen brushes for GetBrushFromColorInfo and GetBrushFromShading.
		/// </summary>
		[ThreadStatic]
		private static WeakDictionary<Color, Brush> s_brushCache;
		/// <summary>
		/// Maps HighlightColor values to frozen brushes, including a null brush for a highlight
		/// color that does not resolve to a color.
		/// </summary>
		[ThreadStatic]
		private static WeakDictionary<HighlightColor, Brush> s_highlightBrushCache;
		/// <summary>
		/// Per-editor cache of layout managers keyed by layout style and document;
		/// ProcessDocumentChange disposes and removes every entry for the outgoing document.
		/// </summary>
		private WeakDictionary<LayoutManagerCacheKey, LayoutManagerBase> _layoutManagerCache;
		/// <summary>
		/// Nullable so ExtentMax can detect the first access on each thread and build the value
		/// then.
		/// </summary>
		[ThreadStatic]
		private static Extent? s_extentMax;
		/// <summary>
		/// Created lazily by FindReplaceManager, which also hooks its PropertyChanged event exactly
		/// once.
		/// </summary>
		private FindReplaceManager _findReplaceManager;
		[ThreadStatic]
		private static Brush s_defaultDocumentBackgroundBrush;
		/// <summary>
		/// The last resolved document background; UpdateDocumentBackground only builds a new brush
		/// when the current value differs from this one, and ProcessDocumentChange sets it to null
		/// to force a rebuild.
		/// </summary>
		private ColorInfo _lastDocumentBackgroundResolved;
		/// <summary>
		/// True only while EnsureCorrectNumberOfViewsForCurrentSplitStatus activates the first
		/// view; during that activation OnActiveDocumentViewPropertyChanged moves focus only if the
		/// editor already has it, and then clears this flag.
		/// </summary>
		private bool _performingInitialViewActivation;
		private bool _hasFocus;
		/// <summary>
		/// Created in the Loaded handler to watch ActualHeight, so scroll bar visibility is
		/// recomputed in every view whenever the height changes.
		/// </summary>
		private PropertyValueTracker _actualHeightPropertyTracker;
		/// <summary>
		/// Whether the last measure got an infinite height; MeasureOverride updates it only on a
		/// change, and VerifyMiniSplitterVisibility hides the mini splitter while it is true.
		/// </summary>
		private bool _measuredWithInfiniteHeight;

		/// <summary>
		/// Shared by every editor in the process: the key set holds the full type names of
		/// providers whose pre-JIT has started or finished. The stored bool is always false, so
		/// only the keys matter.
		/// </summary>
		private static ConcurrentDictionary<string, bool> _formatProvidersCompletedPreJit =
			new ConcurrentDictionary<string, bool>();
		/// <summary>
		/// Providers waiting for pre-JIT, filled by OnApplyTemplate and drained one per dispatcher
		/// callback by PreJitFormatProvider. The same provider type can be queued several times by
		/// different editors, and the TryAdd in PreJitFormatProvider lets only the first one run.
		/// </summary>
		private static ConcurrentQueue<SerializationProviderBase> _formatProvidersPendingPreJit =
			new ConcurrentQueue<SerializationProviderBase>();

		#endregion //Member Variables

		#endregion //Private

		#region Dependency Properties

		/// <summary>
		/// Read-only key, so only this class can set ActiveDocumentView; its change callback
		/// switches the Selection, raises ActiveDocumentViewChanged, deactivates and activates
		/// views, and moves focus.
		/// </summary>
		private static readonly DependencyPropertyKey ActiveDocumentViewPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ActiveDocumentView", typeof(RichDocumentView), typeof(XamRichTextEditor), null, OnActiveDocumentViewPropertyChanged);

		/// <summary>
		/// Identifies the <see cref="ActiveDocumentView"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ActiveDocumentViewProperty = ActiveDocumentViewPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="AllowDocumentViewSplitting"/> dependency property
		/// </summary>
		public static readonly DependencyProperty AllowDocumentViewSplittingProperty = DependencyPropertyUtilities.Register("AllowDocumentViewSplitting",
			typeof(bool), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox,
				OnAllowDocumentViewSplittingPropertyChanged));

		/// <summary>
		/// Read-only to callers; OnActiveDocumentViewPropertyChanged sets it to null when no view
		/// is active.
		/// </summary>
		private static readonly DependencyPropertyKey CaretPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Caret", typeof(Caret), typeof(XamRichTextEditor), null, null);

		/// <summary>
		/// Identifies the <see cref="Caret"/> dependency property
		/// </summary>
		public static readonly DependencyProperty CaretProperty = CaretPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="CaretColor"/> dependency property
		/// </summary>
		public static readonly DependencyProperty CaretColorProperty = DependencyPropertyUtilities.Register("CaretColor",
			typeof(ColorInfo), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(ColorInfo.Automatic, null));

		/// <summary>
		/// Identifies the <see cref="ClipboardFormats"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ClipboardFormatsProperty = DependencyPropertyUtilities.Register("ClipboardFormats",
			typeof(string), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(String.Empty,
				OnClipboardFormatsPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="ClipboardSerializationProviders"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ClipboardSerializationProvidersProperty = DependencyPropertyUtilities.Register("ClipboardSerializationProviders",
			typeof(List<SerializationProviderBase>), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(null,
				OnClipboardSerializationProvidersPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="Document"/> dependency property
		/// </summary>
		public static readonly DependencyProperty DocumentProperty = DependencyPropertyUtilities.Register("Document",
			typeof(RichTextDocument), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(null,
				OnDocumentPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="HiddenSymbolDisplayMode"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HiddenSymbolDisplayModeProperty = DependencyPropertyUtilities.Register("HiddenSymbolDisplayMode",
			typeof(HiddenSymbolDisplayMode), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(Infragistics.Controls.Editors.HiddenSymbolDisplayMode.DoNotDisplay,
				OnHiddenSymbolDisplayModePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="HorizontalScrollBarVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyPropertyUtilities.Register("HorizontalScrollBarVisibility",
			typeof(ScrollBarVisibility), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(ScrollBarVisibility.Auto));

		/// <summary>
		/// VerifyInactiveDocumentView sets this whenever Views or the active view changes; it is
		/// null unless there are at least two views.
		/// </summary>
		private static readonly DependencyPropertyKey InactiveDocumentViewPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("InactiveDocumentView", typeof(RichDocumentView), typeof(XamRichTextEditor), null, null);

		/// <summary>
		/// Identifies the <see cref="InactiveDocumentView"/> dependency property
		/// </summary>
		public static readonly DependencyProperty InactiveDocumentViewProperty = InactiveDocumentViewPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="IsDocumentViewSplit"/> dependency property
		/// </summary>
		public static readonly DependencyProperty IsDocumentViewSplitProperty = DependencyPropertyUtilities.Register("IsDocumentViewSplit",
			typeof(bool), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox,
				OnIsDocumentViewSplitPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="IsMultiSelectEnabled"/> dependency property
		/// </summary>
		public static readonly DependencyProperty IsMultiSelectEnabledProperty = DependencyPropertyUtilities.Register("IsMultiSelectEnabled",
			typeof(bool), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox,
				OnIsMultiSelectEnabledPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="IsReadOnly"/> dependency property
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyPropertyUtilities.Register("IsReadOnly",
			typeof(bool), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(KnownBoxes.FalseBox,
				OnIsReadOnlyPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="IsUndoEnabled"/> dependency property
		/// </summary>
		public static readonly DependencyProperty IsUndoEnabledProperty = DependencyPropertyUtilities.Register("IsUndoEnabled",
			typeof(bool), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(KnownBoxes.TrueBox,
				OnIsUndoEnabledPropertyChanged));

		/// <summary>
		/// Mirrors the Selection of the active view; OnActiveDocumentViewPropertyChanged sets it,
		/// and sets it to null when no view is active.
		/// </summary>
		private static readonly DependencyPropertyKey SelectionPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("Selection", typeof(Selection), typeof(XamRichTextEditor), null, null);

		/// <summary>
		/// Identifies the <see cref="Selection"/> dependency property
		/// </summary>
		public static readonly DependencyProperty SelectionProperty = SelectionPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="SelectionHighlightActiveBrush"/> dependency property
		/// </summary>
		public static readonly DependencyProperty SelectionHighlightActiveBrushProperty = DependencyPropertyUtilities.Register("SelectionHighlightActiveBrush",
			typeof(Brush), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(new SolidColorBrush(Color.FromArgb(0x66, 0x33, 0x99, 0xFF)),
				OnSelectionHighlightActiveBrushPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="SelectionHighlightInactiveBrush"/> dependency property
		/// </summary>
		public static readonly DependencyProperty SelectionHighlightInactiveBrushProperty = DependencyPropertyUtilities.Register("SelectionHighlightInactiveBrush",
			typeof(Brush), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(new SolidColorBrush(Color.FromArgb(0x66, 0xC9, 0xDA, 0xE3)),
				OnSelectionHighlightInactiveBrushPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="TextUpdateMode"/> dependency property
		/// </summary>
		public static readonly DependencyProperty TextUpdateModeProperty = DependencyPropertyUtilities.Register("TextUpdateMode",
			typeof(RichDocumentViewTextUpdateMode), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(RichDocumentViewTextUpdateMode.Insert,
				OnTextUpdateModePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="VerticalScrollBarVisibility"/> dependency property
		/// </summary>
		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyPropertyUtilities.Register("VerticalScrollBarVisibility",
			typeof(ScrollBarVisibility), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(ScrollBarVisibility.Auto));

		/// <summary>
		/// Identifies the <see cref="ZoomLevel"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ZoomLevelProperty = DependencyPropertyUtilities.Register("ZoomLevel",
			typeof(double), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(1.0,
				OnZoomLevelPropertyChanged));

		/// <summary>
		/// The default of 100 matches the ZoomLevel default of 1.0, so the two agree before any
		/// zoom change; OnZoomLevelPropertyChanged keeps them in step afterwards.
		/// </summary>
		private static readonly DependencyPropertyKey ZoomLevelAsPercentagePropertyKey = DependencyPropertyUtilities.RegisterReadOnly("ZoomLevelAsPercentage", typeof(int), typeof(XamRichTextEditor), 100, null);

		/// <summary>
		/// Identifies the <see cref="ZoomLevelAsPercentage"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ZoomLevelAsPercentageProperty = ZoomLevelAsPercentagePropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey CustomMarginVersionPropertyKey = DependencyPropertyUtilities.RegisterReadOnly("CustomMarginVersion", typeof(int), typeof(XamRichTextEditor), 0, null);

		internal static readonly DependencyProperty CustomMarginVersionProperty = CustomMarginVersionPropertyKey.DependencyProperty;

		/// <summary>
		/// The default is read from DefaultDocumentBackgroundBrush when the type's static fields
		/// are initialized; UpdateDocumentBackground replaces it with a cached brush for the
		/// document's resolved background.
		/// </summary>
		internal static readonly DependencyProperty DocumentBackgroundProperty = DependencyPropertyUtilities.Register("DocumentBackground",
			typeof(Brush), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(DefaultDocumentBackgroundBrush));

		/// <summary>
		/// Driven only by VerifyMiniSplitterVisibility, and Collapsed until that first runs.
		/// </summary>
		internal static readonly DependencyProperty HorizontalMiniSplitterVisibilityProperty = DependencyPropertyUtilities.Register("HorizontalMiniSplitterVisibility",
			typeof(Visibility), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(Visibility.Collapsed));

		/// <summary>
		/// Driven only by VerifySplitterVisibility: Visible while split, and Collapsed otherwise
		/// unless a regular splitter drag is in progress.
		/// </summary>
		internal static readonly DependencyProperty HorizontalSplitterVisibilityProperty = DependencyPropertyUtilities.Register("HorizontalSplitterVisibility",
			typeof(Visibility), typeof(XamRichTextEditor),
			DependencyPropertyUtilities.CreateMetadata(Visibility.Collapsed));

		#endregion //Dependency Properties

		#region Constructor

		/// <summary>
		/// Runs once for the type and sets up class-wide behavior: the default style key, a
		/// focus-within callback, routed command bindings, IME property callbacks and theme
		/// registration.
		/// </summary>
		static XamRichTextEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(XamRichTextEditor), new FrameworkPropertyMetadata(typeof(XamRichTextEditor)));
			// When focus leaves the editor and everything inside it, the current document, if any,
			// is told the editor lost focus; false.Equals on the boxed value treats a null or
			// non-bool value as not false.
			FocusWithinManager.RegisterType(typeof(XamRichTextEditor), (d, e) =>
			{
				if (false.Equals(e.NewValue))
				{
					XamRichTextEditor xamRichTextEditor = (XamRichTextEditor)d;
					if (xamRichTextEditor.Document != null)
						xamRichTextEditor.Document.OnEditorLostFocus();
				}
			});

			// Class command bindings must be registered once per type, so they are set up here
			// rather than in the instance constructor.
			InitializeHandlersForFrameworkCommands();

			// Both IME properties get the same callback, which passes the change on to every view
			// through NotifyViewsOfImeStateChange.
			InputMethod.IsInputMethodSuspendedProperty.OverrideMetadata(typeof(XamRichTextEditor),
				new PropertyMetadata(OnInputMethodPropertyChanged));
			InputMethod.IsInputMethodEnabledProperty.OverrideMetadata(typeof(XamRichTextEditor),
				new PropertyMetadata(OnInputMethodPropertyChanged));

			#region ThemeManager

			ThemeManager.RegisterControl(typeof(XamRichTextEditor));

			#endregion // ThemeManager
		}

		/// <summary>
		/// Initializes a new instance of the XamRichTextEditor class.
		/// </summary>
		public XamRichTextEditor()
		{
			#region InfragisticsLicense

			// Only FileNotFoundException is swallowed, leaving _license null; any other validation
			// exception propagates out of the constructor.
			try
			{
				this._license = LicenseManager.Validate(typeof(XamRichTextEditor), this) as UltraLicense;
			}
			catch (System.IO.FileNotFoundException) { }

			#endregion InfragisticsLicense


			// The handler removes itself on its first call, so the work in
			// XamRichTextEditor_Loaded runs at most once per instance.
			this.Loaded += XamRichTextEditor_Loaded;

			// Registers this instance as a command target and refreshes can-execute state for
			// every RichTextEditorCommand source.
			this.InitializeCommanding();

			// The default clipboard provider list, plain text then image; OnApplyTemplate walks
			// this same list to queue providers for pre-JIT.
			this.ClipboardSerializationProviders = new List<SerializationProviderBase>
				{
					PlainTextSerializationProvider.Instance,
					ImageSerializationProvider.Instance,
				};

			// Joined into one comma-separated string, so the property value is the list of
			// clipboard format names in the order given.
			this.ClipboardFormats = string.Join(@",", new[]
				{
					"Rich Text Format",
					"Embed Source",
					"HTML Format",
					"UnicodeText",
					"System.String",
					"Text",
					"DeviceIndependentBitmap",
				});

			// The Document assigned at the end of this constructor runs before any template
			// exists, so OnDocumentPropertyChanged only records it as a pending change to be
			// processed after the first measure.
			this.UseLayoutRounding = true;

			// Force find replace manager to be created so that changes to properties can be handled...
			FindReplaceManager findReplaceManager = this.FindReplaceManager;

			// Create a new, empty document in the editor...
			this.Document = new RichTextDocument();
		}
		#endregion //Constructor

		#region Base Class Overrides

		#region ArrangeOverride
		/// <summary>
		/// Implementation of ArrangeOverride
		/// </summary>
		/// <param name="finalSize">The final render size of the element</param>
		/// <returns></returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Adds nothing to Control's arrange; the layout panel in the template positions the
			// view presenters.
			return base.ArrangeOverride(finalSize);
		}
		#endregion //ArrangeOverride

		#region MeasureOverride

		/// <summary>
		/// Measures the control based on the desired height and hando off to the presenters... 
		/// </summary>
		/// <param name="availableSize">Size that is available to the content</param>
		/// <returns>Desired size of the content</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Runs only when the height switches between finite and infinite, such as when the
			// editor moves into or out of a vertical StackPanel; the mini splitter and scroll bars
			// are then recomputed once rather than on every measure.
			if (_measuredWithInfiniteHeight != double.IsInfinity(availableSize.Height))
			{
				_measuredWithInfiniteHeight = double.IsInfinity(availableSize.Height);
				this.VerifyMiniSplitterVisibility();
				this.UpdateScrollBarVisibilityAllViews();
			}

			// An infinite width is replaced with ExtentMax in logical pixels (20000 inches), so
			// the content is measured against a finite width; the debug message is logged only the
			// first time.
			if (double.IsInfinity(availableSize.Width))
			{
				availableSize = new Size(ExtentMax.LogicalPixels, availableSize.Height);

				if (!_infiniteWidthMessageDisplayed)
				{
					RichTextEditorUtilities.LogDebuggerError(
						1,
						RichTextEditorUtilities.GetString(@"DBG_LayoutCategory"),
						RichTextEditorUtilities.GetString(@"DBG_InfiniteWidthMeasurement"));

					_infiniteWidthMessageDisplayed = true;
				}
			}

			// Measure is where a pending document change is scheduled; the work is posted to the
			// dispatcher, so it runs after this measure completes.
			this.TriggerAsyncDocumentChangeProcessing();

			return base.MeasureOverride(availableSize);
		}

		#endregion //MeasureOverride

		#region OnApplyTemplate

		/// <summary>
		/// Responsible for getting the lastest Dots per inch factor and hooking up the layout panel for the views. 
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Writes the static Extent.LogicalToDevicePixelFactor, shared by all editors, from the
			// device matrix; for an M11 of 1.25 the factor becomes 0.8.
			this.UpdateDpiFactor();

			// Get a reference to the presenter that is used to arrange and display the views...
			_richDocumentViewLayoutPanel = this.GetTemplateChild(XamRichTextEditor.RichDocumentViewLayoutPanelName) as RichDocumentViewLayoutPanel;
			// A template without the named layout panel cannot display views, so applying it fails
			// with a localized message naming the part, its type and the control.
			if (_richDocumentViewLayoutPanel == null)
				throw new InvalidOperationException(RichTextEditorUtilities.GetString(@"LE_MissingTemplatePart",
					XamRichTextEditor.RichDocumentViewLayoutPanelName,
					typeof(RichDocumentViewLayoutPanel).Name,
					typeof(XamRichTextEditor).Name));

			// Splitter visibility is set before the panel is initialized so the new template
			// starts in the current split state.
			this.VerifySplitterVisibility();
			this.VerifyMiniSplitterVisibility();

			// Initialize the layout panel...
			_richDocumentViewLayoutPanel.Initialize(this);


			// True only when the template is replaced after views already have presenters; each
			// view's presenter is removed from the panel, cleared and added back, and the active
			// one gets focus again.
			if (this.ActiveDocumentView != null && this.ActiveDocumentView.HasPresenter)
			{
				// Make sure that all document views are fully setup to userange with this new template...
				foreach (RichDocumentView view in this.Views)
				{
					if (view.HasPresenter)
					{
						// Tell the presenter to remove the margin presenters...
						view.Presenter.RemoveAllMarginPresenters();
						view.ProcessTemplateChange();
						RichDocumentViewLayoutPanel.RemoveViewPresenter(view.Presenter);
						view.ClearPresenter();
						// Let the presenter recreate the margin presenters...
						RichDocumentViewLayoutPanel.AddViewPresenter(view.Presenter);
						view.Presenter.InvalidateMeasure();
						if (view.IsActive && view.Presenter != null)
						{
							view.Presenter.Focus();
						}
					}
				}
			}

			// On a first template application before Loaded this is false, so split verification
			// waits; the IsDocumentViewSplit callback requires the editor to be loaded as well.
			if (_isLoaded)
				this.VerifySplitStatus();

			this.EnsureVisualStates();

			// Queue up the pre-jit of the format providers after the layout panel loaded...
			var serializationProviders = ClipboardSerializationProviders;
			// Each non-null provider whose type name has not started pre-JIT is queued, and a
			// single background callback is started only if at least one was queued; a null
			// provider list queues nothing.
			if (serializationProviders != null)
			{
				bool shouldQueueUpPreJitTask = false;
				string typeFullName;

				foreach (var provider in serializationProviders)
				{
					if (provider != null)
					{
						typeFullName = provider.GetType().FullName;
						if (!_formatProvidersCompletedPreJit.ContainsKey(typeFullName))
						{
							_formatProvidersPendingPreJit.Enqueue(provider);
							shouldQueueUpPreJitTask = true;
						}
					}
				}

				if (shouldQueueUpPreJitTask)
				{
					// Background priority lets layout, input and rendering run before each pre-JIT
					// step.
					this.Dispatcher.BeginInvoke(new Action(this.PreJitFormatProvider),
						DispatcherPriority.Background);
				}
			}
		}

		#endregion //OnApplyTemplate

		#region OnCreateAutomationPeer

		/// <summary>
		/// Provides a peer for this control.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// Gives UI automation clients a dedicated peer for this editor.
			return new XamRichTextEditorAutomationPeer(this);
		}

		#endregion //OnCreateAutomationPeer

		#region OnMouseLeave

		/// <summary>
		/// Notification passed to the document views that the mouse has left the editor control.
		/// </summary>
		/// <param name="e">The MouseEventArgs associated with the current event.</param>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			// Lets each view clear any mouse-over state once the pointer is outside the whole
			// editor.
			base.OnMouseLeave(e);

			// Notify the views that the mouse has left the control...
			foreach (RichDocumentView view in this.Views)
				view.OnMouseLeftControl();
		}
		#endregion // OnMouseLeave

		#region OnMouseWheel

		/// <summary>
		/// Processes mouse wheel scroll events in the case the Ctrl key is down for zooming if the zoom level should be incremented or decremented.
		/// </summary>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			// Zooms only while the modifier from ShouldZoom is held: a positive Delta adds 0.2 and
			// anything else subtracts 0.2. The compound assignment first writes the unclamped
			// value and the outer assignment then writes the clamped one, so from 4.0 a wheel-up
			// sets 4.2 and then 4.0. The base handler is called whether or not zooming happened.
			if (ShouldZoom())
			{
				if (e.Delta > 0)
				{
					this.ZoomLevel = this.GetNormalizedZoomLevelValue(this.ZoomLevel += ZOOM_INCREMENT);
				}
				else
				{
					this.ZoomLevel = this.GetNormalizedZoomLevelValue(this.ZoomLevel -= ZOOM_INCREMENT);
				}
			}
			base.OnMouseWheel(e);
		}
		#endregion //OnMouseWheel

		#region OnGotKeyboardFocus

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);

			// Reacts only when focus lands on the editor itself or on the active view's presenter,
			// not when it moves to some other inner element; every view is told, then focus is
			// pushed to the active presenter.
			if (e.NewFocus == this || e.NewFocus == this.ActiveDocumentView.Presenter)
			{
				foreach (RichDocumentView view in this.Views)
				{
					view.OnFocusReceived();
				}

				this.SetFocusToActiveViewPresenter();
			}
		}

		#endregion //OnGotKeyboardFocus

		#region OnLostKeyboardFocus

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);

			// Every view is told about the focus loss, whichever view had the caret.
			foreach (RichDocumentView view in this.Views)
			{
				view.OnFocusLost();
			}
		}

		#endregion //OnLostKeyboardFocus

		#endregion //Base Class Overrides

		#region Properties

		#region Public

		#region ActiveDocumentView

		/// <summary>
		/// The order matters: the Selection is switched before the event is raised so handlers see
		/// the new view's selection, then the old view is deactivated and the new one activated,
		/// and the inactive view is recomputed. A null new value also clears Caret and Selection.
		/// Focus goes to the new presenter unless this is the initial activation and the editor has
		/// no focus, and the initial-activation flag is always cleared at the end.
		/// </summary>
		private static void OnActiveDocumentViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// We need to make sure we update the selection correctly...

			XamRichTextEditor editor = (XamRichTextEditor)d;

			if (e.NewValue != null)
				editor.Selection = (e.NewValue as RichDocumentView).Selection;

			editor.RaiseActiveDocumentViewChanged(new ActiveDocumentViewChangedEventArgs(e.OldValue as RichDocumentView, e.NewValue as RichDocumentView));


			if (e.OldValue != null)
				(e.OldValue as RichDocumentView).OnDeactivated();

			if (e.NewValue != null)
			{
				(e.NewValue as RichDocumentView).OnActivated();
				editor.VerifyInactiveDocumentView();
			}
			else
			{
				editor.Caret = null;
				editor.Selection = null;
			}

			if (editor._performingInitialViewActivation)
			{
				if (editor.HasFocus)
				{
					editor.SetFocusToActiveViewPresenter();
				}
			}
			else
			{
				editor.SetFocusToActiveViewPresenter();
			}

			editor._performingInitialViewActivation = false;
		}

		/// <summary>
		/// Gets the RichDocumentView that the user has currently selected.
		/// </summary>
		[Browsable(false)]
		public RichDocumentView ActiveDocumentView
		{
			get
			{
				return (RichDocumentView)this.GetValue(ActiveDocumentViewProperty);
			}

			internal set
			{
				this.SetValue(ActiveDocumentViewPropertyKey, value);
			}
		}
		#endregion //ActiveDocumentView

		#region AllowDocumentViewSplitting
		/// <summary>
		/// Changing this value can show or hide the mini splitter, and command sources may need to
		/// re-query whether split commands are available.
		/// </summary>
		private static void OnAllowDocumentViewSplittingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor xamRichTextEditor = (XamRichTextEditor)d;
			xamRichTextEditor.VerifyMiniSplitterVisibility();
			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
		}

		/// <summary>
		/// Gets/sets whether view splitting is permitted within the XamRichTextEditor
		/// </summary>
		public bool AllowDocumentViewSplitting
		{
			get
			{
				return (bool)this.GetValue(AllowDocumentViewSplittingProperty);
			}
			set
			{
				this.SetValue(AllowDocumentViewSplittingProperty, value);
			}
		}
		#endregion //AllowDocumentViewSplitting

		#region Caret
		/// <summary>
		/// Gets the Caret for the view.
		/// </summary>
		[Browsable(false)]
		public Caret Caret
		{
			get
			{
				return (Caret)this.GetValue(CaretProperty);
			}

			internal set
			{
				this.SetValue(CaretPropertyKey, value);
			}
		}
		#endregion //Caret

		#region CaretColor
		/// <summary>
		/// Returns or sets the color of the caret
		/// </summary>
		public ColorInfo CaretColor
		{
			get
			{
				return (ColorInfo)this.GetValue(CaretColorProperty);
			}

			set
			{
				this.SetValue(CaretColorProperty, value);
			}
		}
		#endregion //CaretColor

		#region ClipboardFormats
		private static void OnClipboardFormatsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
		}

		/// <summary>
		/// Gets/sets the format that is to be serialized to clipboard.
		/// </summary>
		public string ClipboardFormats
		{
			get
			{
				return (string)this.GetValue(ClipboardFormatsProperty);
			}

			set { this.SetValue(ClipboardFormatsProperty, value); }
		}
		#endregion //ClipboardFormats

		#region ClipboardSerializationProviders
		private static void OnClipboardSerializationProvidersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
		}

		/// <summary>
		/// Gets/sets the serialization providers used when clipboard operations occur.
		/// </summary>
		public List<SerializationProviderBase> ClipboardSerializationProviders
		{
			get
			{
				return (List<SerializationProviderBase>)this.GetValue(ClipboardSerializationProvidersProperty);
			}

			set
			{
				this.SetValue(ClipboardSerializationProvidersProperty, value);
			}
		}
		#endregion //ClipboardSerializationProviders

		#region Document
		/// <summary>
		/// Once the layout panel exists the change is processed at once; before that it is stored
		/// as pending, and the new document's ContentChanged is hooked so its first content change
		/// can be replayed later. A second assignment before the template overwrites the pending
		/// record, whose OldDocument is then the document from the first assignment.
		/// </summary>
		private static void OnDocumentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = d as XamRichTextEditor;

			XamRichTextEditor.DocumentChangeInfo documentChangeInfo =
				new DocumentChangeInfo(e.OldValue as RichTextDocument, e.NewValue as RichTextDocument);

			if (editor._richDocumentViewLayoutPanel != null)
			{
				editor.ProcessDocumentChange(documentChangeInfo);
			}
			else
			{
				editor._pendingDocumentChangeInfo = documentChangeInfo;
				var newDocument = e.NewValue as RichTextDocument;
				if (newDocument != null)
				{
					newDocument.ContentChanged += editor.OnPendingNewDocumentContentChanged;
				}
			}

			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
		}

		/// <summary>
		/// Setting null removes every view the next time the view count is enforced, and
		/// IsReadOnlyResolved then reports true.
		/// </summary>
		public RichTextDocument Document
		{
			get { return (RichTextDocument)this.GetValue(DocumentProperty); }
			set { this.SetValue(DocumentProperty, value); }
		}
		#endregion //Document

		#region FindReplaceManager
		/// <summary>
		/// Gets the FindReplaceManager
		/// </summary>
		[Browsable(false)]
		public FindReplaceManager FindReplaceManager
		{
			get
			{
				// Created on first access and hooked once, so find and replace state changes
				// always reach _findReplaceManager_PropertyChanged.
				if (_findReplaceManager == null)
				{
					_findReplaceManager = new FindReplaceManager(this);
					_findReplaceManager.PropertyChanged += _findReplaceManager_PropertyChanged;
				}
				return _findReplaceManager;
			}
		}
		#endregion //FindReplaceManager

		#region HiddenSymbolDisplayMode
		/// <summary>
		/// A display mode change alters the line content itself, so the views are told to rebuild
		/// lines on the next layout pass before their layers are refreshed.
		/// </summary>
		private static void OnHiddenSymbolDisplayModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
			editor.ForceViewsToRebuildLineContentOnNextLayoutPass();
			editor.RefreshAllViews();
		}

		/// <summary>
		/// Gets/sets whether hidden symbols are displayed as underscores...
		/// </summary>
		public HiddenSymbolDisplayMode HiddenSymbolDisplayMode
		{
			get { return (HiddenSymbolDisplayMode)this.GetValue(HiddenSymbolDisplayModeProperty); }
			set { this.SetValue(HiddenSymbolDisplayModeProperty, value); }
		}
		#endregion //HiddenSymbolDisplayMode

		#region HorizontalScrollBarVisibility
		/// <summary>
		/// Gets/sets whether the horizontal scrollbar will be visible
		/// </summary>
		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			get
			{
				return (ScrollBarVisibility)this.GetValue(HorizontalScrollBarVisibilityProperty);
			}
			set
			{
				this.SetValue(HorizontalScrollBarVisibilityProperty, value);
			}
		}
		#endregion //HorizontalScrollBarVisibility

		#region InactiveDocumentView

		/// <summary>
		/// Gets the inactive RichDocumentView.
		/// </summary>
		[Browsable(false)]
		public RichDocumentView InactiveDocumentView
		{
			get
			{
				return (RichDocumentView)this.GetValue(XamRichTextEditor.InactiveDocumentViewProperty);
			}

			internal set
			{
				this.SetValue(XamRichTextEditor.InactiveDocumentViewPropertyKey, value);
			}
		}
		#endregion //InactiveDocumentView

		#region IsDocumentViewSplit

		/// <summary>
		/// Acts only when the layout panel exists and the editor is both loaded and initialized;
		/// otherwise there is no verification and no SplitStatusChanged event, and the views follow
		/// the new value the next time the view count is enforced.
		/// </summary>
		private static void OnIsDocumentViewSplitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
			bool valuesAreCorrectlySet = true;

			if (editor._richDocumentViewLayoutPanel == null)
				valuesAreCorrectlySet = false;

			if (!editor.IsLoaded || !editor.IsInitialized)
				valuesAreCorrectlySet = false;

			if (valuesAreCorrectlySet)
			{
				editor.VerifySplitStatus();
				editor.RaiseSplitStatusChanged(new SplitStatusChangedEventArgs((bool)e.OldValue, (bool)e.NewValue));
			}
		}

		/// <summary>
		/// Gets/sets whether the view has been split into two views.
		/// </summary>
		public bool IsDocumentViewSplit
		{
			get
			{
				return (bool)this.GetValue(XamRichTextEditor.IsDocumentViewSplitProperty);
			}

			set
			{
				this.SetValue(XamRichTextEditor.IsDocumentViewSplitProperty, value);
			}
		}
		#endregion //IsDocumentViewSplit

		#region IsMultiSelectEnabled

		/// <summary>
		/// Each view receives the new value directly rather than reading the property again.
		/// </summary>
		private static void OnIsMultiSelectEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;

			foreach (RichDocumentView view in editor.Views)
				view.OnIsMultiSelectEnabledChanged((bool)e.NewValue);
		}

		/// <summary>
		/// Gets/sets whether the XamRichTextEditor will support multiple selection regions simultaneously
		/// </summary>
		/// <seealso cref="IsMultiSelectEnabledProperty"/>
		public bool IsMultiSelectEnabled
		{
			get { return (bool)this.GetValue(XamRichTextEditor.IsMultiSelectEnabledProperty); }
			set { this.SetValue(XamRichTextEditor.IsMultiSelectEnabledProperty, value); }
		}
		#endregion //IsMultiSelectEnabled

		#region IsReadOnly
		/// <summary>
		/// Views are told to re-check editability; the effective flag is IsReadOnlyResolved, which
		/// also counts the document's own read-only state.
		/// </summary>
		private static void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
			editor.NotifyViewsOfDocumentReadOnlyStatusChange();
		}

		/// <summary>
		/// Gets/sets whether the text in the editor is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return (bool)this.GetValue(IsReadOnlyProperty);
			}
			set
			{
				this.SetValue(IsReadOnlyProperty, value);
			}
		}
		#endregion //IsReadOnly

		#region IsUndoEnabled

		/// <summary>
		/// Turning undo off stops undo logging on the current document; turning it back on does
		/// nothing here, and ProcessDocumentChange stops logging on each new document while the
		/// value is false.
		/// </summary>
		private static void OnIsUndoEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;

			if (false.Equals(e.NewValue) && editor.Document != null)
			{
				editor.Document.StopUndoLogging();
			}
		}

		/// <summary>
		/// Gets/sets whether undo operations are performed on the data in the editor.
		/// This value can only be set before a document is loaded.
		/// </summary>
		public bool IsUndoEnabled
		{
			get { return (bool)this.GetValue(IsUndoEnabledProperty); }
			set { this.SetValue(IsUndoEnabledProperty, value); }
		}
		#endregion //IsUndoEnabled

		#region Selection
		/// <summary>
		/// Gets the currently selected text of the active view.
		/// </summary>
		[Browsable(false)]
		public Selection Selection
		{
			get
			{
				return (Selection)this.GetValue(SelectionProperty);
			}

			internal set
			{
				this.SetValue(SelectionPropertyKey, value);
			}
		}
		#endregion //Selection

		#region SeletionHighlightActiveBrush
		/// <summary>
		/// Selection highlight is drawn during layout, so a new brush invalidates measure to get it
		/// repainted.
		/// </summary>
		private static void OnSelectionHighlightActiveBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
			editor.InvalidateMeasure();
		}

		/// <summary>
		/// Gets/sets the Fill of the brush used to render the selection when this viewer is active.
		/// </summary>
		public Brush SelectionHighlightActiveBrush
		{
			get
			{
				return (Brush)this.GetValue(XamRichTextEditor.SelectionHighlightActiveBrushProperty);
			}

			set
			{
				this.SetValue(XamRichTextEditor.SelectionHighlightActiveBrushProperty, value);
			}
		}
		#endregion //SelectionHighlightActiveBrush

		#region SelectionHighlightInactiveBrush
		private static void OnSelectionHighlightInactiveBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
			editor.InvalidateMeasure();
		}

		/// <summary>
		/// Gets/sets the Fill of the brush used to render the selection when this viewer is not active.
		/// </summary>
		public Brush SelectionHighlightInactiveBrush
		{
			get
			{
				return (Brush)this.GetValue(XamRichTextEditor.SelectionHighlightInactiveBrushProperty);
			}

			set
			{
				this.SetValue(XamRichTextEditor.SelectionHighlightInactiveBrushProperty, value);
			}
		}
		#endregion //SelectionHighlightInactiveBrush

		#region TextUpdateMode
		private static void OnTextUpdateModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
		}

		/// <summary>
		/// Gets/sets the current text insertion mode of the XamRichTextEditor.
		/// </summary>
		public RichDocumentViewTextUpdateMode TextUpdateMode
		{
			get { return (RichDocumentViewTextUpdateMode)this.GetValue(TextUpdateModeProperty); }
			set { this.SetValue(TextUpdateModeProperty, value); }
		}
		#endregion //TextUpdateMode

		#region VerticalScrollBarVisibility
		/// <summary>
		/// Gets/sets the vertical scrollbar visibility
		/// </summary>
		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get
			{
				return (ScrollBarVisibility)this.GetValue(VerticalScrollBarVisibilityProperty);
			}
			set
			{
				this.SetValue(VerticalScrollBarVisibilityProperty, value);
			}
		}
		#endregion //VerticalScrollBarVisibility

		#region ZoomLevel
		/// <summary>
		/// The percentage comes from the raw value and is not clamped: 1.234 gives 123, and 5.0
		/// gives 500 while ZoomLevelResolved reports 4.0.
		/// </summary>
		private static void OnZoomLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
			editor.ZoomLevelAsPercentage = (int)Math.Round((double)e.NewValue * 100.0);
		}

		/// <summary>
		/// Gets/sets the current zoom level of the XamRichTextEditor as a factor where 1=100%, 2=200% etc...
		/// </summary>
		public double ZoomLevel
		{
			get { return (double)this.GetValue(ZoomLevelProperty); }
			set { this.SetValue(ZoomLevelProperty, value); }
		}
		#endregion //ZoomLevel

		#region ZoomLevelAsPercentage

		/// <summary>
		/// Gets the read-only ZoomLevel property as a percentage instead of a factor; see the ZoomLevel property.
		/// </summary>
		public int ZoomLevelAsPercentage
		{
			get
			{
				return (int)this.GetValue(ZoomLevelAsPercentageProperty);
			}

			private set
			{
				this.SetValue(ZoomLevelAsPercentagePropertyKey, value);
			}
		}
		#endregion //ZoomLevelAsPercentage

		#endregion //Public

		#region Internal

		#region CustomMarginVersion

		/// <summary>
		/// Read-only dependency property with a private setter, exposed internally.
		/// </summary>
		internal int CustomMarginVersion
		{
			get
			{
				return (int)this.GetValue(CustomMarginVersionProperty);
			}

			private set
			{
				this.SetValue(CustomMarginVersionPropertyKey, value);
			}
		}
		#endregion //CustomMarginVersion

		#region DocumentBackground
		internal Brush DocumentBackground
		{
			get { return (Brush)this.GetValue(XamRichTextEditor.DocumentBackgroundProperty); }
			set { this.SetValue(XamRichTextEditor.DocumentBackgroundProperty, value); }
		}
		#endregion //DocumentBackground

		#region ExtentMax
		internal static Extent ExtentMax
		{
			get
			{
				if (s_extentMax == null)
				{
					s_extentMax = new Extent(20000, ExtentUnitType.Inch);
				}

				return s_extentMax.Value;
			}
		}
		#endregion //ExtentMax

		#region IsFindReplaceDialogActive
		internal bool IsFindReplaceDialogActive
		{
			get;
			set;
		}
		#endregion //IsFindReplaceDialogActive

		#region IsInInfiniteHeightContainer

		/// <summary>
		/// Reflects the latest measure only, so it can change with the next measure pass.
		/// </summary>
		internal bool IsInInfiniteHeightContainer => _measuredWithInfiniteHeight;

		#endregion //IsInInfiniteHeightContainer
		
		#region IsReadOnlyResolved
		/// <summary>
		/// No document counts as read-only; otherwise either the editor's flag or the document's
		/// flag is enough.
		/// </summary>
		internal bool IsReadOnlyResolved
		{
			get
			{
				if (this.Document == null)
				{
					return true;
				}

				return this.IsReadOnly || this.Document.IsReadOnly;
			}
		}
		#endregion //IsReadOnlyResolved

		#region HorizontalMiniSplitterVisibility
		internal Visibility HorizontalMiniSplitterVisibility
		{
			get { return (Visibility)this.GetValue(HorizontalMiniSplitterVisibilityProperty); }
			set { this.SetValue(HorizontalMiniSplitterVisibilityProperty, value); }
		}
		#endregion //HorizontalMiniSplitterVisibility

		#region HorizontalSplitterVisibility
		internal Visibility HorizontalSplitterVisibility
		{
			get { return (Visibility)this.GetValue(HorizontalSplitterVisibilityProperty); }
			set { this.SetValue(HorizontalSplitterVisibilityProperty, value); }
		}
		#endregion //HorizontalSplitterVisibility

		#region IsDocumentViewSplitInternal

		/// <summary>
		/// The flag is set only when the value really changes, because an unchanged value raises no
		/// property callback and the flag would then linger until some later VerifySplitStatus.
		/// </summary>
		internal bool IsDocumentViewSplitInternal
		{
			get
			{
				return this.IsDocumentViewSplit;
			}

			set
			{
				if (value != this.IsDocumentViewSplit)
				{
					_splitStatusSetInternally = true;
					this.IsDocumentViewSplit = value;
				}
			}
		}
		#endregion //IsDocumentViewSplitInternal

		#region RichDocumentViewLayoutPanel
		internal RichDocumentViewLayoutPanel RichDocumentViewLayoutPanel
		{
			get
			{
				return _richDocumentViewLayoutPanel;
			}
		}
		#endregion //RichDocumentViewLayoutPanel

		#region Views
		/// <summary>
		/// Created lazily; every add or remove recomputes InactiveDocumentView through
		/// Views_CollectionChanged.
		/// </summary>
		internal ObservableCollection<RichDocumentView> Views
		{
			get
			{
				if (_views == null)
				{
					_views = new ObservableCollection<RichDocumentView>();
					_views.CollectionChanged += Views_CollectionChanged;
				}
				return _views;
			}
		}
		#endregion //Views

		#region ZoomLevelResolved

		/// <summary>
		/// The clamped zoom factor: a ZoomLevel of 0.1 resolves to 0.2 and 6.0 to 4.0.
		/// </summary>
		internal double ZoomLevelResolved
		{
			get
			{
				return this.GetNormalizedZoomLevelValue(this.ZoomLevel);
			}
		}
		#endregion //ZoomLevelResolved

		#endregion //Internal

		#region Private 

		#region BrushCache
		/// <summary>
		/// One cache per thread because the backing field is ThreadStatic; the getter creates it on
		/// first use in that thread.
		/// </summary>
		private static WeakDictionary<Color, Brush> BrushCache
		{
			get
			{
				if (s_brushCache == null)
					s_brushCache = new WeakDictionary<Color, Brush>(false, true);

				return s_brushCache;
			}
		}
		#endregion //BrushCache

		#region DefaultDocumentBackgroundBrush

		private static Brush DefaultDocumentBackgroundBrush
		{
			get
			{
				if (s_defaultDocumentBackgroundBrush == null)
				{
					s_defaultDocumentBackgroundBrush = Brushes.White;
				}

				return s_defaultDocumentBackgroundBrush;
			}
		}

		#endregion //DefaultDocumentBackgroundBrush

		#region HasFocus
		/// <summary>
		/// Any of the three focus flags counts, so focus on an inner element such as a view
		/// presenter still means the editor has focus.
		/// </summary>
		private bool HasFocus
		{
			get
			{
				return this.IsFocused || this.IsKeyboardFocused || this.IsKeyboardFocusWithin;
			}
		}
		#endregion //HasFocus

		#region HighlightBrushCache
		private static WeakDictionary<HighlightColor, Brush> HighlightBrushCache
		{
			get
			{
				if (s_highlightBrushCache == null)
					s_highlightBrushCache = new WeakDictionary<HighlightColor, Brush>(false, true);

				return s_highlightBrushCache;
			}
		}
		#endregion //HighlightBrushCache

		#region LayoutManagerCache

		/// <summary>
		/// Created on first use by whichever of GetCompatibleLayoutManager or
		/// RemoveCachedLayoutManagersForDocument runs first.
		/// </summary>
		private WeakDictionary<LayoutManagerCacheKey, LayoutManagerBase> LayoutManagerCache
		{
			get
			{
				if (_layoutManagerCache == null)
				{
					_layoutManagerCache = new WeakDictionary<LayoutManagerCacheKey, LayoutManagerBase>(false, true);
				}

				return _layoutManagerCache;
			}
		}

		#endregion //LayoutManagerCache

		#endregion //Private

		#endregion //Properties

		#region Methods

		#region Public

		#region GetPositionFromPoint
		/// <summary>
		/// Returns the character offset of the point provided - the point must be in coordinates relative to the XamRichTextEditor control.
		/// </summary>
		/// <param name="point">A System.Windows.Point that is in coordinates relative to the XamRichTextEditor control.</param>
		/// <param name="snapToText">A bool that specifies whether the value returned should "snap" to the closest text location if the point provided does not contain text.</param>
		/// <returns>Returns the offset of the logic position of the point provided.</returns>
		public int? GetPositionFromPoint(Point point, bool snapToText)
		{
			// Returns null when there are no views or no closest view; the point is first moved
			// into the chosen view's text area, then snapToText picks between the nearest-text
			// lookup and the exact hit lookup.
			if (this.Views.Count < 1)
				return null;

			RichDocumentView view = this.GetClosestView(point);

			if (view == null)
				return null;

			Point localPoint = GetValidTextAreaPointFromControlPoint(point, view);

			if (snapToText)
			{
				return view.DocumentOffsetFromTextAreaPoint(localPoint, false, false);
			}
			else
			{
				return view.DocumentOffsetFromPointInDocumentText(localPoint);
			}
		}
		#endregion //GetPositionFromPoint
		#endregion //Public

		#region Internal

		#region ClearCaretLayoutInfoCacheInAllViews
		/// <summary>
		/// Lets every view drop its cached caret layout data so it is computed again on next use.
		/// </summary>
		internal void ClearCaretLayoutInfoCacheInAllViews()
		{
			foreach (RichDocumentView view in this.Views)
				view.ClearCaretLayoutInfoCache();
		}
		#endregion //ClearCaretLayoutInfoCacheInAllViews

		#region GetBrushFromColorInfo

		/// <summary>
		/// A null ColorInfo resolves as Automatic against the document root and the effective
		/// background shading; the cache key is the resulting Color, so different ColorInfo values
		/// that resolve to the same color share one frozen brush. The document must not be null.
		/// </summary>
		internal static Brush GetBrushFromColorInfo(ColorInfo colorinfo, RichTextDocument document, AutomaticColorUsageType automaticColorUsageType, Shading? resolvedBackgroundShading = null, Shading? characterShading = null)
		{
			ColorInfo colorInfoResolved = colorinfo ?? ColorInfo.Automatic;
			Color colorValue = colorInfoResolved.GetResolvedColor(document.RootNode, automaticColorUsageType, AutomaticForegroundColorUtilities.GetBackgroundShading(resolvedBackgroundShading, characterShading));

			Brush brush = null;
			bool cacheHit = BrushCache.TryGetValue(colorValue, out brush);

			if (cacheHit)
				return brush;

			brush = new SolidColorBrush(colorValue);
			brush.Freeze();

			BrushCache.Add(colorValue, brush);
			return brush;
		}
		#endregion //GetBrushFromColorInfo

		#region GetBrushFromHighlightColor

		/// <summary>
		/// A null highlight gives a null brush; otherwise the brush is cached by HighlightColor,
		/// and a value that resolves to no color is added with a null brush.
		/// </summary>
		internal static Brush GetBrushFromHighlightColor(HighlightColor? highlightColor)
		{
			if (highlightColor == null)
				return null;

			var key = (HighlightColor)highlightColor;
			Brush brush = null;
			bool cacheHit = HighlightBrushCache.TryGetValue(key, out brush);

			if (cacheHit)
				return brush;

			var resolvedColor = ColorUtilities.ResolveHighlightColor(highlightColor);
			brush = resolvedColor == null ? null : new SolidColorBrush(resolvedColor.Value);
			
			if (brush != null)
				brush.Freeze();

			HighlightBrushCache.Add(key, brush);
			return brush;
		}
		#endregion //GetBrushFromHighlightColor

		#region GetBrushFromShading

		/// <summary>
		/// A null shading gives a null brush; otherwise its background is resolved against the
		/// document and the result shares the color-keyed cache used by GetBrushFromColorInfo.
		/// </summary>
		internal static Brush GetBrushFromShading(Shading? shading, RichTextDocument document, AutomaticColorUsageType automaticColorUsageType)
		{
			if (shading == null)
				return null;

			Color colorValue = shading.Value.Background.GetResolvedColor(document, automaticColorUsageType);

			Brush brush = null;
			bool cacheHit = BrushCache.TryGetValue(colorValue, out brush);

			if (cacheHit)
				return brush;

			brush = new SolidColorBrush(colorValue);
			brush.Freeze();

			BrushCache.Add(colorValue, brush);
			return brush;
		}
		#endregion //GetBrushFromShading

		#region GetCompatibleLayoutManager

		/// <summary>
		/// Looks up the cache of the view's own editor by layout style and document; only WebLayout
		/// builds and caches a manager, so any other style returns null and caches nothing.
		/// </summary>
		internal static LayoutManagerBase GetCompatibleLayoutManager(
			RichDocumentViewLayoutStyle layoutStyle, RichDocumentView documentView)
		{
			var cacheKey = new LayoutManagerCacheKey(layoutStyle, documentView.Document);
			var xamRichTextEditor = documentView.RichTextEditor;
			LayoutManagerBase result = null;

			bool gotFromCache = xamRichTextEditor.LayoutManagerCache.TryGetValue(cacheKey, out result);
			if (gotFromCache)
				return result;

			switch (layoutStyle)
			{
				case RichDocumentViewLayoutStyle.WebLayout:

					result = new WebLayoutManager(LayoutProvider.MetricsProvider, documentView.Document, 0, xamRichTextEditor);
					xamRichTextEditor.LayoutManagerCache.Add(cacheKey, result);
					break;
			}

			return result;
		}
		#endregion //GetCompatibleLayoutManager

		#region GetSmallestTextAreaWidthInAllViews
		/// <summary>
		/// With fewer than two views the width is returned unchanged; otherwise it is capped by the
		/// other view's text area, using its actual width when positive and its desired width as a
		/// fallback, so a width of 600 against an other view of 450 gives 450.
		/// </summary>
		internal double GetSmallestTextAreaWidthInAllViews(RichDocumentView documentView, double width)
		{
			if (this.Views.Count < 2)
				return width;

			RichDocumentView otherView = this.Views[0] == documentView ? this.Views[1] : this.Views[0];

			if (otherView.Presenter != null)
			{
				RichDocumentViewTextArea textArea = otherView.Presenter.TextArea;

				if (textArea != null)
				{
					if (textArea.ActualWidth > 0)
						return Math.Min(width, textArea.ActualWidth);

					Size desiredSize = textArea.DesiredSize;

					if (desiredSize.Width > 0)
						return Math.Min(width, textArea.DesiredSize.Width);
				}
			}

			return width;
		}

		#endregion //GetSmallestTextAreaWidthInAllViews

		#region OnSplitOperationEnded

		/// <summary>
		/// Clearing the active splitter type first lets the visibility checks collapse whichever
		/// splitter the finished drag was holding open.
		/// </summary>
		internal void OnSplitOperationEnded()
		{
			_currentActiveSplitterType = CurrentActiveSplitterType.None;
			this.VerifySplitterVisibility();
			this.VerifyMiniSplitterVisibility();
		}

		#endregion //OnSplitOperationEnded

		#region OnSplitOperationStarted

		/// <summary>
		/// Must be called before the drag changes IsDocumentViewSplit, so the verification run by
		/// that change keeps the dragged splitter visible.
		/// </summary>
		internal void OnSplitOperationStarted(bool isMiniSplit)
		{
			_currentActiveSplitterType = isMiniSplit ? CurrentActiveSplitterType.Mini : CurrentActiveSplitterType.Regular;
		}

		#endregion //OnSplitOperationStarted

		#region RefreshAllViews
		/// <summary>
		/// Re-runs layer layout in each view without forcing line content to be rebuilt.
		/// </summary>
		internal void RefreshAllViews()
		{
			foreach (RichDocumentView view in this.Views)
				view.RefreshLayersLayout();
		}
		#endregion //RefreshAllViews

		#region SetFocusToActiveViewPresenter
		/// <summary>
		/// Does nothing when there is no active view or presenter, or when the presenter already
		/// reports focus, which avoids repeated focus moves during focus events.
		/// </summary>
		internal void SetFocusToActiveViewPresenter()
		{
			if (this.ActiveDocumentView != null && this.ActiveDocumentView.Presenter != null
				&& !this.ActiveDocumentView.Presenter.HasFocusResolved)
			{
				this.ActiveDocumentView.Presenter.ForceFocus();
			}
		}
		#endregion //SetFocusToActiveViewPresenter

		#region ShouldZoom
		/// <summary>
		/// Browser-hosted applications use Alt as the zoom modifier and all others use Ctrl.
		/// </summary>
		internal bool ShouldZoom()
		{
			if (BrowserInteropHelper.IsBrowserHosted)
			{
				return (Keyboard.Modifiers & ModifierKeys.Alt) > 0;
			}

			return (Keyboard.Modifiers & ModifierKeys.Control) > 0;
		}
		#endregion //ShouldZoom

		#region UpdateDpiFactor
		internal void UpdateDpiFactor()
		{
			Matrix matrix = Infragistics.Windows.Utilities.GetDeviceMatrix(true, this);
			// The factor is the inverse of the horizontal device scale, so a 1.5 scale gives about
			// 0.667.
			double factor = 1 / matrix.M11;
			Extent.LogicalToDevicePixelFactor = factor;
		}
		#endregion //UpdateDpiFactor

		#region UpdateScrollBarVisibilityAllViews

		/// <summary>
		/// With async true the update is posted to the dispatcher and runs after the current work;
		/// otherwise every view updates at once.
		/// </summary>
		internal void UpdateScrollBarVisibilityAllViews(bool @async = false)
		{
			if (@async)
			{
				this.Dispatcher.BeginInvoke(new
					Action(() =>
						{
							foreach (RichDocumentView view in this.Views)
								view.UpdateVisibilityOfScrollBars();
						}));
			}
			else
			{
				foreach (RichDocumentView view in this.Views)
					view.UpdateVisibilityOfScrollBars();
			}

		}

		#endregion //UpdateScrollBarVisibilityAllViews

		#endregion //Internal

		#region Private

		#region Event Handlers

		#region document_PropertyChanged

		private void document_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the document's IsReadOnly property matters here; other property changes are
			// ignored.
			if (e.PropertyName == "IsReadOnly")
			{
				this.NotifyViewsOfDocumentReadOnlyStatusChange();
			}
		}

		#endregion //document_PropertyChanged

		#region document_ContentChanged

		/// <summary>
		/// Can-execute state is refreshed both before the views react and after
		/// DocumentContentChanged is raised, so command sources see the state those handlers leave
		/// behind; format changes may alter the document background, so it is re-resolved.
		/// </summary>
		private void document_ContentChanged(object sender, DocumentContentChangedEventArgs e)
		{
			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));

			foreach (RichDocumentView view in Views)
			{
				view.OnDocumentContentChanged(sender, e);
			}

			this.RaiseDocumentContentChanged(e);

			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));

			if (e.ChangeType == DocumentChangeType.Format)
				this.UpdateDocumentBackground();
		}
		#endregion //document_ContentChanged

		#region Views_CollectionChanged

		private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any change to the view list can change which view is inactive.
			this.VerifyInactiveDocumentView();
		}
		#endregion //Views_CollectionChanged

		#region XamRichTextEditor_Loaded

		private void XamRichTextEditor_Loaded(object sender, RoutedEventArgs e)
		{
			_isLoaded = true;

			this.Loaded -= this.XamRichTextEditor_Loaded;

			// ActualHeight is tracked from load onward so scroll bars follow height changes that
			// do not go through MeasureOverride with a different available height.
			_actualHeightPropertyTracker =
				new PropertyValueTracker(this, "ActualHeight", OnActualHeightChanged);
		}

		#endregion //XamRichTextEditor_Loaded

		#endregion //Event Handlers

		#region Methods

		#region CreateDocForPreJittingFormatProviders

		/// <summary>
		/// One small document per thread, built on first pre-JIT and reused for every later
		/// provider on that thread.
		/// </summary>
		[ThreadStatic]
		private static RichTextDocument _docForPreJittingFormatProviders;

		private static RichTextDocument CreateDocForPreJittingFormatProviders()
		{
			var doc = new RichTextDocument();
			string textInserted;
			// A few characters of text give the providers real content to serialize.
			doc.AppendText("ABC", out textInserted);
			return doc;
		}

		#endregion //CreateDocForPreJittingFormatProviders

		#region EnsureCorrectNumberOfViewsForCurrentSplitStatus

		/// <summary>
		/// Without a document every view is removed. Otherwise the target count is 2 when split and
		/// 1 when not. Extra views are removed from index 0, and new views are inserted at index 0
		/// and copy their state from the last existing view. From [A], splitting inserts B to give
		/// [B, A], B copies A, and B ends Upper and A Lower. Unsplitting [B, A] removes B, and A
		/// becomes active if B was, and A is placed Center.
		/// </summary>
		internal void EnsureCorrectNumberOfViewsForCurrentSplitStatus()
		{
			if (this.Document == null)
			{
				if (this.Views.Count > 0)
					this.RemoveAllViews();

				return;
			}

			int newViewCount = this.IsDocumentViewSplit ? 2 : 1;
			ObservableCollection<RichDocumentView> views = this.Views;

			if (views.Count > newViewCount)
			{
				RichDocumentView removedView;

				while (views.Count > newViewCount)
				{
					removedView = views[0];

					this.RemoveView(removedView);
					removedView.OnUnloaded();
					this.RaiseViewUnloaded(new ViewEventArgs(removedView));
				}

				// When the removed view was the active one, the first remaining view takes over,
				// or no view is active when none remain.
				if (views.Count == 0)
				{
					this.ActiveDocumentView = null;
				}
				else if (!views.Contains(this.ActiveDocumentView))
				{
					this.ActiveDocumentView = views[0];
				}
			}

			while (views.Count < newViewCount)
			{
				RichDocumentView view = new RichDocumentView(this, RichDocumentViewLayoutStyle.WebLayout);

				// Computed before the insert, since GetNextViewLocation depends on the current
				// view count; the final loop below sets locations again for all views.
				view.ViewLocation = this.GetNextViewLocation();

				views.Insert(0, view);
				this.RichDocumentViewLayoutPanel.AddViewPresenter(view.Presenter);

				// A second view copies its state from the existing view so the new pane starts
				// from the same document state.
				if (views.Count > 1)
					view.InitializeFrom(views[views.Count - 1]);

				// Only the first view is activated, with the initial-activation flag set so
				// activation does not take focus from elsewhere in the window.
				if (views.Count == 1)
				{
					_performingInitialViewActivation = true;

					view.Activate();
				}

				// Layout is forced at once so the scroll manager has real sizes before the scroll
				// bar values and ranges are set.
				view.Presenter.InvalidateMeasure();

				view.Presenter.UpdateLayout();

				view.ScrollManager.UpdateScrollBarValues();
				view.ScrollManager.UpdateScrollBarRanges();

				// Focus moves to the first view only if the editor already had it.
				if (views.Count == 1 && this.HasFocus)
				{
					view.Presenter.Focus();
				}

				view.OnLoaded();
				this.RaiseViewLoaded(new ViewEventArgs(view));
			}

			// Locations are set again by index after all changes: one view is Center, and with two
			// the one at index 0 is Upper and the one at index 1 is Lower.
			if (views.Count == 1)
			{
				RichDocumentView primaryView = views[0];

				if (primaryView != null)
				{
					primaryView.ViewLocation = RichDocumentViewLocation.Center;
				}
			}
			else if (views.Count > 1)
			{
				RichDocumentView view;

				view = views[0];
				if (view != null)
				{
					view.ViewLocation = RichDocumentViewLocation.Upper;
				}

				view = views[1];
				if (view != null)
				{
					view.ViewLocation = RichDocumentViewLocation.Lower;
				}
			}
		}

		#endregion //EnsureCorrectNumberOfViewsForCurrentSplitStatus

		#region EnsureVisualStates

		private void EnsureVisualStates()
		{
		}
		#endregion //EnsureVisualStates

		#region _findReplaceManager_PropertyChanged

		/// <summary>
		/// A change in the match highlight count changes line content, so lines are rebuilt before
		/// refresh; any other find-and-replace property change only refreshes layers.
		/// </summary>
		private void _findReplaceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HighlightMatchesCount")
				this.ForceViewsToRebuildLineContentOnNextLayoutPass();

			this.RefreshAllViews();
		}
		#endregion //_findReplaceManager_PropertyChanged

		#region ForceViewsToRebuildLineContentOnNextLayoutPass

		private void ForceViewsToRebuildLineContentOnNextLayoutPass()
		{
			foreach (RichDocumentView view in this.Views)
			{
				view.ForceLayoutProvidersToRebuildLineContentOnNextLayoutPass();
			}
		}

		#endregion //ForceViewsToRebuildLineContentOnNextLayoutPass

		#region GetClosestView

		/// <summary>
		/// Assumes at least one view. With two, the point is compared with the top of the second
		/// view's text area host grid in editor coordinates, so if that top is at 300, a Y of 120
		/// picks view 0 and 300 picks view 1.
		/// </summary>
		private RichDocumentView GetClosestView(Point testPoint)
		{
			if (this.Views.Count == 1)
				return this.Views[0];

			Point point = 
				this.Views[1].Presenter.TextAreaHostGrid.TransformToVisual(this).Transform(new Point(0, 0));

			if (testPoint.Y < point.Y)
				return this.Views[0];
			else
				return this.Views[1];
		}
		#endregion //GetClosestView

		#region GetNextViewLocation
		private RichDocumentViewLocation GetNextViewLocation()
		{
			// Unsplit gives Center; when split the first view placed is Upper and any later one
			// Lower.
			if (this.IsDocumentViewSplit == false)
				return RichDocumentViewLocation.Center;

			if (this.Views.Count == 0)
				return RichDocumentViewLocation.Upper;

			return RichDocumentViewLocation.Lower;
		}
		#endregion //GetNextViewLocation

		#region GetNormalizedZoomLevelValue
		private double GetNormalizedZoomLevelValue(double zoomValue)
		{
			// Clamps into [MIN_ZOOM_LEVEL, MAX_ZOOM_LEVEL]; for example 0.05 becomes 0.2.
			return Math.Min(MAX_ZOOM_LEVEL, Math.Max(MIN_ZOOM_LEVEL, zoomValue));
		}
		#endregion //GetNormalizedZoomLevelValue

		#region GetValidTextAreaPointFromControlPoint

		/// <summary>
		/// Converts a control-relative point into text area coordinates and, when it falls outside
		/// the text area, clamps each axis to the host grid. With a 500 by 300 grid, (-10, 350)
		/// becomes (0, 299); a coordinate exactly equal to the grid size is left unchanged.
		/// </summary>
		private Point GetValidTextAreaPointFromControlPoint(Point testPointInControlCoordinates, RichDocumentView view)
		{
			RichDocumentViewTextArea textArea = view.Presenter.TextArea;

			Point testPointInTextAreaCoordinates =
				this.TransformToVisual(textArea).Transform(testPointInControlCoordinates);

			// if it is inside the textarea we're done
			if (textArea.ContainsPoint(testPointInTextAreaCoordinates))
				return testPointInTextAreaCoordinates;

			// otherwise we need to constrain to the textarea bouundaries
			Grid textAreaHostGrid = view.Presenter.TextAreaHostGrid;

			double X = testPointInTextAreaCoordinates.X;
			if (X < 0)
				X = 0;
			else
			if ( X > textAreaHostGrid.ActualWidth)
				X = textAreaHostGrid.ActualWidth - 1;

			double Y = testPointInTextAreaCoordinates.Y;
			if ( Y < 0)
				Y = 0;
			else
			if (Y > textAreaHostGrid.ActualHeight)
				Y = textAreaHostGrid.ActualHeight - 1;

			return new Point(X,Y);
		}

		#endregion //GetValidTextAreaPointFromControlPoint

		#region HookDocumentEvents

		/// <summary>
		/// Paired with UnhookDocumentEvents in ProcessDocumentChange, so only the current document
		/// raises events into this editor.
		/// </summary>
		private void HookDocumentEvents(RichTextDocument document)
		{
			if (document != null)
			{
				document.PropertyChanged += document_PropertyChanged;
				document.ContentChanged += document_ContentChanged;
			}
		}
		#endregion //HookDocumentEvents

		#region InitializeCommanding
		private void InitializeCommanding()
		{
			CommandSourceManager.RegisterCommandTarget(this);
			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
		}
		#endregion //InitializeCommanding

		#region InitializeHandlersForFrameworkCommands
		/// <summary>
		/// Maps WPF routed commands to the editor's own command types; ApplicationCommands.Delete
		/// and EditingCommands.Delete both map to the same Delete type.
		/// </summary>
		private static void InitializeHandlersForFrameworkCommands()
		{
			RegisterClassCommandBinding(ApplicationCommands.Cut, RichTextEditorCommandType.Cut);
			RegisterClassCommandBinding(ApplicationCommands.Copy, RichTextEditorCommandType.Copy);
			RegisterClassCommandBinding(ApplicationCommands.Paste, RichTextEditorCommandType.Paste);
			RegisterClassCommandBinding(ApplicationCommands.Undo, RichTextEditorCommandType.Undo);
			RegisterClassCommandBinding(ApplicationCommands.Redo, RichTextEditorCommandType.Redo);
			RegisterClassCommandBinding(ApplicationCommands.Delete, RichTextEditorCommandType.Delete);
			RegisterClassCommandBinding(ApplicationCommands.ContextMenu, RichTextEditorCommandType.ContextMenu);

			RegisterClassCommandBinding(EditingCommands.AlignCenter, RichTextEditorCommandType.AlignParagraphContentCenter);
			RegisterClassCommandBinding(EditingCommands.AlignJustify, RichTextEditorCommandType.AlignParagraphContentJustified);
			RegisterClassCommandBinding(EditingCommands.AlignLeft, RichTextEditorCommandType.AlignParagraphContentLeft);
			RegisterClassCommandBinding(EditingCommands.AlignRight, RichTextEditorCommandType.AlignParagraphContentRight);
			RegisterClassCommandBinding(EditingCommands.DecreaseFontSize, RichTextEditorCommandType.ShrinkFont);
			RegisterClassCommandBinding(EditingCommands.IncreaseFontSize, RichTextEditorCommandType.GrowFont);
			RegisterClassCommandBinding(EditingCommands.DecreaseIndentation, RichTextEditorCommandType.DecreaseIndentLevel);
			RegisterClassCommandBinding(EditingCommands.IncreaseIndentation, RichTextEditorCommandType.IncreaseIndentLevel);

			RegisterClassCommandBinding(EditingCommands.Delete, RichTextEditorCommandType.Delete);
			RegisterClassCommandBinding(EditingCommands.DeleteNextWord, RichTextEditorCommandType.DeleteNextWord);
			RegisterClassCommandBinding(EditingCommands.DeletePreviousWord, RichTextEditorCommandType.DeletePreviousWord);

			RegisterClassCommandBinding(EditingCommands.MoveDownByLine, RichTextEditorCommandType.MoveDown);
			RegisterClassCommandBinding(EditingCommands.MoveUpByLine, RichTextEditorCommandType.MoveUp);
			RegisterClassCommandBinding(EditingCommands.MoveDownByPage, RichTextEditorCommandType.MoveDownByPage);
			RegisterClassCommandBinding(EditingCommands.MoveUpByPage, RichTextEditorCommandType.MoveUpByPage);

			RegisterClassCommandBinding(EditingCommands.MoveRightByCharacter, RichTextEditorCommandType.MoveToNextCharacter);
			RegisterClassCommandBinding(EditingCommands.MoveLeftByCharacter, RichTextEditorCommandType.MoveToPreviousCharacter);
			RegisterClassCommandBinding(EditingCommands.MoveRightByWord, RichTextEditorCommandType.MoveToNextWord);
			RegisterClassCommandBinding(EditingCommands.MoveLeftByWord, RichTextEditorCommandType.MoveToPreviousWord);
			RegisterClassCommandBinding(EditingCommands.MoveToDocumentStart, RichTextEditorCommandType.MoveToStartOfDocument);
			RegisterClassCommandBinding(EditingCommands.MoveToDocumentEnd, RichTextEditorCommandType.MoveToEndOfDocument);
			RegisterClassCommandBinding(EditingCommands.MoveToLineStart, RichTextEditorCommandType.MoveToStartOfLine);
			RegisterClassCommandBinding(EditingCommands.MoveToLineEnd, RichTextEditorCommandType.MoveToEndOfLine);

			RegisterClassCommandBinding(EditingCommands.SelectUpByLine, RichTextEditorCommandType.SelectUp);
			RegisterClassCommandBinding(EditingCommands.SelectDownByLine, RichTextEditorCommandType.SelectDown);
			RegisterClassCommandBinding(EditingCommands.SelectDownByPage, RichTextEditorCommandType.SelectDownByPage);
			RegisterClassCommandBinding(EditingCommands.SelectUpByPage, RichTextEditorCommandType.SelectUpByPage);
			RegisterClassCommandBinding(EditingCommands.SelectRightByCharacter, RichTextEditorCommandType.SelectNextCharacter);
			RegisterClassCommandBinding(EditingCommands.SelectLeftByCharacter, RichTextEditorCommandType.SelectPreviousCharacter);
			RegisterClassCommandBinding(EditingCommands.SelectToDocumentStart, RichTextEditorCommandType.SelectToStartOfDocument);
			RegisterClassCommandBinding(EditingCommands.SelectToDocumentEnd, RichTextEditorCommandType.SelectToEndOfDocument);
			RegisterClassCommandBinding(EditingCommands.SelectToLineStart, RichTextEditorCommandType.SelectToStartOfLine);
			RegisterClassCommandBinding(EditingCommands.SelectToLineEnd, RichTextEditorCommandType.SelectToEndOfLine);

			RegisterClassCommandBinding(EditingCommands.ToggleBold, RichTextEditorCommandType.ToggleBoldFormatting);
			RegisterClassCommandBinding(EditingCommands.ToggleItalic, RichTextEditorCommandType.ToggleItalicFormatting);
			RegisterClassCommandBinding(EditingCommands.ToggleUnderline, RichTextEditorCommandType.ToggleSingleUnderlineFormatting);
			RegisterClassCommandBinding(EditingCommands.ToggleInsert, RichTextEditorCommandType.ToggleInsert);
			RegisterClassCommandBinding(EditingCommands.ToggleSubscript, RichTextEditorCommandType.ToggleSubscript);
			RegisterClassCommandBinding(EditingCommands.ToggleSuperscript, RichTextEditorCommandType.ToggleSuperscript);
			RegisterClassCommandBinding(EditingCommands.Backspace, RichTextEditorCommandType.Backspace);
			RegisterClassCommandBinding(EditingCommands.ToggleBullets, RichTextEditorCommandType.ToggleBullets);
			RegisterClassCommandBinding(EditingCommands.ToggleNumbering, RichTextEditorCommandType.ToggleNumbering);
		}


		/// <summary>
		/// Class-level bindings apply to every instance; each handler casts the sender back to the
		/// editor and builds a fresh RichTextEditorCommand for the mapped type on every call.
		/// </summary>
		private static void RegisterClassCommandBinding(RoutedUICommand applicationCommand, RichTextEditorCommandType richTextEditorCommandType)
		{
			CommandManager.RegisterClassCommandBinding(typeof(XamRichTextEditor),
				new CommandBinding(applicationCommand,
					new ExecutedRoutedEventHandler((object o, ExecutedRoutedEventArgs e) =>
					{
						XamRichTextEditor editor = (XamRichTextEditor)o;
						editor.HandleFrameworkCommandExecute(richTextEditorCommandType, e);
					}),
					new CanExecuteRoutedEventHandler((object o, CanExecuteRoutedEventArgs e) =>
					{
						XamRichTextEditor editor = (XamRichTextEditor)o;
						editor.HandleFrameworkCommandCanExecute(richTextEditorCommandType, e);
					})));
		}


		private void HandleFrameworkCommandExecute(RichTextEditorCommandType richTextEditorCommandType, ExecutedRoutedEventArgs e)
		{
			RichTextEditorCommand command = new RichTextEditorCommand(richTextEditorCommandType);

			// Execution goes through the same command object used for can-execute, so both paths
			// share the command's rules.
			command.Execute(this);
		}

		private void HandleFrameworkCommandCanExecute(RichTextEditorCommandType richTextEditorCommandType, CanExecuteRoutedEventArgs e)
		{
			RichTextEditorCommand command = new RichTextEditorCommand(richTextEditorCommandType);

			e.CanExecute = command.CanExecute(this);

			// When the editor cannot handle the command, routing continues so an ancestor's
			// binding can still handle it.
			if (e.CanExecute == false)
			{
				e.ContinueRouting = true;
			}
		}
		#endregion //InitializeHandlersForFrameworkCommands

		#region NotifyViewsOfDocumentChange

		private void NotifyViewsOfDocumentChange(
			RichTextDocument oldDocument,
			RichTextDocument newDocument)
		{
			// Each view receives both documents so it can detach from the old one and attach to
			// the new one.
			foreach (RichDocumentView view in this.Views)
			{
				view.OnDocumentChanged(oldDocument, newDocument);
			}
		}

		#endregion //NotifyViewsOfDocumentChange

		#region OnPendingNewDocumentContentChanged

		private void OnPendingNewDocumentContentChanged(object sender, DocumentContentChangedEventArgs e)
		{
			// Keeps only the first content change of a pending document and then unhooks, so
			// TriggerAsyncDocumentChangeProcessing replays a single DocumentContentChanged after
			// processing.
			if (_pendingDocumentChangeInfo != null)
			{
				_pendingDocumentChangeInfo.NewDocumentContentChangedEventArgs = e;
				_pendingDocumentChangeInfo.NewDocument.ContentChanged -= this.OnPendingNewDocumentContentChanged;
			}
		}

		#endregion //OnPendingNewDocumentContentChanged

		#region NotifyViewsOfDocumentReadOnlyStatusChange
		private void NotifyViewsOfDocumentReadOnlyStatusChange()
		{
			foreach (RichDocumentView view in this.Views)
			{
				view.OnDocumentReadOnlyStatusChange();
			}
		}

		#endregion //NotifyViewsOfDocumentReadOnlyStatusChange

		#region NotifyViewsOfImeStateChange

		/// <summary>
		/// Each view re-reads the IME state on its own.
		/// </summary>
		private void NotifyViewsOfImeStateChange()
		{
			foreach (RichDocumentView view in this.Views)
			{
				view.OnImeStateChanged();
			}
		}

		#endregion //NotifyViewsOfImeStateChange

		#region OnActualHeightChanged
		/// <summary>
		/// Recomputes scroll bar visibility at once rather than through the dispatcher.
		/// </summary>
		private void OnActualHeightChanged()
		{
			UpdateScrollBarVisibilityAllViews();
		}
		#endregion //OnActualHeightChanged

		#region OnInputMethodPropertyChanged

		private static void OnInputMethodPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			XamRichTextEditor editor = (XamRichTextEditor)d;
			editor.NotifyViewsOfImeStateChange();
		}

		#endregion //OnInputMethodPropertyChanged

		#region ProcessDocumentChange
		/// <summary>
		/// The order matters: views are created or removed first so they exist before being told
		/// about the new document, then document events move from the old to the new document,
		/// cached layout managers for the old document are disposed, and DocumentChanged is raised.
		/// The background is forced to re-resolve, undo logging is stopped when disabled, and caret
		/// locations are initialized in a dispatcher callback after the current work.
		/// </summary>
		private void ProcessDocumentChange(XamRichTextEditor.DocumentChangeInfo documentChangeInfo)
		{
			this.EnsureCorrectNumberOfViewsForCurrentSplitStatus();
			this.NotifyViewsOfDocumentChange(documentChangeInfo.OldDocument, documentChangeInfo.NewDocument);

			this.UnhookDocumentEvents(documentChangeInfo.OldDocument);
			this.HookDocumentEvents(documentChangeInfo.NewDocument);

			this.RemoveCachedLayoutManagersForDocument(documentChangeInfo.OldDocument);

			this.RaiseDocumentChanged(
				new DocumentChangedEventArgs(documentChangeInfo.OldDocument, documentChangeInfo.NewDocument));

			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));

			_lastDocumentBackgroundResolved = null; // Force an update on the next pass...
			this.UpdateDocumentBackground();

			if (this.IsUndoEnabled == false && documentChangeInfo.NewDocument != null)
			{
				documentChangeInfo.NewDocument.StopUndoLogging();
			}

			this.Dispatcher.BeginInvoke(
				new Action(() =>
				{
				foreach (RichDocumentView view in this.Views)
				{
					view.Caret.InitializeLocation();
				}
			}));
		}

		#endregion //ProcessDocumentChange

		#region RemoveAllViews
		private void RemoveAllViews()
		{
			ObservableCollection<RichDocumentView> views = this.Views;

			// Iterates backwards because RemoveView removes from the same collection, which keeps
			// the remaining indices valid.
			for (int i = views.Count - 1; i > -1; i--)
				this.RemoveView(views[i]);
		}
		#endregion //RemoveAllViews

		#region RemoveCachedLayoutManagersForDocument
		private void RemoveCachedLayoutManagersForDocument(RichTextDocument document)
		{
			// Null comes from the first assignment, which has no old document.
			if (document == null)
				return;

			var cache = this.LayoutManagerCache;

			// ...Get the cache keys linked to this document...
			List<LayoutManagerCacheKey> layoutManagersToRemove = new List<LayoutManagerCacheKey>();
			// Keys are gathered into a separate list first because removing entries while
			// enumerating the cache's keys would invalidate the enumeration.
			foreach (LayoutManagerCacheKey key in cache.Keys)
			{
				if (key.Document == document)
					layoutManagersToRemove.Add(key);
			}

			// ...Kill and remove all LayoutManagers linked to the document...
			foreach (LayoutManagerCacheKey cacheKey in layoutManagersToRemove)
			{
				cache[cacheKey].Dispose();
				cache.Remove(cacheKey);
			}
		}
		#endregion //RemoveCachedLayoutManagersForDocument

		#region RemoveView
		/// <summary>
		/// Margin presenters and the view presenter are removed from the panel before the view
		/// leaves Views, whose removal then triggers the inactive view check.
		/// </summary>
		private void RemoveView(RichDocumentView view)
		{
			// Tell the presenter to remove the margin presenters...
			view.Presenter.RemoveAllMarginPresenters();

			// Now remove the element from the layout panel...
			this.RichDocumentViewLayoutPanel.RemoveViewPresenter(view.Presenter);

			this.Views.Remove(view);
		}
		#endregion //RemoveView

		#region TriggerAsyncDocumentChangeProcessing

		private void TriggerAsyncDocumentChangeProcessing()
		{
			// Check to see if we have an async document change to process - this waiting happens because we
			// need to arrange and measure the control at least once before we process the document change...
			if (_pendingDocumentChangeInfo != null)
			{
				// The pending record is checked again inside the callback because several measures
				// can post callbacks before any of them runs; the first one processes the change
				// and sets the record to null, and later ones find nothing to do.
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (_pendingDocumentChangeInfo != null)
					{
						this.ProcessDocumentChange(_pendingDocumentChangeInfo);

						DocumentContentChangedEventArgs documentContentChangedEventArgs =
							_pendingDocumentChangeInfo.NewDocumentContentChangedEventArgs;

						// The record is cleared before the saved content change is raised, so a
						// handler that assigns a new Document starts a fresh pending change
						// instead of being overwritten.
						_pendingDocumentChangeInfo = null;

						if (documentContentChangedEventArgs != null)
						{
							this.RaiseDocumentContentChanged(documentContentChangedEventArgs);
						}
					}
				}));
			}
		}

		#endregion //TriggerAsyncDocumentChangeProcessing

		#region UnhookDocumentEvents

		private void UnhookDocumentEvents(RichTextDocument document)
		{
			if (document != null)
			{
				// Safe to call for a document that was never hooked, since removing a handler that
				// was not added leaves the event unchanged.
				document.PropertyChanged -= this.document_PropertyChanged;
				document.ContentChanged -= this.document_ContentChanged;
			}
		}
		#endregion //UnhookDocumentEvents

		#region UpdateDocumentBackground

		private void UpdateDocumentBackground()
		{
			// Without a document the property falls back to its default brush and the last
			// resolved value is reset, so the next document always gets a fresh brush.
			if (this.Document == null)
			{
				this.ClearValue(DocumentBackgroundProperty);
				_lastDocumentBackgroundResolved = null;
				return;
			}

			ColorInfo lastDocumentBackgroundResolved = this.Document.BackgroundResolved;

			// Compared with ColorInfo's != operator; an equal value leaves the existing brush in
			// place.
			if (lastDocumentBackgroundResolved != _lastDocumentBackgroundResolved)
			{
				this.DocumentBackground =
					XamRichTextEditor.GetBrushFromColorInfo(lastDocumentBackgroundResolved, this.Document, AutomaticColorUsageType.Background);

				_lastDocumentBackgroundResolved = lastDocumentBackgroundResolved;
			}
		}

		#endregion //UpdateDocumentBackground

		#region UpdateScrollbarRangesForAllViews

		private void UpdateScrollbarRangesForAllViews(bool @async = false)
		{
			// Recomputes each view's scroll bar ranges synchronously.
			foreach (RichDocumentView view in this.Views)
			{
				view.ScrollManager.UpdateScrollBarRanges();
			}
		}

		#endregion //UpdateScrollbarRangesForAllViews

		#region VerifyInactiveDocumentView
		/// <summary>
		/// The inactive view is the first view that is not active; with fewer than two views, or
		/// when both match the active view, it is null.
		/// </summary>
		private void VerifyInactiveDocumentView()
		{
			ObservableCollection<RichDocumentView> views = this.Views;

			if (views.Count > 1)
			{
				if (views[0] != this.ActiveDocumentView)
				{
					this.InactiveDocumentView = views[0];
				}
				else if (views[1] != this.ActiveDocumentView)
				{
					this.InactiveDocumentView = views[1];
				}
				else
				{
					this.InactiveDocumentView = null;
				}
			}
			else
			{
				this.InactiveDocumentView = null;
			}
		}
		#endregion //VerifyInactiveDocumentView

		#region VerifyMiniSplitterVisibility
		/// <summary>
		/// The mini splitter is shown when splitting is allowed, the height is finite and the view
		/// is not split; otherwise it is collapsed unless a mini splitter drag is in progress,
		/// which keeps a drag from losing its handle.
		/// </summary>
		private void VerifyMiniSplitterVisibility()
		{
			if (this.AllowDocumentViewSplitting && !_measuredWithInfiniteHeight)
			{
				if (!this.IsDocumentViewSplit)
				{
					this.HorizontalMiniSplitterVisibility = Visibility.Visible;
				}
				else
				if (_currentActiveSplitterType != CurrentActiveSplitterType.Mini)
					this.HorizontalMiniSplitterVisibility = Visibility.Collapsed;
			}
			else
			if (_currentActiveSplitterType != CurrentActiveSplitterType.Mini)
				this.HorizontalMiniSplitterVisibility = Visibility.Collapsed;
		}
		#endregion //VerifyMiniSplitterVisibility

		#region VerifySplitStatus
		/// <summary>
		/// Returns early before the template or initialization; a split changed from outside
		/// recentres the splitter at 0.5, while one changed through IsDocumentViewSplitInternal
		/// keeps its position. Visibility is then updated, the view count enforced and command
		/// can-execute state refreshed.
		/// </summary>
		private void VerifySplitStatus()
		{
			if (_richDocumentViewLayoutPanel == null)
				return;

			// Need to do this check because certain internal propeties are verified before this.IsInitialized is true...
			if (!this.IsInitialized)
				return;

			if (_splitStatusSetInternally == false)
				this.RichDocumentViewLayoutPanel.HorizontalSplitterPosition = 0.5;

			_splitStatusSetInternally = false;

			this.VerifySplitterVisibility();
			this.VerifyMiniSplitterVisibility();
			this.EnsureCorrectNumberOfViewsForCurrentSplitStatus();
			CommandSourceManager.NotifyCanExecuteChanged(typeof(RichTextEditorCommand));
		}
		#endregion //VerifySplitStatus

		#region VerifySplitterVisibility
		private void VerifySplitterVisibility()
		{
			// A split view always shows the regular splitter; when not split it is collapsed
			// unless a regular splitter drag is still in progress.
			if (this.IsDocumentViewSplit)
			{
				this.HorizontalSplitterVisibility = Visibility.Visible;
				return;
			}

			if (_currentActiveSplitterType != CurrentActiveSplitterType.Regular)
				this.HorizontalSplitterVisibility = Visibility.Collapsed;
		}
		#endregion //VerifySplitterVisibility

		#region PreJitFormatProvider

		/// <summary>
		/// Handles one queued provider per call and posts the next call before doing the work, so
		/// the chain continues after early returns and stops only when the queue is empty. TryAdd
		/// lets only the first provider of each type run, and image providers are marked done
		/// without saving. Saving the small document into a throwaway stream runs the provider's
		/// save path once, and any exception is ignored.
		/// </summary>
		private void PreJitFormatProvider()
		{
			// Use the Background priority so that the task will yield to other UI updates...
			SerializationProviderBase provider;
			if (_formatProvidersPendingPreJit.TryDequeue(out provider))
			{
				// Queue up another task now...
				this.Dispatcher.BeginInvoke(new Action(this.PreJitFormatProvider),
					DispatcherPriority.Background);


				string typeFullName = provider.GetType().FullName;

				if (_formatProvidersCompletedPreJit.TryAdd(typeFullName, false))
				{
					if (provider is ImageSerializationProvider)
					{
						// ImageSerializationProvider doesn't behave the same way plan-text and RTF do; it actually needs the
						// TextElement with the image, but the plain text provider and rtf provider just need the Origin property
						// of the selection.  Creating all TextElements just to save the origin would be too expensive, so
						// we'll avoid prejitting the image provider.
						return;
					}

					if (_docForPreJittingFormatProviders == null)
					{
						_docForPreJittingFormatProviders = XamRichTextEditor.CreateDocForPreJittingFormatProviders();
					}

					try
					{
						using (MemoryStream stream = new MemoryStream())
						{
							_docForPreJittingFormatProviders.Save(provider, stream);
						}
					}
					catch
					{
						// ignore exceptions
					}

				}
			}
		}

		#endregion //PreJitFormatProvider

		#endregion //Methods
		#endregion //Private

		#endregion //Methods

		#region Events

		#region ActiveDocumentViewChanged
		/// <summary>
		/// Called when the active document view has been modified.
		/// </summary>
		protected virtual void OnActiveDocumentViewChanged(ActiveDocumentViewChangedEventArgs args)
		{
			// The delegate is copied to a local so it cannot become null between the check and the
			// call if a handler unsubscribes on another thread.
			EventHandler<ActiveDocumentViewChangedEventArgs> handler = this.ActiveDocumentViewChanged;

			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Other classes raise events through these internal Raise methods, which call the
		/// protected virtual On methods, so a subclass override sees every raise.
		/// </summary>
		internal void RaiseActiveDocumentViewChanged(ActiveDocumentViewChangedEventArgs args)
		{
			this.OnActiveDocumentViewChanged(args);
		}

		/// <summary>
		/// Occurs when the a different document view has been activated.
		/// </summary>
		public event EventHandler<ActiveDocumentViewChangedEventArgs> ActiveDocumentViewChanged;
		#endregion //ActiveDocumentViewChanged

		#region ClipboardOperationExecuting
		/// <summary>
		/// Called when a clipboard operation is about to execute.
		/// </summary>
		protected virtual void OnClipboardOperationExecuting(RichTextClipboardOperationCancelEventArgs args)
		{
			EventHandler<RichTextClipboardOperationCancelEventArgs> handler = this.ClipboardOperationExecuting;

			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Handlers receive the cancel arguments before the clipboard operation runs; this method
		/// only delivers them.
		/// </summary>
		internal void RaiseClipboardOperationExecuting(RichTextClipboardOperationCancelEventArgs args)
		{
			this.OnClipboardOperationExecuting(args);
		}

		/// <summary>
		/// Occurs just prior to the execution of a clipboard operation.
		/// </summary>
		public event EventHandler<RichTextClipboardOperationCancelEventArgs> ClipboardOperationExecuting;
		#endregion //ClipboardOperationExecuting

		#region ClipboardOperationExecuted
		/// <summary>
		/// Called when a clipboard operation has executed.
		/// </summary>
		protected virtual void OnClipboardOperationExecuted(RichTextClipboardOperationEventArgs args)
		{
			EventHandler<RichTextClipboardOperationEventArgs> handler = this.ClipboardOperationExecuted;

			if (handler != null)
				handler(this, args);
		}

		internal void RaiseClipboardOperationExecuted(RichTextClipboardOperationEventArgs args)
		{
			this.OnClipboardOperationExecuted(args);
		}

		/// <summary>
		/// Occurs just after the execution of a clipboard operation.
		/// </summary>
		public event EventHandler<RichTextClipboardOperationEventArgs> ClipboardOperationExecuted;
		#endregion //ClipboardOperationExecuted

		#region ContextMenuOpening
		/// <summary>
		/// Called when the XamRichTextEditor's context menu is about to open.
		/// </summary>
		protected virtual void OnContextMenuOpening(ContextMenuOpeningEventArgs args)
		{
			EventHandler<ContextMenuOpeningEventArgs> handler = this.ContextMenuOpening;

			if (handler != null)
				handler(this, args);
		}

		internal void RaiseContextMenuOpening(ContextMenuOpeningEventArgs args)
		{
			this.OnContextMenuOpening(args);
		}

		/// <summary>
		/// Occurs just prior to the display of the context menu.
		/// </summary>
		public event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening;
		#endregion //ContextMenuOpening

		#region ContextMenuClosing
		/// <summary>
		/// Called when the XamRichTextEditor's context menu is about to close.
		/// </summary>
		protected virtual void OnContextMenuClosing(ContextMenuClosingEventArgs args)
		{
			EventHandler<ContextMenuClosingEventArgs> handler = this.ContextMenuClosing;

			if (handler != null)
				handler(this, args);
		}

		internal void RaiseContextMenuClosing(ContextMenuClosingEventArgs args)
		{
			this.OnContextMenuClosing(args);
		}

		/// <summary>
		/// Occurs just prior to the closing of the context menu.
		/// </summary>
		public event EventHandler<ContextMenuClosingEventArgs> ContextMenuClosing;
		#endregion //ContextMenuClosing

		#region DocumentChanged
		/// <summary>
		/// Called when XamRichTextEditor.Document is changed.
		/// </summary>
		protected virtual void OnDocumentChanged(DocumentChangedEventArgs args)
		{
			EventHandler<DocumentChangedEventArgs> handler = this.DocumentChanged;

			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raised by ProcessDocumentChange after views, event hooks and cached layout managers have
		/// been updated for the new document.
		/// </summary>
		internal void RaiseDocumentChanged(DocumentChangedEventArgs args)
		{
			this.OnDocumentChanged(args);
		}

		/// <summary>
		/// Occurs when the XamRichTextEditor.Document property has been changed.
		/// </summary>
		public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
		#endregion //DocumentChanged

		#region DocumentContentChanged
		/// <summary>
		/// Called when the document is changed
		/// </summary>
		protected virtual void OnDocumentContentChanged(DocumentContentChangedEventArgs args)
		{
			EventHandler<DocumentContentChangedEventArgs> handler = this.DocumentContentChanged;

			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raised for each forwarded document content change and for the one replayed after a
		/// deferred document change.
		/// </summary>
		internal void RaiseDocumentContentChanged(DocumentContentChangedEventArgs args)
		{
			this.OnDocumentContentChanged(args);
		}

		/// <summary>
		/// Occurs when the content of the document has changed.
		/// </summary>
		public event EventHandler<DocumentContentChangedEventArgs> DocumentContentChanged;
		#endregion //DocumentContentChanged

		#region HyperlinkExecuting
		/// <summary>
		/// Occurs just before a hyperlink has been executed.
		/// </summary>
		protected virtual void OnHyperlinkExecuting(HyperlinkExecutingEventArgs args)
		{
			EventHandler<HyperlinkExecutingEventArgs> handler = this.HyperlinkExecuting;

			if (handler != null)
				handler(this, args);
		}

		internal void RaiseHyperlinkExecuting(HyperlinkExecutingEventArgs args)
		{
			this.OnHyperlinkExecuting(args);
		}

		/// <summary>
		/// Occurs just prior to the execution of a hyperlink.
		/// </summary>
		public event EventHandler<HyperlinkExecutingEventArgs> HyperlinkExecuting;
		#endregion //HyperlinkExecuting

		#region SelectionChanged
		/// <summary>
		/// Called when the selection changes
		/// </summary>
		protected virtual void OnSelectionChanged(RichTextSelectionChangedEventArgs args)
		{
			EventHandler<RichTextSelectionChangedEventArgs> handler = this.SelectionChanged;

			if (handler != null)
				handler(this, args);
		}

		internal void RaiseSelectionChanged(RichTextSelectionChangedEventArgs args)
		{
			this.OnSelectionChanged(args);
		}

		/// <summary>
		/// Occurs when the selection has changed.
		/// </summary>
		public event EventHandler<RichTextSelectionChangedEventArgs> SelectionChanged;
		#endregion //SelectionChanged

		#region SplitStatusChanged
		/// <summary>
		/// Called when the value of the IsDocumentViewSplit property has been changed.
		/// </summary>
		protected virtual void OnSplitStatusChanged(SplitStatusChangedEventArgs args)
		{
			EventHandler<SplitStatusChangedEventArgs> handler = this.SplitStatusChanged;

			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raised only from the IsDocumentViewSplit callback, and only when the editor is loaded,
		/// initialized and has its layout panel.
		/// </summary>
		internal void RaiseSplitStatusChanged(SplitStatusChangedEventArgs args)
		{
			this.OnSplitStatusChanged(args);
		}

		/// <summary>
		/// Occurs when the status of splitting has been changed.
		/// </summary>
		public event EventHandler<SplitStatusChangedEventArgs> SplitStatusChanged;
		#endregion //SplitStatusChanged

		#region ViewLoaded
		/// <summary>
		/// Called when a view is loaded
		/// </summary>
		protected virtual void OnViewLoaded(ViewEventArgs args)
		{
			EventHandler<ViewEventArgs> handler = this.ViewLoaded;

			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raised after the new view has been laid out and its OnLoaded has run.
		/// </summary>
		internal void RaiseViewLoaded(ViewEventArgs args)
		{
			this.OnViewLoaded(args);
		}

		/// <summary>
		/// Occurs just after the loading of a document view.
		/// </summary>
		public event EventHandler<ViewEventArgs> ViewLoaded;
		#endregion //ViewLoaded

		#region ViewUnloaded
		/// <summary>
		/// Called when a view is unloaded
		/// </summary>
		protected virtual void OnViewUnloaded(ViewEventArgs args)
		{
			EventHandler<ViewEventArgs> handler = this.ViewUnloaded;

			if (handler != null)
				handler(this, args);
		}

		/// <summary>
		/// Raised when the view count is reduced for the split status, after the view's OnUnloaded
		/// has run.
		/// </summary>
		internal void RaiseViewUnloaded(ViewEventArgs args)
		{
			this.OnViewUnloaded(args);
		}

		/// <summary>
		/// Occurs just after the unloading of a document view.
		/// </summary>
		public event EventHandler<ViewEventArgs> ViewUnloaded;
		#endregion //ViewUnloaded

		#endregion //Events

		#region ICommandTarget

		/// <summary>
		/// RichTextEditorCommand sources receive this editor as their parameter; every other
		/// command gets null.
		/// </summary>
		object ICommandTarget.GetParameter(CommandSource source)
		{
			if (source.Command is RichTextEditorCommand)
			{
				return this;
			}

			return null;
		}

		/// <summary>
		/// A command source with an explicit parameter is supported only when that parameter is
		/// this editor, which keeps commands bound to another editor from reaching this one;
		/// without a parameter any RichTextEditorCommand is supported.
		/// </summary>
		bool ICommandTarget.SupportsCommand(ICommand command)
		{
			CommandBase commandBase = command as CommandBase;
			if (commandBase != null && commandBase.CommandSource != null && commandBase.CommandSource.Parameter != null)
			{
				return commandBase.CommandSource.Parameter == this;
			}

			return command is RichTextEditorCommand;
		}

		#endregion //ICommandTarget

		#region IRichTextEditor

		/// <summary>
		/// Returns one rectangle per view in Views order, so the array is empty with no document
		/// and has two entries when split.
		/// </summary>
		Rect[] IRichTextEditor.ViewPorts
		{
			get
			{
				int count = this.Views.Count;

				Rect[] rects = new Rect[count];

				for (int i = 0; i < count; i++)
					rects[i] = this.Views[i].GetOverallLayoutRectOfTextLayerViewport();

				return rects;
			}
		}
		#endregion //IRichTextEditor

		#region DocumentChangeInfo Class

		/// <summary>
		/// Holds both documents of a Document change, plus the first content change of the new
		/// document while the change is pending.
		/// </summary>
		private class DocumentChangeInfo
		{
			internal DocumentChangeInfo(RichTextDocument oldDocument, RichTextDocument newDocument)
			{
				this.OldDocument = oldDocument;
				this.NewDocument = newDocument;
			}

			internal RichTextDocument OldDocument { get; set; }
			internal RichTextDocument NewDocument { get; set; }
			/// <summary>
			/// Filled by OnPendingNewDocumentContentChanged only while the change is pending, and
			/// raised again after the change is processed.
			/// </summary>
			internal DocumentContentChangedEventArgs NewDocumentContentChangedEventArgs { get; set; }
		}

		#endregion //DocumentChangeInfo Class

		#region LayoutManagerCacheKey Struct

		/// <summary>
		/// Cache key for layout managers: two keys are equal when the layout style matches and the
		/// documents compare equal with ==, and the hash combines both with XOR.
		/// </summary>
		private struct LayoutManagerCacheKey : IEquatable<LayoutManagerCacheKey>
		{
			#region Member Variables

			private RichDocumentViewLayoutStyle _layoutStyle;
			private RichTextDocument _document;

			#endregion //Member Variables

			#region Constructor
			internal LayoutManagerCacheKey(RichDocumentViewLayoutStyle layoutStyle, RichTextDocument document)
			{
				_layoutStyle = layoutStyle;
				_document = document;
			}
			#endregion //Constructor

			#region Base Class Overrides

			#region GetHashCode

			public override int GetHashCode()
			{
				return _layoutStyle.GetHashCode() ^ _document.GetHashCode();
			}

			#endregion //GetHashCode

			#region Equals

			public override bool Equals(object obj)
			{
				return obj is LayoutManagerCacheKey && this == (LayoutManagerCacheKey)obj;
			}

			#endregion //Equals

			#endregion //Base Class Overrides

			#region IEquatable<LayoutManagerCacheKey> Members

			public bool Equals(LayoutManagerCacheKey other)
			{
				return this == other;
			}

			#endregion //IEquatable<LayoutManagerCacheKey> Members

			#region Properties

			#region Document

			internal RichTextDocument Document
			{
				get
				{
					return _document;
				}
			}

			#endregion //Document

			#endregion //Properties
		
			#region Operators

			public static bool operator ==(
				LayoutManagerCacheKey item1, LayoutManagerCacheKey item2)
			{
				return item1._layoutStyle == item2._layoutStyle && item1._document == item2._document;
			}

			public static bool operator !=(
				LayoutManagerCacheKey item1, LayoutManagerCacheKey item2)
			{
				return !(item1 == item2);
			}

			#endregion //Operators
		}

		#endregion //LayoutManagerCacheKey Struct

		#region CurrentActiveSplitterType
		/// <summary>
		/// None means no splitter drag is in progress; the other two tell the visibility checks
		/// which splitter must stay visible during a drag.
		/// </summary>
		private enum CurrentActiveSplitterType
		{
			None,
			Regular,
			Mini
		}
		#endregion //CurrentActiveSplitterType
	}
}
