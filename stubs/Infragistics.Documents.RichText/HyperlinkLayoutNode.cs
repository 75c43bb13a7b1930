// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The layout node of a hyperlink (its <see cref="LayoutNodeBase.DocumentNode"/> is the <see cref="HyperlinkNode"/>); hit tests
	/// over the hyperlink's text report it with <see cref="RichTextHitTestResultArea.Hyperlink"/>.
	/// </summary>
	public class HyperlinkLayoutNode : LayoutNodeBase
	{
		#region Constructor

		internal HyperlinkLayoutNode(LayoutManagerBase layoutManager, HyperlinkNode hyperlink)
			: base(layoutManager, hyperlink)
		{
		}

		#endregion //Constructor
	}
}
