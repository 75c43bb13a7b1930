// Stand-in for the maker's shared WPF library (Infragistics), written for this project from its callers.
using System;
using System.Windows;

namespace Infragistics
{
	/// <summary>
	/// Shorthands for registering dependency properties and building their metadata.
	/// </summary>
	public static class DependencyPropertyUtilities
	{
		#region Methods

		#region CreateMetadata

		/// <summary>
		/// Creates property metadata with the given default value and changed callback.
		/// </summary>
		/// <param name="defaultValue">The default value of the property.</param>
		/// <param name="changedCallback">Called when the effective value of the property changes; may be null.</param>
		public static PropertyMetadata CreateMetadata(object defaultValue, PropertyChangedCallback changedCallback = null)
		{
			return new PropertyMetadata(defaultValue, changedCallback);
		}

		#endregion //CreateMetadata

		#region GetName

		/// <summary>
		/// Returns the name under which the dependency property was registered.
		/// </summary>
		/// <param name="property">The dependency property.</param>
		public static string GetName(DependencyProperty property)
		{
			CoreUtilities.ValidateNotNull(property, "property");

			return property.Name;
		}

		#endregion //GetName

		#region Register

		/// <summary>
		/// Registers a dependency property.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		/// <param name="propertyType">The type of the property.</param>
		/// <param name="ownerType">The type that registers the property.</param>
		/// <param name="metadata">The metadata of the property.</param>
		public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return DependencyProperty.Register(name, propertyType, ownerType, metadata);
		}

		#endregion //Register

		#region RegisterAttachedReadOnly

		/// <summary>
		/// Registers a read-only attached dependency property.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		/// <param name="propertyType">The type of the property.</param>
		/// <param name="ownerType">The type that registers the property.</param>
		/// <param name="defaultValue">The default value of the property.</param>
		/// <param name="changedCallback">Called when the effective value of the property changes; may be null.</param>
		/// <returns>The key through which the property is set.</returns>
		public static DependencyPropertyKey RegisterAttachedReadOnly(string name, Type propertyType, Type ownerType, object defaultValue, PropertyChangedCallback changedCallback)
		{
			return DependencyProperty.RegisterAttachedReadOnly(name, propertyType, ownerType,
				new PropertyMetadata(GetDefaultValue(propertyType, defaultValue), changedCallback));
		}

		#endregion //RegisterAttachedReadOnly

		#region RegisterReadOnly

		/// <summary>
		/// Registers a read-only dependency property.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		/// <param name="propertyType">The type of the property.</param>
		/// <param name="ownerType">The type that registers the property.</param>
		/// <param name="defaultValue">The default value of the property.</param>
		/// <param name="changedCallback">Called when the effective value of the property changes; may be null.</param>
		/// <returns>The key through which the property is set.</returns>
		public static DependencyPropertyKey RegisterReadOnly(string name, Type propertyType, Type ownerType, object defaultValue, PropertyChangedCallback changedCallback)
		{
			return DependencyProperty.RegisterReadOnly(name, propertyType, ownerType,
				new PropertyMetadata(GetDefaultValue(propertyType, defaultValue), changedCallback));
		}

		#endregion //RegisterReadOnly

		#region GetDefaultValue

		// A null default for a value type means the type's own default (WPF refuses null there).
		private static object GetDefaultValue(Type propertyType, object defaultValue)
		{
			if (defaultValue == null && propertyType != null && propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null)
				return Activator.CreateInstance(propertyType);

			return defaultValue;
		}

		#endregion //GetDefaultValue

		#endregion //Methods
	}
}
