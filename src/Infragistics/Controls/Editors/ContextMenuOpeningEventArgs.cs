using System.ComponentModel;
using Infragistics.Controls.Menus;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="XamRichTextEditor.ContextMenuOpening"/> event, raised before the editor's context menu opens.
	/// </summary>
	/// <remarks>
	/// Handlers may add, remove or change the items of the <see cref="ContextMenu"/>, or set <see cref="CancelEventArgs.Cancel"/> to
	/// true to keep the menu from opening.
	/// </remarks>
	public class ContextMenuOpeningEventArgs : CancelEventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="ContextMenuOpeningEventArgs"/> class.
		/// </summary>
		/// <param name="contextMenu">The context menu that is about to open.</param>
		public ContextMenuOpeningEventArgs(XamContextMenu contextMenu)
		{
			this.ContextMenu = contextMenu;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the context menu that is about to open.
		/// </summary>
		public XamContextMenu ContextMenu { get; private set; }

		#endregion //Properties
	}
}
