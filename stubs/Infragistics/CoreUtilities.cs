// Stand-in for the maker's shared WPF library (Infragistics), written for this project from its callers.
using System;

namespace Infragistics
{
	/// <summary>
	/// Argument checks and small helpers used throughout the editor.
	/// </summary>
	public static class CoreUtilities
	{
		#region Methods

		#region GetWeakReferenceTargetSafe

		/// <summary>
		/// Returns the target of a weak reference, or null when the reference is null, its target was collected or the reference itself was finalized.
		/// </summary>
		/// <param name="weakReference">The weak reference to read, may be null.</param>
		public static object GetWeakReferenceTargetSafe(WeakReference weakReference)
		{
			if (weakReference == null)
				return null;

			try
			{
				return weakReference.Target;
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		#endregion //GetWeakReferenceTargetSafe

		#region ValidateIsNotInfinity

		/// <summary>
		/// Throws an <see cref="ArgumentOutOfRangeException"/> when the value is positive or negative infinity.
		/// </summary>
		/// <param name="value">The value to check.</param>
		public static void ValidateIsNotInfinity(double value)
		{
			if (double.IsInfinity(value))
				throw new ArgumentOutOfRangeException("value", value, "The value must not be infinite.");
		}

		#endregion //ValidateIsNotInfinity

		#region ValidateIsNotNan

		/// <summary>
		/// Throws an <see cref="ArgumentOutOfRangeException"/> when the value is NaN.
		/// </summary>
		/// <param name="value">The value to check.</param>
		public static void ValidateIsNotNan(double value)
		{
			if (double.IsNaN(value))
				throw new ArgumentOutOfRangeException("value", value, "The value must be a number.");
		}

		#endregion //ValidateIsNotNan

		#region ValidateNotNull

		/// <summary>
		/// Throws an <see cref="ArgumentNullException"/> naming the parameter when the value is null.
		/// </summary>
		/// <param name="value">The value to check.</param>
		/// <param name="paramName">The name of the parameter that holds the value.</param>
		public static void ValidateNotNull(object value, string paramName)
		{
			if (value == null)
				throw new ArgumentNullException(paramName);
		}

		#endregion //ValidateNotNull

		#endregion //Methods
	}
}
