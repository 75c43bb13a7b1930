namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies one of the adornment layers of a <see cref="RichDocumentView"/>'s text area (the caret, the selection or the edit glyphs).
	/// </summary>
	public class AdornmentLayerInfo
	{
		#region Member Variables

		private static readonly AdornmentLayerInfo s_caret = new AdornmentLayerInfo();
		private static readonly AdornmentLayerInfo s_selection = new AdornmentLayerInfo();
		private static readonly AdornmentLayerInfo s_editGlyphs = new AdornmentLayerInfo();

		#endregion //Member Variables

		#region Constructor

		private AdornmentLayerInfo()
		{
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
	}
}
