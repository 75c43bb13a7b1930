// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.
using System;

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// Event data of <see cref="XamContextMenu.Closing"/>, raised when the menu starts closing. This stand-in hands the menu on to
	/// WPF's <see cref="System.Windows.Controls.ContextMenu"/>, whose closing cannot be stopped, so the event carries no data.
	/// </summary>
	public class CancellableEventArgs : EventArgs
	{
	}
}
