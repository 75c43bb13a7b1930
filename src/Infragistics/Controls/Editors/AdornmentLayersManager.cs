using System.Collections.Generic;
using System.Windows;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Creates and invalidates the layers of a <see cref="RichDocumentViewTextArea"/>: the content layer that renders the
	/// document's text and the adornment layers (selection, edit glyphs, caret) above it.
	/// </summary>
	internal class AdornmentLayersManager
	{
		#region Member Variables

		private readonly RichDocumentViewTextArea _textArea;
		private readonly List<ContentAdornmentLayerBase> _contentLayers;
		private readonly List<AdornmentLayer> _adornmentLayers;

		#endregion //Member Variables

		#region Constructor

		internal AdornmentLayersManager(RichDocumentViewTextArea textArea, RichDocumentView documentView)
		{
			CoreUtilities.ValidateNotNull(textArea, "textArea");
			CoreUtilities.ValidateNotNull(documentView, "documentView");

			this._textArea = textArea;

			// The text is the Middle plane of the layout (the plane RichDocumentView reads its visible lines from).
			this._contentLayers = new List<ContentAdornmentLayerBase>(1);
			this._contentLayers.Add(new ContentAdornmentLayer(documentView, LayoutPlane.Middle));

			// Bottom to top: the selection's translucent fill over the text, then the resize indicators, then the caret.
			this._adornmentLayers = new List<AdornmentLayer>(3);
			this._adornmentLayers.Add(new AdornmentLayer(AdornmentLayerInfo.Selection));
			this._adornmentLayers.Add(new AdornmentLayer(AdornmentLayerInfo.EditGlyphs));
			this._adornmentLayers.Add(new AdornmentLayer(AdornmentLayerInfo.Caret));
		}

		#endregion //Constructor

		#region Properties

		#region Layers

		/// <summary>
		/// Gets all layers, bottom to top.
		/// </summary>
		internal IEnumerable<UIElement> Layers
		{
			get
			{
				foreach (ContentAdornmentLayerBase contentLayer in this._contentLayers)
					yield return contentLayer;

				foreach (AdornmentLayer adornmentLayer in this._adornmentLayers)
					yield return adornmentLayer;
			}
		}

		#endregion //Layers

		#endregion //Properties

		#region Methods

		#region GetAdornmentLayer

		/// <summary>
		/// Returns the layer identified by the given info, or null.
		/// </summary>
		internal AdornmentLayer GetAdornmentLayer(AdornmentLayerInfo layerInfo)
		{
			foreach (AdornmentLayer adornmentLayer in this._adornmentLayers)
			{
				if (adornmentLayer.LayerInfo == layerInfo)
					return adornmentLayer;
			}

			return null;
		}

		#endregion //GetAdornmentLayer

		#region InvalidateAllLayers

		/// <summary>
		/// Re-renders the visible content and, after the next layout pass, has every adornment generator refresh its adornments.
		/// The text area is rendered again too, since its background follows the horizontal scroll offset.
		/// </summary>
		internal void InvalidateAllLayers()
		{
			foreach (ContentAdornmentLayerBase contentLayer in this._contentLayers)
			{
				contentLayer.InvalidateMeasure();
				contentLayer.InvalidateArrange();
			}

			foreach (AdornmentLayer adornmentLayer in this._adornmentLayers)
				adornmentLayer.IsRefreshPending = true;

			this._textArea.InvalidateVisual();
		}

		#endregion //InvalidateAllLayers

		#region InvalidateLayer

		/// <summary>
		/// Has the generator of the given layer refresh its adornments after the next layout pass.
		/// </summary>
		internal void InvalidateLayer(AdornmentLayerInfo layerInfo)
		{
			CoreUtilities.ValidateNotNull(layerInfo, "layerInfo");

			AdornmentLayer adornmentLayer = this.GetAdornmentLayer(layerInfo);

			if (adornmentLayer == null)
				return;

			adornmentLayer.IsRefreshPending = true;
			this._textArea.InvalidateArrange();
		}

		#endregion //InvalidateLayer

		#region RefreshPendingLayers

		/// <summary>
		/// Asks the generator of each invalidated layer to refresh its adornments; called by the text area once a layout pass is complete.
		/// </summary>
		internal void RefreshPendingLayers()
		{
			foreach (AdornmentLayer adornmentLayer in this._adornmentLayers)
			{
				if (adornmentLayer.IsRefreshPending == false)
					continue;

				adornmentLayer.IsRefreshPending = false;

				if (adornmentLayer.Generator != null)
					adornmentLayer.Generator.OnRefreshAdornments();
			}
		}

		#endregion //RefreshPendingLayers

		#endregion //Methods
	}
}
