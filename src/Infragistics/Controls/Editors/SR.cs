using System;
using System.Globalization;
using System.Resources;
using Infragistics.Shared;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Reads the editor's string resources (Strings.resx), giving a string set through <see cref="Resources.Customizer"/> before the resource's own.
	/// </summary>
	internal static class SR
	{
		#region Member variables

		// Read straight from the embedded resource: a ResourceManager would read the assembly's attributes, which names WPF's ThemeInfo.
		private static readonly ResourceSet _resources = new ResourceSet(typeof(SR).Assembly.GetManifestResourceStream("Infragistics.Controls.Editors.Strings.resources"));

		#endregion //Member variables

		#region GetString

		/// <summary>
		/// Gets the string for the passed in name.
		/// </summary>
		internal static string GetString(string name)
		{
			// With no arguments the string comes back unformatted, so braces such as "{0}" in the
			// resource stay as literal text.
			return SR.GetString((CultureInfo)null, name);
		}

		/// <summary>
		/// Gets the string for the passed in name, formatted with the passed in arguments.
		/// </summary>
		internal static string GetString(string name, params object[] args)
		{
			// The null culture is resolved to the current culture only when formatting happens.
			return SR.GetString((CultureInfo)null, name, args);
		}

		/// <summary>
		/// Gets the string for the passed in name, formatted with the passed in arguments in the passed in culture (the current culture when null).
		/// </summary>
		/// <exception cref="ArgumentException">Name is null or empty string, or the string for name cannot be found.</exception>
		internal static string GetString(CultureInfo culture, string name, params object[] args)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("The resource name cannot be null or empty.", "name");

			// A string from the customizer takes priority over the embedded one; the resource is
			// read only when the customizer returns null.
			string value = ResourceCustomizerLocator.Customizer.GetCustomizedString(name) ?? _resources.GetString(name);

			if (value == null)
				throw new ArgumentException(string.Format("The resource string '{0}' cannot be found.", name), "name");

			// An empty args array skips string.Format, so text containing braces cannot throw a
			// FormatException here.
			if (args == null || args.Length == 0)
				return value;

			return string.Format(culture ?? CultureInfo.CurrentCulture, value, args);
		}

		#endregion //GetString

		#region GetDynamicResourceString

		/// <summary>
		/// Gets a string for the passed in name that is looked up again each time it is read.
		/// </summary>
		/// <exception cref="ArgumentException">Name is null or empty string, or the string for name cannot be found.</exception>
		internal static DynamicResourceString GetDynamicResourceString(string name, object[] args, CultureInfo culture)
		{
			// read it once now so that a bad name is reported to the caller
			SR.GetString(culture, name, args);

			// The lambda captures culture, name and args, so each read looks the string up again
			// and picks up any later customizer change.
			return new DynamicResourceString(() => SR.GetString(culture, name, args));
		}

		#endregion //GetDynamicResourceString

		#region GetObject

		/// <summary>
		/// Gets the resource object for the passed in name.
		/// </summary>
		/// <exception cref="ArgumentException">Name is null or empty string, or the object for name cannot be found.</exception>
		internal static object GetObject(CultureInfo culture, string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("The resource name cannot be null or empty.", "name");

			// The customizer is asked first; non-string objects can only come from the embedded
			// resource set.
			object value = ResourceCustomizerLocator.Customizer.GetCustomizedString(name) ?? _resources.GetObject(name);

			if (value == null)
				throw new ArgumentException(string.Format("The resource object '{0}' cannot be found.", name), "name");

			return value;
		}

		#endregion //GetObject
	}
}
