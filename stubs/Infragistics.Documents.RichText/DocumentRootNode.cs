// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The root of a document: it holds the body's paragraphs and tables.
	/// </summary>
	internal sealed class DocumentRootNode : NodeBase
	{
		#region Member Variables

		private readonly RichTextDocument _ownerDocument;

		#endregion //Member Variables

		#region Constructor

		internal DocumentRootNode(RichTextDocument ownerDocument)
			: base(true)
		{
			this._ownerDocument = ownerDocument;
		}

		#endregion //Constructor

		#region Properties

		internal RichTextDocument OwnerDocument
		{
			get { return this._ownerDocument; }
		}

		#endregion //Properties

		#region Methods

		internal override NodeBase CloneNode()
		{
			DocumentRootNode clone = new DocumentRootNode(null);
			this.CloneChildrenTo(clone);
			return clone;
		}

		#endregion //Methods
	}
}
