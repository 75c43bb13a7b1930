// Stand-in for the ResourceCustomizer of the maker's shared library (Infragistics.Shared),
// written for this project from its callers: it holds the strings a host sets to replace a resource's own text.
using System;
using System.Collections.Generic;

namespace Infragistics.Shared
{
	/// <summary>
	/// Holds the custom strings that replace the text of named resources.
	/// </summary>
	public class ResourceCustomizer
	{
		#region Member variables

		private readonly Dictionary<string, string> _customizedStrings = new Dictionary<string, string>();

		#endregion //Member variables

		#region Methods

		/// <summary>
		/// Sets the text to use for the resource with the given name; null restores the resource's own text.
		/// </summary>
		/// <param name="name">The name of the resource string.</param>
		/// <param name="customizedValue">The text to use in place of the resource's own text, or null.</param>
		public void SetCustomizedString(string name, string customizedValue)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("name");

			lock (_customizedStrings)
			{
				if (customizedValue == null)
					_customizedStrings.Remove(name);
				else
					_customizedStrings[name] = customizedValue;
			}
		}

		// Returns the custom text set for the resource with the given name, or null if none was set.
		internal string GetCustomizedString(string name)
		{
			string value;

			lock (_customizedStrings)
				return _customizedStrings.TryGetValue(name, out value) ? value : null;
		}

		#endregion //Methods
	}
}
