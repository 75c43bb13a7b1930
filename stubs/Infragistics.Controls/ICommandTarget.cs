// Stand-in for the maker's shared commanding library (Infragistics.Controls), written for this project from its callers.
using System.Windows.Input;

namespace Infragistics.Controls
{
	/// <summary>
	/// An object that commands raised by command sources (<see cref="Commanding"/>) can act on.
	/// Targets are registered with <see cref="CommandSourceManager.RegisterCommandTarget"/>.
	/// </summary>
	public interface ICommandTarget
	{
		/// <summary>
		/// Returns the parameter to pass to the command of the source, used when the source has no <see cref="CommandSource.Parameter"/>.
		/// </summary>
		/// <param name="source">The command source being invoked.</param>
		object GetParameter(CommandSource source);

		/// <summary>
		/// Returns whether this target handles the command.
		/// </summary>
		/// <param name="command">The command about to be executed or queried.</param>
		bool SupportsCommand(ICommand command);
	}
}
