// Stand-in for the maker's shared WPF library (Infragistics.Windows.Internal), written for this project from its callers.
using System;
using System.Windows;
using System.Windows.Data;

namespace Infragistics.Windows.Internal
{
	/// <summary>
	/// Calls back whenever a property of an object changes. The property is watched through a one-way binding, so the tracker
	/// works as long as it is referenced (hold it in a field) and does not keep the watched object alive.
	/// </summary>
	public class PropertyValueTracker
	{
		#region Member variables

		private readonly Action _callback;
		private readonly ValueListener _listener;
		private bool _isInitializing;

		#endregion //Member variables

		#region Constructor

		/// <summary>
		/// Starts watching the property.
		/// </summary>
		/// <param name="target">The object whose property is watched (a dependency object, or an object raising PropertyChanged).</param>
		/// <param name="propertyPath">The name (or binding path) of the property.</param>
		/// <param name="callback">Called after each change of the property's value (not for the value it has now).</param>
		public PropertyValueTracker(object target, string propertyPath, Action callback)
		{
			CoreUtilities.ValidateNotNull(target, "target");
			CoreUtilities.ValidateNotNull(propertyPath, "propertyPath");
			CoreUtilities.ValidateNotNull(callback, "callback");

			this._callback = callback;
			this._listener = new ValueListener(this);

			Binding binding = new Binding();
			binding.Source = target;
			binding.Path = new PropertyPath(propertyPath);
			binding.Mode = BindingMode.OneWay;

			this._isInitializing = true;
			try
			{
				BindingOperations.SetBinding(this._listener, ValueListener.ValueProperty, binding);
			}
			finally
			{
				this._isInitializing = false;
			}
		}

		#endregion //Constructor

		#region Methods

		private void OnValueChanged()
		{
			if (!this._isInitializing)
				this._callback();
		}

		#endregion //Methods

		#region ValueListener class

		// The binding target that receives the watched value.
		private sealed class ValueListener : DependencyObject
		{
			internal static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
				typeof(object), typeof(ValueListener), new PropertyMetadata(null, OnValuePropertyChanged));

			private readonly PropertyValueTracker _tracker;

			internal ValueListener(PropertyValueTracker tracker)
			{
				this._tracker = tracker;
			}

			private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				((ValueListener)d)._tracker.OnValueChanged();
			}
		}

		#endregion //ValueListener class
	}
}
