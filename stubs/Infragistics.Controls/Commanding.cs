// Stand-in for the maker's shared commanding library (Infragistics.Controls), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Infragistics.Controls
{
	/// <summary>
	/// Attaches a <see cref="CommandSource"/> to an element: when the element's event named by <see cref="CommandSource.EventName"/>
	/// occurs, the source's command is executed for the first registered <see cref="ICommandTarget"/> that supports it.
	/// </summary>
	public static class Commanding
	{
		#region Member variables

		// The attached command sources, held weakly (each element holds its own hook).
		private static readonly List<WeakReference> s_hooks = new List<WeakReference>();

		#endregion //Member variables

		#region Dependency properties

		/// <summary>
		/// Identifies the attached property that holds the <see cref="CommandSource"/> of an element.
		/// </summary>
		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command",
			typeof(CommandSource), typeof(Commanding), new PropertyMetadata(null, OnCommandChanged));

		private static readonly DependencyProperty HookProperty = DependencyProperty.RegisterAttached("Hook",
			typeof(CommandSourceHook), typeof(Commanding), new PropertyMetadata(null));

		#endregion //Dependency properties

		#region Methods

		#region GetCanExecute

		// Returns false when the element has a command source whose command cannot execute (used for the element's enabled state).
		internal static bool GetCanExecute(DependencyObject element)
		{
			CommandSourceHook hook = element.GetValue(HookProperty) as CommandSourceHook;

			return hook == null || hook.CanExecute;
		}

		#endregion //GetCanExecute

		#region OnCommandChanged

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CommandSourceHook oldHook = d.GetValue(HookProperty) as CommandSourceHook;
			if (oldHook != null)
			{
				d.ClearValue(HookProperty);
				oldHook.Detach();
			}

			CommandSource source = e.NewValue as CommandSource;
			if (source == null)
				return;

			CommandSourceHook hook = new CommandSourceHook(d, source);
			d.SetValue(HookProperty, hook);

			lock (s_hooks)
			{
				s_hooks.RemoveAll(reference => CoreUtilities.GetWeakReferenceTargetSafe(reference) == null);
				s_hooks.Add(new WeakReference(hook));
			}

			hook.Attach();
		}

		#endregion //OnCommandChanged

		#region RefreshCommandSources

		// Raises CanExecuteChanged of the commands of the attached sources (of the calling thread) whose command is of the
		// given type, and re-queries their CanExecute.
		internal static void RefreshCommandSources(Type commandType)
		{
			List<CommandSourceHook> hooks = new List<CommandSourceHook>();

			lock (s_hooks)
			{
				foreach (WeakReference reference in s_hooks)
				{
					CommandSourceHook hook = CoreUtilities.GetWeakReferenceTargetSafe(reference) as CommandSourceHook;
					if (hook != null)
						hooks.Add(hook);
				}
			}

			HashSet<CommandBase> notifiedCommands = new HashSet<CommandBase>();

			foreach (CommandSourceHook hook in hooks)
			{
				if (!hook.IsAttached || !hook.Element.CheckAccess())
					continue;

				ICommand command = hook.Source.Command;
				if (command == null || (commandType != null && !commandType.IsInstanceOfType(command)))
					continue;

				CommandBase commandBase = command as CommandBase;
				if (commandBase != null && notifiedCommands.Add(commandBase))
					commandBase.RaiseCanExecuteChanged();

				hook.Refresh();
			}
		}

		#endregion //RefreshCommandSources

		#endregion //Methods

		#region CommandSourceHook class

		// Links one element's event to its command source.
		private sealed class CommandSourceHook
		{
			private static readonly MethodInfo s_onEventMethod = typeof(CommandSourceHook).GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic);

			private readonly DependencyObject _element;
			private readonly CommandSource _source;
			private EventInfo _eventInfo;
			private Delegate _handler;
			private bool _canExecute = true;

			internal CommandSourceHook(DependencyObject element, CommandSource source)
			{
				this._element = element;
				this._source = source;
			}

			internal bool CanExecute
			{
				get { return this._canExecute; }
			}

			internal DependencyObject Element
			{
				get { return this._element; }
			}

			internal bool IsAttached { get; private set; }

			internal CommandSource Source
			{
				get { return this._source; }
			}

			// Hooks the element's event (if the source names one) and queries the command's availability.
			internal void Attach()
			{
				this.IsAttached = true;

				string eventName = this._source.EventName;
				if (!string.IsNullOrEmpty(eventName))
				{
					this._eventInfo = FindEvent(this._element.GetType(), eventName);
					if (this._eventInfo == null)
						throw new ArgumentException(string.Format("{0} has no event named '{1}'.", this._element.GetType().Name, eventName));

					// The handler (object, EventArgs) binds to any event of the (sender, EventArgs-derived) shape.
					this._handler = Delegate.CreateDelegate(this._eventInfo.EventHandlerType, this, s_onEventMethod);
					this._eventInfo.AddEventHandler(this._element, this._handler);
				}

				this.Refresh();
			}

			internal void Detach()
			{
				this.IsAttached = false;

				if (this._handler != null)
				{
					this._eventInfo.RemoveEventHandler(this._element, this._handler);
					this._handler = null;
				}

				this.SetCanExecute(true);
			}

			// Re-queries CanExecute and updates the element's enabled state when it changed.
			internal void Refresh()
			{
				object parameter;
				ICommand command = this.PrepareCommand(out parameter);

				this.SetCanExecute(command == null || command.CanExecute(parameter));
			}

			// The most derived declaration wins (an event may be hidden by one of the same name, e.g. a menu item's Click).
			private static EventInfo FindEvent(Type type, string eventName)
			{
				for (; type != null; type = type.BaseType)
				{
					EventInfo eventInfo = type.GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
					if (eventInfo != null)
						return eventInfo;
				}

				return null;
			}

			private void OnEvent(object sender, EventArgs e)
			{
				object parameter;
				ICommand command = this.PrepareCommand(out parameter);

				if (command != null && command.CanExecute(parameter))
					command.Execute(parameter);
			}

			// Returns the source's command, tells it its source, and resolves its parameter through the first target supporting it.
			private ICommand PrepareCommand(out object parameter)
			{
				parameter = null;

				ICommand command = this._source.Command;
				if (command == null)
					return null;

				CommandBase commandBase = command as CommandBase;
				if (commandBase != null)
					commandBase.CommandSource = this._source;

				parameter = this._source.Parameter;
				if (parameter == null)
				{
					ICommandTarget target = CommandSourceManager.FindTarget(command);
					if (target != null)
						parameter = target.GetParameter(this._source);
				}

				return command;
			}

			private void SetCanExecute(bool canExecute)
			{
				if (this._canExecute == canExecute)
					return;

				this._canExecute = canExecute;

				UIElement element = this._element as UIElement;
				if (element != null)
					element.CoerceValue(UIElement.IsEnabledProperty);
			}
		}

		#endregion //CommandSourceHook class
	}
}
