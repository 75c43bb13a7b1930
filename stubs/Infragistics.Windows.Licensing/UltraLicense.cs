// Stand-in for the maker's licensing library (Infragistics.Windows.Licensing), written for this project from its callers.
using System.ComponentModel;

namespace Infragistics.Windows.Licensing
{
	/// <summary>
	/// The kind of license the maker's controls would be granted. No instance is ever made: <see cref="UltraLicenseProvider"/>
	/// grants no license, since no license key exists for this build.
	/// </summary>
	public abstract class UltraLicense : License
	{
	}
}
