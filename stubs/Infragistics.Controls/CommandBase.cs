// Stand-in for the maker's shared commanding library (Infragistics.Controls), written for this project from its callers.
using System;
using System.Windows.Input;

namespace Infragistics.Controls
{
	/// <summary>
	/// Base class of commands invoked through a <see cref="CommandSource"/>.
	/// </summary>
	public abstract class CommandBase : ICommand
	{
		#region Properties

		/// <summary>
		/// Returns the command source for which the command is being queried or executed (set just before <see cref="CanExecute"/>
		/// and <see cref="Execute"/> are called by the commanding infrastructure).
		/// </summary>
		public CommandSource CommandSource { get; internal set; }

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Returns whether the command can execute with the given parameter.
		/// </summary>
		/// <param name="parameter">The parameter of the command.</param>
		public abstract bool CanExecute(object parameter);

		/// <summary>
		/// Executes the command with the given parameter.
		/// </summary>
		/// <param name="parameter">The parameter of the command.</param>
		public abstract void Execute(object parameter);

		// Raises CanExecuteChanged (CommandSourceManager.NotifyCanExecuteChanged).
		internal void RaiseCanExecuteChanged()
		{
			EventHandler handler = this.CanExecuteChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion //Methods

		#region Events

		/// <summary>
		/// Occurs when the result of <see cref="CanExecute"/> may have changed.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		#endregion //Events
	}
}
