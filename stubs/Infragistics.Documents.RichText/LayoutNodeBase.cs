// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// The base of the nodes of a layout. Each layout node lays out one document node; a layout keeps the same layout node for a
	/// document node from one layout pass to the next and updates it in place. When its document node leaves the document the
	/// layout node is discarded and its <see cref="DocumentNode"/> becomes null.
	/// </summary>
	public abstract class LayoutNodeBase
	{
		#region Member Variables

		private readonly LayoutManagerBase _layoutManager;
		private readonly List<LayoutNodeBase> _childNodes = new List<LayoutNodeBase>();
		private ReadOnlyCollection<LayoutNodeBase> _childNodesReadOnly;
		private NodeBase _documentNode;

		#endregion //Member Variables

		#region Constructor

		internal LayoutNodeBase(LayoutManagerBase layoutManager, NodeBase documentNode)
		{
			this._layoutManager = layoutManager;
			this._documentNode = documentNode;
		}

		#endregion //Constructor

		#region Properties

		#region Public Properties

		/// <summary>
		/// Returns the document node this node lays out, or null once the document node has left the document.
		/// </summary>
		public NodeBase DocumentNode
		{
			get { return this._documentNode; }
		}

		/// <summary>
		/// Returns the child layout nodes: the rows of a table, the cells of a row, the paragraphs and tables of a cell, the
		/// hyperlinks and images of a paragraph.
		/// </summary>
		public IList<LayoutNodeBase> ChildNodes
		{
			get
			{
				if (this._childNodesReadOnly == null)
					this._childNodesReadOnly = new ReadOnlyCollection<LayoutNodeBase>(this._childNodes);

				return this._childNodesReadOnly;
			}
		}

		#endregion //Public Properties

		#region Internal Properties

		/// <summary>The layout the node belongs to.</summary>
		internal LayoutManagerBase LayoutManager
		{
			get { return this._layoutManager; }
		}

		/// <summary>The child nodes, filled by each layout pass.</summary>
		internal List<LayoutNodeBase> ChildNodesInternal
		{
			get { return this._childNodes; }
		}

		/// <summary>The layout node that contains this one (null for a top-level block).</summary>
		internal LayoutNodeBase ParentNode { get; set; }

		/// <summary>The left edge of the node's rectangle in layout coordinates.</summary>
		internal double Left { get; set; }

		/// <summary>The top edge of the node's rectangle in layout coordinates.</summary>
		internal double Top { get; set; }

		/// <summary>The width of the node's rectangle.</summary>
		internal double Width { get; set; }

		/// <summary>The height of the node's rectangle.</summary>
		internal double Height { get; set; }

		/// <summary>The right edge of the node's rectangle.</summary>
		internal double Right
		{
			get { return this.Left + this.Width; }
		}

		/// <summary>The bottom edge of the node's rectangle.</summary>
		internal double Bottom
		{
			get { return this.Top + this.Height; }
		}

		#endregion //Internal Properties

		#endregion //Properties

		#region Methods

		/// <summary>
		/// Marks the node as discarded: its document node left the document.
		/// </summary>
		internal void Discard()
		{
			this._documentNode = null;
			this.ParentNode = null;
			this._childNodes.Clear();
		}

		/// <summary>
		/// Returns true when the vertical range of the node intersects the vertical range of the view port.
		/// </summary>
		internal bool IntersectsVertically(Rect viewPort)
		{
			if (viewPort.IsEmpty)
				return false;

			return this.Bottom >= viewPort.Top && this.Top <= viewPort.Bottom;
		}

		#endregion //Methods
	}
}
