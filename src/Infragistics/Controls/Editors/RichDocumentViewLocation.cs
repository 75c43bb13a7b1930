namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies the position of a <see cref="RichDocumentView"/> within the <see cref="XamRichTextEditor"/>.
	/// </summary>
	public enum RichDocumentViewLocation
	{
		/// <summary>
		/// The view fills the editor (the editor is not split).
		/// </summary>
		Center,

		/// <summary>
		/// The view is the upper one of a split editor.
		/// </summary>
		Upper,

		/// <summary>
		/// The view is the lower one of a split editor.
		/// </summary>
		Lower
	}
}
