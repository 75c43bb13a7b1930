namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Identifies where the <see cref="Caret"/> is shown when its document offset lies where a line wraps, so that the same offset
	/// is both the end of one line and the start of the next.
	/// </summary>
	internal enum CaretPixelLocationOverrideMode
	{
		/// <summary>
		/// The caret is shown where the layout places the offset by default.
		/// </summary>
		None,

		/// <summary>
		/// The caret is shown at the start of the line that follows the wrap (the caret was moved to the start of a line).
		/// </summary>
		StartOfLine,

		/// <summary>
		/// The caret is shown at the end of the line before the wrap (the caret was moved to the end of a line).
		/// </summary>
		EndOfLine
	}
}
