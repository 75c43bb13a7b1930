namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies how a <see cref="RichDocumentView"/> lays out its document.
	/// </summary>
	public enum RichDocumentViewLayoutStyle
	{
		/// <summary>
		/// The document is laid out as one continuous flow whose lines wrap at the width of the view, without pages.
		/// </summary>
		WebLayout
	}
}
