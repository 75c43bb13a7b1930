// Stand-in for the maker's theming library (Infragistics.Windows.Themes), written for this project from its callers.
using System;
using System.Windows;

namespace Infragistics.Windows.Themes
{
	/// <summary>
	/// Registers the maker's controls for theming.
	/// </summary>
	public static class ThemeManager
	{
		/// <summary>
		/// Registers a control type for theming. This stand-in has no themes of its own: a control's default style comes from
		/// its assembly's themes/generic.xaml (ThemeInfo), found through its DefaultStyleKey, so there is nothing more to record.
		/// </summary>
		/// <param name="controlType">A type derived from <see cref="FrameworkElement"/>.</param>
		public static void RegisterControl(Type controlType)
		{
			CoreUtilities.ValidateNotNull(controlType, "controlType");

			if (!typeof(FrameworkElement).IsAssignableFrom(controlType))
				throw new ArgumentException("The type must derive from FrameworkElement.", "controlType");
		}
	}
}
