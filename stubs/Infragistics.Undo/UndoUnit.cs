// Stand-in for the maker's undo library (Infragistics.Undo), written for this project from its callers.

namespace Infragistics.Undo
{
	/// <summary>
	/// A change that can be undone and redone.
	/// </summary>
	public abstract class UndoUnit
	{
		#region Methods

		/// <summary>
		/// Reverts the change.
		/// </summary>
		protected internal abstract void Undo();

		/// <summary>
		/// Applies the change again after it was undone.
		/// </summary>
		protected internal abstract void Redo();

		#endregion //Methods
	}
}
