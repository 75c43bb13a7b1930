// Stand-in for the maker's rich text engine (Infragistics.Documents.RichText), written for this project from its callers.
using System.Collections.Generic;

namespace Infragistics.Documents.RichText
{
	/// <summary>
	/// Edits of the inline content (runs, hyperlinks, images) of a paragraph or hyperlink. Positions count from the start of the
	/// container's content (after a paragraph's list prefix).
	/// </summary>
	internal static class InlineEditing
	{
		#region Methods

		/// <summary>
		/// Splits the child straddling the position (a run, or a hyperlink when splitHyperlinks is true; else the runs inside it) and
		/// returns the index of the first child at or after the position.
		/// </summary>
		internal static int SplitAt(NodeBase container, int position, bool splitHyperlinks)
		{
			int start = 0;

			for (int i = 0; i < container.ChildCount; i++)
			{
				if (position <= start)
					return i;

				NodeBase child = container.GetChild(i);
				int count = child.AggregateOffsetCount;

				if (position < start + count)
				{
					int local = position - start;
					RunNode run = child as RunNode;

					if (run != null)
					{
						RunNode tail = new RunNode(run.Text.Substring(local), run.Settings.Clone(), run.StyleId);
						run.Text = run.Text.Substring(0, local);
						container.InsertChild(i + 1, tail);
						return i + 1;
					}

					HyperlinkNode hyperlink = child as HyperlinkNode;

					if (hyperlink != null)
					{
						int index = SplitAt(hyperlink, local, true);

						if (splitHyperlinks == false)
							return i;

						HyperlinkNode tail = new HyperlinkNode(hyperlink.Uri, hyperlink.Tooltip);
						MoveChildren(hyperlink, index, tail, 0);
						container.InsertChild(i + 1, tail);
						return i + 1;
					}

					return i + 1;
				}

				start += count;
			}

			return container.ChildCount;
		}

		/// <summary>
		/// Removes the content in [from, to) of the container.
		/// </summary>
		internal static void Delete(NodeBase container, int from, int to)
		{
			if (from >= to)
				return;

			SplitAt(container, to, true);
			int index = SplitAt(container, from, true);
			int remaining = to - from;

			while (remaining > 0 && index < container.ChildCount)
			{
				remaining -= container.GetChild(index).AggregateOffsetCount;
				container.RemoveChildAt(index);
			}
		}

		/// <summary>
		/// Moves the children of source from sourceIndex on to target, inserting them from targetIndex on.
		/// </summary>
		internal static void MoveChildren(NodeBase source, int sourceIndex, NodeBase target, int targetIndex)
		{
			while (source.ChildCount > sourceIndex)
			{
				NodeBase child = source.GetChild(sourceIndex);
				source.RemoveChildAt(sourceIndex);
				target.InsertChild(targetIndex++, child);
			}
		}

		/// <summary>
		/// Removes empty runs and hyperlinks and merges neighbouring runs of the same formatting.
		/// </summary>
		internal static void Normalize(NodeBase container)
		{
			for (int i = container.ChildCount - 1; i >= 0; i--)
			{
				NodeBase child = container.GetChild(i);

				if (child is HyperlinkNode)
					Normalize(child);

				if ((child is RunNode || child is HyperlinkNode) && child.AggregateOffsetCount == 0)
					container.RemoveChildAt(i);
			}

			for (int i = container.ChildCount - 1; i > 0; i--)
			{
				RunNode run = container.GetChild(i) as RunNode;
				RunNode previous = container.GetChild(i - 1) as RunNode;

				if (run != null && run.HasSameFormatting(previous))
				{
					previous.Text += run.Text;
					container.RemoveChildAt(i);
				}
			}
		}

		/// <summary>
		/// Returns the runs of the container (inside hyperlinks too) in order, each with its start position.
		/// </summary>
		internal static IEnumerable<KeyValuePair<RunNode, int>> GetRuns(NodeBase container, int containerStart)
		{
			int position = containerStart;

			foreach (NodeBase child in container.ChildNodes)
			{
				RunNode run = child as RunNode;

				if (run != null)
					yield return new KeyValuePair<RunNode, int>(run, position);
				else if (child is HyperlinkNode)
				{
					foreach (KeyValuePair<RunNode, int> pair in GetRuns(child, position))
						yield return pair;
				}

				position += child.AggregateOffsetCount;
			}
		}

		#endregion //Methods
	}
}
