// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A row of a table: its cells, then one row-end mark.
	/// </summary>
	public class TableRowNode : NodeBase
	{
		#region Constructor

		internal TableRowNode()
			: base(true)
		{
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Gets/sets the height of the row (null: as high as its content).</summary>
		internal Extent? Height { get; set; }

		internal override int EndMarkOffsetCount
		{
			get { return 1; }
		}

		internal override char EndMarkCharacter
		{
			get { return CellMarkCharacter; }
		}

		#endregion //Properties

		#region Methods

		/// <summary>Returns the cell at the zero-based index, or null.</summary>
		internal TableCellNode GetCell(int index)
		{
			return index >= 0 && index < this.ChildCount ? (TableCellNode)this.GetChild(index) : null;
		}

		internal override NodeBase CloneNode()
		{
			TableRowNode clone = new TableRowNode { Height = this.Height };
			this.CloneChildrenTo(clone);
			return clone;
		}

		#endregion //Methods
	}
}
