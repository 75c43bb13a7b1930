namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Determines whether symbols that are normally hidden (tabs, paragraph marks and the like) are drawn by the <see cref="XamRichTextEditor"/>.
	/// </summary>
	public enum HiddenSymbolDisplayMode
	{
		/// <summary>
		/// Hidden symbols are not displayed.
		/// </summary>
		DoNotDisplay,

		/// <summary>
		/// All hidden symbols are displayed.
		/// </summary>
		DisplayAllHiddenSymbols
	}
}
