// Stand-in for the maker's menu library (Infragistics.Controls.Menus), written for this project from its callers.
using System.Windows;

namespace Infragistics.Controls.Menus
{
	/// <summary>
	/// Holds the <see cref="ContextMenuManager"/> of an element.
	/// </summary>
	public static class ContextMenuService
	{
		#region Dependency properties

		private static readonly DependencyProperty ManagerProperty = DependencyProperty.RegisterAttached("Manager",
			typeof(ContextMenuManager), typeof(ContextMenuService), new PropertyMetadata(null));

		#endregion //Dependency properties

		#region Methods

		/// <summary>
		/// Returns the context menu manager of the element, or null if it has none.
		/// </summary>
		/// <param name="element">The element.</param>
		public static ContextMenuManager GetManager(DependencyObject element)
		{
			CoreUtilities.ValidateNotNull(element, "element");

			return (ContextMenuManager)element.GetValue(ManagerProperty);
		}

		/// <summary>
		/// Sets the context menu manager of the element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="manager">The manager, or null to remove it.</param>
		public static void SetManager(DependencyObject element, ContextMenuManager manager)
		{
			CoreUtilities.ValidateNotNull(element, "element");

			element.SetValue(ManagerProperty, manager);
		}

		#endregion //Methods
	}
}
