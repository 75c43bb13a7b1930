// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A cell of a table row: one or more paragraphs; the end mark of its last paragraph is the cell mark.
	/// </summary>
	public class TableCellNode : NodeBase
	{
		#region Member Variables

		private static readonly BlockNodeBorders s_defaultBorders =
			new BlockNodeBorders(new RichTextBorder(RichTextBorderType.Single, Extent.FromPoints(0.5), ColorInfo.Automatic));

		private int _columnSpan = 1;

		#endregion //Member Variables

		#region Constructor

		internal TableCellNode()
			: base(true)
		{
			this.Borders = s_defaultBorders;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Gets/sets the number of grid columns the cell covers (1 unless merged).</summary>
		internal int ColumnSpan
		{
			get { return this._columnSpan; }
			set { this._columnSpan = System.Math.Max(1, value); }
		}

		/// <summary>Gets/sets the borders of the cell (single thin lines by default).</summary>
		internal BlockNodeBorders Borders { get; set; }

		#endregion //Properties

		#region Methods

		internal override NodeBase CloneNode()
		{
			TableCellNode clone = new TableCellNode { ColumnSpan = this._columnSpan, Borders = this.Borders };
			this.CloneChildrenTo(clone);
			return clone;
		}

		#endregion //Methods
	}
}
