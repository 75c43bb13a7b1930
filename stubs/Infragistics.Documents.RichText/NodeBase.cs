// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// A node of the document tree. Every node covers a range of document offsets: its prefix (a list number), its children,
	/// its own content (run text, an image) and its own end marks (a paragraph or row end).
	/// </summary>
	public abstract class NodeBase
	{
		#region Member Variables

		internal const char ObjectCharacter = '\uFFFC';
		internal const char ParagraphMarkCharacter = '\r';
		internal const char CellMarkCharacter = '\a';

		private static readonly IList<NodeBase> s_noChildren = new ReadOnlyCollection<NodeBase>(new NodeBase[0]);

		// Offsets are cached until the next change anywhere (every change increments the stamp); counts until a change below the node.
		private static int s_stamp;

		private readonly List<NodeBase> _children;
		private ReadOnlyCollection<NodeBase> _childNodes;
		private NodeBase _parent;
		private int _aggregate = -1;
		private int _offset;
		private int _offsetStamp = int.MinValue;

		#endregion //Member Variables

		#region Constructor

		internal NodeBase(bool canHaveChildren)
		{
			if (canHaveChildren)
				this._children = new List<NodeBase>();
		}

		#endregion //Constructor

		#region Properties

		/// <summary>Returns the node holding this one, or null for the root or a detached node.</summary>
		public NodeBase Parent
		{
			get { return this._parent; }
		}

		/// <summary>Returns the document the node belongs to, or null when it is not in a document.</summary>
		public RichTextDocument Document
		{
			get
			{
				NodeBase node = this;

				while (node._parent != null)
					node = node._parent;

				DocumentRootNode root = node as DocumentRootNode;
				return root != null ? root.OwnerDocument : null;
			}
		}

		/// <summary>Returns the child nodes in document order (empty for leaves).</summary>
		internal IList<NodeBase> ChildNodes
		{
			get
			{
				if (this._children == null)
					return s_noChildren;

				if (this._childNodes == null)
					this._childNodes = new ReadOnlyCollection<NodeBase>(this._children);

				return this._childNodes;
			}
		}

		internal int ChildCount
		{
			get { return this._children != null ? this._children.Count : 0; }
		}

		/// <summary>Returns the number of offsets before the content of the node (1 for the list prefix of a list paragraph).</summary>
		public virtual int PrefixOffsetCount
		{
			get { return 0; }
		}

		/// <summary>Returns the number of offsets of the node's own end marks (1 for a paragraph or a table row).</summary>
		internal virtual int EndMarkOffsetCount
		{
			get { return 0; }
		}

		/// <summary>Returns the number of offsets of the node's own content (run text length, 1 for an image).</summary>
		internal virtual int ContentOffsetCount
		{
			get { return 0; }
		}

		/// <summary>Returns the number of offsets the node covers: prefix, children, content and end marks.</summary>
		public int AggregateOffsetCount
		{
			get { return this.GetAggregate(); }
		}

		internal int IndexInParent
		{
			get { return this._parent != null ? this._parent._children.IndexOf(this) : -1; }
		}

		internal NodeBase PreviousSibling
		{
			get
			{
				int index = this.IndexInParent;
				return index > 0 ? this._parent._children[index - 1] : null;
			}
		}

		#endregion //Properties

		#region Methods

		#region Public Methods

		/// <summary>Returns the document offset of the first offset of the node (its prefix, if any).</summary>
		public int GetDocumentOffset()
		{
			return this.GetOffset(Volatile.Read(ref s_stamp));
		}

		/// <summary>
		/// Returns the span of the node. Without includePrefix the node's own prefix is left out; without includeEndMark its own
		/// end marks are left out (a table cell has none of its own: its span always ends after its cell mark).
		/// </summary>
		public DocumentSpan GetDocumentSpan(bool includePrefix = false, bool includeEndMark = false)
		{
			int start = this.GetDocumentOffset();
			int length = this.AggregateOffsetCount;

			if (includePrefix == false)
			{
				start += this.PrefixOffsetCount;
				length -= this.PrefixOffsetCount;
			}

			if (includeEndMark == false)
				length -= this.EndMarkOffsetCount;

			return new DocumentSpan(start, length);
		}

		#endregion //Public Methods

		#region Internal Methods

		/// <summary>
		/// Called after the node's own offsets (prefix, content or marks) or children changed.
		/// </summary>
		internal void OnChanged()
		{
			for (NodeBase node = this; node != null && node._aggregate >= 0; node = node._parent)
				node._aggregate = -1;

			Interlocked.Increment(ref s_stamp);
		}

		internal NodeBase GetChild(int index)
		{
			return this._children[index];
		}

		internal int IndexOfChild(NodeBase child)
		{
			return this._children != null ? this._children.IndexOf(child) : -1;
		}

		internal void InsertChild(int index, NodeBase child)
		{
			if (child._parent != null)
				child._parent.RemoveChild(child);

			this._children.Insert(index, child);
			child._parent = this;
			this.OnChanged();
		}

		internal void AddChild(NodeBase child)
		{
			this.InsertChild(this._children.Count, child);
		}

		internal void RemoveChildAt(int index)
		{
			NodeBase child = this._children[index];
			this._children.RemoveAt(index);
			child._parent = null;
			this.OnChanged();
		}

		internal void RemoveChild(NodeBase child)
		{
			int index = this._children.IndexOf(child);

			if (index >= 0)
				this.RemoveChildAt(index);
		}

		/// <summary>
		/// Returns the nearest ancestor (or this node) of the given type.
		/// </summary>
		internal T GetAncestorOrSelf<T>() where T : NodeBase
		{
			for (NodeBase node = this; node != null; node = node._parent)
			{
				T typed = node as T;

				if (typed != null)
					return typed;
			}

			return null;
		}

		/// <summary>
		/// Returns a deep copy of the node, detached.
		/// </summary>
		internal abstract NodeBase CloneNode();

		internal void CloneChildrenTo(NodeBase target)
		{
			if (this._children == null)
				return;

			foreach (NodeBase child in this._children)
				target.AddChild(child.CloneNode());
		}

		/// <summary>
		/// Appends one character per offset of the node that lies in [from, to), the node starting at nodeStart.
		/// </summary>
		internal void AppendText(StringBuilder sb, int nodeStart, int from, int to)
		{
			int position = nodeStart;

			for (int i = 0; i < this.PrefixOffsetCount; i++, position++)
			{
				if (position >= from && position < to)
					sb.Append(ObjectCharacter);
			}

			if (this._children != null)
			{
				foreach (NodeBase child in this._children)
				{
					if (position >= to)
						return;

					int count = child.AggregateOffsetCount;

					if (position + count > from)
						child.AppendText(sb, position, from, to);

					position += count;
				}
			}

			int contentCount = this.ContentOffsetCount;

			if (contentCount > 0)
			{
				int start = System.Math.Max(from, position);
				int end = System.Math.Min(to, position + contentCount);

				if (start < end)
					this.AppendContentText(sb, start - position, end - start);

				position += contentCount;
			}

			for (int i = 0; i < this.EndMarkOffsetCount; i++, position++)
			{
				if (position >= from && position < to)
					sb.Append(this.EndMarkCharacter);
			}
		}

		internal virtual void AppendContentText(StringBuilder sb, int start, int length)
		{
		}

		internal virtual char EndMarkCharacter
		{
			get { return ParagraphMarkCharacter; }
		}

		#endregion //Internal Methods

		#region Private Methods

		private int GetAggregate()
		{
			if (this._aggregate >= 0)
				return this._aggregate;

			int count = this.PrefixOffsetCount + this.ContentOffsetCount + this.EndMarkOffsetCount;

			if (this._children != null)
			{
				foreach (NodeBase child in this._children)
					count += child.GetAggregate();
			}

			this._aggregate = count;
			return count;
		}

		private int GetOffset(int stamp)
		{
			if (this._offsetStamp == stamp)
				return this._offset;

			if (this._parent == null)
			{
				this._offset = 0;
				this._offsetStamp = stamp;
				return 0;
			}

			// Set the offsets of all the siblings in one pass.
			int offset = this._parent.GetOffset(stamp) + this._parent.PrefixOffsetCount;

			foreach (NodeBase sibling in this._parent._children)
			{
				sibling._offset = offset;
				sibling._offsetStamp = stamp;
				offset += sibling.GetAggregate();
			}

			return this._offset;
		}

		#endregion //Private Methods

		#endregion //Methods
	}
}
