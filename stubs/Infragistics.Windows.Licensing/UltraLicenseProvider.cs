// Stand-in for the maker's licensing library (Infragistics.Windows.Licensing), written for this project from its callers.
using System;
using System.ComponentModel;

namespace Infragistics.Windows.Licensing
{
	/// <summary>
	/// The license provider of the maker's controls. This stand-in always refuses: no license key exists and none is made,
	/// so <see cref="LicenseManager.Validate(Type, object)"/> fails as it would for an unlicensed user.
	/// </summary>
	public class UltraLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Refuses the license: throws a <see cref="LicenseException"/> when <paramref name="allowExceptions"/> is true, otherwise returns null.
		/// </summary>
		/// <param name="context">The licensing context.</param>
		/// <param name="type">The type for which the license is requested.</param>
		/// <param name="instance">The object for which the license is requested, may be null.</param>
		/// <param name="allowExceptions">True to throw a <see cref="LicenseException"/> when no license is granted.</param>
		/// <returns>Always null.</returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (allowExceptions)
			{
				string productName = type != null ? type.Name : null;
				UltraLicenseAttribute attribute = type != null ? (UltraLicenseAttribute)Attribute.GetCustomAttribute(type, typeof(UltraLicenseAttribute)) : null;
				if (attribute != null && !string.IsNullOrEmpty(attribute.ProductName))
					productName = attribute.ProductName;

				throw new LicenseException(type, instance, string.Format("No license is granted for {0}: no license key exists for this build.", productName));
			}

			return null;
		}
	}
}
