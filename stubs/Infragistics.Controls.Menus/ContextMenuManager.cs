// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// Associates a context menu with an element (see <see cref="ContextMenuService.SetManager"/>). With <see cref="Menus.OpenMode.Manual"/>,
	/// the only mode, the menu is opened by code through its IsOpen property.
	/// </summary>
	public class ContextMenuManager
	{
		#region Constructor

		/// <summary>
		/// Creates a manager without a menu.
		/// </summary>
		public ContextMenuManager()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the context menu of the element.
		/// </summary>
		public XamContextMenu ContextMenu { get; set; }

		/// <summary>
		/// Gets or sets how the menu is opened.
		/// </summary>
		public OpenMode OpenMode { get; set; }

		#endregion //Properties
	}
}
