using System.ComponentModel;
using System.Windows;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// Base of the layers of the text area that render the document's content for one <see cref="Documents.RichText.LayoutPlane"/>.
	/// The layer gets its root <see cref="LayoutProvider"/> from the view, discards it when unloaded, and renders again when the
	/// view's layout manager completes a layout.
	/// </summary>
	internal abstract class ContentAdornmentLayerBase : ContentElementHostBase
	{
		#region Member Variables

		private LayoutProvider _layoutProvider;
		private LayoutManagerBase _observedLayoutManager;

		#endregion //Member Variables

		#region Constructor

		protected ContentAdornmentLayerBase(RichDocumentView documentView)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this.DocumentView = documentView;

			this.Loaded += new RoutedEventHandler(this.OnLoaded);
			this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
		}

		#endregion //Constructor

		#region Properties

		#region DocumentView

		/// <summary>
		/// Gets the view whose content the layer renders.
		/// </summary>
		internal RichDocumentView DocumentView { get; private set; }

		#endregion //DocumentView

		#region LayoutProvider

		/// <summary>
		/// Gets the root layout provider of the layer, or null until the layer is measured (and after the provider was disposed).
		/// </summary>
		public override LayoutProvider LayoutProvider
		{
			get { return this._layoutProvider; }
		}

		#endregion //LayoutProvider

		#endregion //Properties

		#region Methods

		#region ClearChildren

		/// <summary>
		/// Removes all content; called when the layout provider is disposed, so the layer gets a new provider on its next measure.
		/// </summary>
		public override void ClearChildren()
		{
			base.ClearChildren();

			this._layoutProvider = null;
			this.InvalidateMeasure();
		}

		#endregion //ClearChildren

		#region GetLayoutProviderForMeasure

		/// <summary>
		/// Returns the view's layout provider for this layer (created by the view when needed), or null when the view has no document.
		/// </summary>
		protected override LayoutProvider GetLayoutProviderForMeasure()
		{
			RichDocumentView documentView = this.DocumentView;

			if (documentView.RichTextEditor == null || documentView.Document == null)
				return null;

			this.ObserveLayoutManager(documentView.LayoutManager);
			this._layoutProvider = documentView.GetLayoutProviderForContentElementHost(this, this.LayoutPlane);

			return this._layoutProvider;
		}

		#endregion //GetLayoutProviderForMeasure

		#region ObserveLayoutManager

		private void ObserveLayoutManager(LayoutManagerBase layoutManager)
		{
			if (this._observedLayoutManager == layoutManager)
				return;

			if (this._observedLayoutManager != null)
				this._observedLayoutManager.PropertyChanged -= new PropertyChangedEventHandler(this.OnLayoutManagerPropertyChanged);

			this._observedLayoutManager = layoutManager;

			if (layoutManager != null)
				layoutManager.PropertyChanged += new PropertyChangedEventHandler(this.OnLayoutManagerPropertyChanged);
		}

		#endregion //ObserveLayoutManager

		#endregion //Methods

		#region Event Handlers

		#region OnLayoutManagerPropertyChanged

		private void OnLayoutManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "Status" || sender != this._observedLayoutManager)
				return;

			// A new layout (e.g. for a new width) can move text without changing the layout's extent, the only layout change for
			// which the view drops the caret positions it caches.
			this.DocumentView.ClearCaretLayoutInfoCache();

			// The view's own handler refreshes the adornment layers.
			if (this._observedLayoutManager.Status == LayoutManagerProcessStatus.NormalCompleted)
				this.InvalidateMeasure();
		}

		#endregion //OnLayoutManagerPropertyChanged

		#region OnLoaded

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.InvalidateMeasure();
		}

		#endregion //OnLoaded

		#region OnUnloaded

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			this.ObserveLayoutManager(null);
			this.DocumentView.DiscardLayoutProviderForContentElementHost(this);
			this._layoutProvider = null;
		}

		#endregion //OnUnloaded

		#endregion //Event Handlers
	}
}
