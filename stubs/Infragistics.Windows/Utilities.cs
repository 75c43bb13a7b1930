// Stand-in for the maker's shared WPF library (Infragistics.Windows), written for this project from its callers.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows
{
	/// <summary>
	/// Helpers about the device a visual is shown on.
	/// </summary>
	public static class Utilities
	{
		#region Methods

		#region GetDeviceMatrix

		/// <summary>
		/// Returns the transform between device-independent units and device pixels of the visual's presentation source,
		/// or the identity matrix when the visual is not shown in one.
		/// </summary>
		/// <param name="toDevice">True for the transform from device-independent units to device pixels, false for the reverse.</param>
		/// <param name="visual">The visual.</param>
		public static Matrix GetDeviceMatrix(bool toDevice, Visual visual)
		{
			CoreUtilities.ValidateNotNull(visual, "visual");

			PresentationSource source = PresentationSource.FromVisual(visual);
			CompositionTarget target = source != null ? source.CompositionTarget : null;

			if (target == null)
				return Matrix.Identity;

			return toDevice ? target.TransformToDevice : target.TransformFromDevice;
		}

		#endregion //GetDeviceMatrix

		#endregion //Methods
	}
}
