// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// One hit of a hit test: the area hit and the layout node it belongs to.
	/// </summary>
	public class RichTextHitTestResult
	{
		#region Member Variables

		private readonly RichTextHitTestResultArea _area;
		private readonly LayoutNodeBase _layoutNode;

		#endregion //Member Variables

		#region Constructor

		internal RichTextHitTestResult(RichTextHitTestResultArea area, LayoutNodeBase layoutNode)
		{
			this._area = area;
			this._layoutNode = layoutNode;
		}

		#endregion //Constructor

		#region Properties

		/// <summary>
		/// Returns the area hit.
		/// </summary>
		public RichTextHitTestResultArea Area
		{
			get { return this._area; }
		}

		/// <summary>
		/// Returns the layout node hit: the paragraph (text, bullet), the <see cref="HyperlinkLayoutNode"/> (hyperlink), the cell
		/// (cell selection, column selection, gridline, row edge) or the row (row selection, row end, and the table's last row for
		/// the resize handle).
		/// </summary>
		public LayoutNodeBase LayoutNode
		{
			get { return this._layoutNode; }
		}

		#endregion //Properties
	}
}
