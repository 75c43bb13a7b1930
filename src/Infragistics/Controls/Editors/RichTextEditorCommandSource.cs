using System.Windows.Input;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// A command source that runs a <see cref="RichTextEditorCommand"/> of its <see cref="CommandType"/>; the editor's context menu
	/// attaches one to each of its command items (Commanding.Command) with the editor as the parameter.
	/// </summary>
	public class RichTextEditorCommandSource : CommandSource
	{
		#region Member Variables

		private RichTextEditorCommand _command;

		#endregion //Member Variables

		#region Properties

		#region Command

		/// <summary>
		/// Returns the <see cref="RichTextEditorCommand"/> of the source's <see cref="CommandType"/>.
		/// </summary>
		public override ICommand Command
		{
			get
			{
				if (this._command == null || this._command.CommandType != this.CommandType)
					this._command = new RichTextEditorCommand(this.CommandType);

				return this._command;
			}
		}

		#endregion //Command

		#region CommandType

		/// <summary>
		/// Gets or sets the action of the command the source runs.
		/// </summary>
		public RichTextEditorCommandType CommandType { get; set; }

		#endregion //CommandType

		#endregion //Properties
	}
}
