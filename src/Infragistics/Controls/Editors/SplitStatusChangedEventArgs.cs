using System;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Event arguments for the <see cref="XamRichTextEditor.SplitStatusChanged"/> event, raised when the editor is split into two views
	/// or joined back into one.
	/// </summary>
	public class SplitStatusChangedEventArgs : EventArgs
	{
		#region Constructor

		/// <summary>
		/// Creates a new instance of the <see cref="SplitStatusChangedEventArgs"/> class.
		/// </summary>
		/// <param name="oldValue">Whether the editor was split before the change.</param>
		/// <param name="newValue">Whether the editor is split now.</param>
		public SplitStatusChangedEventArgs(bool oldValue, bool newValue)
		{
			this.OldValue = oldValue;
			this.NewValue = newValue;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns whether the editor was split before the change.
		/// </summary>
		public bool OldValue { get; private set; }

		/// <summary>
		/// Returns whether the editor is split now.
		/// </summary>
		public bool NewValue { get; private set; }

		#endregion //Properties
	}
}
