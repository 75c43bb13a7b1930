// Stand-in for the maker's shared commanding library (Infragistics.Controls), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

namespace Infragistics.Controls
{
	/// <summary>
	/// Keeps the registered command targets and refreshes the state of commands when their availability may have changed.
	/// </summary>
	public static class CommandSourceManager
	{
		#region Member variables

		// Targets are held weakly: an editor registers itself when created and is never unregistered.
		private static readonly List<WeakReference> s_targets = new List<WeakReference>();

		#endregion //Member variables

		#region Methods

		#region NotifyCanExecuteChanged

		/// <summary>
		/// Tells the command sources that the availability of commands of the given type may have changed: WPF is asked to re-query
		/// CanExecute (<see cref="CommandManager.InvalidateRequerySuggested"/>), and each command source attached with
		/// <see cref="Commanding.CommandProperty"/> whose command is of that type raises the command's CanExecuteChanged and
		/// re-queries it (a <see cref="Infragistics.Controls.Menus.XamMenuItem"/> with such a source is enabled only while its command can execute).
		/// </summary>
		/// <param name="commandType">The type of the commands (a base type matches its derived types); null for all commands.</param>
		public static void NotifyCanExecuteChanged(Type commandType)
		{
			CommandManager.InvalidateRequerySuggested();
			Commanding.RefreshCommandSources(commandType);
		}

		#endregion //NotifyCanExecuteChanged

		#region RegisterCommandTarget

		/// <summary>
		/// Registers an object that commands invoked through command sources can act on. The target is held weakly.
		/// </summary>
		/// <param name="target">The command target.</param>
		public static void RegisterCommandTarget(ICommandTarget target)
		{
			CoreUtilities.ValidateNotNull(target, "target");

			lock (s_targets)
			{
				s_targets.RemoveAll(reference => CoreUtilities.GetWeakReferenceTargetSafe(reference) == null);

				foreach (WeakReference reference in s_targets)
				{
					if (CoreUtilities.GetWeakReferenceTargetSafe(reference) == target)
						return;
				}

				s_targets.Add(new WeakReference(target));
			}
		}

		#endregion //RegisterCommandTarget

		#region FindTarget

		// Returns the first registered target (of the calling thread) that supports the command, or null.
		internal static ICommandTarget FindTarget(ICommand command)
		{
			List<ICommandTarget> targets = new List<ICommandTarget>();

			lock (s_targets)
			{
				foreach (WeakReference reference in s_targets)
				{
					ICommandTarget target = CoreUtilities.GetWeakReferenceTargetSafe(reference) as ICommandTarget;
					if (target != null)
						targets.Add(target);
				}
			}

			foreach (ICommandTarget target in targets)
			{
				DispatcherObject dispatcherObject = target as DispatcherObject;
				if (dispatcherObject != null && !dispatcherObject.CheckAccess())
					continue;

				if (target.SupportsCommand(command))
					return target;
			}

			return null;
		}

		#endregion //FindTarget

		#endregion //Methods
	}
}
