using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors.Primitives
{
	/// <summary>
	/// The text area's layer that renders the document's content of one layout plane (the text area uses
	/// <see cref="Documents.RichText.LayoutPlane.Middle"/>, the plane the view reads its visible lines from).
	/// </summary>
	internal sealed class ContentAdornmentLayer : ContentAdornmentLayerBase
	{
		#region Member Variables

		private readonly LayoutPlane _layoutPlane;

		#endregion //Member Variables

		#region Constructor

		internal ContentAdornmentLayer(RichDocumentView documentView, LayoutPlane layoutPlane)
			: base(documentView)
		{
			this._layoutPlane = layoutPlane;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets the layout plane whose content the layer renders.
		/// </summary>
		public override LayoutPlane LayoutPlane
		{
			get { return this._layoutPlane; }
		}

		#endregion //Properties
	}
}
