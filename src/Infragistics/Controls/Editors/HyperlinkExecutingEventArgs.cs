using System.ComponentModel;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="XamRichTextEditor.HyperlinkExecuting"/> event, raised when the user Ctrl+clicks a hyperlink
	/// and before its <see cref="Uri"/> is started.
	/// </summary>
	/// <remarks>
	/// Set <see cref="CancelEventArgs.Cancel"/> to true to keep the editor from starting the uri (for example to handle it yourself),
	/// or set <see cref="WorkingDirectory"/> to start it in a particular directory.
	/// </remarks>
	public class HyperlinkExecutingEventArgs : CancelEventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="HyperlinkExecutingEventArgs"/> class.
		/// </summary>
		/// <param name="uri">The uri of the hyperlink that is being executed.</param>
		public HyperlinkExecutingEventArgs(string uri)
		{
			this.Uri = uri;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the uri of the hyperlink that is being executed.
		/// </summary>
		public string Uri { get; private set; }

		/// <summary>
		/// Gets or sets the working directory in which the uri is started; null or empty (the default) starts it without one.
		/// </summary>
		public string WorkingDirectory { get; set; }

		#endregion //Properties
	}
}
