using System;
using Infragistics.Controls.Menus;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="XamRichTextEditor.ContextMenuClosing"/> event, raised when the editor's context menu closes.
	/// </summary>
	public class ContextMenuClosingEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="ContextMenuClosingEventArgs"/> class.
		/// </summary>
		/// <param name="contextMenu">The context menu that is closing.</param>
		public ContextMenuClosingEventArgs(XamContextMenu contextMenu)
		{
			this.ContextMenu = contextMenu;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the context menu that is closing.
		/// </summary>
		public XamContextMenu ContextMenu { get; private set; }

		#endregion //Properties
	}
}
