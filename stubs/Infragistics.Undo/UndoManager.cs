// Stand-in for the maker's undo library (Infragistics.Undo), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Undo
{
	/// <summary>
	/// Keeps the undo and redo history of a document, and the transactions that group its changes.
	/// </summary>
	public class UndoManager
	{
		#region Member Variables

		private readonly List<UndoUnit> _undoStack = new List<UndoUnit>();
		private readonly List<UndoUnit> _redoStack = new List<UndoUnit>();
		private readonly List<UndoTransaction> _openTransactions = new List<UndoTransaction>();
		private int _undoRedoDepth;

		#endregion //Member Variables

		#region Properties

		/// <summary>
		/// Returns true when there is a change to undo.
		/// </summary>
		public bool CanUndo
		{
			get { return this._undoStack.Count > 0; }
		}

		/// <summary>
		/// Returns true when there is an undone change to redo.
		/// </summary>
		public bool CanRedo
		{
			get { return this._redoStack.Count > 0; }
		}

		/// <summary>
		/// Returns the innermost open transaction, or null.
		/// </summary>
		public UndoTransaction CurrentTransaction
		{
			get
			{
				int count = this._openTransactions.Count;
				return count > 0 ? this._openTransactions[count - 1] : null;
			}
		}

		internal bool IsUndoingOrRedoing
		{
			get { return this._undoRedoDepth > 0; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Undoes the given number of changes, most recent first.
		/// </summary>
		public void Undo(int count)
		{
			this.Move(this._undoStack, this._redoStack, count, true);
		}

		/// <summary>
		/// Redoes the given number of undone changes.
		/// </summary>
		public void Redo(int count)
		{
			this.Move(this._redoStack, this._undoStack, count, false);
		}

		/// <summary>
		/// Opens the given transaction, nested inside the current one if any.
		/// </summary>
		public void StartTransaction(UndoTransaction transaction)
		{
			if (transaction == null || transaction.IsClosed || this._openTransactions.Contains(transaction))
				return;

			transaction.Manager = this;
			this._openTransactions.Add(transaction);
		}

		/// <summary>
		/// Opens and returns a new transaction, nested inside the current one if any.
		/// </summary>
		public UndoTransaction StartTransaction(object description, object context)
		{
			UndoTransaction transaction = new UndoTransaction();
			this.StartTransaction(transaction);
			return transaction;
		}

		internal void AddUnit(UndoUnit unit)
		{
			if (unit == null || this.IsUndoingOrRedoing)
				return;

			UndoTransaction current = this.CurrentTransaction;

			if (current != null)
				current.AddUnit(unit);
			else
				this._undoStack.Add(unit);

			this._redoStack.Clear();
		}

		internal void Clear()
		{
			this._undoStack.Clear();
			this._redoStack.Clear();
		}

		internal void OnTransactionClosed(UndoTransaction transaction, bool commit)
		{
			int index = this._openTransactions.IndexOf(transaction);

			if (index < 0)
			{
				if (commit == false)
					this.RunWhileUndoingOrRedoing(transaction.UndoUnits);

				return;
			}

			// Transactions opened inside this one and left open are closed the same way first.
			for (int i = this._openTransactions.Count - 1; i > index; i--)
			{
				if (commit)
					this._openTransactions[i].Commit();
				else
					this._openTransactions[i].Rollback();
			}

			this._openTransactions.RemoveAt(index);

			if (commit == false)
			{
				this.RunWhileUndoingOrRedoing(transaction.UndoUnits);
				return;
			}

			if (transaction.HasUnits == false)
				return;

			if (index > 0)
				this._openTransactions[index - 1].AddUnit(transaction);
			else
				this._undoStack.Add(transaction);
		}

		private void Move(List<UndoUnit> from, List<UndoUnit> to, int count, bool undo)
		{
			for (int i = 0; i < count && from.Count > 0; i++)
			{
				UndoUnit unit = from[from.Count - 1];
				from.RemoveAt(from.Count - 1);

				if (undo)
					this.RunWhileUndoingOrRedoing(unit.Undo);
				else
					this.RunWhileUndoingOrRedoing(unit.Redo);

				to.Add(unit);
			}
		}

		private void RunWhileUndoingOrRedoing(System.Action action)
		{
			this._undoRedoDepth++;

			try
			{
				action();
			}
			finally
			{
				this._undoRedoDepth--;
			}
		}

		#endregion //Methods
	}
}
