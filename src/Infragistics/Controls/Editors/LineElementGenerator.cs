using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Documents.RichText;

namespace Infragistics.Controls.Editors
{
	/// <summary>
	/// Creates the <see cref="LineElementProxy"/> objects (and their line visuals) for the lines a <see cref="LayoutProvider"/>
	/// found in view, reusing the proxies of its previous pass: a line that is still shown keeps its proxy and drawing, and
	/// proxies of lines that left the view are set up again for new lines. Proxies left over are removed from the content
	/// host when the generator is disposed.
	/// </summary>
	internal class LineElementGenerator : IDisposable
	{
		#region Member Variables

		private RichDocumentView _documentView;
		private List<Tuple<ILayoutBlock, IRichTextLine, Shading>> _lines;
		private List<LineElementProxy> _visibleLines;
		private IContentElementHost _contentElementHost;
		private List<LineElementProxy> _unusedLines;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Creates a generator for one layout pass.
		/// </summary>
		/// <param name="documentView">The view being rendered.</param>
		/// <param name="lines">The lines found in view, each with its block and the block's resolved background shading.</param>
		/// <param name="visibleLines">Receives the proxy of each line shown.</param>
		/// <param name="contentElementHost">The host of the line visuals.</param>
		internal LineElementGenerator(RichDocumentView documentView, List<Tuple<ILayoutBlock, IRichTextLine, Shading>> lines, List<LineElementProxy> visibleLines, IContentElementHost contentElementHost)
		{
			CoreUtilities.ValidateNotNull(documentView, "documentView");
			CoreUtilities.ValidateNotNull(lines, "lines");
			CoreUtilities.ValidateNotNull(visibleLines, "visibleLines");
			CoreUtilities.ValidateNotNull(contentElementHost, "contentElementHost");

			this._documentView = documentView;
			this._lines = lines;
			this._visibleLines = visibleLines;
			this._contentElementHost = contentElementHost;
		}

		#endregion //Constructor

		#region Methods

		#region GenerateElements

		/// <summary>
		/// Creates, reuses or rebuilds the proxy of every line that lies in the view port.
		/// </summary>
		/// <param name="viewPortRect">The part of the layout (layout coordinates) in view; lines outside it are skipped.</param>
		/// <param name="forceLineContentRebuild">True to redraw lines that are shown again even though their layout did not change.</param>
		internal void GenerateElements(Rect viewPortRect, bool forceLineContentRebuild)
		{
			RichDocumentView documentView = this._documentView;
			IContentElementHost host = this._contentElementHost;
			LayoutProvider layoutProvider = host.LayoutProvider;

			// The proxies of the previous pass, by the line object they show.
			Dictionary<IRichTextLine, LineElementProxy> previousLines = new Dictionary<IRichTextLine, LineElementProxy>(ReferenceComparer.Instance);

			if (layoutProvider != null)
			{
				foreach (LineElementProxy previousLine in layoutProvider.VisibleLines)
				{
					if (previousLine.ContentElementHost == host)
						previousLines[previousLine.RichTextLine] = previousLine;
				}
			}

			List<Tuple<ILayoutBlock, IRichTextLine, Shading>> linesNeedingProxy = new List<Tuple<ILayoutBlock, IRichTextLine, Shading>>();

			foreach (Tuple<ILayoutBlock, IRichTextLine, Shading> line in this._lines)
			{
				if (GetIsLineInViewPort(line.Item1, line.Item2, viewPortRect) == false)
					continue;

				LineElementProxy proxy;

				if (previousLines.TryGetValue(line.Item2, out proxy) && proxy.LayoutBlock == line.Item1)
				{
					previousLines.Remove(line.Item2);

					if (forceLineContentRebuild || proxy.LayoutBlockResolvedShading != line.Item3)
					{
						proxy.SetupForReuse(line.Item1, line.Item2, line.Item3, documentView, host);
						BuildLineContent(proxy);
					}
					else
					{
						// Same line, same drawing: only the position dependent values are renewed.
						proxy.ResetCachedValues();
						proxy.RefreshUnderlineAndStrikeThroughElements();
					}

					this._visibleLines.Add(proxy);
				}
				else
				{
					linesNeedingProxy.Add(line);
				}
			}

			List<LineElementProxy> reusableLines = new List<LineElementProxy>(previousLines.Values);

			foreach (Tuple<ILayoutBlock, IRichTextLine, Shading> line in linesNeedingProxy)
			{
				LineElementProxy proxy;

				if (reusableLines.Count > 0)
				{
					proxy = reusableLines[reusableLines.Count - 1];
					reusableLines.RemoveAt(reusableLines.Count - 1);
					proxy.SetupForReuse(line.Item1, line.Item2, line.Item3, documentView, host);
				}
				else
				{
					proxy = new LineElementProxy(line.Item1, line.Item2, line.Item3, documentView, host);
					host.AddChild((Visual)proxy.Element);
				}

				BuildLineContent(proxy);
				this._visibleLines.Add(proxy);
			}

			this._unusedLines = reusableLines;
		}

		#endregion //GenerateElements

		#region BuildLineContent

		private static void BuildLineContent(LineElementProxy proxy)
		{
			foreach (RichTextLineContent lineContent in proxy.RichTextLine)
				proxy.AddLineContent(lineContent);

			proxy.FinalizeContent();
		}

		#endregion //BuildLineContent

		#region GetIsLineInViewPort

		private static bool GetIsLineInViewPort(ILayoutBlock layoutBlock, IRichTextLine line, Rect viewPortRect)
		{
			if (viewPortRect.IsEmpty || viewPortRect.Height <= 0)
				return true;

			// The same top as LineElementProxy.LayoutOffsetY.
			double top = layoutBlock.ContentOverallOffsetY.LogicalPixels + line.RelativeOffsetY.LogicalPixels;
			double bottom = top + line.OverallHeight.LogicalPixels;

			return bottom >= viewPortRect.Top && top <= viewPortRect.Bottom;
		}

		#endregion //GetIsLineInViewPort

		#endregion //Methods

		#region IDisposable Members

		/// <summary>
		/// Removes the proxies of the previous pass that no line reused from the content host, and releases the pass's data.
		/// </summary>
		public void Dispose()
		{
			if (this._unusedLines != null)
			{
				foreach (LineElementProxy unusedLine in this._unusedLines)
					unusedLine.Dispose(this._contentElementHost);
			}

			this._unusedLines = null;
			this._lines = null;
			this._visibleLines = null;
			this._documentView = null;
		}

		#endregion //IDisposable Members

		#region ReferenceComparer class

		private sealed class ReferenceComparer : IEqualityComparer<IRichTextLine>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals(IRichTextLine x, IRichTextLine y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(IRichTextLine obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}

		#endregion //ReferenceComparer class
	}
}
