using System.Windows.Input;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Maps each <see cref="RichTextCursorType"/> to the mouse cursor a view shows for it.
	/// </summary>
	internal static class RichTextCursorManager
	{
		#region Methods

		#region GetCursor

		/// <summary>
		/// Returns the cursor shown for the specified cursor type.
		/// </summary>
		/// <param name="cursorType">The kind of area the mouse is over.</param>
		private static Cursor GetCursor(RichTextCursorType cursorType)
		{
			switch (cursorType)
			{
				case RichTextCursorType.Hyperlink:
					return Cursors.Hand;
				case RichTextCursorType.ColumnResize:
					return Cursors.SizeWE;
				case RichTextCursorType.RowResize:
					return Cursors.SizeNS;
				case RichTextCursorType.SelectCell:
					return Cursors.Arrow;
				case RichTextCursorType.SelectColumn:
					return Cursors.ScrollS; // Points down into the column.
				case RichTextCursorType.SelectRow:
					return Cursors.ScrollE; // Points right into the row.
				case RichTextCursorType.SizeNWSE:
					return Cursors.SizeNWSE;
				default:
					return Cursors.IBeam;
			}
		}

		#endregion //GetCursor

		#region InitializeCursorHelper

		/// <summary>
		/// Gives the cursor helper the cursor of the specified type.
		/// </summary>
		/// <param name="cursorType">The kind of area the mouse is over.</param>
		/// <param name="cursorHelper">The helper that shows the cursor over the view's text area.</param>
		/// <returns>True when the helper's cursor changed (the caller then shows it); false when it already was that cursor.</returns>
		public static bool InitializeCursorHelper(RichTextCursorType cursorType, CustomCursorHelper cursorHelper)
		{
			CoreUtilities.ValidateNotNull(cursorHelper, "cursorHelper");

			Cursor cursor = GetCursor(cursorType);
			if (cursorHelper.Cursor == cursor)
				return false;

			cursorHelper.Cursor = cursor;
			return true;
		}

		#endregion //InitializeCursorHelper

		#endregion //Methods
	}
}
