// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using Infragistics.Undo;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The undo unit of one document edit: deep copies of the top-level blocks the edit touched, before and after it, which are
	/// swapped back into the document on undo and redo.
	/// </summary>
	internal sealed class DocumentEditUndoUnit : UndoUnit
	{
		#region Member Variables

		private readonly RichTextDocument _document;
		private readonly int _blockIndex;
		private readonly NodeBase[] _before;
		private readonly NodeBase[] _after;
		private readonly DocumentChangeType _changeType;

		#endregion //Member Variables

		#region Constructor

		internal DocumentEditUndoUnit(RichTextDocument document, int blockIndex, NodeBase[] before, NodeBase[] after, DocumentChangeType changeType)
		{
			this._document = document;
			this._blockIndex = blockIndex;
			this._before = before;
			this._after = after;
			this._changeType = changeType;
		}

		#endregion //Constructor

		#region Methods

		protected internal override void Undo()
		{
			this._document.ReplaceBlocks(this._blockIndex, this._after.Length, this._before, this._changeType);
		}

		protected internal override void Redo()
		{
			this._document.ReplaceBlocks(this._blockIndex, this._before.Length, this._after, this._changeType);
		}

		#endregion //Methods
	}
}
