// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.
using System.Windows.Controls;

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// A separator line between the items of a <see cref="XamContextMenu"/>; WPF's <see cref="Separator"/>, styled as a menu separator.
	/// </summary>
	public class XamMenuSeparator : Separator
	{
		#region Constructor

		/// <summary>
		/// Creates a separator.
		/// </summary>
		public XamMenuSeparator()
		{
		}

		#endregion //Constructor
	}
}
