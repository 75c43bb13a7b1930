namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Creates the adornment generator of one adornment layer for a <see cref="RichDocumentView"/>.
	/// </summary>
	internal abstract class AdornmentGeneratorProvider
	{
		#region Methods

		/// <summary>
		/// Creates a generator that puts its adornments on the layer of the given view's text area.
		/// </summary>
		/// <param name="documentView">The view whose text area shows the adornments.</param>
		/// <returns>The new generator.</returns>
		public abstract RichTextAdornmentGeneratorBase CreateAdornmentGenerator(RichDocumentView documentView);

		#endregion //Methods
	}
}
