// Stand-in for the maker's shared IME library (Infragistics.Windows.Ime), written for this project from its callers.

namespace Infragistics.Windows.Ime
{
	/// <summary>
	/// The IME state of an editor: whether an IME composition is in progress. The editor's presenter starts and ends the composition
	/// from the text composition events.
	/// </summary>
	public class ImeEditorHelperState
	{
		#region Constructor

		/// <summary>
		/// Creates a state with no composition in progress.
		/// </summary>
		public ImeEditorHelperState()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns whether an IME composition is in progress.
		/// </summary>
		public bool IsInComposition { get; private set; }

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Records that an IME composition ended (its text was committed or cancelled).
		/// </summary>
		public void EndComposition()
		{
			this.IsInComposition = false;
		}

		/// <summary>
		/// Records that an IME composition started.
		/// </summary>
		public void StartComposition()
		{
			this.IsInComposition = true;
		}

		#endregion //Methods
	}
}
