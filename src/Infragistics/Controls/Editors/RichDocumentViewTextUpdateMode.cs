namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Determines whether typed text is inserted at the caret or replaces the characters after it.
	/// </summary>
	public enum RichDocumentViewTextUpdateMode
	{
		/// <summary>
		/// Typed text is inserted at the caret.
		/// </summary>
		Insert,

		/// <summary>
		/// Typed text replaces the characters that follow the caret.
		/// </summary>
		Overwrite
	}
}
