// Stand-in for the maker's shared WPF library (Infragistics), written for this project from its callers.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Infragistics
{
	/// <summary>
	/// Helpers for the element tree and the keyboard state.
	/// </summary>
	public static class PresentationUtilities
	{
		#region Methods

		#region GetVisualAncestor

		/// <summary>
		/// Returns the nearest ancestor of the given element that is of type <typeparamref name="T"/>, or null if there is none.
		/// The search follows the visual tree, and the logical tree where an element has no visual parent (e.g. the content of a popup).
		/// </summary>
		/// <typeparam name="T">The type of ancestor to find.</typeparam>
		/// <param name="descendant">The element whose ancestors are searched; the element itself is not a candidate.</param>
		/// <param name="stopAt">An ancestor at which the search ends without a result, or null to search up to the root.</param>
		/// <param name="filter">A condition the ancestor must meet, or null to accept the first ancestor of type <typeparamref name="T"/>.</param>
		public static T GetVisualAncestor<T>(DependencyObject descendant, DependencyObject stopAt, Predicate<T> filter) where T : DependencyObject
		{
			CoreUtilities.ValidateNotNull(descendant, "descendant");

			for (DependencyObject parent = GetParent(descendant); parent != null && parent != stopAt; parent = GetParent(parent))
			{
				T ancestor = parent as T;

				if (ancestor != null && (filter == null || filter(ancestor)))
					return ancestor;
			}

			return null;
		}

		private static DependencyObject GetParent(DependencyObject element)
		{
			DependencyObject parent = null;

			if (element is Visual || element is Visual3D)
				parent = VisualTreeHelper.GetParent(element);

			if (parent == null)
			{
				FrameworkElement frameworkElement = element as FrameworkElement;
				FrameworkContentElement contentElement = element as FrameworkContentElement;

				if (frameworkElement != null)
					parent = frameworkElement.Parent;
				else if (contentElement != null)
					parent = contentElement.Parent;
				else if (element is ContentElement)
					parent = ContentOperations.GetParent((ContentElement)element);
			}

			return parent;
		}

		#endregion //GetVisualAncestor

		#region IsModifierPressed

		/// <summary>
		/// Returns whether exactly the given modifier keys are pressed: all of <paramref name="modifier"/> and no other modifier key
		/// except those in <paramref name="ignoredModifiers"/>. <b>ModifierKeys.None</b> asks whether no modifier key is pressed.
		/// </summary>
		/// <param name="modifier">The modifier keys that must be pressed.</param>
		/// <param name="ignoredModifiers">Modifier keys whose state does not matter; <b>None</b> (the default) means none may be pressed besides <paramref name="modifier"/>.</param>
		public static bool IsModifierPressed(ModifierKeys modifier, ModifierKeys ignoredModifiers = ModifierKeys.None)
		{
			ModifierKeys pressed = Keyboard.Modifiers & ~(ignoredModifiers & ~modifier);

			return pressed == modifier;
		}

		#endregion //IsModifierPressed

		#endregion //Methods
	}
}
