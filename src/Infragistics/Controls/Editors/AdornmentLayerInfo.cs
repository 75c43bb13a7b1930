namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies one of the adornment layers of a <see cref="RichDocumentView"/>'s text area (the caret, the selection or the edit glyphs).
	/// </summary>
	public class AdornmentLayerInfo
	{
		#region Member Variables

		private static readonly AdornmentLayerInfo s_caret = new AdornmentLayerInfo("Caret");
		private static readonly AdornmentLayerInfo s_selection = new AdornmentLayerInfo("Selection");
		private static readonly AdornmentLayerInfo s_editGlyphs = new AdornmentLayerInfo("EditGlyphs");

		private readonly string _name;

		#endregion //Member Variables

		#region Constructor

		private AdornmentLayerInfo(string name)
		{
			this._name = name;
		}

		#endregion //Constructor

		#region Properties

		#region Caret

		/// <summary>
		/// Gets the layer that shows the caret; it lies above the text and the selection.
		/// </summary>
		public static AdornmentLayerInfo Caret
		{
			get { return s_caret; }
		}

		#endregion //Caret

		#region EditGlyphs

		/// <summary>
		/// Gets the layer that shows the table resize indicators.
		/// </summary>
		public static AdornmentLayerInfo EditGlyphs
		{
			get { return s_editGlyphs; }
		}

		#endregion //EditGlyphs

		#region Selection

		/// <summary>
		/// Gets the layer that shows the selection highlight; it lies directly above the text.
		/// </summary>
		public static AdornmentLayerInfo Selection
		{
			get { return s_selection; }
		}

		#endregion //Selection

		#endregion //Properties

		#region Base Class Overrides

		/// <summary>
		/// Returns the name of the layer.
		/// </summary>
		public override string ToString()
		{
			return this._name;
		}

		#endregion //Base Class Overrides
	}
}
