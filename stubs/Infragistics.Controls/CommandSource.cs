// Stand-in for the maker's shared commanding library (Infragistics.Controls), written for this project from its callers.
using System.Windows.Input;

namespace Infragistics.Controls
{
	/// <summary>
	/// Describes a command to invoke when an event of an element occurs. Attach it to the element with <see cref="Commanding.CommandProperty"/>.
	/// </summary>
	public class CommandSource
	{
		#region Properties

		/// <summary>
		/// Gets or sets the command to invoke.
		/// </summary>
		public virtual ICommand Command { get; set; }

		/// <summary>
		/// Gets or sets the name of the element's event that invokes the command (e.g. "Click").
		/// </summary>
		public string EventName { get; set; }

		/// <summary>
		/// Gets or sets the parameter passed to the command; when null, the command target supplies it.
		/// </summary>
		public object Parameter { get; set; }

		#endregion //Properties
	}
}
