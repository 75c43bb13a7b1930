// Stand-in for ParagraphLayoutNode of the maker's library (Infragistics.Documents.RichText), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Automation.Peers;
using Infragistics.AutomationPeers;
using Infragistics.Collections;
using Infragistics.Controls;
using Infragistics.Controls.Editors;
using Infragistics.Controls.Editors.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;
using Infragistics.Documents.RichText.Serialization;
using Infragistics.Shared;
using Infragistics.Undo;
using Infragistics.Windows;
using Infragistics.Windows.Helpers;
using Infragistics.Windows.Ime;
using Infragistics.Windows.Internal;
using Infragistics.Windows.Licensing;
using Infragistics.Windows.Themes;

namespace Infragistics.Documents.RichText
{
	public class ParagraphLayoutNode : LayoutNodeBase, ILayoutBlock, ILayoutNodeWithLines
	{
		public Extent RelativeOffsetX { get; }
		public ParagraphSettings SettingsResolved { get; }
		public int GetIndexOfLine(IRichTextLine line) { throw new NotImplementedException(); }
		public IRichTextLine GetLineAtIndex(int index) { throw new NotImplementedException(); }
		public int GetDocumentOffsetCountOfLine(IRichTextLine line, bool includeListNumbers, bool includeNewLine) { throw new NotImplementedException(); }
		public Extent OverallOffsetY { get; }
		public int LineCount { get; }
		ILayoutBlock ILayoutBlock.ParentBlock { get { throw new NotImplementedException(); } }
		Extent ILayoutBlock.OverallOffsetX { get { throw new NotImplementedException(); } }
		Extent ILayoutBlock.ContentOverallOffsetX { get { throw new NotImplementedException(); } }
		Extent ILayoutBlock.ContentOverallOffsetY { get { throw new NotImplementedException(); } }
		Rect? ILayoutBlock.OverallRect { get { throw new NotImplementedException(); } }
		Rect? ILayoutBlock.BorderRect { get { throw new NotImplementedException(); } }
		Rect? ILayoutBlock.ShadingRect { get { throw new NotImplementedException(); } }
		BlockNodeBorders ILayoutBlock.Borders { get { throw new NotImplementedException(); } }
		Shading? ILayoutBlock.Shading { get { throw new NotImplementedException(); } }
		bool ILayoutBlock.IsContentClipped { get { throw new NotImplementedException(); } }
		bool ILayoutBlock.IsDropCap { get { throw new NotImplementedException(); } }
		bool ILayoutBlock.HasChildBlocks { get { throw new NotImplementedException(); } }
		IRichTextLine ILayoutBlock.GetLineAtDocumentOffset(int documentOffset) { throw new NotImplementedException(); }
		Rect? ILayoutBlock.GetLineBounds(IRichTextLine line, bool includeParagraphMark) { throw new NotImplementedException(); }
		IEnumerable<IRichTextLine> ILayoutBlock.GetLines(Rect viewPort) { throw new NotImplementedException(); }
		IEnumerable<ILayoutBlock> ILayoutBlock.GetChildBlocksInViewPort(Rect viewPort) { throw new NotImplementedException(); }
		int? ILayoutNodeWithLines.GetDocumentOffsetOfLine(IRichTextLine line, bool includeListNumbers) { throw new NotImplementedException(); }
		Extent ILayoutNodeWithLines.GetExtraSpacingAtTop(IRichTextLine line) { throw new NotImplementedException(); }
		Extent ILayoutNodeWithLines.GetExtraSpacingAtBottom(IRichTextLine line) { throw new NotImplementedException(); }
	}
}
