// Stand-in for the DynamicResourceString of the maker's shared library (Infragistics.Shared),
// written for this project from its callers: a resource string that is read again each time its value is asked for.
using System;

namespace Infragistics.Shared
{
	/// <summary>
	/// A resource string whose value is looked up each time it is read, so that it follows customizations and culture changes.
	/// </summary>
	public class DynamicResourceString
	{
		#region Member variables

		private readonly Func<string> _valueResolver;

		#endregion //Member variables

		#region Constructor

		/// <summary>
		/// Creates a dynamic string whose value comes from the given resolver.
		/// </summary>
		/// <param name="valueResolver">Returns the current value of the string.</param>
		public DynamicResourceString(Func<string> valueResolver)
		{
			if (valueResolver == null)
				throw new ArgumentNullException("valueResolver");

			_valueResolver = valueResolver;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the current value of the string.
		/// </summary>
		public string Value
		{
			get { return _valueResolver(); }
		}

		#endregion //Properties
	}
}
