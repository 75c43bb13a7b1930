// Stand-in for the maker's licensing library (Infragistics.Windows.Licensing), written for this project from its callers.
using System;

namespace Infragistics.Windows.Licensing
{
	/// <summary>
	/// Names the licensed product of a control class; <see cref="UltraLicenseProvider"/> names it when it refuses a license.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public class UltraLicenseAttribute : Attribute
	{
		#region Constructor

		/// <summary>
		/// Creates the attribute for the given product.
		/// </summary>
		/// <param name="productName">The name of the licensed product.</param>
		public UltraLicenseAttribute(string productName)
		{
			this.ProductName = productName;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the name of the licensed product.
		/// </summary>
		public string ProductName { get; private set; }

		#endregion //Properties
	}
}
