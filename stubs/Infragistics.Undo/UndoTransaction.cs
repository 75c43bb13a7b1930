// Stand-in for the maker's undo library (Infragistics.Undo), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Undo
{
	/// <summary>
	/// A group of undo units that is undone and redone as one.
	/// </summary>
	public class UndoTransaction : UndoUnit
	{
		#region Member Variables

		private readonly List<UndoUnit> _units = new List<UndoUnit>();
		private UndoManager _manager;
		private bool _isClosed;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a new, not yet opened transaction.
		/// </summary>
		public UndoTransaction()
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns true once the transaction was committed or rolled back.
		/// </summary>
		public bool IsClosed
		{
			get { return this._isClosed; }
		}

		internal bool HasUnits
		{
			get { return this._units.Count > 0; }
		}

		internal UndoManager Manager
		{
			get { return this._manager; }
			set { this._manager = value; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Closes the transaction; if it holds units it goes to its parent transaction, or to the undo stack when it is the outermost one.
		/// </summary>
		public virtual void Commit()
		{
			if (this._isClosed)
				return;

			if (this._manager != null)
				this._manager.OnTransactionClosed(this, true);

			this._isClosed = true;
		}

		/// <summary>
		/// Undoes the units of the transaction (last first) and drops it.
		/// </summary>
		public virtual void Rollback()
		{
			if (this._isClosed)
				return;

			if (this._manager != null)
				this._manager.OnTransactionClosed(this, false);
			else
				this.UndoUnits();

			this._isClosed = true;
		}

		/// <summary>
		/// Undoes the units of the transaction, last first.
		/// </summary>
		protected internal override void Undo()
		{
			this.UndoUnits();
		}

		/// <summary>
		/// Redoes the units of the transaction in their order.
		/// </summary>
		protected internal override void Redo()
		{
			for (int i = 0; i < this._units.Count; i++)
				this._units[i].Redo();
		}

		internal void AddUnit(UndoUnit unit)
		{
			this._units.Add(unit);
		}

		internal void UndoUnits()
		{
			for (int i = this._units.Count - 1; i >= 0; i--)
				this._units[i].Undo();
		}

		#endregion //Methods
	}
}
