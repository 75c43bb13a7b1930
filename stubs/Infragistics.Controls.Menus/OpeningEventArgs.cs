// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.
using System;

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// Event data of <see cref="XamContextMenu.Opening"/>, raised when the menu is about to open.
	/// </summary>
	public class OpeningEventArgs : EventArgs
	{
	}
}
