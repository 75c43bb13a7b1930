// Stand-in for the maker's shared WPF library (Infragistics.Windows.Helpers), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Infragistics.Windows.Helpers
{
	/// <summary>
	/// Tells registered element types when keyboard focus enters or leaves an instance (the instance or any element within it).
	/// </summary>
	public static class FocusWithinManager
	{
		#region Member variables

		private static readonly Dictionary<Type, PropertyChangedCallback> s_callbacks = new Dictionary<Type, PropertyChangedCallback>();

		// Per instance: null until the instance is watched, then the last reported focus-within state (boxed bool).
		private static readonly DependencyProperty ReportedStateProperty = DependencyProperty.RegisterAttached("ReportedState",
			typeof(object), typeof(FocusWithinManager), new PropertyMetadata(null));

		#endregion //Member variables

		#region Methods

		#region RegisterType

		/// <summary>
		/// Registers a callback called when keyboard focus enters or leaves an instance of the type (or of a derived type).
		/// The callback receives the instance and arguments for <see cref="UIElement.IsKeyboardFocusWithinProperty"/> whose
		/// NewValue is true when focus entered and false when it left.
		/// </summary>
		/// <param name="type">A type derived from <see cref="UIElement"/>.</param>
		/// <param name="callback">The callback.</param>
		public static void RegisterType(Type type, PropertyChangedCallback callback)
		{
			CoreUtilities.ValidateNotNull(type, "type");
			CoreUtilities.ValidateNotNull(callback, "callback");

			if (!typeof(UIElement).IsAssignableFrom(type))
				throw new ArgumentException("The type must derive from UIElement.", "type");

			lock (s_callbacks)
			{
				PropertyChangedCallback existing;
				if (s_callbacks.TryGetValue(type, out existing))
				{
					s_callbacks[type] = existing + callback;
					return;
				}

				s_callbacks.Add(type, callback);
			}

			// Focus entering or leaving any element within an instance bubbles through the instance.
			EventManager.RegisterClassHandler(type, Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnKeyboardFocusChanged), true);
			EventManager.RegisterClassHandler(type, Keyboard.LostKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnKeyboardFocusChanged), true);
		}

		#endregion //RegisterType

		#region OnKeyboardFocusChanged

		private static void OnKeyboardFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
		{
			UIElement element = sender as UIElement;
			if (element != null)
				Synchronize(element);
		}

		#endregion //OnKeyboardFocusChanged

		#region OnIsKeyboardFocusWithinChanged

		private static void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Synchronize((UIElement)sender);
		}

		#endregion //OnIsKeyboardFocusWithinChanged

		#region Synchronize

		// Reports the instance's focus-within state when it differs from the last one reported. Both the focus events and
		// IsKeyboardFocusWithinChanged lead here, so the report happens once, whichever comes first.
		private static void Synchronize(UIElement element)
		{
			object reportedState = element.GetValue(ReportedStateProperty);

			if (reportedState == null)
			{
				element.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
				reportedState = false;
				element.SetValue(ReportedStateProperty, reportedState);
			}

			bool isFocusWithin = element.IsKeyboardFocusWithin;
			if (isFocusWithin == (bool)reportedState)
				return;

			element.SetValue(ReportedStateProperty, isFocusWithin);

			List<PropertyChangedCallback> callbacks = new List<PropertyChangedCallback>();
			lock (s_callbacks)
			{
				foreach (KeyValuePair<Type, PropertyChangedCallback> entry in s_callbacks)
				{
					if (entry.Key.IsInstanceOfType(element))
						callbacks.Add(entry.Value);
				}
			}

			DependencyPropertyChangedEventArgs args = new DependencyPropertyChangedEventArgs(UIElement.IsKeyboardFocusWithinProperty, !isFocusWithin, isFocusWithin);
			foreach (PropertyChangedCallback callback in callbacks)
				callback(element, args);
		}

		#endregion //Synchronize

		#endregion //Methods
	}
}
