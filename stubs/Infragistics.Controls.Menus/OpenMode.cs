// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// How a <see cref="ContextMenuManager"/>'s menu is opened.
	/// </summary>
	public enum OpenMode
	{
		/// <summary>
		/// Only by code, by setting <see cref="System.Windows.Controls.ContextMenu.IsOpen"/> of the menu.
		/// </summary>
		Manual
	}
}
