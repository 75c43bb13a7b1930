using System.Globalization;
using Infragistics.Shared;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A class of misc resources for the <see cref="IEditorProvider "/> controls.
	/// </summary>
	public static class Resources
	{
		/// <summary>
		/// Gets a customizable object that allows you to set custom resource strings for the global editor control resources.
		/// </summary>
		/// <value>An object containing the customized strings.</value>
		/// <seealso cref="ResourceCustomizer"/>
		/// <remarks>
		/// <para class="note">
		/// <b>Note:</b> The <i>Customizer</i> for the editor controls resource is provided as a convenience. You could customize these individual strings through the 
		/// customizer of the control that uses them.
		/// </para>
		/// </remarks>
		/// <example>
		/// <para id="CodeExample">The following example shows how to customize the default display text for the <see cref="XamTextComboEditor">XamTextComboEditor's</see> AddItem button:</para> 
		/// <para>In code:</para>
		/// <code language="xaml">
		/// &lt;igEditors:XamTextComboEditor Name="textComboEditor"/&gt;
		/// </code>
		/// <code language="cs">
		/// XamTextComboEditor textComboEditor = new XamTextComboEditor();
		/// textComboEditor.ButtonsRight.Add(new DropDownEditorButton());
		/// textComboEditor.Items.Add("One");
		/// textComboEditor.Items.Add("Two");
		/// textComboEditor.Items.Add("Three");
		/// // Customize the default display text for the AddItem button
		/// igEditors.Resources.Customizer.Context.SetValue(WellKnownStringProvider.Editors.MaskedEditor_AddItem, "Add New Item");
		/// topStackPanel.Children.Add(textComboEditor);
		/// </code>
		/// </example>
		public static ResourceCustomizer Customizer
		{
			// Always returns the same instance from a static readonly field, so strings set
			// through it apply to every caller that reads these resources, not to a single
			// control.
			get { return ResourceCustomizerLocator.Customizer; }
		}

		/// <summary>
		/// Gets the string for the passed in name and formats it using the passed in culture info.
		/// </summary>
		/// <param name="name">The name of the string to get.</param>
		/// <param name="args">The string formatting parameters.</param>
		/// <returns>The string for the specified name.</returns>
		/// <exception cref="ArgumentException">Name is null or empty string.</exception>
		/// <exception cref="ArgumentException">String for name cannot be found.</exception>
		public static string GetString(string name, params object[] args)
		{
			// The null is cast so the call binds to the overload whose first parameter is a
			// CultureInfo; an uncast null could match a different overload or be ambiguous. No
			// culture is given, so SR chooses the culture.
			return SR.GetString((CultureInfo)null, name, args);
		}

		/// <summary>
		/// Gets the string for the passed in name.
		/// </summary>
		/// <param name="name">The name of the string to get.</param>
		/// <returns>The string for the specified name.</returns>
		/// <exception cref="ArgumentException">Name is null or empty string.</exception>
		/// <exception cref="ArgumentException">String for name cannot be found.</exception>
		public static string GetString(string name)
		{
			// Same cast as above. This overload forwards no formatting arguments.
			return SR.GetString((CultureInfo)null, name);
		}

		/// <summary>
		/// Gets the string with the specified name from the internal resource.
		/// </summary>
		/// <param name="name">The resource string to get. The <param>name</param> cannot be null.</param>
		/// <returns>A string for the specified name.</returns>
		/// <exception cref="ArgumentException">name is null or empty string.</exception>
		/// <exception cref="ArgumentException">String for name cannot be found.</exception>
		public static DynamicResourceString GetDynamicResourceString(string name)
		{
			// Both args and culture are passed as null; callers needing either use the overloads
			// below.
			return SR.GetDynamicResourceString(name, null, null);
		}

		/// <summary>
		/// Gets the string with the specified name from the internal resource.
		/// </summary>
		/// <param name="name">The resource string to get. The <param>name</param> cannot be null.</param>
		/// <param name="args">Optional. Array of arguments used when formatting a string.</param>
		/// <returns>A string for the specified name.</returns>
		/// <exception cref="ArgumentException">name is null or empty string.</exception>
		/// <exception cref="ArgumentException">String for name cannot be found.</exception>
		public static DynamicResourceString GetDynamicResourceString(string name, object[] args)
		{
			// Culture stays null; only the formatting arguments are forwarded.
			return SR.GetDynamicResourceString(name, args, null);
		}

		/// <summary>
		/// Gets the string with the specified name from the internal resource.
		/// </summary>
		/// <param name="name">The resource string to get. The <param>name</param> cannot be null.</param>
		/// <param name="args">Optional. Array of arguments used when formatting a string.</param>
		/// <param name="culture">Optional. The culture that should be used for the formatting. The <b>CurrentCulture</b> of the system will be used if no culture 
		/// is passed in.</param>
		/// <returns>A string value with dynamic binding to the active language.</returns>
		/// <exception cref="ArgumentException">name is null or empty string.</exception>
		/// <exception cref="ArgumentException">String for name cannot be found.</exception>
		/// <remarks>
		/// <para>Returns a DynamicResourceString object. This object is self binding and returns the correct string for the current culture. If the culture 
		/// property of the UI is changed, it automatically updates to fetch strings for the new culture.</para>
		/// </remarks>
		/// <exception cref="ArgumentException">name is null or empty string</exception>
		public static DynamicResourceString GetDynamicResourceString(string name, object[] args, CultureInfo culture)
		{
			// All three arguments are forwarded unchanged, so a null args or null culture is
			// handled by SR, not here.
			return SR.GetDynamicResourceString(name, args, culture);
		}

		/// <summary>
		/// Gets an object with the specified name from the internal resource.
		/// </summary>
		/// <param name="name">The name of the object to get. The <param>resourceString</param> cannot be null.</param>
		/// <returns>An object.</returns>
		/// <exception cref="ArgumentException">
		/// <para><i>name</i> is null or an empty string.</para>
		/// <para>- or -</para>
		/// <para>An object with that <param>name</param> cannot be found.</para>
		/// </exception>
		public static object GetObject(string name)
		{
			// The cast binds the call to the CultureInfo overload, as in GetString; no culture is
			// given here either.
			return SR.GetObject((CultureInfo)null, name);
		}
	}
}
