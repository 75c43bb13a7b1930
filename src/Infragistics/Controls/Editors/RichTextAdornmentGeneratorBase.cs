using Infragistics.Controls.Editors.Primitives;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Base class of the objects that create and update the adornments (caret, selection, edit glyphs) of one
	/// <see cref="AdornmentLayer"/> of a <see cref="RichDocumentView"/>'s text area.
	/// </summary>
	/// <remarks>
	/// A generator may be created before the view's text area exists; its <see cref="AdornmentLayer"/> is then null until
	/// <see cref="OnTextAreaInitialized"/> is called.
	/// </remarks>
	internal abstract class RichTextAdornmentGeneratorBase
	{
		#region Member Variables

		private readonly AdornmentLayerInfo _layerInfo;
		private AdornmentLayer _adornmentLayer;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a generator for the given layer of the view's text area.
		/// </summary>
		/// <param name="documentView">The view whose text area shows the adornments.</param>
		/// <param name="layerInfo">The layer that shows the adornments.</param>
		protected RichTextAdornmentGeneratorBase(RichDocumentView documentView, AdornmentLayerInfo layerInfo)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(layerInfo, "layerInfo");

			this.DocumentView = documentView;
			this.RichTextEditor = documentView.RichTextEditor;
			this._layerInfo = layerInfo;

			this.ConnectToAdornmentLayer();
		}

		#endregion //Constructor

		#region Properties

		#region AdornmentLayer

		/// <summary>
		/// Gets the layer on which the adornments are shown, or null while the view has no text area.
		/// </summary>
		protected AdornmentLayer AdornmentLayer
		{
			get { return this._adornmentLayer; }
		}

		#endregion //AdornmentLayer

		#region DocumentView

		/// <summary>
		/// Gets the view whose adornments this instance generates.
		/// </summary>
		protected RichDocumentView DocumentView { get; private set; }

		#endregion //DocumentView

		#region RichTextEditor

		/// <summary>
		/// Gets the editor that owns the view.
		/// </summary>
		protected XamRichTextEditor RichTextEditor { get; private set; }

		#endregion //RichTextEditor

		#endregion //Properties

		#region Methods

		#region OnRefreshAdornments

		/// <summary>
		/// Invoked after a layout pass of the text area that followed an invalidation of the layer; updates the adornments.
		/// </summary>
		protected internal abstract void OnRefreshAdornments();

		#endregion //OnRefreshAdornments

		#region OnTextAreaInitialized

		/// <summary>
		/// Invoked when the view's text area has been loaded; connects the generator to its layer on that text area.
		/// </summary>
		protected internal virtual void OnTextAreaInitialized()
		{
			this.ConnectToAdornmentLayer();
		}

		#endregion //OnTextAreaInitialized

		#region OnUnloaded

		/// <summary>
		/// Invoked when the view drops the generator; removes the adornments and unhooks events.
		/// </summary>
		protected internal abstract void OnUnloaded();

		#endregion //OnUnloaded

		#region ConnectToAdornmentLayer

		private void ConnectToAdornmentLayer()
		{
			RichDocumentView documentView = this.DocumentView;
			RichDocumentViewTextArea textArea = documentView.HasPresenter ? documentView.Presenter.TextArea : null;

			if (textArea == null)
				return;

			AdornmentLayer layer = textArea.AdornmentLayersManager.GetAdornmentLayer(this._layerInfo);

			if (layer == null)
				return;

			this._adornmentLayer = layer;
			layer.Generator = this;
		}

		#endregion //ConnectToAdornmentLayer

		#endregion //Methods
	}
}
