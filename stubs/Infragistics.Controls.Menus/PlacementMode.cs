// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// Where a <see cref="XamContextMenu"/> opens.
	/// </summary>
	public enum PlacementMode
	{
		/// <summary>
		/// At a point given by the caller (normally the mouse point): the menu's HorizontalOffset and VerticalOffset, relative to its
		/// PlacementTarget (or PopupParent). Without either, at the mouse position.
		/// </summary>
		MousePoint
	}
}
